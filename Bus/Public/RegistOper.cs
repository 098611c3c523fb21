using System;
using System.Globalization;
using Fra.Communications;
using Fra.DBServer;
using Fra.Files;

namespace Bus.Public
{
	/// <summary>
	/// The licence checks at start-up, on what RegisterWizardCtr stores under the program's
	/// registry key: RegCode (16 hex digits) and CustomCode (the customer's code; "00000000" is
	/// none).
	/// </summary>
	public sealed class RegistOper
	{
		/// <summary>
		/// False when the clock is set back behind the last use recorded in the operator log.
		/// </summary>
		public static bool CheckDateTime()
		{
			string sLastUse = ServerFactory.CreateDbOperate(DBOper.Server).QueryValue("select max(OL_HappenDate) from OperatorLog", "");
			return sLastUse.Length == 0 || DateTime.Now >= DateTime.Parse(sLastUse);
		}

		/// <summary>
		/// True when a registration is stored that passes the wizard's own checks: a customer
		/// code, and a code whose digits 13-16 are the CRC of its digits 5-12.
		/// </summary>
		public static bool CheckRegisterStatus()
		{
			string sRegCode = RegEdit.ReadLocalMachine(FileOper.RegKeyName, "RegCode", "").Trim();
			string sCustomCode = RegEdit.ReadLocalMachine(FileOper.RegKeyName, "CustomCode", "00000000").Trim();
			if (sRegCode.Length != 16 || sCustomCode == "00000000")
			{
				return false;
			}
			byte[] byteData = new byte[4];
			for (int i = 0; i < 4; i++)
			{
				if (!byte.TryParse(sRegCode.Substring(i * 2 + 4, 2), NumberStyles.AllowHexSpecifier, null, out byteData[i]))
				{
					return false;
				}
			}
			return sRegCode.Substring(12, 4) == Algorithm.Cal_Crc16(byteData, 4, 0, 0x8BB7).ToString("X4");
		}

		/// <summary>
		/// True when the registration has expired: its digits 5-12 are the last valid day
		/// (yyyyMMdd), and a code without a valid day counts as expired.
		/// </summary>
		public static bool CheckRegisterDate()
		{
			string sRegCode = RegEdit.ReadLocalMachine(FileOper.RegKeyName, "RegCode", "").Trim();
			DateTime dtEnd;
			if (sRegCode.Length != 16 || !DateTime.TryParseExact(sRegCode.Substring(4, 8), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out dtEnd))
			{
				return true;
			}
			return DateTime.Today > dtEnd;
		}
	}
}
