using System.Windows.Forms;

namespace App.View
{
    /// <summary>
    /// Sale management panel form: entry buttons for charge, free grant, tool cards and devices.
    /// </summary>
    public class frmSellMgt : Form
    {
        public Button btnCharge, btnFreeCharge, btnCardDef, btnDeviceMgt, btnReturn;

        /// <summary>
        /// Creates the sale management panel.
        /// </summary>
        public frmSellMgt()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.Name = "frmSellMgt";
            ViewLayout.AsPanel(this, 730, 600);
            this.btnCharge = ViewLayout.Place(this, new Button(), "btnCharge", 20, 20, 160, 40);
            this.btnFreeCharge = ViewLayout.Place(this, new Button(), "btnFreeCharge", 20, 70, 160, 40);
            this.btnCardDef = ViewLayout.Place(this, new Button(), "btnCardDef", 20, 120, 160, 40);
            this.btnDeviceMgt = ViewLayout.Place(this, new Button(), "btnDeviceMgt", 20, 170, 160, 40);
            this.btnReturn = ViewLayout.Place(this, new Button(), "btnReturn", 20, 220, 160, 40);
        }
    }
}
