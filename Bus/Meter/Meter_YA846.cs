/*
 * Adapts the shared price, account-kind, card-sale and card-maintenance screens to one water meter
 * model, as overrides of Meter_Base. The class shows, hides and moves form controls, fills labels
 * and messages from m_clsIniFile, and checks what the operator typed. It computes tiered water
 * amounts and prices from two tonnage thresholds, which are kept in the QE section of
 * m_clsCfgFile. It reads AccountKind, Account, Price and UserInfo through m_clsDbOperate, always
 * limiting account kinds to the same fixed list of AK_MeterId values. The AK_Block value (1 to 4)
 * picks which of the card's four meter parameter sets GetCardEntity writes and GetAccountEntity
 * reads, so both methods must agree on that mapping.
 */
using System;
using System.Data.Common;
using System.Windows.Forms;
using System.Drawing;
using Fra.Files;
using App.View;
using Bus.Public;
using Bus.Entity;

namespace Bus.Meter
{
    /// <summary>
    /// 水表类型: YA846
    /// </summary>
    public class Meter_YA846 : Meter_Base
    {
        /// <summary>
        /// 设置价格参数视图窗体
        /// </summary>
        /// <param name="frmPriceDef">价格参数视图窗体</param>
        public override void SetViewForm(frmPriceDef frmPriceDef)
        {
            // The level and date groups are hidden, and the second price group plus the third
            // price, third base and second ton fields are shown, because CheckText and the tier
            // calculations below use two tonnage thresholds and three prices.
            frmPriceDef.grpEleLevel.Visible = false; //电平
            frmPriceDef.grpDate.Visible = false; //日期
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

            // Price, base and other labels take the Units12 entry and ton labels take Units2. Each
            // assignment reads the ini file again and trims the result, so editing the ini file
            // changes these labels the next time the form is set up.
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

            // Only the Y coordinates are replaced: grpPrice1 at 50, grpPrice2 at 300 and 150
            // pixels shorter, and both buttons at 460. The X positions come from the form as
            // designed, so moving a control sideways in the designer still takes effect, while
            // vertical moves are overridden here.
            frmPriceDef.grpPrice1.Location = new Point(frmPriceDef.grpPrice1.Location.X, 50);
            frmPriceDef.grpPrice2.Location = new Point(frmPriceDef.grpPrice2.Location.X, 300);
            frmPriceDef.grpPrice2.Height = frmPriceDef.grpPrice2.Height - 150;
            frmPriceDef.btnOk.Location = new Point(frmPriceDef.btnOk.Location.X, 460);
            frmPriceDef.btnCancel.Location = new Point(frmPriceDef.btnCancel.Location.X, 460);

            // The price length selector is hidden but still set to its third entry, so any code
            // that reads cboPriceLen sees that entry for this model. The combo must hold at least
            // three items, or setting SelectedIndex throws ArgumentOutOfRangeException.
            frmPriceDef.lblPriceLen.Visible = false;
            frmPriceDef.cboPriceLen.Visible = false;
            frmPriceDef.cboPriceLen.SelectedIndex = 2;

            //阶门限的固定值从配置文件读取
            frmPriceDef.txt1J.Text = m_clsCfgFile.ReadFile("QE", "1Jie", "180").Trim();
            // The two threshold boxes are filled from keys 1Jie and 2Jie, with 180 and 240 passed
            // as the third argument. CheckText writes both boxes back to the same keys, so the
            // values round-trip through the QE section.
            frmPriceDef.txt2J.Text = m_clsCfgFile.ReadFile("QE", "2Jie", "240").Trim();
            
            return;

        }
        
