/*
 * Shows the login dialog and records its outcome. m_Result stays Cancel unless OK finds an
 * operator whose stored password matches. In that case the operator becomes
 * OperatorEntityCtr.CurOperator before the form closes. The caller reads Result after the dialog
 * closes to decide whether to go on.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Fra.Files;
using Bus.Public;
using Bus.Entity;
using App.View;

namespace App.Controller
{
	/// <summary>
	/// Login: an operator name and password checked against the Operator table. On success the
	/// operator becomes OperatorEntityCtr.CurOperator and Result is OK.
	/// </summary>
	public sealed class LoginCtr
	{
		private frmLogin m_frmLogin;
		private IniFile m_clsIniFile;
		/// <summary>
		/// Starts as Cancel, so closing the window any other way counts as a failed login.
		/// </summary>
		private DialogResult m_Result = DialogResult.Cancel;

		public LoginCtr()
		{
			m_frmLogin = new frmLogin();
			FormCtr.LoadSpecialEfficacy(m_frmLogin);
			m_clsIniFile = new IniFile(FileOperate.GetApplicationDir() + FileOper.ResFileName);

			m_frmLogin.Load += new EventHandler(m_frmLogin_Load);
			m_frmLogin.btnOk.Click += new EventHandler(btnOk_Click);
			m_frmLogin.btnExit.Click += new EventHandler(btnExit_Click);
			// Pressing Enter in the dialog triggers OK.
			m_frmLogin.AcceptButton = m_frmLogin.btnOk;
		}

		/// <summary>
		/// 获取登录窗体
		/// </summary>
		public frmLogin LoginForm
		{
			get { return m_frmLogin; }
		}

		/// <summary>
		/// OK after a successful login, Cancel otherwise.
		/// </summary>
		public DialogResult Result
		{
			get { return m_Result; }
		}

		private void m_frmLogin_Load(object sender, EventArgs e)
		{
			try
			{
				m_frmLogin.BackgroundImage = Image.FromFile(FileOperate.GetApplicationDir() + "Main.bmp");
				m_frmLogin.Text = m_clsIniFile.ReadFile("frmLogin", "frmLogin", "Load error!").Trim();
				m_frmLogin.lblName.Text = m_clsIniFile.ReadFile("frmLogin", "lblName").Trim();
				m_frmLogin.lblPassword.Text = m_clsIniFile.ReadFile("frmLogin", "lblPassword").Trim();
				m_frmLogin.btnOk.Text = m_clsIniFile.ReadFile("frmLogin", "btnOk").Trim();
				m_frmLogin.btnExit.Text = m_clsIniFile.ReadFile("frmLogin", "btnExit").Trim();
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
				if (m_frmLogin.txtName.Text.Trim().Length == 0)
				{
					MessageBox.Show(m_clsIniFile.ReadFile("frmLogin", "Message1"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					return;
				}
				OperatorEntity clsOperator = OperatorEntityCtr.NameToEntity(m_frmLogin.txtName.Text.Trim());
				// An unknown name (null) and a wrong password get the same message. Only the typed
				// password is trimmed before comparing, and the box is cleared for another try.
				if (clsOperator == null || clsOperator.Password != m_frmLogin.txtPassword.Text.Trim())
				{
					MessageBox.Show(m_clsIniFile.ReadFile("frmLogin", "Message2"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					m_frmLogin.txtPassword.Text = "";
					return;
				}
				// CurOperator is set before Result becomes OK, so anyone who sees OK can rely on
				// it.
				OperatorEntityCtr.CurOperator = clsOperator;
				m_Result = DialogResult.OK;
				m_frmLogin.Close();
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void btnExit_Click(object sender, EventArgs e)
		{
			// Resets the result explicitly, so Exit always reports Cancel.
			m_Result = DialogResult.Cancel;
			m_frmLogin.Close();
		}
	}
}
