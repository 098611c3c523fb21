using System.Drawing;
using System.Windows.Forms;

namespace App.View
{
    /// <summary>
    /// Operator definition: login data, rights and the areas the operator may manage.
    /// </summary>
    public class frmOperDef : Form
    {
        public Label lblId, lblName, lblPassword, lblLoginKind, lblArea;
        public TextBox txtId, txtName, txtPassword;
        public ComboBox cboLoginKind;
        public GroupBox grpPower;
        public CheckBox chkMeterMgt, chkAccount, chkSetCard, chkClearCard, chkPrice, chkArea, chkUser, chkModifyCharge,
            chkChangeCard, chkChangeMeter, chkDestroyed, chkPriceType, chkFreeCharge, chkOperatorRank, chkUserCtr, chkChangeUser;
        public TreeView trevArea;
        public Button btnOk, btnCancel;

        /// <summary>
        /// Creates the operator form.
        /// </summary>
        public frmOperDef()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.Name = "frmOperDef";
            this.ClientSize = new Size(640, 555);
            this.StartPosition = FormStartPosition.CenterParent;
            this.lblId = ViewLayout.Place(this, new Label(), "lblId", 12, 15, 100, 23);
            this.txtId = ViewLayout.Place(this, new TextBox { ReadOnly = true }, "txtId", 115, 15, 200, 23);
            this.lblName = ViewLayout.Place(this, new Label(), "lblName", 12, 47, 100, 23);
            this.txtName = ViewLayout.Place(this, new TextBox(), "txtName", 115, 47, 200, 23);
            this.lblPassword = ViewLayout.Place(this, new Label(), "lblPassword", 12, 79, 100, 23);
            this.txtPassword = ViewLayout.Place(this, new TextBox { PasswordChar = '*' }, "txtPassword", 115, 79, 200, 23);
            this.lblLoginKind = ViewLayout.Place(this, new Label(), "lblLoginKind", 12, 111, 100, 23);
            this.cboLoginKind = ViewLayout.Place(this, new ComboBox(), "cboLoginKind", 115, 111, 200, 23);

            // Rights, two columns of eight.
            this.grpPower = ViewLayout.Place(this, new GroupBox(), "grpPower", 12, 145, 400, 315);
            this.chkMeterMgt = ViewLayout.Place(grpPower, new CheckBox(), "chkMeterMgt", 12, 22, 185, 24);
            this.chkAccount = ViewLayout.Place(grpPower, new CheckBox(), "chkAccount", 12, 58, 185, 24);
            this.chkSetCard = ViewLayout.Place(grpPower, new CheckBox(), "chkSetCard", 12, 94, 185, 24);
            this.chkClearCard = ViewLayout.Place(grpPower, new CheckBox(), "chkClearCard", 12, 130, 185, 24);
            this.chkPrice = ViewLayout.Place(grpPower, new CheckBox(), "chkPrice", 12, 166, 185, 24);
            this.chkArea = ViewLayout.Place(grpPower, new CheckBox(), "chkArea", 12, 202, 185, 24);
            this.chkUser = ViewLayout.Place(grpPower, new CheckBox(), "chkUser", 12, 238, 185, 24);
            this.chkModifyCharge = ViewLayout.Place(grpPower, new CheckBox(), "chkModifyCharge", 12, 274, 185, 24);
            this.chkChangeCard = ViewLayout.Place(grpPower, new CheckBox(), "chkChangeCard", 205, 22, 185, 24);
            this.chkChangeMeter = ViewLayout.Place(grpPower, new CheckBox(), "chkChangeMeter", 205, 58, 185, 24);
            this.chkDestroyed = ViewLayout.Place(grpPower, new CheckBox(), "chkDestroyed", 205, 94, 185, 24);
            this.chkPriceType = ViewLayout.Place(grpPower, new CheckBox(), "chkPriceType", 205, 130, 185, 24);
            this.chkFreeCharge = ViewLayout.Place(grpPower, new CheckBox(), "chkFreeCharge", 205, 166, 185, 24);
            this.chkOperatorRank = ViewLayout.Place(grpPower, new CheckBox(), "chkOperatorRank", 205, 202, 185, 24);
            this.chkUserCtr = ViewLayout.Place(grpPower, new CheckBox(), "chkUserCtr", 205, 238, 185, 24);
            this.chkChangeUser = ViewLayout.Place(grpPower, new CheckBox(), "chkChangeUser", 205, 274, 185, 24);

            // Areas (right side).
            this.lblArea = ViewLayout.Place(this, new Label(), "lblArea", 425, 15, 200, 23);
            this.trevArea = ViewLayout.Place(this, new TreeView { CheckBoxes = true }, "trevArea", 425, 45, 200, 455);

            this.btnOk = ViewLayout.Place(this, new Button(), "btnOk", 425, 515, 90, 28);
            this.btnCancel = ViewLayout.Place(this, new Button(), "btnCancel", 535, 515, 90, 28);
        }
    }
}
