using System.Drawing;
using System.Windows.Forms;

namespace App.View
{
    /// <summary>
    /// Price table definition: base prices (grpPrice1), tier prices (grpPrice2), validity dates and electric level.
    /// </summary>
    public class frmPriceDef : Form
    {
        public Label lblName, lblPriceLen;
        public TextBox txtName;
        public CheckBox chkEnabled;
        public ComboBox cboPriceLen;
        public GroupBox grpPrice1, grpPrice2, grpDate, grpEleLevel;
        public Label lblPrice1, lblPriceUnits1, lblTon1, lblTonUnits1, lblBase1, lblBaseUnits1, lblOther1, lblOtherUnits1, lblOther2, lblOtherUnits2, lblPriceRate, lblLimitMoney;
        public TextBox txtPrice1, txtTon1, txtBase1, txtOther1, txtOther2, txtPriceRate, txtLimitMoney;
        public Label lblPrice2, lblPriceUnits2, lblPrice3, lblPriceUnits3, lblTon2, lblTonUnits2, lblBase2, lblBaseUnits2, lblBase3, lblBaseUnits3, lbl1J, lbl2J;
        public TextBox txtPrice2, txtPrice3, txtTon2, txtBase2, txtBase3, txt1J, txt2J;
        public Label lblBeginDate, lblEndDate, lblEleLevel;
        public DateTimePicker dtpBeginDate, dtpEndDate;
        public TextBox txtEleLevel;
        public Button btnOk, btnCancel;

        /// <summary>
        /// Creates the price table form.
        /// </summary>
        public frmPriceDef()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.Name = "frmPriceDef";
            this.ClientSize = new Size(650, 512);
            this.StartPosition = FormStartPosition.CenterParent;

            // Top row (kept above y=50, where the meters move grpPrice1).
            this.lblName = ViewLayout.Place(this, new Label(), "lblName", 12, 12, 70, 23);
            this.txtName = ViewLayout.Place(this, new TextBox(), "txtName", 85, 12, 150, 23);
            this.chkEnabled = ViewLayout.Place(this, new CheckBox(), "chkEnabled", 245, 12, 90, 24);
            this.lblPriceLen = ViewLayout.Place(this, new Label(), "lblPriceLen", 345, 12, 100, 23);
            this.cboPriceLen = ViewLayout.Place(this, new ComboBox(), "cboPriceLen", 450, 12, 80, 23);
            this.cboPriceLen.Items.AddRange(new object[] { "1", "2", "3" });

            // Left column: grpPrice1 (moved to y=50 or 100), then dates and electric level.
            this.grpPrice1 = ViewLayout.Place(this, new GroupBox(), "grpPrice1", 12, 50, 290, 230);
            this.lblPrice1 = ViewLayout.Place(grpPrice1, new Label(), "lblPrice1", 10, 22, 90, 23);
            this.txtPrice1 = ViewLayout.Place(grpPrice1, new TextBox(), "txtPrice1", 105, 22, 100, 23);
            this.lblPriceUnits1 = ViewLayout.Place(grpPrice1, new Label(), "lblPriceUnits1", 210, 22, 70, 23);
            this.lblTon1 = ViewLayout.Place(grpPrice1, new Label(), "lblTon1", 10, 50, 90, 23);
            this.txtTon1 = ViewLayout.Place(grpPrice1, new TextBox(), "txtTon1", 105, 50, 100, 23);
            this.lblTonUnits1 = ViewLayout.Place(grpPrice1, new Label(), "lblTonUnits1", 210, 50, 70, 23);
            this.lblBase1 = ViewLayout.Place(grpPrice1, new Label(), "lblBase1", 10, 78, 90, 23);
            this.txtBase1 = ViewLayout.Place(grpPrice1, new TextBox(), "txtBase1", 105, 78, 100, 23);
            this.lblBaseUnits1 = ViewLayout.Place(grpPrice1, new Label(), "lblBaseUnits1", 210, 78, 70, 23);
            this.lblOther1 = ViewLayout.Place(grpPrice1, new Label(), "lblOther1", 10, 106, 90, 23);
            this.txtOther1 = ViewLayout.Place(grpPrice1, new TextBox(), "txtOther1", 105, 106, 100, 23);
            this.lblOtherUnits1 = ViewLayout.Place(grpPrice1, new Label(), "lblOtherUnits1", 210, 106, 70, 23);
            this.lblOther2 = ViewLayout.Place(grpPrice1, new Label(), "lblOther2", 10, 134, 90, 23);
            this.txtOther2 = ViewLayout.Place(grpPrice1, new TextBox(), "txtOther2", 105, 134, 100, 23);
            this.lblOtherUnits2 = ViewLayout.Place(grpPrice1, new Label(), "lblOtherUnits2", 210, 134, 70, 23);
            this.lblPriceRate = ViewLayout.Place(grpPrice1, new Label(), "lblPriceRate", 10, 162, 90, 23);
            this.txtPriceRate = ViewLayout.Place(grpPrice1, new TextBox(), "txtPriceRate", 105, 162, 100, 23);
            this.lblLimitMoney = ViewLayout.Place(grpPrice1, new Label(), "lblLimitMoney", 10, 190, 90, 23);
            this.txtLimitMoney = ViewLayout.Place(grpPrice1, new TextBox(), "txtLimitMoney", 105, 190, 100, 23);

