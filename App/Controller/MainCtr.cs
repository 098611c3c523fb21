/*
 * Builds the main window, wires its buttons, and swaps management screens in and out of its
 * central panel pnlMain. The constructor creates frmMain, opens the resource ini file used for
 * captions, and gets a database helper. On Load, the window writes an operator log entry, runs a
 * differential backup when DBOper.IsServer is set, and then fills its captions. Each management
 * button builds its own controller, embeds that controller's form in pnlMain and disposes the
 * other panel children, so one screen shows at a time. Closing the window logs again and runs a
 * full backup, then a differential one.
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
	public sealed class MainCtr
	{
		/*########################################
		主界面控制器
		===========================================*/
		private frmMain m_frmMain;
		/// <summary>
		/// Opened on the resource file in the application directory; all captions and the Message5
		/// warning are read from it by section and key.
		/// </summary>
		private IniFile m_clsIniFile;
		/// <summary>
		/// Static, so each new MainCtr overwrites the one helper shared by every instance; the Load
		/// and FormClosed backups use whichever helper was set last.
		/// </summary>
		private static DbOperate m_clsDbOperate;

		/// <summary>
		/// 初始化
		/// </summary>
		public MainCtr()
		{
			//界面实例化
			this.m_frmMain = new frmMain();
			FormCtr.LoadSpecialEfficacy(this.m_frmMain);

			//构造Ini操作类
			this.m_clsIniFile = new IniFile(FileOperate.GetApplicationDir()+FileOper.ResFileName);
			//获取数据库操作类
			m_clsDbOperate = ServerFactory.CreateDbOperate(DBOper.Server);

			//负责管理事件
			this.m_frmMain.Load += new EventHandler(m_frmMain_Load);
			this.m_frmMain.btnExit.Click += new EventHandler(btnExit_Click);
			this.m_frmMain.btnUserMgt.Click += new EventHandler(btnUserMgt_Click);
			this.m_frmMain.btnSellMgt.Click += new EventHandler(btnSellMgt_Click);
			this.m_frmMain.btnAccountMgt.Click += new EventHandler(btnAccountMgt_Click);
			this.m_frmMain.btnPriceMgt.Click += new EventHandler(btnPriceMgt_Click);
			this.m_frmMain.btnQueryMgt.Click += new EventHandler(btnQueryMgt_Click);
			// Hooked on FormClosed rather than on a button, so the closing log and backups run
			// however the window is closed, including through btnExit.
			this.m_frmMain.FormClosed += new FormClosedEventHandler(m_frmMain_FormClosed);
			this.m_frmMain.btnOperatorMgt.Click += new EventHandler(btnOperatorMgt_Click);
			this.m_frmMain.btnQuickCharge.Click += new EventHandler(btnQuickCharge_Click);
			this.m_frmMain.btnChangePassword.Click += new EventHandler(btnChangePassword_Click);
		}

		/// <summary>
		/// 获取主界面
		/// </summary>
		public frmMain MainForm
		{
			// Callers show this form; the event subscriptions made in the constructor keep the
			// controller reachable while the form lives.
			get { return m_frmMain;}
		}

		/// <summary>
		/// 初始化界面中显示的信息
		/// </summary>
		private void InitFormView()
		{
			//加载显示界面中需要的信息
			this.m_frmMain.BackgroundImage = Image.FromFile(FileOperate.GetApplicationDir()+"Main.bmp");
			this.m_frmMain.pnlMain.BackgroundImage = Image.FromFile(FileOperate.GetApplicationDir()+"Back.bmp");
			// Each control's caption is read from the frmMain section under a key named after the
			// control; the title uses key frmMain and is the only read given a third argument.
			this.m_frmMain.Text = m_clsIniFile.ReadFile("frmMain", "frmMain", "Load error!");
			this.m_frmMain.btnUserMgt.Text = m_clsIniFile.ReadFile("frmMain", "btnUserMgt");
			this.m_frmMain.btnSellMgt.Text = m_clsIniFile.ReadFile("frmMain", "btnSellMgt");
			this.m_frmMain.btnQueryMgt.Text = m_clsIniFile.ReadFile("frmMain", "btnQueryMgt");
			this.m_frmMain.btnPriceMgt.Text = m_clsIniFile.ReadFile("frmMain", "btnPriceMgt");
			this.m_frmMain.btnExit.Text = m_clsIniFile.ReadFile("frmMain", "btnExit");
			this.m_frmMain.btnAccountMgt.Text = m_clsIniFile.ReadFile("frmMain", "btnAccountMgt");
			this.m_frmMain.btnOperatorMgt.Text = m_clsIniFile.ReadFile("frmMain", "btnOperatorMgt");
			this.m_frmMain.btnChangePassword.Text = m_clsIniFile.ReadFile("frmMain", "btnChangePassword");
			this.m_frmMain.btnQuickCharge.Text = m_clsIniFile.ReadFile("frmMain", "btnQuickCharge");
		}
	
		/// <summary>
		/// 窗体载入
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void m_frmMain_Load(object sender, EventArgs e)
		{
			// Order matters: the log entry and the backup run first, so if either throws, the
			// catch shows the message and InitFormView is skipped, leaving the images and captions
			// unset by this handler.
			try
			{
				//插入操作日志
				OperatorEntityCtr.Insert(OperatorEntityCtr.CurOperator.Id, (int)EnumProc.DetailKind.主菜单);
				//完成后备份
				if(DBOper.IsServer)
				{
					// Runs only when DBOper.IsServer is true; otherwise the log insert is the only
					// database write on load.
					m_clsDbOperate.BackupByDiff(DBOper.DatabaseName, DBOper.DiffBackupName);
				}
				//初始化界面中显示的信息
				this.InitFormView();
			}
			catch(Exception exc)
			{
				MessageBox.Show(exc.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}			
		}

		/// <summary>
		/// 窗体关闭
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void m_frmMain_FormClosed(object sender, EventArgs e)
		{
			try
			{
				//插入操作日志
				OperatorEntityCtr.Insert(OperatorEntityCtr.CurOperator.Id, (int)EnumProc.DetailKind.关闭主菜单);
				//完成后备份
				if(DBOper.IsServer)
				{
					// The full backup runs before the differential one; if the full backup throws,
					// the differential backup is skipped and the catch below reports the error.
					m_clsDbOperate.BackupByFull(DBOper.DatabaseName, DBOper.FullBackupName);
					m_clsDbOperate.BackupByDiff(DBOper.DatabaseName, DBOper.DiffBackupName);
				}
			}
			catch(Exception exc)
			{
				MessageBox.Show(exc.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}			
		}

		/// <summary>
		/// 用户管理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnUserMgt_Click(object sender, EventArgs e ) 
		{
			try
			{
				//创建子界面
				UserMgtCtr clsUserMgtCtr = new UserMgtCtr();
				// A Form must have TopLevel false before it can be added to another control's
				// Controls collection; WinForms throws if a top-level control is added there.
				clsUserMgtCtr.UserMgtForm.TopLevel = false;
				//添加子容器控件
				this.m_frmMain.pnlMain.Controls.Add(clsUserMgtCtr.UserMgtForm);
				// The new form is added and shown before the loop, so the loop can tell it apart
				// by reference and the panel is not left without a screen.
				clsUserMgtCtr.UserMgtForm.Show();	
				//相互切换子界面
				for (int i=0; i<this.m_frmMain.pnlMain.Controls.Count; i++)
				{ 
					// Every other panel child is disposed; the reference comparison keeps only the
					// form created just above.
					if(this.m_frmMain.pnlMain.Controls[i]!=clsUserMgtCtr.UserMgtForm)
					{
						this.m_frmMain.pnlMain.Controls[i].Dispose();
					}
				}
			}
			catch(Exception exc)
			{
				MessageBox.Show(exc.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// 售电管理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnSellMgt_Click(object sender, EventArgs e ) 
		{
			try
			{
				//创建子界面
				SellMgtCtr clsSellMgtCtr = new SellMgtCtr();
				// Same embed-then-dispose sequence as btnUserMgt_Click: TopLevel off, add to
				// pnlMain, show, then dispose the other panel children.
				clsSellMgtCtr.SellMgtForm.TopLevel = false;
				//添加子容器控件
				this.m_frmMain.pnlMain.Controls.Add(clsSellMgtCtr.SellMgtForm);
				clsSellMgtCtr.SellMgtForm.Show();
				//相互切换子界面
				for (int i=0; i<this.m_frmMain.pnlMain.Controls.Count; i++)
				{ 
					if(this.m_frmMain.pnlMain.Controls[i]!=clsSellMgtCtr.SellMgtForm)
					{
						this.m_frmMain.pnlMain.Controls[i].Dispose();
					}
				}
			}
			catch(Exception exc)
			{
				MessageBox.Show(exc.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// 退出系统
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnExit_Click(object sender, EventArgs e ) 
		{
			// Close raises FormClosed, so exiting writes the closing log entry and runs the
			// backups in m_frmMain_FormClosed.
			this.m_frmMain.Close();
		}

		/// <summary>
		/// 账户管理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnAccountMgt_Click(object sender, EventArgs e ) 
		{
			try
			{
				//创建子界面
				AccountMgtCtr clsAccountMgtCtr = new AccountMgtCtr();
				// Same embed-then-dispose sequence as the other management buttons, applied to the
				// account form.
				clsAccountMgtCtr.AccountMgtForm.TopLevel = false;
				//添加子容器控件
				this.m_frmMain.pnlMain.Controls.Add(clsAccountMgtCtr.AccountMgtForm);
				clsAccountMgtCtr.AccountMgtForm.Show();
				//相互切换子界面
				for (int i=0; i<this.m_frmMain.pnlMain.Controls.Count; i++)
				{ 
					if(this.m_frmMain.pnlMain.Controls[i]!=clsAccountMgtCtr.AccountMgtForm)
					{
						this.m_frmMain.pnlMain.Controls[i].Dispose();
					}
				}
			}
			catch(Exception exc)
			{
				MessageBox.Show(exc.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// 遥控调价表管理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnPriceMgt_Click(object sender, EventArgs e ) 
		{
			try
			{
				//创建子界面
				PriceMgtCtr clsPriceMgtCtr = new PriceMgtCtr();
				// Same embed-then-dispose sequence, applied to the price table form.
				clsPriceMgtCtr.PriceMgtForm.TopLevel = false;
				//添加子容器控件
				this.m_frmMain.pnlMain.Controls.Add(clsPriceMgtCtr.PriceMgtForm);
				clsPriceMgtCtr.PriceMgtForm.Show();
				//相互切换子界面
				for (int i=0; i<this.m_frmMain.pnlMain.Controls.Count; i++)
				{ 
					if(this.m_frmMain.pnlMain.Controls[i]!=clsPriceMgtCtr.PriceMgtForm)
					{
						this.m_frmMain.pnlMain.Controls[i].Dispose();
					}
				}
			}
			catch(Exception exc)
			{
				MessageBox.Show(exc.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// 查询统计管理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnQueryMgt_Click(object sender, EventArgs e ) 
		{
			try
			{
				//创建子界面
				QueryMgtCtr clsQueryMgtCtr = new QueryMgtCtr();
				// Same embed-then-dispose sequence, applied to the query form.
				clsQueryMgtCtr.QueryMgtForm.TopLevel = false;
				//添加子容器控件
				this.m_frmMain.pnlMain.Controls.Add(clsQueryMgtCtr.QueryMgtForm);
				clsQueryMgtCtr.QueryMgtForm.Show();
				//相互切换子界面
				for (int i=0; i<this.m_frmMain.pnlMain.Controls.Count; i++)
				{ 
					if(this.m_frmMain.pnlMain.Controls[i]!=clsQueryMgtCtr.QueryMgtForm)
					{
						this.m_frmMain.pnlMain.Controls[i].Dispose();
					}
				}
			}
			catch(Exception exc)
			{
				MessageBox.Show(exc.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// 操作员管理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnOperatorMgt_Click(object sender, EventArgs e)
		{
			//判断操作员是否为admin
			if(OperatorEntityCtr.CurOperator.Name.Trim().ToLower()!="admin")
			{
				// Only a name that equals admin after trimming and lower-casing passes, so " Admin
				// " passes too; anyone else sees the Message5 text, and no screen is built or
				// disposed.
				MessageBox.Show(this.m_clsIniFile.ReadFile("frmMain", "Message5"));
				return;
			}
			try
			{
				//创建子界面
				OperatorMgtCtr clsOperatorMgtCtr = new OperatorMgtCtr();
				// With the guard passed, the same embed-then-dispose sequence as the other
				// management buttons follows.
				clsOperatorMgtCtr.OperMgtForm.TopLevel = false;
				//添加子容器控件
				this.m_frmMain.pnlMain.Controls.Add(clsOperatorMgtCtr.OperMgtForm);
				clsOperatorMgtCtr.OperMgtForm.Show();
				//相互切换子界面
				for (int i=0; i<this.m_frmMain.pnlMain.Controls.Count; i++)
				{ 
					if(this.m_frmMain.pnlMain.Controls[i]!=clsOperatorMgtCtr.OperMgtForm)
					{
						this.m_frmMain.pnlMain.Controls[i].Dispose();
					}
				}
			}
			catch(Exception exc)
			{
				MessageBox.Show(exc.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// 密码管理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnChangePassword_Click(object sender, EventArgs e)
		{
			// The password screen opens as a modal dialog and is not embedded in pnlMain, so the
			// current panel screen stays as it is.
			PasswordMgtCtr clsPasswordCtr = new PasswordMgtCtr();
			// The name is set before ShowDialog so the dialog opens with the logged-in operator's
			// trimmed name.
			clsPasswordCtr.m_sOperator = OperatorEntityCtr.CurOperator.Name.Trim();
			clsPasswordCtr.PasswordMgt.ShowDialog();
		}

		/// <summary>
		/// 快速充值
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnQuickCharge_Click(object sender, EventArgs e)
		{
			// A ChargeCtr is held through its SellDefCtr type; PrintAgain is set to false before
			// the modal dialog opens, and pnlMain is left untouched.
			SellDefCtr clsSellDefCtr = new ChargeCtr();
			clsSellDefCtr.SellDefForm.PrintAgain = false;
			clsSellDefCtr.SellDefForm.ShowDialog();
		}
	}
}
