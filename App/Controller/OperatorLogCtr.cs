/*
 * Lists operator log entries, filtered by a date range and optionally by one operator name. On
 * Load, it fills captions from the resource ini file, sets the range to today, and fills the
 * operator combo box, whose first item means no name filter. btnQuery passes a joined query over
 * OperatorLog, Operator and DetailKind to the database helper, then fills lstvOperLog one row at a
 * time.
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
	public sealed class OperatorLogCtr
	{
		/*########################################
		操作员日志的主界面控制器
		===========================================*/
		private frmOperLog m_frmOperLog;
		private IniFile m_clsIniFile;
		/// <summary>
		/// Each instance has its own helper, unlike the static one in MainCtr.
		/// </summary>
		private DbOperate m_clsDbOperate;

		/// <summary>
		/// 初始化
		/// </summary>
		public OperatorLogCtr()
		{
			//界面实例化
			this.m_frmOperLog = new frmOperLog();
			FormCtr.LoadSpecialEfficacy(this.m_frmOperLog);

			//构造Ini操作类
			this.m_clsIniFile = new IniFile(FileOperate.GetApplicationDir()+FileOper.ResFileName);
			//获取数据库操作类
			this.m_clsDbOperate = ServerFactory.CreateDbOperate(DBOper.Server);

			//负责管理事件
			this.m_frmOperLog.Load += new EventHandler(m_frmOperLogt_Load);
			this.m_frmOperLog.btnReturn.Click += new EventHandler(btnReturn_Click);
			this.m_frmOperLog.btnQuery.Click += new EventHandler(btnQuery_Click);
		}

		/// <summary>
		/// 获取操作员日志的主界面
		/// </summary>
		public frmOperLog OperLogForm
		{
			get { return m_frmOperLog;}

		}

		/// <summary>
		/// 初始化界面中显示的信息
		/// </summary>
		private void InitFormView()
		{
			//加载显示界面中需要的信息
			this.m_frmOperLog.BackgroundImage = Image.FromFile(FileOperate.GetApplicationDir()+"Main.bmp");
			this.m_frmOperLog.Text = m_clsIniFile.ReadFile("frmOperLog", "frmOperLog", "Load error!").Trim();
			this.m_frmOperLog.btnQuery.Text = m_clsIniFile.ReadFile("frmOperLog", "btnQuery").Trim();
			this.m_frmOperLog.btnReturn.Text = m_clsIniFile.ReadFile("frmOperLog", "btnReturn").Trim();
			// Column headers come from the OperatorLog section, keyed by database column names;
			// the other captions come from the frmOperLog section.
			this.m_frmOperLog.clmId.Text = m_clsIniFile.ReadFile("OperatorLog", "OL_Id").Trim();
			this.m_frmOperLog.clmName.Text = m_clsIniFile.ReadFile("OperatorLog", "OL_DetailKind").Trim();
			this.m_frmOperLog.clmOperator.Text = m_clsIniFile.ReadFile("OperatorLog", "OL_Operator").Trim();
			this.m_frmOperLog.clmHappenDate.Text = m_clsIniFile.ReadFile("OperatorLog", "OL_HappenDate").Trim();
			this.m_frmOperLog.grpInfo.Text = m_clsIniFile.ReadFile("frmOperLog", "grpInfo").Trim();
			this.m_frmOperLog.lblDate.Text = m_clsIniFile.ReadFile("frmOperLog", "lblDate").Trim();
			this.m_frmOperLog.lblTo.Text = m_clsIniFile.ReadFile("frmOperLog", "lblTo").Trim();
			this.m_frmOperLog.lblOperator.Text = m_clsIniFile.ReadFile("frmOperLog", "lblOperator").Trim();
		}

		/// <summary>
		/// 初始化表单
		/// </summary>
		private void SetFormForm()
		{
			// Formatting to yyyy-MM-dd drops the current time, so the range defaults to today from
			// 00:00:00 to 23:59:59.
			this.m_frmOperLog.dtpBegin.Value = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd")+" 00:00:00");
			this.m_frmOperLog.dtpEnd.Value = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd")+" 23:59:59");
			// This ini text is added first so it sits at index 0. btnQuery treats index 0 as no
			// operator filter, and SelectedIndex = 0 below always finds an item.
			this.m_frmOperLog.cboOperator.Items.Add(m_clsIniFile.ReadFile("frmOperLog", "cboOperator").Trim());
			using(DbDataReader dbReader = this.m_clsDbOperate.GetRecord("Operator", "order by O_Id"))
			{
				while(dbReader.Read())
				{
					// Names are added in O_Id order; picking one adds an O_Name condition in
					// btnQuery_Click.
					this.m_frmOperLog.cboOperator.Items.Add(dbReader["O_Name"].ToString().Trim());
				}
			}
			this.m_frmOperLog.cboOperator.SelectedIndex = 0;
		}

		/// <summary>
		/// 窗体载入
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void m_frmOperLogt_Load(object sender, EventArgs e)
		{
			// InitFormView runs first; if it throws, SetFormForm is skipped and the combo box
			// stays empty.
			try
			{
				//初始化界面中显示的信息
				this.InitFormView();
				//初始化表单
				this.SetFormForm();
			}
			catch(Exception exc)
			{
				MessageBox.Show(exc.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}			
		}

		/// <summary>
		/// 退出操作员日志的主界面
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnReturn_Click(object sender, EventArgs e ) 
		{
			this.m_frmOperLog.Close();
		}

		/// <summary>
		/// 查询操作员日志
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnQuery_Click(object sender, EventArgs e ) 
		{
			try
			{
				string sDateBegin, sDateEnd;
				sDateBegin = this.m_frmOperLog.dtpBegin.Value.ToString("yyyy-MM-dd HH:mm:ss");
				sDateEnd = this.m_frmOperLog.dtpEnd.Value.ToString("yyyy-MM-dd HH:mm:ss");
				// The arrays line up by position. For each condition, sField_2, sRelation, sValue
				// and sAndOr supply the column, the operator, the value and the following
				// connector. For example, index 2 pairs OL_HappenDate with > and the begin time,
				// and index 3 pairs it with < and the end time.
				string[] sField={"OL_Id", "DK_Name", "O_Name", "OL_HappenDate"};
				string[] sTable={"OperatorLog", "Operator", "DetailKind"};
				string[] sField_2={"OL_DetailKind", "OL_Operator", "OL_HappenDate", "OL_HappenDate"};
				// The first two values are the key names DK_Id and O_Id, which pair the log's kind
				// and operator columns with the other tables; the last two are the range bounds
				// converted by ToDbDateTime.
				string[] sValue ={"DK_Id", "O_Id", this.m_clsDbOperate.ToDbDateTime(sDateBegin), this.m_clsDbOperate.ToDbDateTime(sDateEnd)};
				string[] sAndOr ={"and", "and", "and", ""};
				string[] sRelation ={"=", "=", ">", "<"};
				string sOther;
				if(this.m_frmOperLog.cboOperator.SelectedIndex==0)
				{
					sOther = "order by OL_Id";
				}
				else
				{
					// The chosen name is quoted through ToDbString and placed before the order
					// clause, adding one more and condition.
					sOther = "and O_Name = "+this.m_clsDbOperate.ToDbString(this.m_frmOperLog.cboOperator.Text.Trim())+" order by OL_Id";
				}

				// Disabled while filling because DoEvents below lets clicks through; a second
				// query started mid-fill would clear and refill the same list.
				this.m_frmOperLog.btnQuery.Enabled = false;
				this.m_frmOperLog.lstvOperLog.Items.Clear();
				using(DbDataReader dbReader = this.m_clsDbOperate.GetRecord(sTable, sField, sField_2, sRelation, sValue, sAndOr, sOther))
				{
					while(dbReader.Read())
					{
						ListViewItem lvwOperLog = this.m_frmOperLog.lstvOperLog.Items.Add(dbReader["OL_Id"].ToString().Trim());
						lvwOperLog.ImageIndex = 0;
						lvwOperLog.SubItems.Add(dbReader["DK_Name"].ToString().Trim());
						lvwOperLog.SubItems.Add(dbReader["O_Name"].ToString().Trim());
						lvwOperLog.SubItems.Add(dbReader["OL_HappenDate"].ToString().Trim());
						// Handles pending window messages after each row so the window keeps
						// repainting during long results.
						Application.DoEvents();
					}
				}
				this.m_frmOperLog.btnQuery.Enabled = true;
			}
			catch(Exception exc)
			{
				MessageBox.Show(exc.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
				// Re-enabled here as well, because an exception skips the line after the reader
				// loop.
				this.m_frmOperLog.btnQuery.Enabled = true;
			}
		}
	}
}
