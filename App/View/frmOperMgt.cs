using System.Windows.Forms;

namespace App.View
{
    /// <summary>
    /// Operator management panel form: the list of operators and database settings entry.
    /// </summary>
    public class frmOperMgt : Form
    {
        public ListView lstvOperator;
        public ColumnHeader clmId, clmName;
        public Button btnModify, btnDatabaseSet, btnReturn;

        /// <summary>
        /// Creates the operator management panel.
        /// </summary>
        public frmOperMgt()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.Name = "frmOperMgt";
            ViewLayout.AsPanel(this, 730, 600);
            this.lstvOperator = ViewLayout.Place(this, new ListView(), "lstvOperator", 10, 10, 710, 540);
            this.lstvOperator.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.clmId = ViewLayout.Column(lstvOperator, "clmId", 100);
            this.clmName = ViewLayout.Column(lstvOperator, "clmName", 200);
            this.btnModify = ViewLayout.Place(this, new Button(), "btnModify", 430, 562, 90, 28);
            this.btnDatabaseSet = ViewLayout.Place(this, new Button(), "btnDatabaseSet", 530, 562, 90, 28);
            this.btnReturn = ViewLayout.Place(this, new Button(), "btnReturn", 630, 562, 90, 28);
            foreach (Button btn in new[] { btnModify, btnDatabaseSet, btnReturn }) btn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        }
    }
}
