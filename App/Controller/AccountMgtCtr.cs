/*
 * Shows every account kind with its meter kind name and block, and lets an operator whose
 * AccountRank is 1 open the create dialog. Load writes the captions, sets the create button's
 * visibility and fills the list. After the create dialog closes, the list is filled again, so a
 * new kind appears without reopening the panel.
 */
using System;
using System.Data.Common;
using System.Drawing;
using System.Windows.Forms;
using Fra.Files;
using Fra.DBServer;
using Bus.Public;
using Bus.Entity;
using App.View;

namespace App.Controller
{
	/// <summary>
	/// The account-kind panel: the account kinds and, for an operator with the account right,
	/// creating one.
	/// </summary>
	public sealed class AccountMgtCtr
	{
		private frmAccountMgt m_frmAccountMgt;
		private IniFile m_clsIniFile;
		private DbOperate m_clsDbOperate;

		public AccountMgtCtr()
		{
			m_frmAccountMgt = new frmAccountMgt();
			FormCtr.LoadSpecialEfficacy(m_frmAccountMgt);
			m_clsIniFile = new IniFile(FileOperate.GetApplicationDir() + FileOper.ResFileName);
			m_clsDbOperate = ServerFactory.CreateDbOperate(DBOper.Server);

			m_frmAccountMgt.Load += new EventHandler(m_frmAccountMgt_Load);
			m_frmAccountMgt.btnCreate.Click += new EventHandler(btnCreate_Click);
			m_frmAccountMgt.btnReturn.Click += new EventHandler(btnReturn_Click);
		}

		/// <summary>
		/// 获取账户管理窗体
		/// </summary>
		public frmAccountMgt AccountMgtForm
		{
			get { return m_frmAccountMgt; }
		}

		private void m_frmAccountMgt_Load(object sender, EventArgs e)
		{
			try
			{
				m_frmAccountMgt.BackgroundImage = Image.FromFile(FileOperate.GetApplicationDir() + "Back.bmp");
				m_frmAccountMgt.clmId.Text = m_clsIniFile.ReadFile("AccountKind", "AK_Id").Trim();
				m_frmAccountMgt.clmName.Text = m_clsIniFile.ReadFile("AccountKind", "AK_Name").Trim();
				m_frmAccountMgt.clmMeterKind.Text = m_clsIniFile.ReadFile("AccountKind", "AK_MeterId").Trim();
				m_frmAccountMgt.clmBlock.Text = m_clsIniFile.ReadFile("AccountKind", "AK_Block").Trim();
				m_frmAccountMgt.btnCreate.Text = m_clsIniFile.ReadFile("frmAccountMgt", "btnCreate").Trim();
				m_frmAccountMgt.btnReturn.Text = m_clsIniFile.ReadFile("frmAccountMgt", "btnReturn").Trim();
				// Only an operator with account rank 1 may define account kinds.
				m_frmAccountMgt.btnCreate.Visible = OperatorEntityCtr.CurOperator.AccountRank == 1;
				FillListView();
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Rebuilt from scratch each time. The join on AK_MeterId = MK_Id leaves out any account
		/// kind whose meter kind row is missing.
		/// </summary>
		private void FillListView()
		{
			m_frmAccountMgt.lstvAccountKind.Items.Clear();
			using (DbDataReader dr = m_clsDbOperate.Query("select AK_Id, AK_Name, MK_Name, AK_Block from AccountKind, MeterKind where AK_MeterId = MK_Id order by AK_Id"))
			{
				while (dr.Read())
				{
					// The columns follow the headers set on Load: id, name, meter kind, then
					// block.
					ListViewItem item = m_frmAccountMgt.lstvAccountKind.Items.Add(dr["AK_Id"].ToString());
					item.SubItems.Add(dr["AK_Name"].ToString().Trim());
					item.SubItems.Add(dr["MK_Name"].ToString().Trim());
					item.SubItems.Add(dr["AK_Block"].ToString());
				}
			}
		}

		private void btnCreate_Click(object sender, EventArgs e)
		{
			try
			{
				// ShowDialog blocks until the dialog closes, so the refresh below sees whatever it
				// saved; a cancelled dialog just reloads the same rows.
				AccountDefCtr clsAccountDefCtr = new AccountDefCreateCtr();
				clsAccountDefCtr.AccountKindDef.ShowDialog();
				FillListView();
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void btnReturn_Click(object sender, EventArgs e)
		{
			m_frmAccountMgt.Close();
		}
	}
}
