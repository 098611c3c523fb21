using Fra.Files;

namespace Bus.Public
{
	/// <summary>
	/// Names of the program's settings and resource files and of its registry key.
	/// </summary>
	public sealed class FileOper
	{
		/// <summary>
		/// The system ini beside the program: connection settings and version.
		/// </summary>
		public static string SysFileName = "CommonCard.ini";

		/// <summary>
		/// The resource ini beside the program: every text the screens show.
		/// </summary>
		public static string ResFileName = "Resource.ini";

		/// <summary>
		/// The key under HKEY_LOCAL_MACHINE that holds the device settings and the registration.
		/// </summary>
		public static string RegKeyName = @"SOFTWARE\CommonCard";

		/// <summary>
		/// Writes the default system ini: the local MariaDB server reached through its socket as
		/// the operating-system user, this machine as the server, backups beside the program.
		/// </summary>
		public static void SetDefaultInfo()
		{
			IniFile clsIniFile = new IniFile(FileOperate.GetApplicationDir() + SysFileName);
			clsIniFile.WriteFile("DatabaseInfo", "Server", "localhost");
			clsIniFile.WriteFile("DatabaseInfo", "Port", "3306");
			clsIniFile.WriteFile("DatabaseInfo", "Database", "CommonCard");
			clsIniFile.WriteFile("DatabaseInfo", "User", "root");
			clsIniFile.WriteFile("DatabaseInfo", "Password", "");
			clsIniFile.WriteFile("DatabaseInfo", "Integrated", "true");
			clsIniFile.WriteFile("DatabaseInfo", "IsServer", "true");
			clsIniFile.WriteFile("DatabaseInfo", "DatabasePath", FileOperate.GetApplicationDir());
			clsIniFile.WriteFile("SystemInfo", "DestVer", "V1.4");
		}
	}
}
