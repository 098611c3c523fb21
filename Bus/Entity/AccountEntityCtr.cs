using Fra.DBServer;
using Fra.Files;
using Bus.Public;

namespace Bus.Entity
{
	/// <summary>
	/// 账户实体控制: Account rows and the names of their status codes (resource ini, one section
	/// per code, key = section name + value).
	/// </summary>
	public sealed class AccountEntityCtr
	{
		/// <summary>
		/// Saves a new account with every field.
		/// </summary>
		public static void Insert(AccountEntity a)
		{
			ServerFactory.CreateDbOperate(DBOper.Server).InsertRecord("Account",
				new string[] { "AC_Id", "AC_UserId", "AC_PriceId", "AC_MeterNo", "AC_MeterSn", "AC_StartCode", "AC_Enabled", "AC_MotStatus",
					"AC_OverFlat", "AC_Electric", "AC_UserFlag", "AC_ChargeAmount", "AC_TotalAmount", "AC_LeaveAmount", "AC_CardLeave",
					"AC_StallStatus", "AC_MagneticStatus", "AC_MagneticCount", "AC_LowTensionCount", "AC_DecimalBit", "AC_BrushFlag",
					"AC_BrushDate", "AC_SavingNo", "AC_UpdateNo", "AC_OverflatAmount", "AC_TotalUserTon", "AC_MeterCode", "AC_LastSaveDate",
					"AC_UserAmount", "AC_UserAmount1", "AC_UserAmount2", "AC_UserAmount3", "AC_UserAmount4", "AC_UserAmount5",
					"AC_UserAmount6", "AC_UserAmount7", "AC_UserAmount8", "AC_UserAmount9", "AC_UserAmount10", "AC_UserAmount11",
					"AC_UserAmount12", "AC_DeviceNo", "AC_DeviceAddress", "AC_MachineId", "AC_OtherFlag", "AC_EleLevel", "AC_SetFlag",
					"AC_OpenDate", "AC_BeginDate", "AC_EndDate" },
				new object[] { a.Id, a.UserId, a.PriceId, a.MeterNo, a.MeterSn, a.StartCode, a.Enabled, a.MotStatus,
					a.OverFlat, a.Electric, a.UserFlag, a.ChargeAmount, a.TotalAmount, a.LeaveAmount, a.CardLeave,
					a.StallStatus, a.MagneticStatus, a.MagneticCount, a.LowTensionCount, a.DecimalBit, a.BrushFlag,
					a.BrushDate, a.SavingNo, a.UpdateNo, a.OverflatAmount, a.TotalUserTon, a.MeterCode, a.LastSaveDate,
					a.UserAmount, a.UserAmount1, a.UserAmount2, a.UserAmount3, a.UserAmount4, a.UserAmount5,
					a.UserAmount6, a.UserAmount7, a.UserAmount8, a.UserAmount9, a.UserAmount10, a.UserAmount11,
					a.UserAmount12, a.DeviceNo, a.DeviceAddress, a.MachineId, a.OtherFlag, a.EleLevel, a.SetFlag,
					a.OpenDate, a.BeginDate, a.EndDate });
		}

		/// <summary>
		/// Saves what a card read brings back for the account: the return flag, the amount still
		/// on the card and the meter's readings.
		/// </summary>
		public static void Update(AccountEntity a)
		{
			ServerFactory.CreateDbOperate(DBOper.Server).UpdateRecord("Account",
				new string[] { "AC_BrushFlag", "AC_CardLeave", "AC_LeaveAmount", "AC_MotStatus", "AC_OverFlat", "AC_Electric", "AC_OtherFlag" },
				new object[] { a.BrushFlag, a.CardLeave, a.LeaveAmount, a.MotStatus, a.OverFlat, a.Electric, a.OtherFlag },
				"AC_Id", a.Id);
		}

		/// <summary>Name of a return flag (回读标记).</summary>
		public static string BrushFlagToName(int iValue) { return ToName("BrushFlag", iValue); }

		/// <summary>Name of a meter status (表状态).</summary>
		public static string MotStatusToName(int iValue) { return ToName("MotStatus", iValue); }

		/// <summary>Name of an overdraft flag (结零标记).</summary>
		public static string OverFlatToName(int iValue) { return ToName("OverFlat", iValue); }

		/// <summary>Name of a low-limit flag (下限电位器标记).</summary>
		public static string ElectricToName(int iValue) { return ToName("Electric", iValue); }

		/// <summary>Name of a meter's extra flag (扩展标记).</summary>
		public static string MotFlagToName(int iValue) { return ToName("MotFlag", iValue); }

		private static string ToName(string sSection, int iValue)
		{
			return new IniFile(FileOperate.GetApplicationDir() + FileOper.ResFileName).ReadFile(sSection, sSection + iValue, iValue.ToString());
		}
	}
}
