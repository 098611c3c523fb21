/*
 * Adapts the shared meter workflow to one meter type by overriding Meter_Base hooks for four
 * screens: price definition, account-kind definition, card sale, and card making and reading. The
 * layout hooks (SetViewForm and SetFormView) hide, relabel and preset controls. CheckInputKey,
 * CheckText and FormatEntity limit, validate and round what was typed. For a sale, CheckNewCard
 * and CheckText validate, GetNewMeterNo reuses or picks a meter number, and GetCardEntity packs
 * the end date into a purse card and writes that date to the Account row. GetAccountEntity and
 * FillView turn a card that was read back into account data and list rows. All members share the
 * inherited m_clsDbOperate and m_clsIniFile, and the meter-id list (1,2,3,4,5,9,41,58) recurs in
 * several queries to group the account kinds that share one password, code and block scheme.
 */
using System;
using System.Data.Common;
using System.Data.OleDb;
using System.Drawing;
using System.Windows.Forms;
using App.View;
using Bus.Entity;
using Bus.Meter;
using Bus.Public;
using Fra.DBServer;
namespace Bus.Meter
{
    /// <summary>
    /// Sealed, and every member overrides a Meter_Base member except the public static IntToBCD
    /// helper, which GetCardEntity(frmSellDef, ...) uses to pack the day of the end date.
    /// </summary>
    public sealed class Meter_R74X_YKT : Bus.Meter.Meter_Base
    {
        /// <summary>
        /// Reduces the price form to a single price group. The second price, date and level groups
        /// are hidden, the price-length selector is hidden, and the remaining group and the two
        /// buttons are moved to fixed heights.
        /// </summary>
        public override void SetViewForm(frmPriceDef frmPriceDef)
        {

            frmPriceDef.grpPrice2.Visible = false;
            frmPriceDef.grpDate.Visible = false;
            frmPriceDef.grpEleLevel.Visible = false;
            
            // All four unit labels read the same Units17 key, so they show the same unit text.
            // Changing one label alone means reading a different key for it.
            frmPriceDef.lblOtherUnits1.Text = this.m_clsIniFile.ReadFile("Units", "Units17").Trim();
            frmPriceDef.lblOtherUnits2.Text = this.m_clsIniFile.ReadFile("Units", "Units17").Trim();
            frmPriceDef.lblPriceUnits1.Text = this.m_clsIniFile.ReadFile("Units", "Units17").Trim();
            frmPriceDef.lblBaseUnits1.Text = this.m_clsIniFile.ReadFile("Units", "Units17").Trim();

            // Only the Y coordinate changes. Each new Point reuses the control's current X, so the
            // price group lands at y 100 and both buttons line up at y 400.
            frmPriceDef.grpPrice1.Location = new Point(frmPriceDef.grpPrice1.Location.X, 100);
            frmPriceDef.btnOk.Location = new Point(frmPriceDef.btnOk.Location.X, 400);
            frmPriceDef.btnCancel.Location = new Point(frmPriceDef.btnCancel.Location.X, 400);

            frmPriceDef.lblPriceLen.Visible = false;
            frmPriceDef.cboPriceLen.Visible = false;
            // The length selector is hidden, but index 0 is still set so that later code reading
            // it gets a defined value.
            frmPriceDef.cboPriceLen.SelectedIndex = 0;
        }

