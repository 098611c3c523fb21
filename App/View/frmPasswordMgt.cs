using System.Drawing;
using System.Windows.Forms;

namespace App.View
{
    /// <summary>
    /// Password change: old password and the new one typed twice.
    /// </summary>
    public class frmPasswordMgt : Form
    {
        public Label lblOldPassword, lblNewPassword, lblRepeatPassword;
        public TextBox txtOldPassword, txtNewPassword, txtRepeatPassword;
        public Button btnOk, btnExit;

        /// <summary>
        /// Creates the password change form.
        /// </summary>
        public frmPasswordMgt()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.Name = "frmPasswordMgt";
            this.ClientSize = new Size(400, 235);
            this.StartPosition = FormStartPosition.CenterParent;
            this.lblOldPassword = ViewLayout.Place(this, new Label(), "lblOldPassword", 20, 25, 130, 23);
            this.txtOldPassword = ViewLayout.Place(this, new TextBox { PasswordChar = '*' }, "txtOldPassword", 160, 25, 200, 23);
            this.lblNewPassword = ViewLayout.Place(this, new Label(), "lblNewPassword", 20, 60, 130, 23);
            this.txtNewPassword = ViewLayout.Place(this, new TextBox { PasswordChar = '*' }, "txtNewPassword", 160, 60, 200, 23);
            this.lblRepeatPassword = ViewLayout.Place(this, new Label(), "lblRepeatPassword", 20, 95, 130, 23);
            this.txtRepeatPassword = ViewLayout.Place(this, new TextBox { PasswordChar = '*' }, "txtRepeatPassword", 160, 95, 200, 23);
            this.btnOk = ViewLayout.Place(this, new Button(), "btnOk", 170, 190, 90, 28);
            this.btnExit = ViewLayout.Place(this, new Button(), "btnExit", 270, 190, 90, 28);
        }
    }
}
