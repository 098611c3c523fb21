namespace Fra.DBServer
{
	/// <summary>
	/// 数据库服务器工厂
	/// </summary>
	public sealed class ServerFactory
	{
		/// <summary>
		/// A new, unconnected server object of the given engine.
		/// </summary>
		public static Server_Base CreateServer(DbServerType eType)
		{
			if (eType == DbServerType.Access)
			{
				return new Server_Access();
			}
			return new Server_Sql();
		}

		/// <summary>
		/// The database operations on the server's connection.
		/// </summary>
		public static DbOperate CreateDbOperate(Server_Base clsServer)
		{
			return new DbOperate(clsServer);
		}
	}
}
