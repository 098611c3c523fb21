using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using App.Controller;
using App.View;
using Bus.Entity;
using Bus.Public;
using Fra.Files;
using Xunit;

namespace CommonCard.Tests
{
	public class ReceiptTests
	{
		private static readonly IniFile Res = new IniFile(FileOperate.GetApplicationDir() + FileOper.ResFileName);

		[Fact]
		public void Receipt_OfASaleIsPreviewedPrintedAndExported()
		{
			using (TestDb t = new TestDb())
			using (Ui ui = new Ui())
			{
				AccountKindEntityCtr.Insert(new AccountKindEntity { Id = 1, Name = "Water", MeterId = 1, Block = 1, SysCode = 7781, SysPsw = 87654321, LimitAmount = 9999 });
				PriceEntityCtr.Insert(new PriceEntity { Id = 1, Name = "Household", AccKindId = 1, Price1 = 2.5, PriceRate = 100, LimitMoney = 10000, Enabled = 1 });
				UserInfoEntityCtr.Insert(new UserInfoEntity { Id = 1, Name = "Zhang", Address = "3 Lane", AreaId = 1, Phone = "", Paperwork = "", Remark = "", Status = 1 });
				File.WriteAllBytes(t.CardFile(), new byte[0]);
				AccountCtr ctr = new AccountCtr();
				ctr.UserId = 1;
				ctr.SellDefForm.Show();
				ctr.SellDefForm.txtOldCode.Text = "0";
				ctr.SellDefForm.txtAmount.Text = "20";
				Ui.KeyUp(ctr.SellDefForm.txtAmount);
				ctr.SellDefForm.btnWrite.PerformClick();

				string sExport = Path.Combine(t.Dir, "receipt.xls");
				string sShown = null;
				ui.On<frmPrintView>(f =>
				{
					sShown = f.grvPrintView.Text;
					f.btnPrint.PerformClick();
					f.sdlgExcel.FileName = sExport;
					// A file that another program holds open is not written; the screen says so.
					using (new FileStream(sExport, FileMode.Create, FileAccess.Write, FileShare.None))
					{
						ui.On("DialogForm", d => ((Button)d.AcceptButton).PerformClick());
						f.btnExcel.PerformClick();
					}
					Assert.Contains(sExport, ui.Messages.Last());
					ui.On("DialogForm", d => ((Button)d.AcceptButton).PerformClick());
					f.btnExcel.PerformClick();
					f.btnReturn.PerformClick();
				});
				ctr.SellDefForm.btnPrint.PerformClick();

				Assert.Contains(Res.ReadFile("UserInfo", "U_Name") + ": Zhang", sShown);
				Assert.Contains(Res.ReadFile("Detail", "D_ChargeAmount") + ": 20" + Res.ReadFile("Units", "Units2"), sShown);
				Assert.Contains(Res.ReadFile("Detail", "D_ChargeMoney") + ": 50.00", sShown);
				Assert.Contains(Res.ReadFile("Invoice", "Original"), sShown);
				string sPrinted = File.ReadAllText(Directory.GetFiles(Path.Combine(t.Dir, "printer")).Single());
				Assert.Equal(sShown.Replace("\r\n", "\n"), sPrinted);
				Assert.Contains("Zhang", File.ReadAllText(sExport));
			}
		}

		[Fact]
		public void ToolCards_ASettingCardAndATimeCardAreMadeAndReadBackAndNoCardKindIsRefused()
		{
			using (TestDb t = new TestDb())
			using (Ui ui = new Ui())
			{
				AccountKindEntityCtr.Insert(new AccountKindEntity { Id = 1, Name = "Gas", MeterId = 2, Block = 2, SysCode = 1234, SysPsw = 87654321, LimitAmount = 500, StoredAmount = 5, WeakPrompt = 10, OverFlat = 3 });
				File.WriteAllBytes(t.CardFile(), new byte[0]);
				MainCtr main = new MainCtr();
				main.MainForm.Show();
				main.MainForm.btnSellMgt.PerformClick();
				string[] saSetting = null, saTime = null;
				ui.On<frmCardDef>(f =>
				{
					Assert.Equal("Gas", f.txtAccountKind.Text);
					f.cboCardKind.SelectedIndex = -1;
					f.btnWrite.PerformClick();
					Assert.Equal(0, new FileInfo(t.CardFile()).Length);

					f.cboCardKind.SelectedIndex = 1;
					f.btnWrite.PerformClick();
					f.btnRead.PerformClick();
					saSetting = f.lstvCardInfo.Items.Cast<ListViewItem>().Select(i => i.Text + "=" + i.SubItems[1].Text).ToArray();

					f.cboCardKind.SelectedIndex = 6;
					f.dtpDate.Value = new DateTime(2027, 3, 15);
					f.btnWrite.PerformClick();
					f.btnRead.PerformClick();
					saTime = f.lstvCardInfo.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).ToArray();
					f.btnReturn.PerformClick();
				});
				main.MainForm.pnlMain.Controls.OfType<frmSellMgt>().Single().btnCardDef.PerformClick();

				Assert.Equal(Res.ReadFile("frmCardDef", "Message2"), ui.Messages[0]);
				Assert.Contains(Res.ReadFile("CardKind", "CardKind") + "=" + Res.ReadFile("CardKind", "SetCard"), saSetting);
				Assert.Contains(Res.ReadFile("AccountKind", "AK_SysCode") + "=1234", saSetting);
				Assert.Contains(Res.ReadFile("AccountKind", "AK_LimitAmount") + "=500" + Res.ReadFile("Units", "Units2"), saSetting);
				Assert.Contains(Res.ReadFile("AccountKind", "AK_StoredAmount") + "=5" + Res.ReadFile("Units", "Units2"), saSetting);
				Assert.Equal(new[] { Res.ReadFile("CardKind", "TimeCard"), "1234", "2027", "3", "15" }, saTime.Take(5).ToArray());
			}
		}
	}
}
