using System.Drawing;
using System.Windows.Forms;

namespace App.View
{
    /// <summary>
    /// Main window: a column of module buttons on the left and pnlMain on the right hosting the panel forms.
    /// </summary>
    public class frmMain : Form
    {
        public Button btnUserMgt, btnSellMgt, btnAccountMgt, btnPriceMgt, btnQueryMgt, btnOperatorMgt, btnChangePassword, btnQuickCharge, btnExit;
        public Panel pnlMain;

        /// <summary>
        /// Creates the main window.
        /// </summary>
        public frmMain()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.Name = "frmMain";
            this.ClientSize = new Size(900, 620);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.btnUserMgt = ViewLayout.Place(this, new Button(), "btnUserMgt", 10, 10, 140, 40);
            this.btnSellMgt = ViewLayout.Place(this, new Button(), "btnSellMgt", 10, 60, 140, 40);
            this.btnAccountMgt = ViewLayout.Place(this, new Button(), "btnAccountMgt", 10, 110, 140, 40);
            this.btnPriceMgt = ViewLayout.Place(this, new Button(), "btnPriceMgt", 10, 160, 140, 40);
            this.btnQueryMgt = ViewLayout.Place(this, new Button(), "btnQueryMgt", 10, 210, 140, 40);
            this.btnOperatorMgt = ViewLayout.Place(this, new Button(), "btnOperatorMgt", 10, 260, 140, 40);
            this.btnChangePassword = ViewLayout.Place(this, new Button(), "btnChangePassword", 10, 310, 140, 40);
            this.btnQuickCharge = ViewLayout.Place(this, new Button(), "btnQuickCharge", 10, 360, 140, 40);
            this.btnExit = ViewLayout.Place(this, new Button(), "btnExit", 10, 570, 140, 40);
            this.btnExit.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.pnlMain = ViewLayout.Place(this, new Panel { BackgroundImageLayout = ImageLayout.Stretch }, "pnlMain", 160, 10, 730, 600);
            this.pnlMain.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        }
    }
}
