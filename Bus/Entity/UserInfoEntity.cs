/*
 * Holds one customer row: id, name, address, area id, phone, paperwork, a double Square, remark
 * and an int status.
 */
namespace Bus.Entity
{
	/// <summary>
	/// 客户实体: one UserInfo row.
	/// </summary>
	public sealed class UserInfoEntity
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public string Address { get; set; }
		public int AreaId { get; set; }
		public string Phone { get; set; }
		public string Paperwork { get; set; }
		public double Square { get; set; }
		public string Remark { get; set; }
		public int Status { get; set; }
	}
}
