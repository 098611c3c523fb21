/*
 * Checks the data layer against a database opened by TestDb, running on both the Sql and Access
 * engines where a theory lists them. It covers generic DbOperate calls, the max-value lookup,
 * transactions on the shared DBOper.Server connection, creating and upgrading the schema, the
 * entity controllers and full backup.
 */
using System;
using System.Data.Common;
using System.IO;
using Bus.Entity;
using Bus.Public;
using Fra.DBServer;
using Fra.Files;
using Xunit;

namespace CommonCard.Tests
{
	public class DataLayerTests
	{
		[Theory]
		[InlineData(DbServerType.Sql)]
		[InlineData(DbServerType.Access)]
		public void DbOperate_RunsTheCallersFormsOnBothEngines(DbServerType eType)
		{
			using (TestDb t = new TestDb(eType))
			{
				DbOperate db = t.Db;
				// The apostrophe in O'Brien is bound through @p0, which shows that positional
				// parameters reach both engines intact.
				db.Execute("insert into UserInfo (U_Id, U_Name, U_AreaId, U_Status) values (7, @p0, 1, 2)", "O'Brien");
				db.Execute("insert into UserInfo (U_Id, U_Name, U_AreaId, U_Status) values (8, 'Li', 1, 5)");

				// Row 8 comes first because of the descending order clause passed as the tail of
				// the query.
				using (DbDataReader dr = db.GetRecord("UserInfo", "order by U_Id desc"))
				{
					Assert.True(dr.Read());
					Assert.Equal(8, (int)dr["U_Id"]);
				}
				// These parallel arrays build the where clause. U_AreaId = A_Id joins the tables,
				// and U_Status in (2,3) keeps row 7 (status 2) but drops row 8 (status 5), so
				// exactly one row is read.
				using (DbDataReader dr = db.GetRecord(new string[] { "UserInfo", "Area" }, new string[] { "*" },
					new string[] { "U_AreaId", "U_Status" }, new string[] { "=", " in " }, new string[] { "A_Id", "(2,3)" },
					new string[] { "and", "" }, "order by U_Id"))
				{
					Assert.True(dr.Read());
					Assert.Equal("O'Brien", dr["U_Name"].ToString());
					Assert.Equal("Main area", dr["A_Name"].ToString());
					Assert.False(dr.Read());
				}
				// A whole condition passed as keyField, with empty relation and value.
				Assert.Equal("8", db.GetFieldValue("UserInfo", "max(U_Id)", " U_Name in ('Li') and U_Status = 5", "", "", "-1"));
				// Row 7 is found only if ToDbString turns the embedded apostrophe into valid SQL
				// text.
				Assert.Equal("7", db.GetFieldValue("UserInfo", "U_Id", "U_Name", "=", db.ToDbString("O'Brien"), "-1"));
				Assert.Equal("-1", db.GetFieldValue("UserInfo", "U_Id", "U_Name", "=", db.ToDbString("nobody"), "-1"));
				// Row 7 exists but its U_Phone was never set, so the default "none" comes back,
				// just as it does when no row matches.
				Assert.Equal("none", db.GetFieldValue("UserInfo", "U_Phone", "U_Id", "=", "7", "none"));
				Assert.True(db.CheckRecord("UserInfo", "U_Name", "=", db.ToDbString("Li")));
				// No row has U_Id 8 together with U_Status 2, so the and-joined check is false.
				Assert.False(db.CheckRecord(new string[] { "UserInfo" }, new string[] { "U_Id", "U_Status" }, new string[] { "=", "=" },
					new string[] { "8", "2" }, new string[] { "and", "" }));

				// UpdateRecord and DeleteRecord return the number of affected rows, which is 1
				// here.
				Assert.Equal(1, db.UpdateRecord("UserInfo", "U_Phone", db.ToDbString("555"), "U_Id", "=", "8"));
				Assert.Equal("555", t.Value("select U_Phone from UserInfo where U_Id = 8"));
				Assert.Equal(1, db.DeleteRecord("UserInfo", "U_Id", "=", "8"));
				Assert.False(db.CheckRecord("UserInfo", "U_Id", "=", "8"));
			}
		}

		[Fact]
		public void GetMaxValue_IsTheLargestAtOrAboveTheStartOrTheStart()
		{
			using (TestDb t = new TestDb())
			{
				// With rows 3 and 2005 present, the result is the larger of the column maximum and
				// the start. For example, a start of 4000 beats 2005.
				t.Db.Execute("insert into Machine values (3, 'a'), (2005, 'b')");
				Assert.Equal(2005L, t.Db.GetMaxValue("Machine", "M_Id", 0));
				Assert.Equal(2005L, t.Db.GetMaxValue("Machine", "M_Id", 2005));
				Assert.Equal(4000L, t.Db.GetMaxValue("Machine", "M_Id", 4000));
			}
		}

		[Fact]
		public void CommandsJoinTheOpenTransactionAndARollbackLeavesNoRow()
		{
			using (TestDb t = new TestDb())
			{
				// The transaction is set on the shared DBOper.Server, so the controller's insert
				// joins it and is undone by the rollback.
				DBOper.Server.Transaction = DBOper.Server.Conection.BeginTransaction();
				OperatorEntityCtr.Insert(1, 5);
				Assert.Equal("1", t.Value("select count(*) from OperatorLog"));
				DBOper.Server.Transaction.Rollback();
				Assert.Equal("0", t.Value("select count(*) from OperatorLog"));
				// After the rollback commands run on their own again.
				OperatorEntityCtr.Insert(1, 5);
				Assert.Equal("1", t.Value("select count(*) from OperatorLog"));
			}
		}

