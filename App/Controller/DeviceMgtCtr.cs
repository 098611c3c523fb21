/*
 * Runs a device-settings dialog where the user picks a card reader kind and its serial port, and
 * enables or disables meter kinds. The constructor builds the form, opens the text file and
 * database access, and wires the handlers. On Load, InitFormView sets captions and SetFormView
 * fills the meter list from the MeterKind table and restores the reader and port from the
 * local-machine registry. Ticking a meter item writes MK_Enabled to the database at once, while
 * the reader choice reaches the registry only when OK is pressed. OK and Exit both keep the form
 * open while no meter kind is enabled.
 */
using System;
using System.Data.Common;
using System.Drawing;
using System.Windows.Forms;

using Fra.DBServer;
using Fra.Files;

using Bus.Entity;
using Bus.Public;

using App.View;

namespace App.Controller
{
	public sealed class DeviceMgtCtr
	{
		#region 类变量

		/// <summary>
		/// 设备管理窗体
		/// </summary>
		private frmDeviceMgt m_frmDeviceMgt;

		/// <summary>
		/// 系统变量配置文件操作类
		/// </summary>
		private IniFile m_clsIniFile;

		/// <summary>
		/// 数据库操作类
		/// </summary>
		private DbOperate m_clsDbOperate;
		#endregion

		/// <summary>
		/// 设备管理窗体
		/// </summary>
		public frmDeviceMgt DeviceMgtForm
		{
			get
			{ 
				return m_frmDeviceMgt;
			}
			set
			{
				this.m_frmDeviceMgt = value;
			}
		}
		
		#region 构造函数
		
		/// <summary>
		/// 构造函数
		/// </summary>
		public DeviceMgtCtr()
		{
			m_frmDeviceMgt = new frmDeviceMgt();
			FormCtr.LoadSpecialEfficacy(m_frmDeviceMgt);
			
			m_clsIniFile   = new IniFile(FileOperate.GetApplicationDir() +FileOper.ResFileName);
            m_clsDbOperate = ServerFactory.CreateDbOperate(Bus.Public.DBOper.Server);

			m_frmDeviceMgt.btnOk.Click     += new EventHandler(this.btnOk_Click);
			m_frmDeviceMgt.btnExit.Click   += new EventHandler(this.btnCancel_Click);
			m_frmDeviceMgt.Load            += new EventHandler(this.m_frmDeviceMgt_Load);
			m_frmDeviceMgt.lstvMeter.ItemChecked += new ItemCheckedEventHandler(lstvMeter_ItemChecked);

			m_frmDeviceMgt.rdoT5557.CheckedChanged      += new EventHandler(this.Radio_CheckedChanged);
			m_frmDeviceMgt.rdoIC_Decard.CheckedChanged  += new EventHandler(this.Radio_CheckedChanged);
			m_frmDeviceMgt.rdoIC_Minghua.CheckedChanged += new EventHandler(this.Radio_CheckedChanged);

		}

		#endregion

		#region 私有函数

		/// <summary>
		/// 初始化窗体
		/// </summary>
		private void InitFormView()
		{
			m_frmDeviceMgt.BackgroundImage     = Image.FromFile(FileOperate.GetApplicationDir()+ "Main.bmp");

			m_frmDeviceMgt.Text                = m_clsIniFile.ReadFile("frmDeviceMgt","frmDeviceMgt","Load error!").Trim();
			m_frmDeviceMgt.btnOk.Text          = m_clsIniFile.ReadFile("frmDeviceMgt","btnOk").Trim();
			m_frmDeviceMgt.btnExit.Text        = m_clsIniFile.ReadFile("frmDeviceMgt","btnExit").Trim();
			m_frmDeviceMgt.grpMeter.Text       = m_clsIniFile.ReadFile("frmDeviceMgt","grpMeter").Trim();
			m_frmDeviceMgt.grpReader.Text      = m_clsIniFile.ReadFile("frmDeviceMgt","grpReader").Trim();
			
			// An operator whose MeterRank is 0 sees the meter list but cannot tick or untick its
			// items.
			if(OperatorEntityCtr.CurOperator.MeterRank == 0)
			{
				m_frmDeviceMgt.lstvMeter.Enabled       = false;
			}	
			else
				m_frmDeviceMgt.lstvMeter.Enabled       = true;
		}

