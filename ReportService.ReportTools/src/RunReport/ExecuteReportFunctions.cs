/*
 * Loads a report layout by slug and passes it through a chain of Result steps: build the context,
 * set options, swap in the stored database connection, fill parameters, then print, email and save
 * to file. The first step that fails skips the rest. The loaded report is always disposed, and one
 * RunReportCompletedObservable event with the RunReport activity is published for success or
 * failure. The optional onFailure callback gives callers the error text directly, and the preview
 * flag travels in the context.
 */
using System;
using System.Linq;
using CSharpFunctionalExtensions;
using DevExpress.DataAccess.Sql;
using DevExpress.XtraReports.UI;
using QuavoNia.Core.Logging;
using ReportService.Api.Extensions;
using ReportService.Api.Models;
using ReportService.Api.RunReport;
using ReportService.ReportTools.Extensions;
using ReportService.ReportTools.Layout;
using ReportService.ReportTools.RunReport;
using ReportService.Utilities.DataAccess;

namespace ReportService.ReportTools.RunReport
{
    public static class ExecuteReportFunctions
    {
        #region Public Methods
       
        /// <summary>
        /// A null descriptor is only logged and passed to onFailure; no completion event is
        /// published because there is no sender.
        /// </summary>
        public static void ExecuteRunReportDescriptor(this RunReportDescriptor descriptor, bool preview = false, Action<string> onFailure = null)
        {
            if (descriptor == null)
            {
                LoggingFunctions.LogException("Report descriptor may not be null.");
                onFailure?.Invoke("Report descriptor may not be null.");
                return;
            }
            
            // Kept outside the chain so Finally can dispose the report whichever step failed; it
            // stays null if loading failed.
            XtraReport reportInstance = null;
            LoggingFunctions.LogInfo($"{descriptor.RequestId}:START:Run report: {descriptor.ReportSlug}");

            // Each step runs only if the previous one succeeded; the first failure skips straight
            // to Finally and then TapError.
            ReportDesignLayoutFunctions.TryLoadReport(descriptor.ReportSlug)
                .Bind(report =>
                {
                    reportInstance = report; 
                    return NewContext(descriptor, report, preview);
                })
                .Bind(SetReportOptions)
                .Bind(SetReportDataSource)
                .Bind(SetReportParameters)
                .Bind(ReportPrintFunctions.PrintReport)
                .Bind(ReportEmailFunctions.EmailReport)
                .Bind(ReportSaveToFileFunctions.SaveToFileReport)
                .Finally(result =>
                {
                    // Disposal happens before the success or failure event, so listeners never get
                    // the live report instance.
                    reportInstance?.Dispose();
                    return result;
                })
                .Tap(context =>
                {
                    RunReportCompletedObservable.Publish(
                        descriptor,
                        RunReportCompletedArgs.Success(RunReportActivity.RunReport, descriptor.RequestId)
                        );
                })
                .TapError(message =>
                {
                    // The error goes to the descriptor's log, the caller's callback and the
                    // observable, in that order.
                    descriptor.LogError(message);
                    onFailure?.Invoke(message);
                    
                    var eventArgs = RunReportCompletedArgs.Failed(RunReportActivity.RunReport, descriptor.RequestId);
                    eventArgs.ErrorMessage = message;
                    RunReportCompletedObservable.Publish(
                        descriptor,
                        eventArgs
                    );
                });
            LoggingFunctions.LogInfo($"{descriptor.RequestId}:END:Run report: {descriptor.ReportSlug}");
        }
        
        /// <summary>
        /// Always succeeds; it only bundles the descriptor, loaded report and preview flag for the
        /// later steps.
        /// </summary>
        private static Result<RunReportContext> NewContext(
            this RunReportDescriptor reportDescriptor,
            XtraReport report,
            bool preview)
            => Result.Success(new RunReportContext
            {
                Preview = preview,
                Report = report,
                ReportDescriptor = reportDescriptor
            });

        /// <summary>
        /// Turns off the print margins warning and the parameter prompt so an unattended run never
        /// waits for user input.
        /// </summary>
        private static Result<RunReportContext> SetReportOptions(RunReportContext context)
        {
            return Result.Success(
                context.WithReport(report =>
                {
                    report.ShowPrintMarginsWarning = false;
                    report.RequestParameters = false;
                    return report;
                })
            );
        }

        /// <summary>
        /// An exception while finding or applying the connection becomes a failure result, which
        /// ends the chain before any output step.
        /// </summary>
        private static Result<RunReportContext> SetReportDataSource(RunReportContext context)
        {
            Result<RunReportContext> result;
            try
            {
                result = Result.Success(
                    context.WithReport(report =>
                    {
                        // The connection id comes from the descriptor, and its stored record is
                        // read from the local database.
                        var connectionParameters =
                            ReportSqlDataConnectionDescriptorFunctions.GetDataConnectionParameters(
                                context.ReportDescriptor.ConnectionIdOrDefault());
                        SetReportDataSourceParameters(report, connectionParameters);
                        return report;
                    }));
            }
            catch (Exception e)
            {
                LoggingFunctions.LogException(e);
                result = Result.Failure<RunReportContext>(e.GetExceptionMessages());
            }

            return result;
        }
        
        /// <summary>
        /// Does nothing when no stored connection was found or the report has no data source, so
        /// the report keeps the connection it was designed with. The cast expects a SqlDataSource;
        /// any other data source type throws, and SetReportDataSource turns that into a failure.
        /// </summary>
        public static void SetReportDataSourceParameters(
            XtraReport report,
            DevExpress.DataAccess.ConnectionParameters.DataConnectionParametersBase parameters)
        {
            if (parameters == null) return;
            
            var reportDataSourceConnection = (SqlDataSource) report.DataSource;
            if (reportDataSourceConnection == null) return;

            reportDataSourceConnection.ConnectionParameters = parameters;
        }
        
        /// <summary>
        /// Report parameters are matched to supplied ones by name, ignoring case, and the first
        /// match wins. Example: report parameter "StartDate" takes the value of a supplied
        /// "startdate". Report parameters with no match are logged and left unchanged, and supplied
        /// values with no matching report parameter are ignored.
        /// </summary>
        private static Result<RunReportContext> SetReportParameters(RunReportContext context)
        {
            return Result.Success(
                context.WithReport(report =>
                {
                    var reportParameters = context.ReportDescriptor.ReportParameters;
                    foreach (var parameter in report.Parameters)
                    {
                        var reportParameter = reportParameters.FirstOrDefault(a => a.Name.Equals(parameter.Name, StringComparison.InvariantCultureIgnoreCase));
                        if (reportParameter == null)
                        {
                            LoggingFunctions.LogWarn("No value was provided for report parameter: " + parameter.Name);
                            continue;
                        }
                        
                        parameter.Value = reportParameter.Value;
                    }
                    return report; 
                })
            );
        }
        
        #endregion Public Methods
    }
}
