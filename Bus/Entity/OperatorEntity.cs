/*
 * Holds one operator row: id, name, password and login kind, followed by int-valued ranks and
 * rights for each kind of operation.
 */
namespace Bus.Entity
{
	/// <summary>
	/// 操作员实体: one Operator row; each right is 1 when granted.
	/// </summary>
	public sealed class OperatorEntity
	{
		public int Id { get; set; }
		public string Name { get; set; }
		/// <summary>
		/// Password is a plain string property, and this class neither transforms nor checks it.
		/// </summary>
		public string Password { get; set; }
		public int LoginKind { get; set; }
		public int MeterRank { get; set; }
		public int AccountRank { get; set; }
		public int SetCard { get; set; }
		public int ClearCard { get; set; }
		public int PriceRank { get; set; }
		public int AreaRank { get; set; }
		public int UserRank { get; set; }
		public int ModifyCharge { get; set; }
		public int ChangeCard { get; set; }
		public int ChangeMeter { get; set; }
		public int Destroyed { get; set; }
		public int PriceType { get; set; }
		public int FreeCharge { get; set; }
		public int OperatorRank { get; set; }
		public int UserCtr { get; set; }
		public int ChangeUser { get; set; }
	}
}