        /// <summary>
        /// Only txtPrice1 is range-checked. The INI message is shown with the limit text "999.99"
        /// appended. Empty or non-numeric text makes double.Parse throw a FormatException rather
        /// than return false.
        /// </summary>
        public override bool CheckText(frmPriceDef frmPriceDef)
        {
            // The test is strictly greater than, so 999.99 itself passes and 999.991 is refused.
            if (double.Parse(frmPriceDef.txtPrice1.Text) > 999.99)
            {
                MessageBox.Show(this.m_clsIniFile.ReadFile("frmPriceDef", "Message5")
                    + "999.99", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Each value makes a round trip through a six-decimal string. For example, 1.23456789
        /// formats as "1.234568" and parses back as 1.234568. Because formatting and parsing use
        /// the same culture, the separator survives the trip.
        /// </summary>
        public override void FormatEntity(ref PriceEntity clsPrice)
        {
            // Values are rounded to 6 decimals, to match the 6-decimal input limit in
            // CheckInputKey.
            clsPrice.Base1 = double.Parse(clsPrice.Base1.ToString("F6"));
            clsPrice.Other1 = double.Parse(clsPrice.Other1.ToString("F6"));
            clsPrice.Other2 = double.Parse(clsPrice.Other2.ToString("F6"));
            clsPrice.Price1 = double.Parse(clsPrice.Price1.ToString("F6"));
           
        }

        /// <summary>
        /// Controls are matched by Name, not by reference. When one of the three named boxes is
        /// being edited and CheckBit, given 6, returns true, the method returns false. Any other
        /// box returns true, including txtPrice1, which is not passed to CheckBit here.
        /// </summary>
        public override bool CheckInputKey(frmPriceDef frmPriceDef, TextBox txtTextBox)
        {
            //限制输入格式
            if (frmPriceDef.txtBase1.Name == txtTextBox.Name)
            {
                if (this.CheckBit(txtTextBox, 6))
                {
                    return false;
                }
            }
            if (frmPriceDef.txtOther1.Name == txtTextBox.Name)
            {
                if (this.CheckBit(txtTextBox, 6))
                {
                    return false;
                }
            }
            if (frmPriceDef.txtOther2.Name == txtTextBox.Name)
            {
                if (this.CheckBit(txtTextBox, 6))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The four block entries are added in a fixed order, so cboBlock.SelectedIndex 0 to 3
        /// stands for blocks 1 to 4. CheckText stores this as SelectedIndex + 1, and GetCardEntity
        /// later reads it back from AK_Block.
        /// </summary>
        public override void SetViewForm(frmAccountDef frmAccountDef)
        {

            // The base layout runs first, so every setting below overrides whatever the base puts
            // in these controls.
            base.SetViewForm(frmAccountDef);
            // cboMeterNum is emptied here and hidden at the end, so this form offers no
            // meter-number choice for this type.
            frmAccountDef.cboMeterNum.Items.Clear();
            frmAccountDef.cboBlock.Items.Clear();
            frmAccountDef.cboBlock.Items.Add(this.m_clsIniFile.ReadFile("Block", "Num1").Trim());
            frmAccountDef.cboBlock.Items.Add(this.m_clsIniFile.ReadFile("Block", "Num2").Trim());
            frmAccountDef.cboBlock.Items.Add(this.m_clsIniFile.ReadFile("Block", "Num3").Trim());
            frmAccountDef.cboBlock.Items.Add(this.m_clsIniFile.ReadFile("Block", "Num4").Trim());

            // These AK_MeterId values are the account kinds that share a system password and code.
            // If any of them already exists, its password and code are shown locked, so a new kind
            // reuses the same pair.
            using (DbDataReader clsDbDataReader = this.m_clsDbOperate.GetRecord("AccountKind", "*", "AK_MeterId", " in ", "(1,2,3,4,5,9,41,58)", "order by AK_Id"))
            {
                // Only the first row in AK_Id order is read, so among the listed kinds the one
                // with the lowest id supplies the password and code.
                if (clsDbDataReader.Read())
                {
                    // The int casts expect integer columns. "D8" pads the password to eight digits
                    // (1234 shows as "00001234") and "D4" pads the code to four ("81" becomes
                    // "0081"), matching the lengths CheckText demands.
                    frmAccountDef.txtSysPsw.Text = ((int)clsDbDataReader["AK_SysPsw"]).ToString("D8").Trim();
                    // A '*' mask plus disabling hides the shared password and keeps it from being
                    // edited.
                    frmAccountDef.txtSysPsw.PasswordChar = '*';
                    frmAccountDef.txtSysPsw.Enabled = false;
                    frmAccountDef.txtSysCode.Text = ((int)clsDbDataReader["AK_SysCode"]).ToString("D4").Trim();
                    frmAccountDef.txtSysCode.Enabled = false;
                }
                else //新增
                {
                    // Only when no such kind exists are a default password and code offered, and
                    // they stay editable.
                    frmAccountDef.txtSysPsw.Text = "87654321";
                    // The '\0' mask turns masking off, so the default password can be read and
                    // changed.
                    frmAccountDef.txtSysPsw.PasswordChar = '\0';
                    frmAccountDef.txtSysPsw.Enabled = true;
                    frmAccountDef.txtSysCode.Text = "7781";
                }
            }

            // An existing account kind keeps its block, because sale cards find their data by
            // AK_Block. New kinds may choose one of the four blocks.
            if (this.m_clsDbOperate.CheckRecord("AccountKind", "AK_Id", "=", frmAccountDef.txtId.Text.Trim()))//修改
            {
                // The same CheckRecord test on txtId appears in CheckText, where it limits the
                // block-uniqueness check to new kinds.
                frmAccountDef.cboBlock.Enabled = false;
            }
            else //新增
            {
                frmAccountDef.cboBlock.Enabled = true;

                // A new kind starts at 9999, the largest value CheckText accepts. txtLimitAmount
                // is disabled a few lines below, so the user cannot change this default.
                frmAccountDef.txtLimitAmount.Text = "9999";
                // The default name is the text of the selected meter kind. The user can still edit
                // it.
                frmAccountDef.txtName.Text = frmAccountDef.cboMeterKind.Text.Trim();
            }

            // Five amount labels take the Units8 text, and the level label is blanked.
            frmAccountDef.lblLimitAmountUnits.Text = this.m_clsIniFile.ReadFile("Units", "Units8");
            frmAccountDef.txtLimitAmount.Enabled = false;
            frmAccountDef.lblStoredAmountUnits.Text = this.m_clsIniFile.ReadFile("Units", "Units8");
            frmAccountDef.txtStoredAmount.Enabled = true;
            frmAccountDef.lblWeakPromptUnits.Text = this.m_clsIniFile.ReadFile("Units", "Units8");
            frmAccountDef.txtWeakPrompt.Enabled = true;
            frmAccountDef.lblOverFlatUnits.Text = this.m_clsIniFile.ReadFile("Units", "Units8");
            frmAccountDef.txtOverFlat.Enabled = true;
            frmAccountDef.lblStrongPromptUnits.Text = this.m_clsIniFile.ReadFile("Units", "Units8");
            // Masking with '-' and disabling the box makes these two fields show dashes instead of
            // their values and keeps them out of reach.
            frmAccountDef.txtStrongPrompt.PasswordChar = '-';
            frmAccountDef.txtStrongPrompt.Enabled = false;
            frmAccountDef.lblEleLevelUnits.Text = "";
            frmAccountDef.txtEleLevel.PasswordChar = '-';
            frmAccountDef.txtEleLevel.Enabled = false;
            // The maximum-amount controls are hidden entirely, so this type never shows or edits
            // that value on this form.
            frmAccountDef.lblMaxAmount.Visible = false;
            frmAccountDef.lblMaxAmountUnits.Visible = false;
            frmAccountDef.txtMaxAmount.Visible = false;
            // The system code is editable exactly when the password is, that is, while no kind
            // shares them yet.
            frmAccountDef.txtSysCode.Enabled = frmAccountDef.txtSysPsw.Enabled;
            frmAccountDef.cboMeterNum.Visible = false;
            frmAccountDef.lblMeterNum.Visible = false;

        }

        /// <summary>
        /// The checks run in a fixed order and stop at the first failure. Each failure shows its
        /// INI message, some with the limit appended, and returns false. Only the block check
        /// depends on whether the kind is new. The numeric fields go through double.Parse or
        /// int.Parse, which throw on empty or non-numeric text.
        /// </summary>
        public override bool CheckText(frmAccountDef frmAccountDef)
        {

            if (!this.m_clsDbOperate.CheckRecord("AccountKind", "AK_Id", "=", frmAccountDef.txtId.Text.Trim()))
            {
                // The block is stored 1-based as SelectedIndex + 1. Within the listed meter ids,
                // no two new account kinds may share a block.
                if (this.m_clsDbOperate.CheckRecord(new string[] { "AccountKind" }, new string[] { "AK_MeterId", "AK_Block" }, new string[] { " in ", "=" }, new string[] { "(1,2,3,4,5,9,41,58)", (frmAccountDef.cboBlock.SelectedIndex + 1).ToString() }, new string[] { "and", "" }))
                {
                    MessageBox.Show(this.m_clsIniFile.ReadFile("frmAccountDef", "Message15"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return false;
                }
            }
            // Only upper bounds are tested here: 9999 for the limit and 99 for the three values
            // below. 9999 itself passes.
            if (double.Parse(frmAccountDef.txtLimitAmount.Text) > 9999)
            {
                MessageBox.Show(this.m_clsIniFile.ReadFile("frmAccountDef", "Message5")
                    + "9999", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            if (double.Parse(frmAccountDef.txtStoredAmount.Text) > 99)
            {
                MessageBox.Show(this.m_clsIniFile.ReadFile("frmAccountDef", "Message6")
                    + "99", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            if (double.Parse(frmAccountDef.txtWeakPrompt.Text) > 99)
            {
                MessageBox.Show(this.m_clsIniFile.ReadFile("frmAccountDef", "Message7")
                    + "99", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            if (double.Parse(frmAccountDef.txtOverFlat.Text) > 99)
            {
                MessageBox.Show(this.m_clsIniFile.ReadFile("frmAccountDef", "Message8")
                    + "99", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            // The empty-text test must come before the int.Parse below, which would throw on an
            // empty string.
            if (frmAccountDef.txtSysCode.Text.Length <= 0)
            {
                MessageBox.Show(this.m_clsIniFile.ReadFile("frmAccountDef", "Message11"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            // Values up to 9999 fit the four digits shown with "D4" in SetViewForm and FillView.
            if (int.Parse(frmAccountDef.txtSysCode.Text) > 9999)
            {
                MessageBox.Show(this.m_clsIniFile.ReadFile("frmAccountDef", "Message12")
                    + "9999", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            // An empty password gets its own message before the exact-length rule below is
            // applied.
            if (frmAccountDef.txtSysPsw.Text.Length <= 0)
            {
                MessageBox.Show(this.m_clsIniFile.ReadFile("frmAccountDef", "Message13"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            // The password must be exactly 8 characters, to match the "D8" format used when it is
            // shown.
            if (frmAccountDef.txtSysPsw.Text.Length != 8)
            {
                MessageBox.Show(this.m_clsIniFile.ReadFile("frmAccountDef", "Message14"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// F0 rounds each amount to a whole number before it is parsed back. For example, 12.7
        /// becomes "13" and then 13. Other fields of the entity are not touched.
        /// </summary>
        public override void FormatEntity(ref AccountKindEntity clsAccountKind)
        {
            // Amounts are rounded to whole units, to match the 0-decimal input limit.
            clsAccountKind.LimitAmount = double.Parse(clsAccountKind.LimitAmount.ToString("F0"));
            clsAccountKind.StoredAmount = double.Parse(clsAccountKind.StoredAmount.ToString("F0"));
            clsAccountKind.WeakPrompt = double.Parse(clsAccountKind.WeakPrompt.ToString("F0"));
            clsAccountKind.OverFlat = double.Parse(clsAccountKind.OverFlat.ToString("F0"));
        }

        /// <summary>
        /// Uses the same name-matching pattern as the price version, but passes 0 to CheckBit, in
        /// line with the whole-unit rounding in FormatEntity. Boxes not listed, such as txtSysCode
        /// and txtSysPsw, return true here.
        /// </summary>
        public override bool CheckInputKey(App.View.frmAccountDef frmAccountDef, TextBox txtTextBox)
        {
            //限制输入格式
            if (frmAccountDef.txtLimitAmount.Name == txtTextBox.Name)
            {
                if (this.CheckBit(txtTextBox, 0))
                {
                    return false;
                }
            }
            if (frmAccountDef.txtStoredAmount.Name == txtTextBox.Name)
            {
                if (this.CheckBit(txtTextBox, 0))
                {
                    return false;
                }
            }
            if (frmAccountDef.txtWeakPrompt.Name == txtTextBox.Name)
            {
                if (this.CheckBit(txtTextBox, 0))
                {
                    return false;
                }
            }
            if (frmAccountDef.txtOverFlat.Name == txtTextBox.Name)
            {
                if (this.CheckBit(txtTextBox, 0))
                {
                    return false;
                }
            }
          
            return true;
        }

        /// <summary>
        /// Builds the sale view for one user and one account kind: three list columns, at most one
        /// account row, and date pickers set from the stored end date. txtUserId must hold an
        /// integer, or int.Parse throws before anything is queried.
        /// </summary>
        public override void SetFormView(frmSellDef frmSellDef)
        {
            base.SetFormView(frmSellDef);

            // ListView.Clear removes columns as well as items, so the three columns added below do
            // not pile up when this method runs again.
            frmSellDef.lstvAccount.Clear();
            frmSellDef.chkStoredAmount.Enabled = false;
            int iUserId = int.Parse(frmSellDef.txtUserId.Text.Trim());
            int iAccountKindId = AccountKindEntityCtr.NameToId(frmSellDef.cboAccountKind.Text.Trim());
            frmSellDef.lstvAccount.Columns.Add(this.m_clsIniFile.ReadFile("Account", "AC_BrushFlag").Trim(),80);
            frmSellDef.lstvAccount.Columns.Add("截止日期", 130);
            frmSellDef.lstvAccount.Columns.Add(this.m_clsIniFile.ReadFile("Account", "AC_MeterNo").Trim(),100);

            // The arrays are read by position: field, relation, value, then the logic word that
            // joins it to the next condition. The first two pairs link U_Id to AC_UserId and
            // AC_PriceId to P_Id. The rest filter on this account kind, this user and AC_Enabled =
            // 1.
            using (DbDataReader clsDbDataReader = m_clsDbOperate.GetRecord(
              new string[] { "UserInfo", "Account","Price" },
              new string[] { "*" },
              new string[] { "U_Id", "AC_PriceId", "P_AccKindId","U_Id","AC_Enabled"},
              new string[] { "=", "=", "=","=","="},
              new string[] { "AC_UserId", "P_Id", iAccountKindId.ToString(),iUserId.ToString(),"1" },
              new string[] { "and", "and","and","and",""},
              "order by U_Id"))
            {
              
                // Only the first row is shown, even if several enabled accounts match.
                if (clsDbDataReader.Read())
                {
                    ListViewItem listViewItem = frmSellDef.lstvAccount.Items.Add(AccountEntityCtr.BrushFlagToName((int)clsDbDataReader["AC_BrushFlag"]).Trim());
                    // The list text shows the flag's name, and Tag keeps the raw AC_BrushFlag
                    // number for code that needs the value.
                    listViewItem.Tag = (int)clsDbDataReader["AC_BrushFlag"];
                    listViewItem.SubItems.Add(DateTime.Parse(clsDbDataReader["AC_EndDate"].ToString()).ToString("yyyy-MM-dd"));
                    // The meter number is shown as six zero-padded digits, so 42 appears as
                    // "000042".
                    listViewItem.SubItems.Add(int.Parse(clsDbDataReader["AC_MeterNo"].ToString().Trim()).ToString("D6").Trim());
                    // For a reissued card the dates are fixed. A normal sale starts at the stored
                    // end date and suggests one more day.
                    if (frmSellDef.Text.CompareTo("补卡") == 0)
                    {
                        frmSellDef.dtpBeginDate.Enabled = false;
                        frmSellDef.dtpEndDate.Enabled = false;
                        frmSellDef.chkNoCharge.Visible = false;
                    }
                    else
                    {
                        frmSellDef.dtpBeginDate.Value = DateTime.Parse(clsDbDataReader["AC_EndDate"].ToString());
                        // A stored end date D gives a begin of D and an end of D plus one day.
                        // That is the shortest period, and the earliest begin, that
                        // CheckText(frmSellDef) accepts.
                        frmSellDef.dtpEndDate.Value = frmSellDef.dtpBeginDate.Value.AddDays(1);
                        frmSellDef.dtpBeginDate.Enabled = true;
                        frmSellDef.dtpEndDate.Enabled = true;
                    }
                   
                   
                }
            }
            // These lines run whether or not a row was found. A user with no matching account
            // still gets the laid-out form, and the pickers then keep their previous values.
            frmSellDef.txtAmount.Visible = true;
            frmSellDef.txtAmount.Enabled = false;
            frmSellDef.txtMoney.Enabled = false;
            frmSellDef.cboAmount.Visible = false;
            frmSellDef.dtpBeginDate.Visible = true;
            frmSellDef.lblBeginDate.Visible = true;
            frmSellDef.lblEndDate.Visible = true;
            frmSellDef.dtpEndDate.Visible = true;
            frmSellDef.lblAmountUnits.Text = this.m_clsIniFile.ReadFile("Units", "Units8");
        }

        /// <summary>
        /// Works like the one-argument overload, except that the second column depends on the card
        /// just read. It also leaves the values and enabled state of the date pickers untouched.
        /// The return flag that picks the column comes from m_clsMeterPara1.
        /// </summary>
        public override void SetFormView(frmSellDef frmSellDef, CardEntity clsCardEntity)
        {
            base.SetFormView(frmSellDef);

            frmSellDef.lstvAccount.Clear();
            frmSellDef.chkStoredAmount.Enabled = false;
            int iUserId = int.Parse(frmSellDef.txtUserId.Text.Trim());
            int iAccountKindId = AccountKindEntityCtr.NameToId(frmSellDef.cboAccountKind.Text.Trim());
            frmSellDef.lstvAccount.Columns.Add(this.m_clsIniFile.ReadFile("Account", "AC_BrushFlag").Trim(),80);
            // A return flag of 0 shows the end date from the card. Any other value shows the
            // stored card balance.
            if (clsCardEntity.m_clsMeterPara1.m_iReturnFlag == 0)
            {
                frmSellDef.lstvAccount.Columns.Add("截止日期", 130);
            }
            else
            {
                // The column title is the AC_CardLeave label followed by the Units8 text.
                frmSellDef.lstvAccount.Columns.Add(this.m_clsIniFile.ReadFile("Account", "AC_CardLeave").Trim()
                    + this.m_clsIniFile.ReadFile("Units", "Units8"), 130);
            }
            frmSellDef.lstvAccount.Columns.Add(this.m_clsIniFile.ReadFile("Account", "AC_MeterNo").Trim(), 100);

            using (DbDataReader clsDbDataReader = m_clsDbOperate.GetRecord(
              new string[] { "UserInfo", "Account","Price" },
              new string[] { "*" },
              new string[] { "U_Id", "AC_PriceId", "P_AccKindId","U_Id","AC_Enabled"},
              new string[] { "=", "=", "=","=","="},
              new string[] { "AC_UserId", "P_Id", iAccountKindId.ToString(),iUserId.ToString(),"1" },
              new string[] { "and", "and","and","and",""},
              "order by U_Id"))
            {
              
                if (clsDbDataReader.Read())
                {
                    ListViewItem listViewItem = frmSellDef.lstvAccount.Items.Add(AccountEntityCtr.BrushFlagToName((int)clsDbDataReader["AC_BrushFlag"]).Trim());
                    listViewItem.Tag = (int)clsDbDataReader["AC_BrushFlag"];
                    if (clsCardEntity.m_clsMeterPara1.m_iReturnFlag == 0)
                    {
                        // The card keeps a two-digit year, and this prefix assumes the 2000s.
                        string strEndDate = "20" + clsCardEntity.m_clsTimeSalePara.m_iEndYear.ToString("D2") + "."
                                                 + clsCardEntity.m_clsTimeSalePara.m_iEndMonth.ToString("D2") + "."
                                                 + clsCardEntity.m_clsTimeSalePara.m_iEndDay.ToString("D2");
                        listViewItem.SubItems.Add(strEndDate);
                    }
                    else
                    {
                        // The stored balance is shown in whole units through F0, so 12.6 appears
                        // as "13".
                        listViewItem.SubItems.Add(double.Parse(clsDbDataReader["AC_CardLeave"].ToString().Trim()).ToString("F0").Trim());
                    }
                    listViewItem.SubItems.Add(int.Parse(clsDbDataReader["AC_MeterNo"].ToString().Trim()).ToString("D6").Trim());
                }
            }
            frmSellDef.txtAmount.Visible = true;
            frmSellDef.txtAmount.Enabled = false;
            frmSellDef.txtMoney.Enabled = false;
            frmSellDef.cboAmount.Visible = false;
            frmSellDef.dtpBeginDate.Visible = true;
            frmSellDef.lblBeginDate.Visible = true;
            frmSellDef.lblEndDate.Visible = true;
            frmSellDef.dtpEndDate.Visible = true;
            frmSellDef.lblAmountUnits.Text = this.m_clsIniFile.ReadFile("Units", "Units8");
        }

        /// <summary>
        /// Card kinds other than the build card and the purse card fail at the final return.
        /// txtUserId is parsed first, so a non-integer user id throws before the card kind is
        /// examined.
        /// </summary>
        public override bool CheckNewCard(frmSellDef frmSellDef, CardEntity clsCardEntity)
        {
            int iUserId = int.Parse(frmSellDef.txtUserId.Text.Trim());
            string strMeterNoField = "AC_MeterNo";
            // Kind 0 passes only if the user has no enabled account of these meter kinds. Kind 1
            // passes only if the card's meter number equals the stored one. Every other kind
            // fails.
            if (clsCardEntity.m_iCardKind == (int)COM_CARD.BUILDCARD)
            {
                // This query also joins AccountKind and filters on AK_MeterId in the shared list,
                // not on one account kind. An enabled account of any of those kinds therefore
                // blocks a new build card for the user.
                if (this.m_clsDbOperate.CheckRecord(
                    new string[] { "UserInfo", "Account", "Price", "AccountKind" },
                    new string[] { "U_Id", "AC_PriceId", "P_AccKindId", "AK_MeterId", "U_Id", "AC_Enabled" },
                    new string[] { "=", "=", "=", " in ", "=", "=" },
                    new string[] { "AC_UserId", "P_Id", "AK_Id", "(1,2,3,4,5,9,41,58)", iUserId.ToString(), "1" },
                    new string[] { "and", "and", "and", "and", "and", "" }))
                {
                    return false;
                }
                return true;
            }
            if (clsCardEntity.m_iCardKind == (int)COM_CARD.PURSECARD)
            {
                // The "-1" fallback makes this fail when no account is found.
                if (clsCardEntity.m_iMeterNo != int.Parse(this.m_clsDbOperate.GetFieldValue(
                    new string[] { "UserInfo", "Account", "Price", "AccountKind" }, strMeterNoField,
                    new string[] { "U_Id", "AC_PriceId", "P_AccKindId", "AK_MeterId", "U_Id", "AC_Enabled" },
                    new string[] { "=", "=", "=", " in ", "=", "=" },
                    new string[] { "AC_UserId", "P_Id", "AK_Id", "(1,2,3,4,5,9,41,58)", iUserId.ToString(), "1" },
                    new string[] { "and", "and", "and", "and", "and", "" }, "-1")))
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs three groups of checks in order: where a separator sits in the amount, the amount
        /// against the kind's AK_LimitAmount, and the period against the account's current end
        /// date. Any failure shows a message and returns false.
        /// </summary>
        public override bool CheckText(frmSellDef frmSellDef)
        {


            // With this value at 0, the two tests below allow a separator only as the last
            // character of the trimmed text.
            int iTextBoxLeftBit = 0;
            int iTextBoxLen = frmSellDef.txtAmount.Text.Trim().Length;
            // This rejects a ',' or '.' anywhere except the final character. The amount is whole
            // units, so "12." passes but "1.5" does not.
            if (((frmSellDef.txtAmount.Text.IndexOf(',') < iTextBoxLen - iTextBoxLeftBit - 1)) && (frmSellDef.txtAmount.Text.IndexOf(',') >= 0))
            {
                MessageBox.Show(this.m_clsIniFile.ReadFile("frmSellDef", "Message15"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            // For "1.5", the length is 3 and '.' is at index 1, which is below 2, so the amount is
            // refused. For "12.", '.' is at index 2, which is not below 2, so it passes.
            if (((frmSellDef.txtAmount.Text.IndexOf('.') < iTextBoxLen - iTextBoxLeftBit - 1)) && (frmSellDef.txtAmount.Text.IndexOf('.') >= 0))
            {
                MessageBox.Show(this.m_clsIniFile.ReadFile("frmSellDef", "Message15"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            // If the account kind is not found, the limit falls back to -1, so every amount is
            // refused.
            double dLimitAmount = double.Parse(this.m_clsDbOperate.GetFieldValue("AccountKind", "AK_LimitAmount", "AK_Name", "=", this.m_clsDbOperate.ToDbString(frmSellDef.cboAccountKind.Text.Trim()), "-1").Trim());
            // double.Parse reads "12." as 12, so an amount that passed the separator tests is
            // compared as a whole number. An empty amount makes double.Parse throw.
            if (double.Parse(frmSellDef.txtAmount.Text.Trim()) > dLimitAmount)
            {
                // The message ends with the limit itself, formatted by double.ToString.
                MessageBox.Show(this.m_clsIniFile.ReadFile("frmSellDef", "Message19") + dLimitAmount.ToString(), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }

                // These arrays repeat the conditions of the SetFormView query, so the end date
                // checked here comes from an enabled account of the same user and account kind.
                string[] strTableNames = new string[3] { "UserInfo", "Account", "Price" };
                string[] strFieldNames = new string[5] { "U_Id", "AC_PriceId", "P_AccKindId", "U_Id", "AC_Enabled" };
                string[] strValues = new string[5] {    "AC_UserId","P_Id",
        AccountKindEntityCtr.NameToId(frmSellDef.cboAccountKind.Text.Trim()).ToString(),frmSellDef.txtUserId.Text.Trim(),"1" };
                string[] strLogics = new string[5] { "and", "and", "and", "and", "" };
                string[] strRelations = new string[5] { "=", "=", "=", "=", "=" };
                int iAccountId = int.Parse(this.m_clsDbOperate.GetFieldValue(strTableNames, "AC_Id", strFieldNames, strRelations, strValues, strLogics, "-1"));
                // The "1900-1-1" fallback lets any begin date pass when the account has no end
                // date yet.
                DateTime dtTemp = DateTime.Parse(this.m_clsDbOperate.GetFieldValue(strTableNames, "AC_EndDate", strFieldNames, strRelations, strValues, strLogics, "1900-1-1"));
                // The new period must be at least one day long, and it must not start before the
                // current stored end date.
                if (frmSellDef.dtpBeginDate.Value.Date >= frmSellDef.dtpEndDate.Value.Date)
                {
                    MessageBox.Show(this.m_clsIniFile.ReadFile("frmSellDef", "Message65"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return false;
                }
                // With a stored end date D, a begin date of D passes and a begin date of D minus
                // one day is refused. Only the date parts are compared, so the time carried by
                // either picker does not matter.
                if (frmSellDef.dtpBeginDate.Value.Date < dtTemp.Date)
                {
                    // dtTemp.Date.ToString() includes a midnight time part, written in the current
                    // culture's format.
                    MessageBox.Show(this.m_clsIniFile.ReadFile("frmSellDef", "Message64") + dtTemp.Date.ToString().Trim(), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return false;
                }
                return true;

               
        }

        /// <summary>
        /// Builds the purse card for a sale. The meter number comes from the caller. The end date
        /// is packed as described below. The limit, block and password come from the AccountKind
        /// row found by name, and the charge amount and saving number come from clsDetailEntity.
        /// The method then saves the end date on the account.
        /// </summary>
        public override CardEntity GetCardEntity(frmSellDef frmSellDef, DetailEntity clsDetailEntity, int iMeterNo)
        {
            DateTime dtETime;
            // The end time is pinned to 12:00:00 on the chosen day, so the card value and the
            // stored AC_EndDate do not depend on the time part the picker carried.
            dtETime = new DateTime(frmSellDef.dtpEndDate.Value.Date.Year,
                        frmSellDef.dtpEndDate.Value.Date.Month,
                        frmSellDef.dtpEndDate.Value.Date.Day, 12, 0, 0);


            CardEntity CardEntity = new CardEntity();
            CardEntity.m_iMeterNo = iMeterNo;
            CardEntity.m_iCardKind = (int)COM_CARD.PURSECARD;
            // Type 5 is the same value that SetViewForm(frmCardDef) gives m_intMeterType and that
            // fills the low nibble of m_iMeterKind in the other GetCardEntity.
            CardEntity.m_intMeterType = 5;
            Int64 iDateTemp;
            // The card end date is packed as month*100 + two-digit year, shifted left 8 bits, with
            // the day in BCD in the low byte. For 2025-03-15: 3*100+25 = 325, 325<<8 = 83200, plus
            // BCD(15) = 0x15 = 21, giving 83221.
            iDateTemp = dtETime.Month * 100 + dtETime.Year % 100;
            // The day goes in as BCD, so each decimal digit takes one nibble: 15 becomes 0x15, not
            // 0x0F. The shift leaves room for exactly two BCD digits, which holds any day from 1
            // to 31.
            iDateTemp = (iDateTemp << 8) + IntToBCD(dtETime.Day);

            // The Int64 is narrowed to int. The largest packed value is (12*100+99)<<8 plus
            // BCD(31) = 332544 + 49 = 332593, which fits easily.
            CardEntity.m_intPara = (int)iDateTemp;//截止计费年月日
            // The full end time, noon included, is also kept as a DateTime on the entity.
            CardEntity.m_clsDatePara.m_dtEndDate = dtETime;

            // The three lookups below match AK_Name against the quoted combo text. A missing row
            // returns "-1", so m_iOperateBlock becomes -1 and none of the four blocks below is
            // filled.
            CardEntity.m_clsSystemPara.m_dLimitAmount = double.Parse(this.m_clsDbOperate.GetFieldValue("AccountKind", "AK_LimitAmount", "AK_Name", "=", this.m_clsDbOperate.ToDbString(frmSellDef.cboAccountKind.Text.Trim()), "-1"));
            CardEntity.m_iOperateBlock = int.Parse(this.m_clsDbOperate.GetFieldValue("AccountKind", "AK_Block", "AK_Name", "=", this.m_clsDbOperate.ToDbString(frmSellDef.cboAccountKind.Text.Trim()), "-1").Trim());
            CardEntity.m_clsSystemPara.m_iSysPsw = int.Parse(this.m_clsDbOperate.GetFieldValue("AccountKind", "AK_SysPsw", "AK_Name", "=", this.m_clsDbOperate.ToDbString(frmSellDef.cboAccountKind.Text.Trim()), "-1").Trim());
            // The sale amount and saving number go only into the parameter block chosen by
            // AK_Block. A block outside 1 to 4 leaves every block empty.
            if (CardEntity.m_iOperateBlock == 1)
            {
                CardEntity.m_clsMeterPara1.m_clsWritePara.m_dAmount = clsDetailEntity.ChargeAmount;
                CardEntity.m_clsMeterPara1.m_clsWritePara.m_iSavingNo = clsDetailEntity.SavingNo;
            }
            else if (CardEntity.m_iOperateBlock == 2)
            {
                CardEntity.m_clsMeterPara2.m_clsWritePara.m_dAmount = clsDetailEntity.ChargeAmount;
                CardEntity.m_clsMeterPara2.m_clsWritePara.m_iSavingNo = clsDetailEntity.SavingNo;
            }
            else if (CardEntity.m_iOperateBlock == 3)
            {
                CardEntity.m_clsMeterPara3.m_clsWritePara.m_dAmount = clsDetailEntity.ChargeAmount;
                CardEntity.m_clsMeterPara3.m_clsWritePara.m_iSavingNo = clsDetailEntity.SavingNo;
            }
            else if (CardEntity.m_iOperateBlock == 4)
            {
                CardEntity.m_clsMeterPara4.m_clsWritePara.m_dAmount = clsDetailEntity.ChargeAmount;
                CardEntity.m_clsMeterPara4.m_clsWritePara.m_iSavingNo = clsDetailEntity.SavingNo;
            }

            // Same conditions as in CheckText(frmSellDef). They locate the enabled account whose
            // end date is updated below.
            string[] strTableNames = new string[3] { "UserInfo", "Account", "Price" };
                string[] strFieldNames = new string[5] { "U_Id", "AC_PriceId", "P_AccKindId", "U_Id", "AC_Enabled" };
                string[] strValues = new string[5] {    "AC_UserId","P_Id",
        AccountKindEntityCtr.NameToId(frmSellDef.cboAccountKind.Text.Trim()).ToString(),frmSellDef.txtUserId.Text.Trim(),"1" };
                string[] strLogics = new string[5] { "and", "and", "and", "and", "" };
                string[] strRelations = new string[5] { "=", "=", "=", "=", "=" };
                int iAccountId = int.Parse(this.m_clsDbOperate.GetFieldValue(strTableNames, "AC_Id", strFieldNames, strRelations, strValues, strLogics, "-1"));
                // The new end date is written to the account while the card entity is being built.
                // The sale screens build it inside their transaction, so a card write that fails
                // rolls the date back with the sale.
                this.m_clsDbOperate.UpdateRecord("Account", "AC_EndDate", this.m_clsDbOperate.ToDbDateTime(dtETime.ToString()), "AC_Id", "=", iAccountId.ToString());


                return CardEntity;
            
        }

        /// <summary>
        /// Returns the meter number of the user's existing enabled account of the listed meter
        /// kinds, or a new one. Because the query matches any kind in the shared list, those kinds
        /// share one meter number per user.
        /// </summary>
        public override int GetNewMeterNo(frmSellDef frmSellDef)
        {

                int iUserId = int.Parse(frmSellDef.txtUserId.Text.Trim());
                using (DbDataReader clsDbDataReader = m_clsDbOperate.GetRecord(
                  new string[] { "UserInfo", "Account", "Price", "AccountKind" },
                  new string[] { "*" },
                  new string[] { "U_Id", "AC_PriceId", "P_AccKindId", "AK_MeterId", "U_Id", "AC_Enabled" },
                  new string[] { "=", "=", "=", " in ", "=", "=" },
                  new string[] { "AC_UserId", "P_Id", "AK_Id", "(1,2,3,4,5,9,41,58)", iUserId.ToString(), "1" },
                  new string[] { "and", "and", "and", "and", "and", "" },
                  "order by U_Id"))
                {
                    if (clsDbDataReader.Read())
                    {
                        // A user who already has an enabled account of these meter kinds keeps
                        // that meter number.
                        return (int)clsDbDataReader["AC_MeterNo"];
                    }
                }
                Random random = new Random();
                // A random start of 0 to 48000 in steps of 2000 is passed to GetMaxValue. A user
                // without an enabled account of these meter kinds gets one more than the value it
                // returns.
                int iRangeStart = random.Next(25) * 2000;

                // GetMaxValue's result is cast to int before 1 is added.
                return (int)this.m_clsDbOperate.GetMaxValue("Account", "AC_MeterNo", iRangeStart) + 1;
           
        }

        /// <summary>
        /// The new card balance is simply the typed sale amount. An empty amount makes double.Parse
        /// throw.
        /// </summary>
        public override double CardLeave(frmSellDef frmSellDef)
        {
            return double.Parse(frmSellDef.txtAmount.Text.Trim());

        }

        /// <summary>
        /// Rebuilds account data from a card that was just read. The user comes from the card's
        /// meter number. The account and price ids come from the user and account kind. Dates,
        /// meter serial and start code come from the Account row. The brush flag comes from the
        /// card block named by AK_Block, and the balance comes from the flag or the database.
        /// </summary>
        public override AccountEntity GetAccountEntity(CardEntity clsCardEntity, int iAccKindId)
        {
          
                AccountEntity AccountEntity = new AccountEntity();
                // If the kind has no row, iDealBlock is -1. No branch below then sets BrushFlag,
                // and it keeps whatever value a new AccountEntity starts with.
                int iDealBlock = int.Parse(this.m_clsDbOperate.GetFieldValue(
                    "AccountKind", "AK_Block", "AK_Id", "=",
                    iAccKindId.ToString(), "-1"));
                // The user is found through the card's meter number. If no account is enabled,
                // UserId becomes -1, and the lookups below then fall back to -1.
                using (DbDataReader clsDbDataReader = m_clsDbOperate.GetRecord(
                    "Account", "AC_UserId", "AC_MeterNo", "=", clsCardEntity.m_iMeterNo.ToString(),
                    "and AC_Enabled = 1"))
                {
                    if (clsDbDataReader.Read())
                    {
                        AccountEntity.UserId = int.Parse(clsDbDataReader["AC_UserId"].ToString());
                    }
                    else
                    {
                        AccountEntity.UserId = -1;
                    }
                }
                string[] strTableNames = new string[3] { "UserInfo", "Account", "Price" };
                string[] strFieldNames = new string[5] { "U_Id", "AC_PriceId", "P_AccKindId", "U_Id", "AC_Enabled" };
                // Here the account kind comes from iAccKindId rather than from a combo box name.
                // The user id found above takes the place of txtUserId.
                string[] strValues = new string[5] { "AC_UserId","P_Id",iAccKindId.ToString(),AccountEntity.UserId.ToString(),"1" };
                string[] strLogics = new string[5] { "and", "and", "and", "and", "" };
                string[] strRelations = new string[5] { "=", "=", "=", "=", "=" };

                // With UserId -1, both lookups find no row and fall back to -1.
                AccountEntity.Id = int.Parse(this.m_clsDbOperate.GetFieldValue(strTableNames, "AC_Id", strFieldNames, strRelations, strValues, strLogics, "-1"));
                AccountEntity.PriceId = int.Parse(this.m_clsDbOperate.GetFieldValue(strTableNames, "P_Id", strFieldNames, strRelations, strValues, strLogics, "-1"));
                AccountEntity.MeterNo = clsCardEntity.m_iMeterNo;

                // When Id is -1, no row is read, and the dates, enabled flag, meter serial and
                // start code keep their initial values.
                using (DbDataReader clsDbDataReader = m_clsDbOperate.GetRecord("Account", "*", "AC_Id", "=", AccountEntity.Id.ToString(), "order by  AC_Id"))
                {
                    if (clsDbDataReader.Read())
                    {
                        AccountEntity.BeginDate = DateTime.Parse(clsDbDataReader["AC_BeginDate"].ToString());
                        AccountEntity.EndDate = DateTime.Parse(clsDbDataReader["AC_EndDate"].ToString());
                        AccountEntity.Enabled = (int)clsDbDataReader["AC_Enabled"];
                        AccountEntity.MeterSn = clsDbDataReader["AC_MeterSn"].ToString().Trim();
                        AccountEntity.StartCode = double.Parse(clsDbDataReader["AC_StartCode"].ToString());
                    }
                }
                if (iDealBlock == 1)
                {
                    AccountEntity.BrushFlag = clsCardEntity.m_clsMeterPara1.m_iReturnFlag;
                }
                else if (iDealBlock == 2)
                {
                    AccountEntity.BrushFlag = clsCardEntity.m_clsMeterPara2.m_iReturnFlag;
                }
                else if (iDealBlock == 3)
                {
                    AccountEntity.BrushFlag = clsCardEntity.m_clsMeterPara3.m_iReturnFlag;
                }
                else if (iDealBlock == 4)
                {
                    AccountEntity.BrushFlag = clsCardEntity.m_clsMeterPara4.m_iReturnFlag;
                }
                // A return flag of 1 means the card balance is taken as 0. Otherwise the stored
                // AC_CardLeave is used.
                if (AccountEntity.BrushFlag == 1)
                {
                    AccountEntity.CardLeave = 0;
                }
                else
                {
                    // This lookup matches on AC_MeterNo alone, without the AC_Enabled filter used
                    // above. With no row it returns "0", which gives a balance of 0.
                    AccountEntity.CardLeave = double.Parse(this.m_clsDbOperate.GetFieldValue(
                        "Account", "AC_CardLeave", "AC_MeterNo", "=",
                        clsCardEntity.m_iMeterNo.ToString(), "0").Trim());
                }
                return AccountEntity;
          
        }

        /// <summary>
        /// The three inputs are multiplied without rounding. For example, 1.5, 10 and 2.4 give 36.
        /// FormatAmount, by contrast, shows amounts in whole units.
        /// </summary>
        public override double GetMoney(double dSquare, double dAmount, double dPrice)
        {
            // The money is the plain product of the three arguments.
            return dSquare * dAmount * dPrice;
        }

        /// <summary>
        /// Sets meter type 5 on the form, fills cboCardKind with seven INI-labelled kinds, selects
        /// the first one and shows the date-time group.
        /// </summary>
        public override void SetViewForm(frmCardDef frmCardDef)
        {

            base.SetViewForm(frmCardDef);
            frmCardDef.m_intMeterType = 5;
            frmCardDef.cboCardKind.Items.Clear();
            frmCardDef.cboCardKind.Items.Add(this.m_clsIniFile.ReadFile("CardKind", "NewCard").Trim());
            frmCardDef.cboCardKind.Items.Add(this.m_clsIniFile.ReadFile("CardKind", "SetCard").Trim());
            frmCardDef.cboCardKind.Items.Add(this.m_clsIniFile.ReadFile("CardKind", "ClearCard").Trim());
            frmCardDef.cboCardKind.Items.Add(this.m_clsIniFile.ReadFile("CardKind", "ValueCard").Trim());
            frmCardDef.cboCardKind.Items.Add(this.m_clsIniFile.ReadFile("CardKind", "TimeCard").Trim());
            frmCardDef.cboCardKind.Items.Add(this.m_clsIniFile.ReadFile("CardKind", "TryOutCard").Trim());
            frmCardDef.cboCardKind.Items.Add(this.m_clsIniFile.ReadFile("CardKind", "ValveCtrlCard").Trim());
            // After the seven Add calls the list is not empty, so the first kind is selected.
            // Setting SelectedIndex 0 on an empty list would throw.
            if (frmCardDef.cboCardKind.Items.Count > 0)
            {
                frmCardDef.cboCardKind.SelectedIndex = 0;
            }
            frmCardDef.grpDateTime.Visible = true;
        }

        /// <summary>
        /// Reads the kind named in txtAccountKind and loads its block, password, code, limit and
        /// three amount fields from AccountKind. It then sets the card kind, and any kind-specific
        /// fields, from cboCardKind. Each lookup falls back to "-1", so an unknown name leaves each
        /// of these AccountKind fields at -1.
        /// </summary>
        public override CardEntity GetCardEntity(frmCardDef frmCardDef)
        {

            CardEntity clsCardEntity = new CardEntity();
            int iAccountKindId = AccountKindEntityCtr.NameToId(frmCardDef.txtAccountKind.Text.Trim());
            clsCardEntity.m_iOperateBlock = int.Parse(this.m_clsDbOperate.GetFieldValue(
                "AccountKind", "AK_Block", "AK_Id", "=", 
                iAccountKindId.ToString(), "-1").Trim());
            clsCardEntity.m_clsSystemPara.m_iSysPsw = int.Parse(this.m_clsDbOperate.GetFieldValue(
                "AccountKind", "AK_SysPsw", "AK_Id", "=", 
                iAccountKindId.ToString(), "-1").Trim());
            clsCardEntity.m_clsSystemPara.m_iSysCode = int.Parse(this.m_clsDbOperate.GetFieldValue(
                "AccountKind", "AK_SysCode", "AK_Id", "=", 
                iAccountKindId.ToString(), "-1").Trim());
            clsCardEntity.m_clsSystemPara.m_dLimitAmount = double.Parse(this.m_clsDbOperate.GetFieldValue(
                "AccountKind", "AK_LimitAmount", "AK_Id", "=", 
                iAccountKindId.ToString(), "-1").Trim());
            clsCardEntity.m_clsSystemPara.m_dStoredAmount = double.Parse(this.m_clsDbOperate.GetFieldValue(
                "AccountKind", "AK_StoredAmount", "AK_Id", "=", 
                iAccountKindId.ToString(), "-1").Trim());
            clsCardEntity.m_clsSystemPara.m_dWeakPrompt = double.Parse(this.m_clsDbOperate.GetFieldValue(
                "AccountKind", "AK_WeakPrompt", "AK_Id", "=", 
                iAccountKindId.ToString(), "-1").Trim());
            clsCardEntity.m_clsSystemPara.m_dOverFlat = double.Parse(this.m_clsDbOperate.GetFieldValue(
                "AccountKind", "AK_OverFlat", "AK_Id", "=", 
                iAccountKindId.ToString(), "-1").Trim());
            // The low nibble 5 matches the meter type set elsewhere in this class. Bits 4 and up
            // hold the block number minus one, so block 1 gives 0x05 and block 4 gives 0x35. <<
            // binds tighter than | but looser than -, so the subtraction happens before the shift.
            clsCardEntity.m_clsSystemPara.m_iMeterKind = 5 | (clsCardEntity.m_iOperateBlock-1 << 4);
            // The date and the time come from two separate pickers. The sale/setup case below
            // overwrites all six fields.
            clsCardEntity.m_clsTimePara.m_iYear = frmCardDef.dtpDate.Value.Year;
            clsCardEntity.m_clsTimePara.m_iMonth = frmCardDef.dtpDate.Value.Month;
            clsCardEntity.m_clsTimePara.m_iDay = frmCardDef.dtpDate.Value.Day;
            clsCardEntity.m_clsTimePara.m_iHour = frmCardDef.dtpTime.Value.Hour;
            clsCardEntity.m_clsTimePara.m_iMinute = frmCardDef.dtpTime.Value.Minute;
            clsCardEntity.m_clsTimePara.m_iSecond = frmCardDef.dtpTime.Value.Second;

            // The cases follow the order in which SetViewForm(frmCardDef) adds the items to
            // cboCardKind. Reordering either place changes which card kind gets written.
            switch (frmCardDef.cboCardKind.SelectedIndex)
            {
                case 0:     //建档卡
                    {
                        clsCardEntity.m_iCardKind = (int)COM_CARD.BUILDCARD;
                        break;
                    }
                case 1:     //售电卡
                    {
                        clsCardEntity.m_iCardKind = (int)COM_CARD.OPENCARD;
                        // The sale/setup card uses the time fields for other data: Year and Month
                        // carry the start month and day, Day carries the start hour. Hour and
                        // Minute carry the end month and day, and Second carries the end hour.
                        // FillView reads them back in the same positions.
                        clsCardEntity.m_clsTimePara.m_iYear = frmCardDef.dateTimePickerStart.Value.Month;//截止日月
                        clsCardEntity.m_clsTimePara.m_iMonth = frmCardDef.dateTimePickerStart.Value.Day;
                        clsCardEntity.m_clsTimePara.m_iDay = (int)frmCardDef.numUpDownStartH.Value;
                        clsCardEntity.m_clsTimePara.m_iHour = frmCardDef.dateTimePickerEnd.Value.Month;//截止时分
                        clsCardEntity.m_clsTimePara.m_iMinute = frmCardDef.dateTimePickerEnd.Value.Day;
                        clsCardEntity.m_clsTimePara.m_iSecond = (int)frmCardDef.numUpDownEndH.Value;
                        break;
                    }
                case 2:     //清零卡
                    {
                        clsCardEntity.m_iCardKind = (int)COM_CARD.CLEARCARD;
                        break;
                    }
                case 3:     //补卡卡
                    {
                        clsCardEntity.m_iCardKind = (int)COM_CARD.ADDCARD;
                        break;
                    }
                case 4:     //时间卡
                    {
                        clsCardEntity.m_iCardKind = (int)COM_CARD.TIMECARD;
                        break;
                    }
                case 5:     //试用卡
                    {
                        // For 15 trial days, m_intDemoAmount becomes 65536 | 15 = 65551 (0x1000F).
                        clsCardEntity.m_iCardKind = (int)COM_CARD.DEMOCARD;
                        // Bit 16 (65536) is set above the trial day count. The low 16 bits keep
                        // the count.
                        clsCardEntity.m_intDemoAmount = (int)frmCardDef.numUpDownTryOut.Value | 65536;
                        break;
                    }
                case 6:     //阀门控制卡
                    {
                        // This case uses the CSB_CARD enum rather than COM_CARD, and FillView
                        // matches it with the same CSB_CARD value.
                        clsCardEntity.m_iCardKind = (int)CSB_CARD.COM_VALVE;
                        // Only the low nibble of the valve value is kept, so 0 to 15 reach the
                        // card, and 16 becomes 0.
                        clsCardEntity.m_intDemoAmount = (int)frmCardDef.numericUpDownValve.Value & 0x0f;
                        break;
                    }
                default:    //未知卡
                    {
                        // An index outside 0 to 6, such as -1 when nothing is selected, yields
                        // card kind -1.
                        clsCardEntity.m_iCardKind = -1;
                        break;
                    }
            }
            return clsCardEntity;
        }

        /// <summary>
        /// Each decimal digit becomes one hex nibble, least significant digit first: 15 gives 0x15
        /// (21) and 1234 gives 0x1234 (4660). Zero returns 0. A negative input gives negative
        /// digits, because % keeps the sign.
        /// </summary>
        public static Int64 IntToBCD(Int64 iValue)
        {
            Int64 intBCD = 0;
            Int64 iTemp;
            Int64 iCount = 0;
            while (iValue != 0)
            {
                // For 47, the first pass adds 7 × 16^0 = 7 and the second adds 4 × 16^1 = 64, for
                // a total of 71, which is 0x47.
                iTemp = iValue % 10;
                // Convert.ToInt32 limits each term to the int range, so inputs of about eight or
                // more digits overflow, although the result type is Int64.
                intBCD += (Convert.ToInt32(Math.Pow(16, iCount) * iTemp));
                // Integer division drops the digit just handled, and the loop ends once no digits
                // remain.
                iValue = (iValue / 10);
                iCount++;
            }
            return intBCD;
        }

        /// <summary>
        /// Shows a card that was read. It clears lstvCardInfo, then adds a card-kind row and any
        /// rows specific to that kind. Only the sale/setup, trial and valve cases change which
        /// groups are visible and load the read values back into the controls. The other kinds
        /// leave the controls as they were.
        /// </summary>
        public override void FillView(frmCardDef frmCardDef,
            CardEntity clsCardEntity)
        {
            frmCardDef.lstvCardInfo.Items.Clear();
            switch (clsCardEntity.m_iCardKind)
            {
                case (int)COM_CARD.BUILDCARD:   //建档卡
                    {
                        ListViewItem listViewItem1 = frmCardDef.lstvCardInfo.Items.Add(this.m_clsIniFile.ReadFile("CardKind", "CardKind").Trim());
                        listViewItem1.SubItems.Add(this.m_clsIniFile.ReadFile("CardKind", "NewCard").Trim());
                        break;
                    }
                case (int)COM_CARD.PURSECARD:     //用户卡
                    {
                        ListViewItem listViewItem1 = frmCardDef.lstvCardInfo.Items.Add(this.m_clsIniFile.ReadFile("CardKind", "CardKind").Trim());
                        listViewItem1.SubItems.Add(this.m_clsIniFile.ReadFile("CardKind", "UserCard").Trim());
                        break;
                    }
                case (int)COM_CARD.OPENCARD:   //售水卡
                    {
                        // grpUpdate is hidden and then shown a few lines later, so after this case
                        // it is visible and the other three groups are hidden.
                        frmCardDef.grpDateTime.Visible = false;
                        frmCardDef.grpUpdate.Visible = false;
                        frmCardDef.grpTryOut.Visible = false;
                        frmCardDef.grpUpdate.Visible = true;
                        frmCardDef.groupBoxValve.Visible = false;

                        // The card gives these fields back as hex bytes whose digits are read as
                        // decimal. Formatting with "X2" and parsing as decimal turns 0x12 (18)
                        // back into 12.
                        frmCardDef.numUpDownStartH.Value = int.Parse(clsCardEntity.m_clsTimePara.m_iDay.ToString("X2"));
                        frmCardDef.numUpDownEndH.Value = int.Parse(clsCardEntity.m_clsTimePara.m_iSecond.ToString("X2"));

                        // The card holds no year, so the current year is used only to build a
                        // displayable date from the month and day.
                        string strStarDate = DateTime.Now.Year.ToString() + "-" + clsCardEntity.m_clsTimePara.m_iYear.ToString("X2") + "-"
                                             + clsCardEntity.m_clsTimePara.m_iMonth.ToString("X2");
                        // For example, an m_iHour of 0x12 and an m_iMinute of 0x31 give the
                        // current year followed by "-12-31".
                        string strEndDate = DateTime.Now.Year.ToString() + "-" + clsCardEntity.m_clsTimePara.m_iHour.ToString("X2") + "-"
                                            + clsCardEntity.m_clsTimePara.m_iMinute.ToString("X2");
                        // A month/day pair that does not form a real date, such as day 30 in month
                        // 2, makes DateTime.Parse throw. The pickers then keep their earlier
                        // values and the list below still shows the raw strings.
                        try
                        {
                            frmCardDef.dateTimePickerStart.Value = DateTime.Parse(strStarDate);
                            frmCardDef.dateTimePickerEnd.Value = DateTime.Parse(strEndDate);
                        }
                        catch
                        {
                        }

                        ListViewItem listViewItem1 = frmCardDef.lstvCardInfo.Items.Add(this.m_clsIniFile.ReadFile("CardKind", "CardKind").Trim());
                        listViewItem1.SubItems.Add(this.m_clsIniFile.ReadFile("CardKind", "SetCard").Trim());
                        ListViewItem listViewItem2 = frmCardDef.lstvCardInfo.Items.Add(this.m_clsIniFile.ReadFile("AccountKind", "AK_SysCode").Trim());
                        listViewItem2.SubItems.Add(clsCardEntity.m_clsSystemPara.m_iSysCode.ToString("D4"));
                        ListViewItem listViewItem3 = frmCardDef.lstvCardInfo.Items.Add(this.m_clsIniFile.ReadFile("AccountKind", "AK_SysPsw").Trim());
                        listViewItem3.SubItems.Add(clsCardEntity.m_clsSystemPara.m_iSysPsw.ToString("D8"));
                        ListViewItem listViewItem4 = frmCardDef.lstvCardInfo.Items.Add(this.m_clsIniFile.ReadFile("AccountKind", "AK_OverFlat").Trim());
                        listViewItem4.SubItems.Add(clsCardEntity.m_clsSystemPara.m_dOverFlat.ToString("F0") + this.m_clsIniFile.ReadFile("Units", "Units8").Trim());
                        ListViewItem listViewItem5 = frmCardDef.lstvCardInfo.Items.Add(this.m_clsIniFile.ReadFile("AccountKind", "AK_WeakPrompt").Trim());
                        listViewItem5.SubItems.Add(clsCardEntity.m_clsSystemPara.m_dWeakPrompt.ToString("F0") + this.m_clsIniFile.ReadFile("Units", "Units8").Trim());
                        ListViewItem listViewItem6 = frmCardDef.lstvCardInfo.Items.Add(this.m_clsIniFile.ReadFile("AccountKind", "AK_StoredAmount").Trim());
                        listViewItem6.SubItems.Add(clsCardEntity.m_clsSystemPara.m_dStoredAmount.ToString("F0") + this.m_clsIniFile.ReadFile("Units", "Units8").Trim());
                        ListViewItem listViewItem7 = frmCardDef.lstvCardInfo.Items.Add("打压起始时间:");
                        // The row joins the date text and the hour loaded into the spinner with
                        // ':', for example the year, "-03-15" and then ":8".
                        listViewItem7.SubItems.Add(strStarDate + ":" + frmCardDef.numUpDownStartH.Value.ToString());
                        ListViewItem listViewItem8 = frmCardDef.lstvCardInfo.Items.Add("打压终止时间:");
                        listViewItem8.SubItems.Add(strEndDate + ":" + frmCardDef.numUpDownEndH.Value.ToString());
                        
                        break;
                    }
                case (int)COM_CARD.CLEARCARD:     //清零卡
                    {
                        ListViewItem listViewItem1 = frmCardDef.lstvCardInfo.Items.Add(this.m_clsIniFile.ReadFile("CardKind", "CardKind").Trim());
                        listViewItem1.SubItems.Add(this.m_clsIniFile.ReadFile("CardKind", "ClearCard").Trim());
                        ListViewItem listViewItem2 = frmCardDef.lstvCardInfo.Items.Add(this.m_clsIniFile.ReadFile("AccountKind", "AK_SysCode").Trim());
                        listViewItem2.SubItems.Add(clsCardEntity.m_clsSystemPara.m_iSysCode.ToString("D4"));
                        break;
                    }
                case (int)COM_CARD.VALUECARD:   //补卡卡
                    {
                        ListViewItem listViewItem1 = frmCardDef.lstvCardInfo.Items.Add(this.m_clsIniFile.ReadFile("CardKind", "CardKind").Trim());
                        listViewItem1.SubItems.Add(this.m_clsIniFile.ReadFile("CardKind", "ValueCard").Trim());
                        ListViewItem listViewItem2 = frmCardDef.lstvCardInfo.Items.Add(this.m_clsIniFile.ReadFile("AccountKind", "AK_SysCode").Trim());
                        listViewItem2.SubItems.Add(clsCardEntity.m_clsSystemPara.m_iSysCode.ToString("D4"));
                        break;
                    }
                case (int)COM_CARD.TIMECARD:     //时间卡
                    {
                        ListViewItem listViewItem1 = frmCardDef.lstvCardInfo.Items.Add(this.m_clsIniFile.ReadFile("CardKind", "CardKind").Trim());
                        listViewItem1.SubItems.Add(this.m_clsIniFile.ReadFile("CardKind", "TimeCard").Trim());
                        ListViewItem listViewItem2 = frmCardDef.lstvCardInfo.Items.Add(this.m_clsIniFile.ReadFile("AccountKind", "AK_SysCode").Trim());
                        listViewItem2.SubItems.Add(clsCardEntity.m_clsSystemPara.m_iSysCode.ToString("D4"));
                        ListViewItem listViewItem4 = frmCardDef.lstvCardInfo.Items.Add(this.m_clsIniFile.ReadFile("Units", "Units21").Trim());
                        // For a time card the six time fields are shown as plain decimal numbers,
                        // without the "X2" reading used for the sale/setup card.
                        listViewItem4.SubItems.Add(clsCardEntity.m_clsTimePara.m_iYear.ToString());
                        ListViewItem listViewItem5 = frmCardDef.lstvCardInfo.Items.Add(this.m_clsIniFile.ReadFile("Units", "Units22").Trim());
                        listViewItem5.SubItems.Add(clsCardEntity.m_clsTimePara.m_iMonth.ToString());
                        ListViewItem listViewItem6 = frmCardDef.lstvCardInfo.Items.Add(this.m_clsIniFile.ReadFile("Units", "Units23").Trim());
                        listViewItem6.SubItems.Add(clsCardEntity.m_clsTimePara.m_iDay.ToString());
                        ListViewItem listViewItem7 = frmCardDef.lstvCardInfo.Items.Add(this.m_clsIniFile.ReadFile("Units", "Units24").Trim());
                        listViewItem7.SubItems.Add(clsCardEntity.m_clsTimePara.m_iHour.ToString());
                        ListViewItem listViewItem8 = frmCardDef.lstvCardInfo.Items.Add(this.m_clsIniFile.ReadFile("Units", "Units25").Trim());
                        listViewItem8.SubItems.Add(clsCardEntity.m_clsTimePara.m_iMinute.ToString());
                        ListViewItem listViewItem9 = frmCardDef.lstvCardInfo.Items.Add(this.m_clsIniFile.ReadFile("Units", "Units26").Trim());
                        listViewItem9.SubItems.Add(clsCardEntity.m_clsTimePara.m_iSecond.ToString());
                        break;
                    }
                case (int)COM_CARD.DEMOCARD:     //试用卡
                    {
                        ListViewItem listViewItem1 = frmCardDef.lstvCardInfo.Items.Add(this.m_clsIniFile.ReadFile("CardKind", "CardKind").Trim());
                        listViewItem1.SubItems.Add(this.m_clsIniFile.ReadFile("CardKind", "TryOutCard").Trim());
                        ListViewItem listViewItem2 = frmCardDef.lstvCardInfo.Items.Add(this.m_clsIniFile.ReadFile("AccountKind", "AK_SysCode").Trim());
                        listViewItem2.SubItems.Add(clsCardEntity.m_clsSystemPara.m_iSysCode.ToString("D4"));
                        ListViewItem listViewItem4 = frmCardDef.lstvCardInfo.Items.Add("试用时间");
                        listViewItem4.SubItems.Add(clsCardEntity.m_intDemoAmount.ToString() + "天");
                        frmCardDef.grpDateTime.Visible = false;
                        frmCardDef.grpUpdate.Visible = false;
                        frmCardDef.grpTryOut.Visible = true;
                        frmCardDef.groupBoxValve.Visible = false;
                        // NumericUpDown.Value throws ArgumentOutOfRangeException if the read value
                        // lies outside the control's Minimum and Maximum.
                        frmCardDef.numUpDownTryOut.Value = clsCardEntity.m_intDemoAmount;
                        break;
                    }
                case (int)CSB_CARD.COM_VALVE:     //阀门控制卡
                    {
                        ListViewItem listViewItem1 = frmCardDef.lstvCardInfo.Items.Add(this.m_clsIniFile.ReadFile("CardKind", "CardKind").Trim());
                        listViewItem1.SubItems.Add(this.m_clsIniFile.ReadFile("CardKind", "ValveCtrlCard").Trim());
                        ListViewItem listViewItem2 = frmCardDef.lstvCardInfo.Items.Add(this.m_clsIniFile.ReadFile("AccountKind", "AK_SysCode").Trim());
                        listViewItem2.SubItems.Add(clsCardEntity.m_clsSystemPara.m_iSysCode.ToString("D4"));
                        ListViewItem listViewItem4 = frmCardDef.lstvCardInfo.Items.Add("回退时间(0.5s)");
                        listViewItem4.SubItems.Add(clsCardEntity.m_intDemoAmount.ToString());
                        frmCardDef.grpDateTime.Visible = false;
                        frmCardDef.grpUpdate.Visible = false;
                        frmCardDef.grpTryOut.Visible = false;
                        frmCardDef.groupBoxValve.Visible = true;
                        // The same range rule applies here. The value shown in the list row above
                        // is the raw m_intDemoAmount.
                        frmCardDef.numericUpDownValve.Value = clsCardEntity.m_intDemoAmount;
                        break;
                    }
               
                // Any card kind not matched above shows only the unknown-card label.
                default:    //未知卡
                    {
                        ListViewItem listViewItem1 = frmCardDef.lstvCardInfo.Items.Add(this.m_clsIniFile.ReadFile("CardKind", "CardKind").Trim());
                        listViewItem1.SubItems.Add(this.m_clsIniFile.ReadFile("CardKind", "UnknowCard").Trim());
                        break;
                    }
            }
        }

        /// <summary>
        /// Returns the Units30 text, which differs from the Units8 text used for amount labels on
        /// the account and sale forms.
        /// </summary>
        public override string GetUnits()
        {
            return this.m_clsIniFile.ReadFile("Units", "Units30").Trim();
        }

        /// <summary>
        /// Amounts are shown in whole units, in line with the zero-decimal account amounts. For
        /// example, 12.4 gives "12".
        /// </summary>
        public override string FormatAmount(double dValue)
        {
            return dValue.ToString("F0");
        }

    }
}
