/*
 * Grants free electricity to a purse card by overriding the steps of SellDefCtr on the shared
 * sales form. InitFormView relabels the form and locks most inputs, and SetFormView fills the
 * user's details and, once an account kind is selected, the price kind and meter-specific fields.
 * On the write button, the amount is checked against the CT ratio, CheckText runs the base, meter
 * and monthly-limit checks, and the card is read and matched to the user, meter number and account
 * row. The detail row, operator row and card write happen inside one database transaction, which
 * commits only after the card write succeeds.
 */
using System;
using System.IO;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Windows.Forms;
using Bus.Public;

namespace App.Controller
{
    /// <summary>
    /// 赠送电量控制
    /// </summary>
    public sealed class FreeChargeCtr : SellDefCtr
    {
        /// <summary>
        /// Runs the base setup first, then overrides its labels and state: the form opens with
        /// writing, printing, amount, money and all three combo boxes disabled, the
        /// new-meter-number controls hidden, and every user field and list cleared.
        /// </summary>
        protected override void InitFormView()
        {
            base.InitFormView();
            // "Load error!" is passed as the third argument when reading the window title.
            m_frmSellDef.Text = m_clsIniFile.ReadFile("frmSellDef", "frmFreeCharge", "Load error!").Trim();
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
            m_frmSellDef.lstvAccount.Clear();
            m_frmSellDef.txtAmount.Text = "";
            m_frmSellDef.txtMoney.Text = "";
            m_frmSellDef.txtName.Text = "";
            m_frmSellDef.txtUserId.Text = "";
            m_frmSellDef.txtAddress.Text = "";
            m_frmSellDef.txtArea.Text = "";
            m_frmSellDef.txtPhone.Text = "";
        }

