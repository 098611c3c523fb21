/*
 * Builds the tool card dialog. Card parameter fields sit on the left. Groups on the right hold the
 * date and time, an update window with start and end hours, and the try-out and valve values. A
 * two-column list shows the card contents read back, above the write, read and return buttons.
 */
using System.Drawing;
using System.Windows.Forms;

namespace App.View
{
    /// <summary>
    /// Tool card definition: writes and reads the setting, check, time, update, try-out and valve cards.
    /// </summary>
    public class frmCardDef : Form
    {
        /// <summary>
        /// Meter type code set by the meter that shapes the form.
        /// </summary>
        public int m_intMeterType;

        public Label lblAccountKind, lblCardKind, lblPriceKind, lblMeterNum, lblDeviceNo, lblCheckCount;
        public ComboBox cboAccountKind, cboCardKind, cboPriceKind, cboMeterNum;
        public TextBox txtAccountKind, txtDeviceNo;
        public NumericUpDown nudCheckCount;
        public GroupBox grpDateTime, grpUpdate, grpTryOut, groupBoxValve;
        public DateTimePicker dtpDate, dtpTime, dateTimePickerStart, dateTimePickerEnd;
        /// <summary>
        /// The start and end hour boxes stop at 23, one hour of the day, while the try-out and
        /// valve boxes allow up to 1000000.
        /// </summary>
        public NumericUpDown numUpDownStartH, numUpDownEndH, numUpDownTryOut, numericUpDownValve;
        public ListView lstvCardInfo;
        public ColumnHeader clmItem, clmValue;
        public Button btnWrite, btnRead, btnReturn;

        /// <summary>
        /// Creates the tool card form.
        /// </summary>
        public frmCardDef()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.Name = "frmCardDef";
            this.ClientSize = new Size(640, 596);
            this.StartPosition = FormStartPosition.CenterParent;

            // Left: card parameters.
            this.lblAccountKind = ViewLayout.Place(this, new Label(), "lblAccountKind", 12, 15, 100, 23);
            this.cboAccountKind = ViewLayout.Place(this, new ComboBox(), "cboAccountKind", 115, 15, 150, 23);
            this.txtAccountKind = ViewLayout.Place(this, new TextBox { ReadOnly = true }, "txtAccountKind", 270, 15, 80, 23);
            this.lblCardKind = ViewLayout.Place(this, new Label(), "lblCardKind", 12, 47, 100, 23);
            this.cboCardKind = ViewLayout.Place(this, new ComboBox(), "cboCardKind", 115, 47, 150, 23);
            this.lblPriceKind = ViewLayout.Place(this, new Label(), "lblPriceKind", 12, 79, 100, 23);
            this.cboPriceKind = ViewLayout.Place(this, new ComboBox(), "cboPriceKind", 115, 79, 150, 23);
            this.lblMeterNum = ViewLayout.Place(this, new Label(), "lblMeterNum", 12, 111, 100, 23);
            this.cboMeterNum = ViewLayout.Place(this, new ComboBox(), "cboMeterNum", 115, 111, 150, 23);
            this.lblDeviceNo = ViewLayout.Place(this, new Label(), "lblDeviceNo", 12, 143, 100, 23);
            this.txtDeviceNo = ViewLayout.Place(this, new TextBox(), "txtDeviceNo", 115, 143, 150, 23);
            this.lblCheckCount = ViewLayout.Place(this, new Label(), "lblCheckCount", 12, 175, 100, 23);
            this.nudCheckCount = ViewLayout.Place(this, new NumericUpDown(), "nudCheckCount", 115, 175, 150, 23);

            // Right: groups used by some card kinds.
            this.grpDateTime = ViewLayout.Place(this, new GroupBox(), "grpDateTime", 370, 10, 258, 60);
            this.dtpDate = ViewLayout.Place(grpDateTime, new DateTimePicker { Format = DateTimePickerFormat.Short }, "dtpDate", 10, 24, 115, 23);
            this.dtpTime = ViewLayout.Place(grpDateTime, new DateTimePicker { Format = DateTimePickerFormat.Time, ShowUpDown = true }, "dtpTime", 133, 24, 115, 23);
            this.grpUpdate = ViewLayout.Place(this, new GroupBox(), "grpUpdate", 370, 78, 258, 92);
            this.dateTimePickerStart = ViewLayout.Place(grpUpdate, new DateTimePicker(), "dateTimePickerStart", 10, 24, 160, 23);
            this.numUpDownStartH = ViewLayout.Place(grpUpdate, new NumericUpDown { Maximum = 23 }, "numUpDownStartH", 178, 24, 70, 23);
            this.dateTimePickerEnd = ViewLayout.Place(grpUpdate, new DateTimePicker(), "dateTimePickerEnd", 10, 58, 160, 23);
            this.numUpDownEndH = ViewLayout.Place(grpUpdate, new NumericUpDown { Maximum = 23 }, "numUpDownEndH", 178, 58, 70, 23);
            this.grpTryOut = ViewLayout.Place(this, new GroupBox(), "grpTryOut", 370, 178, 124, 58);
            this.numUpDownTryOut = ViewLayout.Place(grpTryOut, new NumericUpDown { Maximum = 1000000 }, "numUpDownTryOut", 10, 24, 104, 23);
            this.groupBoxValve = ViewLayout.Place(this, new GroupBox(), "groupBoxValve", 504, 178, 124, 58);
            this.numericUpDownValve = ViewLayout.Place(groupBoxValve, new NumericUpDown { Maximum = 1000000 }, "numericUpDownValve", 10, 24, 104, 23);

            // Card content read back.
            this.lstvCardInfo = ViewLayout.Place(this, new ListView(), "lstvCardInfo", 12, 246, 616, 300);
            this.clmItem = ViewLayout.Column(lstvCardInfo, "clmItem", 200);
            this.clmValue = ViewLayout.Column(lstvCardInfo, "clmValue", 250);

            this.btnWrite = ViewLayout.Place(this, new Button(), "btnWrite", 318, 558, 90, 28);
            this.btnRead = ViewLayout.Place(this, new Button(), "btnRead", 428, 558, 90, 28);
            this.btnReturn = ViewLayout.Place(this, new Button(), "btnReturn", 538, 558, 90, 28);
        }
    }
}
