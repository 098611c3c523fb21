/*
 * Provides the shared base for meter-type classes that lay out the account, price, sell, query and
 * card forms and do money and amount arithmetic for them. The constructor opens the resource and
 * system INI files in the application directory and gets a database operation object from the
 * server factory, and subclasses reach all three through protected fields. Virtual members give
 * default layouts and single-price arithmetic that a subclass may override. Abstract members leave
 * input checks, entity formatting, card and account building, new meter numbers, units and amount
 * formatting to each subclass. GetCardKindString turns a numeric card kind into display text read
 * from the resource file.
 */
using System;
using Fra.DBServer;
using Bus.Entity;
using App.View;

namespace Bus.Meter
{
    /// <summary>
    /// Abstract base that a concrete meter class derives from; form-setup methods here change
    /// control visibility, position, enabled state and text on the passed-in form directly and
    /// return nothing.
    /// </summary>
    public abstract class Meter_Base
    {
        /// <summary>
        /// Database access created once per instance from the server setting in the constructor,
        /// for subclasses that query or store records.
        /// </summary>
        protected DbOperate m_clsDbOperate;

        /// <summary>
        /// Resource file holding display strings, read by GetCardKindString under the CardKind
        /// section.
        /// </summary>
        protected Fra.Files.IniFile m_clsIniFile;
        /// <summary>
        /// System configuration file, opened here but not read by any method of this class.
        /// </summary>
        protected Fra.Files.IniFile m_clsCfgFile;
        /// <summary>
        /// Each new instance opens both INI files and a fresh database object, so constructing a
        /// meter object is not free of I/O setup. The paths are built by joining the application
        /// directory with the file name, so the directory value is expected to end in a separator.
        /// </summary>
        public Meter_Base()
        {
            m_clsIniFile = new Fra.Files.IniFile(Fra.Files.FileOperate.GetApplicationDir() + Bus.Public.FileOper.ResFileName);
            m_clsCfgFile = new Fra.Files.IniFile(Fra.Files.FileOperate.GetApplicationDir() + Bus.Public.FileOper.SysFileName);
            m_clsDbOperate = ServerFactory.CreateDbOperate(Bus.Public.DBOper.Server);
        }