            this.grpDate = ViewLayout.Place(this, new GroupBox(), "grpDate", 12, 290, 290, 88);
            this.lblBeginDate = ViewLayout.Place(grpDate, new Label(), "lblBeginDate", 10, 22, 90, 23);
            this.dtpBeginDate = ViewLayout.Place(grpDate, new DateTimePicker(), "dtpBeginDate", 105, 22, 170, 23);
            this.lblEndDate = ViewLayout.Place(grpDate, new Label(), "lblEndDate", 10, 54, 90, 23);
            this.dtpEndDate = ViewLayout.Place(grpDate, new DateTimePicker(), "dtpEndDate", 105, 54, 170, 23);

            this.grpEleLevel = ViewLayout.Place(this, new GroupBox(), "grpEleLevel", 12, 388, 290, 58);
            this.lblEleLevel = ViewLayout.Place(grpEleLevel, new Label(), "lblEleLevel", 10, 24, 90, 23);
            this.txtEleLevel = ViewLayout.Place(grpEleLevel, new TextBox(), "txtEleLevel", 105, 24, 100, 23);

            // Right column: grpPrice2 (moved to y=300 and shrunk by 150, so its content stays in the top 140 px).
            this.grpPrice2 = ViewLayout.Place(this, new GroupBox(), "grpPrice2", 315, 50, 320, 300);
            this.lblPrice2 = ViewLayout.Place(grpPrice2, new Label(), "lblPrice2", 8, 20, 55, 23);
            this.txtPrice2 = ViewLayout.Place(grpPrice2, new TextBox(), "txtPrice2", 66, 20, 60, 23);
            this.lblPriceUnits2 = ViewLayout.Place(grpPrice2, new Label(), "lblPriceUnits2", 129, 20, 30, 23);
            this.lblPrice3 = ViewLayout.Place(grpPrice2, new Label(), "lblPrice3", 8, 48, 55, 23);
            this.txtPrice3 = ViewLayout.Place(grpPrice2, new TextBox(), "txtPrice3", 66, 48, 60, 23);
            this.lblPriceUnits3 = ViewLayout.Place(grpPrice2, new Label(), "lblPriceUnits3", 129, 48, 30, 23);
            this.lblTon2 = ViewLayout.Place(grpPrice2, new Label(), "lblTon2", 8, 76, 55, 23);
            this.txtTon2 = ViewLayout.Place(grpPrice2, new TextBox(), "txtTon2", 66, 76, 60, 23);
            this.lblTonUnits2 = ViewLayout.Place(grpPrice2, new Label(), "lblTonUnits2", 129, 76, 30, 23);
            this.lblBase2 = ViewLayout.Place(grpPrice2, new Label(), "lblBase2", 8, 104, 55, 23);
            this.txtBase2 = ViewLayout.Place(grpPrice2, new TextBox(), "txtBase2", 66, 104, 60, 23);
            this.lblBaseUnits2 = ViewLayout.Place(grpPrice2, new Label(), "lblBaseUnits2", 129, 104, 30, 23);
            this.lblBase3 = ViewLayout.Place(grpPrice2, new Label(), "lblBase3", 165, 20, 55, 23);
            this.txtBase3 = ViewLayout.Place(grpPrice2, new TextBox(), "txtBase3", 223, 20, 60, 23);
            this.lblBaseUnits3 = ViewLayout.Place(grpPrice2, new Label(), "lblBaseUnits3", 286, 20, 28, 23);
            this.lbl1J = ViewLayout.Place(grpPrice2, new Label(), "lbl1J", 165, 48, 55, 23);
            this.txt1J = ViewLayout.Place(grpPrice2, new TextBox(), "txt1J", 223, 48, 60, 23);
            this.lbl2J = ViewLayout.Place(grpPrice2, new Label(), "lbl2J", 165, 76, 55, 23);
            this.txt2J = ViewLayout.Place(grpPrice2, new TextBox(), "txt2J", 223, 76, 60, 23);

            // Buttons (moved to y=400 or y=460 keeping X).
            this.btnOk = ViewLayout.Place(this, new Button(), "btnOk", 440, 470, 90, 28);
            this.btnCancel = ViewLayout.Place(this, new Button(), "btnCancel", 540, 470, 90, 28);
        }
    }
}
