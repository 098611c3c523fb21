using System.Drawing;
using System.Windows.Forms;

namespace App.View
{
    /// <summary>
    /// Print preview: a report viewer under a tool strip with print, export and return.
    /// </summary>
    public class frmPrintView : Form
    {
        public ToolStrip tlsPrintView;
        public ToolStripButton btnPrint, btnExcel, btnReturn;
        public grproLib.ReportViewer grvPrintView;

        /// <summary>
        /// Save dialog used to export the report to Excel (a component, not a control).
        /// </summary>
        public SaveFileDialog sdlgExcel;

        /// <summary>
        /// Creates the print preview form.
        /// </summary>
        public frmPrintView()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.Name = "frmPrintView";
            this.ClientSize = new Size(800, 600);
            this.StartPosition = FormStartPosition.CenterParent;
            // Fill control first, then the top strip, so docking leaves the strip on top.
            this.grvPrintView = ViewLayout.Fill(this, new grproLib.ReportViewer(), "grvPrintView");
            this.tlsPrintView = new ToolStrip { Name = "tlsPrintView", Dock = DockStyle.Top };
            this.btnPrint = new ToolStripButton { Name = "btnPrint", Text = "Print" };
            this.btnExcel = new ToolStripButton { Name = "btnExcel", Text = "Export" };
            this.btnReturn = new ToolStripButton { Name = "btnReturn", Text = "Return" };
            this.tlsPrintView.Items.AddRange(new ToolStripItem[] { btnPrint, btnExcel, btnReturn });
            this.Controls.Add(this.tlsPrintView);
            this.sdlgExcel = new SaveFileDialog { Filter = "Excel files|*.xls|All files|*.*", Tag = "sdlgExcel" };
        }
    }
}