        /// <summary>
        /// Returns true when the text from the first separator onward is longer than iLength. The
        /// counted part includes the separator itself: "12.345" with iLength 3 gives ".345", length
        /// 4, so the result is true, while "12.34" gives ".34", length 3, and false.
        /// </summary>
        protected bool CheckBit(System.Windows.Forms.TextBox txtTextBox,int iLength)
        {
            int iDotIndex = txtTextBox.Text.IndexOf('.');
            int iCommaIndex = txtTextBox.Text.IndexOf(',');
            string strDecimals = "";
            // With no separator there are no decimals to count and the check returns false.
            if (iDotIndex < 0 && iCommaIndex < 0)
                return false;

            // Only a dot is present, so the decimals are taken from the dot.
            if (iDotIndex >= 0 && iCommaIndex < 0)
            {
                strDecimals = txtTextBox.Text.Substring(iDotIndex);
                if (strDecimals.Length > iLength)
                {
                    return true;
                }
                return false;
            }
            // Reached when a comma exists, whether alone or together with a dot, so in "1.234,5"
            // the part ",5" is measured and the dot is ignored.
            strDecimals = txtTextBox.Text.Substring(iCommaIndex);
            if(strDecimals.Length>iLength)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Default account-form layout, which shows every limit, prompt, level and system
        /// code/password field, makes them editable, and hides the serial-port picker.
        /// </summary>
        public virtual void SetViewForm(frmAccountDef frmAccountDef) 
        {
            // Only the Y coordinates change, to 278 for the labels and 298 for the text boxes, and
            // each control keeps its current X, so the label sits just above its box.
            frmAccountDef.lblSysCode.Location = new System.Drawing.Point(frmAccountDef.lblSysCode.Location.X,278);
            frmAccountDef.txtSysCode.Location = new System.Drawing.Point(frmAccountDef.txtSysCode.Location.X,298);
            frmAccountDef.lblSysPsw.Location = new System.Drawing.Point(frmAccountDef.lblSysPsw.Location.X,278);
            frmAccountDef.txtSysPsw.Location = new System.Drawing.Point(frmAccountDef.txtSysPsw.Location.X,298);

            frmAccountDef.lblLimitAmount.Visible = true;
            frmAccountDef.lblLimitAmountUnits.Visible = true;
            frmAccountDef.txtLimitAmount.Visible = true;
            frmAccountDef.lblOverFlat.Visible = true;
            frmAccountDef.lblOverFlatUnits.Visible = true;
            frmAccountDef.txtOverFlat.Visible = true;
            frmAccountDef.lblStoredAmount.Visible = true;
            frmAccountDef.lblStoredAmountUnits.Visible = true;
            frmAccountDef.txtStoredAmount.Visible = true;
            frmAccountDef.lblWeakPrompt.Visible = true;
            frmAccountDef.lblWeakPromptUnits.Visible = true;
            frmAccountDef.txtWeakPrompt.Visible = true;
            frmAccountDef.lblStrongPrompt.Visible = true;
            frmAccountDef.lblStrongPromptUnits.Visible = true;
            frmAccountDef.txtStrongPrompt.Visible = true;
            frmAccountDef.lblEleLevel.Visible = true;
            frmAccountDef.txtEleLevel.Visible = true;
            frmAccountDef.lblEleLevelUnits.Visible = true;
            frmAccountDef.lblSysCode.Visible = true;
            frmAccountDef.txtSysCode.Visible = true;
            frmAccountDef.txtSysPsw.Visible = true;
            frmAccountDef.lblSysPsw.Visible = true;

            // Setting PasswordChar to '\0' turns off masking, so these fields show their text in
            // plain form even if a subclass or earlier layout had masked them.
            frmAccountDef.txtWeakPrompt.Enabled = true;
            frmAccountDef.txtWeakPrompt.PasswordChar = '\0';
            frmAccountDef.txtLimitAmount.Enabled = true;
            frmAccountDef.txtLimitAmount.PasswordChar = '\0';
            frmAccountDef.txtStrongPrompt.Enabled = true;
            frmAccountDef.txtStrongPrompt.PasswordChar = '\0';
            frmAccountDef.txtStoredAmount.Enabled = true;
            frmAccountDef.txtStoredAmount.PasswordChar = '\0';
            frmAccountDef.txtOverFlat.Enabled = true;
            frmAccountDef.txtOverFlat.PasswordChar = '\0';
            frmAccountDef.txtEleLevel.Enabled = true;
            frmAccountDef.txtEleLevel.PasswordChar = '\0';
            frmAccountDef.txtSysCode.Enabled = true;
            frmAccountDef.txtSysCode.PasswordChar = '\0';
            frmAccountDef.txtSysPsw.Enabled = true;
            frmAccountDef.txtSysPsw.PasswordChar = '\0';
            // The serial-port controls are hidden last, so this default layout never offers port
            // selection.
            frmAccountDef.cboSerialPort.Visible = false;
            frmAccountDef.lblSerialPort.Visible = false;
        }
        /// <summary>
        /// Each subclass must lay out and validate the price form itself, since the base has no
        /// default for it.
        /// </summary>
        public abstract void SetViewForm(frmPriceDef frmPriceDef);

        public abstract bool CheckText(frmPriceDef frmPriceDef);

        /// <summary>
        /// Default sell-form layout for a new sale: it hides date, device, machine, CT and balance
        /// controls. It also clears the machine selection and puts "0" in the hidden device fields
        /// so later reads of them still get a number.
        /// </summary>
        public virtual void SetFormView(frmSellDef frmSellDef) 
        {
            frmSellDef.dtpBeginDate.Visible = false;
            frmSellDef.lblBeginDate.Visible = false;
            frmSellDef.lblEndDate.Visible = false;
            frmSellDef.dtpEndDate.Visible = false;
            frmSellDef.lblDeviceNo.Visible = false;
            frmSellDef.lblDeviceAddress.Visible = false;
            frmSellDef.lblMachineName.Visible = false;
            frmSellDef.cboMachineName.Visible = false;
            frmSellDef.txtDeviceNo.Visible = false;
            frmSellDef.txtDeviceNo.Text = "0";
            frmSellDef.txtDeviceAddress.Visible = false;
            frmSellDef.txtDeviceAddress.Text = "0";
            frmSellDef.txtCT.Visible = false;
            frmSellDef.labelCT.Visible = false;
            frmSellDef.lblLastBalance.Visible = false;
            frmSellDef.lblBalance.Visible = false;
            frmSellDef.txtLastBalance.Visible = false;
            frmSellDef.txtBalance.Visible = false;
            // SelectedIndex -1 leaves the combo box with no selected item.
            frmSellDef.cboMachineName.SelectedIndex = -1;
        }

        /// <summary>
        /// Overload used when a card is already known; it does the same hiding and resetting but
        /// leaves the CT text box and label as they were. The card argument is not read here.
        /// </summary>
        public virtual void SetFormView(frmSellDef frmSellDef,CardEntity clsCardEntity)
        {
            frmSellDef.dtpBeginDate.Visible = false;
            frmSellDef.lblBeginDate.Visible = false;
            frmSellDef.lblEndDate.Visible = false;
            frmSellDef.dtpEndDate.Visible = false;
            frmSellDef.lblDeviceNo.Visible = false;
            frmSellDef.lblDeviceAddress.Visible = false;
            frmSellDef.lblMachineName.Visible = false;
            frmSellDef.cboMachineName.Visible = false;
            frmSellDef.txtDeviceNo.Visible = false;
            frmSellDef.txtDeviceNo.Text = "0";
            frmSellDef.txtDeviceAddress.Visible = false;
            frmSellDef.txtDeviceAddress.Text = "0";
            frmSellDef.lblLastBalance.Visible = false;
            frmSellDef.lblBalance.Visible = false;
            frmSellDef.txtLastBalance.Visible = false;
            frmSellDef.txtBalance.Visible = false;
            frmSellDef.cboMachineName.SelectedIndex = -1;
        }

        /// <summary>
        /// Subclasses adjust a price or account-kind entity in place, which is why the entities are
        /// passed by ref.
        /// </summary>
        public abstract void FormatEntity(ref PriceEntity clsPrice);

        public abstract void FormatEntity(ref AccountKindEntity clsAccountKind);

        /// <summary>
        /// No-op by default, so a meter type that does not override it leaves the card entity
        /// unchanged.
        /// </summary>
        public virtual void UpdateCardEntity(ref CardEntity clsCardEntity) 
        { 
        }
        /// <summary>
        /// Default device address is 0, matching the "0" written into the hidden address box by
        /// SetFormView.
        /// </summary>
        public virtual int GetDeviceAddress(frmSellDef frmSellDef)
        {
            return 0;
        }

        /// <summary>
        /// By default destroying a user always reports success without touching the form.
        /// </summary>
        public virtual bool DestroyUser(frmSellDef frmSellDef)
        {
            return true;
        }

        /// <summary>
        /// Base price is a flat multiply that ignores dSquare: an amount of 10 at a price of 0.5
        /// gives 5.
        /// </summary>
        public virtual double GetMoney(double dSquare, double dAmount, double dPrice)
        {
            return dAmount * dPrice;
        }
        /// <summary>
        /// Default ignores the tier limits, the previous reading and the second and third prices,
        /// and uses only douP1: buying 20 at douP1 = 0.6 gives 12.
        /// </summary>
        public virtual double GetMoney(frmSellDef frmSellDef,double dou1JieT,double dou2JieT,double douPrev,double douBuy,double douP1,double douP2,double douP3)
        {
            return douBuy * douP1;
        }

        /// <summary>
        /// Inverse of the tiered GetMoney default, using only douP1: money 12 at douP1 = 0.6 gives
        /// 20. The leftover output douYe is always 0 here.
        /// </summary>
        public virtual double GetAmount(frmSellDef frmSellDef,double dou1JieT,double dou2JieT,double douPrev,double douMoney,double douP1,double douP2,double douP3,out double douYe)
        {
            douYe = 0;
            return douMoney / douP1;
        }



        /// <summary>
        /// By default the user-amount and number-query buttons are hidden on the query form.
        /// </summary>
        public virtual void SetViewForm(frmQueryMgt frmQueryMgt) 
        {
            frmQueryMgt.btnUserAmount.Visible = false;    
            frmQueryMgt.btnNoQuery.Visible = false;    
        }

        /// <summary>
        /// Default card form shows the date/time group and hides the update group, price kind,
        /// meter number, device number and check-count controls.
        /// </summary>
        public virtual void SetViewForm(frmCardDef frmCardDef) 
        {
            frmCardDef.grpDateTime.Visible = true;
            frmCardDef.grpUpdate.Visible = false;
            frmCardDef.lblPriceKind.Visible = false;    
            frmCardDef.cboPriceKind.Visible = false;    
            frmCardDef.lblMeterNum.Visible = false;    
            frmCardDef.cboMeterNum.Visible = false;    
            frmCardDef.lblDeviceNo.Visible = false;
            frmCardDef.txtDeviceNo.Visible = false;
            frmCardDef.lblCheckCount.Visible = false;
            frmCardDef.nudCheckCount.Visible = false;
        }

        /// <summary>
        /// Defaults for the card form: validation passes, an empty CardEntity is built, and filling
        /// and updating do nothing.
        /// </summary>
        public virtual bool CheckText(frmCardDef frmCardDef) { return true; }

        public virtual CardEntity GetCardEntity(frmCardDef frmCardDef) 
        {
            return new CardEntity();
        }

        public virtual void FillView(frmCardDef frmCardDef, CardEntity clsCardEntity) { }

        public virtual void UpdateCardEntity(frmCardDef frmCardDef,ref CardEntity clsCardEntity) { }

        /// <summary>
        /// Sell and account forms have no default validation or key filtering; each subclass
        /// decides what input is accepted.
        /// </summary>
        public abstract bool CheckText(frmSellDef frmSellDef);

        public abstract bool CheckInputKey(frmPriceDef frmPriceDef,System.Windows.Forms.TextBox txtTextBox);

        public abstract bool CheckText(frmAccountDef frmAccountDef);

        public abstract bool CheckInputKey(frmAccountDef frmAccountDef,System.Windows.Forms.TextBox txtTextBox);

        /// <summary>
        /// 检查有没有重复的户号
        /// </summary>
        /// <param name="clsCardEntity">卡实体</param>
        /// <returns></returns>
        public abstract bool CheckNewCard(frmSellDef frmSellDef,CardEntity clsCardEntity);

        /// <summary>
        /// Default sub-meter number is 0 for meter types without sub-meters.
        /// </summary>
        public virtual int GetSubMeterNo() { return 0; }

        /// <summary>
        /// Subclasses build the card from the sell form and a detail record for the given meter
        /// number, read the remaining card value, and choose the next meter number.
        /// </summary>
        public abstract CardEntity GetCardEntity(frmSellDef frmSellDef,DetailEntity clsDetailEntity, int iMeterNo);

        public abstract double CardLeave(frmSellDef frmSellDef);

        public abstract int GetNewMeterNo(frmSellDef frmSellDef);

        /// <summary>
        /// Subclasses map a card to an account record for the given account-kind id.
        /// </summary>
        public abstract AccountEntity GetAccountEntity(CardEntity clsCardEntity, int iAccKindId);

        /// <summary>
        /// 返回定值参数的名称
        /// </summary>
        /// <returns>定值参数</returns>
        public abstract string GetUnits();

        /// <summary>
        /// 返回卡类型的表示
        /// </summary>
        /// <param name="iCardKind">卡类型</param>
        /// <returns>卡类型的表示</returns>
        public virtual string GetCardKindString(int iCardKind) 
        {
            // Card kinds -1 through 13 each map to their own key under the CardKind section, and
            // the result is trimmed of surrounding whitespace.
            switch(iCardKind)
            {
                // -1 and any value outside 0 to 13 share the UnknowCard text, so an unexpected
                // kind still yields a label.
                case -1:
                    return m_clsIniFile.ReadFile("CardKind", "UnknowCard").Trim();
                case 0:
                    return m_clsIniFile.ReadFile("CardKind", "NewCard").Trim();
                case 1:
                    return m_clsIniFile.ReadFile("CardKind", "UserCard").Trim();
                case 2:
                    return m_clsIniFile.ReadFile("CardKind", "SetCard").Trim();
                case 3:
                    return m_clsIniFile.ReadFile("CardKind", "ClearCard").Trim();
                case 4:
                    return m_clsIniFile.ReadFile("CardKind", "CheckCard").Trim();
                case 5:
                    return m_clsIniFile.ReadFile("CardKind", "StatusCard").Trim();
                case 6:
                    return m_clsIniFile.ReadFile("CardKind", "ValueCard").Trim();
                case 7:
                    return m_clsIniFile.ReadFile("CardKind", "TimeCard").Trim();
                case 8:
                    return m_clsIniFile.ReadFile("CardKind", "CountCard").Trim();
                case 9:
                    return m_clsIniFile.ReadFile("CardKind", "DemoCard").Trim();
                case 10:
                    return m_clsIniFile.ReadFile("CardKind", "ClearingCard").Trim();
                case 11:
                    return m_clsIniFile.ReadFile("CardKind", "ChangeCard").Trim();
                case 12:
                    return m_clsIniFile.ReadFile("CardKind", "QueryCard").Trim();
                case 13:
                    return m_clsIniFile.ReadFile("CardKind", "ExitCard").Trim();
                default:
                    return m_clsIniFile.ReadFile("CardKind", "UnknowCard").Trim();
            }
        }

        /// <summary>
        /// 格式化金额
        /// </summary>
        /// <param name="dValue">浮点数的金额</param>
        /// <returns>字符型的金额</returns>
        public abstract string FormatAmount(double dValue);
    }
}