        /// <summary>
        /// Loads the user's details for m_iUserId first. Then, only when an account kind is
        /// selected, it fills the price kind, lets the meter object adjust the form, and calls the
        /// base last, so the base sees the fields already set here.
        /// </summary>
        protected override void SetFormView()
        {
            // Stays -1 when no UserInfo row matches, and that -1 is still passed to IdToName
            // below.
            int iAreaId = -1;
            using (DbDataReader dbReader = m_clsDbOperate.GetRecord("UserInfo", "*", "U_Id", "=",
                m_iUserId.ToString(), "order by U_Id"))
            {
                if (dbReader.Read())
                {
                    m_frmSellDef.txtPhone.Text = dbReader["U_Phone"].ToString().Trim();
                    m_frmSellDef.txtName.Text = dbReader["U_Name"].ToString().Trim();
                    // D8 pads the id with zeros to eight digits, so 123 shows as "00000123".
                    m_frmSellDef.txtUserId.Text = ((int)dbReader["U_Id"]).ToString("D8").Trim();
                    m_frmSellDef.txtAddress.Text = dbReader["U_Address"].ToString().Trim();
                    iAreaId = int.Parse(dbReader["U_AreaId"].ToString().Trim());
                }
            }
            m_frmSellDef.txtArea.Text = Bus.Entity.AreaEntityCtr.IdToName(iAreaId).Trim();

            // With no account kind selected, the user fields are filled but the price kind list,
            // meter fields and base setup are skipped.
            if (m_frmSellDef.cboAccountKind.SelectedIndex == -1)
            {
                return ;
            }

            m_frmSellDef.cboPriceKind.Items.Clear();
            int iAccountKindId = Bus.Entity.AccountKindEntityCtr.NameToId(
                m_frmSellDef.cboAccountKind.Text.Trim());
            // The first three condition pairs compare column to column (U_Id to AC_UserId,
            // AC_PriceId to P_Id, P_AccKindId to the kind id), joining the three tables. The last
            // two limit the rows to this user and enabled accounts.
            using (DbDataReader dbReader = m_clsDbOperate.GetRecord(new string[]{"UserInfo","Account","Price"},
                new string[]{"*"},
                new string[]{"U_Id","AC_PriceId","P_AccKindId","U_Id","AC_Enabled"},
                new string[]{"=","=","=","=","="},
                new string[]{"AC_UserId","P_Id",iAccountKindId.ToString(),m_iUserId.ToString(),"1"},
                new string[]{"and","and","and","and",""},
            "order by P_Id" ))
                {
                    // Only the first row, in P_Id order, is added, so the price kind list holds at
                    // most one entry and it is selected at once.
                    if (dbReader.Read())
                    {
                        m_frmSellDef.cboPriceKind.Items.Add(dbReader["P_Name"].ToString().Trim());
                        m_frmSellDef.cboPriceKind.SelectedIndex = 0;
                    }
                }

            int iMeterKindId = int.Parse(m_clsDbOperate.GetFieldValue("AccountKind",
                    "AK_MeterId","AK_Name","=",
                    m_clsDbOperate.ToDbString(m_frmSellDef.cboAccountKind.Text.Trim()),"-1"));
                // The meter kind is looked up from the account kind name, and the factory returns
                // the meter object that sets its own fields on the form.
                Bus.Meter.Meter_Base clsMeterVariable = Bus.Meter.MeterFactoty.Create(iMeterKindId);
                clsMeterVariable.SetFormView(m_frmSellDef);


                base.SetFormView();
            
  
        }
        /// <summary>
        /// Runs three checks in order and stops at the first failure: the base checks, the meter's
        /// checks, then the monthly free-grant limit, which applies only to operators of rank 0.
        /// </summary>
        protected override bool CheckText()
        {
            if (!base.CheckText())
            {
                return false;
            }
            
            int iMeterKindId = int.Parse(m_clsDbOperate.GetFieldValue("AccountKind","AK_MeterId",
                "AK_Name","=",m_clsDbOperate.ToDbString(m_frmSellDef.cboAccountKind.Text.Trim()),"-1"));
            Bus.Meter.Meter_Base clsMeterVariable = Bus.Meter.MeterFactoty.Create(iMeterKindId);
            if (!clsMeterVariable.CheckText(m_frmSellDef))
            {
                return false;
            }

            // Only rank 0 operators have the monthly total checked. Any other rank skips straight
            // to success.
            if (Bus.Entity.OperatorEntityCtr.CurOperator.OperatorRank == 0)
            {
                double dbLimitMoney = double.Parse(m_clsDbOperate.GetFieldValue(
                    "Price","P_LimitMoney","P_Name","=",
                    m_clsDbOperate.ToDbString(m_frmSellDef.cboPriceKind.Text.Trim()),"-1"));
                string strStartDate, strEndDate;
                // The window runs from the first day of the current month at 00:00:00 to the first
                // day of the next month at 00:00:00. AddMonths moves the year forward in December.
                // The upper bound uses <, so a row stamped exactly at midnight on the next
                // month's first day counts toward that month only.
                strStartDate = string.Format("{0}-{1}", 
                    DateTime.Now.ToString("yyyy-MM").Trim(), "01 00:00:00");
                strEndDate = string.Format("{0}-{1}", 
                    DateTime.Now.AddMonths(1).ToString("yyyy-MM").Trim(), "01 00:00:00");
                
                int iAccountKindId = Bus.Entity.AccountKindEntityCtr.NameToId(
                    m_frmSellDef.cboAccountKind.Text.Trim());
                
                double dbTotalChargeMoney;
                dbTotalChargeMoney = 0;
                // Sums D_ChargeMoney for this user and account kind over the month for detail
                // kinds 13, 14 and 23. The first four condition pairs are the joins between
                // Detail, DetailKind, Account and Price.
                using (DbDataReader dbReader = m_clsDbOperate.GetRecord(
                    new string[]{"Detail","Account","Price","DetailKind"},
                    new string[]{"sum(D_ChargeMoney) As TotalChargeMoney"},
                    new string[]{"D_KindId","D_AccountId","AC_PriceId",
                                    "AC_UserId","P_AccKindId","D_HappenDate",
                                    "D_HappenDate","D_KindId"},
                    new string[]{"=","=","=","=","=",">=","<","in"},
                    new string[]{"DK_Id","AC_Id","P_Id",
                                    m_frmSellDef.txtUserId.Text.Trim(),iAccountKindId.ToString(),
                                    m_clsDbOperate.ToDbDateTime(strStartDate),
                                    m_clsDbOperate.ToDbDateTime(strEndDate),
                                    "(13,14,23)"},
                    new string[]{"and","and","and","and","and","and","and",""},
                    ""))
                    {
                        // SUM over no rows gives NULL, which reads back as an empty string, so the
                        // total stays 0 in that case.
                        if(dbReader.Read() && 
                            dbReader["TotalChargeMoney"].ToString().Length > 0)
                        {
                            dbTotalChargeMoney = double.Parse(dbReader["TotalChargeMoney"].ToString());
                        }
                    }

                double dbNewChargeMoney;
                dbNewChargeMoney = double.Parse(m_frmSellDef.txtMoney.Text.Trim());

                // The new money is added to this month's total. For example, with a limit of 100
                // and a total of 80, entering 30 gives 110 and is refused, while entering 20 gives
                // exactly 100 and is allowed.
                if( dbTotalChargeMoney + dbNewChargeMoney > dbLimitMoney)
                {
                    System.Windows.Forms.MessageBox.Show(                   
                        m_clsIniFile.ReadFile("frmSellDef","Message10").Trim() 
                        + dbLimitMoney.ToString().Trim() 
                        + m_clsIniFile.ReadFile("Units","Units1").Trim(),"",
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Asterisk);
                    return  false;
                }
            }

            return true;
        }

