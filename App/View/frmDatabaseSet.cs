using System.Drawing;
using System.Windows.Forms;

namespace App.View
{
    /// <summary>
    /// Database connection settings: server, port, database, login mode and local database path.
    /// </summary>
    public class frmDatabaseSet : Form
    {
        public Label lblServer, lblPort, lblDatabase, lblUser, lblPassword, lblDatabasePath;
        public TextBox txtServer, txtPort, txtDatabase, txtUser, txtPassword, txtDatabasePath;
        public GroupBox grpLogin;
        public RadioButton rdoWindows, rdoSql;
        public CheckBox chkIsServer;
        public Button btnBrowse, btnOk, btnExit;

        /// <summary>
        /// Folder dialog used by btnBrowse to pick the database path (a component, not a control).
        /// </summary>
        public FolderBrowserDialog fldDatabasePath;

        /// <summary>
        /// Creates the database settings form.
        /// </summary>
        public frmDatabaseSet()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.Name = "frmDatabaseSet";
            this.ClientSize = new Size(520, 435);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.lblServer = ViewLayout.Place(this, new Label(), "lblServer", 12, 12, 110, 23);
            this.txtServer = ViewLayout.Place(this, new TextBox(), "txtServer", 130, 12, 250, 23);
            this.lblPort = ViewLayout.Place(this, new Label { Text = "Port" }, "lblPort", 12, 44, 110, 23);
            this.txtPort = ViewLayout.Place(this, new TextBox(), "txtPort", 130, 44, 80, 23);
            this.lblDatabase = ViewLayout.Place(this, new Label(), "lblDatabase", 12, 76, 110, 23);
            this.txtDatabase = ViewLayout.Place(this, new TextBox(), "txtDatabase", 130, 76, 250, 23);
            this.grpLogin = ViewLayout.Place(this, new GroupBox(), "grpLogin", 12, 110, 496, 122);
            this.rdoWindows = ViewLayout.Place(grpLogin, new RadioButton(), "rdoWindows", 12, 22, 220, 24);
            this.rdoSql = ViewLayout.Place(grpLogin, new RadioButton(), "rdoSql", 250, 22, 220, 24);
            this.lblUser = ViewLayout.Place(grpLogin, new Label(), "lblUser", 12, 56, 100, 23);
            this.txtUser = ViewLayout.Place(grpLogin, new TextBox(), "txtUser", 118, 56, 220, 23);
            this.lblPassword = ViewLayout.Place(grpLogin, new Label(), "lblPassword", 12, 88, 100, 23);
            this.txtPassword = ViewLayout.Place(grpLogin, new TextBox { PasswordChar = '*' }, "txtPassword", 118, 88, 220, 23);
            this.chkIsServer = ViewLayout.Place(this, new CheckBox(), "chkIsServer", 12, 242, 300, 24);
            this.lblDatabasePath = ViewLayout.Place(this, new Label(), "lblDatabasePath", 12, 276, 110, 23);
            this.txtDatabasePath = ViewLayout.Place(this, new TextBox(), "txtDatabasePath", 130, 276, 290, 23);
            this.btnBrowse = ViewLayout.Place(this, new Button(), "btnBrowse", 428, 274, 80, 28);
            this.fldDatabasePath = new FolderBrowserDialog();
            this.fldDatabasePath.Tag = "fldDatabasePath";
            this.btnOk = ViewLayout.Place(this, new Button(), "btnOk", 308, 395, 90, 28);
            this.btnExit = ViewLayout.Place(this, new Button(), "btnExit", 418, 395, 90, 28);
        }
    }
}
