// Stand-in for DevExpress (XtraPrinting): the printing system's StartPrint event and the export options.
using System;
using System.Drawing.Printing;
using System.Text;

namespace DevExpress.XtraPrinting
{
    public class PrintDocumentEventArgs : EventArgs
    {
        public PrintDocumentEventArgs(PrintDocument printDocument) => PrintDocument = printDocument;

        public PrintDocument PrintDocument { get; }
    }

    /// <summary>A report's printing system; it only announces a print about to start.</summary>
    public class PrintingSystem
    {
        public event EventHandler<PrintDocumentEventArgs> StartPrint;

        internal void OnStartPrint(PrintDocument printDocument) =>
            StartPrint?.Invoke(this, new PrintDocumentEventArgs(printDocument));
    }

    public class CsvExportOptions
    {
        public CsvExportOptions(string separator, Encoding encoding)
        {
            Separator = separator;
            Encoding = encoding;
        }

        public string Separator { get; set; }
        public Encoding Encoding { get; set; }
    }

    public enum DocxExportMode
    {
        SingleFile
    }

    public class DocxExportOptions
    {
        public DocxExportMode ExportMode { get; set; }
        public bool ExportPageBreaks { get; set; }
    }

    public enum TextExportMode
    {
        /// <summary>
        /// Only Text is defined here, while the DevExpress TextExportMode also offers Value.
        /// </summary>
        Text
    }

    public class TextExportOptions
    {
        public TextExportOptions(string separator, Encoding encoding, TextExportMode textExportMode)
        {
            Separator = separator;
            Encoding = encoding;
            TextExportMode = textExportMode;
        }

        public string Separator { get; set; }
        public Encoding Encoding { get; set; }
        public TextExportMode TextExportMode { get; set; }
    }
}
