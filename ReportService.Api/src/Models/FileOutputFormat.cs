/*
 * Lists the output file formats; Pdf is value 0, the default.
 */
namespace ReportService.Api.Models
{
    public enum FileOutputFormat
    {
        Pdf,
        Csv,
        Docx,
        Html,
        Image,
        Rtf,
        Text,
        Xls,
        Xlsx
    }
}
