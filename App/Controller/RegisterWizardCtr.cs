/*
 * Runs a registration dialog that shows a random eight-digit number, checks the 24-character code
 * typed against it, and stores the accepted code in the registry. The constructor builds the form,
 * wires the buttons and Load, and opens the INI file that supplies captions, messages and the XOR
 * key. On Load the captions are filled and a fresh random number is shown. OK runs CheckText,
 * which decodes the code in place in the text box before verifying it; btnOk_Click then reads that
 * decoded text back, so CheckText must run first.
 */
using Bus.Entity;
using Bus.Public;
using System;
using System.Drawing;
using System.Windows.Forms;
using Fra.Files;
using Fra.Communications;
using Fra.DBServer;

namespace App.Controller
{
	public sealed class RegisterWizardCtr
	{

		//窗体
		private App.View.frmRegister	m_frmRegister;


		//INI参数
		private IniFile					m_clsIniFile;

		//输出结果
		private DialogResult			m_Result;

		#region 公共成员
		public App.View.frmRegister RegisterForm
		{
			set{m_frmRegister = value;}
			get{return m_frmRegister;}
		}
		/// <summary>
		/// Keeps its default value unless a button sets it: Cancel from btnCancel_Click, or OK only
		/// after a code passes CheckText and is written to the registry; callers read it after the
		/// form closes.
		/// </summary>
		public DialogResult Result
		{
			set{m_Result = value;}
			get{return m_Result;}
		}
		#endregion

		#region 构造函数
		public RegisterWizardCtr()
		{
			m_frmRegister						= new App.View.frmRegister();
			FormCtr.LoadSpecialEfficacy(m_frmRegister);

			//从配置文件取得状态信息
			m_clsIniFile						= new IniFile(FileOperate.GetApplicationDir() + FileOper.ResFileName);

			//注册事件
			m_frmRegister.btnOk.Click			+= new System.EventHandler(this.btnOk_Click);
			m_frmRegister.btnExit.Click			+= new System.EventHandler(this.btnCancel_Click);
			m_frmRegister.Load					+= new EventHandler(this.m_frmRegister_Load);
		}
		#endregion

