/*
 * Builds the account kind dialog in code. A left column holds identity and hardware fields, and a
 * right column holds amount boxes, each followed by a units label. The system code and password
 * pair sits below, with OK and Cancel at the bottom. All controls are public so a controller can
 * fill and read them.
 */
using System.Drawing;
using System.Windows.Forms;

namespace App.View
{
    /// <summary>
    /// Account kind definition: meter kind, block, limits and the system code/password of the card.
    /// </summary>
    public class frmAccountDef : Form
    {
        public Label lblId, lblName, lblMeterKind, lblBlock, lblMeterNum, lblSerialPort;
        /// <summary>
        /// txtId is created read-only, so the user cannot edit the id.
        /// </summary>
        public TextBox txtId, txtName;
        public ComboBox cboMeterKind, cboBlock, cboMeterNum, cboSerialPort;
        public Label lblLimitAmount, lblLimitAmountUnits, lblStoredAmount, lblStoredAmountUnits, lblWeakPrompt, lblWeakPromptUnits,
            lblStrongPrompt, lblStrongPromptUnits, lblOverFlat, lblOverFlatUnits, lblEleLevel, lblEleLevelUnits, lblMaxAmount, lblMaxAmountUnits;
        public TextBox txtLimitAmount, txtStoredAmount, txtWeakPrompt, txtStrongPrompt, txtOverFlat, txtEleLevel, txtMaxAmount;
        public Label lblSysCode, lblSysPsw;
        public TextBox txtSysCode, txtSysPsw;
        public Button btnOk, btnCancel;

        /// <summary>
        /// Creates the account kind form.
        /// </summary>
        public frmAccountDef()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.Name = "frmAccountDef";
            this.ClientSize = new Size(560, 530);
            this.StartPosition = FormStartPosition.CenterParent;

            // Left column: identity and hardware.
            this.lblId = ViewLayout.Place(this, new Label(), "lblId", 12, 15, 90, 23);
            this.txtId = ViewLayout.Place(this, new TextBox { ReadOnly = true }, "txtId", 105, 15, 150, 23);
            this.lblName = ViewLayout.Place(this, new Label(), "lblName", 12, 47, 90, 23);
            this.txtName = ViewLayout.Place(this, new TextBox(), "txtName", 105, 47, 150, 23);
            this.lblMeterKind = ViewLayout.Place(this, new Label(), "lblMeterKind", 12, 79, 90, 23);
            this.cboMeterKind = ViewLayout.Place(this, new ComboBox(), "cboMeterKind", 105, 79, 150, 23);
            this.lblBlock = ViewLayout.Place(this, new Label(), "lblBlock", 12, 111, 90, 23);
            this.cboBlock = ViewLayout.Place(this, new ComboBox(), "cboBlock", 105, 111, 150, 23);
            this.lblMeterNum = ViewLayout.Place(this, new Label(), "lblMeterNum", 12, 143, 90, 23);
            this.cboMeterNum = ViewLayout.Place(this, new ComboBox(), "cboMeterNum", 105, 143, 150, 23);
            this.lblSerialPort = ViewLayout.Place(this, new Label(), "lblSerialPort", 12, 175, 90, 23);
            this.cboSerialPort = ViewLayout.Place(this, new ComboBox(), "cboSerialPort", 105, 175, 150, 23);

            // Right column: amounts with their units.
            this.lblLimitAmount = ViewLayout.Place(this, new Label(), "lblLimitAmount", 275, 15, 105, 23);
            this.txtLimitAmount = ViewLayout.Place(this, new TextBox(), "txtLimitAmount", 385, 15, 100, 23);
            this.lblLimitAmountUnits = ViewLayout.Place(this, new Label(), "lblLimitAmountUnits", 490, 15, 60, 23);
            this.lblStoredAmount = ViewLayout.Place(this, new Label(), "lblStoredAmount", 275, 47, 105, 23);
            this.txtStoredAmount = ViewLayout.Place(this, new TextBox(), "txtStoredAmount", 385, 47, 100, 23);
            this.lblStoredAmountUnits = ViewLayout.Place(this, new Label(), "lblStoredAmountUnits", 490, 47, 60, 23);
            this.lblWeakPrompt = ViewLayout.Place(this, new Label(), "lblWeakPrompt", 275, 79, 105, 23);
            this.txtWeakPrompt = ViewLayout.Place(this, new TextBox(), "txtWeakPrompt", 385, 79, 100, 23);
            this.lblWeakPromptUnits = ViewLayout.Place(this, new Label(), "lblWeakPromptUnits", 490, 79, 60, 23);
            this.lblStrongPrompt = ViewLayout.Place(this, new Label(), "lblStrongPrompt", 275, 111, 105, 23);
            this.txtStrongPrompt = ViewLayout.Place(this, new TextBox(), "txtStrongPrompt", 385, 111, 100, 23);
            this.lblStrongPromptUnits = ViewLayout.Place(this, new Label(), "lblStrongPromptUnits", 490, 111, 60, 23);
            this.lblOverFlat = ViewLayout.Place(this, new Label(), "lblOverFlat", 275, 143, 105, 23);
            this.txtOverFlat = ViewLayout.Place(this, new TextBox(), "txtOverFlat", 385, 143, 100, 23);
            this.lblOverFlatUnits = ViewLayout.Place(this, new Label(), "lblOverFlatUnits", 490, 143, 60, 23);
            this.lblEleLevel = ViewLayout.Place(this, new Label(), "lblEleLevel", 275, 175, 105, 23);
            this.txtEleLevel = ViewLayout.Place(this, new TextBox(), "txtEleLevel", 385, 175, 100, 23);
            this.lblEleLevelUnits = ViewLayout.Place(this, new Label(), "lblEleLevelUnits", 490, 175, 60, 23);
            this.lblMaxAmount = ViewLayout.Place(this, new Label(), "lblMaxAmount", 275, 207, 105, 23);
            this.txtMaxAmount = ViewLayout.Place(this, new TextBox(), "txtMaxAmount", 385, 207, 100, 23);
            this.lblMaxAmountUnits = ViewLayout.Place(this, new Label(), "lblMaxAmountUnits", 490, 207, 60, 23);

            // System code and password: the meters move these to y=278 (labels) / y=298 (boxes), keeping X; rows 270..330 hold nothing else.
            this.lblSysCode = ViewLayout.Place(this, new Label(), "lblSysCode", 12, 278, 150, 20);
            this.txtSysCode = ViewLayout.Place(this, new TextBox(), "txtSysCode", 12, 298, 150, 23);
            this.lblSysPsw = ViewLayout.Place(this, new Label(), "lblSysPsw", 275, 278, 150, 20);
            this.txtSysPsw = ViewLayout.Place(this, new TextBox(), "txtSysPsw", 275, 298, 150, 23);

            this.btnOk = ViewLayout.Place(this, new Button(), "btnOk", 340, 490, 90, 28);
            this.btnCancel = ViewLayout.Place(this, new Button(), "btnCancel", 450, 490, 90, 28);
        }
    }
}
