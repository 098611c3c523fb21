using System;
using System.Data.Common;
using Fra.DBServer;
using Fra.Files;

namespace Bus.Public
{
	/// <summary>
	/// The program's database: the open server, its settings, and creating and upgrading its
	/// schema and fixed rows.
	/// </summary>
	public sealed class DBOper
	{
		/// <summary>The open server every screen works on.</summary>
		public static Server_Base Server;
		/// <summary>Server name of the database server.</summary>
		public static string ServerName = "";
		/// <summary>Port of the database server.</summary>
		public static string ServerPort = "";
		/// <summary>Database name, or the path of the database file.</summary>
		public static string DatabaseName = "";
		/// <summary>Login user.</summary>
		public static string UserName = "";
		/// <summary>Login password.</summary>
		public static string UserPsw = "";
		/// <summary>True for the operating-system login.</summary>
		public static bool Integrated = true;
		/// <summary>True on the server machine, which upgrades and backs up the database.</summary>
		public static bool IsServer = true;
		/// <summary>File of the full backup.</summary>
		public static string FullBackupName = "";
		/// <summary>File of the differential backup.</summary>
		public static string DiffBackupName = "";

		/// <summary>
		/// The tables: name, then its columns; the first column of a table with an id is its key.
		/// </summary>
		private static readonly string[][] m_saTables = new string[][]
		{
			new string[] { "Area", "A_Id INT NOT NULL PRIMARY KEY", "A_Name VARCHAR(50)", "A_Parent INT" },
			new string[] { "Operator", "O_Id INT NOT NULL PRIMARY KEY", "O_Name VARCHAR(50)", "O_Password VARCHAR(50)", "O_LoginKind INT",
				"O_MeterRank INT", "O_AccountRank INT", "O_SetCard INT", "O_ClearCard INT", "O_PriceRank INT", "O_AreaRank INT",
				"O_UserRank INT", "O_ModifyCharge INT", "O_ChangeCard INT", "O_ChangeMeter INT", "O_Destroyed INT", "O_PriceType INT",
				"O_FreeCharge INT", "O_OperatorRank INT", "O_UserCtr INT", "O_ChangeUser INT" },
			new string[] { "Area_Operator", "AO_AreaId INT", "AO_OperatorId INT" },
			new string[] { "DetailKind", "DK_Id INT NOT NULL PRIMARY KEY", "DK_Name VARCHAR(50)" },
			new string[] { "OperatorLog", "OL_Id INT NOT NULL PRIMARY KEY", "OL_Operator INT", "OL_DetailKind INT", "OL_HappenDate DATETIME" },
			new string[] { "MeterKind", "MK_Id INT NOT NULL PRIMARY KEY", "MK_Name VARCHAR(50)", "MK_SysId INT", "MK_Enabled INT" },
			new string[] { "Machine", "M_Id INT NOT NULL PRIMARY KEY", "M_Name VARCHAR(50)" },
			new string[] { "AccountKind", "AK_Id INT NOT NULL PRIMARY KEY", "AK_Name VARCHAR(50)", "AK_MeterId INT", "AK_Block INT",
				"AK_SysCode INT", "AK_SysPsw INT", "AK_LimitAmount DOUBLE", "AK_StoredAmount DOUBLE", "AK_WeakPrompt DOUBLE",
				"AK_StrongPrompt DOUBLE", "AK_OverFlat DOUBLE", "AK_MaxAmount DOUBLE", "AK_EleLevel DOUBLE" },
			new string[] { "Price", "P_Id INT NOT NULL PRIMARY KEY", "P_Name VARCHAR(50)", "P_AccKindId INT", "P_Price1 DOUBLE",
				"P_Price2 DOUBLE", "P_Price3 DOUBLE", "P_Ton1 DOUBLE", "P_Ton2 DOUBLE", "P_Base1 DOUBLE", "P_Other1 DOUBLE",
				"P_Other2 DOUBLE", "P_PriceRate DOUBLE", "P_LimitMoney DOUBLE", "P_Enabled INT", "P_OpenDate DATETIME",
				"P_BeginDate DATETIME", "P_EndDate DATETIME", "P_UpdateDate DATETIME" },
			new string[] { "UserInfo", "U_Id INT NOT NULL PRIMARY KEY", "U_Name VARCHAR(50)", "U_Address VARCHAR(100)", "U_AreaId INT",
				"U_Phone VARCHAR(50)", "U_Paperwork VARCHAR(50)", "U_Square DOUBLE", "U_Remark VARCHAR(200)", "U_Status INT" },
			new string[] { "Account", "AC_Id INT NOT NULL PRIMARY KEY", "AC_UserId INT", "AC_PriceId INT", "AC_MeterNo INT",
				"AC_MeterSn VARCHAR(50)", "AC_StartCode DOUBLE", "AC_Enabled INT", "AC_MotStatus INT", "AC_OverFlat INT",
				"AC_Electric INT", "AC_UserFlag INT", "AC_ChargeAmount DOUBLE", "AC_TotalAmount DOUBLE", "AC_LeaveAmount DOUBLE",
				"AC_CardLeave DOUBLE", "AC_StallStatus INT", "AC_MagneticStatus INT", "AC_MagneticCount INT", "AC_LowTensionCount INT",
				"AC_DecimalBit INT", "AC_BrushFlag INT", "AC_BrushDate DATETIME", "AC_SavingNo INT", "AC_UpdateNo INT",
				"AC_OverflatAmount DOUBLE", "AC_TotalUserTon DOUBLE", "AC_MeterCode DOUBLE", "AC_LastSaveDate DATETIME",
				"AC_UserAmount DOUBLE", "AC_UserAmount1 DOUBLE", "AC_UserAmount2 DOUBLE", "AC_UserAmount3 DOUBLE", "AC_UserAmount4 DOUBLE",
				"AC_UserAmount5 DOUBLE", "AC_UserAmount6 DOUBLE", "AC_UserAmount7 DOUBLE", "AC_UserAmount8 DOUBLE", "AC_UserAmount9 DOUBLE",
				"AC_UserAmount10 DOUBLE", "AC_UserAmount11 DOUBLE", "AC_UserAmount12 DOUBLE", "AC_DeviceNo BIGINT", "AC_DeviceAddress INT",
				"AC_MachineId INT", "AC_OtherFlag INT", "AC_EleLevel INT", "AC_SetFlag INT", "AC_OpenDate DATETIME",
				"AC_BeginDate DATETIME", "AC_EndDate DATETIME" },
			new string[] { "Detail", "D_Id INT NOT NULL PRIMARY KEY", "D_AccountId INT", "D_KindId INT", "D_OperatorId INT",
				"D_HappenDate DATETIME", "D_SavingNo INT", "D_TotalSavingNo INT", "D_ChargeAmount DOUBLE", "D_ChargeMoney DOUBLE",
				"D_BaseMoney DOUBLE", "D_OtherMoney1 DOUBLE", "D_OtherMoney2 DOUBLE", "D_PriceRateMoney DOUBLE", "D_LastBalance DOUBLE",
				"D_Balance DOUBLE", "D_CardUpdateNo INT", "D_PriceUpdateNo INT", "D_BrushFlag INT", "D_BeginDate DATETIME",
				"D_EndDate DATETIME", "D_OldCode DOUBLE", "D_NewCode DOUBLE", "D_OldMeterSn VARCHAR(50)", "D_NewMeterSn VARCHAR(50)",
				"D_Remark VARCHAR(200)", "D_CTRate INT" }
		};

