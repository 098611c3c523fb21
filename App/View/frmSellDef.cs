/*
 * Builds the sale screen and exposes every control as a public field for other code to fill and
 * handle. It has a read-only customer box, a two-column account grid, a saving-number box and a
 * new-customer box. A tab control holds the account, detail and meter-change lists, above a bottom
 * row of buttons.
 */
using System.Drawing;
using System.Windows.Forms;

namespace App.View
{
    /// <summary>
    /// Sale screen used to open an account, charge and grant free amounts.
    /// </summary>
    public class frmSellDef : Form
    {
        public GroupBox grpUserInfo, grpAccount, grpSaving, grpNewUserInfo;
        public Label lblUserId, lblName, lblAddress, lblArea, lblPhone;
        public TextBox txtUserId, txtName, txtAddress, txtArea, txtPhone;
        /// <summary>
        /// labelCT is the only label here given fixed text ("CT").
        /// </summary>
        public Label lblAccountKind, lblPriceKind, lblAmount, lblAmountUnits, lblMoney, lblMoneyUnits, lblLastBalance, lblBalance, labelCT,
            lblMeterSn, lblNewMeterSn, lblOldCode, lblNewCode, lblBeginDate, lblEndDate, lblDeviceNo, lblDeviceAddress, lblMachineName,
            lblRemark, lblTotalChargeCount, lblTotalChargeAmount;
        public ComboBox cboAccountKind, cboPriceKind, cboAmount, cboMachineName;
        /// <summary>
        /// txtCT starts with the text "1"; every other box here starts empty.
        /// </summary>
        public TextBox txtAmount, txtMoney, txtLastBalance, txtBalance, txtCT, txtMeterSn, txtNewMeterSn, txtOldCode, txtNewCode, txtDeviceNo, txtDeviceAddress;
        public DateTimePicker dtpBeginDate, dtpEndDate;
        public CheckBox chkNoCharge, chkStoredAmount;
        public Label lblSavingNo;
        /// <summary>
        /// No range is set here, so numSavingNo keeps the NumericUpDown default of 0 to 100.
        /// </summary>
        public NumericUpDown numSavingNo;
        public Label lblNewUserId, lblNewName, lblNewAddress, lblNewPriceKind;
        public TextBox txtNewUserId, txtNewName, txtNewAddress;
        public Button btnQuery;
        public TabControl tabInfo;
        public TabPage pgeShowAccount, pgeShowDetail, pgeChangeMeterInfo;
        /// <summary>
        /// No columns are added to lstvAccount here, unlike lstvDetail and lstvChangeMeterInfo.
        /// </summary>
        public ListView lstvAccount, lstvDetail, lstvChangeMeterInfo;
        public ColumnHeader clmHappenDate, clmDetailKind, clmAmount, clmMoney, clmPrice, clmLastBalance, clmBalance, clmSavingNo, clmRemark;
        public ColumnHeader clmDetailId, clmOldMeterSn, clmOldCode, clmNewMeterSn, clmNewCode, clmChangeDate, clmChangeRemark;
        public Button btnRead, btnWrite, btnPrint, btnReturn;

        /// <summary>
        /// True when the receipt is printed again from the sale screen.
        /// </summary>
        public bool PrintAgain { get; set; }

