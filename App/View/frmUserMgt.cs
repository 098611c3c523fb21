/*
 * Builds the customer management panel: an area picker above a five-column customer list, with
 * create, modify and return buttons along the bottom.
 */
using System.Windows.Forms;

namespace App.View
{
    /// <summary>
    /// Customer management panel form: area filter and the customer list.
    /// </summary>
    public class frmUserMgt : Form
    {
        public Label lblArea;
        public ComboBox cboArea;
        public ListView lstvUser;
        public ColumnHeader clmUserId, clmName, clmAddress, clmPhone, clmStatus;
        public Button btnCreate, btnModify, btnReturn;

        /// <summary>
        /// Creates the customer management panel.
        /// </summary>
        public frmUserMgt()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.Name = "frmUserMgt";
            ViewLayout.AsPanel(this, 730, 600);
            this.lblArea = ViewLayout.Place(this, new Label(), "lblArea", 10, 10, 80, 23);
            this.cboArea = ViewLayout.Place(this, new ComboBox(), "cboArea", 95, 10, 200, 23);
            this.lstvUser = ViewLayout.Place(this, new ListView(), "lstvUser", 10, 45, 710, 505);
            this.lstvUser.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.clmUserId = ViewLayout.Column(lstvUser, "clmUserId", 90);
            this.clmName = ViewLayout.Column(lstvUser, "clmName", 120);
            this.clmAddress = ViewLayout.Column(lstvUser, "clmAddress", 240);
            this.clmPhone = ViewLayout.Column(lstvUser, "clmPhone", 120);
            this.clmStatus = ViewLayout.Column(lstvUser, "clmStatus", 80);
            this.btnCreate = ViewLayout.Place(this, new Button(), "btnCreate", 430, 562, 90, 28);
            this.btnModify = ViewLayout.Place(this, new Button(), "btnModify", 530, 562, 90, 28);
            this.btnReturn = ViewLayout.Place(this, new Button(), "btnReturn", 630, 562, 90, 28);
            foreach (Button btn in new[] { btnCreate, btnModify, btnReturn }) btn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        }
    }
}
