using System;
using System.Drawing;
using System.Windows.Forms;

namespace App.View
{
    /// <summary>
    /// Registration: shows the random code of this machine and takes the 24-character register code.
    /// </summary>
    public class frmRegister : Form
    {
        public Label lblInfo, lblRandom, lblRegister;
        public TextBox txtRandom, txtRegister;
        public Button btnOk, btnExit;

        /// <summary>
        /// True while Register or Exit is being handled: only they may close the form.
        /// </summary>
        private bool m_ButtonClick;

        /// <summary>
        /// Creates the registration form.
        /// </summary>
        public frmRegister()
        {
            InitializeComponent();
            // Added before the controller's handlers, so the flag is set when they close the form.
            this.btnOk.Click += delegate { m_ButtonClick = true; };
            this.btnExit.Click += delegate { m_ButtonClick = true; };
        }

        protected override void OnLoad(EventArgs e)
        {
            // Added after the controller's handlers: a Register that did not close leaves no flag.
            this.btnOk.Click += delegate { m_ButtonClick = false; };
            this.btnExit.Click += delegate { m_ButtonClick = false; };
            base.OnLoad(e);
        }

        /// <summary>
        /// Any other close (Alt+F4, Close() from code) is turned into Exit, which ends the start.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (!m_ButtonClick)
            {
                e.Cancel = true;
                this.BeginInvoke(new MethodInvoker(this.btnExit.PerformClick));
                return;
            }
            base.OnFormClosing(e);
        }

        private void InitializeComponent()
        {
            this.Name = "frmRegister";
            this.ClientSize = new Size(520, 310);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ControlBox = false;
            this.lblInfo = ViewLayout.Place(this, new Label(), "lblInfo", 12, 12, 496, 40);
            this.lblRandom = ViewLayout.Place(this, new Label(), "lblRandom", 12, 70, 100, 23);
            this.txtRandom = ViewLayout.Place(this, new TextBox { ReadOnly = true }, "txtRandom", 120, 70, 300, 23);
            this.lblRegister = ViewLayout.Place(this, new Label(), "lblRegister", 12, 105, 100, 23);
            this.txtRegister = ViewLayout.Place(this, new TextBox { MaxLength = 24 }, "txtRegister", 120, 105, 300, 23);
            this.btnOk = ViewLayout.Place(this, new Button(), "btnOk", 308, 270, 90, 28);
            this.btnExit = ViewLayout.Place(this, new Button(), "btnExit", 418, 270, 90, 28);
        }
    }
}