		/// <summary>
		/// The operator-log kinds the program records.
		/// </summary>
		private static readonly object[][] m_objDetailKinds = new object[][]
		{
			new object[] { 1, "Main menu opened" }, new object[] { 2, "Main menu closed" },
			new object[] { 3, "Price table deleted" }, new object[] { 4, "Price table created" },
			new object[] { 5, "Customer created" }, new object[] { 6, "Customer modified" },
			new object[] { 7, "Price table modified" }, new object[] { 8, "Price table adjusted" },
			new object[] { 9, "Account kind created" }, new object[] { 10, "Password changed" },
			new object[] { 11, "Operator modified" }, new object[] { 13, "Account opened" },
			new object[] { 14, "Charge" }, new object[] { 16, "Meter changed" }, new object[] { 23, "Free grant" }
		};

		/// <summary>
		/// The meter kinds MeterFactoty maps, each on card system 1.
		/// </summary>
		private static readonly object[][] m_objMeterKinds = new object[][]
		{
			new object[] { 1, "YA846" }, new object[] { 2, "DAE10" }, new object[] { 3, "QA830" }, new object[] { 4, "YA858" },
			new object[] { 5, "R74X_YKT" }, new object[] { 9, "WLHD" }, new object[] { 71, "JWXComp" }
		};