        /// <summary>
        /// Checks the price form and returns false after showing a message on the first rule that
        /// fails. Any exception inside the block, such as empty or non-numeric text, is caught and
        /// reported with one generic message. The thresholds are written to the configuration file
        /// only after every check has passed, and they are written exactly as typed, without being
        /// parsed.
        /// </summary>
        public override bool CheckText(frmPriceDef frmPriceDef)
        {
            try
            {
                // Price1 is parsed and range-checked before the other fields are parsed. 999.99
                // itself is accepted, and 1000 is rejected with the ini message followed by the
                // limit.
                if (double.Parse(frmPriceDef.txtPrice1.Text) > 999.99)
                {
                    MessageBox.Show(m_clsIniFile.ReadFile("frmPriceDef", "Message5") + "999.99", "",
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return false;
                }
                // All five fields are parsed even when both thresholds are zero. An empty second
                // ton box or third price box therefore throws FormatException and lands in the
                // catch.
                double dblTon1 = double.Parse(frmPriceDef.txtTon1.Text);
                double dblTon2 = double.Parse(frmPriceDef.txtTon2.Text);
                double dblPrice = double.Parse(frmPriceDef.txtPrice1.Text);
                double dblPrice2 = double.Parse(frmPriceDef.txtPrice2.Text);
                double dblPrice3 = double.Parse(frmPriceDef.txtPrice3.Text);
                // Negative thresholds are rejected first, so the sum test below only ever sees
                // values of zero or more.
                if (dblTon1 < 0 || dblTon2 < 0)
                {
                    MessageBox.Show("阶限额不能小于0吨", "",
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return false;
                }
                // With both thresholds at zero the flat-price case applies and prices 2 and 3 are
                // not checked. Otherwise both thresholds must be nonzero and prices 2 and 3 must
                // be positive. Example: thresholds 180 and 0 fail here; 180 and 240 with price 3
                // equal to 0 fail on the price rule.
                if (dblTon1 + dblTon2 > 0)
                {
                    if (dblTon1 == 0 || dblTon2 == 0)
                    {
                        MessageBox.Show("阶限额要么都为0吨，要么都不为0吨，请重新设置阶量。", "",
                           MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        return false;
                    }
                    if (dblPrice2 <= 0 || dblPrice3 <= 0)
                    {
                        MessageBox.Show("二阶，三阶价格必须大于0，请重新设置价格。", "",
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        return false;
                    }    
                }
                // The first ton value may not exceed the second. Example: 240 then 180 is
                // rejected, while 180 then 180 is accepted because only a strictly greater first
                // value fails.
                if (frmPriceDef.txtTon1.Text.Trim().Length != 0 && frmPriceDef.txtTon2.Text.Trim().Length != 0)
                {
                    if (double.Parse(frmPriceDef.txtTon1.Text) > double.Parse(frmPriceDef.txtTon2.Text))
                    {
                        MessageBox.Show("二阶用量不能大于三阶用量。");
                        return false;
                    }
                }
                //将设置的阶门限保存在配置文件中
                m_clsCfgFile.WriteFile("QE", "1Jie", frmPriceDef.txt1J.Text);
                // Both thresholds are saved at this point, after validation, so a form that fails
                // any check leaves the stored thresholds unchanged.
                m_clsCfgFile.WriteFile("QE", "2Jie", frmPriceDef.txt2J.Text);
                return true;
            }
            catch
            {
                // Reached for a failed parse and equally for a failure while writing the
                // configuration file. The operator sees the same message either way, and the
                // method returns false.
                MessageBox.Show("价格设置有误，请重新设置。");
                return false;
            }
        }


        /// <summary>
        /// 格式化价格参数功能实体
        /// </summary>
        /// <param name="clsPrice">价格参数功能实体</param>
        public override void FormatEntity(ref PriceEntity clsPrice)
        {
            // Each value is rounded to two decimals through a string round-trip: 3.456 becomes
            // "3.46" and is parsed back as 3.46. Both the formatting and the parsing use the
            // current culture, so the decimal separator matches in both directions.
            clsPrice.Base1 = double.Parse(clsPrice.Base1.ToString("F2"));
            clsPrice.Other1 = double.Parse(clsPrice.Other1.ToString("F2"));
            clsPrice.Other2 = double.Parse(clsPrice.Other2.ToString("F2"));
            clsPrice.Price1 = double.Parse(clsPrice.Price1.ToString("F2"));
        }

        /// <summary>
        /// 输入文本检查
        /// </summary>
        /// <param name="frmPriceDef">价格参数视图窗体</param>
        /// <param name="txtTextBox">当前输入框</param>
        /// <returns>true：检查成功, false：检查失败</returns>
        public override bool CheckInputKey(frmPriceDef frmPriceDef, TextBox txtTextBox)
        {
            // Boxes are matched by control Name, not by reference. Only the base and the two
            // other-price boxes go through CheckBit, with 2 as its argument, the same count of
            // decimals that FormatEntity keeps. A box is refused when CheckBit returns true; every
            // other box is accepted.
            if (frmPriceDef.txtBase1.Name == txtTextBox.Name)
                if (CheckBit(txtTextBox, 2))
                    return false;
            if (frmPriceDef.txtOther1.Name == txtTextBox.Name)
                if (CheckBit(txtTextBox, 2))
                    return false;
            if (frmPriceDef.txtOther2.Name == txtTextBox.Name)
                if (CheckBit(txtTextBox, 2))
                    return false;
            return true;
        }

        /// <summary>
        /// 设置 帐户参数视图窗体接口
        /// </summary>
        /// <param name="frmAccountDef">帐户参数视图窗体</param>
        public override void SetViewForm(frmAccountDef frmAccountDef)
        {
            // The base setup runs first so that the assignments below override it. The block combo
            // is refilled with exactly four entries, and CheckText turns the selected position
            // into a block number as SelectedIndex + 1, so the first entry is block 1.
            base.SetViewForm(frmAccountDef);

            frmAccountDef.cboMeterNum.Items.Clear();
            frmAccountDef.cboBlock.Items.Clear();
            frmAccountDef.cboBlock.Items.Add(m_clsIniFile.ReadFile("Block", "Num1").Trim());
            frmAccountDef.cboBlock.Items.Add(m_clsIniFile.ReadFile("Block", "Num2").Trim());
            frmAccountDef.cboBlock.Items.Add(m_clsIniFile.ReadFile("Block", "Num3").Trim());
            frmAccountDef.cboBlock.Items.Add(m_clsIniFile.ReadFile("Block", "Num4").Trim());

            // The first account kind of this model, taken in ID order, supplies the system
            // password and code. Once one exists they are locked so that every kind shares them.
            // With none yet, a default password and code are offered in clear text and can be
            // edited.
            using (DbDataReader Reader = m_clsDbOperate.GetRecord(
                    "AccountKind",
                    "*",
                    "AK_MeterId", " in ", "(1,2,3,4,5,9,41,58)",
                    "order by AK_Id"))
            {
                if (Reader.Read())
                {
                    // The stored values are unboxed directly as int, so the columns must hold int
                    // values or the cast throws InvalidCastException. D8 pads the password to
                    // eight digits: 1234 is shown as "00001234". The same happens for the code
                    // with four digits: 81 is shown as "0081".
                    frmAccountDef.txtSysPsw.Text = ((int)Reader["AK_SysPsw"]).ToString("D8").Trim();
                    frmAccountDef.txtSysPsw.PasswordChar = '*';
                    frmAccountDef.txtSysPsw.Enabled = false;
                    frmAccountDef.txtSysCode.Text = ((int)Reader["AK_SysCode"]).ToString("D4").Trim();
                    frmAccountDef.txtSysCode.Enabled = false;
                }
                else
                {
                    // In this branch the code box is not enabled directly. It becomes editable
                    // further down, where its Enabled flag is copied from the password box.
                    frmAccountDef.txtSysPsw.Text = "87654321";
                    frmAccountDef.txtSysPsw.PasswordChar = '\0';
                    frmAccountDef.txtSysPsw.Enabled = true;
                    frmAccountDef.txtSysCode.Text = "7781";
                }
            }
            // When the id in txtId is not yet stored, the kind is treated as new: the block can be
            // chosen, the limit starts at 9999 (the most CheckText allows) and the name is copied
            // from the meter kind combo. For a kind that already exists the block is locked, which
            // is also why CheckText skips the duplicate-block test for it.
            if (!m_clsDbOperate.CheckRecord("AccountKind", "AK_Id", "=", frmAccountDef.txtId.Text.Trim()))
            {
                frmAccountDef.cboBlock.Enabled = true;
                frmAccountDef.txtLimitAmount.Text = "9999";
                frmAccountDef.txtName.Text = frmAccountDef.cboMeterKind.Text.Trim();
            }
            else
                frmAccountDef.cboBlock.Enabled = false;
            // The four amount fields are made editable with the Units2 label. CheckText caps them
            // at 9999, 99, 99 and 99 in this same order.
            frmAccountDef.lblLimitAmountUnits.Text = m_clsIniFile.ReadFile("Units", "Units2");
            frmAccountDef.txtLimitAmount.Enabled = true;
            frmAccountDef.lblStoredAmountUnits.Text = m_clsIniFile.ReadFile("Units", "Units2");
            frmAccountDef.txtStoredAmount.Enabled = true;
            frmAccountDef.lblWeakPromptUnits.Text = m_clsIniFile.ReadFile("Units", "Units2");
            frmAccountDef.txtWeakPrompt.Enabled = true;
            frmAccountDef.lblOverFlatUnits.Text = m_clsIniFile.ReadFile("Units", "Units2");
            frmAccountDef.txtOverFlat.Enabled = true;

            // Setting a '-' password character on a disabled box makes any value in it display as
            // dashes. The strong prompt and the level field are shown this way, and the level
            // label is left empty.
            frmAccountDef.lblStrongPromptUnits.Text = m_clsIniFile.ReadFile("Units", "Units2");
            frmAccountDef.txtStrongPrompt.PasswordChar = '-';
            frmAccountDef.txtStrongPrompt.Enabled = false; //强制报警 （关清）

            frmAccountDef.lblEleLevelUnits.Text = ""; //空置 
            frmAccountDef.txtEleLevel.PasswordChar = '-';
            frmAccountDef.txtEleLevel.Enabled = false;

            // The maximum charge amount is hidden together with its label and unit.
            frmAccountDef.lblMaxAmount.Visible = false; //最大充值额 不显示
            frmAccountDef.lblMaxAmountUnits.Visible = false;
            frmAccountDef.txtMaxAmount.Visible = false;

            // The system code stays locked with the password while a kind of this model shares
            // them.
            frmAccountDef.txtSysCode.Enabled = frmAccountDef.txtSysPsw.Enabled;
            //无路号
            frmAccountDef.cboMeterNum.Visible = false;
            frmAccountDef.lblMeterNum.Visible = false;
        }

        /// <summary>
        /// 检查 帐户参数视图窗体输入接口
        /// </summary>
        /// <param name="frmAccountDef">帐户参数视图窗体</param>
        /// <returns>true：检查成功, false：检查失败</returns>
        public override bool CheckText(frmAccountDef frmAccountDef)
        {
            // The duplicate-block rule applies only to a kind whose id is not stored yet. It is
            // rejected when any kind in the fixed meter list already uses the chosen block.
            // Example: picking the third block entry searches for AK_Block = 3 among those kinds.
            if (!m_clsDbOperate.CheckRecord("AccountKind", "AK_Id", "=", frmAccountDef.txtId.Text.Trim())
                && m_clsDbOperate.CheckRecord(new string[] { "AccountKind" },
                                                new string[] { "AK_MeterId", "AK_Block" },
                                                new string[] { " in ", "=" },
                                                new string[] { "(1,2,3,4,5,9,41,58)", (frmAccountDef.cboBlock.SelectedIndex + 1).ToString() },
                                                new string[] { "and", "" }))
            {
                MessageBox.Show(m_clsIniFile.ReadFile("frmAccountDef", "Message15"), "",
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            // There is no try block here, so non-numeric text in any amount box throws from
            // double.Parse to the caller. Each limit is inclusive: exactly 9999 passes and 9999.5
            // fails.
            if (double.Parse(frmAccountDef.txtLimitAmount.Text) > 9999)
            {
                MessageBox.Show(m_clsIniFile.ReadFile("frmAccountDef", "Message5") + "9999", "",
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            // The stored amount, weak prompt and over-limit values share the ceiling of 99, each
            // with its own message key.
            if (double.Parse(frmAccountDef.txtStoredAmount.Text) > 99)
            {
                MessageBox.Show(m_clsIniFile.ReadFile("frmAccountDef", "Message6") + "99", "",
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            if (double.Parse(frmAccountDef.txtWeakPrompt.Text) > 99)
            {
                MessageBox.Show(m_clsIniFile.ReadFile("frmAccountDef", "Message7") + "99", "",
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            if (double.Parse(frmAccountDef.txtOverFlat.Text) > 99)
            {
                MessageBox.Show(m_clsIniFile.ReadFile("frmAccountDef", "Message8") + "99", "",
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            // The length test runs before int.Parse, so an empty code gets its own message instead
            // of a FormatException. A code above 9999 is rejected after parsing.
            if (frmAccountDef.txtSysCode.Text.Length <= 0)
            {
                MessageBox.Show(m_clsIniFile.ReadFile("frmAccountDef", "Message11"), "",
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            if (int.Parse(frmAccountDef.txtSysCode.Text) > 9999)
            {
                MessageBox.Show(m_clsIniFile.ReadFile("frmAccountDef", "Message12") + "9999", "",
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            // Only the password's length is checked: it must be non-empty and exactly eight
            // characters. Eight characters matches the D8 padding used when SetViewForm shows a
            // stored password.
            if (frmAccountDef.txtSysPsw.Text.Length <= 0)
            {
                MessageBox.Show(m_clsIniFile.ReadFile("frmAccountDef", "Message13"), "",
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            if (frmAccountDef.txtSysPsw.Text.Length != 8)
            {
                MessageBox.Show(m_clsIniFile.ReadFile("frmAccountDef", "Message14"), "",
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 格式化 帐户参数功能实体接口
        /// </summary>
        /// <param name="clsAccountKind">帐户参数功能实体</param>
        public override void FormatEntity(ref AccountKindEntity clsAccountKind)
        {
            // Each amount is rounded to a whole number through a string round-trip, matching the
            // F0 display used elsewhere. Example: 12.6 becomes "13", and 12.4 becomes "12".
            clsAccountKind.LimitAmount = double.Parse(clsAccountKind.LimitAmount.ToString("F0"));
            clsAccountKind.StoredAmount = double.Parse(clsAccountKind.StoredAmount.ToString("F0"));
            clsAccountKind.WeakPrompt = double.Parse(clsAccountKind.WeakPrompt.ToString("F0"));
            clsAccountKind.OverFlat = double.Parse(clsAccountKind.OverFlat.ToString("F0"));
        }

        /// <summary>
        /// 输入文本检查
        /// </summary>
        /// <param name="frmAccountDef">帐户参数视图窗体</param>
        /// <param name="txtTextBox">当前输入框</param>
        /// <returns>true：检查成功, false：检查失败</returns>
        public override bool CheckInputKey(frmAccountDef frmAccountDef, TextBox txtTextBox)
        {
            // The four amount boxes are matched by Name and passed to CheckBit with 0. This fits
            // the whole-number rounding in FormatEntity, as the price boxes above fit their two
            // decimals.
            if (frmAccountDef.txtLimitAmount.Name == txtTextBox.Name)
                if (CheckBit(txtTextBox, 0))
                    return false;
            if (frmAccountDef.txtStoredAmount.Name == txtTextBox.Name)
                if (CheckBit(txtTextBox, 0))
                    return false;
            if (frmAccountDef.txtWeakPrompt.Name == txtTextBox.Name)
                if (CheckBit(txtTextBox, 0))
                    return false;
            if (frmAccountDef.txtOverFlat.Name == txtTextBox.Name)
                if (CheckBit(txtTextBox, 0))
                    return false;
            return true;
        }

        /// <summary>
        /// 设置 售卡窗体视图接口
        /// </summary>
        /// <param name="frmSellDef">售卡窗体</param>
        /// <remarks>
        ///     <seealso cref="SetFormView(frmSellDef frmSellDef)"/>
        /// </remarks>
        public override void SetFormView(frmSellDef frmSellDef)
        {
            // ListView.Clear removes columns as well as items. Columns are therefore rebuilt on
            // every call without piling up duplicates.
            base.SetFormView(frmSellDef);
            frmSellDef.lstvAccount.Clear();
            frmSellDef.chkStoredAmount.Enabled = true;

            // int.Parse throws if the user id box is empty or not a number. The account kind id
            // comes from NameToId applied to the selected kind name.
            int iUserId = int.Parse(frmSellDef.txtUserId.Text.Trim());
            int iAccKindId = AccountKindEntityCtr.NameToId(frmSellDef.cboAccountKind.Text.Trim());

            // Eight columns are added here; the SubItems added for the account row must follow
            // this same order. The amount headers append the Units2 text to the column name.
            frmSellDef.lstvAccount.Columns.Add(m_clsIniFile.ReadFile("Account", "AC_BrushFlag").Trim(), 80);
            frmSellDef.lstvAccount.Columns.Add(m_clsIniFile.ReadFile("Account", "AC_CardLeave").Trim() + m_clsIniFile.ReadFile("Units", "Units2").Trim(), 130);
            frmSellDef.lstvAccount.Columns.Add(m_clsIniFile.ReadFile("Account", "AC_MeterNo").Trim(), 100);
            frmSellDef.lstvAccount.Columns.Add(m_clsIniFile.ReadFile("Account", "AC_LeaveAmount").Trim() + m_clsIniFile.ReadFile("Units", "Units2").Trim(), 150);
            frmSellDef.lstvAccount.Columns.Add(m_clsIniFile.ReadFile("Account", "AC_MotStatus").Trim(), 80);
            frmSellDef.lstvAccount.Columns.Add(m_clsIniFile.ReadFile("Account", "AC_OverFlat").Trim(), 80);
            frmSellDef.lstvAccount.Columns.Add(m_clsIniFile.ReadFile("Account", "AC_Electric").Trim(), 80);
            frmSellDef.lstvAccount.Columns.Add(m_clsIniFile.ReadFile("Account", "AC_StallStatus").Trim(), 80);

            // The five entries at each index form one condition: field, relation and value, linked
            // by the logic at that index, with an empty logic on the last one. The first two
            // values are column names, which tie UserInfo to Account and Account to Price. The
            // rest filter on the account kind, the user id and enabled accounts only.
            string[] strTableNames = new string[] { "UserInfo", "Account", "Price" };
            string[] strSelects = new string[] { "*" };
            string[] strFieldNames = new string[] { "U_Id", "AC_PriceId", "P_AccKindId", "U_Id", "AC_Enabled" };
            string[] strRelations = new string[] { "=", "=", "=", "=", "=" };
            string[] strValues = new string[] { "AC_UserId", "P_Id", iAccKindId.ToString(), iUserId.ToString(), "1" };
            string[] strLogics = new string[] { "and", "and", "and", "and", "" };
            string strOthers = "order by U_Id";
            using (DbDataReader Reader = m_clsDbOperate.GetRecord(strTableNames, strSelects, strFieldNames, strRelations, strValues, strLogics, strOthers))
            {
                // Only the first row read is shown. The raw brush flag is stored in Tag, while the
                // visible text is its name. The meter number is padded to seven digits, so 42
                // shows as "0000042", and the amounts are shown as whole numbers.
                if (Reader.Read())
                {
                    ListViewItem item = frmSellDef.lstvAccount.Items.Add(AccountEntityCtr.BrushFlagToName((int)Reader["AC_BrushFlag"]).Trim());
                    item.Tag = (int)Reader["AC_BrushFlag"];
                    item.SubItems.Add(double.Parse(Reader["AC_CardLeave"].ToString().Trim()).ToString("F0").Trim());
                    item.SubItems.Add(int.Parse(Reader["AC_MeterNo"].ToString().Trim()).ToString("D7").Trim());
                    item.SubItems.Add(double.Parse(Reader["AC_LeaveAmount"].ToString().Trim()).ToString("F0").Trim());
                    item.SubItems.Add(AccountEntityCtr.MotStatusToName((int)Reader["AC_MotStatus"]).Trim());
                    item.SubItems.Add(AccountEntityCtr.OverFlatToName((int)Reader["AC_OverFlat"]).Trim());
                    item.SubItems.Add(AccountEntityCtr.ElectricToName((int)Reader["AC_Electric"]).Trim());
                    // The eighth column is filled from AC_OtherFlag through MotFlagToName.
                    item.SubItems.Add(AccountEntityCtr.MotFlagToName((int)Reader["AC_OtherFlag"]).Trim());
                }
            }

            // The current and previous balance fields are shown. The amount is typed into
            // txtAmount, which CheckText and CardLeave read, while the amount combo is hidden.
            frmSellDef.lblLastBalance.Visible = true;
            frmSellDef.lblBalance.Visible = true;
            frmSellDef.txtLastBalance.Visible = true;
            frmSellDef.txtBalance.Visible = true;

            frmSellDef.txtAmount.Visible = true;
            frmSellDef.txtAmount.Enabled = true;
            frmSellDef.txtMoney.Enabled = true; ;
            frmSellDef.cboAmount.Visible = false;
            frmSellDef.lblAmountUnits.Text = m_clsIniFile.ReadFile("Units", "Units2");

            return;
        }

        /// <summary>
        /// 得到购水量接口
        /// </summary>
        /// <param name="frmSellDef"></param>
        /// <param name="dou1JieT">阶门限1(吨)</param>
        /// <param name="dou2JieT">阶门限2(吨)</param>
        /// <param name="douPrev">上月水量(吨)</param>
        /// <param name="douMoney">金额(金额)</param>
        /// <param name="douP1">基本水价(金额/吨)</param>
        /// <param name="douP2">其它水价1(金额/吨)</param>
        /// <param name="douP3">其它水价2(金额/吨)</param>
        /// <param name="douYe">余额(金额)</param>
        /// <returns>水量(吨)</returns>
        public override double GetAmount(frmSellDef frmSellDef, double dou1JieT, double dou2JieT,
                                            double douPrev, double douMoney, double douP1,
                                            double douP2, double douP3, out double douYe)
        {
            // Converts money into whole tons and returns the leftover through douYe. When both
            // thresholds are zero a single price applies. Example: 100 paid at P1 = 3 gives
            // floor(33.33) = 33 tons costing 99, so 1 is left over.
            double douJine = 0;
            double douJine1 = 0;
            double douJine2 = 0;
            double douJine3 = 0;
            double douYongshui1 = 0;
            double douYongshui2 = 0;
            double douYongshui3 = 0;

            if (dou1JieT == 0 && dou2JieT == 0)
            {
                douJine = (douP1) * Math.Floor(douMoney / (douP1));
                douYe = douMoney - douJine;
                return Math.Floor(douMoney / (douP1));
            }

            string strTemp;
            // The tier is picked by how far the money reaches at each tier's own price, and the
            // share bought in each tier is priced at that tier's rate. Example with thresholds 180
            // and 240 tons, 170 tons bought before, 100 paid, P1 = 2 and P2 = 3: 170 + 50 = 220 is
            // past 180, and 100 does not pay the 20 + 180 that tiers 1 and 2 cost up to 240, so 10
            // tons go at P1 (20) and (100 - 20) / 3 = 26.67 gives 26 whole tons at P2 (78). The
            // total is 36 tons, 98 is spent and 2 is left over.
            if (douPrev + douMoney / (douP1) <= dou1JieT)
            {
                // The int cast truncates the result, so only whole tons are sold. Example: 100 / 3
                // = 33.333 becomes 33.
                strTemp = (douMoney * 100d / (douP1 * 100)).ToString();
                douYongshui1 = (int)double.Parse(strTemp);
            }
            else if (douMoney <= Math.Max(dou1JieT - douPrev, 0) * douP1 + (dou2JieT - Math.Max(douPrev, dou1JieT)) * douP2)
            {
                // This branch is taken when the money does not reach past the second threshold.
                // Math.Max keeps the first-tier cost at zero once earlier purchases already exceed
                // the first threshold. Example: thresholds 180 and 240, 200 tons before, P2 = 3
                // and 90 paid: the ceiling is 0 + 40 × 3 = 120, so 90 / 3 = 30 tons are sold at
                // P2.
                if (douPrev >= dou1JieT)
                {
                    strTemp = ((douMoney * 100) / (douP2 * 100)).ToString();
                    douYongshui2 = (int)double.Parse(strTemp);
                }
                else
                {
                    douYongshui1 = dou1JieT - douPrev;
                    strTemp = ((douMoney - douYongshui1 * (douP1)) / (douP2)).ToString();
                    douYongshui2 = (int)double.Parse(strTemp);
                }
            }
            else if (douPrev >= dou2JieT)
            {
                // Earlier purchases already exceed the second threshold, so every ton is priced at
                // P3 and truncated to whole tons.
                strTemp = (douMoney / (douP3)).ToString();
                douYongshui3 = (int)double.Parse(strTemp);
            }
            else if (douPrev >= dou1JieT) //上月费用二阶，必然跳到3阶
            {
                // Earlier purchases lie in tier 2 and the money goes past the second threshold.
                // Tier 2 is filled up to its end and the rest buys whole tons at P3. Example:
                // thresholds 180 and 240, 200 tons before, P2 = 3, P3 = 4, 200 paid: 40 tons cost
                // 120, and 80 / 4 gives 20 more tons, 60 in total.
                douYongshui2 = dou2JieT - douPrev;
                strTemp = ((douMoney - douYongshui2 * (douP2)) / (douP3)).ToString();
                douYongshui3 = (int)double.Parse(strTemp);
            }
            else //上月费用一阶
            {
                // Earlier purchases lie in tier 1 and the money reaches tier 3. The rest of tier 1
                // and all of tier 2 are bought in full, and the remainder buys whole tons at P3.
                // Example: 170 tons before, thresholds 180 and 240, prices 2, 3 and 4, 300 paid:
                // 10 tons cost 20, 60 tons cost 180, and 100 / 4 = 25 tons, 95 in total.
                douYongshui1 = dou1JieT - douPrev;
                douYongshui2 = dou2JieT - dou1JieT;
                strTemp = ((douMoney - douYongshui1 * (douP1) - douYongshui2 * (douP2)) / (douP3)).ToString();
                douYongshui3 = (int)double.Parse(strTemp);
            }
            // The cost is recomputed from the whole tons actually sold. The gap between the money
            // paid and this cost, too little for one more ton, becomes the leftover douYe.
            douJine1 = (douYongshui1) * (douP1); //第一阶段费用
            douJine2 = (douYongshui2) * (douP2); //第二阶段费用
            douJine3 = (douYongshui3) * (douP3); //第三阶段费用
            douJine = douJine1 + douJine2 + douJine3;
            double douJoinYongShui = douYongshui1 + douYongshui2 + douYongshui3;

            // Writes a running-total notice straight into the sale form's label, so computing an
            // amount also updates the form. The total is the earlier tons plus the tons bought
            // now. Example: 170 + 36 = 206 lies between 180 and 240, so the first-tier notice with
            // 180 is added.
            string strTotalTemp = "今年累积购水共" + (douPrev + douYongshui1 + douYongshui2 + douYongshui3).ToString("F0") + "吨";
            if (douPrev + douJoinYongShui > dou1JieT && douPrev + douJoinYongShui <= dou2JieT)
            {
                strTotalTemp += "，已超1阶(" + dou1JieT.ToString("F0") + ")水量，建议少购水。";
            }
            else if (douPrev + douJoinYongShui > dou2JieT)
            {
                strTotalTemp += "，已超2阶(" + dou2JieT.ToString("F0") + ")水量，建议少购水。";
            }
            else
            {
                strTotalTemp += "。";
            }
            frmSellDef.lblTotalChargeCount.Text = strTotalTemp;
            douYe = douMoney - douJine; //余额
            return douJoinYongShui;

        }

        /// <summary>
        /// 得到购水金额接口
        /// </summary>
        /// <param name="frmSellDef"></param>
        /// <param name="dou1JieT">阶门限1(吨)</param>
        /// <param name="dou2JieT">阶门限2(吨)</param>
        /// <param name="douPrev">上月水量(吨)</param>
        /// <param name="douBuy">购水量(吨)</param>
        /// <param name="douP1">基本水价(金额/吨)</param>
        /// <param name="douP2">其它水价1(金额/吨)</param>
        /// <param name="douP3">其它水价2(金额/吨)</param>
        /// <returns>金额(金额)</returns>
        public override double GetMoney(frmSellDef frmSellDef, double dou1JieT, double dou2JieT,
                                            double douPrev, double douBuy, double douP1,
                                            double douP2, double douP3)
        {

            // Prices a given number of tons, the reverse of GetAmount. The tier is chosen by where
            // the earlier tons plus the purchase end, and nothing is truncated. With both
            // thresholds zero the price is P1 × tons, for example 3 × 33 = 99, and the form label
            // is left unchanged.
            double douJine = 0;
            double douJine1 = 0;
            double douJine2 = 0;
            double douJine3 = 0;
            double douYongshui1 = 0;
            double douYongshui2 = 0;
            double douYongshui3 = 0;

            if (dou1JieT == 0 && dou2JieT == 0)
            {
                douJine = douP1 * douBuy;
                return douJine;
            }

            // Example: thresholds 180 and 240, 170 tons before and 30 bought. The total 200 is at
            // most 240 and 170 is below 180, so 10 tons go at P1 and 20 at P2; with P1 = 2 and P2
            // = 3 that costs 20 + 60 = 80.
            if (douPrev + douBuy <= dou1JieT)
            {
                douYongshui1 = douBuy;
            }
            else if (douPrev + douBuy <= dou2JieT)
            {
                if (douPrev >= dou1JieT)
                {
                    douYongshui2 = douBuy;
                }
                else
                {
                    douYongshui1 = dou1JieT - douPrev;
                    douYongshui2 = douPrev + douBuy - dou1JieT;
                }
            }
            else if (douPrev >= dou2JieT)
            {
                // The earlier tons already exceed the second threshold, so every ton bought is
                // priced at P3.
                douYongshui3 = douBuy;
            }
            else if (douPrev >= dou1JieT) //上月费用二阶，必然跳到3阶
            {
                // Example: 200 tons before and 60 bought with thresholds 180 and 240: 40 tons fill
                // the rest of tier 2 and the other 20 go at P3.
                douYongshui2 = dou2JieT - douPrev;
                douYongshui3 = douBuy - douYongshui2;
            }
            else //上月费用一阶
            {
                // Example: 170 tons before and 100 bought with thresholds 180 and 240: 10 tons at
                // P1, 60 at P2, and the remaining 30 at P3.
                douYongshui1 = dou1JieT - douPrev;
                douYongshui2 = dou2JieT - dou1JieT;
                douYongshui3 = douBuy - douYongshui2 - douYongshui1;
            }
            douJine1 = (douYongshui1) * (douP1); //第一阶段费用
            douJine2 = (douYongshui2) * (douP2); //第二阶段费用
            douJine3 = (douYongshui3) * (douP3); //第三阶段费用
            douJine = douJine1 + douJine2 + douJine3;

            // Builds the same label notice as GetAmount, using the tons requested instead of tons
            // derived from money.
            string strTotalTemp = "今年累积购水共" + (douPrev + douBuy).ToString("F0") + "吨";
            if (douPrev + douBuy > dou1JieT && douPrev + douBuy <= dou2JieT)
            {
                strTotalTemp += "，已超1阶(" + dou1JieT.ToString("F0") + ")水量，建议少购水。";
            }
            else if (douPrev + douBuy > dou2JieT)
            {
                strTotalTemp += "，已超2阶(" + dou2JieT.ToString("F0") + ")水量，建议少购水。";
            }
            else
            {
                strTotalTemp += "。";
            }
            frmSellDef.lblTotalChargeCount.Text = strTotalTemp;

            return douJine;
        }

        /// <summary>
        ///  检查新卡接口
        /// </summary>
        /// <remarks>
        /// <seealso cref="CheckNewCard(frmSellDef frmSellDef, CardEntity clsCardEntity)"/>
        /// </remarks>
        /// <param name="frmSellDef">售卡视图窗体</param>
        /// <param name="clsCardEntity">卡功能实体</param>
        /// <returns>true：检查成功,false：，检查失败</returns>
        public override bool CheckNewCard(frmSellDef frmSellDef, CardEntity clsCardEntity)
        {
            // For a build card the check passes only when the user has no enabled account whose
            // kind is in the fixed meter list. For a purse card it passes only when the card's
            // meter number equals AC_MeterNo of the matching account. Every other card kind fails.
            // The six conditions follow the same index pattern as in SetFormView, with an added
            // AccountKind join.
            int iUserId = int.Parse(frmSellDef.txtUserId.Text.Trim());
            string strMeterNoField = "AC_MeterNo";

            string[] strTableNames = new string[] { "UserInfo", "Account", "Price", "AccountKind" };
            string[] strFieldNames = new string[] { "U_Id", "AC_PriceId", "P_AccKindId", "AK_MeterId", "U_Id", "AC_Enabled" };
            string[] strRelations = new string[] { "=", "=", "=", " in ", "=", "=" };
            string[] strValues = new string[] { "AC_UserId", "P_Id", "AK_Id", "(1,2,3,4,5,9,41,58)", iUserId.ToString(), "1" };
            string[] strLogics = new string[] { "and", "and", "and", "and", "and", "" };

            if (clsCardEntity.m_iCardKind == (int)COM_CARD.BUILDCARD)
            {
                if (m_clsDbOperate.CheckRecord(strTableNames, strFieldNames, strRelations, strValues, strLogics))//判断用户个人信息表中是否有该客户的信息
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
                // The stored meter number comes back as a string and is parsed before the
                // comparison, with "-1" passed as the last argument to GetFieldValue.
                if (clsCardEntity.m_iMeterNo != int.Parse(m_clsDbOperate.GetFieldValue(strTableNames, strMeterNoField, strFieldNames, strRelations, strValues, strLogics, "-1")))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else//其它
            {
                return false;
            }
        }

        /// <summary>
        /// 检查 售卡窗体输入接口
        /// </summary>
        /// <param name="frmSellDef">售卡窗体</param>
        /// <returns>true：检查成功, false：检查失败</returns>
        public override bool CheckText(frmSellDef frmSellDef)
        {
            // With i at 0 the bound is the last index of the trimmed text, so a comma or period is
            // accepted only as the final character. Example: "12.5" is rejected because '.' is at
            // index 2 and the last index is 3, while "12." passes this check.
            int i = 0;
            int length = frmSellDef.txtAmount.Text.Trim().Length;
            if ((frmSellDef.txtAmount.Text.IndexOf(',') < (length - i - 1)) && (frmSellDef.txtAmount.Text.IndexOf(',') >= 0))
            {
                MessageBox.Show(m_clsIniFile.ReadFile("frmSellDef", "Message15"), "",
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            else if ((frmSellDef.txtAmount.Text.IndexOf('.') < (length - i - 1)) && (frmSellDef.txtAmount.Text.IndexOf('.') >= 0))
            {
                MessageBox.Show(m_clsIniFile.ReadFile("frmSellDef", "Message15"), "",
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }

            //此次设定量大于允许限量的检查
            double douLimit = double.Parse(m_clsDbOperate.GetFieldValue("AccountKind",
                                                        "AK_LimitAmount",
                                                        "AK_Name",
                                                        "=", m_clsDbOperate.ToDbString(frmSellDef.cboAccountKind.Text.Trim()), "-1").Trim());
            // The limit is AK_LimitAmount of the kind selected by name, and an amount equal to it
            // passes. Example: with a limit of 9999, an amount of 10000 is rejected and the
            // message shows 9999.
            if (double.Parse(frmSellDef.txtAmount.Text.Trim()) > douLimit)
            {
                MessageBox.Show(m_clsIniFile.ReadFile("frmSellDef", "Message19") + douLimit.ToString(), "",
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 得到卡功能实体接口
        /// </summary>
        /// <param name="frmSellDef">售卡窗体</param>
        /// <param name="clsDetailEntity">明细功能实体</param>
        /// <param name="iMeterNo">仪表号</param>
        /// <returns>卡的功能实体</returns>
        /// <remarks>
        /// <seealso cref="CardEntity GetCardEntity(frmSellDef frmSellDef, DetailEntity clsDetailEntity, int iMeterNo)"/>
        /// </remarks>
        public override CardEntity GetCardEntity(frmSellDef frmSellDef, DetailEntity clsDetailEntity, int iMeterNo)
        {
            // Builds a purse card for a sale. The meter number, the block and the system password
            // are set here, the block and password being read by the selected kind name. Unlike
            // the card-form version of GetCardEntity, no system code or limits are loaded.
            CardEntity clsCardEntity = new CardEntity();
            clsCardEntity.m_iMeterNo = iMeterNo; ;
            clsCardEntity.m_iCardKind = (int)COM_CARD.PURSECARD;
            clsCardEntity.m_iOperateBlock = int.Parse(m_clsDbOperate.GetFieldValue("AccountKind",
                                                                                "AK_Block",
                                                                                "AK_Name",
                                                                                "=", m_clsDbOperate.ToDbString(frmSellDef.cboAccountKind.Text.Trim()), "-1").Trim());
            clsCardEntity.m_clsSystemPara.m_iSysPsw = int.Parse(m_clsDbOperate.GetFieldValue("AccountKind",
                                                                                            "AK_SysPsw",
                                                                                            "AK_Name",
                                                                                            "=", m_clsDbOperate.ToDbString(frmSellDef.cboAccountKind.Text.Trim()), "-1").Trim());

            // The charge amount and saving number go into the parameter set numbered by the block.
            // A block outside 1 to 4 leaves all four sets unwritten.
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
            else if (clsCardEntity.m_iOperateBlock == 4)
            {
                clsCardEntity.m_clsMeterPara4.m_clsWritePara.m_dAmount = clsDetailEntity.ChargeAmount;
                clsCardEntity.m_clsMeterPara4.m_clsWritePara.m_iSavingNo = clsDetailEntity.SavingNo;
            }
            return clsCardEntity;
        }


        /// <summary>
        /// 得到新的仪表号
        /// </summary>
        /// <returns>仪表号</returns>
        /// <remarks>
        ///     <seealso cref="int GetNewMeterNo(frmSellDef frmSellDef)"/>
        /// </remarks>
        public override int GetNewMeterNo(frmSellDef frmSellDef)
        {

            // A user who already has an enabled account of this meter list keeps its meter number,
            // so repeated sales reuse the same number.
            int iUserId = int.Parse(frmSellDef.txtUserId.Text.Trim());
            string[] strTableNames = new string[] { "UserInfo", "Account", "Price", "AccountKind" };
            string[] strSelects = new string[] { "*" };
            string[] strFieldNames = new string[] { "U_Id", "AC_PriceId", "P_AccKindId", "AK_MeterId", "U_Id", "AC_Enabled" };
            string[] strRelations = new string[] { "=", "=", "=", " in ", "=", "=" };
            string[] strValues = new string[] { "AC_UserId", "P_Id", "AK_Id", "(1,2,3,4,5,9,41,58)", iUserId.ToString(), "1" };
            string[] strLogics = new string[] { "and", "and", "and", "and","and","" };
            string strOther = "order by U_Id";
            using (DbDataReader Reader = m_clsDbOperate.GetRecord(strTableNames, strSelects, strFieldNames, strRelations, strValues, strLogics, strOther))
            {
                if (Reader.Read())
                {
                    return (int)Reader["AC_MeterNo"];
                }
            }
            // A new Random is created on every call. Next(25) gives 0 to 24, so the search range
            // starts at 0, 2000 and so on up to 48000. The new number is one above the largest
            // value GetMaxValue returns for that start; for example, 6013 gives 6014.
            Random rnd = new Random();
            //仪表号按2000分段，随机选取一个段
            int iRangeStart = rnd.Next(25) * 2000;//0~24乘以2000
            return (int)m_clsDbOperate.GetMaxValue("Account", "AC_MeterNo", iRangeStart) + 1; //帐户表最大(iRangeStart~iRangeStart + 2000)卡号
        }

        /// <summary>
        /// 卡内余额
        /// </summary>
        /// <param name="frmSellDef"></param>
        /// <returns></returns>
        public override double CardLeave(frmSellDef frmSellDef)
        {
            // The card balance is the amount typed on the sale form. It throws FormatException
            // when the box is empty or not a number.
            return double.Parse(frmSellDef.txtAmount.Text.Trim());
        }

        /// <summary>
        /// 得到帐户功能实体接口
        /// </summary>
        /// <param name="clsCardEntity">卡功能实体</param>
        /// <param name="iAccKindId">账户类型ID</param>
        /// <returns>帐户的功能实体</returns>
        /// <remarks>
        ///     <seealso cref="AccountEntity GetAccountEntity(CardEntity clsCardEntity, int iAccKindId)"/>
        /// </remarks>
        public override AccountEntity GetAccountEntity(CardEntity clsCardEntity, int iAccKindId)
        {
            // Builds the account from three sources in order. First the user is found by the
            // card's meter number among enabled accounts, with -1 when none is found. Next the
            // account and price ids are resolved for that user and kind, and the stored status
            // fields are loaded. Finally values read from the card's block override them when the
            // card carries meter readings.
            AccountEntity clsAccount = new AccountEntity();
            // The block number decides which card parameter set is read at the end of the method.
            // It is parsed from AK_Block, with "-1" passed as the last argument to GetFieldValue.
            int iBlock = int.Parse(m_clsDbOperate.GetFieldValue("AccountKind", "AK_Block", "AK_Id", "=", iAccKindId.ToString(), "-1"));
            using (DbDataReader Reader = m_clsDbOperate.GetRecord(
                "Account",
                "AC_UserId",
                "AC_MeterNo",
                "=",
                clsCardEntity.m_iMeterNo.ToString(),
                "and AC_Enabled = 1"))
            {

                if (Reader.Read())
                    clsAccount.UserId = int.Parse(Reader["AC_UserId"].ToString());
                else
                    clsAccount.UserId = -1;
            }

            string[] strTableMoneyNames = new string[] { "UserInfo", "Account", "Price" };
            string[] strMoneyFieldNames = new string[] { "U_Id", "AC_PriceId", "P_AccKindId", "U_Id", "AC_Enabled" };
            string[] strMoneyValues = new string[] { "AC_UserId", "P_Id", iAccKindId.ToString(), clsAccount.UserId.ToString(), "1" };
            string[] strMoneyRelations = new string[] { "=", "=", "=", "=", "=" };
            string[] strMoneyLogics = new string[] { "and", "and", "and", "and", "" };

            // The account id and the price id use the same five-condition join and are fetched by
            // two separate queries.
            clsAccount.Id = int.Parse(m_clsDbOperate.GetFieldValue(strTableMoneyNames, "AC_Id", strMoneyFieldNames, strMoneyRelations, strMoneyValues, strMoneyLogics, "-1"));
            clsAccount.PriceId = int.Parse(m_clsDbOperate.GetFieldValue(strTableMoneyNames, "P_Id", strMoneyFieldNames, strMoneyRelations, strMoneyValues, strMoneyLogics, "-1"));
            clsAccount.MeterNo = clsCardEntity.m_iMeterNo;


            using (DbDataReader Reader = m_clsDbOperate.GetRecord(
                "Account",
                "*",
                "AC_Id",
                "=",
                clsAccount.Id.ToString(),
                "order by  AC_Id"))
            {
                // Only the first row is used. These stored values remain in the result whenever
                // the card's return flag is not 1.
                if (Reader.Read())
                {
                    clsAccount.MotStatus = (int)Reader["AC_MotStatus"];
                    clsAccount.OverFlat = (int)Reader["AC_OverFlat"];
                    clsAccount.Electric = (int)Reader["AC_Electric"];
                    clsAccount.OtherFlag = (int)Reader["AC_OtherFlag"];
                    clsAccount.LeaveAmount = double.Parse(Reader["AC_LeaveAmount"].ToString());
                    clsAccount.Enabled = (int)Reader["AC_Enabled"];
                    clsAccount.MeterSn = Reader["AC_MeterSn"].ToString().Trim();
                    clsAccount.StartCode = double.Parse(Reader["AC_StartCode"].ToString());
                }
            }
            // A return flag of 1 means the card holds values read from the meter: status fields
            // and the remaining amount are taken from it, and CardLeave is set to 0. A nonzero
            // over-limit flag stores the amount negated, so a reading of 5 becomes -5. Any other
            // flag keeps the stored status and uses the amount still written on the card.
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
            else if (iBlock == 4)
            {
                clsAccount.BrushFlag = clsCardEntity.m_clsMeterPara4.m_iReturnFlag;
                if (clsAccount.BrushFlag == 1)
                {
                    clsAccount.MotStatus = clsCardEntity.m_clsMeterPara4.m_clsReadPara.m_iMotStatus;
                    clsAccount.OverFlat = clsCardEntity.m_clsMeterPara4.m_clsReadPara.m_iOverFlat;
                    clsAccount.Electric = clsCardEntity.m_clsMeterPara4.m_clsReadPara.m_iElectric;
                    clsAccount.OtherFlag = clsCardEntity.m_clsMeterPara4.m_clsReadPara.m_iOtherFlag;
                    if (clsAccount.OverFlat == 0)
                    {
                        clsAccount.LeaveAmount = clsCardEntity.m_clsMeterPara4.m_clsReadPara.m_dLeaveAmount;
                    }
                    else
                    {
                        clsAccount.LeaveAmount = -clsCardEntity.m_clsMeterPara4.m_clsReadPara.m_dLeaveAmount;
                    }
                    clsAccount.CardLeave = 0;
                }
                else
                {
                    clsAccount.CardLeave = clsCardEntity.m_clsMeterPara4.m_clsWritePara.m_dAmount;
                }
            }
            return clsAccount;
        }

        /// <summary>
        /// 设置 卡窗体视图接口
        /// </summary>
        /// <param name="frmCardDef">卡窗体视图窗体</param>
        /// <remarks>
        ///     <seealso cref="SetViewForm(frmCardDef frmCardDef)"/>
        /// </remarks>
        public override void SetViewForm(frmCardDef frmCardDef)
        {
            // Exactly eight card kinds are listed in a fixed order. GetCardEntity maps the
            // selected position to a card kind code, so the order of these Add calls must match
            // its switch.
            base.SetViewForm(frmCardDef);
            frmCardDef.cboCardKind.Items.Clear();
            frmCardDef.cboCardKind.Items.Add(m_clsIniFile.ReadFile("CardKind", "NewCard").Trim());
            frmCardDef.cboCardKind.Items.Add(m_clsIniFile.ReadFile("CardKind", "SetCard").Trim());
            frmCardDef.cboCardKind.Items.Add(m_clsIniFile.ReadFile("CardKind", "ClearCard").Trim());
            frmCardDef.cboCardKind.Items.Add(m_clsIniFile.ReadFile("CardKind", "CheckCard").Trim());
            frmCardDef.cboCardKind.Items.Add(m_clsIniFile.ReadFile("CardKind", "StatusCard").Trim());
            frmCardDef.cboCardKind.Items.Add(m_clsIniFile.ReadFile("CardKind", "ValueCard").Trim());
            frmCardDef.cboCardKind.Items.Add(m_clsIniFile.ReadFile("CardKind", "TimeCard").Trim());
            frmCardDef.cboCardKind.Items.Add(m_clsIniFile.ReadFile("CardKind", "ClearingCard").Trim());
            if (frmCardDef.cboCardKind.Items.Count > 0)
                frmCardDef.cboCardKind.SelectedIndex = 0;
        }

        /// <summary>
        /// 得到卡功能实体接口
        /// </summary>
        /// <param name="frmCardDef">卡窗体视图窗体</param>
        /// <returns>卡功能实体</returns>
        /// <remarks>
        ///     <seealso cref="CardEntity GetCardEntity(frmCardDef frmCardDef)"/>
        /// </remarks>
        public override CardEntity GetCardEntity(frmCardDef frmCardDef)
        {
            CardEntity clsCardEntity = new CardEntity();

            // Every system parameter of the kind is read with its own query by id. m_iMeterKind
            // holds the block minus one, shifted left by four bits: block 1 gives 0, block 2 gives
            // 16, block 3 gives 32 and block 4 gives 48.
            int iAccKindId = AccountKindEntityCtr.NameToId(frmCardDef.txtAccountKind.Text.Trim());
            clsCardEntity.m_iOperateBlock = int.Parse(m_clsDbOperate.GetFieldValue("AccountKind", "AK_Block", "AK_Id", "=", iAccKindId.ToString(), "-1").Trim());
            clsCardEntity.m_clsSystemPara.m_iSysPsw = int.Parse(m_clsDbOperate.GetFieldValue("AccountKind", "AK_SysPsw", "AK_Id", "=", iAccKindId.ToString(), "-1").Trim());
            clsCardEntity.m_clsSystemPara.m_iSysCode = int.Parse(m_clsDbOperate.GetFieldValue("AccountKind", "AK_SysCode", "AK_Id", "=", iAccKindId.ToString(), "-1").Trim());
            clsCardEntity.m_clsSystemPara.m_dLimitAmount = double.Parse(m_clsDbOperate.GetFieldValue("AccountKind", "AK_LimitAmount", "AK_Id", "=", iAccKindId.ToString(), "-1").Trim());
            clsCardEntity.m_clsSystemPara.m_dStoredAmount = double.Parse(m_clsDbOperate.GetFieldValue("AccountKind", "AK_StoredAmount", "AK_Id", "=", iAccKindId.ToString(), "-1").Trim());
            clsCardEntity.m_clsSystemPara.m_dWeakPrompt = double.Parse(m_clsDbOperate.GetFieldValue("AccountKind", "AK_WeakPrompt", "AK_Id", "=", iAccKindId.ToString(), "-1").Trim());
            clsCardEntity.m_clsSystemPara.m_dOverFlat = double.Parse(m_clsDbOperate.GetFieldValue("AccountKind", "AK_OverFlat", "AK_Id", "=", iAccKindId.ToString(), "-1").Trim());
            clsCardEntity.m_clsSystemPara.m_iMeterKind = ((clsCardEntity.m_iOperateBlock - 1) << 4);
            // The date parts come from dtpDate and the time parts from dtpTime, so the two pickers
            // are combined into one value.
            clsCardEntity.m_clsTimePara.m_iYear = frmCardDef.dtpDate.Value.Year;
            clsCardEntity.m_clsTimePara.m_iMonth = frmCardDef.dtpDate.Value.Month;
            clsCardEntity.m_clsTimePara.m_iDay = frmCardDef.dtpDate.Value.Day;
            clsCardEntity.m_clsTimePara.m_iHour = frmCardDef.dtpTime.Value.Hour;
            clsCardEntity.m_clsTimePara.m_iMinute = frmCardDef.dtpTime.Value.Minute;
            clsCardEntity.m_clsTimePara.m_iSecond = frmCardDef.dtpTime.Value.Second;

            // Maps the combo position to a card kind code: position 0 gives 100, positions 1 to 6
            // give 2 to 7, and position 7 gives 10. No selection (-1) or any other value gives -1.
            switch (frmCardDef.cboCardKind.SelectedIndex)
            {
                case 0:
                    clsCardEntity.m_iCardKind = 100;
                    break;
                case 1: clsCardEntity.m_iCardKind = 2;
                    break;
                case 2: clsCardEntity.m_iCardKind = 3;
                    break;
                case 3: clsCardEntity.m_iCardKind = 4;
                    break;
                case 4: clsCardEntity.m_iCardKind = 5;
                    break;
                case 5: clsCardEntity.m_iCardKind = 6;
                    break;
                case 6: clsCardEntity.m_iCardKind = 7;
                    break;
                case 7: clsCardEntity.m_iCardKind = 10;
                    break;
                default: clsCardEntity.m_iCardKind = -1;
                    break;
            }
            return clsCardEntity;
        }


        /// <summary>
        /// 填充 卡窗体视图接口
        /// </summary>
        /// <param name="frmCardDef">卡窗体视图窗体</param>
        /// <param name="clsCardEntity">卡功能实体</param>
        /// <remarks>
        ///     <seealso cref="FillView(frmCardDef frmCardDef, CardEntity clsCardEntity)"/>
        /// </remarks>
        public override void FillView(frmCardDef frmCardDef, CardEntity clsCardEntity)
        {
            // The list is cleared first, so each call shows only the current card. Codes 0 and 1
            // show just the kind name, code 2 shows the full system parameters, codes 3 to 6 and
            // 10 add the system code, and code 7 adds the six time fields. Any other code is shown
            // as UnknowCard.
            frmCardDef.lstvCardInfo.Items.Clear();
            switch (clsCardEntity.m_iCardKind)
            {
                case 0:
                    // The variable item is declared in the first switch section; C# gives all
                    // sections of a switch one scope, so the later sections assign and reuse the
                    // same variable.
                    ListViewItem item = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("CardKind", "CardKind").Trim());
                    item.SubItems.Add(m_clsIniFile.ReadFile("CardKind", "NewCard").Trim());
                    break;
                case 1:
                    item = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("CardKind", "CardKind").Trim());
                    item.SubItems.Add(m_clsIniFile.ReadFile("CardKind", "UserCard").Trim());
                    break;
                case 2:
                    item = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("CardKind", "CardKind").Trim());
                    item.SubItems.Add(m_clsIniFile.ReadFile("CardKind", "SetCard").Trim());
                    item = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("AccountKind", "AK_SysCode").Trim());
                    // The code is padded to four digits and the password to eight, the same widths
                    // used on the account form: 81 shows as "0081".
                    item.SubItems.Add(clsCardEntity.m_clsSystemPara.m_iSysCode.ToString("D4"));
                    item = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("AccountKind", "AK_SysPsw").Trim());
                    item.SubItems.Add(clsCardEntity.m_clsSystemPara.m_iSysPsw.ToString("D8"));
                    item = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("AccountKind", "AK_OverFlat").Trim());
                    // The four amounts are shown as whole numbers followed by the Units2 text.
                    item.SubItems.Add(clsCardEntity.m_clsSystemPara.m_dOverFlat.ToString("F0") + m_clsIniFile.ReadFile("Units", "Units2").Trim());
                    item = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("AccountKind", "AK_WeakPrompt").Trim());
                    item.SubItems.Add(clsCardEntity.m_clsSystemPara.m_dWeakPrompt.ToString("F0") + m_clsIniFile.ReadFile("Units", "Units2").Trim());
                    item = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("AccountKind", "AK_LimitAmount").Trim());
                    item.SubItems.Add(clsCardEntity.m_clsSystemPara.m_dLimitAmount.ToString("F0") + m_clsIniFile.ReadFile("Units", "Units2").Trim());
                    item = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("AccountKind", "AK_StoredAmount").Trim());
                    item.SubItems.Add(clsCardEntity.m_clsSystemPara.m_dStoredAmount.ToString("F0") + m_clsIniFile.ReadFile("Units", "Units2").Trim());
                    break;
                case 3:
                    item = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("CardKind", "CardKind").Trim());
                    item.SubItems.Add(m_clsIniFile.ReadFile("CardKind", "ClearCard").Trim());
                    item = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("AccountKind", "AK_SysCode").Trim());
                    item.SubItems.Add(clsCardEntity.m_clsSystemPara.m_iSysCode.ToString("D4"));
                    break;
                case 4:
                    item = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("CardKind", "CardKind").Trim());
                    item.SubItems.Add(m_clsIniFile.ReadFile("CardKind", "CheckCard").Trim());
                    item = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("AccountKind", "AK_SysCode").Trim());
                    item.SubItems.Add(clsCardEntity.m_clsSystemPara.m_iSysCode.ToString("D4"));
                    break;
                case 5:
                    item = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("CardKind", "CardKind").Trim());
                    item.SubItems.Add(m_clsIniFile.ReadFile("CardKind", "StatusCard").Trim());
                    item = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("AccountKind", "AK_SysCode").Trim());
                    item.SubItems.Add(clsCardEntity.m_clsSystemPara.m_iSysCode.ToString("D4"));
                    break;
                case 6:
                    item = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("CardKind", "CardKind").Trim());
                    item.SubItems.Add(m_clsIniFile.ReadFile("CardKind", "ValueCard").Trim());
                    item = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("AccountKind", "AK_SysCode").Trim());
                    item.SubItems.Add(clsCardEntity.m_clsSystemPara.m_iSysCode.ToString("D4"));
                    break;
                case 7:
                    item = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("CardKind", "CardKind").Trim());
                    item.SubItems.Add(m_clsIniFile.ReadFile("CardKind", "TimeCard").Trim());
                    item = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("AccountKind", "AK_SysCode").Trim());
                    item.SubItems.Add(clsCardEntity.m_clsSystemPara.m_iSysCode.ToString("D4"));
                    // The six time values are labelled by ini entries Units21 to Units26 and shown
                    // without padding, so a month of 3 appears as "3".
                    item = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("Units", "Units21").Trim());
                    item.SubItems.Add(clsCardEntity.m_clsTimePara.m_iYear.ToString());
                    item = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("Units", "Units22").Trim());
                    item.SubItems.Add(clsCardEntity.m_clsTimePara.m_iMonth.ToString());
                    item = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("Units", "Units23").Trim());
                    item.SubItems.Add(clsCardEntity.m_clsTimePara.m_iDay.ToString());
                    item = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("Units", "Units24").Trim());
                    item.SubItems.Add(clsCardEntity.m_clsTimePara.m_iHour.ToString());
                    item = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("Units", "Units25").Trim());
                    item.SubItems.Add(clsCardEntity.m_clsTimePara.m_iMinute.ToString());
                    item = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("Units", "Units26").Trim());
                    item.SubItems.Add(clsCardEntity.m_clsTimePara.m_iSecond.ToString());
                    break;
                case 10:
                    item = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("CardKind", "CardKind").Trim());
                    item.SubItems.Add(m_clsIniFile.ReadFile("CardKind", "ClearingCard").Trim());
                    item = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("AccountKind", "AK_SysCode").Trim());
                    item.SubItems.Add(clsCardEntity.m_clsSystemPara.m_iSysCode.ToString("D4"));
                    break;
                default:
                    // Any card kind code not listed above, including codes that GetCardEntity can
                    // produce, is shown only as an unknown card.
                    item = frmCardDef.lstvCardInfo.Items.Add(m_clsIniFile.ReadFile("CardKind", "CardKind").Trim());
                    item.SubItems.Add(m_clsIniFile.ReadFile("CardKind", "UnknowCard").Trim());
                    break;
            }
        }

        /// <summary>
        /// 得到 其它单位接口
        /// </summary>
        /// <returns>其它单位</returns>
        /// <remarks>
        ///     <seealso cref="string GetUnits()"/>
        /// </remarks>
        public override string GetUnits()
        {
            // Returns the same Units2 text that labels every amount field in this class.
            return m_clsIniFile.ReadFile("Units", "Units2").Trim();
        }

        /// <summary>
        /// 格式化金额
        /// </summary>
        /// <param name="dValue">金额</param>
        /// <returns>金额字符串</returns>
        /// <remarks>
        ///     <seealso cref="string FormatAmount(double dValue)"/>
        /// </remarks>
        public override string FormatAmount(double dValue)
        {
            // Formats amounts as whole numbers, the same F0 used by FormatEntity for account
            // kinds. Example: 12.4 becomes "12".
            return dValue.ToString("F0");
        }
    }
}
