/*
 * Manages price tables by account kind: a tree lists the account kinds, and selecting one lists
 * its price rows. On Load, it fills captions, hides the four editing buttons unless the operator's
 * PriceRank is 1, fills the tree and selects the first node; AfterSelect then fills the list.
 * Create, modify and change open a modal PriceDefCtr dialog of the matching subclass and refresh
 * the list afterwards. Delete refuses a price still used by an account; otherwise it deletes
 * inside a transaction together with a log entry, then backs up.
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
	public class PriceMgtCtr
	{
		/*########################################
		遥控调价表管理的主界面控制器
		===========================================*/
		private frmPriceMgt m_frmPriceMgt;
		private IniFile m_clsIniFile;
		private DbOperate m_clsDbOperate;

		/// <summary>
		/// 初始化
		/// </summary>
		public PriceMgtCtr()
		{
			//界面实例化
			this.m_frmPriceMgt = new frmPriceMgt();
			FormCtr.LoadSpecialEfficacy(this.m_frmPriceMgt);

			//构造Ini操作类
			this.m_clsIniFile = new IniFile(FileOperate.GetApplicationDir()+FileOper.ResFileName);
			//获取数据库操作类
			this.m_clsDbOperate = ServerFactory.CreateDbOperate(DBOper.Server);

			//负责管理事件
			this.m_frmPriceMgt.Load += new EventHandler(m_frmPriceMgt_Load);
			this.m_frmPriceMgt.btnReturn.Click += new EventHandler(btnReturn_Click);
			this.m_frmPriceMgt.btnCreatePrice.Click += new EventHandler(btnCreatePrice_Click);
			this.m_frmPriceMgt.btnModifyPrice.Click += new EventHandler(btnModifyPrice_Click);
			this.m_frmPriceMgt.btnDeletePrice.Click += new EventHandler(btnDeletePrice_Click);
			this.m_frmPriceMgt.btnChangePrice.Click += new EventHandler(btnChangePrice_Click);
			this.m_frmPriceMgt.trevAccountKind.AfterSelect += new TreeViewEventHandler(trevAccountKind_AfterSelect);
		}

		/// <summary>
		/// 获取遥控调价表管理的主界面
		/// </summary>
		public frmPriceMgt PriceMgtForm
		{
			get { return m_frmPriceMgt;}
		}

		/// <summary>
		/// 初始化界面中显示的信息
		/// </summary>
		private void InitFormView()
		{
			//加载显示界面中需要的信息
			this.m_frmPriceMgt.BackgroundImage = Image.FromFile(FileOperate.GetApplicationDir()+"Main.bmp");
			this.m_frmPriceMgt.Text = m_clsIniFile.ReadFile("frmPriceMgt", "frmPriceMgt", "Load error!").Trim();
			this.m_frmPriceMgt.btnCreatePrice.Text = m_clsIniFile.ReadFile("frmPriceMgt", "btnCreatePrice").Trim();
			this.m_frmPriceMgt.btnModifyPrice.Text = m_clsIniFile.ReadFile("frmPriceMgt", "btnModifyPrice").Trim();
			this.m_frmPriceMgt.btnDeletePrice.Text = m_clsIniFile.ReadFile("frmPriceMgt", "btnDeletePrice").Trim();
			this.m_frmPriceMgt.btnChangePrice.Text = m_clsIniFile.ReadFile("frmPriceMgt", "btnChangePrice").Trim();
			this.m_frmPriceMgt.btnReturn.Text = m_clsIniFile.ReadFile("frmPriceMgt", "btnReturn").Trim();
			this.m_frmPriceMgt.clmName.Text = m_clsIniFile.ReadFile("Price", "P_Name").Trim();
			// The header joins two ini texts: the P_Price1 caption followed by the Units1 text.
			this.m_frmPriceMgt.clmPrice.Text = m_clsIniFile.ReadFile("Price", "P_Price1").Trim()+m_clsIniFile.ReadFile("Units", "Units1").Trim();
			this.m_frmPriceMgt.clmEnabled.Text = m_clsIniFile.ReadFile("Price", "P_Enabled").Trim();
			this.m_frmPriceMgt.clmAccountKind.Text = m_clsIniFile.ReadFile("Price", "P_AccKindId").Trim();
			this.m_frmPriceMgt.clmUpdateDate.Text = m_clsIniFile.ReadFile("Price", "P_UpdateDate").Trim();
			// Only PriceRank 1 sees the create, modify, change and delete buttons; any other rank
			// has all four hidden.
			this.m_frmPriceMgt.btnCreatePrice.Visible = (OperatorEntityCtr.CurOperator.PriceRank==1)?true:false;
			this.m_frmPriceMgt.btnModifyPrice.Visible = (OperatorEntityCtr.CurOperator.PriceRank==1)?true:false;
			this.m_frmPriceMgt.btnChangePrice.Visible = (OperatorEntityCtr.CurOperator.PriceRank==1)?true:false;
			this.m_frmPriceMgt.btnDeletePrice.Visible = (OperatorEntityCtr.CurOperator.PriceRank==1)?true:false;
		}

		/// <summary>
		/// 给树形视图控件赋值
		/// </summary>
		private void FillTreeView()
		{
			//清空树形视图
			this.m_frmPriceMgt.trevAccountKind.Nodes.Clear();
			//创建树形视图
			using (System.Data.Common.DbDataReader dbReader = this.m_clsDbOperate.GetRecord("AccountKind", "order by AK_Id"))
			{
				while (dbReader.Read())
				{
					TreeNode trnAccountKind = new TreeNode();
					// Tag holds AK_Id as a string; trevAccountKind_AfterSelect and
					// btnCreatePrice_Click read it back with int.Parse.
					trnAccountKind.Tag = dbReader["AK_Id"].ToString().Trim();
					trnAccountKind.Text = dbReader["AK_Name"].ToString().Trim();
					this.m_frmPriceMgt.trevAccountKind.Nodes.Add(trnAccountKind);  
				}
			}
			//选中第一个节点以显示其遥控调价表
			if (this.m_frmPriceMgt.trevAccountKind.Nodes.Count>0)
			{
				// Setting SelectedNode raises AfterSelect, so the first account kind's prices are
				// listed without a click; with no account kinds, nothing is selected and
				// FillListView is not called.
				this.m_frmPriceMgt.trevAccountKind.SelectedNode = this.m_frmPriceMgt.trevAccountKind.Nodes[0];
			}
		}

		/// <summary>
		/// 给列表视图赋值
		/// </summary>
		/// <param name="iAccountKind">账户类型</param>
		private void FillListView(int iAccountKind)
		{
			//给列表视图赋值
			this.m_frmPriceMgt.lstvPrice.Items.Clear();
			// Selects all columns of Price joined to AccountKind where P_AccKindId = AK_Id and
			// AK_Id equals the given kind, so AK_Name is available for the account kind column.
			string[] sField_1={"*"};
			string[] sTable={"Price", "AccountKind"};
			string[] sField_2={"P_AccKindId", "AK_Id"};
			string[] sValue ={"AK_Id", iAccountKind.ToString()};
			string[] sAndOr ={"and", ""};
			string[] sRelation ={"=", "="};
			string sOrder = "order by P_Id";
			// The reader is disposed in the finally block, so it is released even when a row fails
			// to parse.
			System.Data.Common.DbDataReader dbReader = this.m_clsDbOperate.GetRecord(sTable, sField_1, sField_2, sRelation, sValue, sAndOr, sOrder);
			try
			{
				while (dbReader.Read())
				{
					ListViewItem lvwPrice = new ListViewItem();
					lvwPrice = this.m_frmPriceMgt.lstvPrice.Items.Add(dbReader["P_Name"].ToString().Trim());
					lvwPrice.ImageIndex = 0;
					// Tag keeps P_Id so the modify, change and delete buttons can read back the
					// selected price.
					lvwPrice.Tag = dbReader["P_Id"].ToString();
					// Parsing to double and formatting again normalises the text, so a stored
					// 12.50 shows as 12.5; a value double.Parse rejects throws and ends the fill.
					lvwPrice.SubItems.Add(double.Parse(dbReader["P_Price1"].ToString().Trim()).ToString());
					lvwPrice.SubItems.Add(dbReader["AK_Name"].ToString().Trim());
					//还原枚举型变量
					if((int)dbReader["P_Enabled"] == 1)
					{
						// P_Enabled is cast straight to int: 1 shows the P_Status1 text, and any
						// other value shows P_Status2.
						lvwPrice.SubItems.Add(this.m_clsIniFile.ReadFile("Price", "P_Status1").Trim());
					}
					else
					{
						lvwPrice.SubItems.Add(this.m_clsIniFile.ReadFile("Price", "P_Status2").Trim());
					}
					lvwPrice.SubItems.Add(dbReader["P_UpdateDate"].ToString().Trim());
				}
			}
			finally
			{
				if(dbReader!=null)
				{
					dbReader.Dispose();
				}
			}

		}

		/// <summary>
		/// 窗体载入
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void m_frmPriceMgt_Load(object sender, EventArgs e)
		{
			// If InitFormView throws, the tree is not filled and the list stays empty.
			try
			{
				//初始化界面中显示的信息
				this.InitFormView();
				//给树形视图控件赋值
				this.FillTreeView();
			}
			catch(Exception exc)
			{
				MessageBox.Show(exc.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}			
		}

		/// <summary>
		/// 退出遥控调价表管理的主界面
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnReturn_Click(object sender, EventArgs e ) 
		{
			this.m_frmPriceMgt.Close();
		}


		/// <summary>
		/// 创建遥控调价表管理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnCreatePrice_Click(object sender, EventArgs e ) 
		{
			try
			{
				//判断账户类型是否有效，只有在树形视图中选择了账户类型才能创建遥控调价表
				if(this.m_frmPriceMgt.trevAccountKind.SelectedNode==null)
				{
					//判断账户类型是否为空
					MessageBox.Show(this.m_clsIniFile.ReadFile("frmPriceMgt", "Message2"), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
					return;
				}
				else
				{
					//创建遥控调价表
					PriceDefCtr clsPriceDefCtr = new PriceDefCreateCtr();//配置为创建遥控调价表的类型
					// AccKindId comes from the selected node's Tag. PriceDefCreateCtr is used
					// through its PriceDefCtr base type, as the modify and change subclasses are
					// below.
					clsPriceDefCtr.AccKindId = int.Parse(this.m_frmPriceMgt.trevAccountKind.SelectedNode.Tag.ToString().Trim());
					// ShowDialog blocks until the dialog closes; the AfterSelect handler is then
					// called directly to reload the list for the account kind still selected.
					clsPriceDefCtr.PriceDefForm.ShowDialog();
					//刷新遥控调价表管理的主界面
					this.trevAccountKind_AfterSelect(sender, e);
				}
			}
			catch(Exception exc)
			{
				MessageBox.Show(exc.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// 修改遥控调价表管理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnModifyPrice_Click(object sender, EventArgs e ) 
		{         
			try
			{
				//判断遥控调价表是否为空
				if (this.m_frmPriceMgt.lstvPrice.SelectedItems.Count <= 0) 
				{
					//没有选择遥控调价表
					MessageBox.Show(this.m_clsIniFile.ReadFile("frmPriceMgt","Message1"),"",MessageBoxButtons.OK,MessageBoxIcon.Information);
					return;
				}
				else
				{
					//修改遥控调价表
					PriceDefCtr clsPriceDefCtr = new PriceDefModifyCtr();//配置为修改遥控调价表的类型
					// Only the first selected item is used, through the P_Id kept in its Tag.
					clsPriceDefCtr.PriceId = int.Parse(this.m_frmPriceMgt.lstvPrice.SelectedItems[0].Tag.ToString().Trim());
					clsPriceDefCtr.PriceDefForm.ShowDialog();
					//刷新遥控调价表管理的主界面
					this.trevAccountKind_AfterSelect(sender, e);
				}
			}
			catch(Exception exc)
			{
				MessageBox.Show(exc.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// 删除遥控调价表管理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnDeletePrice_Click(object sender, EventArgs e ) 
		{
			try
			{
				//判断遥控调价表是否为空
				if (this.m_frmPriceMgt.lstvPrice.SelectedItems.Count <= 0)
				{
					//没有选择遥控调价表
					MessageBox.Show(this.m_clsIniFile.ReadFile("frmPriceMgt", "Message1"), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
					return;
				}
				else
				{
					//选择遥控调价表
					int iPriceId = int.Parse(this.m_frmPriceMgt.lstvPrice.SelectedItems[0].Tag.ToString().Trim());
					//检查遥控调价表是否已经被使用
					if (this.m_clsDbOperate.CheckRecord("Account", "AC_PriceId", "=", iPriceId.ToString().Trim()))
					{
						//该遥控调价表已经被使用，不能被删除
						MessageBox.Show(this.m_clsIniFile.ReadFile("frmPriceMgt", "Message3"), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
						// A price referenced by an Account row through AC_PriceId is not deleted;
						// this check runs before the transaction opens.
						return;
					}
					//操作数据库
					DBOper.Server.Transaction = DBOper.Server.Conection.BeginTransaction();
					try
					{
						this.m_clsDbOperate.DeleteRecord("Price", "P_Id", "=", iPriceId.ToString().Trim());
						//插入操作日志
						OperatorEntityCtr.Insert(OperatorEntityCtr.CurOperator.Id, (int)EnumProc.DetailKind.删除遥控调价表);
						DBOper.Server.Transaction.Commit();
						//提示删除成功
						MessageBox.Show(this.m_clsIniFile.ReadFile("frmPriceMgt", "Message4"), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
					}
					catch(Exception exc)
					{
						MessageBox.Show(exc.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
						// After the rollback, return skips the backup and the refresh, so the list
						// still shows the price.
						DBOper.Server.Transaction.Rollback();
						return;
					}
					//完成后备份
					if(DBOper.IsServer)
					{
						// Runs only after a successful commit, and only when DBOper.IsServer is
						// set.
						this.m_clsDbOperate.BackupByDiff(DBOper.DatabaseName, DBOper.DiffBackupName);
					}
					//刷新遥控调价表管理的主界面
					this.trevAccountKind_AfterSelect(sender, e);
				}
			}
			catch(Exception exc)
			{
				MessageBox.Show(exc.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// 调整遥控调价表管理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnChangePrice_Click(object sender, EventArgs e ) 
		{
			try
			{
				//判断遥控调价表是否为空
				if (this.m_frmPriceMgt.lstvPrice.SelectedItems.Count <= 0)
				{
					//没有选择遥控调价表
					MessageBox.Show(this.m_clsIniFile.ReadFile("frmPriceMgt", "Message1"), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
					return;
				}
				else
				{
					//调整遥控调价表
					PriceDefCtr clsPriceDefCtr = new PriceDefChangeCtr();//配置为调整遥控调价表的类型
					// Same first-item P_Id lookup as btnModifyPrice_Click, but through
					// PriceDefChangeCtr.
					clsPriceDefCtr.PriceId = int.Parse(this.m_frmPriceMgt.lstvPrice.SelectedItems[0].Tag.ToString().Trim());
					clsPriceDefCtr.PriceDefForm.ShowDialog();
					//刷新遥控调价表管理的主界面
					this.trevAccountKind_AfterSelect(sender, e);
				}
			}
			catch(Exception exc)
			{
				MessageBox.Show(exc.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// 查询遥控调价表管理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void trevAccountKind_AfterSelect(object sender, EventArgs e ) 
		{
			try
			{
				// The buttons call this handler directly, so the missing-selection case is checked
				// here; with no node selected, the list is left as it is.
				if(this.m_frmPriceMgt.trevAccountKind.SelectedNode == null)
				{
					return;
				}
				// Parses the AK_Id string that FillTreeView stored in the node's Tag; a failed
				// parse is shown by the catch below.
				int iAccountKind = int.Parse(this.m_frmPriceMgt.trevAccountKind.SelectedNode.Tag.ToString().Trim());
				this.FillListView(iAccountKind);
			}
			catch(Exception exc)
			{
				MessageBox.Show(exc.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}			
		}
	}
}
