/*
 * Drives the customer detail form for two cases, adding a customer and editing one, through a
 * shared abstract base and two sealed subclasses. The base builds the form, opens the INI file and
 * database access, wires events, sets captions, validates the required fields and copies the
 * fields into a UserInfoEntity. On Load each subclass first runs IntiFormView and then its own
 * SetFormView to fill the fields. Pressing Enter in any text box runs the subclass's btnOk_Click,
 * which validates, writes the entity and an operator log entry inside one transaction on the
 * shared DBOper.Server connection, then takes a differential backup when running as server.
 */
using Bus.Entity;
using Bus.Public;
using Fra.Files;
using Fra.DBServer;
using Bus.Customer;
using System;
using System.IO;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Bus.Meter;


namespace App.Controller
{
	/// <summary>
	/// 客户资料管理抽象父类
	/// </summary>
	public abstract class UserDefCtr
	{
		//基本变量
		protected int			m_iAreaId;
		/// <summary>
		/// Must be set through UserId before the modify form loads, since its reads use it; the
		/// create form computes and overwrites it.
		/// </summary>
		protected int			m_iUserId;
		//窗体
		protected App.View.frmUserDef m_frmUserDef;

		//INI参数
		protected IniFile m_clsIniFile;
		//数据库操作
		protected DbOperate		m_clsDbOperate;

		#region 抽象成员
		/// <summary>
		/// Fills the input fields; called on Load after IntiFormView, and by the create form again
		/// to start a new entry.
		/// </summary>
		protected abstract void SetFormView();
		protected abstract void m_frmUserDef_Load(object sender, EventArgs e);	
		protected abstract void btnOk_Click(object sender, EventArgs e);
		#endregion	

		#region 保护成员
		public int AreaId 
		{
			set{m_iAreaId = value;}
			get{return m_iAreaId;}
		}
		public int UserId 
		{
			set{m_iUserId = value;}
			get{return m_iUserId;}
		}
		public App.View.frmUserDef UserDefForm
		{
			get{return m_frmUserDef;}
		}
		#endregion

