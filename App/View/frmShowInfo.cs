/*
 * A borderless, screen-centred 420 by 140 form whose only content is a public label with
 * middle-centred text, which other code fills in.
 */
using System.Drawing;
using System.Windows.Forms;

namespace App.View
{
    /// <summary>
    /// Borderless splash showing one centred message.
    /// </summary>
    public class frmShowInfo : Form
    {
        public Label lblInfo;

        /// <summary>
        /// Creates the splash form.
        /// </summary>
        public frmShowInfo()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.Name = "frmShowInfo";
            this.ClientSize = new Size(420, 140);
            this.FormBorderStyle = FormBorderStyle.None;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.lblInfo = ViewLayout.Fill(this, new Label(), "lblInfo");
            this.lblInfo.TextAlign = ContentAlignment.MiddleCenter;
        }
    }
}
