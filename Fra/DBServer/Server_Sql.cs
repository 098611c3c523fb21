using System;
using System.Diagnostics;
using MySqlConnector;

namespace Fra.DBServer
{
	/// <summary>
	/// The database server, served here by MariaDB. Integrated login uses the local socket as the
	/// operating-system user; otherwise it connects over TCP with user and password.
	/// </summary>
	public sealed class Server_Sql : Server_Base
	{
		/// <summary>
		/// MariaDB's local socket on Debian.
		/// </summary>
		private const string SocketPath = "/run/mysqld/mysqld.sock";

		private string m_sServer;
		private string m_sPort;
		private string m_sUser;
		private string m_sPassword;
		private bool m_bIntegrated;

		public override DbServerType ServerType
		{
			get { return DbServerType.Sql; }
		}

		public override void ConnectDataBase(string sServer, string sPort, string sDatabase, string sUser, string sPassword, bool bIntegrated, bool bIsServer)
		{
			m_sServer = sServer;
			m_sPort = sPort;
			m_sUser = sUser;
			m_sPassword = sPassword;
			m_bIntegrated = bIntegrated;

			MySqlConnectionStringBuilder csb = new MySqlConnectionStringBuilder();
			if (bIntegrated)
			{
				csb.Server = SocketPath;
				csb.ConnectionProtocol = MySqlConnectionProtocol.UnixSocket;
				csb.UserID = Environment.UserName;
			}
			else
			{
				csb.Server = sServer;
				csb.Port = sPort.Trim().Length > 0 ? uint.Parse(sPort) : 3306;
				csb.UserID = sUser;
				csb.Password = sPassword;
			}
			csb.Database = sDatabase;
			csb.CharacterSet = "utf8mb4";
			MySqlConnection clsConnection = new MySqlConnection(csb.ConnectionString);
			clsConnection.Open();
			DisconnectDataBase();
			m_clsConnection = clsConnection;
		}

		public override void BackupByFull(string sDatabase, string sFileName)
		{
			Dump(sDatabase, sFileName);
		}

		public override void BackupByDiff(string sDatabase, string sFileName)
		{
			Dump(sDatabase, sFileName);
		}

		/// <summary>
		/// Runs mariadb-dump for the database into the file; throws with its message on failure.
		/// </summary>
		private void Dump(string sDatabase, string sFileName)
		{
			ProcessStartInfo psi = new ProcessStartInfo("mariadb-dump");
			psi.UseShellExecute = false;
			psi.RedirectStandardError = true;
			if (m_bIntegrated)
			{
				psi.Arguments = "--socket=" + SocketPath + " --user=" + Environment.UserName;
			}
			else
			{
				psi.Arguments = "--host=" + m_sServer + (m_sPort.Trim().Length > 0 ? " --port=" + m_sPort : "") + " --user=" + m_sUser;
				psi.EnvironmentVariables["MYSQL_PWD"] = m_sPassword;
			}
			psi.Arguments += " --single-transaction \"--result-file=" + sFileName + "\" " + sDatabase;
			using (Process process = Process.Start(psi))
			{
				string sError = process.StandardError.ReadToEnd();
				process.WaitForExit();
				if (process.ExitCode != 0)
				{
					throw new Exception(sError);
				}
			}
		}
	}
}
