/*
 * Opens a new metering account for an existing customer, records its first purchase and writes the
 * purchase to a card, by specialising the shared sell form controller. InitFormView fills the
 * customer fields and the account-kind list. SetFormView reloads the enabled prices for the chosen
 * kind and locks or unlocks the form depending on whether the customer already has an enabled
 * account of that kind. btnWrite_Click validates the ratio and amount, runs CheckText, and reads
 * and checks the card. It then builds account, detail and customer entities from the form and
 * stores them in one database transaction, committing only if the card write succeeds. Meter- and
 * card-specific work is handed to objects chosen by factories from the account kind's meter id.
 */
using System;
using System.Windows.Forms;
using App.View;
using Bus.Entity;
using Bus.Meter;
using Bus.Card;
using System.Data.Common;
namespace App.Controller
{
    /// <summary>
    /// Summary description for AccountCtr.
    /// </summary>
    public sealed class  AccountCtr: SellDefCtr
    {
          
 
        /// <summary>
        /// 构造函数
        /// </summary>
        public  AccountCtr()
        {
            //初始化视图事件
            m_frmSellDef.cboPriceKind.Click+=new EventHandler(cboPriceKind_Click);
        }

        /// <summary>
        /// 数据视图初始化
        /// </summary>
        protected override void InitFormView()
        {
            //加载ini文件
            base.InitFormView();

            //初始化视图文字
            m_frmSellDef.Text=m_clsIniFile.ReadFile("frmSellDef","frmAccount","Load error!").Trim(); 
            // The "New" captions replace the base labels for amount and money, so the form reads
            // as a first purchase on a new account.
            m_frmSellDef.lblAmount.Text=m_clsIniFile.ReadFile("frmSellDef","lblNewAmount").Trim();
            m_frmSellDef.lblMoney.Text=m_clsIniFile.ReadFile("frmSellDef","lblNewMoney").Trim();
            //初始化视图
            m_frmSellDef.btnRead.Visible=false;
            // Print and write start disabled; SetFormView enables write only when no enabled
            // account of the chosen kind exists yet.
            m_frmSellDef.btnPrint.Enabled =false; 
            m_frmSellDef.btnWrite.Enabled =false;
            m_frmSellDef.chkNoCharge.Visible =false; 
            m_frmSellDef.chkStoredAmount.Visible =true;
            m_frmSellDef.txtMeterSn.Visible=true;
            m_frmSellDef.lblMeterSn.Visible =true;
            m_frmSellDef.lblOldCode.Visible =true;
            m_frmSellDef.txtOldCode.Visible =true;
            m_frmSellDef.lblNewMeterSn.Visible =false;
            m_frmSellDef.txtNewMeterSn.Visible =false;  
            // Write, print and return are each moved 80 pixels left, which fills the space left by
            // the hidden read button.
            m_frmSellDef.btnWrite.Location =new System.Drawing.Point(m_frmSellDef.btnWrite.Location.X-80,m_frmSellDef.btnWrite.Location.Y);  
            m_frmSellDef.btnPrint.Location =new System.Drawing.Point(m_frmSellDef.btnPrint.Location.X-80,m_frmSellDef.btnPrint.Location.Y);  
            m_frmSellDef.btnReturn.Location =new System.Drawing.Point(m_frmSellDef.btnReturn.Location.X-80,m_frmSellDef.btnReturn.Location.Y);  
            //加载客户信息
            int iAreaId=-1; 
            // If no UserInfo row matches m_iUserId, the customer fields stay empty and iAreaId
            // stays -1 when it is passed to AreaEntityCtr.IdToName.
            using(DbDataReader dbRead = m_clsDbOperate.GetRecord("UserInfo","*","U_Id","=",m_iUserId.ToString(),"order by U_Id"))
            {
                if(dbRead.Read())
                {
                    m_frmSellDef.txtPhone.Text=dbRead["U_Phone"].ToString().Trim();
                    m_frmSellDef.txtName.Text=dbRead["U_Name"].ToString().Trim();
                    // The id is zero-padded to eight digits, for example 123 becomes "00000123".
                    // This padded text is what CheckText later puts into its monthly total query.
                    m_frmSellDef.txtUserId.Text=((int)dbRead["U_Id"]).ToString("D8").Trim();
                    m_frmSellDef.txtAddress.Text=dbRead["U_Address"].ToString().Trim();
                    iAreaId=int.Parse(dbRead["U_AreaId"].ToString().Trim());
                }
            }
            m_frmSellDef.txtArea.Text=AreaEntityCtr.IdToName(iAreaId).Trim(); 

            //账户种类
            using(DbDataReader dbReader = m_clsDbOperate.GetRecord("AccountKind","order by AK_Id"))
            {
                while(dbReader.Read())
                {
                    m_frmSellDef.cboAccountKind.Items.Add(dbReader["AK_Name"].ToString().Trim());
                }
            }
            // With no account kinds, the combo stays unselected and SetFormView returns at once at
            // its first check.
            if(m_frmSellDef.cboAccountKind.Items.Count>0)
            {
                m_frmSellDef.cboAccountKind.SelectedIndex=0;
            }
        }

        
        /// <summary>
        /// 视图初始化
        /// </summary>
        protected override void SetFormView()
        {
            int iAccKindId;
            string sPriceName;

            // With no account kind selected there is nothing to look up, so the form is left as it
            // is.
            if(m_frmSellDef.cboAccountKind.SelectedIndex== -1)
            {
                return;
            }
            
            //价格种类
            m_frmSellDef.cboPriceKind.Items.Clear(); 
            // Only prices with P_Enabled = 1 that belong to this account kind are offered, in P_Id
            // order.
            iAccKindId=AccountKindEntityCtr.NameToId(m_frmSellDef.cboAccountKind.Text.Trim());
            using(DbDataReader dbReader =m_clsDbOperate.GetRecord("Price","P_Name","P_AccKindId","=",iAccKindId.ToString(),
                                                                   "and P_Enabled = 1 order by P_Id"))
            {
                while(dbReader.Read())
                {
                    m_frmSellDef.cboPriceKind.Items.Add(dbReader["P_Name"].ToString().Trim());
                }
            }
            if(m_frmSellDef.cboPriceKind.Items.Count>0)
            {
                m_frmSellDef.cboPriceKind.SelectedIndex=0;
            }

            //当前价格种类
            iAccKindId=AccountKindEntityCtr.NameToId(m_frmSellDef.cboAccountKind.Text.Trim());
            // Multi-table lookup in which the field, operator, value and joiner arrays line up by
            // position. It reads U_Id = AC_UserId and AC_PriceId = P_Id and P_AccKindId = kind and
            // U_Id = customer and AC_Enabled = 1. A row therefore means this customer already has
            // an enabled account of the selected kind.
            using(DbDataReader dbReader = m_clsDbOperate.GetRecord(new string[]{"UserInfo","Account","Price"},new string[]{"*"},
                      new string[]{"U_Id","AC_PriceId","P_AccKindId","U_Id","AC_Enabled"},new string[]{"=","=","=","=","="},
                      new string[]{"AC_UserId","P_Id",iAccKindId.ToString(), m_iUserId.ToString(),"1"},
                      new string[]{"and","and","and","and",""},"order by U_Id"))
            {
                if(dbReader.Read())
                {
                    sPriceName=dbReader["P_Name"].ToString().Trim();
                    // IndexOf gives -1 when the account's price name is not in the enabled list,
                    // which leaves the price combo unselected.
                    m_frmSellDef.cboPriceKind.SelectedIndex=m_frmSellDef.cboPriceKind.Items.IndexOf(sPriceName.Trim()); 
                    // An existing account locks price, meter number, old reading and the write
                    // button, so a second account of the same kind cannot be opened from here.
                    m_frmSellDef.cboPriceKind.Enabled=false; 
                    m_frmSellDef.btnWrite.Enabled =false;
                    m_frmSellDef.txtMeterSn.Enabled=false;
                    m_frmSellDef.txtOldCode.Enabled=false;
                }
                else
                {
                    m_frmSellDef.cboPriceKind.Enabled=true; 
                    m_frmSellDef.btnWrite.Enabled =true;
                    m_frmSellDef.txtMeterSn.Enabled=true;
                    m_frmSellDef.txtOldCode.Enabled=true;
                }
            }
            // The meter id comes from the account kind's AK_MeterId, with "-1" returned when the
            // name is not found. int.Parse turns that text into the id passed to
            // MeterFactoty.Create.
            int iMeterId=int.Parse(m_clsDbOperate.GetFieldValue("AccountKind","AK_MeterId","AK_Name","=",m_clsDbOperate.ToDbString(m_frmSellDef.cboAccountKind.Text.Trim()),"-1"));
            //不同表视图
            Meter_Base mcMeter=MeterFactoty.Create(iMeterId);
            mcMeter.SetFormView(m_frmSellDef);
            // The meter-specific view adjustments run before the base class's SetFormView.
            base.SetFormView();
        }
        
        
        /// <summary>
        /// 检查文本框
        /// </summary>
        /// <returns></returns>
        protected override bool CheckText()		
        {
            double dbPriceMoney;
                    
            // Base checks run first, and any failure there ends the check before the old reading
            // or the limit is looked at.
            if(!base.CheckText())
            {
                return false;
            }

            // The old reading is required here because GetAccountEntity parses it into the
            // account's StartCode.
            if(m_frmSellDef.txtOldCode.Text.Trim().Length<=0)
            {
                MessageBox.Show(m_clsIniFile.ReadFile("frmSellDef","Message74"),"",MessageBoxButtons.OK,MessageBoxIcon.Asterisk);
                return false;
            } 

            //购电单类型
            int iMeterId=int.Parse(m_clsDbOperate.GetFieldValue("AccountKind","AK_MeterId","AK_Name","=",m_clsDbOperate.ToDbString(m_frmSellDef.cboAccountKind.Text.Trim()),"-1"));
            Meter_Base mcMeter=MeterFactoty.Create(iMeterId);
            // Each meter type applies its own form checks through the object returned by
            // MeterFactoty.
            if(!mcMeter.CheckText(m_frmSellDef))
            {
                return false;
            }

            //计算月购电限额
            //控制方式：不允许超过额度
            if(OperatorEntityCtr.CurOperator.OperatorRank== 0)
            {
                // The monthly limit is the selected price's P_LimitMoney. It applies only to
                // operators whose OperatorRank is 0.
                dbPriceMoney=double.Parse(m_clsDbOperate.GetFieldValue("Price","P_LimitMoney","P_Name","=",m_clsDbOperate.ToDbString(m_frmSellDef.cboPriceKind.Text.Trim()),"-1"));
                string strBeginDate,strEndDate;
                int accKindId;
                double totalMoney = 0;
                double currMoney;

                // The month window runs from the first of this month to the first of next month,
                // for example 2024-05-01 00:00:00 up to but not including 2024-06-01 00:00:00,
                // because the query uses >= and <.
                strBeginDate=System.DateTime.Now.ToString("yyyy-MM").Trim()+"-01 00:00:00";
                // AddMonths handles the year change, so in December the end bound is January 1 of
                // the following year.
                strEndDate=System.DateTime.Now.AddMonths(1).ToString("yyyy-MM").Trim()+"-01 00:00:00";                    
                accKindId = AccountKindEntityCtr.NameToId(m_frmSellDef.cboAccountKind.Text.Trim());
                totalMoney = 0;

                // Sums D_ChargeMoney over this customer's details for the selected account kind
                // within the month window. It counts only detail kinds 13, 14 and 23; kind 13 is
                // the kind GetDetailEntity assigns.
                using (DbDataReader dbRead = m_clsDbOperate.GetRecord(
                    new string[]{"Detail","Account","Price","DetailKind"},
                    new string[]{"sum(D_ChargeMoney) As TotalChargeMoney"},
                    new string[]{"D_KindId","D_AccountId","AC_PriceId","AC_UserId","P_AccKindId","D_HappenDate","D_HappenDate","D_KindId"},
                    new string[]{"=","=","=","=","=",">=","<","in"},
                    new string[]{"DK_Id","AC_Id","P_Id",m_frmSellDef.txtUserId.Text.Trim(),accKindId.ToString(),
                        m_clsDbOperate.ToDbDateTime(strBeginDate),m_clsDbOperate.ToDbDateTime(strEndDate),"(13,14,23)"},
                    new string[]{"and","and","and","and","and","and","and",""},
                    ""))
                {
                    // SUM with no matching rows returns an empty value, so totalMoney stays 0 in
                    // that case.
                    if (dbRead.Read() && dbRead["TotalChargeMoney"].ToString().Length > 0)
                    {
                        totalMoney = double.Parse(dbRead["TotalChargeMoney"].ToString());
                    }
                }
                currMoney = double.Parse(m_frmSellDef.txtMoney.Text.Trim());
                // Example: with a limit of 500, 420 already charged this month and 100 entered,
                // 520 is over the limit and the purchase is refused. Reaching exactly 500 is
                // allowed.
                if(totalMoney+currMoney>dbPriceMoney)
                {
                    MessageBox.Show(m_clsIniFile.ReadFile("frmSellDef","Message10").Trim()+dbPriceMoney.ToString().Trim()+m_clsIniFile.ReadFile("Units","Units1").Trim(),
                        "",MessageBoxButtons.OK,MessageBoxIcon.Asterisk);
                    return false;
                }
            }

            return true;
        }


          
        /// <summary>
        /// 获取新表关联的账户实体
        /// </summary>
        /// <returns></returns>
        private AccountEntity GetAccountEntity()
        {
            int iPriceId;
            
            int iMachineId;
            long lDeviceNo;
            int iDeviceAddress;
            AccountEntity nacAccount=new AccountEntity();
            
            // The new account id is the current maximum AC_Id plus one; for example a maximum of
            // 57 gives 58. GetDetailEntity computes the same value for the detail's AccountId.
            nacAccount.Id=(int)m_clsDbOperate.GetMaxValue("Account","AC_Id",0)+1;
            nacAccount.UserId=m_iUserId;
            nacAccount.PriceId=PriceEntityCtr.NameToId(m_frmSellDef.cboPriceKind.Text.Trim());
            //表状态为正常
            nacAccount.MotStatus=0;
            //结零标记
            nacAccount.OverFlat=0;
            //有无下限电位器标记
            nacAccount.Electric=0;
            //特殊用户标记
            nacAccount.UserFlag=0;
            //累计购电量
            nacAccount.ChargeAmount=0;
            //累计用电量
            nacAccount.TotalAmount=0;
            //剩余电量
            nacAccount.LeaveAmount=0;
            //超停状态
            nacAccount.StallStatus=0;
            //磁锁
            nacAccount.MagneticStatus=0;
            //磁干扰次数
            nacAccount.MagneticCount=0;
            //窃电次数
            nacAccount.LowTensionCount=0;
            //表行度小数位数
            nacAccount.DecimalBit=0;
            //透支标记
            nacAccount.BrushFlag=0;
            //透支电费日期
            nacAccount.BrushDate=System.DateTime.Now;
            //本月保存号
            nacAccount.SavingNo=0;
            //本月更改价格号
            nacAccount.UpdateNo=0;
            //结零金额
            nacAccount.OverflatAmount=0;
            //跳闸累积用电量 
            nacAccount.TotalUserTon=0;

            // Fields set to zero here, and the date fields set to now, are starting values for a
            // fresh account. Price and meter code below overwrite some of them.
            nacAccount.MeterCode=0;

            //最后一次保存数据日期
            nacAccount.LastSaveDate=System.DateTime.Now;
            //客户用电量存储区
            nacAccount.UserAmount=0;
            nacAccount.UserAmount1=0;
            nacAccount.UserAmount2=0;
            nacAccount.UserAmount3=0;
            nacAccount.UserAmount4=0;
            nacAccount.UserAmount5=0;
            nacAccount.UserAmount6=0;
            nacAccount.UserAmount7=0;
            nacAccount.UserAmount8=0;
            nacAccount.UserAmount9=0;
            nacAccount.UserAmount10=0;
            nacAccount.UserAmount11=0;
            nacAccount.UserAmount12=0;
            // Parses the required old reading as the start code; text that is not a number throws,
            // and the caller's catch reports it.
            nacAccount.StartCode=double.Parse(m_frmSellDef.txtOldCode.Text.Trim());
            lDeviceNo=long.Parse(m_frmSellDef.txtDeviceNo.Text.Trim());
            iDeviceAddress=int.Parse(m_frmSellDef.txtDeviceAddress.Text.Trim());
            // With no machine selected the account gets machine id 0 instead of a name lookup.
            if(m_frmSellDef.cboMachineName.SelectedIndex<0)
            {
                iMachineId=0;
            }
            else
            {
                iMachineId=MachineEntityCtr.NameToId(m_frmSellDef.cboMachineName.Text.Trim());
            }
            nacAccount.DeviceNo=lDeviceNo;
            nacAccount.DeviceAddress=iDeviceAddress;
            nacAccount.MachineId=iMachineId;
            //扩展标记
            nacAccount.OtherFlag=0;
            //用电经济等级 0:一类 1:二类 2:三类
            nacAccount.EleLevel=0;
            //是否参加例行调表 0：不参加 1：参加
            nacAccount.SetFlag=0;
            //户内表表号
            nacAccount.MeterSn=m_frmSellDef.txtMeterSn.Text.Trim();
            
            //价格关联
            iPriceId=PriceEntityCtr.NameToId(m_frmSellDef.cboPriceKind.Text.Trim());
            // Open, begin and end dates are copied from the selected price row. If no row is found
            // they keep the entity's defaults.
            using(DbDataReader dbRead=m_clsDbOperate.GetRecord("Price","*","P_Id","=",iPriceId.ToString(),"order by P_Id"))
            {
                if(dbRead.Read())
                {
                    nacAccount.OpenDate=System.DateTime.Parse(dbRead["P_OpenDate"].ToString().Trim());
                    nacAccount.BeginDate=System.DateTime.Parse(dbRead["P_BeginDate"].ToString().Trim());
                    nacAccount.EndDate=System.DateTime.Parse(dbRead["P_EndDate"].ToString().Trim());
                }
            }
                                
            //不同表信息设置
            int iMeterId=int.Parse(m_clsDbOperate.GetFieldValue("AccountKind","AK_MeterId","AK_Name","=",m_clsDbOperate.ToDbString(m_frmSellDef.cboAccountKind.Text.Trim()),"-1"));
            Meter_Base mcMeter=MeterFactoty.Create(iMeterId);
            // Card balance and the new meter number are worked out by the meter-type object from
            // the form's current values.
            nacAccount.CardLeave =mcMeter.CardLeave(m_frmSellDef);
            nacAccount.MeterNo=mcMeter.GetNewMeterNo(m_frmSellDef);
            //账户状态为1
            nacAccount.Enabled=1;

            return nacAccount;
        }

        
        /// <summary>
        /// 获取新表关联的操作实体
        /// </summary>
        /// <returns></returns>
        protected override DetailEntity GetDetailEntity()
        {
            DetailEntity nacDetail = new DetailEntity();
            
            // The account id is the same max-plus-one as in GetAccountEntity. The two match only
            // while both are computed before the account row is inserted, as btnWrite_Click does.
            nacDetail.Id=m_clsDbOperate.GetMaxValue("Detail","D_Id",0)+1;
            nacDetail.AccountId=(int)m_clsDbOperate.GetMaxValue("Account","AC_Id",0)+1;
            //表内执行次数
            nacDetail.SavingNo=1;
            //累购执行次数
            nacDetail.TotalSavingNo=1;
            //购买电量
            nacDetail.ChargeAmount=double.Parse(m_frmSellDef.txtAmount.Text.Trim());
            //购买电费
            nacDetail.ChargeMoney=double.Parse(m_frmSellDef.txtMoney.Text.Trim());
            //余额
            nacDetail.LastBalance=double.Parse(m_frmSellDef.txtLastBalance.Text.Trim());
            //累计剩余
            nacDetail.Balance=double.Parse(m_frmSellDef.txtBalance.Text.Trim());
            //费率有效期
            nacDetail.BeginDate=m_frmSellDef.dtpBeginDate.Value;
            nacDetail.EndDate=m_frmSellDef.dtpEndDate.Value;
            //基金
            double dbBase1=double.Parse(m_clsDbOperate.GetFieldValue("Price","P_Base1","P_Name","=",m_clsDbOperate.ToDbString(m_frmSellDef.cboPriceKind.Text.Trim()),"-1"));
            // Fund money is P_Base1 per unit times the amount bought; for example 0.02 × 500 gives
            // 10.
            nacDetail.BaseMoney=dbBase1*double.Parse(m_frmSellDef.txtAmount.Text.Trim());
            //政策性调价
            double dbPriceRate=double.Parse(m_clsDbOperate.GetFieldValue("Price","P_PriceRate","P_Name","=",m_clsDbOperate.ToDbString(m_frmSellDef.cboPriceKind.Text.Trim()),"-1"));
            // The policy adjustment is the part of P_PriceRate above 100 percent applied to the
            // fund rate. Example: base 0.5, rate 110, amount 100 gives 0.5 × 0.1 × 100 = 5; a rate
            // below 100 gives a negative value.
            nacDetail.PriceRateMoney=dbBase1*(dbPriceRate/100-1)*double.Parse(m_frmSellDef.txtAmount.Text.Trim());
            //代收款
            double dbOther1=double.Parse(m_clsDbOperate.GetFieldValue("Price","P_Other1","P_Name","=",m_clsDbOperate.ToDbString(m_frmSellDef.cboPriceKind.Text.Trim()),"-1"));
            nacDetail.OtherMoney1=dbOther1*double.Parse(m_frmSellDef.txtAmount.Text.Trim());
            //费金
            double dbOther2=double.Parse(m_clsDbOperate.GetFieldValue("Price","P_Other2","P_Name","=",m_clsDbOperate.ToDbString(m_frmSellDef.cboPriceKind.Text.Trim()),"-1"));
            // Both extra charges scale the same way, as a per-unit rate from the price row times
            // the amount bought.
            nacDetail.OtherMoney2=dbOther2*double.Parse(m_frmSellDef.txtAmount.Text.Trim());

            //卡中价格号
            nacDetail.CardUpdateNo=0;
            //账户价格号
            nacDetail.PriceUpdateNo=1;
            nacDetail.OldCode=0;
            nacDetail.NewCode=0;
            //新表表号
            nacDetail.NewMeterSn="";
            //旧表表号
            nacDetail.OldMeterSn="";
            //状态
            nacDetail.BrushFlag=0;

            //保存操作标记  true insert, false update
            nacDetail.NewFlag=true;
            //操作类型
            nacDetail.KindId=13;
            // The current operator is recorded on the detail, and btnWrite_Click passes the same
            // operator id and kind 13 to OperatorEntityCtr.Insert.
            nacDetail.OperatorId=OperatorEntityCtr.CurOperator.Id;

            return nacDetail;
        }