        /// <summary>
        /// Creates the sale screen.
        /// </summary>
        public frmSellDef()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Tab pages get a nominal 100×100 bound because the tab control sizes its pages itself,
        /// and each list fills its page.
        /// </summary>
        private void InitializeComponent()
        {
            this.Name = "frmSellDef";
            this.ClientSize = new Size(900, 680);
            this.StartPosition = FormStartPosition.CenterScreen;

            // Customer shown (read only).
            this.grpUserInfo = ViewLayout.Place(this, new GroupBox(), "grpUserInfo", 10, 10, 280, 168);
            this.lblUserId = ViewLayout.Place(grpUserInfo, new Label(), "lblUserId", 10, 22, 80, 23);
            this.txtUserId = ViewLayout.Place(grpUserInfo, new TextBox { ReadOnly = true }, "txtUserId", 95, 22, 175, 23);
            this.lblName = ViewLayout.Place(grpUserInfo, new Label(), "lblName", 10, 50, 80, 23);
            this.txtName = ViewLayout.Place(grpUserInfo, new TextBox { ReadOnly = true }, "txtName", 95, 50, 175, 23);
            this.lblAddress = ViewLayout.Place(grpUserInfo, new Label(), "lblAddress", 10, 78, 80, 23);
            this.txtAddress = ViewLayout.Place(grpUserInfo, new TextBox { ReadOnly = true }, "txtAddress", 95, 78, 175, 23);
            this.lblArea = ViewLayout.Place(grpUserInfo, new Label(), "lblArea", 10, 106, 80, 23);
            this.txtArea = ViewLayout.Place(grpUserInfo, new TextBox { ReadOnly = true }, "txtArea", 95, 106, 175, 23);
            this.lblPhone = ViewLayout.Place(grpUserInfo, new Label(), "lblPhone", 10, 134, 80, 23);
            this.txtPhone = ViewLayout.Place(grpUserInfo, new TextBox { ReadOnly = true }, "txtPhone", 95, 134, 175, 23);

            // Account data: two columns (label 10/input 100 and label 300/input 390).
            this.grpAccount = ViewLayout.Place(this, new GroupBox(), "grpAccount", 300, 10, 590, 384);
            this.lblAccountKind = ViewLayout.Place(grpAccount, new Label(), "lblAccountKind", 10, 20, 85, 23);
            this.cboAccountKind = ViewLayout.Place(grpAccount, new ComboBox(), "cboAccountKind", 100, 20, 150, 23);
            this.lblPriceKind = ViewLayout.Place(grpAccount, new Label(), "lblPriceKind", 300, 20, 85, 23);
            this.cboPriceKind = ViewLayout.Place(grpAccount, new ComboBox(), "cboPriceKind", 390, 20, 150, 23);
            this.lblAmount = ViewLayout.Place(grpAccount, new Label(), "lblAmount", 10, 50, 85, 23);
            this.txtAmount = ViewLayout.Place(grpAccount, new TextBox(), "txtAmount", 100, 50, 70, 23);
            this.cboAmount = ViewLayout.Place(grpAccount, new ComboBox(), "cboAmount", 175, 50, 70, 23);
            this.cboAmount.DropDownStyle = ComboBoxStyle.DropDown;
            this.lblAmountUnits = ViewLayout.Place(grpAccount, new Label(), "lblAmountUnits", 250, 50, 45, 23);
            this.lblMoney = ViewLayout.Place(grpAccount, new Label(), "lblMoney", 300, 50, 85, 23);
            this.txtMoney = ViewLayout.Place(grpAccount, new TextBox(), "txtMoney", 390, 50, 110, 23);
            this.lblMoneyUnits = ViewLayout.Place(grpAccount, new Label(), "lblMoneyUnits", 505, 50, 45, 23);
            this.lblLastBalance = ViewLayout.Place(grpAccount, new Label(), "lblLastBalance", 10, 80, 85, 23);
            this.txtLastBalance = ViewLayout.Place(grpAccount, new TextBox(), "txtLastBalance", 100, 80, 150, 23);
            this.lblBalance = ViewLayout.Place(grpAccount, new Label(), "lblBalance", 300, 80, 85, 23);
            this.txtBalance = ViewLayout.Place(grpAccount, new TextBox(), "txtBalance", 390, 80, 150, 23);
            this.labelCT = ViewLayout.Place(grpAccount, new Label { Text = "CT" }, "labelCT", 10, 110, 85, 23);
            this.txtCT = ViewLayout.Place(grpAccount, new TextBox { Text = "1" }, "txtCT", 100, 110, 150, 23);
            this.lblMachineName = ViewLayout.Place(grpAccount, new Label(), "lblMachineName", 300, 110, 85, 23);
            this.cboMachineName = ViewLayout.Place(grpAccount, new ComboBox(), "cboMachineName", 390, 110, 150, 23);
            this.lblMeterSn = ViewLayout.Place(grpAccount, new Label(), "lblMeterSn", 10, 140, 85, 23);
            this.txtMeterSn = ViewLayout.Place(grpAccount, new TextBox(), "txtMeterSn", 100, 140, 150, 23);
            this.lblNewMeterSn = ViewLayout.Place(grpAccount, new Label(), "lblNewMeterSn", 300, 140, 85, 23);
            this.txtNewMeterSn = ViewLayout.Place(grpAccount, new TextBox(), "txtNewMeterSn", 390, 140, 150, 23);
            this.lblOldCode = ViewLayout.Place(grpAccount, new Label(), "lblOldCode", 10, 170, 85, 23);
            this.txtOldCode = ViewLayout.Place(grpAccount, new TextBox(), "txtOldCode", 100, 170, 150, 23);
            this.lblNewCode = ViewLayout.Place(grpAccount, new Label(), "lblNewCode", 300, 170, 85, 23);
            this.txtNewCode = ViewLayout.Place(grpAccount, new TextBox(), "txtNewCode", 390, 170, 150, 23);
            this.lblBeginDate = ViewLayout.Place(grpAccount, new Label(), "lblBeginDate", 10, 200, 85, 23);
            this.dtpBeginDate = ViewLayout.Place(grpAccount, new DateTimePicker(), "dtpBeginDate", 100, 200, 150, 23);
            this.lblEndDate = ViewLayout.Place(grpAccount, new Label(), "lblEndDate", 300, 200, 85, 23);
            this.dtpEndDate = ViewLayout.Place(grpAccount, new DateTimePicker(), "dtpEndDate", 390, 200, 150, 23);
            this.lblDeviceNo = ViewLayout.Place(grpAccount, new Label(), "lblDeviceNo", 10, 230, 85, 23);
            this.txtDeviceNo = ViewLayout.Place(grpAccount, new TextBox(), "txtDeviceNo", 100, 230, 150, 23);
            this.lblDeviceAddress = ViewLayout.Place(grpAccount, new Label(), "lblDeviceAddress", 300, 230, 85, 23);
            this.txtDeviceAddress = ViewLayout.Place(grpAccount, new TextBox(), "txtDeviceAddress", 390, 230, 150, 23);
            this.chkNoCharge = ViewLayout.Place(grpAccount, new CheckBox(), "chkNoCharge", 10, 260, 240, 24);
            this.chkStoredAmount = ViewLayout.Place(grpAccount, new CheckBox(), "chkStoredAmount", 300, 260, 240, 24);
            this.lblRemark = ViewLayout.Place(grpAccount, new Label(), "lblRemark", 10, 290, 570, 23);
            this.lblTotalChargeCount = ViewLayout.Place(grpAccount, new Label(), "lblTotalChargeCount", 10, 320, 400, 23);
            this.lblTotalChargeAmount = ViewLayout.Place(grpAccount, new Label(), "lblTotalChargeAmount", 10, 350, 400, 23);

            // Saving number and new customer (account change).
            this.grpSaving = ViewLayout.Place(this, new GroupBox(), "grpSaving", 10, 186, 280, 58);
            this.lblSavingNo = ViewLayout.Place(grpSaving, new Label(), "lblSavingNo", 10, 24, 100, 23);
            this.numSavingNo = ViewLayout.Place(grpSaving, new NumericUpDown(), "numSavingNo", 120, 24, 100, 23);
            this.grpNewUserInfo = ViewLayout.Place(this, new GroupBox(), "grpNewUserInfo", 10, 252, 280, 142);
            this.lblNewUserId = ViewLayout.Place(grpNewUserInfo, new Label(), "lblNewUserId", 10, 22, 80, 23);
            this.txtNewUserId = ViewLayout.Place(grpNewUserInfo, new TextBox(), "txtNewUserId", 95, 22, 175, 23);
            this.lblNewName = ViewLayout.Place(grpNewUserInfo, new Label(), "lblNewName", 10, 50, 80, 23);
            this.txtNewName = ViewLayout.Place(grpNewUserInfo, new TextBox(), "txtNewName", 95, 50, 175, 23);
            this.lblNewAddress = ViewLayout.Place(grpNewUserInfo, new Label(), "lblNewAddress", 10, 78, 80, 23);
            this.txtNewAddress = ViewLayout.Place(grpNewUserInfo, new TextBox(), "txtNewAddress", 95, 78, 175, 23);
            this.lblNewPriceKind = ViewLayout.Place(grpNewUserInfo, new Label(), "lblNewPriceKind", 10, 108, 175, 23);
            this.btnQuery = ViewLayout.Place(grpNewUserInfo, new Button(), "btnQuery", 190, 106, 80, 28);

            // Account, detail and meter-change lists.
            this.tabInfo = ViewLayout.Place(this, new TabControl(), "tabInfo", 10, 404, 880, 222);
            this.pgeShowAccount = ViewLayout.Place(tabInfo, new TabPage(), "pgeShowAccount", 0, 0, 100, 100);
            this.lstvAccount = ViewLayout.Fill(pgeShowAccount, new ListView(), "lstvAccount");
            this.pgeShowDetail = ViewLayout.Place(tabInfo, new TabPage(), "pgeShowDetail", 0, 0, 100, 100);
            this.lstvDetail = ViewLayout.Fill(pgeShowDetail, new ListView(), "lstvDetail");
            this.clmHappenDate = ViewLayout.Column(lstvDetail, "clmHappenDate", 140);
            this.clmDetailKind = ViewLayout.Column(lstvDetail, "clmDetailKind", 90);
            this.clmAmount = ViewLayout.Column(lstvDetail, "clmAmount", 80);
            this.clmMoney = ViewLayout.Column(lstvDetail, "clmMoney", 80);
            this.clmPrice = ViewLayout.Column(lstvDetail, "clmPrice", 80);
            this.clmLastBalance = ViewLayout.Column(lstvDetail, "clmLastBalance", 90);
            this.clmBalance = ViewLayout.Column(lstvDetail, "clmBalance", 80);
            this.clmSavingNo = ViewLayout.Column(lstvDetail, "clmSavingNo", 70);
            this.clmRemark = ViewLayout.Column(lstvDetail, "clmRemark", 140);
            this.pgeChangeMeterInfo = ViewLayout.Place(tabInfo, new TabPage(), "pgeChangeMeterInfo", 0, 0, 100, 100);
            this.lstvChangeMeterInfo = ViewLayout.Fill(pgeChangeMeterInfo, new ListView(), "lstvChangeMeterInfo");
            this.clmDetailId = ViewLayout.Column(lstvChangeMeterInfo, "clmDetailId", 70);
            this.clmOldMeterSn = ViewLayout.Column(lstvChangeMeterInfo, "clmOldMeterSn", 110);
            this.clmOldCode = ViewLayout.Column(lstvChangeMeterInfo, "clmOldCode", 90);
            this.clmNewMeterSn = ViewLayout.Column(lstvChangeMeterInfo, "clmNewMeterSn", 110);
            this.clmNewCode = ViewLayout.Column(lstvChangeMeterInfo, "clmNewCode", 90);
            this.clmChangeDate = ViewLayout.Column(lstvChangeMeterInfo, "clmChangeDate", 140);
            this.clmChangeRemark = ViewLayout.Column(lstvChangeMeterInfo, "clmChangeRemark", 200);

            // Bottom row, 100 px pitch; btnWrite/btnPrint/btnReturn move 80 px left when btnRead is hidden.
            this.btnRead = ViewLayout.Place(this, new Button(), "btnRead", 480, 638, 90, 28);
            this.btnWrite = ViewLayout.Place(this, new Button(), "btnWrite", 580, 638, 90, 28);
            this.btnPrint = ViewLayout.Place(this, new Button(), "btnPrint", 680, 638, 90, 28);
            this.btnReturn = ViewLayout.Place(this, new Button(), "btnReturn", 780, 638, 90, 28);
        }
    }
}
