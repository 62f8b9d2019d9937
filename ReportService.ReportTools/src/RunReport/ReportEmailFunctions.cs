/*
 * Emails a rendered report when its descriptor asks for it. The report is exported to a fresh temp
 * path in the save-to-file format, attached to the descriptor's email output and handed off. A
 * Success or Failed notice for the SendEmail activity then goes out on
 * RunReportCompletedObservable, and any exception becomes a failed Result instead of propagating.
 */
using System;
using System.IO;

using CSharpFunctionalExtensions;
using QuavoNia.Core.Logging;
using QuavoNia.Core.Strings;

using ReportService.Api.Extensions;
using ReportService.Api.Models;
using ReportService.Api.RunReport;
using ReportService.ReportTools.Extensions;

namespace ReportService.ReportTools.RunReport
{
	public static class ReportEmailFunctions
	{
		/// <summary>
		/// When Email is false the context passes through unchanged as a success, and no completion
		/// notice is published.
		/// </summary>
		public static Result<RunReportContext> EmailReport(RunReportContext context) =>
			!context.ReportDescriptor.Email ? Result.Success(context) : SendEmail(context);

		private static Result<RunReportContext> SendEmail(RunReportContext context)
		{
			try
			{
				FileOutputFormat fileOutputFormat = context.ReportDescriptor.SaveToFileOutput.OutputFormat;
				// Not created here: the export would make an existing name unique and write beside it.
				string tempFileName = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

				// The path is rooted, so no default root is added. The random name already carries
				// an extension, so the attachment path below matches the file actually written.
				ReportSaveToFileFunctions.ExportReportToFile(context.Report, tempFileName, fileOutputFormat);

				EmailOutputDescriptor emailOutput = context.ReportDescriptor.EmailOutput;

				EMailMessageFileAttachment emailMessageFileAttachment =
					new()
					{
						AttachmentFileName = emailOutput.AttachmentFileName,
						FileName = tempFileName,
						OutputFormat = fileOutputFormat
					};
				emailOutput.SendEmail(new[] { emailMessageFileAttachment }, true);

				context.ReportDescriptor.LogInfo($"Report {context.ReportDescriptor.Description} queued for email.");

				RunReportCompletedObservable.Publish(
					context.ReportDescriptor,
					RunReportCompletedArgs.Success(RunReportActivity.SendEmail, context.ReportDescriptor.RequestId));

				return Result.Success(context);
			}
			catch (Exception e)
			{
				e.LogException();
				RunReportCompletedArgs args = RunReportCompletedArgs.Failed(RunReportActivity.SendEmail, context.ReportDescriptor.RequestId);
				args.ErrorMessage = e.GetExceptionMessages();
				RunReportCompletedObservable.Publish(context.ReportDescriptor, args);

				return Result.Failure<RunReportContext>(e.GetExceptionMessages());
			}
		}
	}
}
