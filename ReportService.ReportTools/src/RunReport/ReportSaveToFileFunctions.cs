/*
 * Saves a rendered report to disk when the descriptor asks for it. Export builds the target name
 * from the descriptor or the report name, fills parameter tokens and cleans the file part.
 * ExportReportToFile then roots relative paths under the configured default folder, adds an
 * extension, picks a unique name, creates the folder and writes in the chosen format. Success or
 * failure is published on RunReportCompletedObservable under SaveToFile, and exceptions become a
 * failed Result. The email step also uses ExportReportToFile for its temporary attachment.
 */
using System;
using System.IO;

using CSharpFunctionalExtensions;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using QuavoNia.Core.DataAccess;
using QuavoNia.Core.FileSystem;
using QuavoNia.Core.Logging;

using ReportService.Api.Extensions;
using ReportService.Api.Models;
using ReportService.Api.RunReport;
using ReportService.ReportTools.Extensions;

namespace ReportService.ReportTools.RunReport
{
	public static class ReportSaveToFileFunctions
	{
		/// <summary>
		/// When SaveToFile is false the context passes through as a success with no notice.
		/// </summary>
		public static Result<RunReportContext> SaveToFileReport(RunReportContext context) =>
			!context.ReportDescriptor.SaveToFile ? Result.Success(context) : Export(context);

		private static Result<RunReportContext> Export(RunReportContext context)
		{
			try
			{
				XtraReport report = context.Report;

				string fileName = string.IsNullOrWhiteSpace(context.ReportDescriptor.SaveToFileOutput.FileName)
					? report.Name
					: context.ReportDescriptor.SaveToFileOutput.FileName;

				// Tokens are merged before cleaning so that characters brought in by parameter
				// values are cleaned as well.
				fileName = ReportParameterReplacementTokensFunctions.MergeTokens(context.ReportDescriptor.ReportParameters, fileName);
				fileName = RemoveInvalidCharactersFromFileName(fileName);
				FileOutputFormat outputFormat = context.ReportDescriptor.SaveToFileOutput.OutputFormat;

				ExportReportToFile(report, fileName, outputFormat);

				// The logged name is the one before rooting, extension and uniqueness are applied,
				// so it can differ from the file written.
				context.ReportDescriptor.LogInfo($"Exported to file: {fileName}");

				RunReportCompletedObservable.Publish(
					context.ReportDescriptor,
					RunReportCompletedArgs.Success(RunReportActivity.SaveToFile, context.ReportDescriptor.RequestId));

				return Result.Success(context);
			}
			catch (Exception e)
			{
				e.LogException();
				RunReportCompletedArgs args = RunReportCompletedArgs.Failed(RunReportActivity.SaveToFile, context.ReportDescriptor.RequestId);
				args.ErrorMessage = e.GetExceptionMessages();
				RunReportCompletedObservable.Publish(context.ReportDescriptor, args);

				return Result.Failure<RunReportContext>(e.GetExceptionMessages());
			}
		}

		/// <summary>
		/// Only the file part is cleaned, so directory separators in a configured path survive. A
		/// bare name comes back without a directory.
		/// </summary>
		private static string RemoveInvalidCharactersFromFileName(string fileName)
		{
			var directory = Path.GetDirectoryName(fileName);
			var file = Path.GetFileName(fileName);
			file = file.RemoveInvalidCharsFromFileName();

			return string.IsNullOrWhiteSpace(directory) ? file : Path.Combine(directory, file);
		}

		public static void ExportReportToFile(XtraReport report, string fileName, FileOutputFormat fileOutputFormat)
		{
			if (Path.IsPathRooted(fileName) is false)
			{
				var defaultRoot = KeyValueFunctions.GetKeyValueAsString(SystemOptionsKeyNames.SaveToFileDefaultRoot);
				fileName = Path.Combine(defaultRoot, fileName);
			}

			// The extension is added before the uniqueness step, so uniqueness is judged on the
			// final name.
			fileName = fileName.EnsureCorrectExtension(fileOutputFormat).MakeFileNameUnique();

			FolderFunctions.EnsureFolderExists(FileFunctions.GetDirectory(fileName));

			switch (fileOutputFormat)
			{
				case FileOutputFormat.Csv:
					report.ExportToCsv(fileName, new CsvExportOptions(",", System.Text.Encoding.UTF8));
					break;
				case FileOutputFormat.Docx:
					report.ExportToDocx(
						fileName,
						new DocxExportOptions { ExportMode = DocxExportMode.SingleFile, ExportPageBreaks = false });
					break;
				case FileOutputFormat.Html:
					report.ExportToHtml(fileName);
					break;
				case FileOutputFormat.Image:
					report.ExportToImage(fileName);
					break;
				case FileOutputFormat.Pdf:
					report.ExportToPdf(fileName);
					break;
				case FileOutputFormat.Rtf:
					// Rtf output is written as tab-separated text, matching the .txt extension
					// chosen for it below.
					report.ExportToCsv(fileName, new CsvExportOptions("\t", System.Text.Encoding.UTF8));
					break;
				case FileOutputFormat.Text:
					report.ExportToText(
						fileName,
						new TextExportOptions(string.Empty, System.Text.Encoding.UTF8, TextExportMode.Text));
					break;
				case FileOutputFormat.Xls:
					report.ExportToXls(fileName);
					break;
				case FileOutputFormat.Xlsx:
					report.ExportToXlsx(fileName);
					break;
				default:
					// Undefined format values throw here; both callers shown catch this and
					// publish a failure.
					throw new ArgumentOutOfRangeException(nameof(fileOutputFormat), fileOutputFormat, null);
			}
		}

		/// <summary>
		/// An extension is only added when the name has none. A name that already has one keeps it
		/// even if it disagrees: with Csv, report.pdf stays report.pdf while report becomes
		/// report.csv.
		/// </summary>
		public static string EnsureCorrectExtension(this string fileName, FileOutputFormat fileOutputFormat)
		{
			switch (fileOutputFormat)
			{
				case FileOutputFormat.Csv:
					return fileName.EnsureCorrectExtension(".csv");
				case FileOutputFormat.Docx:
					return fileName.EnsureCorrectExtension(".docx");
				case FileOutputFormat.Html:
					return fileName.EnsureCorrectExtension(".html");
				case FileOutputFormat.Image:
					return fileName.EnsureCorrectExtension(".png");
				case FileOutputFormat.Pdf:
					return fileName.EnsureCorrectExtension(".pdf");
				case FileOutputFormat.Rtf:
					return fileName.EnsureCorrectExtension(".txt");
				case FileOutputFormat.Text:
					return fileName.EnsureCorrectExtension(".txt");
				case FileOutputFormat.Xls:
					return fileName.EnsureCorrectExtension(".xls");
				case FileOutputFormat.Xlsx:
					return fileName.EnsureCorrectExtension(".xlsx");
				default:
					throw new ArgumentOutOfRangeException(nameof(fileOutputFormat), fileOutputFormat, null);
			}
		}

		private static string EnsureCorrectExtension(this string fileName, string defaultExtension) =>
			Path.HasExtension(fileName) ? fileName : fileName + defaultExtension;
	}
}