		/// <summary>
		/// 设置窗体
		/// </summary>
		private void SetFormView()
		{
			using(DbDataReader dbDataReader = m_clsDbOperate.GetRecord("MeterKind", "order by MK_Id"))
			{
				while(dbDataReader.Read())
				{
					ListViewItem item      = new ListViewItem(dbDataReader["MK_Name"].ToString().Trim());
					// The Tag keeps MK_Id as a string so that lstvMeter_ItemChecked can parse it
					// back and update the matching row.
					item.Tag               = dbDataReader["MK_Id"].ToString();
					// The cast expects MK_Enabled to be read as a 32-bit integer; any other type
					// throws, and the Load handler shows that error in a message box.
					item.Checked           = ((int)dbDataReader["MK_Enabled"] == 1)?true:false;
					item.ImageIndex        = 0;
					m_frmDeviceMgt.lstvMeter.Items.Add(item); 
				}
			}

			// The stored value is used as the combo index and defaults to 0; an index outside the
			// combo's item range throws and is reported by the Load handler.
			m_frmDeviceMgt.cboSerialPort.SelectedIndex = Int32.Parse(RegEdit.ReadLocalMachine(FileOper.RegKeyName,"SerialPort","0"));

			// A registry ReaderKind value wins over the CustomerInfo DefaultReader setting, which
			// itself falls back to "0". For example, with no registry value and DefaultReader set
			// to 3, nReaderKind is 3 and the Decard radio is checked.
			int nReaderKind = Int32.Parse(RegEdit.ReadLocalMachine(FileOper.RegKeyName,"ReaderKind",m_clsIniFile.ReadFile("CustomerInfo","DefaultReader","0").Trim()));
			// Only the codes 0, 3 and 5 map to a radio. Any other code leaves every radio
			// unchecked and the port controls as designed.
			switch(nReaderKind)
			{
				case 0:
					m_frmDeviceMgt.rdoT5557.Checked    = true;
					m_frmDeviceMgt.cboSerialPort.Visible    = true;
					m_frmDeviceMgt.picSerialPort.Visible    = true;
					break;
				case 3:
					m_frmDeviceMgt.rdoIC_Decard.Checked     = true; 
					m_frmDeviceMgt.cboSerialPort.Visible    = true;
					m_frmDeviceMgt.picSerialPort.Visible    = true;
					break;
				case 5:
					m_frmDeviceMgt.rdoIC_Minghua.Checked    = true; 
					m_frmDeviceMgt.cboSerialPort.Visible    = true;
					m_frmDeviceMgt.picSerialPort.Visible    = true;
					break;
				default :
					break;
			}
		}

		/// <summary>
		/// Returns true when at least one MeterKind row has MK_Enabled = 1. Because item ticks are
		/// saved immediately, this reflects the list as currently shown. Otherwise it shows
		/// Message1 and returns false.
		/// </summary>
		private bool CheckText()
		{
			using(DbDataReader dbDataReader = m_clsDbOperate.GetRecord("MeterKind","*","MK_Enabled","=","1","order by MK_Id"))
			{
				if(dbDataReader.Read())
				{
					return true;
				}
				else
				{
					MessageBox.Show(m_clsIniFile.ReadFile("frmDeviceMgt","Message1"),"",MessageBoxButtons.OK,MessageBoxIcon.Information);
					return false;
				}
			}
		}

		#endregion

		#region 事件处理函数

		/// <summary>
		/// 窗体加载
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void m_frmDeviceMgt_Load(object sender,EventArgs e)
		{
			try
			{
				this.InitFormView();
				this.SetFormView();
			}
			catch(Exception err)
			{  
				MessageBox.Show(err.Message,"",MessageBoxButtons.OK,MessageBoxIcon.Error);   
			}
		
		}

