using System.Drawing;
using System.Windows.Forms;

namespace App.View
{
    /// <summary>
    /// Operation log query: time range and operator filter, and the matching log entries.
    /// </summary>
    public class frmOperLog : Form
    {
        public GroupBox grpInfo;
        public Label lblDate, lblTo, lblOperator;
        public DateTimePicker dtpBegin, dtpEnd;
        public ComboBox cboOperator;
        public Button btnQuery, btnReturn;
        public ListView lstvOperLog;
        public ColumnHeader clmId, clmName, clmOperator, clmHappenDate;

        /// <summary>
        /// Creates the operation log dialog.
        /// </summary>
        public frmOperLog()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.Name = "frmOperLog";
            this.ClientSize = new Size(760, 520);
            this.StartPosition = FormStartPosition.CenterParent;
            this.grpInfo = ViewLayout.Place(this, new GroupBox(), "grpInfo", 10, 10, 740, 62);
            this.lblDate = ViewLayout.Place(grpInfo, new Label(), "lblDate", 10, 24, 60, 23);
            this.dtpBegin = ViewLayout.Place(grpInfo, new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "yyyy-MM-dd HH:mm:ss" }, "dtpBegin", 75, 24, 170, 23);
            this.lblTo = ViewLayout.Place(grpInfo, new Label(), "lblTo", 250, 24, 35, 23);
            this.dtpEnd = ViewLayout.Place(grpInfo, new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "yyyy-MM-dd HH:mm:ss" }, "dtpEnd", 290, 24, 170, 23);
            this.lblOperator = ViewLayout.Place(grpInfo, new Label(), "lblOperator", 470, 24, 70, 23);
            this.cboOperator = ViewLayout.Place(grpInfo, new ComboBox(), "cboOperator", 545, 24, 100, 23);
            this.btnQuery = ViewLayout.Place(grpInfo, new Button(), "btnQuery", 655, 22, 75, 28);
            this.lstvOperLog = ViewLayout.Place(this, new ListView(), "lstvOperLog", 10, 80, 740, 390);
            this.clmId = ViewLayout.Column(lstvOperLog, "clmId", 80);
            this.clmName = ViewLayout.Column(lstvOperLog, "clmName", 320);
            this.clmOperator = ViewLayout.Column(lstvOperLog, "clmOperator", 120);
            this.clmHappenDate = ViewLayout.Column(lstvOperLog, "clmHappenDate", 160);
            this.btnReturn = ViewLayout.Place(this, new Button(), "btnReturn", 660, 482, 90, 28);
        }
    }
}
