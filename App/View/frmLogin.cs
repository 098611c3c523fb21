using System.Drawing;
using System.Windows.Forms;

namespace App.View
{
    /// <summary>
    /// Operator login: name and password.
    /// </summary>
    public class frmLogin : Form
    {
        public Label lblName, lblPassword;
        public TextBox txtName, txtPassword;
        public Button btnOk, btnExit;

        /// <summary>
        /// Creates the login form.
        /// </summary>
        public frmLogin()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.Name = "frmLogin";
            this.ClientSize = new Size(380, 215);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.lblName = ViewLayout.Place(this, new Label(), "lblName", 30, 30, 100, 23);
            this.txtName = ViewLayout.Place(this, new TextBox(), "txtName", 140, 30, 200, 23);
            this.lblPassword = ViewLayout.Place(this, new Label(), "lblPassword", 30, 65, 100, 23);
            this.txtPassword = ViewLayout.Place(this, new TextBox { PasswordChar = '*' }, "txtPassword", 140, 65, 200, 23);
            this.btnOk = ViewLayout.Place(this, new Button(), "btnOk", 150, 170, 90, 28);
            this.btnExit = ViewLayout.Place(this, new Button(), "btnExit", 250, 170, 90, 28);
        }
    }
}
