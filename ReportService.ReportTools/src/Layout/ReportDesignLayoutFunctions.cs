/*
 * Loads DevExpress report layouts stored as bytes on ReportDesignLayout rows, and saves them back.
 * A slug is resolved to a layout ID, either directly when it parses as a positive integer or
 * through a system-option key built from it. TryLoadReport returns a Result with a message for
 * each failure case. LoadReport opens its own local context inside an exception handler unless a
 * context is passed in, and StoreLayout serializes a report into the row's Layout bytes.
 */
using System.IO;
using System.Linq;
using ReportService.Api.Extensions;
using CSharpFunctionalExtensions;
using DevExpress.XtraReports.UI;
using ReportService.LocalDataAccess.DataAccess;
using ReportService.LocalDataAccess.Models;
using ReportService.Tools.Extensions;
using QuavoNia.Core.DataAccess;
using QuavoNia.Core.Strings;

namespace ReportService.ReportTools.Layout
{
	public static class ReportDesignLayoutFunctions
	{	
		public static Result<XtraReport> TryLoadReport(string reportSlug)
		{
			if (reportSlug.IsNullOrWhiteSpace()) return Result.Failure<XtraReport>("Report slug may not be blank.");
			var reportId = GetReportLayoutId(reportSlug);
			if (reportId <= 0) return Result.Failure<XtraReport>($"Cannot find report ID for report slug '{reportSlug}'. Add {SystemOptionsKeyNames.ReportId(reportSlug)} key to the SystemOptions table and set the value to the report layout ID (ReportDesignLayouts.Id) that you want to run.");
			return TryLoadReport(reportId);
		}

		static int GetReportLayoutId(string reportSlug)
		{
			// Example: "42" is used as ID 42, while "sales" uses the integer value of the
			// ReportId("sales") option.
			return reportSlug.StringAsInt() > 0 ? reportSlug.StringAsInt() : KeyValueFunctions.GetKeyValueAsInt(SystemOptionsKeyNames.ReportId(reportSlug));
		}

		static Result<XtraReport> TryLoadReport(int reportDesignLayoutId)
		{
			if (reportDesignLayoutId <= 0) return Result.Failure<XtraReport>($"Report design ID ({reportDesignLayoutId}) not valid.");

			var report = LoadReport(reportDesignLayoutId);
			// A null from LoadReport, meaning no layout row, becomes a failure.
			return report != null ? Result.Success(report) : Result.Failure<XtraReport>($"Report (ID:{reportDesignLayoutId}) layout not found.");
		}

		public static XtraReport LoadReport(int reportDesignLayoutId)
		{
			return ReportExceptionHandlerFunctions.WrapInExceptionHandler(() => LocalDbContextFunctions.WrapInLocalDbContext(context => LoadReport(reportDesignLayoutId, context)));
		}

		public static XtraReport LoadReport(int reportDesignLayoutId, LocalDbContext context)
		{
			// A blank report is returned for a non-positive ID, and null for a missing layout, which
			// TryLoadReport reports as not found.
			var report = new XtraReport();
			if (reportDesignLayoutId <= 0) return report;
			
			var reportDesignLayout = context.LoadReportDesignLayout(reportDesignLayoutId);
						
			if (reportDesignLayout == null) return null;
			report.LoadLayout(GetLayout(reportDesignLayout));
			
			// Tag records the layout ID the report was loaded from.
			report.Tag = reportDesignLayoutId;
			return report;
		}	

		public static void StoreLayout(ReportDesignLayout reportDesignLayout, XtraReport report)
		{
			var memoryStream = new MemoryStream();

			report.SaveLayout(memoryStream);
			// This only sets the property; nothing here saves the row.
			reportDesignLayout.Layout = memoryStream.ToArray();
		}

		static MemoryStream GetLayout(ReportDesignLayout reportDesignLayout)
		{
			return new MemoryStream(reportDesignLayout.Layout);
		}		
	}
}