        /// <summary>
        /// 获取关联的客户实体
        /// </summary>
        /// <returns></returns>
        private UserInfoEntity GetUserInfoEntity()
        {
            UserInfoEntity nacUserInfo = new UserInfoEntity();
           
            using(DbDataReader dbRead = m_clsDbOperate.GetRecord("UserInfo","*","U_Id","=",m_iUserId.ToString().Trim(),"order by U_Id"))
            {
                if(dbRead.Read())
                {
                    // The customer is re-read from the database rather than from the form, so
                    // edited form text does not reach the Update call.
                    nacUserInfo.Id=(int)dbRead["U_Id"];
                    nacUserInfo.Name=dbRead["U_Name"].ToString().Trim();
                    nacUserInfo.Address=dbRead["U_Address"].ToString().Trim();
                    nacUserInfo.Square=double.Parse(dbRead["U_Square"].ToString().Trim());
                    nacUserInfo.Paperwork=dbRead["U_Paperwork"].ToString().Trim();
                    nacUserInfo.Phone=dbRead["U_Phone"].ToString().Trim();  
                    nacUserInfo.AreaId=(int)dbRead["U_AreaId"];
                    nacUserInfo.Remark=dbRead["U_Remark"].ToString().Trim();
                    // Status 2 is what btnWrite_Click writes back to the customer through
                    // UserInfoEntityCtr.Update.
                    nacUserInfo.Status=2;
                }
            }
            return nacUserInfo;
        }



