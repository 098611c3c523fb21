/*
 * Runs a card-based selling screen: the constructor builds the form, opens the resource text file
 * and a database handle, and wires every control event to an overridable handler. On Load,
 * InitFormView fills captions and the machine list, then SetFormView loads the account,
 * meter-change rows and purchase totals for the user id and account kind on the form. Reading a
 * card finds the user by meter number, lists that user's account kinds and updates each account
 * from the card data. Typing an amount or a money value recomputes the other through a meter
 * object picked from the account kind. The write step is left to subclasses, with CheckText and
 * GetDetailEntity as helpers.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Fra.Files;
using Fra.DBServer;
using App.View;
using Bus.Public;
using Bus.Entity;
using Bus.Meter;
using Bus.Customer;
using Bus.Card;


namespace App.Controller
{
    /// <summary>
    /// Form - CtrClass Ctrl
    /// </summary>
    public abstract class SellDefCtr
    {
        /// <summary>
        /// Id of the user matched by the last card read. It is -1 from construction until
        /// btnRead_Click finds an enabled account for the card's meter number. The other handlers
        /// in this class take the user id from txtUserId rather than from this field.
        /// </summary>
        protected int m_iUserId;
        /// <summary>
        /// Resource text file that supplies every caption, column header and message shown by this
        /// class. ReadFile is called with a section and a key, for example section frmSellDef and
        /// key Message41.
        /// </summary>
        protected IniFile m_clsIniFile;
        protected IniFile m_clsCfgFile;
        /// <summary>
        /// Database handle for every query here. GetRecord is given parallel arrays that line up by
        /// position: tables, selected fields, left-hand fields, comparison kinds, right-hand values
        /// and joiners, followed by a trailing order clause. Each reader it returns is wrapped in
        /// using, so it is closed before the next query starts.
        /// </summary>
        protected DbOperate m_clsDbOperate;
        /// <summary>
        /// Created once in the constructor, which hooks all of its control events. Every handler
        /// reads and writes this form's controls directly.
        /// </summary>
        protected frmSellDef m_frmSellDef;


        public frmSellDef SellDefForm
        {
            get { return m_frmSellDef; }
            set { m_frmSellDef = value; }
        }
        public int UserId
        {
            get { return m_iUserId; }
            set { m_iUserId = value; }
        }

        /// <summary>
        /// Handlers are wired to virtual methods, so a subclass's overrides are the ones attached,
        /// even though the hooks run in the base constructor before the subclass constructor body.
        /// The decimal filter txtText_KeyPress serves txtAmount, txtMoney, txtNewCode and
        /// txtOldCode. The digit-only filter txtText1_KeyPress serves txtDeviceNo,
        /// txtDeviceAddress, txtNewUserId and numSavingNo. Both date pickers share
        /// dtpDate_ValueChanged.
        /// </summary>
        public SellDefCtr()
        {
            m_iUserId = -1;
            m_frmSellDef = new frmSellDef();

            FormCtr.LoadSpecialEfficacy(m_frmSellDef);


            m_clsIniFile = new IniFile(FileOperate.GetApplicationDir() + FileOper.ResFileName);
            m_clsCfgFile = new IniFile(FileOperate.GetApplicationDir() + FileOper.SysFileName);
            m_clsDbOperate = ServerFactory.CreateDbOperate(DBOper.Server);

            m_frmSellDef.btnReturn.Click += new System.EventHandler(this.btnReturn_Click);
            m_frmSellDef.Load += new System.EventHandler(this.m_frmSellDef_Load);
            m_frmSellDef.cboAccountKind.SelectedIndexChanged += new System.EventHandler(this.cboAccountKind_SelectedIndexChanged);
            m_frmSellDef.txtAmount.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtText_KeyPress);
            m_frmSellDef.txtMoney.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtText_KeyPress);
            m_frmSellDef.txtMoney.KeyUp += new System.Windows.Forms.KeyEventHandler(this.txtMoney_KeyUp);
            m_frmSellDef.txtAmount.KeyUp += new System.Windows.Forms.KeyEventHandler(this.txtAmount_KeyUp);
            m_frmSellDef.txtAmount.MouseDown += new System.Windows.Forms.MouseEventHandler(this.txtAmount_MouseDown);
            m_frmSellDef.txtMoney.MouseDown += new System.Windows.Forms.MouseEventHandler(this.txtMoney_MouseDown);
            m_frmSellDef.btnWrite.Click += new System.EventHandler(this.btnWrite_Click);
            m_frmSellDef.cboAmount.SelectedIndexChanged += new System.EventHandler(this.cboAmount_SelectedIndexChanged);
            m_frmSellDef.btnRead.Click += new System.EventHandler(this.btnRead_Click);
            m_frmSellDef.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
            m_frmSellDef.dtpBeginDate.ValueChanged += new System.EventHandler(this.dtpDate_ValueChanged);
            m_frmSellDef.dtpEndDate.ValueChanged += new System.EventHandler(this.dtpDate_ValueChanged);
            m_frmSellDef.txtDeviceNo.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtText1_KeyPress);
            m_frmSellDef.txtDeviceAddress.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtText1_KeyPress);
            m_frmSellDef.cboMachineName.SelectedIndexChanged += new System.EventHandler(this.cboMachineName_SelectedIndexChanged);
            m_frmSellDef.txtNewUserId.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtText1_KeyPress);
            m_frmSellDef.btnQuery.Click += new System.EventHandler(this.btnQuery_Click);
            m_frmSellDef.chkNoCharge.CheckedChanged += new System.EventHandler(this.chkNoCharge_CheckedChanged);
            m_frmSellDef.numSavingNo.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtText1_KeyPress);
            m_frmSellDef.txtNewCode.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtText_KeyPress);
            m_frmSellDef.txtOldCode.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtText_KeyPress);
        }

        /// <summary>
        /// 按账户名称，初始化界面
        /// </summary>
        protected virtual void SetFormView()
        {
            // Runs up to three queries keyed on txtUserId and the kind chosen in cboAccountKind:
            // the enabled account, the meter-change rows and the purchase totals. Both totals
            // start at zero and stay there when no account is found or the sum comes back empty.
            double dbTotalChargeAmount = 0;//总累计购气量
            int iTotalChargeCount = 0;//总购气次数
            bool bHasAccount = false;

            //取得为用户记录
            int iAccountKind = AccountKindEntityCtr.NameToId(m_frmSellDef.cboAccountKind.Text.Trim());

            // Read by position, the conditions are U_Id = AC_UserId, AC_PriceId = P_Id,
            // P_AccKindId = the account kind id, U_Id = the typed user id and AC_Enabled = 1, each
            // joined by "and". The empty last joiner ends the list.
            string[] saFldName ={ "*" };
            string[] saTableName ={ "UserInfo", "Account", "Price" };
            string[] saRelation = { "U_Id", "AC_PriceId", "P_AccKindId", "U_Id", "AC_Enabled" };
            string[] saFldValue ={ "AC_UserId", "P_Id", iAccountKind.ToString(), 
                m_frmSellDef.txtUserId.Text.Trim(),
                "1"
            };

            string[] sRelationSqlString ={ "and", "and", "and", "and", "" };
            string[] sFldValueKind ={ "=", "=", "=", "=", "=" };

            string sSqlString = "order by U_Id";

            using (System.Data.Common.DbDataReader dr = m_clsDbOperate.GetRecord(
                saTableName, saFldName, saRelation, sFldValueKind, saFldValue, sRelationSqlString, sSqlString))
            {
                // Only the first row is used. When no enabled account matches, bHasAccount stays
                // false and the else branch below resets the totals captions.
                if (dr.Read())
                {
                    int.Parse(dr["AC_Id"].ToString());
                    bHasAccount = true;
                    m_frmSellDef.txtMeterSn.Text = dr["AC_MeterSn"].ToString();
                    m_frmSellDef.txtOldCode.Text = dr["AC_StartCode"].ToString();
                }
            }

            if (bHasAccount)
            {
                // The customer kind read from the resource file selects a Customer_Base. Its order
                // string is stored in lstvDetail.Tag and reused as the order clause of the detail
                // query below, and the customer object then fills its own part of the form.
                Customer_Base clsCustomer = CustomerFactoty.Create(int.Parse(m_clsIniFile.ReadFile("CustomerInfo", "CustomerKind", "0").Trim()));

                m_frmSellDef.lstvDetail.Tag = clsCustomer.GetOrderFieldForDetail();
                clsCustomer.SetFormView(m_frmSellDef);

                string[] saFldName1 ={ "*" };
                string[] saTableName1 ={ "Detail", "Account", "Price", "DetailKind" };
                // Uses the same join pattern with Detail and DetailKind added. The last pair uses
                // "in" with the literal list "(16)", so only rows of that detail kind are listed
                // as meter changes.
                string[] saRelation1 = { "D_KindId", "D_AccountId", "AC_PriceId", "AC_UserId", "P_AccKindId", "D_KindId"};
                string[] saFldValue1 ={ "DK_Id", "AC_Id", "P_Id", m_frmSellDef.txtUserId.Text.Trim(), iAccountKind.ToString(), "(16)" };

                string[] sRelationSqlString1 = { "and", "and", "and", "and", "and", "" };
                string[] sFldValueKind1 ={ "=", "=", "=", "=", "=", "in" };

                string sSqlString1 = clsCustomer.GetOrderFieldForDetail();

                using (System.Data.Common.DbDataReader dr = m_clsDbOperate.GetRecord(
                saTableName1, saFldName1, saRelation1, sFldValueKind1, saFldValue1, sRelationSqlString1, sSqlString1))
                {
                    // The list is cleared before reading, so an empty result leaves it empty. Each
                    // item shows D_Id as text and keeps it as a long in Tag. Old and new codes
                    // pass through double.Parse and back, so in a culture using '.' a stored
                    // "12.50" is shown as "12.5", and a non-numeric code throws to the caller.
                    m_frmSellDef.lstvChangeMeterInfo.Items.Clear();
                    while (dr.Read())
                    {
                        System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem();
                        item = m_frmSellDef.lstvChangeMeterInfo.Items.Add(dr["D_Id"].ToString().Trim());
                        item.Tag = long.Parse(dr["D_Id"].ToString().Trim());//D_Id
                        item.SubItems.Add(dr["D_OldMeterSn"].ToString().Trim());//D_OldMeterSn
                        item.SubItems.Add(double.Parse(dr["D_OldCode"].ToString().Trim()).ToString());//D_OldCode
                        item.SubItems.Add(dr["D_NewMeterSn"].ToString().Trim());//D_NewMeterSn
                        item.SubItems.Add(double.Parse(dr["D_NewCode"].ToString().Trim()).ToString());//D_NewCode
                        item.SubItems.Add(dr["D_HappenDate"].ToString().Trim());//日期
                        item.SubItems.Add(dr["D_Remark"].ToString().Trim());
                    }
                }


                //取得累计购气总量与总次数
                string[] saFldName2 ={ "sum(D_ChargeAmount) As TotalChargeAmount", "count(*) As TotalChargeCount" };
                // The totals query uses the same joins with detail kinds limited to (13,14,23). It
                // selects a sum and a count and has no order clause, because only a single
                // aggregate row comes back.
                string[] saTableName2 ={ "Detail", "Account", "Price", "DetailKind" };
                string[] saRelation2 = { "D_KindId", "D_AccountId", "AC_PriceId", "AC_UserId", "P_AccKindId", "D_KindId" };
                string[] saFldValue2 ={ "DK_Id", "AC_Id", "P_Id", m_frmSellDef.txtUserId.Text.Trim(), iAccountKind.ToString(), "(13,14,23)" };

                string[] sRelationSqlString2 ={ "and", "and", "and", "and", "and", "" };
                string[] sFldValueKind2 ={ "=", "=", "=", "=", "=", "in" };

                string sSqlString2 = "";

                using (System.Data.Common.DbDataReader dr = m_clsDbOperate.GetRecord(
                    saTableName2, saFldName2, saRelation2, sFldValueKind2, saFldValue2, sRelationSqlString2, sSqlString2))
                {
                    if (dr.Read())
                    {
                        // SUM over no rows returns DBNull, whose ToString is empty, so the length
                        // test skips both parses and both labels show 0. When rows exist, the sum
                        // and the count are taken together.
                        if (dr["TotalChargeAmount"].ToString().Length > 0)
                        {
                            dbTotalChargeAmount = double.Parse(dr["TotalChargeAmount"].ToString());
                            // count(*) comes back as a 64-bit integer, so it is converted.
                            iTotalChargeCount = Convert.ToInt32(dr["TotalChargeCount"]);
                        }
                    }
                }

                // Each label is its resource caption with the number appended directly after it,
                // so three purchases show the caption followed by "3".
                m_frmSellDef.lblTotalChargeCount.Text = m_clsIniFile.ReadFile("frmSellDef", "lblTotalChargeCount").Trim() + iTotalChargeCount.ToString();//"累计购气次数 ："
                m_frmSellDef.lblTotalChargeAmount.Text = m_clsIniFile.ReadFile("frmSellDef", "lblTotalChargeAmount").Trim() + dbTotalChargeAmount.ToString();//"累计购气数量 ："
            }
            else
            {
                // Without an account, the captions are shown without numbers and the detail list
                // is emptied. lstvChangeMeterInfo, txtMeterSn and txtOldCode keep whatever they
                // held before.
                m_frmSellDef.lblTotalChargeCount.Text = m_clsIniFile.ReadFile("frmSellDef", "lblTotalChargeCount").Trim();//"累计购气次数 ："
                m_frmSellDef.lblTotalChargeAmount.Text = m_clsIniFile.ReadFile("frmSellDef", "lblTotalChargeAmount").Trim();//"累计购气数量 ："
                m_frmSellDef.lstvDetail.Items.Clear();
            }
        }

        /// <summary>
        /// 初始化界面,别控件名称的初始化
        /// </summary>
        protected virtual void InitFormView()
        {
            // Image.FromFile throws when Main.bmp is missing. The Load handler calls this method
            // inside the same try as SetFormView, so such a failure also skips loading the account
            // view and only a message is shown.
            m_frmSellDef.BackgroundImage = Image.FromFile(FileOperate.GetApplicationDir() + "Main.bmp");

            // Control-specific texts come from the frmSellDef section. Field captions come from
            // sections named after tables and columns, so one entry can label several controls;
            // for example, UserInfo/U_Id labels both lblUserId and lblNewUserId.
            m_frmSellDef.btnQuery.Text = m_clsIniFile.ReadFile("frmSellDef", "btnQuery").Trim();
            m_frmSellDef.btnRead.Text = m_clsIniFile.ReadFile("frmSellDef", "btnRead").Trim();
            m_frmSellDef.btnWrite.Text = m_clsIniFile.ReadFile("frmSellDef", "btnWrite").Trim();
            m_frmSellDef.btnPrint.Text = m_clsIniFile.ReadFile("frmSellDef", "btnPrint").Trim();
            m_frmSellDef.btnReturn.Text = m_clsIniFile.ReadFile("frmSellDef", "btnReturn").Trim();

            m_frmSellDef.grpUserInfo.Text = m_clsIniFile.ReadFile("frmSellDef", "grpUserInfo").Trim();
            m_frmSellDef.grpNewUserInfo.Text = m_clsIniFile.ReadFile("frmSellDef", "grpNewUserInfo").Trim();
            m_frmSellDef.grpAccount.Text = m_clsIniFile.ReadFile("frmSellDef", "grpAccount").Trim();

            m_frmSellDef.lblUserId.Text = m_clsIniFile.ReadFile("UserInfo", "U_Id").Trim();
            m_frmSellDef.lblName.Text = m_clsIniFile.ReadFile("UserInfo", "U_Name").Trim();
            m_frmSellDef.lblAddress.Text = m_clsIniFile.ReadFile("UserInfo", "U_Address").Trim();
            m_frmSellDef.lblArea.Text = m_clsIniFile.ReadFile("UserInfo", "U_AreaId").Trim();
            m_frmSellDef.lblPhone.Text = m_clsIniFile.ReadFile("UserInfo", "U_Phone").Trim();
            m_frmSellDef.lblRemark.Text = m_clsIniFile.ReadFile("UserInfo", "U_Remark").Trim();
            m_frmSellDef.lblNewUserId.Text = m_clsIniFile.ReadFile("UserInfo", "U_Id").Trim();
            m_frmSellDef.lblNewName.Text = m_clsIniFile.ReadFile("UserInfo", "U_Name").Trim();
            m_frmSellDef.lblNewAddress.Text = m_clsIniFile.ReadFile("UserInfo", "U_Address").Trim();

            m_frmSellDef.lblAccountKind.Text = m_clsIniFile.ReadFile("Price", "P_AccKindId").Trim();
            m_frmSellDef.lblPriceKind.Text = m_clsIniFile.ReadFile("Account", "AC_PriceId").Trim();
            m_frmSellDef.lblMoneyUnits.Text = m_clsIniFile.ReadFile("Units", "Units1").Trim();
            m_frmSellDef.lblBeginDate.Text = m_clsIniFile.ReadFile("frmSellDef", "lblBeginDate").Trim();
            m_frmSellDef.lblEndDate.Text = m_clsIniFile.ReadFile("frmSellDef", "lblEndDate").Trim();
            m_frmSellDef.lblDeviceNo.Text = m_clsIniFile.ReadFile("Account", "AC_DeviceNo").Trim();
            m_frmSellDef.lblDeviceAddress.Text = m_clsIniFile.ReadFile("Account", "AC_DeviceAddress").Trim();
            m_frmSellDef.lblNewPriceKind.Text = m_clsIniFile.ReadFile("frmSellDef", "lblNewPriceKind").Trim();
            m_frmSellDef.lblNewMeterSn.Text = m_clsIniFile.ReadFile("frmSellDef", "lblNewMeterSn").Trim();
            m_frmSellDef.lblMeterSn.Text = m_clsIniFile.ReadFile("Account", "AC_MeterSn").Trim();

            m_frmSellDef.lblMachineName.Text = m_clsIniFile.ReadFile("Account", "AC_MachineId").Trim();
            m_frmSellDef.clmAmount.Text = m_clsIniFile.ReadFile("Detail", "D_ChargeAmount").Trim();
            m_frmSellDef.clmMoney.Text = m_clsIniFile.ReadFile("Detail", "D_ChargeMoney").Trim();
            m_frmSellDef.clmBalance.Text = m_clsIniFile.ReadFile("Detail", "D_Balance").Trim();
            m_frmSellDef.clmLastBalance.Text = m_clsIniFile.ReadFile("Detail", "D_LastBalance").Trim();
            m_frmSellDef.clmPrice.Text = m_clsIniFile.ReadFile("Price", "P_Price1").Trim();
            m_frmSellDef.clmDetailKind.Text = m_clsIniFile.ReadFile("Detail", "D_KindId").Trim();
            m_frmSellDef.clmHappenDate.Text = m_clsIniFile.ReadFile("Detail", "D_HappenDate").Trim();
            m_frmSellDef.clmRemark.Text = m_clsIniFile.ReadFile("Detail", "D_Remark").Trim();
            m_frmSellDef.lblTotalChargeAmount.Text = m_clsIniFile.ReadFile("frmSellDef", "lblTotalChargeAmount").Trim();
            m_frmSellDef.lblTotalChargeCount.Text = m_clsIniFile.ReadFile("frmSellDef", "lblTotalChargeCount").Trim();
            m_frmSellDef.lblAmountUnits.Text = "";
            // lblRemark was already set from UserInfo/U_Remark above, and this later assignment is
            // the one that remains.
            m_frmSellDef.lblRemark.Text = m_clsIniFile.ReadFile("frmSellDef", "lblRemark").Trim();
            m_frmSellDef.chkNoCharge.Text = m_clsIniFile.ReadFile("frmSellDef", "chkNoCharge").Trim();
            m_frmSellDef.lblLastBalance.Text = m_clsIniFile.ReadFile("frmSellDef", "lblLastBalance").Trim();
            m_frmSellDef.lblBalance.Text = m_clsIniFile.ReadFile("frmSellDef", "lblBalance").Trim();

            m_frmSellDef.lblSavingNo.Text = m_clsIniFile.ReadFile("frmSellDef", "lblSavingNo").Trim();
            m_frmSellDef.clmSavingNo.Text = m_clsIniFile.ReadFile("Detail", "D_SavingNo").Trim();
            m_frmSellDef.pgeShowAccount.Text = m_clsIniFile.ReadFile("frmSellDef", "pgeShowAccount").Trim();
            m_frmSellDef.pgeShowDetail.Text = m_clsIniFile.ReadFile("frmSellDef", "pgeShowDetail").Trim();
            m_frmSellDef.pgeChangeMeterInfo.Text = m_clsIniFile.ReadFile("frmSellDef", "pgeChangeMeterInfo").Trim();
            m_frmSellDef.lblNewCode.Text = m_clsIniFile.ReadFile("Detail", "D_NewCode").Trim();
            m_frmSellDef.lblOldCode.Text = m_clsIniFile.ReadFile("frmSellDef", "lblStartCode").Trim(); 
            // Both pickers start on the current date, so the day span computed by
            // dtpDate_ValueChanged begins at 0.
            m_frmSellDef.dtpBeginDate.Value = System.DateTime.Now;
            m_frmSellDef.dtpEndDate.Value = System.DateTime.Now;

            m_frmSellDef.chkStoredAmount.Text = m_clsIniFile.ReadFile("frmSellDef", "chkStoredAmount").Trim();

            m_frmSellDef.clmDetailId.Text = m_clsIniFile.ReadFile("Detail", "D_Id").Trim();

            m_frmSellDef.clmOldMeterSn.Text = m_clsIniFile.ReadFile("Detail", "D_OldMeterSn").Trim();
            m_frmSellDef.clmOldCode.Text = m_clsIniFile.ReadFile("Detail", "D_OldCode").Trim();
            m_frmSellDef.clmNewMeterSn.Text = m_clsIniFile.ReadFile("Detail", "D_NewMeterSn").Trim();
            m_frmSellDef.clmNewCode.Text = m_clsIniFile.ReadFile("Detail", "D_NewCode").Trim();
            m_frmSellDef.clmChangeDate.Text = m_clsIniFile.ReadFile("Detail", "D_HappenDate").Trim();
            m_frmSellDef.clmChangeRemark.Text = m_clsIniFile.ReadFile("Detail", "D_Remark").Trim();
            //初始化ComboBox
            m_frmSellDef.cboMachineName.Items.Clear();
            // The combo is cleared just before this, so calling InitFormView again does not
            // duplicate names. Names are added in M_Id order.
            using (System.Data.Common.DbDataReader dr = m_clsDbOperate.GetRecord("Machine", "Order by M_Id"))
            {
                while (dr.Read())
                {
                    m_frmSellDef.cboMachineName.Items.Add(dr["M_Name"].ToString().Trim());
                }
            }

            // This is the default layout: the new-user group is hidden, the saving group is shown
            // and the stored-amount box is hidden. An override of InitFormView can call the base
            // method and then change these settings.
            m_frmSellDef.grpNewUserInfo.Visible = false;
            m_frmSellDef.grpSaving.Visible = true;
            m_frmSellDef.chkStoredAmount.Visible = false;
        }

        /// <summary>
        /// 检查控件::m_frmSellDef录入的值是否符合要求
        /// </summary>
        /// <returns></returns>
        protected virtual bool CheckText()
        {
            // The checks run in order, and the first one that fails shows its resource message and
            // returns false, so true means every check passed. The first check looks up the user's
            // area id from UserInfo and pairs it with the current operator's id to test
            // Area_Operator. A match ends the check with Message58.
            string[] saFldName1 ={ "Area_Operator" };
            string[] saRelation1 ={ "AO_AreaId", "AO_OperatorId" };
            string[] saFldValue1 ={ m_clsDbOperate.GetFieldValue("UserInfo", "U_AreaId", "U_Id", "=", m_frmSellDef.txtUserId.Text, "-1"), 
                                        OperatorEntityCtr.CurOperator.Id.ToString() };

            string[] sRelationSqlString1 ={ "and", "" };
            string[] sFldValueKind1 ={ "=", "=" };

            if (m_clsDbOperate.CheckRecord(saFldName1, saRelation1, sFldValueKind1, saFldValue1, sRelationSqlString1))
            {
                System.Windows.Forms.MessageBox.Show(m_clsIniFile.ReadFile("frmSellDef", "Message58"), "",
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }

            // An empty account kind, price kind, amount or money stops the check with Message1 to
            // Message4, in that order. Only emptiness is tested here, not whether the text is a
            // valid number.
            if (m_frmSellDef.cboAccountKind.Text.Trim().Length == 0)
            {
                MessageBox.Show(m_clsIniFile.ReadFile("frmSellDef", "Message1"), "",
                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }

            if (m_frmSellDef.cboPriceKind.Text.Trim().Length == 0)
            {
                MessageBox.Show(m_clsIniFile.ReadFile("frmSellDef", "Message2"), "",
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }


            if (m_frmSellDef.txtAmount.Text.Trim().Length == 0)
            {
                MessageBox.Show(m_clsIniFile.ReadFile("frmSellDef", "Message3"), "",
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }


            if (m_frmSellDef.txtMoney.Text.Trim().Length == 0)
            {
                MessageBox.Show(m_clsIniFile.ReadFile("frmSellDef", "Message4"), "",
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }

            //销户状态不允许
            if (int.Parse(m_clsDbOperate.GetFieldValue("UserInfo", "U_Status", "U_Id", "=", int.Parse(m_frmSellDef.txtUserId.Text.Trim()).ToString(), "1")) == 5)
            {
                MessageBox.Show(m_clsIniFile.ReadFile("frmSellDef", "Message48"), "",
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }

            // Reaching this line means the area test, the four required fields and the status test
            // all passed. The status test parses txtUserId, so a non-numeric id throws out of
            // CheckText instead of returning false.
            return true;
        }

        /// <summary>
        /// Builds the account record for one account kind from card data. The kind's name gives
        /// AK_MeterId, which selects the Meter_Base implementation, and the kind's id is passed
        /// with the card to that meter's GetAccountEntity. btnRead_Click calls this once per listed
        /// kind, and the entity created first is replaced by the meter's result.
        /// </summary>
        private AccountEntity GetAccountEntity(CardEntity clsCardEntity, string sAccountKindName)
        {
            AccountEntity clsAccountEntity = new AccountEntity();
            int iAccountMeterKindId =
               int.Parse(m_clsDbOperate.GetFieldValue("AccountKind", "AK_MeterId", "AK_Name", "=", m_clsDbOperate.ToDbString(sAccountKindName.Trim()), "-1"));

            int iAccountKindId = AccountKindEntityCtr.NameToId(sAccountKindName.Trim());

            Meter_Base MeterInfo = MeterFactoty.Create(iAccountMeterKindId);
            clsAccountEntity = MeterInfo.GetAccountEntity(clsCardEntity, iAccountKindId);
            return clsAccountEntity;
        }

        /// <summary>
        /// 返回检查正确的商品信息
        /// </summary>
        /// <returns></returns>
        protected virtual DetailEntity GetDetailEntity()
        {
            // Returns the first Detail row, in the customer's order, for the typed user and the
            // selected price kind, among detail kinds (13,14,15,16,22,23,47) on an enabled
            // account. When there is no row, only the two balances are set, both to 0.
            DetailEntity clsDetailEntity = new DetailEntity();
            int userId = int.Parse(m_frmSellDef.txtUserId.Text.Trim());
            int PriceId = PriceEntityCtr.NameToId(m_frmSellDef.cboPriceKind.Text.Trim());

            string[] saFldName ={ "*" };
            string[] saTableName ={ "UserInfo", "Account", "Price", "Detail" };
            string[] saRelation = { "U_Id", "AC_PriceId", "AC_Id", "U_Id", "P_Id", "D_KindId", "AC_Enabled" };
            string[] saFldValue ={ "AC_UserId", "P_Id", "D_AccountId", userId.ToString(), PriceId.ToString(), "(13,14,15,16,22,23,47)", "1" };

            string[] sRelationSqlString ={ "and", "and", "and", "and", "and", "and", "" };
            string[] sFldValueKind ={ "=", "=", "=", "=", "=", "in", "=" };


            Customer_Base clsCustomer = CustomerFactoty.Create(int.Parse(m_clsIniFile.ReadFile("CustomerInfo", "CustomerKind", "0").Trim()));

            string sSqlString = clsCustomer.GetOrderFieldForDetail();

            using (System.Data.Common.DbDataReader dr = m_clsDbOperate.GetRecord(
                saTableName, saFldName, saRelation, sFldValueKind, saFldValue, sRelationSqlString, sSqlString))
            {
                if (dr.Read())
                {
                    clsDetailEntity.Id = long.Parse(dr["D_Id"].ToString());
                    // The (int) casts unbox directly, so these columns must come back as 32-bit
                    // integers; any other integer type, or DBNull, throws InvalidCastException.
                    // The money columns go through ToString and double.Parse instead, which
                    // accepts any numeric type but throws on the empty string that DBNull gives.
                    clsDetailEntity.AccountId = (int)dr["D_AccountId"];
                    clsDetailEntity.SavingNo = (int)dr["D_SavingNo"];

                    clsDetailEntity.TotalSavingNo = (int)dr["D_TotalSavingNo"];
                    clsDetailEntity.ChargeAmount = double.Parse(dr["D_ChargeAmount"].ToString());
                    clsDetailEntity.ChargeMoney = double.Parse(dr["D_ChargeMoney"].ToString());
                    clsDetailEntity.BaseMoney = double.Parse(dr["D_BaseMoney"].ToString());
                    clsDetailEntity.OtherMoney1 = double.Parse(dr["D_OtherMoney1"].ToString());
                    clsDetailEntity.OtherMoney2 = double.Parse(dr["D_OtherMoney2"].ToString());
                    clsDetailEntity.PriceRateMoney = double.Parse(dr["D_PriceRateMoney"].ToString());

                    clsDetailEntity.CardUpdateNo = (int)dr["D_CardUpdateNo"];
                    clsDetailEntity.PriceUpdateNo = (int)dr["D_PriceUpdateNo"];
                    clsDetailEntity.KindId = (int)dr["D_KindId"];
                    clsDetailEntity.OperatorId = (int)dr["D_OperatorId"];

                    clsDetailEntity.LastBalance = double.Parse(dr["D_LastBalance"].ToString());
                    clsDetailEntity.Balance = double.Parse(dr["D_Balance"].ToString());
                    clsDetailEntity.BrushFlag = (int)dr["D_BrushFlag"];
                    // A null or unparsable begin or end date sets both dates to now, even when
                    // only one of them failed.
                    try
                    {
                        clsDetailEntity.BeginDate = DateTime.Parse(dr["D_BeginDate"].ToString());
                        clsDetailEntity.EndDate = DateTime.Parse(dr["D_EndDate"].ToString());
                    }
                    catch
                    {
                        clsDetailEntity.BeginDate = DateTime.Now;
                        clsDetailEntity.EndDate = DateTime.Now;
                    }
                }
                else
                {
                    clsDetailEntity.LastBalance = 0;
                    clsDetailEntity.Balance = 0;
                }

            }

            return clsDetailEntity;
           
        }

        #region  事件
        /// <summary>
        /// InitFormView must run before SetFormView, because SetFormView overwrites the totals
        /// captions that InitFormView sets. An exception from either method is shown as a message
        /// and the form stays open.
        /// </summary>
        protected virtual void m_frmSellDef_Load(object sender, System.EventArgs e)
        {
            try
            {
                InitFormView();
                //初始化用户信息控件
                SetFormView();
            }
            catch (Exception eErr)
            {
                MessageBox.Show(eErr.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }

        }

        protected virtual void dtpDate_ValueChanged(object sender, System.EventArgs e)
        {
            // Converts the pickers' date span into whole days. Times of day are dropped through
            // .Date, so 1 March 23:00 to 3 March 01:00 gives 2, and an end date before the begin
            // date gives a negative count. The amount is only written while both pickers are
            // visible.
            TimeSpan ts = new TimeSpan();
            ts = m_frmSellDef.dtpEndDate.Value.Date - m_frmSellDef.dtpBeginDate.Value.Date;//相差天数
            int iDays = ts.Days;
            if (m_frmSellDef.dtpBeginDate.Visible && m_frmSellDef.dtpEndDate.Visible)
            {
                m_frmSellDef.txtAmount.Text = iDays.ToString();
                // Runs the same repricing as typing in the box would. txtAmount_KeyUp does not
                // read its KeyEventArgs, so null is accepted.
                txtAmount_KeyUp(sender, null);
            }
        }
        /// <summary>
        /// Reloads the account view for the newly chosen kind and clears the amount, the money and
        /// the preset, so no figures from the previous kind remain. btnPrint is disabled here, and
        /// no method in this class enables it again.
        /// </summary>
        protected virtual void cboAccountKind_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                //初始化用户信息控件
                SetFormView();
                m_frmSellDef.txtAmount.Text = "";
                m_frmSellDef.txtMoney.Text = "";
                // When a preset was selected, setting SelectedIndex to -1 raises
                // cboAmount_SelectedIndexChanged. That handler copies the empty text into
                // txtAmount, and txtAmount_KeyUp then either clears both boxes or returns early if
                // no price kind is selected.
                m_frmSellDef.cboAmount.SelectedIndex = -1;
                m_frmSellDef.btnPrint.Enabled = false;

            }
            catch (Exception eErr)
            {
                MessageBox.Show(eErr.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }

        /// <summary>
        /// Empty in this class, so toggling chkNoCharge does nothing unless a subclass overrides
        /// this method.
        /// </summary>
        protected virtual void chkNoCharge_CheckedChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Asks the meter type of the current account kind for a device address computed from the
        /// form, and shows it in txtDeviceAddress. Any exception is reported as a message and
        /// leaves the box unchanged.
        /// </summary>
        protected virtual void cboMachineName_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                int iAccountMeterKindId =
                    int.Parse(m_clsDbOperate.GetFieldValue("AccountKind", "AK_MeterId", "AK_Name", "=", m_clsDbOperate.ToDbString(m_frmSellDef.cboAccountKind.Text.Trim()), "-1"));

                Meter_Base meter = MeterFactoty.Create(iAccountMeterKindId);

                m_frmSellDef.txtDeviceAddress.Text = meter.GetDeviceAddress(m_frmSellDef).ToString();
            }
            catch (Exception eErr)
            {
               MessageBox.Show(eErr.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }
        /// <summary>
        /// Finds the newest Detail row, by D_HappenDate descending, of kinds (13,14,15,16,23) for
        /// the user and price kind on an enabled account. Without one, Message41 is shown and
        /// nothing prints. After a yes to Message33, the customer object prints the invoice for
        /// that row's id, passing the form's PrintAgain value.
        /// </summary>
        protected virtual void btnPrint_Click(object sender, EventArgs e)
        {
            try
            {
                bool bChk = false;
                // txtUserId is parsed first, so an empty id throws into the catch and the parse
                // error is shown.
                int userId = int.Parse(m_frmSellDef.txtUserId.Text.Trim());
                int PriceId = PriceEntityCtr.NameToId(m_frmSellDef.cboPriceKind.Text.Trim());
                int AccountKindId = AccountKindEntityCtr.NameToId(m_frmSellDef.cboAccountKind.Text.Trim());

                long iDetailId = 0;

                string[] saFldName ={ "*" };
                string[] saTableName ={ "UserInfo", "Account", "Price", "Detail" };
                string[] saRelation = { "U_Id", "AC_PriceId", "AC_Id", "U_Id", "P_Id", "D_KindId", "AC_Enabled" };
                string[] saFldValue ={ "AC_UserId", "P_Id", "D_AccountId", userId.ToString(), PriceId.ToString(), "(13,14,15,16,23)", "1" };

                string[] sRelationSqlString ={ "and", "and", "and", "and", "and", "and", "" };
                string[] sFldValueKind ={ "=", "=", "=", "=", "=", "in", "=" };
                string sSqlString = "order by D_HappenDate Desc";

                using (System.Data.Common.DbDataReader dr = m_clsDbOperate.GetRecord(
                saTableName, saFldName, saRelation, sFldValueKind, saFldValue, sRelationSqlString, sSqlString))
                {
                    if (dr.Read())
                    {
                        iDetailId = long.Parse(dr["D_Id"].ToString());
                        bChk = true;
                    }
                }
                if (!bChk)
                {
                    MessageBox.Show(m_clsIniFile.ReadFile("frmSellDef", "Message41").Trim(), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }

                if (MessageBox.Show(m_clsIniFile.ReadFile("frmSellDef", "Message33"), "", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    Customer_Base clsCustomer = CustomerFactoty.Create(int.Parse(m_clsIniFile.ReadFile("CustomerInfo", "CustomerKind", "0").Trim()));


                    clsCustomer.PrintInvoice(userId, PriceId,
                                                AccountKindId, iDetailId, m_frmSellDef.PrintAgain);
                }
            }
            catch (Exception eErr)
            {
                MessageBox.Show(eErr.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }
        protected virtual void btnRead_Click(object sender, EventArgs e)
        {
            CardEntity _CardData = new CardEntity();
            try
            {
                // A card read first disables the write, print and entry controls and clears the
                // form. It then goes from reader kind to user system kind, card data, the user
                // found by meter number, the account kinds, the account updates and finally the
                // view reload. Every early return leaves btnWrite disabled, so a failed read
                // cannot be followed by a write from this form.
                m_frmSellDef.btnWrite.Enabled = false;
                m_frmSellDef.btnPrint.Enabled = false;
                m_frmSellDef.txtAmount.Enabled = false;
                m_frmSellDef.txtMoney.Enabled = false;
                m_frmSellDef.cboAmount.Enabled = false;
                m_frmSellDef.cboAccountKind.Enabled = false;

                m_frmSellDef.cboPriceKind.Items.Clear();
                m_frmSellDef.cboAmount.Items.Clear();
                m_frmSellDef.cboAccountKind.Items.Clear();
                m_frmSellDef.lstvAccount.Clear();
                m_frmSellDef.txtAmount.Text = "";
                m_frmSellDef.txtMoney.Text = "";
                m_frmSellDef.cboAmount.SelectedIndex = -1;

                m_frmSellDef.txtName.Text = "";
                m_frmSellDef.txtUserId.Text = "";
                m_frmSellDef.txtAddress.Text = "";
                m_frmSellDef.txtPhone.Text = "";
                m_frmSellDef.txtArea.Text = "";


                // The reader kind comes from the registry value ReaderKind, with the resource
                // file's DefaultReader passed as the third argument. When GetUserSysKind returns
                // -1, the read ends with Message21.
                int iReaderKindId = int.Parse(RegEdit.ReadLocalMachine(FileOper.RegKeyName, 
                                    "ReaderKind", m_clsIniFile.ReadFile("CustomerInfo", "DefaultReader", "0").Trim()));

                int iUserSystemKind = CardFactory.GetUserSysKind(iReaderKindId);

                if (iUserSystemKind == -1)
                {
                    MessageBox.Show(m_clsIniFile.ReadFile("frmSellDef", "Message21").Trim(), "",
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                    return;
                }

                Card_Base clsCard = CardFactory.Create(iUserSystemKind);                
                
                // ReadCardData fills _CardData by reference and reports failure through its return
                // value, which ends the read with Message8. A card that reads correctly but is not
                // a purse card ends the read with Message22.
                if (!clsCard.ReadCardData(ref _CardData))
                {
                    MessageBox.Show(m_clsIniFile.ReadFile("frmSellDef", "Message8").Trim(), "",
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                    return;
                }

                if (_CardData.m_iCardKind != (int)COM_CARD.PURSECARD)
                {
                    MessageBox.Show(m_clsIniFile.ReadFile("frmSellDef", "Message22").Trim(), "",
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }
                // The card's meter number identifies the user: an enabled account with that
                // AC_MeterNo whose user status is in (2,5), taking the first by AC_Id. With no
                // match, Message22 is shown, the same text as for a wrong card kind.
                using (System.Data.Common.DbDataReader dr = m_clsDbOperate.GetRecord(new string[] { "UserInfo", "Account" },
                            new string[] { "*" }, new string[] { "U_Id", "AC_MeterNo", "AC_Enabled", "U_Status" },
                            new string[] { "=", "=", "=", "in" }, new string[] { "AC_UserId", _CardData.m_iMeterNo.ToString(), "1", "(2,5)" }, new string[] { "and", "and", "and",  "" },
                            "order by AC_Id"))
                {
                    if (dr.Read())
                    {
                        m_iUserId = (int)dr["U_Id"];
                    }
                    else
                    {
                        MessageBox.Show(m_clsIniFile.ReadFile("frmSellDef", "Message22").Trim(), "",
                                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        return;
                    }
                }

                // Lists the account kinds, in AK_Id order, for this user whose meter kind belongs
                // to the reader's user system kind and whose enabled account has the card's meter
                // number.
                string[] saFldName ={ "*" };
                string[] saTableName ={ "UserInfo", "Account", "Price", "AccountKind", "MeterKind" };
                string[] saRelation = { "U_Id", "AC_PriceId", "P_AccKindId", "AK_MeterId", "U_Id", "MK_SysId", "AC_Enabled", "AC_MeterNo" };
                string[] saFldValue ={ "AC_UserId", "P_Id", "AK_Id", "MK_Id", m_iUserId.ToString(), iUserSystemKind.ToString(), "1", _CardData.m_iMeterNo.ToString() };

                string[] sRelationSqlString ={ "and", "and", "and", "and", "and", "and", "and", "" };
                string[] sFldValueKind ={ "=", "=", "=", " = ", "=", "=", "=", "=" };
                string sSqlString = "order by AK_Id";


                using (System.Data.Common.DbDataReader dr = m_clsDbOperate.GetRecord(saTableName, saFldName, saRelation, sFldValueKind, saFldValue, sRelationSqlString, sSqlString))
                {
                    m_frmSellDef.cboAccountKind.Items.Clear();
                    while (dr.Read())
                    {
                        m_frmSellDef.cboAccountKind.Items.Add(dr["AK_Name"].ToString().Trim());
                    }
                }
                // Selecting the first kind raises cboAccountKind_SelectedIndexChanged, which runs
                // SetFormView and clears the amount fields before the account updates below are
                // made. An empty list leaves the selection unset.
                if (m_frmSellDef.cboAccountKind.Items.Count > 0)
                {
                    m_frmSellDef.cboAccountKind.SelectedIndex = 0;
                }

                // The account for each listed kind is rebuilt from the card data through
                // GetAccountEntity and saved with AccountEntityCtr.Update. If any update fails,
                // the loop stops and the reload below is skipped.
                for (int i = 0; i < m_frmSellDef.cboAccountKind.Items.Count; i++)
                {
                    AccountEntity clsAccountEntity = new AccountEntity();
                    clsAccountEntity = GetAccountEntity(_CardData, m_frmSellDef.cboAccountKind.Items[i].ToString().Trim());

                    AccountEntityCtr.Update(clsAccountEntity);
                }

                // The view is reloaded after the updates so that it shows the stored account
                // values. Only btnWrite and cboAccountKind are re-enabled here; txtAmount,
                // txtMoney, cboAmount and btnPrint stay disabled.
                SetFormView();

                m_frmSellDef.btnWrite.Enabled = true;
                m_frmSellDef.cboAccountKind.Enabled = true;
            }
            catch (Exception eErr)
            {
                MessageBox.Show(eErr.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }
        protected virtual void btnReturn_Click(object sender, EventArgs e)
        {
            m_frmSellDef.Close();
        }
        /// <summary>
        /// A right click on the amount box, or on the money box in the next handler, only shows
        /// Message7 and does not change the typed value.
        /// </summary>
        protected virtual void txtAmount_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                MessageBox.Show(m_clsIniFile.ReadFile("frmSellDef", "Message7").Trim(), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }
        protected virtual void txtMoney_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                MessageBox.Show(m_clsIniFile.ReadFile("frmSellDef", "Message7").Trim(), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }
        /// <summary>
        /// Reprices the typed amount. With no price kind selected nothing happens, and an empty box
        /// or a lone "." or "," clears both the amount and the money. Otherwise the meter type of
        /// the account kind computes the money from the user's U_Square, the amount and the price
        /// kind's P_Price1.
        /// </summary>
        protected virtual void txtAmount_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (m_frmSellDef.cboPriceKind.SelectedIndex == -1)
                {
                    return;
                }

                if (m_frmSellDef.txtAmount.Text.Trim().Length <= 0)
                {
                    m_frmSellDef.txtMoney.Text = "";
                    m_frmSellDef.txtAmount.Text = "";
                }
                else
                {
                    int iAccountMeterKindId =
                    int.Parse(m_clsDbOperate.GetFieldValue("AccountKind", "AK_MeterId", "AK_Name", "=", m_clsDbOperate.ToDbString(m_frmSellDef.cboAccountKind.Text.Trim()), "-1"));
                    Meter_Base meter = MeterFactoty.Create(iAccountMeterKindId);
                    if (m_frmSellDef.txtAmount.Text.Trim() == ".")
                    {
                        m_frmSellDef.txtMoney.Text = "";
                        m_frmSellDef.txtAmount.Text = "";
                        return;
                    }
                    if (m_frmSellDef.txtAmount.Text.Trim() == ",")
                    {
                        m_frmSellDef.txtMoney.Text = "";
                        m_frmSellDef.txtAmount.Text = "";
                        return;
                    }

                    // Each price column is fetched by price name with its own query, so every key
                    // press runs several database reads.
                    double dbPriceRate = double.Parse(m_clsDbOperate.GetFieldValue("Price", "P_PriceRate",
                        "P_Name", "=", m_clsDbOperate.ToDbString(m_frmSellDef.cboPriceKind.Text.Trim()), "-1"));

                    double dbBasePrice = double.Parse(m_clsDbOperate.GetFieldValue("Price", "P_Price1",
                        "P_Name", "=", m_clsDbOperate.ToDbString(m_frmSellDef.cboPriceKind.Text.Trim()), "-1"));

                    // double.Parse uses the current culture, which matches the separator that
                    // txtText_KeyPress inserts. Text that still fails to parse throws, and the
                    // catch then clears txtAmount.
                    double dbAmount = double.Parse(m_frmSellDef.txtAmount.Text.Trim());

                    double dbSquare = double.Parse(m_clsDbOperate.GetFieldValue("UserInfo", "U_Square", "U_Id", "=", m_frmSellDef.txtUserId.Text.Trim(), "-1"));

                    int iAccountId = int.Parse(m_clsDbOperate.GetFieldValue("Account", "AC_Id", "AC_UserId", "=", m_frmSellDef.txtUserId.Text.Trim(), "-1"));


                    // The start of the current year is built as text and parsed back, which gives
                    // 1 January at midnight as the lower bound of the year-to-date sum.
                    string sNowYear = System.DateTime.Now.ToString("yyyy") + "-01-01";
                    DateTime dtNowYear = DateTime.Parse(sNowYear);

                    double dbTon1 =
                        double.Parse(m_clsDbOperate.GetFieldValue("Price", "P_Ton1", "P_Name", "=", m_clsDbOperate.ToDbString(m_frmSellDef.cboPriceKind.Text.Trim()), "0"));
                    double dbTon2 =
                        double.Parse(m_clsDbOperate.GetFieldValue("Price", "P_Ton2", "P_Name", "=", m_clsDbOperate.ToDbString(m_frmSellDef.cboPriceKind.Text.Trim()), "0"));
                    double dbPrice1 =
                        double.Parse(m_clsDbOperate.GetFieldValue("Price", "P_Price1", "P_Name", "=", m_clsDbOperate.ToDbString(m_frmSellDef.cboPriceKind.Text.Trim()), "0"));
                    double dbPrice2 =
                        double.Parse(m_clsDbOperate.GetFieldValue("Price", "P_Price2", "P_Name", "=", m_clsDbOperate.ToDbString(m_frmSellDef.cboPriceKind.Text.Trim()), "0"));
                    double dbPrice3 =
                        double.Parse(m_clsDbOperate.GetFieldValue("Price", "P_Price3", "P_Name", "=", m_clsDbOperate.ToDbString(m_frmSellDef.cboPriceKind.Text.Trim()), "0"));


                    //以年来累加
                    //in (13,14,17,23),(累计购气量)
                    if (iAccountId > -1)
                    {
                        // Year-to-date purchase sum across all of the user's accounts, over detail
                        // kinds (13,14,17,23) from the start of the year until now. Here the third
                        // GetFieldValue argument carries the whole condition, and the operator and
                        // value arguments are empty. The user id is parsed to int before it is
                        // joined into the condition, so only a number is inserted.
                        string strTotalSum = m_clsDbOperate.GetFieldValue("Detail", "Sum(D_chargeAmount) as totalSum",
                            " D_AccountId in ( Select AC_Id from Account where AC_UserId = " + int.Parse(m_frmSellDef.txtUserId.Text.Trim()).ToString() + ") " +
                            "and  D_KindId in (13, 14, 17, 23) and D_HappenDate <= " + 
                            m_clsDbOperate.ToDbDateTime(DateTime.Now) + " and D_HappenDate >= " + m_clsDbOperate.ToDbDateTime(dtNowYear), "", "", "0");

                        if (strTotalSum != "")
                        {
                            double dbStoreAmount = double.Parse(strTotalSum);
                        }

                    }
                    //计费操作
                    double dbMoney;
                    // The money is formatted with two decimals and parsed back, which rounds it:
                    // 12.3456 becomes "12.35" and then 12.35. Both steps use the current culture,
                    // so the separator stays consistent through the round trip.
                    dbMoney = double.Parse(meter.GetMoney(dbSquare, dbAmount, dbBasePrice).ToString("F2").Trim());
                    m_frmSellDef.txtMoney.Text = dbMoney.ToString();



                    // The balance boxes are reset to "0" and filled only while lblBalance is
                    // visible. The value is the Balance of the first Detail row, in the customer's
                    // order, for this user and price kind, or 0 when there is no row. It is shown
                    // unchanged in both boxes.
                    m_frmSellDef.txtBalance.Text = "0";
                    m_frmSellDef.txtLastBalance.Text = "0";
                    if (m_frmSellDef.lblBalance.Visible == true) //余额表计
                    {
                        //显示余额
                        DetailEntity clsDetailEntity = new DetailEntity();
                        int userId = int.Parse(m_frmSellDef.txtUserId.Text.Trim());
                        int PriceId = PriceEntityCtr.NameToId(m_frmSellDef.cboPriceKind.Text.Trim());

                        string[] saFldName1 ={ "*" };
                        string[] saTableName1 ={ "UserInfo", "Account", "Price", "Detail" };
                        string[] saRelation1 = { "U_Id", "AC_PriceId", "AC_Id", "U_Id", "P_Id", "D_KindId", "AC_Enabled" };
                        string[] saFldValue1 ={ "AC_UserId", "P_Id", "D_AccountId", userId.ToString(), PriceId.ToString(), "(13,14,15,16,22,23,47)", "1" };

                        string[] sRelationSqlString1 ={ "and", "and", "and", "and", "and", "and", "" };
                        string[] sFldValueKind1 ={ "=", "=", "=", "=", "=", "in", "=" };


                        Customer_Base clsCustomer = CustomerFactoty.Create(int.Parse(m_clsIniFile.ReadFile("CustomerInfo", "CustomerKind", "0").Trim()));

                        string sSqlString = clsCustomer.GetOrderFieldForDetail();

                        using (System.Data.Common.DbDataReader dr = m_clsDbOperate.GetRecord(
                            saTableName1, saFldName1, saRelation1, sFldValueKind1, saFldValue1, sRelationSqlString1, sSqlString))
                        {
                            if (dr.Read())
                            {
                                clsDetailEntity.LastBalance = double.Parse(dr["D_LastBalance"].ToString());
                                clsDetailEntity.Balance = double.Parse(dr["D_Balance"].ToString());
                            }
                            else
                            {
                                clsDetailEntity.LastBalance = 0;
                                clsDetailEntity.Balance = 0;
                            }
                        }
                        double dbBalance = clsDetailEntity.Balance;

                        m_frmSellDef.txtLastBalance.Text = dbBalance.ToString();
                        m_frmSellDef.txtBalance.Text = dbBalance.ToString(); //余额；可以为负
                    }
                }
            }
            catch (Exception eErr)
            {
                // Any failure, such as a non-numeric user id or price value, shows the message and
                // empties txtAmount, leaving txtMoney as it was.
                MessageBox.Show(eErr.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                m_frmSellDef.txtAmount.Text = "";
            }
        }
        /// <summary>
        /// Copies the chosen preset into txtAmount and reprices it exactly as typing would. null is
        /// passed because txtAmount_KeyUp ignores its KeyEventArgs.
        /// </summary>
        protected virtual void cboAmount_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_frmSellDef.txtAmount.Text = m_frmSellDef.cboAmount.Text.Trim();
            txtAmount_KeyUp(sender, null);
        }
        protected virtual void txtMoney_KeyUp(object sender, KeyEventArgs e)
        {
            // Works the other way round from txtAmount_KeyUp, turning the typed money into an
            // amount. Its early exits match that handler: with no price kind it returns, and an
            // empty box or a lone separator clears both boxes.
            double dbBalanceAmount = 0;
            try
            {
                if (m_frmSellDef.cboPriceKind.SelectedIndex == -1)
                {
                    return;
                }
                if (m_frmSellDef.txtMoney.Text.Trim().Length <= 0)
                {
                    m_frmSellDef.txtAmount.Text = "";
                    m_frmSellDef.txtMoney.Text = "";
                    return;
                }

                if (m_frmSellDef.txtMoney.Text.Trim() == ".")
                {
                    m_frmSellDef.txtMoney.Text = "";
                    m_frmSellDef.txtAmount.Text = "";
                    return;
                }
                if (m_frmSellDef.txtMoney.Text.Trim() == ",")
                {
                    m_frmSellDef.txtMoney.Text = "";
                    m_frmSellDef.txtAmount.Text = "";
                    return;
                }
                int iAccountMeterKindId =
                  int.Parse(m_clsDbOperate.GetFieldValue("AccountKind", "AK_MeterId", "AK_Name", "=", m_clsDbOperate.ToDbString(m_frmSellDef.cboAccountKind.Text.Trim()), "-1"));

                Meter_Base meter = MeterFactoty.Create(iAccountMeterKindId);

                double dbPriceRate =
                    double.Parse(m_clsDbOperate.GetFieldValue("Price", "P_PriceRate", "P_Name", "=", m_clsDbOperate.ToDbString(m_frmSellDef.cboPriceKind.Text.Trim()), "-1"));
                double dbBasePrice = 
                    double.Parse(m_clsDbOperate.GetFieldValue("Price", "P_Price1", "P_Name", "=", m_clsDbOperate.ToDbString(m_frmSellDef.cboPriceKind.Text.Trim()), "-1"));
                double dbMoney = double.Parse(m_frmSellDef.txtMoney.Text.Trim());




                int iAccountId = int.Parse(m_clsDbOperate.GetFieldValue("Account", "AC_Id", "AC_UserId", "=", m_frmSellDef.txtUserId.Text.Trim(), "-1"));

                string sNowYear = System.DateTime.Now.ToString("yyyy") + "-01-01";
                DateTime dtNowYear = DateTime.Parse(sNowYear);

                // dbTotalSum is the year-to-date amount from the same query as in txtAmount_KeyUp.
                // It is 0 when iAccountId is not above -1 or the sum text is empty. It is passed
                // to GetAmount together with P_Ton1, P_Ton2 and the three prices.
                double dbTotalSum;
                double dbTon1 =
                    double.Parse(m_clsDbOperate.GetFieldValue("Price", "P_Ton1", "P_Name", "=", m_clsDbOperate.ToDbString(m_frmSellDef.cboPriceKind.Text.Trim()), "0"));

                double dbTon2 =
                    double.Parse(m_clsDbOperate.GetFieldValue("Price", "P_Ton2", "P_Name", "=", m_clsDbOperate.ToDbString(m_frmSellDef.cboPriceKind.Text.Trim()), "0"));


                double dbPrice1 =
                    double.Parse(m_clsDbOperate.GetFieldValue("Price", "P_Price1", "P_Name", "=", m_clsDbOperate.ToDbString(m_frmSellDef.cboPriceKind.Text.Trim()), "0"));


                double dbPrice2 =
                    double.Parse(m_clsDbOperate.GetFieldValue("Price", "P_Price2", "P_Name", "=", m_clsDbOperate.ToDbString(m_frmSellDef.cboPriceKind.Text.Trim()), "0"));


                double dbPrice3 =
                    double.Parse(m_clsDbOperate.GetFieldValue("Price", "P_Price3", "P_Name", "=", m_clsDbOperate.ToDbString(m_frmSellDef.cboPriceKind.Text.Trim()), "0"));

                if (iAccountId > -1)
                {
                    string strTotalSum = m_clsDbOperate.GetFieldValue("Detail", "Sum(D_chargeAmount) as totalSum",
                        " D_AccountId in ( Select AC_Id from Account where AC_UserId = " + int.Parse(m_frmSellDef.txtUserId.Text.Trim()).ToString() + ")  and " +
                        " D_KindId in (13, 14, 17, 23) and D_HappenDate <= " + 
                        m_clsDbOperate.ToDbDateTime(DateTime.Now) + " and D_HappenDate >= " + m_clsDbOperate.ToDbDateTime(dtNowYear), "", "", "0");
                    if (strTotalSum == "")
                    {
                        dbTotalSum = 0;
                    }
                    else
                    {
                        dbTotalSum = double.Parse(strTotalSum);
                    }
                }
                else
                {
                    dbTotalSum = 0;
                }

                // First pass uses only the entered money. Its result is kept only when the balance
                // label is hidden. dbBalanceAmount is an out argument and is only shown after the
                // second pass.
                double dbAmount = meter.GetAmount(m_frmSellDef, dbTon1, dbTon2, dbTotalSum, dbMoney, dbPrice1, dbPrice2, dbPrice3, out dbBalanceAmount);

                // The first-pass amount is shown without decimals, so 12.6 becomes "13" with F0
                // rounding.
                m_frmSellDef.txtAmount.Text = dbAmount.ToString("F0").Trim(); //购气量健康卡去掉小数

                m_frmSellDef.txtBalance.Text = "0";
                m_frmSellDef.txtLastBalance.Text = "0";

                // For balance meters, the latest balance is shown as the last balance, and
                // GetAmount runs again on the money plus that balance; for example, 100 typed with
                // a balance of 20 is priced as 120. The out value is shown with two decimals as
                // the new balance. The second amount replaces the first with default formatting,
                // so its decimals are kept.
                if (m_frmSellDef.lblBalance.Visible == true) //余额表计
                {
                    //显示余额
                    DetailEntity clsDetailEntity = new DetailEntity();
                    int userId = int.Parse(m_frmSellDef.txtUserId.Text.Trim());
                    int PriceId = PriceEntityCtr.NameToId(m_frmSellDef.cboPriceKind.Text.Trim());

                    string[] saFldName1 ={ "*" };
                    string[] saTableName1 ={ "UserInfo", "Account", "Price", "Detail" };
                    string[] saRelation1 = { "U_Id", "AC_PriceId", "AC_Id", "U_Id", "P_Id", "D_KindId", "AC_Enabled" };
                    string[] saFldValue1 ={ "AC_UserId", "P_Id", "D_AccountId", userId.ToString(), PriceId.ToString(), "(13,14,15,16,22,23,47)", "1" };

                    string[] sRelationSqlString1 ={ "and", "and", "and", "and", "and", "and", "" };
                    string[] sFldValueKind1 ={ "=", "=", "=", "=", "=", "in", "=" };


                    Customer_Base clsCustomer = CustomerFactoty.Create(int.Parse(m_clsIniFile.ReadFile("CustomerInfo", "CustomerKind", "0").Trim()));

                    string sSqlString = clsCustomer.GetOrderFieldForDetail();

                    using (System.Data.Common.DbDataReader dr = m_clsDbOperate.GetRecord(
                        saTableName1, saFldName1, saRelation1, sFldValueKind1, saFldValue1, sRelationSqlString1, sSqlString))
                    {
                        if (dr.Read())
                        {
                            clsDetailEntity.LastBalance = double.Parse(dr["D_LastBalance"].ToString());
                            clsDetailEntity.Balance = double.Parse(dr["D_Balance"].ToString());
                        }
                        else
                        {
                            clsDetailEntity.LastBalance = 0;
                            clsDetailEntity.Balance = 0;
                        }
                    }
                    double dbBalance = clsDetailEntity.Balance;

                    m_frmSellDef.txtLastBalance.Text = dbBalance.ToString();

                    dbAmount = meter.GetAmount(m_frmSellDef, dbTon1, dbTon2, dbTotalSum, dbMoney + dbBalance, dbPrice1, dbPrice2, dbPrice3, out dbBalanceAmount);
                    m_frmSellDef.txtBalance.Text = dbBalanceAmount.ToString("F2");                        
                    m_frmSellDef.txtAmount.Text = dbAmount.ToString();
                }

            }
            catch (Exception eErr)
            {
                // On failure the message is shown and txtMoney is emptied, while txtAmount keeps
                // any value written by a pass that finished.
                MessageBox.Show(eErr.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                m_frmSellDef.txtMoney.Text = "";
            }
        }
        /// <summary>
        /// Digits-only filter for the device number, device address, new user id and saving number.
        /// Digits and backspace pass through, and every other key becomes '\0' and is dropped.
        /// </summary>
        protected virtual void txtText1_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            try
            {
                if (((e.KeyChar >= '0') && (e.KeyChar <= '9'))
                    || (e.KeyChar == '\b'))
                {
                }
                else
                {
                    e.KeyChar = '\0';
                }

            }
            catch (Exception eErr)
            {
                MessageBox.Show(eErr.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }
        /// <summary>
        /// This is for decimal fields. It allows digits, backspace and one separator, "." or ",",
        /// entered as the culture's decimal separator. A separator cannot be the first character.
        /// Rejected keys are turned into '\0', which the TextBox ignores.
        /// </summary>
        protected virtual void txtText_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            try
            {
                if (((e.KeyChar >= '0') && (e.KeyChar <= '9')) ||
                    (e.KeyChar == '.') || (e.KeyChar == '\b') || (e.KeyChar == ','))
                { }
                else
                {
                    e.KeyChar = '\0';
                }
                // Either separator is entered as the decimal separator the amounts are parsed with.
                if ((e.KeyChar == '.') || (e.KeyChar == ','))
                {
                    // In a culture whose separator is ',', typing "." inserts ','. The checks
                    // below all work on the converted character.
                    e.KeyChar = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];
                }

                if (e.KeyChar == '\b')
                {
                    return;
                }
                System.Windows.Forms.TextBox tb = (System.Windows.Forms.TextBox)sender;
                // After conversion, a separator already present in the text is refused. For
                // example, in a culture using '.', typing ',' into "12.5" produces '.', which is
                // found in the text and dropped by the second test.
                if (tb.Text.IndexOf(e.KeyChar) >= 0)
                {
                    if (e.KeyChar == ',')
                    {
                        e.KeyChar = '\0';
                        return;
                    }

                }
                if (tb.Text.IndexOf(e.KeyChar) >= 0)
                {
                    if (e.KeyChar == '.')
                    {
                        e.KeyChar = '\0';
                        return;
                    }

                }

                //如果已包含小数分隔符，则其它小数分隔符都无效
                if ((tb.Text.IndexOf(e.KeyChar) < 0) && (e.KeyChar == '.') && (tb.Text.IndexOf(',') >= 0))
                {
                    e.KeyChar = '\0';
                    return;
                }

                if ((tb.Text.IndexOf(e.KeyChar) < 0) && (e.KeyChar == ',') && (tb.Text.IndexOf('.') >= 0))
                {
                    e.KeyChar = '\0';
                    return;
                }

                //无效的输入
                if ((e.KeyChar == '.') && (tb.Text.Trim().Length <= 0))
                {
                    e.KeyChar = '\0';
                    return;
                }
                // Only an empty or blank box counts here; the caret position is not checked. A
                // separator typed in front of the digits of "12" is therefore accepted and gives
                // ".12".
                if ((e.KeyChar == ',') && (tb.Text.Trim().Length <= 0))
                {
                    e.KeyChar = '\0';
                    return;
                }

            }
            catch (Exception eErr)
            {
                MessageBox.Show(eErr.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }

        protected void btnQuery_Click(object sender, EventArgs e)
        {
            try
            {
                // Looks up the second user typed in txtNewUserId. The id must be non-empty, differ
                // from txtUserId, have status 1 or 2 and exist in UserInfo. The empty, same-user
                // and not-found cases clear the name and address and disable btnWrite, while a
                // wrong status only shows Message55 and leaves them as they were.
                if (m_frmSellDef.txtNewUserId.Text.Trim().Length <= 0)
                {
                    System.Windows.Forms.MessageBox.Show(m_clsIniFile.ReadFile("frmSellDef", "Message52").Trim(), "",
                            MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    m_frmSellDef.btnWrite.Enabled = false;
                    m_frmSellDef.txtNewName.Text = "";
                    m_frmSellDef.txtNewAddress.Text = "";
                    return;
                }

                int iNewUserId = int.Parse(m_frmSellDef.txtNewUserId.Text.Trim());
                if (iNewUserId == int.Parse(m_frmSellDef.txtUserId.Text.Trim()))
                {
                    System.Windows.Forms.MessageBox.Show(m_clsIniFile.ReadFile("frmSellDef", "Message54").Trim(), "",
                            MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    m_frmSellDef.txtNewName.Text = "";
                    m_frmSellDef.txtNewAddress.Text = "";
                    m_frmSellDef.btnWrite.Enabled = false;
                    return;
                }

                int iUserStatus = int.Parse(m_clsDbOperate.GetFieldValue("UserInfo", "U_Status", "U_Id", "=", iNewUserId.ToString().Trim(), "0").Trim());
                if (iUserStatus != 1 && iUserStatus != 2)
                {
                    System.Windows.Forms.MessageBox.Show(m_clsIniFile.ReadFile("frmSellDef", "Message55"), "",
                            MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }
                using (System.Data.Common.DbDataReader dr = m_clsDbOperate.GetRecord("UserInfo", "*", "U_Id", "=", iNewUserId.ToString(), "order by U_Id"))
                {
                    if (dr.Read())
                    {
                        m_frmSellDef.txtNewName.Text = dr["U_Name"].ToString().Trim();
                        m_frmSellDef.txtNewAddress.Text = dr["U_Address"].ToString().Trim();
                        m_frmSellDef.btnWrite.Enabled = true;
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show(m_clsIniFile.ReadFile("frmSellDef", "Message53").Trim(), "",
                                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        m_frmSellDef.txtNewName.Text = "";
                        m_frmSellDef.txtNewAddress.Text = "";
                           m_frmSellDef.btnWrite.Enabled = false;
                        return;
                    }
                }

                // Once the user is found, the id box is locked so the shown name and address keep
                // matching its text. No method in this class enables it again.
                m_frmSellDef.txtNewUserId.Enabled = false;
            }
            catch (Exception eErr)
            {
                MessageBox.Show(eErr.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                // Any exception, such as a non-numeric txtUserId, also disables btnWrite.
                m_frmSellDef.btnWrite.Enabled = false;
            }
        }

        /// <summary>
        /// Subclasses supply the write step. CheckText validates the form and GetDetailEntity
        /// fetches the latest detail row for use in it.
        /// </summary>
        protected abstract void btnWrite_Click(object sender, EventArgs e);

        #endregion
    }
}
