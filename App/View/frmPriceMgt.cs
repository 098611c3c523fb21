/*
 * Lays out a fixed-size price panel: an account-kind tree beside a five-column price list, with
 * five buttons below.
 */
using System.Windows.Forms;

namespace App.View
{
    /// <summary>
    /// Price management panel form: account kinds tree on the left, their price tables on the right.
    /// </summary>
    public class frmPriceMgt : Form
    {
        public TreeView trevAccountKind;
        public ListView lstvPrice;
        public ColumnHeader clmName, clmPrice, clmAccountKind, clmEnabled, clmUpdateDate;
        public Button btnCreatePrice, btnModifyPrice, btnChangePrice, btnDeletePrice, btnReturn;

        /// <summary>
        /// Creates the price management panel.
        /// </summary>
        public frmPriceMgt()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The anchors let the list stretch both ways, the tree only vertically, and keep the
        /// buttons at the bottom-right on resize.
        /// </summary>
        private void InitializeComponent()
        {
            this.Name = "frmPriceMgt";
            ViewLayout.AsPanel(this, 730, 600);
            this.trevAccountKind = ViewLayout.Place(this, new TreeView(), "trevAccountKind", 10, 10, 200, 540);
            this.trevAccountKind.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.lstvPrice = ViewLayout.Place(this, new ListView(), "lstvPrice", 220, 10, 500, 540);
            this.lstvPrice.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.clmName = ViewLayout.Column(lstvPrice, "clmName", 120);
            this.clmPrice = ViewLayout.Column(lstvPrice, "clmPrice", 80);
            this.clmAccountKind = ViewLayout.Column(lstvPrice, "clmAccountKind", 120);
            this.clmEnabled = ViewLayout.Column(lstvPrice, "clmEnabled", 70);
            this.clmUpdateDate = ViewLayout.Column(lstvPrice, "clmUpdateDate", 100);
            this.btnCreatePrice = ViewLayout.Place(this, new Button(), "btnCreatePrice", 220, 562, 90, 28);
            this.btnModifyPrice = ViewLayout.Place(this, new Button(), "btnModifyPrice", 320, 562, 90, 28);
            this.btnChangePrice = ViewLayout.Place(this, new Button(), "btnChangePrice", 420, 562, 90, 28);
            this.btnDeletePrice = ViewLayout.Place(this, new Button(), "btnDeletePrice", 520, 562, 90, 28);
            this.btnReturn = ViewLayout.Place(this, new Button(), "btnReturn", 620, 562, 90, 28);
            foreach (Button btn in new[] { btnCreatePrice, btnModifyPrice, btnChangePrice, btnDeletePrice, btnReturn }) btn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        }
    }
}
