/*
 * Builds the sales panel form and sends each button to a modal dialog owned by a new controller.
 * Charge and free charge both go through a SellDefCtr, created as ChargeCtr or FreeChargeCtr. Tool
 * cards and device settings open their own forms. Captions and the background image are filled on
 * Load, and return closes the panel. A new controller is made on every click, so no dialog state
 * carries over from one opening to the next.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Fra.Files;
using Bus.Public;
using App.View;

namespace App.Controller
{
	/// <summary>
	/// The sales panel: charge, free grant, tool cards and the device settings.
	/// </summary>
	public sealed class SellMgtCtr
	{
		private frmSellMgt m_frmSellMgt;
		private IniFile m_clsIniFile;

		public SellMgtCtr()
		{
			m_frmSellMgt = new frmSellMgt();
			FormCtr.LoadSpecialEfficacy(m_frmSellMgt);
			m_clsIniFile = new IniFile(FileOperate.GetApplicationDir() + FileOper.ResFileName);

			m_frmSellMgt.Load += new EventHandler(m_frmSellMgt_Load);
			m_frmSellMgt.btnCharge.Click += new EventHandler(btnCharge_Click);
			m_frmSellMgt.btnFreeCharge.Click += new EventHandler(btnFreeCharge_Click);
			m_frmSellMgt.btnCardDef.Click += new EventHandler(btnCardDef_Click);
			m_frmSellMgt.btnDeviceMgt.Click += new EventHandler(btnDeviceMgt_Click);
			m_frmSellMgt.btnReturn.Click += new EventHandler(btnReturn_Click);
		}

		/// <summary>
		/// 获取售卡管理窗体
		/// </summary>
		public frmSellMgt SellMgtForm
		{
			get { return m_frmSellMgt; }
		}

		private void m_frmSellMgt_Load(object sender, EventArgs e)
		{
			// The image load and the caption reads run in order inside one try, so the first
			// exception shows a single error box and leaves the later captions unset.
			try
			{
				m_frmSellMgt.BackgroundImage = Image.FromFile(FileOperate.GetApplicationDir() + "Back.bmp");
				m_frmSellMgt.btnCharge.Text = m_clsIniFile.ReadFile("frmSellMgt", "btnCharge").Trim();
				m_frmSellMgt.btnFreeCharge.Text = m_clsIniFile.ReadFile("frmSellMgt", "btnFreeCharge").Trim();
				m_frmSellMgt.btnCardDef.Text = m_clsIniFile.ReadFile("frmSellMgt", "btnCardDef").Trim();
				m_frmSellMgt.btnDeviceMgt.Text = m_clsIniFile.ReadFile("frmSellMgt", "btnDeviceMgt").Trim();
				m_frmSellMgt.btnReturn.Text = m_clsIniFile.ReadFile("frmSellMgt", "btnReturn").Trim();
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void btnCharge_Click(object sender, EventArgs e)
		{
			// Typed as SellDefCtr so both charge paths use the same dialog property; only the
			// concrete controller differs.
			SellDefCtr clsSellDefCtr = new ChargeCtr();
			clsSellDefCtr.SellDefForm.ShowDialog();
		}

		private void btnFreeCharge_Click(object sender, EventArgs e)
		{
			SellDefCtr clsSellDefCtr = new FreeChargeCtr();
			clsSellDefCtr.SellDefForm.ShowDialog();
		}

		private void btnCardDef_Click(object sender, EventArgs e)
		{
			CardDefCtr clsCardDefCtr = new CardDefCtr();
			clsCardDefCtr.CardDefForm.ShowDialog();
		}

		private void btnDeviceMgt_Click(object sender, EventArgs e)
		{
			DeviceMgtCtr clsDeviceMgtCtr = new DeviceMgtCtr();
			clsDeviceMgtCtr.DeviceMgtForm.ShowDialog();
		}

		private void btnReturn_Click(object sender, EventArgs e)
		{
			m_frmSellMgt.Close();
		}
	}
}
