using System.IO;
using Mono.Data.Sqlite;

namespace Fra.DBServer
{
	/// <summary>
	/// A database file beside the program, served here by SQLite. The password is not used by
	/// this engine; an empty file is an empty database.
	/// </summary>
	public sealed class Server_Access : Server_Base
	{
		private string m_sFileName;

		public override DbServerType ServerType
		{
			get { return DbServerType.Access; }
		}

		public override void ConnectDataBase(string sServer, string sPort, string sDatabase, string sUser, string sPassword, bool bIntegrated, bool bIsServer)
		{
			SqliteConnection clsConnection = new SqliteConnection("Data Source=" + sDatabase + ";Version=3;");
			clsConnection.Open();
			DisconnectDataBase();
			m_clsConnection = clsConnection;
			m_sFileName = sDatabase;
		}

		public override void BackupByFull(string sDatabase, string sFileName)
		{
			File.Copy(m_sFileName, sFileName, true);
		}

		public override void BackupByDiff(string sDatabase, string sFileName)
		{
			File.Copy(m_sFileName, sFileName, true);
		}
	}
}
