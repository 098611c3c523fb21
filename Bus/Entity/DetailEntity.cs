using System;

namespace Bus.Entity
{
	/// <summary>
	/// 明细实体: one Detail row, a sale or other operation on an account.
	/// </summary>
	public sealed class DetailEntity
	{
		public long Id { get; set; }
		public int AccountId { get; set; }
		public int KindId { get; set; }
		public int OperatorId { get; set; }
		public int SavingNo { get; set; }
		public int TotalSavingNo { get; set; }
		public double ChargeAmount { get; set; }
		public double ChargeMoney { get; set; }
		public double BaseMoney { get; set; }
		public double OtherMoney1 { get; set; }
		public double OtherMoney2 { get; set; }
		public double PriceRateMoney { get; set; }
		public double LastBalance { get; set; }
		public double Balance { get; set; }
		public int CardUpdateNo { get; set; }
		public int PriceUpdateNo { get; set; }
		public int BrushFlag { get; set; }
		public DateTime BeginDate { get; set; } = DateTime.Now;
		public DateTime EndDate { get; set; } = DateTime.Now;
		public double OldCode { get; set; }
		public double NewCode { get; set; }
		public string OldMeterSn { get; set; } = "";
		public string NewMeterSn { get; set; } = "";
		public string Remark { get; set; } = "";
		public int CTRate { get; set; } = 1;
		/// <summary>
		/// True for a row to insert, false for one to update.
		/// </summary>
		public bool NewFlag { get; set; }
	}
}
