/*
 * Prints a report when the descriptor asks for it by chaining three Result steps over the context:
 * choose the printer, hook up the copy count, then print or preview. On success the chain
 * publishes a Print Success notice on RunReportCompletedObservable. If any step fails, it
 * publishes a Failed notice carrying the failure message.
 */
using System.Drawing.Printing;
using System.Security.Principal;

using CSharpFunctionalExtensions;

using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;

using QuavoNia.Core.Logging;
using QuavoNia.Core.Strings;

using ReportService.Api.Models;
using ReportService.Api.RunReport;
using ReportService.ReportTools.Extensions;

namespace ReportService.ReportTools.RunReport
{
	public static class ReportPrintFunctions
	{
		public static Result<RunReportContext> PrintReport(RunReportContext runReportContext)
		{
			if (runReportContext.ReportDescriptor.Print is false)
			{
				return Result.Success(runReportContext);
			}

#pragma warning disable 612
			return SetPrinterName(runReportContext)
				.Bind(SetNumberOfCopies)
				.Bind(Print)
				.Map(
					context =>
					{
						RunReportCompletedObservable.Publish(
							context.ReportDescriptor,
							RunReportCompletedArgs.Success(
								RunReportActivity.Print,
								context.ReportDescriptor.RequestId));

						return context;
					})
				.TapError(
					message =>
					{
						RunReportCompletedArgs args = RunReportCompletedArgs.Failed(
							RunReportActivity.Print,
							runReportContext.ReportDescriptor.RequestId);
						args.ErrorMessage = message;
						RunReportCompletedObservable.Publish(runReportContext.ReportDescriptor, args);
					});
#pragma warning restore 612
		}

		private static Result<RunReportContext> SetPrinterName(RunReportContext context)
		{
#pragma warning disable 612
			return Result.Success(
				context.WithReport(
					report =>
					{
						// A blank lookup result leaves the printer already set on the report
						// untouched.
						string printerName = RunReportUtilityFunctions.GetPrinterName(context.ReportDescriptor.PrintOutput.PrinterSlug);
						if (printerName.IsNullOrWhiteSpace() is false)
							report.PrinterName = printerName;

						return report;
					}));
#pragma warning restore 612
		}

		private static Result<RunReportContext> SetNumberOfCopies(RunReportContext context)
		{
#pragma warning disable 612
			return Result.Success(
				context.WithReport(
					report =>
					{
						// Copies are applied when printing starts, not now, and only when the
						// chosen printer's settings are valid; otherwise the count is left as is.
						report.PrintingSystem.StartPrint += (s, e) =>
						{
							if (!e.PrintDocument.PrinterSettings.IsValid)
								return;

							e.PrintDocument.PrinterSettings.Copies = context.ReportDescriptor.PrintOutput.NumberOfCopies;
						};

						return report;
					}));
#pragma warning restore 612
		}

		private static Result<RunReportContext> Print(RunReportContext context)
		{
			try
			{
				var report = context.Report;

				// Impersonating the zero token reverts the thread to the process identity while
				// printing runs.
				using (WindowsIdentity.Impersonate(System.IntPtr.Zero))
				{
					using ReportPrintTool printTool = new(report, false);
					// In preview mode the dialog replaces printing, so nothing is sent or logged.
					// The step still succeeds and the Print notice is published.
					if (context.Preview)
					{
						printTool.ShowPreviewDialog();

						return Result.Success(context);
					}

					printTool.Print();
					context.ReportDescriptor.LogInfo($"Sent to printer: {report.PrinterName}");
				}

				return Result.Success(context);
			}
			catch (System.Exception e)
			{
				e.LogException();

				return Result.Failure<RunReportContext>(e.GetExceptionMessages());
			}
		}
	}
}
