namespace Bus.Public
{
	/// <summary>
	/// 枚举定义
	/// </summary>
	public sealed class EnumProc
	{
		/// <summary>
		/// Operator-log kinds (DetailKind rows) of the screens that log by name.
		/// </summary>
		public enum DetailKind
		{
			主菜单 = 1,
			关闭主菜单 = 2,
			删除遥控调价表 = 3,
			新建遥控调价表 = 4,
			修改遥控调价表 = 7,
			调整遥控调价表 = 8,
			新建账户类型 = 9,
			修改密码 = 10
		}
	}
}
