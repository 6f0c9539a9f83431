// Stand-in for the two EPPlus 5+ members BrataVan calls that EPPlus 4.5.3.3 lacks:
// ExcelPackage.LicenseContext (with the LicenseContext enum) and ExcelWorksheet.Columns.AutoFit().
namespace OfficeOpenXml;

public enum LicenseContext { Commercial = 0, NonCommercial = 1 }

public static class EPPlus4Compat
{
    private static LicenseContext? _lc;

    extension(ExcelPackage)
    {
        public static LicenseContext? LicenseContext { get => _lc; set => _lc = value; }
    }

    extension(ExcelWorksheet ws)
    {
        public ExcelColumnsCompat Columns => new ExcelColumnsCompat(ws);
    }
}

public sealed class ExcelColumnsCompat
{
    private readonly ExcelWorksheet _ws;
    public ExcelColumnsCompat(ExcelWorksheet ws) => _ws = ws;
    public void AutoFit() { if (_ws.Dimension != null) _ws.Cells[_ws.Dimension.Address].AutoFitColumns(); }
}