		#region 构造函数
		/// <summary>
		/// The form is created here, so UserDefForm is usable right after construction; it is
		/// filled only when its Load fires.
		/// </summary>
		public UserDefCtr()
		{
			//窗体
			m_frmUserDef = new App.View.frmUserDef();			
			FormCtr.LoadSpecialEfficacy(m_frmUserDef);

			//从配置文件取得状态信息
			m_clsIniFile = new IniFile(FileOperate.GetApplicationDir() + FileOper.ResFileName);
			//取得数据库设备和操作
			m_clsDbOperate = ServerFactory.CreateDbOperate(DBOper.Server);
			//注册事件
			m_frmUserDef.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			m_frmUserDef.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			m_frmUserDef.Load += new EventHandler(this.m_frmUserDef_Load);
			m_frmUserDef.txtSquare.KeyPress+=new KeyPressEventHandler(this.txtSquare_KeyPress);
			m_frmUserDef.txtSquare.TextChanged += new EventHandler(this.txtSquare_TextChanged);
			m_frmUserDef.txtName.KeyPress+=new KeyPressEventHandler(this.txtTextOk_KeyPress);
			m_frmUserDef.txtAddress.KeyPress+=new KeyPressEventHandler(this.txtTextOk_KeyPress);
			m_frmUserDef.txtPhone.KeyPress+=new KeyPressEventHandler(this.txtTextOk_KeyPress);
			m_frmUserDef.txtUserId.KeyPress+=new KeyPressEventHandler(this.txtTextOk_KeyPress);
			m_frmUserDef.txtPaperwork.KeyPress+=new KeyPressEventHandler(this.txtTextOk_KeyPress);
			m_frmUserDef.txtRemark.KeyPress+=new KeyPressEventHandler(this.txtTextOk_KeyPress);
			m_frmUserDef.txtStatus.KeyPress+=new KeyPressEventHandler(this.txtTextOk_KeyPress);
		}
		#endregion
		#region 保护方法
		/// <summary>
		/// Overrides call this first and then set the window title and the subclass-specific
		/// controls.
		/// </summary>
		protected virtual void IntiFormView()
		{
			//读配置信息
			m_frmUserDef.BackgroundImage = Image.FromFile(FileOperate.GetApplicationDir()+"Main.bmp");
			
			m_frmUserDef.lblArea.Text			= m_clsIniFile.ReadFile("UserInfo", "U_AreaId").Trim();
			m_frmUserDef.lblName.Text			= m_clsIniFile.ReadFile("UserInfo", "U_Name").Trim();
			m_frmUserDef.lblPaperwork.Text		= m_clsIniFile.ReadFile("UserInfo", "U_Paperwork").Trim();
			m_frmUserDef.lblPhone.Text			= m_clsIniFile.ReadFile("UserInfo", "U_Phone").Trim();
			m_frmUserDef.lblStatus.Text			= m_clsIniFile.ReadFile("UserInfo", "U_Status").Trim();
			m_frmUserDef.lblAddress.Text		= m_clsIniFile.ReadFile("UserInfo", "U_Address").Trim();
			m_frmUserDef.lblUserId.Text			= m_clsIniFile.ReadFile("UserInfo", "U_Id").Trim();
			m_frmUserDef.lblSquare.Text			= m_clsIniFile.ReadFile("UserInfo", "U_Square").Trim();
			m_frmUserDef.lblRemark.Text			= m_clsIniFile.ReadFile("UserInfo", "U_Remark").Trim();
			
			m_frmUserDef.grpUserInfo.Text		= m_clsIniFile.ReadFile("frmUserDef", "grpUserInfo").Trim();
			m_frmUserDef.btnOk.Text				= m_clsIniFile.ReadFile("frmUserDef", "btnOk");
			m_frmUserDef.btnCancel.Text			= m_clsIniFile.ReadFile("frmUserDef", "btnCancel");
			m_frmUserDef.chkIsPublish.Text		= m_clsIniFile.ReadFile("frmUserDef", "chkIsPublish").Trim();

			// A missing CustomerKind means kind 0; a non-numeric value throws and the Load handler
			// shows the message.
			int iKind = int.Parse(m_clsIniFile.ReadFile("CustomerInfo","CustomerKind","0").Trim()); 
			Customer_Base clsCustomer	= CustomerFactoty.Create(iKind);
			clsCustomer.SetFormView(this.m_frmUserDef);
		}
		/// <summary>
		/// Checks name, address and square in that order and stops at the first empty one with its
		/// INI message.
		/// </summary>
		protected virtual bool	CheckText()
		{
			if (this.m_frmUserDef.txtName.Text.Trim().Length == 0)
			{
				MessageBox.Show(this.m_clsIniFile.ReadFile("frmUserDef", "Message1"), "", MessageBoxButtons.OK, MessageBoxIcon.Information); 
				return false;
			}
			if (this.m_frmUserDef.txtAddress.Text.Trim().Length == 0)
			{
				MessageBox.Show(this.m_clsIniFile.ReadFile("frmUserDef", "Message2"), "", MessageBoxButtons.OK, MessageBoxIcon.Information); 
				return false;
			}
			if (this.m_frmUserDef.txtSquare.Text.Trim().Length == 0)
			{
				MessageBox.Show(this.m_clsIniFile.ReadFile("frmUserDef", "Message5"), "", MessageBoxButtons.OK, MessageBoxIcon.Information); 
				return false;
			}
			return true;
		}
		/// <summary>
		/// AreaId is taken from the field, not from the combo box; the modify form replaces it
		/// afterwards.
		/// </summary>
		protected virtual UserInfoEntity GetEntityFromForm()
		{
			UserInfoEntity userInfoEntity		= new UserInfoEntity();

			userInfoEntity.Id					= m_iUserId;
			userInfoEntity.AreaId				= m_iAreaId;
			userInfoEntity.Name					= m_frmUserDef.txtName.Text.Trim();
			userInfoEntity.Address				= m_frmUserDef.txtAddress.Text.Trim();
			// A comma is accepted as decimal separator by turning it into a dot before an
			// invariant parse, e.g. "12,5" gives 12.5.
			userInfoEntity.Square				= double.Parse(m_frmUserDef.txtSquare.Text.Trim().Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture); 
			userInfoEntity.Phone				= m_frmUserDef.txtPhone.Text.Trim();
			userInfoEntity.Paperwork			= m_frmUserDef.txtPaperwork.Text.Trim();
			userInfoEntity.Remark				= m_frmUserDef.txtRemark.Text.Trim();
			userInfoEntity.Status				= UserInfoEntityCtr.NameToStatus(m_frmUserDef.txtStatus.Text.Trim());

			return userInfoEntity;
		}
		#endregion

