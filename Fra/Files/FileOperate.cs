using System;
using System.IO;

namespace Fra.Files
{
	/// <summary>
	/// 文件操作
	/// </summary>
	public sealed class FileOperate
	{
		/// <summary>
		/// The folder of the running program, ending in a directory separator, so a file name can
		/// be appended directly.
		/// </summary>
		public static string GetApplicationDir()
		{
			string sDir = AppDomain.CurrentDomain.BaseDirectory;
			if (!sDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
			{
				sDir += Path.DirectorySeparatorChar;
			}
			return sDir;
		}

		/// <summary>
		/// True when the file exists.
		/// </summary>
		public static bool FileExists(string sFileName)
		{
			return File.Exists(sFileName);
		}
	}
}