		private void btnOk_Click(object sender, EventArgs e)
		{
			try
			{
				if(! CheckText()) return;

				// The reader code written here must match the codes that SetFormView reads back:
				// 0, 3 or 5. The port index is saved together with it.
				if(m_frmDeviceMgt.rdoT5557.Checked)
				{
					RegEdit.WirteLocalMachine(FileOper.RegKeyName,"ReaderKind","0");
					RegEdit.WirteLocalMachine(FileOper.RegKeyName,"SerialPort",m_frmDeviceMgt.cboSerialPort.SelectedIndex.ToString());
				}
				else if(m_frmDeviceMgt.rdoIC_Decard.Checked)
				{
					RegEdit.WirteLocalMachine(FileOper.RegKeyName,"ReaderKind","3");
					RegEdit.WirteLocalMachine(FileOper.RegKeyName,"SerialPort",m_frmDeviceMgt.cboSerialPort.SelectedIndex.ToString());
				}
				else if(m_frmDeviceMgt.rdoIC_Minghua.Checked)
				{
					RegEdit.WirteLocalMachine(FileOper.RegKeyName,"ReaderKind","5");
					RegEdit.WirteLocalMachine(FileOper.RegKeyName,"SerialPort",m_frmDeviceMgt.cboSerialPort.SelectedIndex.ToString());
				}
				// If no radio is checked, nothing is written, yet this message still appears and
				// the form closes.
				MessageBox.Show(m_clsIniFile.ReadFile("frmDeviceMgt","Message2"),"",MessageBoxButtons.OK,MessageBoxIcon.Information);

				m_frmDeviceMgt.Close();

			}
			catch(Exception err)
			{  
				MessageBox.Show(err.Message,"",MessageBoxButtons.OK,MessageBoxIcon.Error);   
			}
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			// Closing does not undo meter changes, since each tick has already been stored in the
			// database.
			if(! CheckText()) return;

			m_frmDeviceMgt.Close();
		}

		/// <summary>
		/// CheckedChanged fires both for the radio that loses the check and for the one that gains
		/// it. Every branch shows the port controls, so the order of the two events does not
		/// matter.
		/// </summary>
		private void Radio_CheckedChanged(object sender, EventArgs e)
		{
			Control control = (RadioButton)sender;
			switch(control.Name.Trim())
			{
				case "rdoT5557":
					m_frmDeviceMgt.cboSerialPort.Visible    = true;
					m_frmDeviceMgt.picSerialPort.Visible    = true;
					break;
				case "rdoIC_Decard":
					m_frmDeviceMgt.cboSerialPort.Visible    = true;
					m_frmDeviceMgt.picSerialPort.Visible    = true;
					break;
				case "rdoIC_Minghua":
					m_frmDeviceMgt.cboSerialPort.Visible    = true;
					m_frmDeviceMgt.picSerialPort.Visible    = true;
					break;
				default :
					break;
			}										
		}

		private void lstvMeter_ItemChecked(object sender, ItemCheckedEventArgs e)
		{
			try
			{
				// A checked item stores 1 and an unchecked item stores 0, the same values
				// SetFormView compares with.
				int nEnabled = (e.Item.Checked)?1:0;

				int nKindId = Int32.Parse(e.Item.Tag.ToString());

				// Only the row whose MK_Id equals the parsed Tag is updated; a failed parse or
				// update is shown as an error.
				m_clsDbOperate.UpdateRecord("MeterKind", "MK_Enabled", m_clsDbOperate.ToDbString(nEnabled.ToString()), "MK_Id", "=", nKindId.ToString());

			}
			catch(Exception err)
			{  
				MessageBox.Show(err.Message,"",MessageBoxButtons.OK,MessageBoxIcon.Error);   
			}
										
		}
		#endregion
	}
}