		#region 保护方法
		private void InitFormView()
		{
			//读配置信息
			m_frmRegister.BackgroundImage	= Image.FromFile(FileOperate.GetApplicationDir() + "Main.bmp");

			// The third argument is the caption used when the INI has no entry for the window
			// title.
			this.m_frmRegister.Text			= m_clsIniFile.ReadFile("frmRegister", "frmRegister", "Load error!").Trim();
			m_frmRegister.btnOk.Text		= m_clsIniFile.ReadFile("frmRegister", "btnOk").Trim();
			m_frmRegister.btnExit.Text		= m_clsIniFile.ReadFile("frmRegister", "btnExit").Trim();
			m_frmRegister.lblInfo.Text		= m_clsIniFile.ReadFile("frmRegister", "lblInfo").Trim();
			m_frmRegister.lblRandom.Text	= m_clsIniFile.ReadFile("frmRegister", "lblRandom").Trim();
			m_frmRegister.lblRegister.Text	= m_clsIniFile.ReadFile("frmRegister", "lblRegister").Trim();
		}
		private void SetFormView()
		{
			Random random					= new Random();

			// Next(89999999) returns 0 to 89999998, so the shown number is always eight digits,
			// from 10000000 to 99999998.
			m_frmRegister.txtRandom.Text	= (10000000 + random.Next(89999999)).ToString();
		}
		private bool CheckText()
		{
			if(this.m_frmRegister.txtRegister.Text.Length <= 0)
			{
				MessageBox.Show(m_clsIniFile.ReadFile("frmRegister", "Message1"), "", MessageBoxButtons.OK, MessageBoxIcon.Information); 
				return false;
			}
			// The code is read as 16 hex characters that are XOR-decoded, followed by 8 hex
			// characters that are kept as they are.
			if(this.m_frmRegister.txtRegister.Text.Length != 24)
			{
				MessageBox.Show(m_clsIniFile.ReadFile("frmRegister", "Message2"), "", MessageBoxButtons.OK, MessageBoxIcon.Information); 
				return false;
			}

			this.m_frmRegister.txtRegister.Text.Trim();
			// The key comes from the CustomerInfo section; the default of 16 zeros leaves the
			// decoded bytes equal to the typed ones.
			String m_strBuffer	= m_clsIniFile.ReadFile("CustomerInfo", "Code", "0000000000000000").Trim();
			byte[] strBuffer	= new byte[8];
			byte[] strTemp		= new byte[8];
			String strRegister="";
			String strLastRegister= m_frmRegister.txtRegister.Text.Substring(16, 8).Trim();
			// Each pair of hex digits becomes one byte; a key shorter than 16 digits leaves its
			// trailing bytes zero, and a non-hex pair throws, which btnOk_Click shows as an error.
			for(int i=0; i<m_strBuffer.Trim().Length/2; i++)
			{
				strBuffer[i] = byte.Parse(m_strBuffer.Substring(i*2, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
			}
			for(int i=0; i<m_frmRegister.txtRegister.Text.Substring(0, 16).Trim().Length/2; i++)
			{
				strTemp[i] = byte.Parse(this.m_frmRegister.txtRegister.Text.Trim().Substring(i*2, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
			}
			// Byte by byte XOR back to two upper-case hex digits, e.g. typed "0A" with key byte
			// "03" gives "09".
			for(int i=0;i<8;i++)
			{
				strRegister=strRegister+(strTemp[i]^strBuffer[i]).ToString("X2");
			}
			// The text box now holds the decoded 16 characters plus the untouched last 8, and
			// everything below, as well as btnOk_Click, reads this decoded form.
			m_frmRegister.txtRegister.Text=strRegister+strLastRegister;
			byte[] strBuffer1 = new byte[4];
			byte[] strTemp3 = new byte[4];
			// The random number is split into decimal pairs, not hex: "12345678" gives the bytes
			// 12, 34, 56, 78.
			for(int i=0; i<this.m_frmRegister.txtRandom.Text.Trim().Length/2; i++)
			{
				strTemp3[i] = (byte)int.Parse(this.m_frmRegister.txtRandom.Text.Substring(i*2, 2).Trim());
			}
			// (16 - 8) / 2 gives 4 passes, reading hex pairs at positions 4, 6, 8 and 10 of the
			// decoded text, i.e. the middle eight characters.
			for(int i=0; i<(this.m_frmRegister.txtRegister.Text.Substring(0, 16).Trim().Length-8)/2; i++)
			{
				strBuffer1[i] = (byte)int.Parse(this.m_frmRegister.txtRegister.Text.Substring(i*2+4, 2).Trim(), System.Globalization.NumberStyles.AllowHexSpecifier);
			}
			ushort iTemp2		= Algorithm.Cal_Crc16(strTemp3, (ushort)(4), (ushort)0, (ushort)(0X8BB7));
			string strRemoteCode=iTemp2.ToString("X4");
			string strRegCode	=Algorithm.Cal_Crc16(strBuffer1, (ushort)(4), (ushort)0, (ushort)(0X8BB7)).ToString("X4");
			// The decoded layout is checked as: characters 0 to 3 must equal the CRC of the
			// random-number bytes, and characters 12 to 15 must equal the CRC of the middle four
			// bytes; either mismatch rejects the code.
			if (m_frmRegister.txtRegister.Text.Substring(0, 4).Trim() != strRemoteCode.Trim()|| m_frmRegister.txtRegister.Text.Substring(12, 4).Trim() != strRegCode.Trim())
			{
				MessageBox.Show(m_clsIniFile.ReadFile("frmRegister", "Message3"), "", MessageBoxButtons.OK, MessageBoxIcon.Information); 
				return false;
			}

			// "00000000", also the default when the value is absent, skips this check; otherwise
			// the last 8 characters of the new code must match the number stored by an earlier
			// registration.
			string strThisCode = RegEdit.ReadLocalMachine(FileOper.RegKeyName, "CustomCode", "00000000").Trim();
			if (strThisCode.Trim() != "00000000")
			{
				// The last 8 characters are read as hex and written as eight decimal digits, e.g.
				// "000000FF" gives 255 and then "00000255".
				string strCode=int.Parse(strLastRegister,System.Globalization.NumberStyles.AllowHexSpecifier).ToString("D8");
				if(strThisCode.Trim()!=strCode.Trim())
				{
					MessageBox.Show(m_clsIniFile.ReadFile("frmRegister", "Message3"), "", MessageBoxButtons.OK, MessageBoxIcon.Information); 
					return false;
				}
			}
			return true;
		}
		#endregion

		#region 事件处理
		private void m_frmRegister_Load(object sender, EventArgs e)
		{
			// A missing image or INI entry throws before SetFormView runs, so the random box then
			// stays empty.
			try
			{
				//界面初始化
				this.InitFormView();
				//界面赋值
				this.SetFormView();
			}
			catch(Exception err)
			{
				MessageBox.Show(err.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error); 
			}
		}
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			m_Result = System.Windows.Forms.DialogResult.Cancel;

			this.m_frmRegister.Close();
		}
		private void btnOk_Click(object sender, System.EventArgs e)
		{
			try
			{
				if (!this.CheckText())
				{
					return;
				}

				// Stores the decoded first 16 characters as RegCode and the last 8 in the same
				// decimal form that CheckText compares against CustomCode next time.
				string strCode = int.Parse(m_frmRegister.txtRegister.Text.Substring(16, 8).Trim(), System.Globalization.NumberStyles.AllowHexSpecifier).ToString("D8");
				RegEdit.WirteLocalMachine(FileOper.RegKeyName, "RegCode", m_frmRegister.txtRegister.Text.Substring(0, 16).Trim());
				RegEdit.WirteLocalMachine(FileOper.RegKeyName, "CustomCode", strCode);

				MessageBox.Show(m_clsIniFile.ReadFile("frmRegister", "Message4"), "", MessageBoxButtons.OK, MessageBoxIcon.Information); 
				m_Result = System.Windows.Forms.DialogResult.OK;

				this.m_frmRegister.Close();
			}
			catch(Exception err)
			{
				MessageBox.Show(err.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error); 
			}
		}
		#endregion
	}
}
