using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using App.Controller;
using Bus.Entity;
using Bus.Public;
using Fra.DBServer;
using Fra.Files;
using Microsoft.Win32;
using Xunit;

namespace CommonCard.Tests
{
	public class StartupTests
	{
		private static readonly IniFile Res = new IniFile(FileOperate.GetApplicationDir() + FileOper.ResFileName);

		[Fact]
		public void FreshStart_WritesDefaultsAndCreatesTheDatabaseThroughTheCreateScreen()
		{
			string sName = "cc_create_" + Guid.NewGuid().ToString("N").Substring(0, 8);
			FileOper.SysFileName = sName + ".ini";
			try
			{
				FileOper.SetDefaultInfo();
				IniFile clsIni = new IniFile(FileOperate.GetApplicationDir() + FileOper.SysFileName);
				Assert.Equal("true", clsIni.ReadFile("DatabaseInfo", "Integrated"));
				Assert.Equal(FileOperate.GetApplicationDir(), clsIni.ReadFile("DatabaseInfo", "DatabasePath"));

				using (Ui ui = new Ui())
				{
					DatabaseCtr ctr = new DatabaseCreateCtr();
					ctr.DatabaseSetForm.Show();
					Assert.True(ctr.DatabaseSetForm.rdoWindows.Checked);
					ctr.DatabaseSetForm.txtDatabase.Text = sName;
					ctr.DatabaseSetForm.txtUser.Text = "";
					ctr.DatabaseSetForm.btnOk.PerformClick();
					Assert.True(ui.Saw(Res.ReadFile("frmDatabaseSet", "Message12")));
					Assert.NotEqual(DialogResult.OK, ctr.Result);

					ctr.DatabaseSetForm.txtUser.Text = "root";
					ctr.DatabaseSetForm.btnOk.PerformClick();
					Assert.True(ui.Saw(Res.ReadFile("frmDatabaseSet", "Message2")));
					Assert.Equal(DialogResult.OK, ctr.Result);
				}
				Assert.Equal(sName, new IniFile(FileOperate.GetApplicationDir() + FileOper.SysFileName).ReadFile("DatabaseInfo", "Database"));
				Assert.Equal("admin", ServerFactory.CreateDbOperate(DBOper.Server).QueryValue("select O_Name from Operator", ""));
			}
			finally
			{
				ServerFactory.CreateDbOperate(DBOper.Server).Execute("drop database if exists " + sName);
				DBOper.Server.DisconnectDataBase();
				File.Delete(FileOperate.GetApplicationDir() + FileOper.SysFileName);
			}
		}

		[Fact]
		public void Licence_RefusesWithNothingStoredAWrongCodeAndAClockSetBack()
		{
			using (TestDb t = new TestDb())
			{
				Assert.False(RegistOper.CheckRegisterStatus());
				Assert.True(RegistOper.CheckRegisterDate());

				using (Ui ui = new Ui())
				{
					RegisterWizardCtr ctr = new RegisterWizardCtr();
					ctr.RegisterForm.Show();
					ctr.RegisterForm.txtRegister.Text = "0123456789ABCDEF00001234";
					ctr.RegisterForm.btnOk.PerformClick();
					Assert.True(ui.Saw(Res.ReadFile("frmRegister", "Message3")));
					Assert.NotEqual(DialogResult.OK, ctr.Result);
				}
				Assert.Equal("", RegEdit.ReadLocalMachine(FileOper.RegKeyName, "RegCode", ""));
				Assert.False(RegistOper.CheckRegisterStatus());

				Assert.True(RegistOper.CheckDateTime());
				OperatorEntityCtr.Insert(1, 1);
				t.Db.Execute("update OperatorLog set OL_HappenDate = @p0", DateTime.Now.AddDays(1));
				Assert.False(RegistOper.CheckDateTime());
			}
		}

		[Fact]
		public void Login_AcceptsTheRightPasswordAndRefusesAWrongOne()
		{
			using (TestDb t = new TestDb())
			using (Ui ui = new Ui())
			{
				OperatorEntityCtr.CurOperator = null;
				LoginCtr ctr = new LoginCtr();
				ctr.LoginForm.Show();
				ctr.LoginForm.txtName.Text = "admin";
				ctr.LoginForm.txtPassword.Text = "wrong";
				ctr.LoginForm.btnOk.PerformClick();
				Assert.True(ui.Saw(Res.ReadFile("frmLogin", "Message2")));
				Assert.Null(OperatorEntityCtr.CurOperator);

				ctr.LoginForm.txtPassword.Text = "admin";
				ctr.LoginForm.btnOk.PerformClick();
				Assert.Equal(DialogResult.OK, ctr.Result);
				Assert.Equal(1, OperatorEntityCtr.CurOperator.PriceRank);
			}
		}

