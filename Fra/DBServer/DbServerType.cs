namespace Fra.DBServer
{
	/// <summary>
	/// 数据库服务器类型
	/// </summary>
	public enum DbServerType
	{
		/// <summary>
		/// A database file beside the program (served here by SQLite).
		/// </summary>
		Access,
		/// <summary>
		/// A database server (served here by MariaDB).
		/// </summary>
		Sql
	}
}