		/// <summary>
		/// Creates the database on the server with its tables and fixed rows, and leaves Server
		/// connected to it. False when any step fails.
		/// </summary>
		public static bool CreateDatabase(string sServer, string sPort, string sDatabase, string sUser, string sPassword, bool bIntegrated, bool bIsServer, string sPath)
		{
			try
			{
				Server_Base clsServer = ServerFactory.CreateServer(DbServerType.Sql);
				clsServer.ConnectDataBase(sServer, sPort, "", sUser, sPassword, bIntegrated, bIsServer);
				ServerFactory.CreateDbOperate(clsServer).Execute("create database if not exists `" + sDatabase.Replace("`", "") + "` character set utf8mb4");
				clsServer.ConnectDataBase(sServer, sPort, sDatabase, sUser, sPassword, bIntegrated, bIsServer);

				Server = clsServer;
				ServerName = sServer;
				ServerPort = sPort;
				DatabaseName = sDatabase;
				UserName = sUser;
				UserPsw = sPassword;
				Integrated = bIntegrated;
				IsServer = bIsServer;
				FullBackupName = sPath + sDatabase + "_Full.bak";
				DiffBackupName = sPath + sDatabase + "_Diff.bak";
				return UpgradeDatabase(DbServerType.Sql);
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Brings the database on Server to the current tables, columns and fixed rows, and
		/// records the target version as the installed one in the system ini. False on failure.
		/// </summary>
		public static bool UpgradeDatabase(DbServerType eType)
		{
			try
			{
				DbOperate clsDbOperate = ServerFactory.CreateDbOperate(Server);
				foreach (string[] saTable in m_saTables)
				{
					UpgradeTable(clsDbOperate, saTable, eType);
				}
				if (clsDbOperate.QueryValue("select O_Id from Operator where O_Name = @p0", "", "admin").Length == 0)
				{
					// The administrator holds every right; the password is changed from the main window.
					clsDbOperate.Execute("insert into Operator values (@p0, @p1, @p1, 0, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1)",
						clsDbOperate.GetMaxValue("Operator", "O_Id", 0) + 1, "admin");
				}
				if (clsDbOperate.QueryValue("select A_Id from Area where A_Parent = @p0", "", 0).Length == 0)
				{
					clsDbOperate.Execute("insert into Area values (@p0, @p1, 0)", clsDbOperate.GetMaxValue("Area", "A_Id", 0) + 1, "Main area");
				}
				if (!UpdateDatabase())
				{
					return false;
				}
				IniFile clsIniFile = new IniFile(FileOperate.GetApplicationDir() + FileOper.SysFileName);
				clsIniFile.WriteFile("SystemInfo", "VerInfo", clsIniFile.ReadFile("SystemInfo", "DestVer", "V1.4").Trim());
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Brings the fixed rows up to date: the operator-log kinds and the meter kinds (a meter
		/// kind keeps whether it is enabled). False on failure.
		/// </summary>
		public static bool UpdateDatabase()
		{
			try
			{
				DbOperate clsDbOperate = ServerFactory.CreateDbOperate(Server);
				foreach (object[] objRow in m_objDetailKinds)
				{
					if (clsDbOperate.Execute("update DetailKind set DK_Name = @p1 where DK_Id = @p0", objRow) == 0)
					{
						clsDbOperate.Execute("insert into DetailKind (DK_Id, DK_Name) values (@p0, @p1)", objRow);
					}
				}
				foreach (object[] objRow in m_objMeterKinds)
				{
					if (clsDbOperate.Execute("update MeterKind set MK_Name = @p1, MK_SysId = 1 where MK_Id = @p0", objRow) == 0)
					{
						clsDbOperate.Execute("insert into MeterKind (MK_Id, MK_Name, MK_SysId, MK_Enabled) values (@p0, @p1, 1, 1)", objRow);
					}
				}
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Creates the table when it is missing, or adds the columns it lacks.
		/// </summary>
		private static void UpgradeTable(DbOperate clsDbOperate, string[] saTable, DbServerType eType)
		{
			string[] saColumns = null;
			try
			{
				using (DbDataReader dr = clsDbOperate.GetRecord(saTable[0], "where 1 = 0"))
				{
					saColumns = new string[dr.FieldCount];
					for (int i = 0; i < dr.FieldCount; i++)
					{
						saColumns[i] = dr.GetName(i).ToUpperInvariant();
					}
				}
			}
			catch (DbException)
			{
			}
			if (saColumns == null)
			{
				clsDbOperate.Execute("create table " + saTable[0] + " (" + string.Join(", ", saTable, 1, saTable.Length - 1) + ")"
					+ (eType == DbServerType.Sql ? " character set utf8mb4" : ""));
				return;
			}
			for (int i = 1; i < saTable.Length; i++)
			{
				string sColumn = saTable[i].Substring(0, saTable[i].IndexOf(' '));
				if (Array.IndexOf(saColumns, sColumn.ToUpperInvariant()) < 0)
				{
					clsDbOperate.Execute("alter table " + saTable[0] + " add column " + saTable[i].Replace(" NOT NULL PRIMARY KEY", ""));
				}
			}
		}
	}
}