		[Fact]
		public void AccountKind_IsCreatedByItsMeterRulesAndASecondOnTheSameBlockIsRefused()
		{
			using (TestDb t = new TestDb())
			using (Ui ui = new Ui())
			{
				AccountDefCtr ctr = new AccountDefCreateCtr();
				ctr.AccountKindDef.Show();
				ctr.AccountKindDef.cboMeterKind.SelectedIndex = ctr.AccountKindDef.cboMeterKind.Items.IndexOf("YA846");
				Assert.Equal("9999", ctr.AccountKindDef.txtLimitAmount.Text);
				ctr.AccountKindDef.txtName.Text = "Water";
				ctr.AccountKindDef.txtSysCode.Text = "1234";
				Ui.Type(ctr.AccountKindDef.txtStoredAmount, "5.6");
				ctr.AccountKindDef.btnOk.PerformClick();
				Assert.True(ui.Saw(Res.ReadFile("frmAccountDef", "Message10")));
				Assert.Equal("1", t.Value("select AK_Block from AccountKind where AK_Name = 'Water' and AK_MeterId = 1"));
				Assert.Equal("87654321", t.Value("select AK_SysPsw from AccountKind where AK_Name = 'Water'"));
				// The meter keeps whole amounts: the 6 after the separator is refused as typed.
				Assert.Equal("5", t.Value("select AK_StoredAmount from AccountKind where AK_Name = 'Water'"));
				Assert.Equal("9", t.Value("select OL_DetailKind from OperatorLog"));

				AccountDefCtr ctrSecond = new AccountDefCreateCtr();
				ctrSecond.AccountKindDef.Show();
				ctrSecond.AccountKindDef.cboMeterKind.SelectedIndex = ctrSecond.AccountKindDef.cboMeterKind.Items.IndexOf("DAE10");
				ctrSecond.AccountKindDef.txtName.Text = "Water 2";
				ctrSecond.AccountKindDef.btnOk.PerformClick();
				Assert.True(ui.Saw(Res.ReadFile("frmAccountDef", "Message15")));
				Assert.Equal("1", t.Value("select count(*) from AccountKind"));

				// The meters of a family that shares its system code offer the stored one, locked.
				AccountKindEntityCtr.Insert(new AccountKindEntity { Id = 5, Name = "Gas", MeterId = 71, Block = 1, SysCode = 4321, SysPsw = 87654321 });
				foreach (string sMeter in new[] { "DAE10", "R74X_YKT", "JWXComp" })
				{
					ctrSecond.AccountKindDef.cboMeterKind.SelectedIndex = ctrSecond.AccountKindDef.cboMeterKind.Items.IndexOf(sMeter);
					Assert.Equal(sMeter == "JWXComp" ? "4321" : "1234", ctrSecond.AccountKindDef.txtSysCode.Text);
					Assert.False(ctrSecond.AccountKindDef.txtSysCode.Enabled);
				}
			}
		}

		[Fact]
		public void MainWindow_LogsItsOpeningAndClosingAndBacksUpOnTheServer()
		{
			using (TestDb t = new TestDb())
			{
				DBOper.IsServer = true;
				MainCtr ctr = new MainCtr();
				ctr.MainForm.Show();
				Assert.Equal("1", t.Value("select OL_DetailKind from OperatorLog where OL_Id = 1"));
				Assert.True(File.Exists(DBOper.DiffBackupName));
				ctr.MainForm.Close();
				Assert.Equal("2", t.Value("select OL_DetailKind from OperatorLog where OL_Id = 2"));
				Assert.True(File.Exists(DBOper.FullBackupName));
			}
		}

		[Fact]
		public void Start_OnAnEmptyDatabaseFileUpgradesItThenStopsAtTheLicence()
		{
			StartUnregistered(ui => ui.On<App.View.frmRegister>(f => f.btnExit.PerformClick()), saMessages =>
			{
				Assert.Equal(new[] { Res.ReadFile("frmRegister", "Message5") }, saMessages);
				Assert.Equal("7", ServerFactory.CreateDbOperate(DBOper.Server).QueryValue("select count(*) from MeterKind", ""));
				Assert.Equal("V1.4", new IniFile(FileOperate.GetApplicationDir() + FileOper.SysFileName).ReadFile("SystemInfo", "VerInfo"));
			});
		}

		[Fact]
		public void Start_ClosingTheRegistrationDialogOtherwiseThanByItsButtonsEndsTheStart()
		{
			bool bLogin = false;
			// A refused code first: the close after it must still end the start. Were the start to go
			// on, a second dialog (expired) and the login would open.
			StartUnregistered(ui => ui.On<App.View.frmRegister>(f =>
				{
					f.txtRegister.Text = "0123456789ABCDEF00001234";
					f.btnOk.PerformClick();
					f.Close();
				}).On<App.View.frmRegister>(f => f.Close()).On<App.View.frmLogin>(f => { bLogin = true; f.Close(); }),
				saMessages =>
				{
					Assert.Equal(new[] { Res.ReadFile("frmRegister", "Message5"), Res.ReadFile("frmRegister", "Message3") }, saMessages);
					Assert.False(bLogin);
				});
		}

		/// <summary>
		/// Runs Main on an empty database file with nothing registered, the dialogs driven by the
		/// script; the check gets the messages shown once Main has returned.
		/// </summary>
		private static void StartUnregistered(Action<Ui> script, Action<string[]> check)
		{
			string sMdb = FileOperate.GetApplicationDir() + "TMWE_DB.mdb";
			FileOper.SysFileName = "cc_start_" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".ini";
			FileOper.RegKeyName = @"SOFTWARE\CommonCardTest\" + Path.GetFileNameWithoutExtension(FileOper.SysFileName);
			File.WriteAllBytes(sMdb, new byte[0]);
			try
			{
				string[] saMessages;
				using (Ui ui = new Ui())
				{
					script(ui);
					typeof(MainCtr).Assembly.GetType("App.CommonCard.CommonCard")
						.GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
					saMessages = ui.Messages.ToArray();
				}
				check(saMessages);
			}
			finally
			{
				DBOper.Server.DisconnectDataBase();
				File.Delete(sMdb);
				File.Delete(FileOperate.GetApplicationDir() + FileOper.SysFileName);
				Registry.LocalMachine.DeleteSubKeyTree(FileOper.RegKeyName, false);
			}
		}
	}
}
