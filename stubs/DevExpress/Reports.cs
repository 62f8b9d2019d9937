// Stand-in for DevExpress (XtraReports.UI): a report that keeps its settings, saves/loads them and exports a text rendering.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraPrinting;

namespace DevExpress.XtraReports.UI
{
    public class Parameter
    {
        public string Name { get; set; }
        public Type Type { get; set; } = typeof(string);
        public object Value { get; set; }
    }

    public class ParameterCollection : Collection<Parameter>
    {
    }

    /// <summary>
    /// Not a renderer: the report holds its name, parameters, data source and print settings, and every
    /// export writes the same plain text rendering (see <see cref="RenderText"/>).
    /// </summary>
    public class XtraReport : Component
    {
        public string Name { get; set; }
        public object Tag { get; set; }
        public ParameterCollection Parameters { get; } = new ParameterCollection();
        public object DataSource { get; set; }
        public string PrinterName { get; set; }
        public bool ShowPrintMarginsWarning { get; set; } = true;
        public bool RequestParameters { get; set; } = true;
        public PrintingSystem PrintingSystem { get; } = new PrintingSystem();

        public void SaveLayout(Stream stream) => ReportLayout.Write(this, stream);

        /// <summary>Replaces name, parameters and data source with those in a layout written by SaveLayout.</summary>
        public void LoadLayout(Stream stream) => ReportLayout.Read(this, stream);

        /// <summary>The report name, then one "name{separator}value" line per parameter.</summary>
        internal string RenderText(string separator = "=")
        {
            var text = new StringBuilder();
            text.AppendLine("Report: " + Name);
            foreach (var parameter in Parameters)
                text.AppendLine(parameter.Name + separator + Convert.ToString(parameter.Value, CultureInfo.InvariantCulture));
            return text.ToString();
        }

        public void ExportToCsv(string path, CsvExportOptions options) =>
            Write(path, RenderText(options?.Separator ?? ","), options?.Encoding);

        public void ExportToDocx(string path, DocxExportOptions options) => Write(path, RenderText(), null);
        public void ExportToHtml(string path) => Write(path, RenderText(), null);
        public void ExportToImage(string path) => Write(path, RenderText(), null);
        public void ExportToPdf(string path) => Write(path, RenderText(), null);
        public void ExportToText(string path, TextExportOptions options) => Write(path, RenderText(), options?.Encoding);
        public void ExportToXls(string path) => Write(path, RenderText(), null);
        public void ExportToXlsx(string path) => Write(path, RenderText(), null);

        private static void Write(string path, string text, Encoding encoding) =>
            File.WriteAllText(path, text, encoding ?? new UTF8Encoding(false));
    }

    /// <summary>Prints or previews a report; printing stops at the StartPrint event and reaches no device.</summary>
    public class ReportPrintTool : IDisposable
    {
        private readonly XtraReport _report;

        /// <param name="report">The report to print or preview.</param>
        /// <param name="generateDocument">Ignored: the stand-in has no document to build.</param>
        public ReportPrintTool(XtraReport report, bool generateDocument)
        {
            _report = report ?? throw new ArgumentNullException(nameof(report));
        }

        /// <summary>Raises the report's PrintingSystem.StartPrint with a PrintDocument set to the report's printer.</summary>
        public void Print()
        {
            using (var document = new PrintDocument())
            {
                if (!string.IsNullOrEmpty(_report.PrinterName)) SetPrinterName(document.PrinterSettings, _report.PrinterName);
                _report.PrintingSystem.OnStartPrint(document);
            }
        }

        private static void SetPrinterName(PrinterSettings settings, string printerName)
        {
            try
            {
                settings.PrinterName = printerName;
            }
            catch (NullReferenceException) when (settings.PrinterName == printerName)
            {
                // Mono's setter stores the name and then throws while looking up a printer CUPS does not
                // have; the name is kept and PrinterSettings.IsValid stays false, as for an unknown printer.
            }
        }

        /// <summary>Shows the report's text rendering in a modal window.</summary>
        public void ShowPreviewDialog()
        {
            using (var form = new Form { Text = "Preview - " + _report.Name, Width = 640, Height = 480,
                                         StartPosition = FormStartPosition.CenterScreen })
            {
                form.Controls.Add(new TextBox
                {
                    Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false,
                    Dock = DockStyle.Fill, Text = _report.RenderText()
                });
                form.ShowDialog();
            }
        }

        public void Dispose()
        {
        }
    }
}
