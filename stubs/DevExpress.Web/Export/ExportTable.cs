// Stand-in for the DevExpress export engine (DevExpress.Web.Internal), written from the suite's
// callers (040 exporters): a table of cells (value and shown text) written as CSV, or as an
// Excel workbook through ClosedXML.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ClosedXML.Excel;
using DevExpress.XtraPrinting;

namespace DevExpress.Web.Internal
{
    public class ExportCell
    {
        public ExportCell(object value, string text)
        {
            Value = value;
            Text = text ?? string.Empty;
        }

        public object Value { get; }

        public string Text { get; }
    }

    public class ExportTable
    {
        public ExportTable()
        {
            Rows = new List<List<ExportCell>>();
        }

        /// <summary>The first row is the header row.</summary>
        public List<List<ExportCell>> Rows { get; }

        public void WriteCsv(Stream stream, CsvExportOptions options)
        {
            options = options ?? new CsvExportOptions();
            var rows = Rows.Where(r => !options.SkipEmptyRows || r.Any(c => c.Text.Length > 0)).ToList();
            int width = rows.Count == 0 ? 0 : rows.Max(r => r.Count);
            var keep = Enumerable.Range(0, width).Where(i => !options.SkipEmptyColumns || rows.Any(r => i < r.Count && r[i].Text.Length > 0)).ToList();
            using (var writer = new StreamWriter(stream, options.Encoding ?? Encoding.UTF8, 4096, true))
            {
                foreach (var row in rows)
                {
                    writer.Write(string.Join(options.Separator, keep.Select(i => Quote(i < row.Count ? CsvText(row[i], options.TextExportMode) : string.Empty, options.Separator))));
                    writer.Write("\r\n");
                }
            }
        }

        private static string CsvText(ExportCell cell, TextExportMode mode)
        {
            if (mode == TextExportMode.Value && !DataHelper.IsNull(cell.Value))
            {
                return cell.Value is IFormattable ? ((IFormattable)cell.Value).ToString(null, System.Globalization.CultureInfo.InvariantCulture) : Convert.ToString(cell.Value);
            }
            return cell.Text;
        }

        private static string Quote(string text, string separator)
        {
            if (text.Contains(separator) || text.Contains("\"") || text.Contains("\n") || text.Contains("\r"))
            {
                return "\"" + text.Replace("\"", "\"\"") + "\"";
            }
            return text;
        }

        /// <summary>Writes an .xlsx workbook: values as numbers/dates (Value mode) or the shown texts.</summary>
        public void WriteXlsx(Stream stream, string sheetName, TextExportMode mode, bool showGridLines)
        {
            using (var workbook = new XLWorkbook())
            {
                var sheet = workbook.Worksheets.Add(SheetName(sheetName));
                sheet.ShowGridLines = showGridLines;
                for (int r = 0; r < Rows.Count; r++)
                {
                    for (int c = 0; c < Rows[r].Count; c++)
                    {
                        var cell = Rows[r][c];
                        var target = sheet.Cell(r + 1, c + 1);
                        if (r > 0 && mode == TextExportMode.Value && !DataHelper.IsNull(cell.Value) && IsTyped(cell.Value))
                        {
                            target.Value = cell.Value;
                        }
                        else
                        {
                            target.SetValue(cell.Text);
                        }
                    }
                }
                if (Rows.Count > 0)
                {
                    sheet.Row(1).Style.Font.Bold = true;
                }
                workbook.SaveAs(stream);
            }
        }

        private static bool IsTyped(object value)
        {
            return value is decimal || value is double || value is float || value is int || value is long || value is short || value is DateTime || value is bool;
        }

        private static string SheetName(string name)
        {
            var clean = new string((name ?? "Sheet").Where(c => "[]*?/\\:".IndexOf(c) < 0).ToArray());
            clean = clean.Length == 0 ? "Sheet" : clean;
            return clean.Length > 31 ? clean.Substring(0, 31) : clean;
        }
    }
}
