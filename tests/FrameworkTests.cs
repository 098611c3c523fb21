/*
 * Tests the INI reader and writer against a temporary file, and the CRC-16 that the registration
 * check uses; test parallelization is turned off for the whole assembly.
 */
using System.IO;
using System.Text;
using Fra.Communications;
using Fra.Files;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CommonCard.Tests
{
	public class FrameworkTests
	{
		[Fact]
		public void IniFile_ReadsDefaultsWritesBackAndKeepsSectionsApart()
		{
			// GetTempFileName creates an empty file, so the first reads find no section and return
			// their defaults.
			string sFile = Path.GetTempFileName();
			try
			{
				IniFile clsIniFile = new IniFile(sFile);
				Assert.Equal("", clsIniFile.ReadFile("DatabaseInfo", "Server"));
				Assert.Equal("1433", clsIniFile.ReadFile("DatabaseInfo", "Port", "1433"));

				clsIniFile.WriteFile("DatabaseInfo", "Port", "3306");
				// Same key in another section, which must stay separate from DatabaseInfo's Port.
				clsIniFile.WriteFile("SystemInfo", "Port", "V1.4");
				clsIniFile.WriteFile("DatabaseInfo", "Server", "服务器");
				// Writing Port again must replace its line in place, not add a second one.
				clsIniFile.WriteFile("DatabaseInfo", "Port", "3307");

				IniFile clsAgain = new IniFile(sFile);
				Assert.Equal("3307", clsAgain.ReadFile("DatabaseInfo", "Port", "1433"));
				Assert.Equal("V1.4", clsAgain.ReadFile("SystemInfo", "Port"));
				Assert.Equal("服务器", clsAgain.ReadFile("DatabaseInfo", "Server"));
				Assert.Equal("", clsAgain.ReadFile("SystemInfo", "Server"));
			}
			finally
			{
				File.Delete(sFile);
			}
		}

		[Fact]
		public void Crc16_GivesThePublishedCheckValueOfItsPolynomial()
		{
			byte[] byteData = Encoding.ASCII.GetBytes("123456789");
			// Initial value 0 and polynomial 0x8BB7 are the ones CheckRegisterStatus passes.
			Assert.Equal(0xD0DB, Algorithm.Cal_Crc16(byteData, (ushort)byteData.Length, 0, 0x8BB7));
		}
	}
}
