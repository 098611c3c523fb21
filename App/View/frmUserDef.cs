/*
 * Lays out a customer entry dialog centred on its parent: nine label and input rows stacked 32
 * apart inside a group box, then a check box and OK and Cancel buttons. Captions, values and
 * handlers are not set here and are left to code that uses the public fields.
 */
using System.Drawing;
using System.Windows.Forms;

namespace App.View
{
    /// <summary>
    /// Customer definition: identity, area, address and status of a customer.
    /// </summary>
    public class frmUserDef : Form
    {
        public GroupBox grpUserInfo;
        public Label lblUserId, lblName, lblArea, lblAddress, lblSquare, lblPhone, lblPaperwork, lblStatus, lblRemark;
        public TextBox txtUserId, txtName, txtAddress, txtSquare, txtPhone, txtPaperwork, txtStatus, txtRemark;
        public ComboBox cboArea;
        public CheckBox chkIsPublish;
        public Button btnOk, btnCancel;

        /// <summary>
        /// Creates the customer form.
        /// </summary>
        public frmUserDef()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.Name = "frmUserDef";
            this.ClientSize = new Size(560, 470);
            this.StartPosition = FormStartPosition.CenterParent;
            this.grpUserInfo = ViewLayout.Place(this, new GroupBox(), "grpUserInfo", 12, 10, 536, 315);
            this.lblUserId = ViewLayout.Place(grpUserInfo, new Label(), "lblUserId", 15, 22, 100, 23);
            this.txtUserId = ViewLayout.Place(grpUserInfo, new TextBox(), "txtUserId", 120, 22, 400, 23);
            this.lblName = ViewLayout.Place(grpUserInfo, new Label(), "lblName", 15, 54, 100, 23);
            this.txtName = ViewLayout.Place(grpUserInfo, new TextBox(), "txtName", 120, 54, 400, 23);
            this.lblArea = ViewLayout.Place(grpUserInfo, new Label(), "lblArea", 15, 86, 100, 23);
            this.cboArea = ViewLayout.Place(grpUserInfo, new ComboBox(), "cboArea", 120, 86, 400, 23);
            this.lblAddress = ViewLayout.Place(grpUserInfo, new Label(), "lblAddress", 15, 118, 100, 23);
            this.txtAddress = ViewLayout.Place(grpUserInfo, new TextBox(), "txtAddress", 120, 118, 400, 23);
            this.lblSquare = ViewLayout.Place(grpUserInfo, new Label(), "lblSquare", 15, 150, 100, 23);
            this.txtSquare = ViewLayout.Place(grpUserInfo, new TextBox(), "txtSquare", 120, 150, 400, 23);
            this.lblPhone = ViewLayout.Place(grpUserInfo, new Label(), "lblPhone", 15, 182, 100, 23);
            this.txtPhone = ViewLayout.Place(grpUserInfo, new TextBox(), "txtPhone", 120, 182, 400, 23);
            this.lblPaperwork = ViewLayout.Place(grpUserInfo, new Label(), "lblPaperwork", 15, 214, 100, 23);
            this.txtPaperwork = ViewLayout.Place(grpUserInfo, new TextBox(), "txtPaperwork", 120, 214, 400, 23);
            this.lblStatus = ViewLayout.Place(grpUserInfo, new Label(), "lblStatus", 15, 246, 100, 23);
            this.txtStatus = ViewLayout.Place(grpUserInfo, new TextBox(), "txtStatus", 120, 246, 400, 23);
            this.lblRemark = ViewLayout.Place(grpUserInfo, new Label(), "lblRemark", 15, 278, 100, 23);
            this.txtRemark = ViewLayout.Place(grpUserInfo, new TextBox(), "txtRemark", 120, 278, 400, 23);
            this.chkIsPublish = ViewLayout.Place(this, new CheckBox(), "chkIsPublish", 12, 335, 250, 24);
            this.btnOk = ViewLayout.Place(this, new Button(), "btnOk", 348, 430, 90, 28);
            this.btnCancel = ViewLayout.Place(this, new Button(), "btnCancel", 458, 430, 90, 28);
        }
    }
}