        /// <summary>
        /// Starts from the base entity and overwrites its id, amounts and balances from the form.
        /// It derives each cost part from the selected price row times the entered amount, and
        /// stamps kind 23 and the current operator.
        /// </summary>
        protected override Bus.Entity.DetailEntity GetDetailEntity()
        {
            Bus.Entity.DetailEntity clsDetailEntity;
            clsDetailEntity = new Bus.Entity.DetailEntity();
            clsDetailEntity = base.GetDetailEntity();
            // The new id is one more than the largest D_Id read from Detail.
            clsDetailEntity.Id = m_clsDbOperate.GetMaxValue("Detail","D_Id",0) + 1;
            clsDetailEntity.ChargeAmount = double.Parse(m_frmSellDef.txtAmount.Text.Trim());
            clsDetailEntity.ChargeMoney = double.Parse(m_frmSellDef.txtMoney.Text.Trim());
            clsDetailEntity.Balance = double.Parse(m_frmSellDef.txtBalance.Text.Trim());
            clsDetailEntity.LastBalance = double.Parse(m_frmSellDef.txtLastBalance.Text.Trim());

            double dbBase1;
            dbBase1 = double.Parse(m_clsDbOperate.GetFieldValue("Price",
                "P_Base1","P_Name","=",
                m_clsDbOperate.ToDbString(m_frmSellDef.cboPriceKind.Text.Trim()),"-1"));
            clsDetailEntity.BaseMoney = dbBase1 * double.Parse(m_frmSellDef.txtAmount.Text.Trim());
            
            double dbPriceRate;
            dbPriceRate = double.Parse(m_clsDbOperate.GetFieldValue("Price",
                "P_PriceRate","P_Name","=",
                m_clsDbOperate.ToDbString(m_frmSellDef.cboPriceKind.Text.Trim()),"-1"));
            // The rate is a percentage over the base price. For example, base 0.5, rate 120 and
            // amount 100 give 0.5 × (1.2 − 1) × 100 = 10.
            clsDetailEntity.PriceRateMoney = 
                dbBase1 * (dbPriceRate/100 - 1) * double.Parse(m_frmSellDef.txtAmount.Text.Trim());
            
            double dbOther1;
            dbOther1 = double.Parse(m_clsDbOperate.GetFieldValue("Price",
                "P_Other1","P_Name","=",
                m_clsDbOperate.ToDbString(m_frmSellDef.cboPriceKind.Text.Trim()),"-1"));
            clsDetailEntity.OtherMoney1 = dbOther1 * double.Parse(m_frmSellDef.txtAmount.Text.Trim());

            double dbOther2;
            dbOther2 = double.Parse(m_clsDbOperate.GetFieldValue("Price",
                "P_Other2","P_Name","=",
                m_clsDbOperate.ToDbString(m_frmSellDef.cboPriceKind.Text.Trim()),"-1"));
            clsDetailEntity.OtherMoney2 = dbOther2 * double.Parse(m_frmSellDef.txtAmount.Text.Trim());

            clsDetailEntity.BrushFlag = 0;
            clsDetailEntity.NewFlag = true;
            // Kind 23 is one of the kinds summed by the monthly limit check in CheckText, so each
            // grant saved here counts toward later checks in the same month.
            clsDetailEntity.KindId = 23;
            clsDetailEntity.OperatorId = Bus.Entity.OperatorEntityCtr.CurOperator.Id;
            return clsDetailEntity;
        }