		[Theory]
		[InlineData(DbServerType.Sql)]
		[InlineData(DbServerType.Access)]
		public void CreateAndUpgrade_GiveTheTablesAndTheSeedAndRecordTheVersion(DbServerType eType)
		{
			using (TestDb t = new TestDb(eType))
			{
				// A new database carries its seed: an admin operator, seven enabled meter kinds of
				// system 1, named detail kinds and an area whose parent is 0.
				Assert.Equal("admin", t.Value("select O_Password from Operator where O_Name = 'admin'"));
				Assert.Equal("7", t.Value("select count(*) from MeterKind where MK_SysId = 1 and MK_Enabled = 1"));
				Assert.Equal("Free grant", t.Value("select DK_Name from DetailKind where DK_Id = 23"));
				Assert.Equal("0", t.Value("select A_Parent from Area"));
				// Creation also records the version in the SystemInfo section of the system ini
				// file.
				Assert.Equal("V1.4", new IniFile(FileOperate.GetApplicationDir() + FileOper.SysFileName).ReadFile("SystemInfo", "VerInfo"));

				// An older database: a missing column and a changed fixed row are brought back,
				// a meter kind keeps being switched off, and the seed is not doubled.
				t.Db.Execute("drop table Machine");
				t.Db.Execute("update DetailKind set DK_Name = 'x' where DK_Id = 14");
				t.Db.Execute("update MeterKind set MK_Enabled = 0 where MK_Id = 71");
				Assert.True(DBOper.UpgradeDatabase(eType));
				// The dropped Machine table is recreated by the upgrade but left empty.
				Assert.Equal("0", t.Value("select count(*) from Machine"));
				Assert.Equal("Charge", t.Value("select DK_Name from DetailKind where DK_Id = 14"));
				Assert.Equal("0", t.Value("select MK_Enabled from MeterKind where MK_Id = 71"));
				Assert.Equal("1", t.Value("select count(*) from Operator"));
			}
		}

		[Fact]
		public void EntityControllers_InsertAndUpdateAreReadBack()
		{
			using (TestDb t = new TestDb())
			{
				UserInfoEntity u = new UserInfoEntity { Id = 5, Name = "Wang", Address = "1 Road", AreaId = 1, Phone = "123", Paperwork = "", Square = 80.5, Remark = "", Status = 1 };
				UserInfoEntityCtr.Insert(u);
				u.Status = 2;
				u.Phone = "456";
				// Update rewrites the changed phone and status, and the row is then read back
				// through the six-argument GetRecord.
				UserInfoEntityCtr.Update(u);
				using (DbDataReader dr = t.Db.GetRecord("UserInfo", "*", "U_Id", "=", "5", ""))
				{
					Assert.True(dr.Read());
					Assert.Equal("Wang", dr["U_Name"].ToString());
					Assert.Equal("456", dr["U_Phone"].ToString());
					Assert.Equal(2, (int)dr["U_Status"]);
					// Numeric columns are compared through their text, so the check does not
					// depend on the stored type.
					Assert.Equal(80.5, double.Parse(dr["U_Square"].ToString()));
				}

				AccountEntityCtr.Insert(new AccountEntity { Id = 1, UserId = 5, PriceId = 1, MeterNo = 2001, MeterSn = "S1", Enabled = 1, UserAmount12 = 3 });
				// This second entity is built fresh with only a few properties set, so any column
				// that Update filled from defaults would show up as changed.
				AccountEntityCtr.Update(new AccountEntity { Id = 1, BrushFlag = 1, LeaveAmount = 12, CardLeave = 0, MeterSn = "changed" });
				using (DbDataReader dr = t.Db.GetRecord("Account", "*", "AC_Id", "=", "1", ""))
				{
					Assert.True(dr.Read());
					Assert.Equal(1, (int)dr["AC_BrushFlag"]);
					Assert.Equal(12.0, double.Parse(dr["AC_LeaveAmount"].ToString()));
					// A card read leaves what the card does not carry as it was.
					Assert.Equal("S1", dr["AC_MeterSn"].ToString());
					Assert.Equal(3.0, double.Parse(dr["AC_UserAmount12"].ToString()));
				}
			}
		}

		[Theory]
		[InlineData(DbServerType.Sql)]
		[InlineData(DbServerType.Access)]
		public void FullBackup_WritesACopyThatHoldsTheRows(DbServerType eType)
		{
			using (TestDb t = new TestDb(eType))
			{
				UserInfoEntityCtr.Insert(new UserInfoEntity { Id = 9, Name = "Backed up", Address = "", AreaId = 1, Phone = "", Paperwork = "", Remark = "" });
				string sFile = Path.Combine(t.Dir, "full.bak");
				// What gets checked depends on the engine: the Sql backup is read as text and must
				// contain the name, while the Access backup is opened as a database and queried.
				t.Db.BackupByFull(DBOper.DatabaseName, sFile);
				if (eType == DbServerType.Sql)
				{
					Assert.Contains("Backed up", File.ReadAllText(sFile));
				}
				else
				{
					// The copy gets its own Server_Base, so DBOper.Server stays connected to the
					// test database.
					Server_Base clsCopy = ServerFactory.CreateServer(DbServerType.Access);
					clsCopy.ConnectDataBase("", sFile, "", "", true);
					Assert.Equal("Backed up", ServerFactory.CreateDbOperate(clsCopy).QueryValue("select U_Name from UserInfo where U_Id = 9", ""));
					clsCopy.DisconnectDataBase();
				}
			}
		}
	}
}
