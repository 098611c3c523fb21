// Stand-in for the export kinds of the Grid++Report library (see GridppReport.cs).
namespace grproLib
{
    /// <summary>
    /// Export formats; the stand-in writes every format as tab-separated text.
    /// </summary>
    public enum GRExportType
    {
        gretXLS = 1
    }
}
