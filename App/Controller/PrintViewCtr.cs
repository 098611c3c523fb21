/*
 * Shows a GridppReport in a preview form with print, export and close buttons. The constructor
 * binds the given report to the viewer and refreshes it, then hooks Load, which sets only the
 * background and tool tips from the resource ini file. Print asks for confirmation first, and
 * export writes an XLS file chosen in a save dialog.
 */
using System;
using System.Windows.Forms;
using App.View;
using Fra.Files;
using Bus.Public;
using grproLib;

namespace App.Controller
{
    public class PrintViewCtr
    {
        private frmPrintView m_frmPrintView;
        private IniFile m_clsIniFile;
        private GridppReport m_clsReport;
        private int m_iAccountId;


        public frmPrintView PrintViewForm
        {
            get
            {
                return m_frmPrintView;
            }
        }

        public int AccountId
        {
            get
            {
                return m_iAccountId;
            }
            set
            {
                m_iAccountId = value;
            }
        }


        /// <summary>
        /// The report is attached and refreshed before any handler is hooked, so the preview
        /// content exists before Load adds captions. The print and export buttons use this same
        /// report object that the caller passed in.
        /// </summary>
        public PrintViewCtr(GridppReport clsReport)
        {
            m_frmPrintView = new frmPrintView();
            FormCtr.LoadSpecialEfficacy(m_frmPrintView);
            m_clsReport = clsReport;
            m_frmPrintView.grvPrintView.Report = m_clsReport;
            m_frmPrintView.grvPrintView.Refresh();
            m_clsIniFile = new IniFile(FileOperate.GetApplicationDir() + FileOper.ResFileName);
            m_frmPrintView.Load += new EventHandler(m_frmPrintView_Load);
            m_frmPrintView.btnReturn.Click +=new EventHandler(btnReturn_Click);
            m_frmPrintView.btnExcel.Click += new EventHandler(btnExcel_Click);
            m_frmPrintView.btnPrint.Click += new EventHandler(btnPrint_Click);
        }

        /// <summary>
        /// Image.FromFile throws if Main.bmp is missing from the application folder; the title and
        /// tool tips below are then not set, and the Load handler shows the message.
        /// </summary>
        private void InitFormView()
        {
            m_frmPrintView.BackgroundImage = System.Drawing.Image.FromFile(FileOperate.GetApplicationDir() + "Main.bmp");
            m_frmPrintView.Text = m_clsIniFile.ReadFile("frmPrintView", "frmPrintView").Trim();
            m_frmPrintView.btnPrint.ToolTipText = m_clsIniFile.ReadFile("frmPrintView", "btnPrint").Trim();
            m_frmPrintView.btnExcel.ToolTipText = m_clsIniFile.ReadFile("frmPrintView", "btnExcel").Trim();
            m_frmPrintView.btnReturn.ToolTipText = m_clsIniFile.ReadFile("frmPrintView", "btnReturn").Trim();
        }

        private void btnPrint_Click(object sender, EventArgs e)
        {
            try
            {
                // The confirmation text is read from the frmSellDef section, not from
                // frmPrintView. Answering No prints nothing.
                if (MessageBox.Show(m_clsIniFile.ReadFile("frmSellDef", "Message33"),
                        "",
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    m_clsReport.Print(false);
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message,
                                "",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
            }
        }

        private void m_frmPrintView_Load(object sender, EventArgs e)
        {
            try
            {
                InitFormView();
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, "", 
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Exports to the file chosen in the save dialog. An export error, such as a file that is
        /// open elsewhere, is shown and the preview stays open.
        /// </summary>
        private void btnExcel_Click(object sender, EventArgs e)
        {
            try
            {
                // Only Cancel aborts; any other dialog result goes on to export to the trimmed
                // file name.
                if (m_frmPrintView.sdlgExcel.ShowDialog() == DialogResult.Cancel)
                {
                    return;
                }
                string strExcelFileName = m_frmPrintView.sdlgExcel.FileName.Trim();
                m_clsReport.ExportDirect(GRExportType.gretXLS, strExcelFileName, false, true);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message,
                                "",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Closes the preview without printing or exporting.
        /// </summary>
        private void btnReturn_Click(object sender, EventArgs e)
        {
            m_frmPrintView.Close();
        }
    }
}