        /// <summary>
        /// Runs the whole grant: validate the amount, run CheckText, confirm with the user, read
        /// and match the card, build both entities, then insert and write the card in one
        /// transaction. On success it locks the form for printing only.
        /// </summary>
        protected override void btnWrite_Click(object sender, EventArgs e)
        {
            try
            {
                double dAmount;
                int ct;
                try
                {
                    dAmount = double.Parse(m_frmSellDef.txtAmount.Text.Trim());
                    // The divisibility check runs only when the CT value is not 1. A non-numeric
                    // amount or CT value is caught below and reported as a wrong amount.
                    if ((ct = int.Parse(m_frmSellDef.txtCT.Text)) != 1)
                    {
                        // Truncating the quotient tests whether the amount is a whole multiple of
                        // CT. For example, with CT 100, 300 passes (3 × 100 = 300) but 250 fails
                        // (2 × 100 = 200).
                        if ((int)(dAmount / ct) * ct != dAmount)
                        {
                            MessageBox.Show("有变比的表，购买量须整除变比，请重瓣输入。");
                            return;
                        }
                    }
                }
                catch
                {
                    MessageBox.Show("购买量不正确，请重新输入！");
                    return;
                }
                Bus.Entity.DetailEntity clsDetailEntity;
                clsDetailEntity = new Bus.Entity.DetailEntity();
                Bus.Entity.CardEntity clsCardEntity;
                clsCardEntity = new Bus.Entity.CardEntity();

                if (!(CheckText()))
                {
                    return;
                }
               
                if(MessageBox.Show(m_clsIniFile.ReadFile("frmSellDef","Message12").Trim()
                    + m_frmSellDef.cboAccountKind.Text.Trim() 
                    + "\r" 
                    + m_clsIniFile.ReadFile("frmSellDef","Message13").Trim(),"",
                    MessageBoxButtons.YesNo,MessageBoxIcon.Question) == DialogResult.No)
                {
                    return;
                }

                int iMeterKindId = int.Parse(m_clsDbOperate.GetFieldValue("AccountKind","AK_MeterId",
                    "AK_Name","=",m_clsDbOperate.ToDbString(m_frmSellDef.cboAccountKind.Text.Trim()),"-1"));
                Bus.Meter.Meter_Base clsMeterVariable = Bus.Meter.MeterFactoty.Create(iMeterKindId);


                int iMeterCardId = int.Parse(m_clsDbOperate.GetFieldValue("MeterKind",
                        "MK_SysId","MK_Id","=",iMeterKindId.ToString(),"-1"));
                Bus.Card.Card_Base clsCardVariable = Bus.Card.CardFactory.Create(iMeterCardId);
                // The meter kind's MK_SysId chooses the card reader class, and a failed read stops
                // before any database change.
                if (!clsCardVariable.ReadCardData(ref clsCardEntity))
                {
                    System.Windows.Forms.MessageBox.Show(
                        m_clsIniFile.ReadFile("frmSellDef","Message8").Trim(),"",
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Asterisk);	
                    return ;
                }

                if (clsCardEntity.m_iCardKind != (int)Bus.Entity.COM_CARD.PURSECARD)
                {
                    System.Windows.Forms.MessageBox.Show(
                        m_clsIniFile.ReadFile("frmSellDef","Message22").Trim(),"",
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Asterisk);	
                    return ;
                }

                int iUserId;
                // Finds the user whose enabled account has the card's meter number. If that user
                // is not the one on the form, the grant stops.
                iUserId = int.Parse(m_clsDbOperate.GetFieldValue(
                    new string[]{"Account"}, "AC_UserId",
                    new string[]{"AC_MeterNo","AC_Enabled"},
                    new string[]{"=","="}, 
                    new string[]{clsCardEntity.m_iMeterNo.ToString(),"1"},
                    new string[]{"and",""}, "-1"));
                if (iUserId != int.Parse(m_frmSellDef.txtUserId.Text.Trim()))
                {
                    System.Windows.Forms.MessageBox.Show(
                        m_clsIniFile.ReadFile("frmSellDef","Message23").Trim(),"",
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Asterisk);	
                    return ;
                }
                // Only the first row of the account list is compared with the card's meter number
                // and checked for a Tag of 1 below.
                if (int.Parse(m_frmSellDef.lstvAccount.Items[0].SubItems[2].Text.Trim()) != 
                    clsCardEntity.m_iMeterNo)
                {
                    System.Windows.Forms.MessageBox.Show(
                        m_clsIniFile.ReadFile("frmSellDef","Message34").Trim(),"",
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Asterisk);	
                    return ;
                }              
                if (int.Parse(m_frmSellDef.lstvAccount.Items[0].Tag.ToString().Trim()) == 1)
                {
                    System.Windows.Forms.MessageBox.Show(
                        m_clsIniFile.ReadFile("frmSellDef","Message25").Trim(),"",
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Asterisk);	
                    return ;
                }

                clsDetailEntity = GetDetailEntity();

                Bus.Entity.DetailEntity clsCardDetailEntity = new Bus.Entity.DetailEntity();
                // A second entity, built from the base values with the entered amount and money
                // added, carries the data the meter object puts on the card. clsDetailEntity stays
                // the record that is saved.
                clsCardDetailEntity = base.GetDetailEntity();
                clsCardDetailEntity.ChargeAmount += double.Parse(m_frmSellDef.txtAmount.Text.Trim());
                clsCardDetailEntity.ChargeMoney += double.Parse(m_frmSellDef.txtMoney.Text.Trim());
                clsCardDetailEntity.NewFlag = true;
                // The write goes ahead only when this entity's KindId is 16. Any other value stops
                // the grant before anything is saved or written.
                if (clsCardDetailEntity.KindId != 16)
                {
                    System.Windows.Forms.MessageBox.Show(
                        m_clsIniFile.ReadFile("frmSellDef", "Message61").Trim(), "",
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Asterisk);
                    return;
                }

                try
                {
                    Bus.Public.DBOper.Server.Transaction = Bus.Public.DBOper.Server.Conection.BeginTransaction();
                    // This replaces the entity read from the card. Its meter number is passed on,
                    // so the data written goes back to the same meter. It is built inside the
                    // transaction, as a meter may update the account meanwhile.
                    clsCardEntity = clsMeterVariable.GetCardEntity(m_frmSellDef, clsCardDetailEntity, clsCardEntity.m_iMeterNo);
                    Bus.Entity.DetailEntityCtr.Insert(clsDetailEntity);
                    Bus.Entity.OperatorEntityCtr.Insert(Bus.Entity.OperatorEntityCtr.CurOperator.Id, clsDetailEntity.KindId);
                    // Retries the card write until it succeeds or the user answers No. A No rolls
                    // back the inserted detail and operator rows, so no record is kept without a
                    // written card.
                    while (!(clsCardVariable.WriteCardData(clsCardEntity)))
                    {
                        if ( MessageBox.Show(m_clsIniFile.ReadFile("frmSellDef","Message39").Trim(),"",
                            MessageBoxButtons.YesNo,MessageBoxIcon.Asterisk) == DialogResult.No)
                        {
                            Bus.Public.DBOper.Server.Transaction.Rollback();
                            return;
                        }
                    }
                     // The commit comes only after the card write returns true. An exception from
                     // the insert or the write rolls back in the catch below.
                     Bus.Public.DBOper.Server.Transaction.Commit();
                }
                catch(Exception ex)
                {
                    MessageBox.Show(
                        ex.Message,"",MessageBoxButtons.OK,MessageBoxIcon.Error);
                    Bus.Public.DBOper.Server.Transaction.Rollback();
                    return ;
                }
                MessageBox.Show(
                    m_clsIniFile.ReadFile("frmSellDef","Message26").Trim(),"",
                    MessageBoxButtons.OK,MessageBoxIcon.Asterisk);
                // A differential backup is taken after each committed grant, but only when
                // DBOper.IsServer is set.
                if (DBOper.IsServer)
                {
                    m_clsDbOperate.BackupByDiff(DBOper.DatabaseName, DBOper.DiffBackupName);
                }
                // Writing and amount entry are disabled after a successful grant, so the same form
                // cannot grant again, and only printing stays available.
                m_frmSellDef.btnWrite.Enabled = false;
                m_frmSellDef.cboAccountKind.Enabled = false;
                m_frmSellDef.txtAmount.Enabled = false;
                m_frmSellDef.txtMoney.Enabled = false;
                m_frmSellDef.cboAmount.Enabled = false;
                m_frmSellDef.btnPrint.Enabled = true;
            }
            catch(Exception ex)
            {
                // The outer catch reports any error outside the transaction block, such as a
                // failed parse or lookup, and leaves the form as it was.
                MessageBox.Show(ex.Message,"",MessageBoxButtons.OK,MessageBoxIcon.Error);
            }
        }

    }
}