        /// <summary>
        /// 事件处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void cboAccountKind_SelectedIndexChanged(object sender,EventArgs e)
        {
            try
            {
                // SetFormView reloads the prices and the locked or unlocked state for the new kind
                // before the previously entered amount and money are cleared.
                SetFormView();

                m_frmSellDef.txtAmount.Text="0";
                m_frmSellDef.txtMoney.Text="0";
                m_frmSellDef.cboAmount.SelectedIndex=-1;

                m_frmSellDef.btnPrint.Enabled=false; 
            }
            catch(Exception err)
            {
                // Database or parse errors raised while the form is refreshed are shown to the
                // user here, so they do not leave the event handler.
                MessageBox.Show(err.Message,"",MessageBoxButtons.OK,MessageBoxIcon.Error);
                return;
            }
        }
        /// <summary>
        /// 价格种类改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cboPriceKind_Click(object sender,EventArgs e)
        {
            // Clicking the price combo clears any entered amount and disables print, so a figure
            // worked out for one price is not carried over to another.
            m_frmSellDef.txtAmount.Text="0";
            m_frmSellDef.txtMoney.Text="0";
            m_frmSellDef.cboAmount.SelectedIndex=-1;
                        
            m_frmSellDef.btnPrint.Enabled=false;
        }
        /// <summary>
        /// 购电
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void btnWrite_Click(object sender,EventArgs e)
        {
            double dbCT;
            try
            {
                try
                {
                    dbCT = double.Parse(m_frmSellDef.txtCT.Text);
                    // The ratio must be a positive whole number; for example 2.5 fails because
                    // (int)2.5 is 2. Text that cannot be parsed reaches the catch and gives the
                    // same message.
                    if (dbCT <= 0 || 1 * (int)dbCT != dbCT)
                    {
                        MessageBox.Show("变比须为正整数!");
                        return;
                    }
                }
                catch
                {
                    MessageBox.Show("变比须为正整数!");
                    return;
                }

                double dbCurTotalAmount;
                int iCT;
                try
                {
                    dbCurTotalAmount = double.Parse(m_frmSellDef.txtAmount.Text.Trim());

                    iCT = int.Parse(m_frmSellDef.txtCT.Text);
                    // With a ratio other than 1 the amount must be an exact multiple. Example:
                    // amount 300 with ratio 40 gives (int)7.5 × 40 = 280, not 300, so it is
                    // refused; 320 would pass.
                    if (iCT != 1 && (int)(dbCurTotalAmount / iCT) * iCT != dbCurTotalAmount)
                    {
                        MessageBox.Show("有变比的表，购买量须整除变比，请重新输入。");
                        return;
                    }
                }
                catch
                {
                    MessageBox.Show("购买量不正确，请重新输入！");
                    return;
                }

                //初始化变量
                AccountEntity nacAccount=new AccountEntity();
                DetailEntity nacDetail=new DetailEntity();
                UserInfoEntity nacUserInfo=new UserInfoEntity();
                CardEntity nacCard=new CardEntity();

                //检查文本信息
                if(!CheckText())
                {
                    return;
                }

                //用户确认
                if(MessageBox.Show(m_clsIniFile.ReadFile("frmSellDef","Message12").Trim()+m_frmSellDef.cboAccountKind.Text.Trim()+'\r'
                    +m_clsIniFile.ReadFile("frmSellDef","Message13").Trim(),"",MessageBoxButtons.YesNo,MessageBoxIcon.Question)
                    ==DialogResult.No)
                {
                    // Choosing No in the confirmation ends the purchase before any card is read.
                    return;
                }

                //按不同的表执行操作
                int iMeterId=int.Parse(m_clsDbOperate.GetFieldValue("AccountKind","AK_MeterId","AK_Name","=",m_clsDbOperate.ToDbString(m_frmSellDef.cboAccountKind.Text.Trim()),"-1"));
                Meter_Base mcMeter=MeterFactoty.Create(iMeterId);
                // The card handler is chosen by the meter kind's MK_SysId, so meter type and card
                // format both follow from the account kind.
                int iCardTypeId=int.Parse(m_clsDbOperate.GetFieldValue("MeterKind","MK_SysId","MK_Id","=",iMeterId.ToString(),"-1"));
                Card_Base mcCard=CardFactory.Create(iCardTypeId);
                // The card is read into nacCard first so the meter object can check that it is a
                // suitable new card before anything is written.
                if(!mcCard.ReadCardData(ref nacCard))
                {
                    MessageBox.Show(m_clsIniFile.ReadFile("frmSellDef","Message8").Trim(),"",MessageBoxButtons.OK,MessageBoxIcon.Asterisk);
                    return;
                }

                if(!mcMeter.CheckNewCard(m_frmSellDef,nacCard))
                {
                    MessageBox.Show(m_clsIniFile.ReadFile("frmSellDef","Message9").Trim(),"",MessageBoxButtons.OK,MessageBoxIcon.Asterisk);
                    return;
                }

                //设置关联实体
                nacAccount = GetAccountEntity();
                // The account and its detail are both built here, before any insert, which keeps
                // the detail's AccountId equal to the new account's Id.
                nacDetail = GetDetailEntity();
                nacUserInfo = GetUserInfoEntity();
                DetailEntity bdSTDetail;
                double storedAmount;

                // A second, separate detail is built to feed the card data. When stored amount is
                // checked, only this copy is reduced; nacDetail is saved with the full figures.
                bdSTDetail = GetDetailEntity();
                if (m_frmSellDef.chkStoredAmount.Checked)
                {
                    storedAmount = double.Parse(m_clsDbOperate.GetFieldValue("AccountKind", "AK_StoredAmount", "AK_Name", "=",
                             m_clsDbOperate.ToDbString(m_frmSellDef.cboAccountKind.Text.Trim()), "-1"));

                    // The kind's AK_StoredAmount is taken off both money and amount. Example:
                    // money 100, amount 200, stored 50 gives 50 and 150. If either result is below
                    // zero the purchase stops.
                    bdSTDetail.ChargeMoney = nacDetail.ChargeMoney - storedAmount;
                    bdSTDetail.ChargeAmount = nacDetail.ChargeAmount - storedAmount;
                    if (bdSTDetail.ChargeAmount < 0 || bdSTDetail.ChargeMoney < 0)
                    {
                        MessageBox.Show(m_clsIniFile.ReadFile("frmSellDef", "Message70").Trim(), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        return;
                    }
                }

                try
                {
                    // The card detail carries the ratio, with 1 used when the text cannot be
                    // parsed as an integer.
                    bdSTDetail.CTRate = int.Parse(m_frmSellDef.txtCT.Text);
                }
                catch (Exception)
                {
                    bdSTDetail.CTRate = 1;
                }
                // The card contents are worked out by the meter object from the form, the
                // card-side detail and the new account's meter number.
                nacCard = mcMeter.GetCardEntity(m_frmSellDef, bdSTDetail, nacAccount.MeterNo);

                // The transaction is opened on the shared server connection held by
                // Bus.Public.DBOper. It covers the inserts, the customer update and the card
                // write, and is committed only after all of them succeed.
                Bus.Public.DBOper.Server.Transaction = Bus.Public.DBOper.Server.Conection.BeginTransaction();
                try
                {
                    //变比存入账户
                    try
                    {
                        // The ratio is stored in the account's twelfth usage slot, overwriting the
                        // zero set in GetAccountEntity.
                        nacAccount.UserAmount12 = double.Parse(m_frmSellDef.txtCT.Text);
                    }
                    catch(Exception)
                    {
                        nacAccount.UserAmount12 = 1;
                    }

                    //多功能表，设置用电开始、结束时间
                    if (nacCard.m_intMeterType == 5)
                    {
                        // For this meter type the account dates come from the form's date pickers
                        // instead of the price row dates set in GetAccountEntity.
                        nacAccount.BeginDate = m_frmSellDef.dtpBeginDate.Value;
                        nacAccount.EndDate = m_frmSellDef.dtpEndDate.Value;
                    }

                    //插入购电单
                    AccountEntityCtr.Insert(nacAccount);
                    DetailEntityCtr.Insert(nacDetail);
                    UserInfoEntityCtr.Update(nacUserInfo);
                    // An operator entry is added with the current operator id and the detail kind
                    // 13.
                    OperatorEntityCtr.Insert(OperatorEntityCtr.CurOperator.Id, nacDetail.KindId);

                    //写卡
                    if (!mcCard.WriteCardData(nacCard))
                    {
                        // A failed card write rolls back the transaction and leaves the form ready
                        // to retry.
                        MessageBox.Show(m_clsIniFile.ReadFile("frmSellDef", "Message11").Trim(), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                        Bus.Public.DBOper.Server.Transaction.Rollback();
                        return;
                    }
                    Bus.Public.DBOper.Server.Transaction.Commit();
                }
                catch (Exception err)
                {
                    MessageBox.Show(err.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Any exception from the inserts or the card write also rolls back the
                    // transaction before returning.
                    Bus.Public.DBOper.Server.Transaction.Rollback();
                    return;
                }           

                //提示操作成功完成
                MessageBox.Show(m_clsIniFile.ReadFile("frmSellDef","Message14").Trim(),"",
                    MessageBoxButtons.OK,MessageBoxIcon.Asterisk);

                if (Bus.Public.DBOper.IsServer)
                {
                    // A differential backup is taken only when running against the server
                    // database, and only after the commit has succeeded.
                    m_clsDbOperate.BackupByDiff(Bus.Public.DBOper.DatabaseName, Bus.Public.DBOper.DiffBackupName);
                }

                // With the new enabled account stored, SetFormView finds it and locks the price,
                // meter number and old reading controls.
                SetFormView();

                //设置控件状态
                m_frmSellDef.btnWrite.Enabled=false;
                // Only printing stays available, and the amount inputs are locked so the completed
                // sale cannot be altered.
                m_frmSellDef.btnPrint.Enabled=true;
                m_frmSellDef.txtAmount.Enabled =false;  
                m_frmSellDef.txtMoney.Enabled    =false;
                m_frmSellDef.cboAmount.Enabled=false; 
            }
            catch(Exception err)
            {
                // Any other error, such as a failed number parse while building the entities, ends
                // up here after any transaction handling above.
                MessageBox.Show(err.Message,"",MessageBoxButtons.OK,MessageBoxIcon.Error);
            }
        }
    }
}
