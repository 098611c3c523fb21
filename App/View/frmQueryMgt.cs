/*
 * Builds a panel of four entry buttons stacked at a 50 px pitch, held in public fields.
 */
using System.Windows.Forms;

namespace App.View
{
    /// <summary>
    /// Query management panel form: entry buttons of the queries.
    /// </summary>
    public class frmQueryMgt : Form
    {
        public Button btnOperLog, btnUserAmount, btnNoQuery, btnReturn;

        /// <summary>
        /// Creates the query management panel.
        /// </summary>
        public frmQueryMgt()
        {
            InitializeComponent();
        }

        /// <summary>
        /// btnUserAmount and btnNoQuery start hidden, which leaves a gap above btnReturn.
        /// </summary>
        private void InitializeComponent()
        {
            this.Name = "frmQueryMgt";
            ViewLayout.AsPanel(this, 730, 600);
            this.btnOperLog = ViewLayout.Place(this, new Button(), "btnOperLog", 20, 20, 160, 40);
            this.btnUserAmount = ViewLayout.Place(this, new Button { Visible = false }, "btnUserAmount", 20, 70, 160, 40);
            this.btnNoQuery = ViewLayout.Place(this, new Button { Visible = false }, "btnNoQuery", 20, 120, 160, 40);
            this.btnReturn = ViewLayout.Place(this, new Button(), "btnReturn", 20, 170, 160, 40);
        }
    }
}
