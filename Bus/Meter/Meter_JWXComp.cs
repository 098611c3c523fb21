/*
 * Supplies the meter-specific behaviour for four forms: price definition, account kind definition,
 * gas or water sale, and card reading and writing. Label and message text comes from m_clsIniFile,
 * the two QE tier values go to and from m_clsCfgFile, and records come from m_clsDbOperate.
 * Account kinds whose AK_MeterId is in (71) supply the block number, system code and password used
 * later in the sale and card methods. GetAmount and GetMoney convert between money and tons over
 * three price tiers, counting the tons already bought before this sale. A block number from 1 to 3
 * selects which of m_clsMeterPara1, m_clsMeterPara2 or m_clsMeterPara3 a card operation writes or
 * reads.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using System.Data.Common;
using App.View;
using Bus.Public;
using Bus.Entity;

namespace Bus.Meter
{
    public sealed class Meter_JWXComp : Meter_Base
    {
        #region "价格档案"
        /// <summary> 设置价格档案窗体 </summary>
        public override void SetViewForm(frmPriceDef frmPriceDef)
        {
            // The level and date groups are hidden and the third tier's base, price and ton fields
            // are shown. The form then offers three prices and two tier limits, which CheckText
            // and the sale methods read as txtTon1, txtTon2 and txtPrice1 to txtPrice3.
            frmPriceDef.grpEleLevel.Visible = false;
            frmPriceDef.grpDate.Visible = false;
            frmPriceDef.grpPrice2.Visible = true;
            frmPriceDef.txtBase3.Visible = true;
            frmPriceDef.lblBase3.Visible = true;
            frmPriceDef.lblBaseUnits3.Visible = true;
            frmPriceDef.txtPrice3.Visible = true;
            frmPriceDef.lblPrice3.Visible = true;
            frmPriceDef.lblPriceUnits3.Visible = true;
            frmPriceDef.txtTon2.Visible = true;
            frmPriceDef.lblTon2.Visible = true;
            frmPriceDef.lblTonUnits2.Visible = true;

            // Price, base and other-charge labels all take the Units12 text, while the two ton
            // labels take Units2. Each value is trimmed so that stray spaces in the ini entry do
            // not show in the label.
            frmPriceDef.lblPriceUnits2.Text = m_clsIniFile.ReadFile("Units", "Units12").Trim();
            frmPriceDef.lblPriceUnits3.Text = m_clsIniFile.ReadFile("Units", "Units12").Trim();
            frmPriceDef.lblOtherUnits1.Text = m_clsIniFile.ReadFile("Units", "Units12").Trim();
            frmPriceDef.lblOtherUnits2.Text = m_clsIniFile.ReadFile("Units", "Units12").Trim();
            frmPriceDef.lblTonUnits1.Text = m_clsIniFile.ReadFile("Units", "Units2").Trim();
            frmPriceDef.lblBaseUnits2.Text = m_clsIniFile.ReadFile("Units", "Units12").Trim();
            frmPriceDef.lblTonUnits2.Text = m_clsIniFile.ReadFile("Units", "Units2").Trim();
            frmPriceDef.lblBaseUnits3.Text = m_clsIniFile.ReadFile("Units", "Units12").Trim();
            frmPriceDef.lblPriceUnits1.Text = m_clsIniFile.ReadFile("Units", "Units12").Trim();
            frmPriceDef.lblBaseUnits1.Text = m_clsIniFile.ReadFile("Units", "Units12").Trim();

            // Only vertical positions change and each control keeps its X. grpPrice2 moves to y
            // 300 and loses 150 pixels of height, and both buttons move to y 460 below it.
            frmPriceDef.grpPrice1.Location = new Point(frmPriceDef.grpPrice1.Location.X, 50);
            frmPriceDef.grpPrice2.Location = new Point(frmPriceDef.grpPrice2.Location.X, 300);
            frmPriceDef.grpPrice2.Height = frmPriceDef.grpPrice2.Height - 150;
            frmPriceDef.btnOk.Location = new Point(frmPriceDef.btnOk.Location.X, 460);
            frmPriceDef.btnCancel.Location = new Point(frmPriceDef.btnCancel.Location.X, 460);
            frmPriceDef.lblPriceLen.Visible = false;
            frmPriceDef.cboPriceLen.Visible = false;
            // The price-length choice is hidden from the user, but index 2 is still selected, so
            // anything that reads cboPriceLen later sees that fixed entry.
            frmPriceDef.cboPriceLen.SelectedIndex = 2;
            // Both tier fields are filled from the QE section of the config file, falling back to
            // 180 and 240 when a key is absent. CheckText writes the same keys back, so the last
            // saved values reappear the next time the form opens.
            frmPriceDef.txt1J.Text = m_clsCfgFile.ReadFile("QE", "1Jie", "180").Trim();
            frmPriceDef.txt2J.Text = m_clsCfgFile.ReadFile("QE", "2Jie", "240").Trim();
        }

        /// <summary> 检查用户输入 </summary>
        public override bool CheckText(frmPriceDef frmPriceDef)
        {
            // Every parse in this method sits inside this try. Empty or non-numeric text in any
            // price or ton box therefore ends in the generic message of the catch and a false
            // result, rather than an exception reaching the caller.
            try
            {
                // Price 1 is capped at 999.99. The message text comes from the ini file with the
                // limit appended, so 1000 is refused and 999.99 passes.
                if (double.Parse(frmPriceDef.txtPrice1.Text) > 999.99)
                {
                    MessageBox.Show(m_clsIniFile.ReadFile("frmPriceDef", "Message5") + "999.99", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return false;
                }

                // The tier limits and the three prices are parsed once here. The later order check
                // parses the two ton boxes again from their text.
                double dou1JieT, dou2JieT, douP2, douP3, douP1;
                dou1JieT = double.Parse(frmPriceDef.txtTon1.Text);    
                dou2JieT = double.Parse(frmPriceDef.txtTon2.Text);    
                douP2 = double.Parse(frmPriceDef.txtPrice2.Text);     
                douP3 = double.Parse(frmPriceDef.txtPrice3.Text);   
                douP1 = double.Parse(frmPriceDef.txtPrice1.Text);     
  
                if (dou1JieT < 0 || dou2JieT < 0)
                {
                    MessageBox.Show("阶限额不能小于0吨", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return false;
                }

                // The tier rules apply only when some limit is set. Both at zero means flat
                // pricing, which GetAmount and GetMoney handle with price 1 alone. One zero and
                // one non-zero limit, such as 180 and 0, is refused.
                if ((dou1JieT + dou2JieT) > 0)
                {
                    if (dou1JieT == 0 || dou2JieT == 0)
                    {
                        MessageBox.Show("阶限额要么都为0吨，要么都不为0吨，请重新设置阶量。", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        return false;
                    }

                    // With tiers active, prices 2 and 3 must be above zero, because GetAmount
                    // divides the money by them to find tier 2 and tier 3 tons.
                    if (douP2 <= 0 || douP3 <= 0)
                    {
                        MessageBox.Show("二阶，三阶价格必须大于0，请重新设置价格。", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        return false;
                    }
                }

                //增加JWX参数
                m_clsCfgFile.WriteFile("QE", "1Jie", frmPriceDef.txt1J.Text);
                m_clsCfgFile.WriteFile("QE", "2Jie", frmPriceDef.txt2J.Text);

                // The tier 2 limit may not be below the tier 1 limit: 180 and 240 pass, while 240
                // and 180 are refused. The comparison runs only when both boxes hold text after
                // trimming.
                if (frmPriceDef.txtTon1.Text.Trim().Length != 0 && frmPriceDef.txtTon2.Text.Trim().Length != 0)
                {
                    if (double.Parse(frmPriceDef.txtTon1.Text) > double.Parse(frmPriceDef.txtTon2.Text))
                    {
                        MessageBox.Show("二阶用量不能大于三阶用量。");
                        return false;
                    }
                }

                // Reached only after every check above has passed.
                return true;
            }
            catch
            {
                // Any exception from a parse above lands here and is reported with one fixed
                // message, whichever box caused it.
                MessageBox.Show("价格设置有误，请重新设置。");
                return false;
            }
        }

        /// <summary> 格式化实体 </summary>
        public override void FormatEntity(ref PriceEntity clsPrice)
        {
            // Each value is rounded to two decimals by formatting with F2 and parsing the text
            // back, so 3.14159 becomes 3.14. The changes reach the caller through the ref
            // parameter.
            clsPrice.Base1 = double.Parse(clsPrice.Base1.ToString("F2"));
            clsPrice.Other1 = double.Parse(clsPrice.Other1.ToString("F2"));
            clsPrice.Other2 = double.Parse(clsPrice.Other2.ToString("F2"));
            clsPrice.Price1 = double.Parse(clsPrice.Price1.ToString("F2"));
        }

        /// <summary> 检查用户输入 </summary>
        public override bool CheckInputKey(frmPriceDef frmPriceDef, TextBox txtTextBox)
        {
            // Boxes are matched by Name, not by reference. For the base box and the two
            // other-charge boxes, CheckBit is called with 2, and a true from it makes the method
            // return false. Any other box, or a false from CheckBit, returns true, and CheckBit is
            // not called at all for boxes whose name does not match.
            if (frmPriceDef.txtBase1.Name == txtTextBox.Name && CheckBit(txtTextBox, 2))
            {
                return false;
            }
            else if (frmPriceDef.txtOther1.Name == txtTextBox.Name && CheckBit(txtTextBox, 2))
            {
                return false;
            }
            else if (frmPriceDef.txtOther2.Name == txtTextBox.Name && CheckBit(txtTextBox, 2))
            {
                return false;
            }
            return true;
        }
        #endregion

        #region "账户档案"
        /// <summary> 设置账户档案窗体元素 </summary>
        public override void SetViewForm(frmAccountDef frmAccountDef)
        {
            // The base layout is applied first. The meter number list and the block list are then
            // rebuilt from scratch, with the block list holding the ini entries Num1 to Num3 in
            // order, so that list indices 0 to 2 stand for blocks 1 to 3 as CheckText stores them.
            base.SetViewForm(frmAccountDef);
            frmAccountDef.cboMeterNum.Items.Clear();
            frmAccountDef.cboBlock.Items.Clear();
            frmAccountDef.cboBlock.Items.Add(m_clsIniFile.ReadFile("Block", "Num1").Trim());
            frmAccountDef.cboBlock.Items.Add(m_clsIniFile.ReadFile("Block", "Num2").Trim());
            frmAccountDef.cboBlock.Items.Add(m_clsIniFile.ReadFile("Block", "Num3").Trim());
            // Only the first AccountKind row with AK_MeterId in (71), in AK_Id order, is read. Its
            // password is shown zero-padded to eight digits and masked, and its code padded to
            // four digits; for example, 1234 shows as 00001234 and 81 as 0081.
            using (DbDataReader reader = m_clsDbOperate.GetRecord("AccountKind", "*", "AK_MeterId", " in ", "(71)", "order by AK_Id"))
            {
                if (reader.Read())
                {
                    frmAccountDef.txtSysPsw.Text = ((int)reader["AK_SysPsw"]).ToString("D8").Trim();
                    frmAccountDef.txtSysPsw.PasswordChar = char.Parse("*");
                    frmAccountDef.txtSysPsw.Enabled = false;
                    frmAccountDef.txtSysCode.Text = ((int)reader["AK_SysCode"]).ToString("D4").Trim();
                    frmAccountDef.txtSysCode.Enabled = false;
                }
                else
                {
                    // With no type 71 kind on file yet, a default password and code are offered
                    // and left editable.
                    frmAccountDef.txtSysPsw.Text = "87654321";
                    // A null PasswordChar turns masking off in WinForms, so the default password
                    // is shown in clear while it is still editable.
                    frmAccountDef.txtSysPsw.PasswordChar = char.Parse("\0");
                    frmAccountDef.txtSysPsw.Enabled = true;
                    frmAccountDef.txtSysCode.Text = "81";
                }
            }
            // A kind id not yet on file is treated as a new kind: its block can be chosen, the
            // limit starts at 6000, and the name copies the meter kind text. An existing kind
            // keeps its block locked, because the block decides which card area its sales write.
            if (m_clsDbOperate.CheckRecord("AccountKind", "AK_Id", "=", frmAccountDef.txtId.Text.Trim()) != true)
            {
                frmAccountDef.cboBlock.Enabled = true;
                frmAccountDef.txtLimitAmount.Text = "6000";
                frmAccountDef.txtName.Text = frmAccountDef.cboMeterKind.Text.Trim();
            }
            else
            {
                frmAccountDef.cboBlock.Enabled = false;
            }
            // The limit, stored, weak, overflat and strong labels all use the Units2 text. Every
            // field except overflat and level is left editable.
            frmAccountDef.lblLimitAmountUnits.Text = m_clsIniFile.ReadFile("Units", "Units2");
            frmAccountDef.txtLimitAmount.Enabled = true;
            frmAccountDef.lblStoredAmountUnits.Text = m_clsIniFile.ReadFile("Units", "Units2");
            frmAccountDef.txtStoredAmount.Enabled = true;
            frmAccountDef.lblWeakPromptUnits.Text = m_clsIniFile.ReadFile("Units", "Units2");
            frmAccountDef.txtWeakPrompt.Enabled = true;
            frmAccountDef.lblOverFlatUnits.Text = m_clsIniFile.ReadFile("Units", "Units2");
            // txtOverFlat is masked with '0' characters and txtEleLevel with '-', and both are
            // disabled, so each shows a fixed pattern rather than its value.
            frmAccountDef.txtOverFlat.PasswordChar = char.Parse("0");
            frmAccountDef.txtOverFlat.Enabled = false;
            frmAccountDef.lblStrongPromptUnits.Text = m_clsIniFile.ReadFile("Units", "Units2");
            frmAccountDef.txtStrongPrompt.Enabled = true;
            frmAccountDef.lblEleLevelUnits.Text = "";
            frmAccountDef.txtEleLevel.PasswordChar = char.Parse("-");
            frmAccountDef.txtEleLevel.Enabled = false;
            // The maximum-amount label, unit label and box are all hidden for this meter.
            frmAccountDef.lblMaxAmount.Visible = false;
            frmAccountDef.lblMaxAmountUnits.Visible = false;
            frmAccountDef.txtMaxAmount.Visible = false;
            // txtSysCode stays locked with the password while a type 71 kind shares them.
            frmAccountDef.txtSysCode.Enabled = frmAccountDef.txtSysPsw.Enabled;
            // The meter number list, which was emptied above, is hidden together with its label.
            frmAccountDef.cboMeterNum.Visible = false;
            frmAccountDef.lblMeterNum.Visible = false;
        }

        /// <summary> 检查窗体文本内容 </summary>
        public override bool CheckText(frmAccountDef frmAccountDef)
        {
            // These arrays build a second query on AccountKind: AK_MeterId in (71) and AK_Block
            // equal to the chosen block. Entries pair up by index across the arrays, and the empty
            // last entry of strJoin ends the chain. List index 0 becomes block "1".
            string[] strColumn = new string[1];
            strColumn[0] = "AccountKind";
            string[] strOtherColumn = new string[2];
            strOtherColumn[0] = "AK_MeterId";
            strOtherColumn[1] = "AK_Block";
            string[] strOtherInfo = new string[2];
            strOtherInfo[0] = "(71)";
            strOtherInfo[1] = (frmAccountDef.cboBlock.SelectedIndex + 1).ToString();
            string[] strJoin = new string[2];
            strJoin[0] = "and";
            strJoin[1] = "";
            string[] strCompare = new string[2];
            strCompare[0] = " in ";
            strCompare[1] = "=";
            // A new kind is refused when another kind for meter id 71 already uses the same block,
            // so that each of blocks 1 to 3 holds at most one such kind. Editing an existing id
            // skips this check.
            if ((m_clsDbOperate.CheckRecord("AccountKind", "AK_Id", "=", frmAccountDef.txtId.Text.Trim()) == false) && 
                    (m_clsDbOperate.CheckRecord(strColumn, strOtherColumn, strCompare, strOtherInfo, strJoin)))
            {
                MessageBox.Show(m_clsIniFile.ReadFile("frmAccountDef", "Message15"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }     
            // The checks run in order and the first failure returns false: limit and stored amount
            // up to 6500, and weak, strong and overflat prompts up to 25. These parses are not
            // inside a try, so non-numeric text throws out of this method.
            if (double.Parse(frmAccountDef.txtLimitAmount.Text) > 6500)
            {
                MessageBox.Show(m_clsIniFile.ReadFile("frmAccountDef", "Message5") + "6500", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            if (double.Parse(frmAccountDef.txtStoredAmount.Text) > 6500)
            {
                MessageBox.Show(m_clsIniFile.ReadFile("frmAccountDef", "Message6") + "6500", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            if (double.Parse(frmAccountDef.txtWeakPrompt.Text) > 25)
            {
                MessageBox.Show(m_clsIniFile.ReadFile("frmAccountDef", "Message7") + "25", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            if (double.Parse(frmAccountDef.txtStrongPrompt.Text) > 25)
            {
                MessageBox.Show(m_clsIniFile.ReadFile("frmAccountDef", "Message9") + "25", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            if (double.Parse(frmAccountDef.txtOverFlat.Text) > 25)
            {
                MessageBox.Show(m_clsIniFile.ReadFile("frmAccountDef", "Message8") + "25", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            // The system code must be present and no more than 255, so 0081 passes and 300 is
            // refused.
            if (frmAccountDef.txtSysCode.Text.Length <= 0)
            {
                MessageBox.Show(m_clsIniFile.ReadFile("frmAccountDef", "Message11"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            if (int.Parse(frmAccountDef.txtSysCode.Text) > 255)
            {
                MessageBox.Show(m_clsIniFile.ReadFile("frmAccountDef", "Message12") + "255", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            // The password must be exactly eight characters. Characters are counted, not digits,
            // and the D8 padding in SetViewForm always yields that length.
            if (frmAccountDef.txtSysPsw.Text.Length <= 0)
            {
                MessageBox.Show(m_clsIniFile.ReadFile("frmAccountDef", "Message13"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            if (frmAccountDef.txtSysPsw.Text.Length != 8)
            {
                MessageBox.Show(m_clsIniFile.ReadFile("frmAccountDef", "Message14"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            return true;
        }

        /// <summary> 格式窗体文件内容 </summary>
        public override void FormatEntity(ref AccountKindEntity clsAccountKind)
        {
            // The four amounts are rounded to one decimal through F1 and OverFlat to a whole
            // number through F0, so 12.34 becomes 12.3 and 7.6 becomes 8.
            clsAccountKind.LimitAmount = double.Parse(clsAccountKind.LimitAmount.ToString("F1"));
            clsAccountKind.StoredAmount = double.Parse(clsAccountKind.StoredAmount.ToString("F1"));
            clsAccountKind.WeakPrompt = double.Parse(clsAccountKind.WeakPrompt.ToString("F1"));
            clsAccountKind.StrongPrompt = double.Parse(clsAccountKind.StrongPrompt.ToString("F1"));
            clsAccountKind.OverFlat = double.Parse(clsAccountKind.OverFlat.ToString("F0"));
        }

        /// <summary> 检查用户输入 </summary>
        public override bool CheckInputKey(frmAccountDef frmAccountDef, TextBox txtTextBox)
        {
            // This uses the same name match as the price version, with CheckBit given 1 for the
            // limit, stored, weak and strong boxes. Any other box, including txtOverFlat, returns
            // true.
            if (frmAccountDef.txtLimitAmount.Name == txtTextBox.Name && CheckBit(txtTextBox, 1))
            {
                return false;
            }
            else if (frmAccountDef.txtStoredAmount.Name == txtTextBox.Name && CheckBit(txtTextBox, 1))
            {
                return false;
            }
            else if (frmAccountDef.txtWeakPrompt.Name == txtTextBox.Name && CheckBit(txtTextBox, 1))
            {
                return false;
            }
            else if (frmAccountDef.txtStrongPrompt.Name == txtTextBox.Name && CheckBit(txtTextBox, 1))
            {
                return false;
            }
            return true;
        }
        #endregion

        #region "新售气"
        /// <summary> 设置售气窗体 </summary>
        public override void SetFormView(frmSellDef frmSellDef)
        {
            // ListView.Clear removes columns as well as items, so the eight columns are added
            // again on every call. They must stay in the same order as the sub-items added for the
            // row below.
            base.SetFormView(frmSellDef);
            frmSellDef.lstvAccount.Clear();
            frmSellDef.chkStoredAmount.Enabled = true;
            // The user id text must parse as an integer or this throws. The kind id is resolved
            // from the name selected in the combo.
            int iUserId = int.Parse(frmSellDef.txtUserId.Text.Trim());
            int iAccKindId = AccountKindEntityCtr.NameToId(frmSellDef.cboAccountKind.Text.Trim());
            // Headers come from the Account section of the ini file, with the Units2 unit appended
            // to the card-leave and leave-amount columns. The numbers are the column widths in
            // pixels.
            frmSellDef.lstvAccount.Columns.Add(m_clsIniFile.ReadFile("Account", "AC_BrushFlag").Trim(), 80);
            frmSellDef.lstvAccount.Columns.Add(m_clsIniFile.ReadFile("Account", "AC_CardLeave").Trim() + m_clsIniFile.ReadFile("Units", "Units2").Trim(), 130);
            frmSellDef.lstvAccount.Columns.Add(m_clsIniFile.ReadFile("Account", "AC_MeterNo").Trim(), 100);
            frmSellDef.lstvAccount.Columns.Add(m_clsIniFile.ReadFile("Account", "AC_LeaveAmount").Trim() + m_clsIniFile.ReadFile("Units", "Units2").Trim(), 150);
            frmSellDef.lstvAccount.Columns.Add(m_clsIniFile.ReadFile("Account", "AC_MotStatus").Trim(), 80);
            frmSellDef.lstvAccount.Columns.Add(m_clsIniFile.ReadFile("Account", "AC_OverFlat").Trim(), 80);
            frmSellDef.lstvAccount.Columns.Add(m_clsIniFile.ReadFile("Account", "AC_Electric").Trim(), 80);
            frmSellDef.lstvAccount.Columns.Add(m_clsIniFile.ReadFile("Account", "AC_StallStatus").Trim(), 80);
            // The query joins UserInfo, Account and Price on U_Id = AC_UserId and AC_PriceId =
            // P_Id, then filters on P_AccKindId = kind, U_Id = user and AC_Enabled = 1. Values sit
            // at the same index as their columns, and the first two values name columns, which is
            // what joins the tables.
            string[] strSelect = new string[] { "*" };
            string[] strTable = new string[] { "UserInfo", "Account", "Price" };
            string[] strColumn = new string[] { "U_Id", "AC_PriceId", "P_AccKindId", "U_Id", "AC_Enabled" };
            string[] strValue = new string[] { "AC_UserId", "P_Id", iAccKindId.ToString(), iUserId.ToString(), "1" };
            string[] strJoin = new string[] { "and", "and", "and", "and", "" };
            string[] strCompare = new string[] { "=", "=", "=", "=", "=" };
            string strOrderby = "order by U_Id";

            using (DbDataReader reader = m_clsDbOperate.GetRecord(strTable, strSelect, strColumn, strCompare, strValue, strJoin, strOrderby))
            {
                // Only the first matching account is listed. The raw brush flag is kept in Tag,
                // card leave is shown as a whole number, the meter number is padded to seven
                // digits (123 becomes 0000123), and the leave amount is shown to one decimal. The
                // status columns go through AccountEntityCtr name lookups.
                if (reader.Read())
                {
                    ListViewItem lstvItem = frmSellDef.lstvAccount.Items.Add(AccountEntityCtr.BrushFlagToName((int)reader["AC_BrushFlag"]).Trim());
                    lstvItem.Tag = (int)reader["AC_BrushFlag"];
                    lstvItem.SubItems.Add(double.Parse(reader["AC_CardLeave"].ToString().Trim()).ToString("F0").Trim());
                    lstvItem.SubItems.Add(int.Parse(reader["AC_MeterNo"].ToString().Trim()).ToString("D7").Trim());
                    lstvItem.SubItems.Add(double.Parse(reader["AC_LeaveAmount"].ToString().Trim()).ToString("F1").Trim());
                    lstvItem.SubItems.Add(AccountEntityCtr.MotStatusToName((int)reader["AC_MotStatus"]).Trim());
                    lstvItem.SubItems.Add(AccountEntityCtr.OverFlatToName((int)reader["AC_OverFlat"]).Trim());
                    lstvItem.SubItems.Add(AccountEntityCtr.ElectricToName((int)reader["AC_Electric"]).Trim());
                    lstvItem.SubItems.Add(AccountEntityCtr.MotFlagToName((int)reader["AC_OtherFlag"]).Trim());
                }
            }
            // The last and current balance fields are shown, and the amount is typed into
            // txtAmount, in Units2 units, because the amount combo is hidden.
            frmSellDef.lblLastBalance.Visible = true;
            frmSellDef.lblBalance.Visible = true;
            frmSellDef.txtLastBalance.Visible = true;
            frmSellDef.txtBalance.Visible = true;
            frmSellDef.txtAmount.Visible = true;
            frmSellDef.txtAmount.Enabled = true;
            frmSellDef.txtMoney.Enabled = true;
            frmSellDef.cboAmount.Visible = false;
            frmSellDef.lblAmountUnits.Text = m_clsIniFile.ReadFile("Units", "Units2");
        }

        /// <summary> 计算公斤数 </summary>
        public override double GetAmount(frmSellDef frmSellDef, double dou1JieT, double dou2JieT, double douPrev, double douMoney, double douP1, double douP2, double douP3, out double douYe)
        {
            
            // Converts money into whole tons across three tiers. It takes the prior cumulative
            // tons douPrev, the limits dou1JieT and dou2JieT, and prices douP1 to douP3. douYe
            // returns the money left after paying for the whole tons, and each tier's tons start
            // at zero so that unused tiers cost nothing.
            double douMoney1, douMoney2, douMoney3, douTonT1, douTonT2, douTonT3, douCost;
            douMoney1 = 0;
            douMoney2 = 0;
            douMoney3 = 0;
            douTonT1 = 0;
            douTonT2 = 0;
            douTonT3 = 0;
            douCost = 0;

            // With both limits at zero, only price 1 applies: money 10 at price 3 buys floor(3.33)
            // = 3 tons, costs 9 and leaves 1 in douYe. The total label is not updated on this
            // path.
            if (dou1JieT == 0 && dou2JieT == 0)
            {
                douCost = (douP1 * Math.Floor(douMoney / douP1));
                douYe = douMoney - douCost;
                return Math.Floor(douMoney / douP1);
            }

            // This is the tier 1 only case. Prior 100, money 50 and price 2 give 100 + 25 = 125,
            // within a limit of 180, so 25 tons are bought. The quotient is cast to int, which
            // drops any fraction.
            if (douPrev + (douMoney / douP1) <= dou1JieT)
            {
                douTonT1 = (int)double.Parse((((douMoney * 100) / (douP1 * 100))).ToString());
            }
            else if (douMoney <= Math.Max(dou1JieT - douPrev, 0) * douP1 + (dou2JieT - Math.Max(douPrev, dou1JieT)) * douP2)
            {
                // The money stays within tier 2 while it does not pay for tiers 1 and 2 at their
                // own prices up to the tier 2 limit.
                if (douPrev >= dou1JieT)
                {
                    // Prior usage is already past limit 1, so all the money buys tier 2 tons at
                    // price 2, with the fraction dropped.
                    douTonT2 = (int)double.Parse(((douMoney * 100) / (douP2 * 100)).ToString());
                }
                else
                {
                    // Starting inside tier 1, the rest of tier 1 is taken first and the money left
                    // over buys tier 2. With limits 180 and 240, prior 170, money 50 and prices 2
                    // and 3, this gives 10 tons for 20, then (50 - 20) / 3 = 10 tons.
                    douTonT1 = dou1JieT - douPrev;
                    douTonT2 = (int)double.Parse(((douMoney - (douTonT1 * douP1)) / douP2).ToString());
                }
            }
            else
            {
                // The money goes beyond what the tier 2 limit can absorb. Tiers still open after
                // prior usage are filled to their limits, and the remainder is bought at price 3.
                if (douPrev >= dou2JieT)
                {
                    douTonT3 = (int)double.Parse((douMoney / douP3).ToString());
                }
                else if (douPrev >= dou1JieT)
                {
                    douTonT2 = dou2JieT - douPrev;
                    douTonT3 = (int)double.Parse(((douMoney - (douTonT2 * douP2)) / douP3).ToString());
                }
                else
                {
                    // Example with limits 180 and 240, prior 100, money 500 and prices 2, 3 and 5:
                    // tier 1 takes 80 tons for 160, tier 2 takes 60 tons for 180, and (500 - 160 -
                    // 180) / 5 = 32 tons fall in tier 3, 172 tons in all.
                    douTonT1 = dou1JieT - douPrev;
                    douTonT2 = dou2JieT - dou1JieT;
                    douTonT3 = (int)double.Parse(((douMoney - (douTonT1 * douP1) - (douTonT2 * douP2)) / douP3).ToString());
                }
            }
            // The cost is recomputed from the whole tons chosen, so douYe holds only the money of
            // the dropped fractions. Both examples above leave 0.
            douMoney1 = douTonT1 * douP1;
            douMoney2 = douTonT2 * douP2;
            douMoney3 = douTonT3 * douP3;
            douCost = douMoney1 + douMoney2 + douMoney3;

            double dTon = douTonT1 + douTonT2 + douTonT3;

            // The label reports this year's tons including this purchase and warns once a limit is
            // passed. Prior 170 plus 20 makes 190, which is past 180 but not 240, so the tier 1
            // warning is added. The 272 from the third example gets the tier 2 warning.
            string strTotalCc = "今年累积购水共" + (douPrev + douTonT1 + douTonT2 + douTonT3).ToString("F0") + "吨";
            if ((douPrev + dTon) > dou1JieT && (douPrev + dTon) <= dou2JieT)
            {
                strTotalCc = strTotalCc + "，已超1阶(" + dou1JieT.ToString("F0") + ")水量，建议少购水。";
            }
            else if ((douPrev + dTon) > dou2JieT)
            {
                strTotalCc = strTotalCc + "，已超2阶(" + dou2JieT.ToString("F0") + ")水量，建议少购水。";
            }
            else
            {
                strTotalCc = strTotalCc + "。";
            }
            frmSellDef.lblTotalChargeCount.Text = strTotalCc;
            douYe = douMoney - douCost;
            return dTon;
        }

        /// <summary> 计算金额 </summary>
        public override double GetMoney(frmSellDef frmSellDef, double dou1JieT, double dou2JieT, double douPrev, double douBuy, double douP1, double douP2, double douP3)
        {
            // Works the other way from GetAmount: it splits a quantity of tons, douBuy, over the
            // tiers starting from prior usage douPrev and prices each part. Nothing is rounded to
            // whole tons here.
            double douMoney, douMoney1, douMoney2, douMoney3, douTonT1, douTonT2, douTonT3;

            douMoney = 0;
            douMoney1 = 0;
            douMoney2 = 0;
            douMoney3 = 0;
            douTonT1 = 0;
            douTonT2 = 0;
            douTonT3 = 0;

            // When both limits are zero, pricing is flat at tons times price 1, and the total
            // label is left as it was.
            if (dou1JieT == 0 && dou2JieT == 0)
            {
                douMoney = douP1 * douBuy;
                return douMoney;
            }

            // Example with limits 180 and 240, prior 170 and buy 20: 190 is within 240 and prior
            // is below 180, so 10 tons go at price 1 and 10 at price 2. With prices 2 and 3 that
            // costs 20 + 30 = 50, the same pair GetAmount produces for money 50.
            if (douPrev + douBuy <= dou1JieT)
            {
                douTonT1 = douBuy;
            }
            else if (douPrev + douBuy <= dou2JieT)
            {
                if (douPrev >= dou1JieT)
                {
                    douTonT2 = douBuy;
                }
                else
                {
                    douTonT1 = dou1JieT - douPrev;
                    douTonT2 = (douPrev + douBuy) - dou1JieT;
                }
            }
            else
            {
                // The total goes past the tier 2 limit. With prior 200, buy 50 and limits 180 and
                // 240, prior is already past 180, so tier 2 takes 40 tons and tier 3 takes 10.
                if (douPrev >= dou2JieT)
                {
                    douTonT3 = douBuy;
                }
                else if (douPrev >= dou1JieT)
                {
                    douTonT2 = dou2JieT - douPrev;
                    douTonT3 = douBuy - douTonT2;
                }
                else
                {
                    douTonT1 = dou1JieT - douPrev;
                    douTonT2 = dou2JieT - dou1JieT;
                    douTonT3 = douBuy - douTonT2 - douTonT1;
                }
            }
            douMoney1 = douTonT1 * douP1;
            douMoney2 = douTonT2 * douP2;
            douMoney3 = douTonT3 * douP3;
            douMoney = douMoney1 + douMoney2 + douMoney3;

            // The same label logic as in GetAmount, applied to prior usage plus douBuy.
            string strTotalCc = "今年累积购水共" + (douPrev + douBuy).ToString("F0") + "吨";
            if ((douPrev + douBuy) > dou1JieT && (douPrev + douBuy) <= dou2JieT)
            {
                strTotalCc = strTotalCc + "，已超1阶(" + dou1JieT.ToString("F0") + ")水量，建议少购水。";
            }
            else if ((douPrev + douBuy) > dou2JieT)
            {
                strTotalCc = strTotalCc + "，已超2阶(" + dou2JieT.ToString("F0") + ")水量，建议少购水。";
            }
            else
            {
                strTotalCc = strTotalCc + "。";
            }
            frmSellDef.lblTotalChargeCount.Text = strTotalCc;
            return douMoney;
        }

        /// <summary> 检查新表卡 </summary>
        public override bool CheckNewCard(frmSellDef frmSellDef, CardEntity clsCardEntity)
        {
            // The join adds AccountKind, so only this user's enabled accounts whose kind has
            // AK_MeterId in (71) match. AC_MeterNo is the column read back for a purse card.
            int iUserId = int.Parse(frmSellDef.txtUserId.Text.Trim());
            string strReturn = "AC_MeterNo";
            string[] strTable = new string[] { "UserInfo", "Account", "Price", "AccountKind" };
            string[] strColumn = new string[] { "U_Id", "AC_PriceId", "P_AccKindId", "AK_MeterId", "U_Id", "AC_Enabled" };
            string[] strValue = new string[] { "AC_UserId", "P_Id", "AK_Id", "(71)", iUserId.ToString(), "1" };
            string[] strCompare = new string[] { "=", "=", "=", " in ", "=", "=" };
            string[] strJoin = new string[] { "and", "and", "and", "and", "and", "" };

            // A build card is accepted only while the user has no such account yet. A purse card
            // is accepted only when its meter number equals the stored AC_MeterNo. Any other card
            // kind returns false.
            if (clsCardEntity.m_iCardKind == (int)COM_CARD.BUILDCARD)
            {
                if (m_clsDbOperate.CheckRecord(strTable, strColumn, strCompare, strValue, strJoin))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else if (clsCardEntity.m_iCardKind == (int)COM_CARD.PURSECARD)
            {
                // "-1" is passed as the lookup's last argument. If that text comes back, the
                // card's meter number is compared with -1.
                if (clsCardEntity.m_iMeterNo != int.Parse(m_clsDbOperate.GetFieldValue(strTable, strReturn, strColumn, strCompare, strValue, strJoin, "-1")))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary> 检查窗体文本内容 </summary>
        public override bool CheckText(frmSellDef frmSellDef)
        {
            // iLenI stays 0, so a comma or point is refused anywhere except in the last position
            // of the trimmed text. "12.5" has its point at index 2, below 3, and is refused, while
            // "12." passes, so amounts are in practice whole numbers.
            int iLenI = 0, iLen = frmSellDef.txtAmount.Text.Trim().Length;

            if (frmSellDef.txtAmount.Text.IndexOf(',') < (iLen - iLenI - 1) && frmSellDef.txtAmount.Text.IndexOf(',') >= 0)
            {
                MessageBox.Show(m_clsIniFile.ReadFile("frmSellDef", "Message15"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            if (frmSellDef.txtAmount.Text.IndexOf('.') < (iLen - iLenI - 1) && frmSellDef.txtAmount.Text.IndexOf('.') >= 0)
            {
                MessageBox.Show(m_clsIniFile.ReadFile("frmSellDef", "Message15"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }

            // The purchase limit is looked up by kind name. An amount above it is refused with the
            // limit appended to the message, so 6500 is refused against a limit of 6000.
            double dLimitAmount = double.Parse(m_clsDbOperate.GetFieldValue("AccountKind", "AK_LimitAmount", "AK_Name", "=", m_clsDbOperate.ToDbString(frmSellDef.cboAccountKind.Text.Trim()), "-1").Trim());
            if (double.Parse(frmSellDef.txtAmount.Text.Trim()) > dLimitAmount)
            {
                MessageBox.Show(m_clsIniFile.ReadFile("frmSellDef", "Message19") + dLimitAmount.ToString(), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }

            return true;
        }

        /// <summary> 获得表卡实体 </summary>
        public override CardEntity GetCardEntity(frmSellDef frmSellDef, DetailEntity clsDetailEntity, int iMeterNo)
        {
            // The sale card is a purse card carrying the meter number passed in. Its block, code
            // and password come from the AccountKind row named in the combo, each fetched by its
            // own lookup.
            CardEntity clsCardEntity = new CardEntity();
            clsCardEntity.m_iMeterNo = iMeterNo;
            clsCardEntity.m_iCardKind = (int)COM_CARD.PURSECARD;
            clsCardEntity.m_iOperateBlock = int.Parse(m_clsDbOperate.GetFieldValue("AccountKind", "AK_Block", "AK_Name", "=", m_clsDbOperate.ToDbString(frmSellDef.cboAccountKind.Text.Trim()), "-1").Trim());
            clsCardEntity.m_clsSystemPara.m_iSysCode = int.Parse(m_clsDbOperate.GetFieldValue("AccountKind", "AK_SysCode", "AK_Name", "=", m_clsDbOperate.ToDbString(frmSellDef.cboAccountKind.Text.Trim()), "-1").Trim());
            clsCardEntity.m_clsSystemPara.m_iSysPsw = int.Parse(m_clsDbOperate.GetFieldValue("AccountKind", "AK_SysPsw", "AK_Name", "=", m_clsDbOperate.ToDbString(frmSellDef.cboAccountKind.Text.Trim()), "-1").Trim());
            // Only the meter area numbered by the block gets the charge amount and saving number.
            // The other two areas keep whatever the new CardEntity holds, and a block outside 1 to
            // 3 writes nothing.
            if (clsCardEntity.m_iOperateBlock == 1)
            {
                clsCardEntity.m_clsMeterPara1.m_clsWritePara.m_dAmount = clsDetailEntity.ChargeAmount;
                clsCardEntity.m_clsMeterPara1.m_clsWritePara.m_iSavingNo = clsDetailEntity.SavingNo;
            }
            else if (clsCardEntity.m_iOperateBlock == 2)
            {
                clsCardEntity.m_clsMeterPara2.m_clsWritePara.m_dAmount = clsDetailEntity.ChargeAmount;
                clsCardEntity.m_clsMeterPara2.m_clsWritePara.m_iSavingNo = clsDetailEntity.SavingNo;
            }
            else if (clsCardEntity.m_iOperateBlock == 3)
            {
                clsCardEntity.m_clsMeterPara3.m_clsWritePara.m_dAmount = clsDetailEntity.ChargeAmount;
                clsCardEntity.m_clsMeterPara3.m_clsWritePara.m_iSavingNo = clsDetailEntity.SavingNo;
            }
            return clsCardEntity;
        }

        /// <summary> 获得新的表表号 </summary>
        public override int GetNewMeterNo(frmSellDef frmSellDef)
        {
            // An existing meter number is reused first. The join matches CheckNewCard's, and the
            // first row's AC_MeterNo is returned.
            int iUserId = int.Parse(frmSellDef.txtUserId.Text.Trim());
            string[] strSelect = new string[] { "*" };
            string[] strTable = new string[] { "UserInfo", "Account", "Price", "AccountKind" };
            string[] strColumn = new string[] { "U_Id", "AC_PriceId", "P_AccKindId", "AK_MeterId", "U_Id", "AC_Enabled" };
            string[] strValue = new string[] { "AC_UserId", "P_Id", "AK_Id", "(71)", iUserId.ToString(), "1" };
            string[] strCompare = new string[] { "=", "=", "=", " in ", "=", "=" };
            string[] strJoin = new string[] { "and", "and", "and", "and", "and", "" };
            string strOrderby = "order by U_Id";

            using (DbDataReader reader = m_clsDbOperate.GetRecord(strTable, strSelect, strColumn, strCompare, strValue, strJoin, strOrderby))
            {
                if (reader.Read())
                {
                    return (int)reader["AC_MeterNo"];
                }
            }
            // Otherwise a new number is made. Next(25) gives 0 to 24, and multiplying by 2000
            // gives a start value of 0 to 48000 in steps of 2000. That value is passed to
            // GetMaxValue and one is added to its result, with a fresh Random on each call.
            Random clsRan = new Random();
            int iRangeStart = clsRan.Next(25) * 2000;
            return (int)m_clsDbOperate.GetMaxValue("Account", "AC_MeterNo", iRangeStart) + 1;
        }

        /// <summary> 获得表内剩余金额 </summary>
        public override double CardLeave(frmSellDef frmSellDef)
        {
            // The card leave is the typed amount itself, so the text must parse as a number.
            return double.Parse(frmSellDef.txtAmount.Text.Trim());
        }

        /// <summary> 获得账户实体 </summary>
        public override AccountEntity GetAccountEntity(CardEntity clsCardEntity, int iAccKindId)
        {
            // Builds the account from the database and then overlays what the card brought back.
            // The block comes from the kind id and decides which card area is read.
            AccountEntity clsAccount = new AccountEntity();
            int iBlock = int.Parse(m_clsDbOperate.GetFieldValue("AccountKind", "AK_Block", "AK_Id", "=", iAccKindId.ToString(), "-1"));
            // The owner is the enabled account holding this meter number. When there is none,
            // UserId is set to -1 and that value is used in the lookups below.
            using (DbDataReader reader = m_clsDbOperate.GetRecord("Account", "AC_UserId", "AC_MeterNo", "=", clsCardEntity.m_iMeterNo.ToString(), "and AC_Enabled = 1"))
            {
                if (reader.Read())
                {
                    clsAccount.UserId = int.Parse(reader["AC_UserId"].ToString());
                }
                else
                {
                    clsAccount.UserId = -1;
                }
            }
            string[] strTable = new string[] { "UserInfo", "Account", "Price" };
            string[] strColumn = new string[] { "U_Id", "AC_PriceId", "P_AccKindId", "U_Id", "AC_Enabled" };
            string[] strValue = new string[] { "AC_UserId", "P_Id", iAccKindId.ToString(), clsAccount.UserId.ToString(), "1" };
            string[] strJoin = new string[] { "and", "and", "and", "and", "" };
            string[] strCompare = new string[] { "=", "=", "=", "=", "=" };
            // The account id and price id come from the user's enabled account of this kind, each
            // fetched by a separate lookup with the same conditions.
            clsAccount.Id = int.Parse(m_clsDbOperate.GetFieldValue(strTable, "AC_Id", strColumn, strCompare, strValue, strJoin, "-1"));
            clsAccount.PriceId = int.Parse(m_clsDbOperate.GetFieldValue(strTable, "P_Id", strColumn, strCompare, strValue, strJoin, "-1"));
            clsAccount.MeterNo = clsCardEntity.m_iMeterNo;

            // The stored status fields and leave amount are loaded first, so they remain in place
            // when the card carries no data back from the meter.
            using (DbDataReader reader = m_clsDbOperate.GetRecord("Account", "*", "AC_Id", "=", clsAccount.Id.ToString(), "order by  AC_Id"))
            {
                if (reader.Read())
                {
                    clsAccount.MotStatus = (int)reader["AC_MotStatus"];
                    clsAccount.OverFlat = (int)reader["AC_OverFlat"];
                    clsAccount.Electric = (int)reader["AC_Electric"];
                    clsAccount.OtherFlag = (int)reader["AC_OtherFlag"];
                    clsAccount.LeaveAmount = double.Parse(reader["AC_LeaveAmount"].ToString());
                    clsAccount.Enabled = (int)reader["AC_Enabled"];
                    clsAccount.MeterSn = reader["AC_MeterSn"].ToString().Trim();
                    clsAccount.StartCode = double.Parse(reader["AC_StartCode"].ToString());
                }
            }

            // Only the block of this kind is used. When the return flag is 1, the status fields
            // come from the meter read and CardLeave is 0. LeaveAmount keeps its sign when
            // OverFlat is 0 and is negated otherwise, so 12.5 read with OverFlat 1 gives -12.5.
            // Without flag 1, the stored fields stay and CardLeave is the amount written to that
            // block.
            if (iBlock == 1)
            {
                clsAccount.BrushFlag = clsCardEntity.m_clsMeterPara1.m_iReturnFlag;
                if (clsAccount.BrushFlag == 1)
                {
                    clsAccount.MotStatus = clsCardEntity.m_clsMeterPara1.m_clsReadPara.m_iMotStatus;
                    clsAccount.OverFlat = clsCardEntity.m_clsMeterPara1.m_clsReadPara.m_iOverFlat;
                    clsAccount.Electric = clsCardEntity.m_clsMeterPara1.m_clsReadPara.m_iElectric;
                    clsAccount.OtherFlag = clsCardEntity.m_clsMeterPara1.m_clsReadPara.m_iOtherFlag;
                    if (clsAccount.OverFlat == 0)
                    {
                        clsAccount.LeaveAmount = clsCardEntity.m_clsMeterPara1.m_clsReadPara.m_dLeaveAmount;
                    }
                    else
                    {
                        clsAccount.LeaveAmount = -clsCardEntity.m_clsMeterPara1.m_clsReadPara.m_dLeaveAmount;
                    }
                    clsAccount.CardLeave = 0;
                }
                else
                {
                    clsAccount.CardLeave = clsCardEntity.m_clsMeterPara1.m_clsWritePara.m_dAmount;
                }
            }
            else if (iBlock == 2)
            {
                // Block 2 follows the same rules, using m_clsMeterPara2.
                clsAccount.BrushFlag = clsCardEntity.m_clsMeterPara2.m_iReturnFlag;
                if (clsAccount.BrushFlag == 1)
                {
                    clsAccount.MotStatus = clsCardEntity.m_clsMeterPara2.m_clsReadPara.m_iMotStatus;
                    clsAccount.OverFlat = clsCardEntity.m_clsMeterPara2.m_clsReadPara.m_iOverFlat;
                    clsAccount.Electric = clsCardEntity.m_clsMeterPara2.m_clsReadPara.m_iElectric;
                    clsAccount.OtherFlag = clsCardEntity.m_clsMeterPara2.m_clsReadPara.m_iOtherFlag;
                    if (clsAccount.OverFlat == 0)
                    {
                        clsAccount.LeaveAmount = clsCardEntity.m_clsMeterPara2.m_clsReadPara.m_dLeaveAmount;
                    }
                    else
                    {
                        clsAccount.LeaveAmount = -clsCardEntity.m_clsMeterPara2.m_clsReadPara.m_dLeaveAmount;
                    }
                    clsAccount.CardLeave = 0;
                }
                else
                {
                    clsAccount.CardLeave = clsCardEntity.m_clsMeterPara2.m_clsWritePara.m_dAmount;
                }
            }
            else if (iBlock == 3)
            {
                // Block 3 follows the same rules, using m_clsMeterPara3.
                clsAccount.BrushFlag = clsCardEntity.m_clsMeterPara3.m_iReturnFlag;
                if (clsAccount.BrushFlag == 1)
                {
                    clsAccount.MotStatus = clsCardEntity.m_clsMeterPara3.m_clsReadPara.m_iMotStatus;
                    clsAccount.OverFlat = clsCardEntity.m_clsMeterPara3.m_clsReadPara.m_iOverFlat;
                    clsAccount.Electric = clsCardEntity.m_clsMeterPara3.m_clsReadPara.m_iElectric;
                    clsAccount.OtherFlag = clsCardEntity.m_clsMeterPara3.m_clsReadPara.m_iOtherFlag;
                    if (clsAccount.OverFlat == 0)
                    {
                        clsAccount.LeaveAmount = clsCardEntity.m_clsMeterPara3.m_clsReadPara.m_dLeaveAmount;
                    }
                    else
                    {
                        clsAccount.LeaveAmount = -clsCardEntity.m_clsMeterPara3.m_clsReadPara.m_dLeaveAmount;
                    }
                    clsAccount.CardLeave = 0;
                }
                else
                {
                    clsAccount.CardLeave = clsCardEntity.m_clsMeterPara3.m_clsWritePara.m_dAmount;
                }
            }
            return clsAccount;
        }
        #endregion

        #region "表卡操作"
        /// <summary> 设置表卡窗体 </summary>
        public override void SetViewForm(frmCardDef frmCardDef)
        {
            // The four card kinds are added in a fixed order, and GetCardEntity maps the selected
            // index by that order. Reordering these lines changes which kind code is written.
            // After the four adds the list is not empty, so the first entry is selected.
            base.SetViewForm(frmCardDef);
            frmCardDef.cboCardKind.Items.Clear();
            frmCardDef.cboCardKind.Items.Add(m_clsIniFile.ReadFile("CardKind", "NewCard").Trim());
            frmCardDef.cboCardKind.Items.Add(m_clsIniFile.ReadFile("CardKind", "SetCard").Trim());
            frmCardDef.cboCardKind.Items.Add(m_clsIniFile.ReadFile("CardKind", "ClearCard").Trim());
            frmCardDef.cboCardKind.Items.Add(m_clsIniFile.ReadFile("CardKind", "CheckCard").Trim());
            if (frmCardDef.cboCardKind.Items.Count > 0)
            {
                frmCardDef.cboCardKind.SelectedIndex = 0;
            }
        }

        /// <summary> 获得表卡实体 </summary>
        public override CardEntity GetCardEntity(frmCardDef frmCardDef)
        {
            // Every system field comes from the AccountKind row whose id matches the displayed
            // kind name, with each field fetched by its own lookup.
            CardEntity clsCardEntity = new CardEntity();
            int iAccKindID = AccountKindEntityCtr.NameToId(frmCardDef.txtAccountKind.Text.Trim());
            clsCardEntity.m_iOperateBlock = int.Parse(m_clsDbOperate.GetFieldValue("AccountKind", "AK_Block", "AK_Id", "=", iAccKindID.ToString(), "-1").Trim());
            clsCardEntity.m_clsSystemPara.m_iSysPsw = int.Parse(m_clsDbOperate.GetFieldValue("AccountKind", "AK_SysPsw", "AK_Id", "=", iAccKindID.ToString(), "-1").Trim());
            clsCardEntity.m_clsSystemPara.m_iSysCode = int.Parse(m_clsDbOperate.GetFieldValue("AccountKind", "AK_SysCode", "AK_Id", "=", iAccKindID.ToString(), "-1").Trim());
            clsCardEntity.m_clsSystemPara.m_dLimitAmount = double.Parse(m_clsDbOperate.GetFieldValue("AccountKind", "AK_LimitAmount", "AK_Id", "=", iAccKindID.ToString(), "-1").Trim());
            clsCardEntity.m_clsSystemPara.m_dStoredAmount = double.Parse(m_clsDbOperate.GetFieldValue("AccountKind", "AK_StoredAmount", "AK_Id", "=", iAccKindID.ToString(), "-1").Trim());
            clsCardEntity.m_clsSystemPara.m_dWeakPrompt = double.Parse(m_clsDbOperate.GetFieldValue("AccountKind", "AK_WeakPrompt", "AK_Id", "=", iAccKindID.ToString(), "-1").Trim());
            clsCardEntity.m_clsSystemPara.m_dStrongPrompt = double.Parse(m_clsDbOperate.GetFieldValue("AccountKind", "AK_StrongPrompt", "AK_Id", "=", iAccKindID.ToString(), "-1").Trim());
            clsCardEntity.m_clsSystemPara.m_dOverFlat = double.Parse(m_clsDbOperate.GetFieldValue("AccountKind", "AK_OverFlat", "AK_Id", "=", iAccKindID.ToString(), "-1").Trim());
            // The meter kind is the block minus one, shifted left four bits: block 1 gives 0,
            // block 2 gives 16 and block 3 gives 32.
            clsCardEntity.m_clsSystemPara.m_iMeterKind = (clsCardEntity.m_iOperateBlock - 1) << 4;
            // The date parts come from the date picker and the time parts from the separate time
            // picker.
            clsCardEntity.m_clsTimePara.m_iYear = frmCardDef.dtpDate.Value.Year;
            clsCardEntity.m_clsTimePara.m_iMonth = frmCardDef.dtpDate.Value.Month;
            clsCardEntity.m_clsTimePara.m_iDay = frmCardDef.dtpDate.Value.Day;
            clsCardEntity.m_clsTimePara.m_iHour = frmCardDef.dtpTime.Value.Hour;
            clsCardEntity.m_clsTimePara.m_iMinute = frmCardDef.dtpTime.Value.Minute;
            clsCardEntity.m_clsTimePara.m_iSecond = frmCardDef.dtpTime.Value.Second;
            // The selected index maps to a card kind code: 0 gives 100, 1 gives 2, 2 gives 3 and 3
            // gives 4. Any other index, such as -1 with nothing selected, gives -1.
            switch (frmCardDef.cboCardKind.SelectedIndex)
            {
                case 0: clsCardEntity.m_iCardKind = 100;
                    break;
                case 1: clsCardEntity.m_iCardKind = 2;
                    break;
                case 2: clsCardEntity.m_iCardKind = 3;
                    break;
                case 3: clsCardEntity.m_iCardKind = 4;
                    break;
                default: clsCardEntity.m_iCardKind = -1;
                    break;
            }
            return clsCardEntity;
        }

        /// <summary> 用Entity填充表卡窗体 </summary>
        public override void FillView(frmCardDef frmCardDef, CardEntity clsCardEntity)
        {
            // The list is cleared, then rows are added for the card kind read. Codes 0 to 7 and
            // 0x0a each have a labelled layout, and any other code gets only the UnknowCard label.
            // System codes are padded to four digits.
            frmCardDef.lstvCardInfo.Items.Clear();
            ListViewItem lstvItem;
            switch (clsCardEntity.m_iCardKind)
            {
                case 0:
                    lstvItem = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("CardKind", "CardKind").Trim());
                    lstvItem.SubItems.Add(m_clsIniFile.ReadFile("CardKind", "NewCard").Trim());
                    break;
                case 1:
                    // A user card shows its code and the meter number padded to five digits. For
                    // each of the three meter areas it then shows the saving number padded to
                    // three digits (7 becomes 007) and the amount to one decimal.
                    lstvItem = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("CardKind", "CardKind").Trim());
                    lstvItem.SubItems.Add(m_clsIniFile.ReadFile("CardKind", "UserCard").Trim());
                    lstvItem = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("AccountKind", "AK_SysCode").Trim());
                    lstvItem.SubItems.Add(clsCardEntity.m_clsSystemPara.m_iSysCode.ToString("D4"));
                    lstvItem = frmCardDef.lstvCardInfo.Items.Add("用户号");
                    lstvItem.SubItems.Add(clsCardEntity.m_iMeterNo.ToString("D5"));
                    lstvItem = frmCardDef.lstvCardInfo.Items.Add("--- 表一 ---");
                    lstvItem = frmCardDef.lstvCardInfo.Items.Add("    充值序号");
                    lstvItem.SubItems.Add(clsCardEntity.m_clsMeterPara1.m_clsWritePara.m_iSavingNo.ToString("D3"));
                    lstvItem = frmCardDef.lstvCardInfo.Items.Add("    充值量");
                    lstvItem.SubItems.Add(clsCardEntity.m_clsMeterPara1.m_clsWritePara.m_dAmount.ToString("F1"));
                    lstvItem = frmCardDef.lstvCardInfo.Items.Add("--- 表二 ---"); 
                    lstvItem = frmCardDef.lstvCardInfo.Items.Add("    充值序号");
                    lstvItem.SubItems.Add(clsCardEntity.m_clsMeterPara2.m_clsWritePara.m_iSavingNo.ToString("D3"));
                    lstvItem = frmCardDef.lstvCardInfo.Items.Add("    充值量");
                    lstvItem.SubItems.Add(clsCardEntity.m_clsMeterPara2.m_clsWritePara.m_dAmount.ToString("F1"));
                    lstvItem = frmCardDef.lstvCardInfo.Items.Add("--- 表三 ---"); 
                    lstvItem = frmCardDef.lstvCardInfo.Items.Add("    充值序号");
                    lstvItem.SubItems.Add(clsCardEntity.m_clsMeterPara3.m_clsWritePara.m_iSavingNo.ToString("D3"));
                    lstvItem = frmCardDef.lstvCardInfo.Items.Add("    充值量");
                    lstvItem.SubItems.Add(clsCardEntity.m_clsMeterPara3.m_clsWritePara.m_dAmount.ToString("F1"));
                    break;
                case 2:
                    // A set card shows the prompts and limits to one decimal, each followed by the
                    // Units2 unit.
                    lstvItem = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("CardKind", "CardKind").Trim());
                    lstvItem.SubItems.Add(m_clsIniFile.ReadFile("CardKind", "SetCard").Trim());
                    lstvItem = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("AccountKind", "AK_SysCode").Trim());
                    lstvItem.SubItems.Add(clsCardEntity.m_clsSystemPara.m_iSysCode.ToString("D4"));
                    lstvItem = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("AccountKind", "AK_WeakPrompt").Trim());
                    lstvItem.SubItems.Add(clsCardEntity.m_clsSystemPara.m_dWeakPrompt.ToString("F1") + m_clsIniFile.ReadFile("Units", "Units2").Trim());
                    lstvItem = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("AccountKind", "AK_StrongPrompt").Trim());
                    lstvItem.SubItems.Add(clsCardEntity.m_clsSystemPara.m_dStrongPrompt.ToString("F1") + m_clsIniFile.ReadFile("Units", "Units2").Trim());
                    lstvItem = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("AccountKind", "AK_LimitAmount").Trim());
                    lstvItem.SubItems.Add(clsCardEntity.m_clsSystemPara.m_dLimitAmount.ToString("F1") + m_clsIniFile.ReadFile("Units", "Units2").Trim());
                    lstvItem = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("AccountKind", "AK_StoredAmount").Trim());
                    lstvItem.SubItems.Add(clsCardEntity.m_clsSystemPara.m_dStoredAmount.ToString("F1") + m_clsIniFile.ReadFile("Units", "Units2").Trim());
                    break;
                case 3:
                    lstvItem = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("CardKind", "CardKind").Trim());
                    lstvItem.SubItems.Add(m_clsIniFile.ReadFile("CardKind", "ClearCard").Trim());
                    lstvItem = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("AccountKind", "AK_SysCode").Trim());
                    lstvItem.SubItems.Add(clsCardEntity.m_clsSystemPara.m_iSysCode.ToString("D4"));
                    break;
                case 4:
                    lstvItem = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("CardKind", "CardKind").Trim());
                    lstvItem.SubItems.Add(m_clsIniFile.ReadFile("CardKind", "CheckCard").Trim());
                    lstvItem = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("AccountKind", "AK_SysCode").Trim());
                    lstvItem.SubItems.Add(clsCardEntity.m_clsSystemPara.m_iSysCode.ToString("D4"));

                    // A check card lists meter data only when the read leave amount plus the max
                    // amount is above zero. Only meter area 1's read values are shown.
                    if ((clsCardEntity.m_clsMeterPara1.m_clsReadPara.m_dLeaveAmount + clsCardEntity.m_clsSystemPara.m_dMaxAmount) > 0)
                    {
                        lstvItem = frmCardDef.lstvCardInfo.Items.Add("    表的数据:");
                        lstvItem = frmCardDef.lstvCardInfo.Items.Add("用户号");
                        lstvItem.SubItems.Add(clsCardEntity.m_iMeterNo.ToString("D5"));
                        lstvItem = frmCardDef.lstvCardInfo.Items.Add("关阀报警量");
                        lstvItem.SubItems.Add(clsCardEntity.m_clsSystemPara.m_dStrongPrompt.ToString("F1"));
                        lstvItem = frmCardDef.lstvCardInfo.Items.Add("限购量");
                        lstvItem.SubItems.Add(clsCardEntity.m_clsSystemPara.m_dLimitAmount.ToString("F1"));
                        lstvItem = frmCardDef.lstvCardInfo.Items.Add("购买次数");
                        lstvItem.SubItems.Add(clsCardEntity.m_clsMeterPara1.m_clsReadPara.m_iSavingNo.ToString("D3"));
                        lstvItem = frmCardDef.lstvCardInfo.Items.Add("累积购买量");
                        lstvItem.SubItems.Add(clsCardEntity.m_clsMeterPara1.m_clsReadPara.m_dTotalAmount.ToString("F1"));
                        lstvItem = frmCardDef.lstvCardInfo.Items.Add("剩余量");
                        lstvItem.SubItems.Add(clsCardEntity.m_clsMeterPara1.m_clsReadPara.m_dLeaveAmount.ToString("F1"));
                        lstvItem = frmCardDef.lstvCardInfo.Items.Add("累积使用量");
                        lstvItem.SubItems.Add(clsCardEntity.m_clsMeterPara1.m_clsReadPara.m_dTotalUserTon.ToString("F1"));
                        lstvItem = frmCardDef.lstvCardInfo.Items.Add("表状态");
                        // The status row needs the overflat amount's text to parse as a whole
                        // number, which is then shown as two hex digits, so 10 becomes 0A.
                        lstvItem.SubItems.Add(int.Parse(clsCardEntity.m_clsMeterPara1.m_clsReadPara.m_dOverflatAmount.ToString()).ToString("X2"));
                        lstvItem = frmCardDef.lstvCardInfo.Items.Add("子表号");
                        lstvItem.SubItems.Add(clsCardEntity.m_iOperateBlock.ToString("D1"));
                    }
                    break;
                case 5:
                    lstvItem = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("CardKind", "CardKind").Trim());
                    lstvItem.SubItems.Add(m_clsIniFile.ReadFile("CardKind", "StatusCard").Trim());
                    lstvItem = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("AccountKind", "AK_SysCode").Trim());
                    lstvItem.SubItems.Add(clsCardEntity.m_clsSystemPara.m_iSysCode.ToString("D4"));
                    break;
                case 6:
                    lstvItem = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("CardKind", "CardKind").Trim());
                    lstvItem.SubItems.Add(m_clsIniFile.ReadFile("CardKind", "ValueCard").Trim());
                    lstvItem = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("AccountKind", "AK_SysCode").Trim());
                    lstvItem.SubItems.Add(clsCardEntity.m_clsSystemPara.m_iSysCode.ToString("D4"));
                    break;
                case 7:
                    lstvItem = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("CardKind", "CardKind").Trim());
                    lstvItem.SubItems.Add(m_clsIniFile.ReadFile("CardKind", "TimeCard").Trim());
                    lstvItem = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("AccountKind", "AK_SysCode").Trim());
                    lstvItem.SubItems.Add(clsCardEntity.m_clsSystemPara.m_iSysCode.ToString("D4"));
                    // A time card shows each date and time part under the unit labels Units21 to
                    // Units26, without padding.
                    lstvItem = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("Units", "Units21").Trim());
                    lstvItem.SubItems.Add(clsCardEntity.m_clsTimePara.m_iYear.ToString());
                    lstvItem = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("Units", "Units22").Trim());
                    lstvItem.SubItems.Add(clsCardEntity.m_clsTimePara.m_iMonth.ToString());
                    lstvItem = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("Units", "Units23").Trim());
                    lstvItem.SubItems.Add(clsCardEntity.m_clsTimePara.m_iDay.ToString());
                    lstvItem = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("Units", "Units24").Trim());
                    lstvItem.SubItems.Add(clsCardEntity.m_clsTimePara.m_iHour.ToString());
                    lstvItem = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("Units", "Units25").Trim());
                    lstvItem.SubItems.Add(clsCardEntity.m_clsTimePara.m_iMinute.ToString());
                    lstvItem = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("Units", "Units26").Trim());
                    lstvItem.SubItems.Add(clsCardEntity.m_clsTimePara.m_iSecond.ToString());
                    break;
                case 0x0a:
                    lstvItem = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("CardKind", "CardKind").Trim());
                    lstvItem.SubItems.Add(m_clsIniFile.ReadFile("CardKind", "ClearingCard").Trim());
                    lstvItem = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("AccountKind", "AK_SysCode").Trim());
                    lstvItem.SubItems.Add(clsCardEntity.m_clsSystemPara.m_iSysCode.ToString("D4"));
                    break;
                default:
                    lstvItem = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("CardKind", "CardKind").Trim());
                    lstvItem.SubItems.Add(m_clsIniFile.ReadFile("CardKind", "UnknowCard").Trim());
                    break;
            }
        }

        /// <summary> 获取单位信息 </summary>
        public override string GetUnits()
        {
            // Units2 is the same unit the account and sale forms use for amounts.
            return m_clsIniFile.ReadFile("Units", "Units2").Trim();
        }

        /// <summary> 格式化数值 </summary>
        public override string FormatAmount(double dValue)
        {
            // Amounts are shown as whole numbers, so 12.6 becomes "13".
            return dValue.ToString("F0");
        }
        #endregion
    }
}
