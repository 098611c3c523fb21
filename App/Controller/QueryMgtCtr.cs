/*
 * Builds the query panel form and wires its events. On Load it sets a background image and reads
 * the button captions from the resource INI file. The operator-log button opens the operator log
 * as a modal dialog, and the return button closes the panel. Callers get the form through
 * QueryMgtForm and show it themselves.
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
	/// The query panel: the operator log.
	/// </summary>
	public sealed class QueryMgtCtr
	{
		private frmQueryMgt m_frmQueryMgt;
		private IniFile m_clsIniFile;

		public QueryMgtCtr()
		{
			m_frmQueryMgt = new frmQueryMgt();
			FormCtr.LoadSpecialEfficacy(m_frmQueryMgt);
			// The INI file sits in the application directory, and Load reads the button captions
			// from its frmQueryMgt section.
			m_clsIniFile = new IniFile(FileOperate.GetApplicationDir() + FileOper.ResFileName);

			m_frmQueryMgt.Load += new EventHandler(m_frmQueryMgt_Load);
			m_frmQueryMgt.btnOperLog.Click += new EventHandler(btnOperLog_Click);
			m_frmQueryMgt.btnReturn.Click += new EventHandler(btnReturn_Click);
		}

		/// <summary>
		/// 获取查询管理窗体
		/// </summary>
		public frmQueryMgt QueryMgtForm
		{
			get { return m_frmQueryMgt; }
		}

		private void m_frmQueryMgt_Load(object sender, EventArgs e)
		{
			try
			{
				m_frmQueryMgt.BackgroundImage = Image.FromFile(FileOperate.GetApplicationDir() + "Back.bmp");
				m_frmQueryMgt.btnOperLog.Text = m_clsIniFile.ReadFile("frmQueryMgt", "btnOperLog").Trim();
				m_frmQueryMgt.btnReturn.Text = m_clsIniFile.ReadFile("frmQueryMgt", "btnReturn").Trim();
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void btnOperLog_Click(object sender, EventArgs e)
		{
			OperatorLogCtr clsOperatorLogCtr = new OperatorLogCtr();
			clsOperatorLogCtr.OperLogForm.ShowDialog();
		}

		private void btnReturn_Click(object sender, EventArgs e)
		{
			m_frmQueryMgt.Close();
		}
	}
}
