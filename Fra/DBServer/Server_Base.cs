using System.Data.Common;

namespace Fra.DBServer
{
	/// <summary>
	/// One open database connection and the transaction that commands on it join while it is
	/// open. Each engine supplies connecting and backing up.
	/// </summary>
	public abstract class Server_Base
	{
		protected DbConnection m_clsConnection;

		/// <summary>
		/// The open connection.
		/// </summary>
		public DbConnection Conection
		{
			get { return m_clsConnection; }
		}

		/// <summary>
		/// The transaction begun on the connection; commands join it until it is committed or
		/// rolled back.
		/// </summary>
		public DbTransaction Transaction { get; set; }

		/// <summary>
		/// The engine behind this connection.
		/// </summary>
		public abstract DbServerType ServerType { get; }

		/// <summary>
		/// Connects to a database file or a local server, with no port and as the server machine.
		/// </summary>
		public void ConnectDataBase(string sServer, string sDatabase, string sUser, string sPassword, bool bIntegrated)
		{
			ConnectDataBase(sServer, "", sDatabase, sUser, sPassword, bIntegrated, true);
		}

		/// <summary>
		/// Opens the connection; throws when the database cannot be reached.
		/// </summary>
		public abstract void ConnectDataBase(string sServer, string sPort, string sDatabase, string sUser, string sPassword, bool bIntegrated, bool bIsServer);

		/// <summary>
		/// Closes the connection.
		/// </summary>
		public void DisconnectDataBase()
		{
			if (m_clsConnection != null)
			{
				m_clsConnection.Close();
				m_clsConnection = null;
			}
			Transaction = null;
		}

		/// <summary>
		/// Writes a restorable copy of the whole database to the file.
		/// </summary>
		public abstract void BackupByFull(string sDatabase, string sFileName);

		/// <summary>
		/// Writes a restorable copy of the database as it is now to the file.
		/// </summary>
		public abstract void BackupByDiff(string sDatabase, string sFileName);
	}
}