		#region 事件处理
		protected void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.m_frmUserDef.Close();
		}
		/// <summary>
		/// Typing or deleting to an empty box puts "0" back, so the square box does not stay empty.
		/// </summary>
		protected void txtSquare_TextChanged(object sender, System.EventArgs e)
		{
			if (this.m_frmUserDef.txtSquare.Text.Length <= 0)
			{
				this.m_frmUserDef.txtSquare.Text = "0";
			}
		}
		/// <summary>
		/// Key code 13 is Enter, which submits the form like the OK button.
		/// </summary>
		private void txtTextOk_KeyPress(object sender, KeyPressEventArgs e)
		{
			try
			{
				if (e.KeyChar == 13)
				{
					this.btnOk_Click(sender, e);
				}
			}
			catch(Exception err)
			{
				MessageBox.Show(err.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error); 
			}
		}
		/// <summary>
		/// Lets through digits, backspace and at most one separator, either '.' or ','; every other
		/// key is cancelled by setting KeyChar to '\0'.
		/// </summary>
		protected virtual void txtSquare_KeyPress(object sender, KeyPressEventArgs e)
		{
			try
			{
				// After running OK, Enter is not a digit or allowed key, so the test below also
				// cancels it.
				if (e.KeyChar == 13)
				{
					this.btnOk_Click(sender, e);
				}
				if (e.KeyChar < '0' || e.KeyChar > '9')
				{
					if(e.KeyChar != '.' && e.KeyChar != ',' && e.KeyChar != 8)				
					{
						e.KeyChar = '\0';
						return;
					}
				}
				if (e.KeyChar == 8)
				{
					return;
				}
			
				TextBox txtObj = (TextBox)sender;
				// A second copy of a separator already in the text is rejected, e.g. "1.5"
				// followed by '.'.
				if (txtObj.Text.IndexOf(e.KeyChar) >= 0)
				{
					if (e.KeyChar == ',') 
					{
						e.KeyChar = '\0';
						return;
					}
					else if (e.KeyChar == '.') 
					{
						e.KeyChar = '\0';
						return;
					}
				}
				// A separator of the other kind is also rejected, e.g. "1,5" followed by '.'.
				if (txtObj.Text.IndexOf(e.KeyChar) < 0) 
				{
					if (e.KeyChar == '.' && txtObj.Text.IndexOf(',') >= 0) 
					{
						e.KeyChar = '\0';
						return;
					}
					else if (e.KeyChar == ',' && txtObj.Text.IndexOf('.') >= 0) 
					{
						e.KeyChar = '\0';
						return;
					}
				}
				// A separator cannot be the first character of an empty box.
				if ((e.KeyChar == '.' && txtObj.Text.Trim().Length <= 0) || (e.KeyChar == ',' && txtObj.Text.Trim().Length <= 0)) 
				{
					e.KeyChar = '\0';
					return;
				}	
			}
			catch(Exception err)
			{
				MessageBox.Show(err.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error); 
				return;
			}
		}
		#endregion
	}

	/// <summary>
	/// 新增客户客户端
	/// </summary>
	public sealed class UserDefCreateCtr: UserDefCtr 
	{
		#region 保护方法
		/// <summary>
		/// Shows the check box that offers to open the account form after saving.
		/// </summary>
		protected override void IntiFormView()
		{
			base.IntiFormView();
			m_frmUserDef.chkIsPublish.Visible = true;
			this.m_frmUserDef.Text	= m_clsIniFile.ReadFile("frmUserDef", "frmUserDefCreate", "Load error!").Trim();
		}
		/// <summary>
		/// Requires AreaId to be set before Load; the area is fixed, the address is prefilled with
		/// the area name and the status with the INI Status1 text.
		/// </summary>
		protected override void SetFormView()
		{
			int			iParent;

			//取得用户Id
			iParent = int.Parse(this.m_clsDbOperate.GetFieldValue("Area", "A_Parent", "A_Id", "=", (m_iAreaId).ToString(), "1"));
			// The proposed ID is the highest stored U_Id plus one, e.g. 41 gives 42, shown as
			// "00000042".
			m_iUserId = (int)m_clsDbOperate.GetMaxValue("UserInfo", "U_Id", 0) + 1;

			this.m_frmUserDef.txtStatus.Text	= m_clsIniFile.ReadFile("UserKind", "Status1");
			this.m_frmUserDef.cboArea.Enabled	= false;
			this.m_frmUserDef.cboArea.Items.Clear();
			// The combo holds only the given area and is disabled, so a new customer always
			// belongs to AreaId.
			this.m_frmUserDef.cboArea.Items.Add(AreaEntityCtr.IdToName(m_iAreaId).Trim());
			this.m_frmUserDef.cboArea.SelectedIndex = 0;
			this.m_frmUserDef.txtName.Text		= "";
			this.m_frmUserDef.txtAddress.Text	= AreaEntityCtr.IdToName(m_iAreaId).Trim();
			this.m_frmUserDef.txtSquare.Text	= "0";
			this.m_frmUserDef.txtPaperwork.Text = "";
			this.m_frmUserDef.txtPhone.Text		= "";
		
			this.m_frmUserDef.txtRemark.Text	= "";
			this.m_frmUserDef.txtUserId.Text	= m_iUserId.ToString("D8");

		}
		#endregion
		
		#region 事件处理
		protected override void m_frmUserDef_Load(object sender, System.EventArgs e)
		{
			try
			{
				//界面初始化
				this.IntiFormView();
				this.SetFormView();
			}
			catch(Exception err)
			{
				MessageBox.Show(err.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error); 
			}
		}
		/// <summary>
		/// The ID box can be edited, so the entered ID is checked for an existing row before
		/// anything is written.
		/// </summary>
		protected override void btnOk_Click(object sender, System.EventArgs e)
		{
			try
			{
				UserInfoEntity		userInfoEntity = new UserInfoEntity();
			
				//输入判断
				if (!this.CheckText())
					return;
				//如果存在 则直接错返回
				IDataReader record = m_clsDbOperate.GetRecord("UserInfo", "*", "U_Id", " = ", int.Parse(m_frmUserDef.txtUserId.Text).ToString(), "");
				try
				{
					if (record.Read())
					{
						MessageBox.Show("已有该用户号用户，注册不了用户，请检查。", "", MessageBoxButtons.OK, MessageBoxIcon.Error); 
						return;
					}
					else
					{
						//采用界面指定的用户号
						m_iUserId = int.Parse(m_frmUserDef.txtUserId.Text);
					}
				}
				finally
				{
					record.Close();
				}

				userInfoEntity		= GetEntityFromForm();
				// The insert and the operator log entry with code 5 share this transaction, so a
				// failure in either rolls back both.
				DBOper.Server.Transaction						= DBOper.Server.Conection.BeginTransaction();
				try
				{
					//插入用户
					UserInfoEntityCtr.Insert(userInfoEntity);
					//插入操作员日志
					OperatorEntityCtr.Insert(OperatorEntityCtr.CurOperator.Id, 5);
					//提交事务
					DBOper.Server.Transaction.Commit();
				}
				catch(Exception err)
				{
					MessageBox.Show(err.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error); 
					DBOper.Server.Transaction.Rollback();
					return;
				}
				// The backup runs only after a successful commit.
				if (DBOper.IsServer  == true)
				{
					//备份所有信息
					m_clsDbOperate.BackupByDiff(DBOper.DatabaseName, DBOper.DiffBackupName);
				}
				MessageBox.Show(this.m_clsIniFile.ReadFile("frmUserDef", "Message3"), "", MessageBoxButtons.OK, MessageBoxIcon.Information); 
				//登记账户
				if (m_frmUserDef.chkIsPublish.Checked == true)
				{
					// The customer form is hidden while the account form runs modally for the new
					// ID, and then shown again.
					this.m_frmUserDef.Hide();
					AccountCtr	o_SellDef = new AccountCtr();
					o_SellDef.UserId = int.Parse(m_frmUserDef.txtUserId.Text.Trim());
					o_SellDef.SellDefForm.ShowDialog();
					this.m_frmUserDef.Show();
				}
				// Yes calls SetFormView again, which proposes the next ID and clears the fields
				// for another customer; No closes the form.
				if (MessageBox.Show(this.m_clsIniFile.ReadFile("frmUserDef", "Message6"), "", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					this.SetFormView();
				}
				else
				{
					this.m_frmUserDef.Close();
				}
			}
			catch(Exception err)
			{
				MessageBox.Show(err.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error); 
			}
		}
		#endregion
	}

	/// <summary>
	/// 修改客户客户端
	/// </summary>
	public sealed class UserDefModifyCtr: UserDefCtr 
	{
		#region 保护方法
		/// <summary>
		/// Reads the stored status, defaulting to 4 when no row exists; status 3 disables the input
		/// fields and the OK button, so the record can only be viewed.
		/// </summary>
		protected override void IntiFormView()
		{
			base.IntiFormView();
			m_frmUserDef.chkIsPublish.Visible = false;
			this.m_frmUserDef.Text = m_clsIniFile.ReadFile("frmUserDef", "frmUserDefModify", "Load error!").Trim();

			int iUserStatus = int.Parse(m_clsDbOperate.GetFieldValue("UserInfo", "U_Status", "U_Id", "=", m_iUserId.ToString(), "4"));

			if(iUserStatus==3)
			{
				m_frmUserDef.txtName.Enabled		=false;
				m_frmUserDef.txtAddress.Enabled		=false;
				m_frmUserDef.txtPaperwork.Enabled	=false;
				m_frmUserDef.txtPhone.Enabled		=false;

				m_frmUserDef.btnOk.Enabled			=false;
				
				m_frmUserDef.txtSquare.Enabled		=false;
				m_frmUserDef.txtRemark.Enabled		=false;
				m_frmUserDef.cboArea.Enabled		=false;
			}
		}
		/// <summary>
		/// Reads the customer and then the full area list; if the customer row is missing, the
		/// fields stay as the designer left them.
		/// </summary>
		protected override void SetFormView()
		{
			IDataReader record; 
			int iStatus;

			using(record = m_clsDbOperate.GetRecord("UserInfo", "*", "U_Id","=",m_iUserId.ToString(),"order by U_Id"))
			{
				if (!record.Read())
				{
					return;
				}
			
				m_iAreaId							= (int)record["U_AreaId"];
				m_frmUserDef.txtName.Text			= record["U_Name"].ToString().Trim();
				m_frmUserDef.txtAddress.Text		= record["U_Address"].ToString().Trim();
				// Parsing and reformatting writes the value in the current culture's number
				// format.
				m_frmUserDef.txtSquare.Text			= double.Parse(record["U_Square"].ToString().Trim()).ToString();
				m_frmUserDef.txtPaperwork.Text		= record["U_Paperwork"].ToString().Trim();
				m_frmUserDef.txtPhone.Text			= record["U_Phone"].ToString().Trim();
				m_frmUserDef.txtRemark.Text			= record["U_Remark"].ToString().Trim();
				iStatus								= (int)record["U_Status"];
			}

			using(record = m_clsDbOperate.GetRecord("Area", "Order by A_Id"))
			{
				while (record.Read())
				{
					m_frmUserDef.cboArea.Items.Add(record["A_Name"].ToString().Trim());
				}
			}
			if (m_frmUserDef.cboArea.Items.Count > 0)
			{
				this.m_frmUserDef.cboArea.SelectedIndex = 0;
			}
			m_frmUserDef.txtUserId.Text			= (m_iUserId).ToString("D8");
			// IndexOf returns -1 when the area name is not in the list, which leaves nothing
			// selected.
			this.m_frmUserDef.cboArea.SelectedIndex = this.m_frmUserDef.cboArea.Items.IndexOf(AreaEntityCtr.IdToName(m_iAreaId).Trim());
			this.m_frmUserDef.txtStatus.Text	= UserInfoEntityCtr.StatusToName(iStatus);
		}
		#endregion
		
		#region 事件处理
		protected override void m_frmUserDef_Load(object sender, System.EventArgs e)
		{
			try
			{
				//界面初始化
				this.IntiFormView();
				this.SetFormView();
			}
			catch(Exception err)
			{
				MessageBox.Show(err.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error); 
			}
		}
		protected override void btnOk_Click(object sender, System.EventArgs e)
		{
			try
			{
				UserInfoEntity		userInfoEntity = new UserInfoEntity();
				//输入判断
				if (!this.CheckText())
					return;
				userInfoEntity		= GetEntityFromForm();
				// The area is taken from the combo box text, so the customer can be moved to
				// another area.
				userInfoEntity.AreaId= AreaEntityCtr.NameToId(this.m_frmUserDef.cboArea.Text.Trim());
			
				// The update and the operator log entry with code 6 commit or roll back together;
				// the form stays open on failure.
				DBOper.Server.Transaction						= DBOper.Server.Conection.BeginTransaction();
				try
				{
					//存在则修改
					UserInfoEntityCtr.Update(userInfoEntity);
					OperatorEntityCtr.Insert(OperatorEntityCtr.CurOperator.Id, 6);
					DBOper.Server.Transaction.Commit();
				}
				catch(Exception err)
				{
					MessageBox.Show(err.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error); 
					DBOper.Server.Transaction.Rollback();
					return;
				}
				if (DBOper.IsServer  == true)
				{
					//备份所有信息
					m_clsDbOperate.BackupByDiff(DBOper.DatabaseName, DBOper.DiffBackupName);
				}
				MessageBox.Show(this.m_clsIniFile.ReadFile("frmUserDef", "Message4"), "", MessageBoxButtons.OK, MessageBoxIcon.Information); 
				this.m_frmUserDef.Close();
			}
			catch(Exception err)
			{
				MessageBox.Show(err.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error); 
				return;
			}
		}
		#endregion
	}
}
