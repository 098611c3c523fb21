/*
 * Holds one account-kind row: a name, the meter kind id, integer block and system settings, and
 * double-valued amounts, prompt levels and limits.
 */
namespace Bus.Entity
{
	/// <summary>
	/// 账户类型实体: one AccountKind row.
	/// </summary>
	public sealed class AccountKindEntity
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public int MeterId { get; set; }
		public int Block { get; set; }
		public int SysCode { get; set; }
		/// <summary>
		/// SysPsw is held as an int, not as a string.
		/// </summary>
		public int SysPsw { get; set; }
		public double LimitAmount { get; set; }
		public double StoredAmount { get; set; }
		public double WeakPrompt { get; set; }
		public double StrongPrompt { get; set; }
		public double OverFlat { get; set; }
		public double MaxAmount { get; set; }
		public double EleLevel { get; set; }
	}
}
