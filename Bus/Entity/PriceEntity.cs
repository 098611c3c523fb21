using System;

namespace Bus.Entity
{
	/// <summary>
	/// 价格实体: one Price row, the tariff of an account kind.
	/// </summary>
	public sealed class PriceEntity
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public int AccKindId { get; set; }
		public double Price1 { get; set; }
		public double Price2 { get; set; }
		public double Price3 { get; set; }
		public double Ton1 { get; set; }
		public double Ton2 { get; set; }
		public double Base1 { get; set; }
		public double Other1 { get; set; }
		public double Other2 { get; set; }
		/// <summary>
		/// Percentage of the base price charged; 100 adds nothing.
		/// </summary>
		public double PriceRate { get; set; }
		public double LimitMoney { get; set; }
		public int Enabled { get; set; }
		public DateTime OpenDate { get; set; } = DateTime.Now;
		public DateTime BeginDate { get; set; } = DateTime.Now;
		public DateTime EndDate { get; set; } = DateTime.Now;
		public DateTime UpdateDate { get; set; } = DateTime.Now;
	}
}
