/*
 * Changes one operator's password in the Operator table. The caller sets m_sOperator to that
 * operator's name before the form loads, since Load appends it to the title and OK uses it in
 * every query. OK checks the typed old password against the stored one and requires a non-empty
 * new password typed the same twice. It then updates the row and logs the change in one
 * transaction, followed by a differential backup when running on a server.
 */
using System;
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
	/// Changes the password of one operator (m_sOperator): the old password, the new one and
	/// the new one again.
	/// </summary>
	public sealed class PasswordMgtCtr
	{
		/// <summary>
		/// Name of the operator whose password is changed.
		/// </summary>
		public string m_sOperator = "";

		private frmPasswordMgt m_frmPasswordMgt;
		private IniFile m_clsIniFile;
		private DbOperate m_clsDbOperate;

		public PasswordMgtCtr()
		{
			m_frmPasswordMgt = new frmPasswordMgt();
			FormCtr.LoadSpecialEfficacy(m_frmPasswordMgt);
			m_clsIniFile = new IniFile(FileOperate.GetApplicationDir() + FileOper.ResFileName);
			m_clsDbOperate = ServerFactory.CreateDbOperate(DBOper.Server);

			m_frmPasswordMgt.Load += new EventHandler(m_frmPasswordMgt_Load);
			m_frmPasswordMgt.btnOk.Click += new EventHandler(btnOk_Click);
			m_frmPasswordMgt.btnExit.Click += new EventHandler(btnExit_Click);
		}

		/// <summary>
		/// 获取密码窗体
		/// </summary>
		public frmPasswordMgt PasswordMgt
		{
			get { return m_frmPasswordMgt; }
		}

		private void m_frmPasswordMgt_Load(object sender, EventArgs e)
		{
			try
			{
				m_frmPasswordMgt.BackgroundImage = Image.FromFile(FileOperate.GetApplicationDir() + "Main.bmp");
				// The operator's name is appended to the title, so m_sOperator must be set before
				// the form is shown.
				m_frmPasswordMgt.Text = m_clsIniFile.ReadFile("frmPasswordMgt", "frmPasswordMgt", "Load error!").Trim() + " " + m_sOperator;
				m_frmPasswordMgt.lblOldPassword.Text = m_clsIniFile.ReadFile("frmPasswordMgt", "lblOldPassword").Trim();
				m_frmPasswordMgt.lblNewPassword.Text = m_clsIniFile.ReadFile("frmPasswordMgt", "lblNewPassword").Trim();
				m_frmPasswordMgt.lblRepeatPassword.Text = m_clsIniFile.ReadFile("frmPasswordMgt", "lblRepeatPassword").Trim();
				m_frmPasswordMgt.btnOk.Text = m_clsIniFile.ReadFile("frmPasswordMgt", "btnOk").Trim();
				m_frmPasswordMgt.btnExit.Text = m_clsIniFile.ReadFile("frmPasswordMgt", "btnExit").Trim();
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void btnOk_Click(object sender, EventArgs e)
		{
			try
			{
				// The stored password for m_sOperator must equal the trimmed old-password text;
				// otherwise Message1 is shown and nothing changes.
				if (m_clsDbOperate.QueryValue("select O_Password from Operator where O_Name = @p0", null, m_sOperator) != m_frmPasswordMgt.txtOldPassword.Text.Trim())
				{
					MessageBox.Show(m_clsIniFile.ReadFile("frmPasswordMgt", "Message1"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					return;
				}
				// Checked after the old password, so a wrong old password is reported first.
				if (m_frmPasswordMgt.txtNewPassword.Text.Trim().Length == 0)
				{
					MessageBox.Show(m_clsIniFile.ReadFile("frmPasswordMgt", "Message2"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					return;
				}
				// Both entries are trimmed, so ' abc' and 'abc ' match and 'abc' is what gets
				// stored.
				if (m_frmPasswordMgt.txtNewPassword.Text.Trim() != m_frmPasswordMgt.txtRepeatPassword.Text.Trim())
				{
					MessageBox.Show(m_clsIniFile.ReadFile("frmPasswordMgt", "Message3"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					return;
				}
				// The update and the log entry are committed together, or both are rolled back.
				DBOper.Server.Transaction = DBOper.Server.Conection.BeginTransaction();
				try
				{
					m_clsDbOperate.Execute("update Operator set O_Password = @p0 where O_Name = @p1", m_frmPasswordMgt.txtNewPassword.Text.Trim(), m_sOperator);
					// The entry is logged under CurOperator, the logged-in operator, who need not
					// be m_sOperator.
					OperatorEntityCtr.Insert(OperatorEntityCtr.CurOperator.Id, (int)EnumProc.DetailKind.修改密码);
					DBOper.Server.Transaction.Commit();
				}
				catch (Exception exc)
				{
					MessageBox.Show(exc.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
					DBOper.Server.Transaction.Rollback();
					return;
				}
				// The backup runs only after a commit, and only when DBOper.IsServer is true.
				if (DBOper.IsServer)
				{
					m_clsDbOperate.BackupByDiff(DBOper.DatabaseName, DBOper.DiffBackupName);
				}
				MessageBox.Show(m_clsIniFile.ReadFile("frmPasswordMgt", "Message4"), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
				m_frmPasswordMgt.Close();
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void btnExit_Click(object sender, EventArgs e)
		{
			m_frmPasswordMgt.Close();
		}
	}
}
