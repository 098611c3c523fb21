// Stand-in for the report object of the Grid++Report library, which cannot run here: it keeps
// the values it is given, prints them to a file in the printer folder and exports them to a
// chosen file. See README, "What runs in place of what".
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace grproLib
{
    /// <summary>
    /// A report that keeps named values in the order they were set.
    /// </summary>
    public class GridppReport
    {
        private readonly List<KeyValuePair<string, string>> m_lstValues = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// Sets a named value of the report; a name set again keeps its place.
        /// </summary>
        public void SetValue(string sName, string sValue)
        {
            int i = m_lstValues.FindIndex(x => x.Key == sName);
            if (i >= 0)
                m_lstValues[i] = new KeyValuePair<string, string>(sName, sValue);
            else
                m_lstValues.Add(new KeyValuePair<string, string>(sName, sValue));
        }

        /// <summary>
        /// The values as "name: value" lines.
        /// </summary>
        public string ToText()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> kv in m_lstValues)
                sb.Append(kv.Key).Append(": ").Append(kv.Value).Append('\n');
            return sb.ToString();
        }

        /// <summary>
        /// Prints the report: the printer here is a folder, named by the environment variable
        /// COMMONCARD_PRINTER_DIR (default: the "printer" folder beside the program), that
        /// receives one text file per printout.
        /// </summary>
        public void Print(bool bShowPrintDialog)
        {
            string sDir = Environment.GetEnvironmentVariable("COMMONCARD_PRINTER_DIR");
            if (string.IsNullOrEmpty(sDir))
                sDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "printer");
            Directory.CreateDirectory(sDir);
            File.WriteAllText(Path.Combine(sDir, DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".txt"), ToText(), Encoding.UTF8);
        }

        /// <summary>
        /// Writes the report to the named file, tab-separated name and value per line.
        /// </summary>
        public void ExportDirect(GRExportType eType, string sFileName, bool bShowOptionDialog, bool bOpenFile)
        {
            File.WriteAllText(sFileName, ToText().Replace(": ", "\t"), Encoding.UTF8);
        }
    }
}
