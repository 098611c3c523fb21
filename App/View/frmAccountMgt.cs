/*
 * Builds the account kind list panel: a four-column list view anchored on all sides so it resizes
 * with the form, and Create and Return buttons pinned to the bottom-right corner.
 */
using System.Windows.Forms;

namespace App.View
{
    /// <summary>
    /// Account kind management panel form: the list of account kinds.
    /// </summary>
    public class frmAccountMgt : Form
    {
        public ListView lstvAccountKind;
        public ColumnHeader clmId, clmName, clmMeterKind, clmBlock;
        public Button btnCreate, btnReturn;

        /// <summary>
        /// Creates the account kind management panel.
        /// </summary>
        public frmAccountMgt()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.Name = "frmAccountMgt";
            ViewLayout.AsPanel(this, 730, 600);
            this.lstvAccountKind = ViewLayout.Place(this, new ListView(), "lstvAccountKind", 10, 10, 710, 540);
            this.lstvAccountKind.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.clmId = ViewLayout.Column(lstvAccountKind, "clmId", 80);
            this.clmName = ViewLayout.Column(lstvAccountKind, "clmName", 180);
            this.clmMeterKind = ViewLayout.Column(lstvAccountKind, "clmMeterKind", 180);
            this.clmBlock = ViewLayout.Column(lstvAccountKind, "clmBlock", 100);
            this.btnCreate = ViewLayout.Place(this, new Button(), "btnCreate", 530, 562, 90, 28);
            this.btnReturn = ViewLayout.Place(this, new Button(), "btnReturn", 630, 562, 90, 28);
            foreach (Button btn in new[] { btnCreate, btnReturn }) btn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        }
    }
}
