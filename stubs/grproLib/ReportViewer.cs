// Stand-in for the viewer control of the Grid++Report library, which cannot run here: it shows
// the values of the report it is given as plain text. See README, "What runs in place of what".
using System.Windows.Forms;

namespace grproLib
{
    /// <summary>
    /// Shows the values kept by a GridppReport, one "name: value" line each.
    /// </summary>
    public class ReportViewer : TextBox
    {
        /// <summary>
        /// The report to show; Refresh draws it.
        /// </summary>
        public GridppReport Report { get; set; }

        public ReportViewer()
        {
            Multiline = true;
            ReadOnly = true;
            ScrollBars = ScrollBars.Vertical;
        }

        /// <summary>
        /// Writes the report's values into the view.
        /// </summary>
        public override void Refresh()
        {
            Text = Report == null ? "" : Report.ToText().Replace("\n", "\r\n");
            base.Refresh();
        }
    }
}
