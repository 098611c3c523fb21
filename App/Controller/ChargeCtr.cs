/*
 * Runs the top-up sale form for an existing customer's purse card. InitFormView clears the shared
 * form and locks its inputs. SetFormView fills the customer fields and, once an account kind is
 * chosen, loads that account's enabled price and lets the meter object set up the form.
 * btnWrite_Click checks the amount against the CT ratio and runs CheckText (base, meter and
 * monthly-limit checks). It then confirms the card's kind, owner, meter number and account state,
 * and builds the sale record with GetDetailEntity. Last, it inserts that record and writes the
 * card inside one database transaction.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Bus.Public;
using Bus.Card;
using Bus.Entity;

using App.View;

namespace App.Controller
{
    /// <summary>
    /// 购电卡(表)发行控制类。<br></br>
    /// 作成：2006/10/13
    /// </summary>
    public sealed class ChargeCtr : SellDefCtr
    {        
        /// <summary>
        /// 初始化窗体
        /// </summary>
        protected override void InitFormView()
        {
            // The base setup runs first so that every label, enable flag and cleared value set
            // below overrides whatever it left on the shared form.
            base.InitFormView();
            m_frmSellDef.Text = m_clsIniFile.ReadFile("frmSellDef", "frmCharge", "Load error!").Trim();
            m_frmSellDef.lblAmount.Text = m_clsIniFile.ReadFile("frmSellDef", "lblAmount").Trim();
            m_frmSellDef.lblMoney.Text = m_clsIniFile.ReadFile("frmSellDef", "lblMoney").Trim();
            m_frmSellDef.btnWrite.Enabled = false;
            m_frmSellDef.btnPrint.Enabled = false;
            m_frmSellDef.txtAmount.Enabled = false;
            m_frmSellDef.txtMoney.Enabled = false;
            m_frmSellDef.cboAmount.Enabled = false;
            m_frmSellDef.cboPriceKind.Enabled = false;
            m_frmSellDef.cboAccountKind.Enabled = false;
            m_frmSellDef.chkNoCharge.Visible = false;
            m_frmSellDef.lblNewMeterSn.Visible = false;
            m_frmSellDef.txtNewMeterSn.Visible = false;
            m_frmSellDef.txtMeterSn.Enabled = false;
            m_frmSellDef.cboPriceKind.Items.Clear();
            m_frmSellDef.cboAmount.Items.Clear();
            m_frmSellDef.cboAccountKind.Items.Clear();
            // ListView.Clear removes the columns as well as the items, so the account list starts
            // empty and without headers.
            m_frmSellDef.lstvAccount.Clear();
            m_frmSellDef.txtAmount.Text = "";
            m_frmSellDef.txtMoney.Text = "";
            m_frmSellDef.txtName.Text = "";
            m_frmSellDef.txtArea.Text = "";
            m_frmSellDef.txtPhone.Text = "";
            m_frmSellDef.txtUserId.Text = "";
            m_frmSellDef.txtAddress.Text = "";
        }

        
        /// <summary>
        /// 设置窗体的显示
        /// </summary>
        protected override void SetFormView()
        {
            // Stays -1 when no UserInfo row matches m_iUserId, and that -1 is what is then passed
            // to AreaEntityCtr.IdToName.
            int iArea = -1;
            using (System.Data.Common.DbDataReader objRead1 =
                       m_clsDbOperate.GetRecord("UserInfo", "*", "U_Id", "=", m_iUserId.ToString(), "order by U_Id")) 
            {
                if (objRead1.Read())
                {
                    m_frmSellDef.txtPhone.Text = objRead1["U_Phone"].ToString().Trim();
                    m_frmSellDef.txtName.Text = objRead1["U_Name"].ToString().Trim();
                    // The cast needs U_Id to be an integer column; "D8" zero-pads to eight digits,
                    // so user 42 shows as "00000042".
                    m_frmSellDef.txtUserId.Text = ((int)objRead1["U_Id"]).ToString("D8").Trim();
                    m_frmSellDef.txtAddress.Text = objRead1["U_Address"].ToString().Trim();
                    // int.Parse throws when U_AreaId is empty or not numeric.
                    iArea = int.Parse(objRead1["U_AreaId"].ToString().Trim());
                }
            }
            
            m_frmSellDef.txtArea.Text = AreaEntityCtr.IdToName(iArea).Trim();

            // With no account kind selected, the price, meter and base form setup below are all
            // skipped, not only the price list.
            if (m_frmSellDef.cboAccountKind.SelectedIndex == -1)
            {
                return;
            }
            m_frmSellDef.cboPriceKind.Items.Clear();
            int iAccKindId = AccountKindEntityCtr.NameToId(
                m_frmSellDef.cboAccountKind.Text.Trim());
            // The parallel arrays pair field, operator and value by index and chain them with
            // "and": UserInfo joins Account on U_Id = AC_UserId and Price on AC_PriceId = P_Id.
            // Rows are then limited to this account kind, this user and enabled accounts
            // (AC_Enabled = 1).
            using (System.Data.Common.DbDataReader objRead = 
                m_clsDbOperate.GetRecord(
                new string[] { "UserInfo", "Account", "Price" },
                new string[] { "*" },
                new string[] { "U_Id", "AC_PriceId", "P_AccKindId", "U_Id", "AC_Enabled" },
                new string[] { "=", "=", "=", "=", "=" },
                new string[] { "AC_UserId", "P_Id", iAccKindId.ToString(), m_iUserId.ToString(), "1" },
                new string[] { "and", "and", "and", "and", "" },
                "order by P_Id"))
            {
                // Only the first row is read, so the price combo holds at most one name and it is
                // preselected.
                if (objRead.Read())
                {
                    m_frmSellDef.cboPriceKind.Items.Add(
                        objRead["P_Name"].ToString().Trim());
                    m_frmSellDef.cboPriceKind.SelectedIndex = 0;
                }
            }

            // The account kind's name is looked up to get its meter rule id, and the factory
            // builds the meter object matching that rule. int.Parse throws if the returned value
            // is not numeric.
            int iMeterRule = int.Parse(m_clsDbOperate.GetFieldValue("AccountKind", "AK_MeterId", "AK_Name",
                "=", m_clsDbOperate.ToDbString(m_frmSellDef.cboAccountKind.Text.Trim()), "-1"));
            Bus.Meter.Meter_Base objMeter = Bus.Meter.MeterFactoty.Create(iMeterRule);
            objMeter.SetFormView(m_frmSellDef);
            
            // The base view update runs only after the meter object has adjusted the form.
            base.SetFormView();
        }


        /// <summary>
        /// 检查输入
        /// </summary>
        /// <returns></returns>
        protected override bool CheckText()
        {
            // Base validation runs first; a failure there skips the meter and limit checks.
            if (!base.CheckText())
            {
                return false;
            }
            
            //测试客户端的状态与库存操作卡是否能通过
            int iMeterRule = int.Parse(m_clsDbOperate.GetFieldValue("AccountKind", "AK_MeterId", "AK_Name",
                "=", m_clsDbOperate.ToDbString(m_frmSellDef.cboAccountKind.Text.Trim()), "-1"));
            Bus.Meter.Meter_Base objMeter = Bus.Meter.MeterFactoty.Create(iMeterRule);
            // The meter object applies its own rules to the form before any limit check.
            if (!objMeter.CheckText(m_frmSellDef))
            {
                return false;
            }

            //检查额度
            if (Bus.Entity.OperatorEntityCtr.CurOperator.OperatorRank == 0) //营业员登入时才检查额度
            {
                //得到本月该客户在该行业上的总额度
                double dLimit = double.Parse(m_clsDbOperate.GetFieldValue("Price", "P_LimitMoney", "P_Name", "=",
                    m_clsDbOperate.ToDbString(m_frmSellDef.cboPriceKind.Text.Trim()), "-1"));

                // The window runs from the first of this month to the first of next month, e.g. a
                // sale on 2 March sums records from 1 March 00:00 up to but not including 1 April
                // 00:00.
                string sDateB = DateTime.Now.ToString("yyyy-MM").Trim() + "-01 00:00:00";
                // AddMonths rolls December into January of the next year, so the window's end is
                // still the first of the following month.
                string sDateE = DateTime.Now.AddMonths(1).ToString("yyyy-MM").Trim() + "-01 00:00:00";
                int iAccKind = Bus.Entity.AccountKindEntityCtr.NameToId(m_frmSellDef.cboAccountKind.Text.Trim());
                int iUserId;
                // An unparsable user id field becomes -1, and the sum query then runs for user -1.
                if (!int.TryParse(m_frmSellDef.txtUserId.Text.Trim(), out iUserId))
                {
                    iUserId = -1;
                }
                double dAccMoney = 0;
                // Sums D_ChargeMoney over this user's Detail rows for accounts of this account
                // kind inside the month window. Detail joins Account, Price and DetailKind, and
                // only kinds 13, 14 and 23 count; 14 is the kind GetDetailEntity stamps on sales
                // made here.
                using (System.Data.Common.DbDataReader objRead =
                    m_clsDbOperate.GetRecord(
                    new string[] { "Detail", "Account", "Price", "DetailKind" },
                    new string[] { "sum(D_ChargeMoney) As TotalChargeMoney" },
                    new string[] { "D_KindId", "D_AccountId", "AC_PriceId", "AC_UserId", "P_AccKindId", "D_HappenDate", "D_HappenDate", "D_KindId" },
                    new string[] { "=", "=", "=", "=", "=", ">=", "<", "in" },
                    new string[] { "DK_Id", "AC_Id", "P_Id", iUserId.ToString(), iAccKind.ToString(), 
                        m_clsDbOperate.ToDbDateTime(sDateB), m_clsDbOperate.ToDbDateTime(sDateE), "(13,14,23)" },
                    new string[] { "and", "and", "and", "and", "and", "and", "and", "" },
                    ""))
                {
                    if (objRead.Read())
                    {
                        // SUM over no rows yields a database null, whose ToString is empty, so
                        // dAccMoney stays 0 for a first purchase this month.
                        if (objRead["TotalChargeMoney"].ToString().Length > 0)
                        {
                            dAccMoney = double.Parse(objRead["TotalChargeMoney"].ToString());
                        }
                    }
                }

                // double.Parse throws FormatException on an empty or non-numeric money field.
                double dMoney = double.Parse(m_frmSellDef.txtMoney.Text.Trim());
                // The check is strictly greater-than: with a limit of 500 and 420 already charged,
                // a sale of 80 passes (exactly 500) but 100 fails (520).
                if ((dAccMoney + dMoney) > dLimit)
                {
                    // The message is the configured text, then the limit, then the configured unit
                    // text.
                    MessageBox.Show(m_clsIniFile.ReadFile("frmSellDef", "Message10").Trim()
                        + dLimit.ToString().Trim() + m_clsIniFile.ReadFile("Units", "Units1").Trim(), "",
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return false;
                }
            }

            return true;
        }
                        
        
        /// <summary>
        /// 得到明细实体
        /// </summary>
        /// <returns></returns>
        protected override DetailEntity GetDetailEntity()
        {
            DetailEntity objEntity = new DetailEntity();
            // The new instance is discarded; the entity returned by the base, carrying the
            // account's previous counters, is what gets updated.
            objEntity = base.GetDetailEntity();
            // The next id is one past the largest D_Id, and 0 is the fallback passed for an empty
            // table, so the first record gets id 1.
            objEntity.Id = m_clsDbOperate.GetMaxValue("Detail", "D_Id", 0L) + 1L;
            // Both the per-account and total saving counters step up by one for each sale.
            objEntity.SavingNo = objEntity.SavingNo + 1;
            objEntity.TotalSavingNo = objEntity.TotalSavingNo + 1;
            objEntity.ChargeAmount = double.Parse(m_frmSellDef.txtAmount.Text.Trim());
            objEntity.ChargeMoney = double.Parse(m_frmSellDef.txtMoney.Text.Trim());
            objEntity.BeginDate = m_frmSellDef.dtpBeginDate.Value;
            objEntity.EndDate = m_frmSellDef.dtpEndDate.Value;
            objEntity.Balance = double.Parse(m_frmSellDef.txtBalance.Text.Trim());
            objEntity.LastBalance = double.Parse(m_frmSellDef.txtLastBalance.Text.Trim());

            //计算各种金额
            double dBase1 = double.Parse(m_clsDbOperate.GetFieldValue("Price", "P_Base1", "P_Name",
                "=", m_clsDbOperate.ToDbString(m_frmSellDef.cboPriceKind.Text.Trim()), "-1"));
            // Base money is P_Base1 times the amount, e.g. 0.5 per unit × 200 units = 100.
            objEntity.BaseMoney = dBase1 * double.Parse(m_frmSellDef.txtAmount.Text.Trim());
            double dPriceRate = double.Parse(m_clsDbOperate.GetFieldValue("Price", "P_PriceRate", "P_Name",
                "=", m_clsDbOperate.ToDbString(m_frmSellDef.cboPriceKind.Text.Trim()), "-1"));
            // P_PriceRate is a percentage, and only its part above 100 is charged: at 110, 0.5 ×
            // (1.10 − 1) × 200 = 10. At exactly 100 this is 0, and below 100 it turns negative.
            objEntity.PriceRateMoney = dBase1 * ((dPriceRate / 100) - 1) * double.Parse(m_frmSellDef.txtAmount.Text.Trim());

            double dOther1 = double.Parse(m_clsDbOperate.GetFieldValue("Price", "P_Other1", "P_Name",
                "=", m_clsDbOperate.ToDbString(m_frmSellDef.cboPriceKind.Text.Trim()), "-1"));
            // Both other charges are per-unit rates taken from the selected price, multiplied by
            // the same amount.
            objEntity.OtherMoney1 = dOther1 * double.Parse(m_frmSellDef.txtAmount.Text.Trim());
            double dOther2 = double.Parse(m_clsDbOperate.GetFieldValue("Price", "P_Other2", "P_Name",
                "=", m_clsDbOperate.ToDbString(m_frmSellDef.cboPriceKind.Text.Trim()), "-1"));
            objEntity.OtherMoney2 = dOther2 * double.Parse(m_frmSellDef.txtAmount.Text.Trim());

            objEntity.CardUpdateNo = objEntity.CardUpdateNo;
            // The price update counter rises by one while the card update counter keeps the base
            // value.
            objEntity.PriceUpdateNo = objEntity.PriceUpdateNo + 1;
            objEntity.BrushFlag = 0;
            objEntity.NewFlag = false;
            // Kind 14 marks this record as a top-up sale and is one of the kinds counted in the
            // monthly limit sum.
            objEntity.KindId = 14;
            objEntity.OperatorId = OperatorEntityCtr.CurOperator.Id;

            return objEntity;
        }


        /// <summary>
        /// 写卡(表)处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void btnWrite_Click(object sender, EventArgs e)
        {
            // The outer try shows any unexpected exception's message; no database work has begun
            // before the inner transaction block.
            try
            {
                // 检查电量是否是变比的整数倍
                double dAmount;
                int ct;
                try
                {
                    dAmount = double.Parse(m_frmSellDef.txtAmount.Text.Trim());
                    ct = int.Parse(m_frmSellDef.txtCT.Text);
                    // The amount must be a whole multiple of the CT ratio unless the ratio is 1.
                    // With CT 20, an amount of 100 passes (5 × 20 = 100), while 110 fails (5 × 20
                    // = 100 ≠ 110) and so does 100.5.
                    if (ct != 1 && (int)(dAmount / ct) * ct != dAmount)
                    {
                        MessageBox.Show("有变比的表，购买量须整除变比，请重瓣输入。");
                        return;
                    }

                }
                catch
                {
                    // Any parse failure of the amount or the CT field ends up here and aborts the
                    // write.
                    MessageBox.Show("购买量不正确，请重新输入！");
                    return;
                }

                DetailEntity objDetailEntity = new DetailEntity();
                CardEntity objCardEntity = new CardEntity();
                // The CheckText override above runs, including the meter checks and the monthly
                // limit for rank-0 operators.
                if (!CheckText())
                {
                    return;
                }

                // Answering No aborts before the card is touched.
                if (MessageBox.Show(m_clsIniFile.ReadFile("frmSellDef", "Message12").Trim() + m_frmSellDef.cboAccountKind.Text.Trim() + "\r" 
                                    + m_clsIniFile.ReadFile("frmSellDef", "Message13").Trim(), "",
                                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    return;
                }

                int iMeterRule = int.Parse(m_clsDbOperate.GetFieldValue("AccountKind", "AK_MeterId", "AK_Name",
                    "=", m_clsDbOperate.ToDbString(m_frmSellDef.cboAccountKind.Text.Trim()), "-1"));
                Bus.Meter.Meter_Base objMeter = Bus.Meter.MeterFactoty.Create(iMeterRule);

                // The meter rule's MeterKind row gives the system id that selects which card
                // implementation reads and writes the card.
                int iMeterKind = int.Parse(m_clsDbOperate.GetFieldValue("MeterKind", "MK_SysId", "MK_Id", "=", iMeterRule.ToString(), "-1"));
                Bus.Card.Card_Base objCard = Bus.Card.CardFactory.Create(iMeterKind);

                // ReadCardData fills objCardEntity through the ref parameter; its meter number and
                // card kind drive the checks that follow.
                if (!objCard.ReadCardData(ref objCardEntity))
                {
                    MessageBox.Show(m_clsIniFile.ReadFile("frmSellDef", "Message8").Trim(), "",
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }

                //如果写入卡不是电量卡电表，则不能进行写入
                if (objCardEntity.m_iCardKind != (int)COM_CARD.PURSECARD)
                {
                    MessageBox.Show(m_clsIniFile.ReadFile("frmSellDef", "Message22").Trim(), "",
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }

                // Finds the user that owns the enabled account for the card's meter number. The
                // value for no match is "-1", and since -1 matches no parsed positive user id, the
                // sale stops.
                int iOldUserId = int.Parse(m_clsDbOperate.GetFieldValue(new string[]{ "Account" }, "AC_UserId",
                    new string[] { "AC_MeterNo", "AC_Enabled" }, new string[] { "=", "=" },
                    new string[] { objCardEntity.m_iMeterNo.ToString(), "1" }, new string[] { "and", "" }, "-1"));

                // The zero-padded field parses back to a plain number, e.g. "00000042" to 42; a
                // blank field throws and lands in the outer catch.
                if (iOldUserId != int.Parse(m_frmSellDef.txtUserId.Text.Trim()))
                {
                    MessageBox.Show(m_clsIniFile.ReadFile("frmSellDef", "Message23").Trim(), "",
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }

                //检查表号是否一致
                if (int.Parse(m_frmSellDef.lstvAccount.Items[0].SubItems[2].Text.Trim()) != objCardEntity.m_iMeterNo)
                {
                    MessageBox.Show(m_clsIniFile.ReadFile("frmSellDef", "Message34").Trim(), "",
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }

                //检查申请的操作是否可以在表/卡上实施
                if (int.Parse(m_frmSellDef.lstvAccount.Items[0].Tag.ToString().Trim()) != 1)
                {
                    // 增加条件判断-锁定又锁定时
                    if (base.GetDetailEntity().KindId == 15 && base.GetDetailEntity().BrushFlag == 1)
                    {
                        if (MessageBox.Show(m_clsIniFile.ReadFile("frmSellDef", "Message71").Trim(), "",
                            MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.No)
                        {
                            return;
                        }
                    }
                    else
                    {
                        MessageBox.Show(m_clsIniFile.ReadFile("frmSellDef", "Message24").Trim(), "",
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        return;
                    }
                }

                //得到购电明细记录
                objDetailEntity = GetDetailEntity();
                // The CT ratio entered on the form is stored with the sale record.
                objDetailEntity.CTRate = int.Parse(m_frmSellDef.txtCT.Text);// write ctrate to Detail table

                try
                {
                    // The sale row and operator record are inserted inside this transaction before
                    // the card is written, so a card write that the clerk abandons rolls both
                    // inserts back and no sale is recorded without credit on the card. The card
                    // data is built inside it too, as a meter may update the account meanwhile.
                    DBOper.Server.Transaction = DBOper.Server.Conection.BeginTransaction();
                    //得到要写入的信息
                    objCardEntity = objMeter.GetCardEntity(m_frmSellDef, objDetailEntity, objCardEntity.m_iMeterNo);

                    DetailEntityCtr.Insert(objDetailEntity);
                    OperatorEntityCtr.Insert(OperatorEntityCtr.CurOperator.Id, objDetailEntity.KindId);
                    
                    // A failed write asks the clerk: Yes retries the write with the same data, No
                    // rolls back and leaves the card untouched.
                    while (true)
                    {
                        if (!objCard.WriteCardData(objCardEntity))
                        {
                            if (MessageBox.Show(m_clsIniFile.ReadFile("frmSellDef", "Message39").Trim(), "",
                                MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.No)
                            {
                                DBOper.Server.Transaction.Rollback();

                                return;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }

                    // Commit happens only after the card write succeeds, so the stored sale and
                    // the card credit go together.
                    DBOper.Server.Transaction.Commit();
                }
                catch (Exception error)
                {
                    // Errors from building card data, the inserts or the write show their message
                    // and undo both inserts.
                    MessageBox.Show(error.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    DBOper.Server.Transaction.Rollback();
                    return;
                }

                MessageBox.Show(m_clsIniFile.ReadFile("frmSellDef", "Message26").Trim(), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                // A differential backup runs only when DBOper.IsServer is true, after the sale is
                // committed.
                if(DBOper.IsServer)
                {
                    m_clsDbOperate.BackupByDiff(DBOper.DatabaseName, DBOper.DiffBackupName);
                }
                // After a successful write, the write button and amount inputs are locked and
                // printing is enabled, so the same form state cannot be written a second time.
                m_frmSellDef.btnWrite.Enabled = false;
                m_frmSellDef.cboAccountKind.Enabled = false;
                m_frmSellDef.txtAmount.Enabled = false;
                m_frmSellDef.txtMoney.Enabled = false;
                m_frmSellDef.cboAmount.Enabled = false;
                m_frmSellDef.btnPrint.Enabled = true;
            }
            catch (Exception error)
            {
                MessageBox.Show(error.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
