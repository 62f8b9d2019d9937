/*
 * Starts the report service under RadiusProgramMainFunctions.ProgramMain, which is handed a set-up
 * delegate, a run delegate, an exception handler and an empty fourth delegate. The licence is
 * checked once, before ProgramMain, and both delegates read that one result. On an invalid
 * licence, set-up still migrates the database, binds logging and registers functions, providers
 * and plug-ins, but starts no queue; the run delegate then logs the failure instead of hosting the
 * API. On a valid licence, the run delegate self-hosts the Web API that Startup configures and
 * keeps it up until Enter is pressed.
 */
using System;
using ReportService.Controllers;
using ReportService.LicenseManager;
using ReportService.LocalDataAccess.DataAccess;
using ReportService.ReportPlugin;
using ReportService.ReportTools.CustomFunctions;
using ReportService.ReportTools.Extensions;
using ReportService.ReportTools.Queues;
using ReportService.ReportTools.RunReport;
using ReportService.Tools.ReportPlugin;
using ReportService.Tools.Extensions;
using QuavoNia.Core.DataAccess;
using Microsoft.Owin.Hosting;
using Owin;
using System.Web.Http;
using QuavoNia.Core.AssemblyTools;
using QuavoNia.Core.Bootstrap;
using QuavoNia.Core.FileSystem;
using QuavoNia.Core.Logging;
using QuavoNia.Core.AppSettings;
using QuavoNia.Log4Net.Logging;

namespace ReportService
{
    class Program
    {
        static void Main(string[] args)
        {
            // Checked once and captured by both delegates below, so the outcome cannot change
            // between set-up and run.
            var validationResult = LicenseManager.LicenseManager.ValidateLicenseFunctions.Validate("ReportService");

            RadiusProgramMainFunctions.ProgramMain("report-designer",
                () =>
                {
                    LocalDbContextMigrationFunctions.RunMigration();
                    Log4NetLoggingFactory.BindLog4Net(
                        Log4NetLoggingFactory.DefaultConfig(
                            FolderFunctions.UseFolderOrDefault(AppSettingsFunctions.AppSetting("log-folder"), @"C:\Evreza\logs\evreza\report-service"),
                            @"report-service-log.txt",
                            @"LOG"));
                    DataAccessConnectionFunctions.SetConnectionStringProvider(
                        () => AppSettingsFunctions.GetConnectionString("LocalDbContext"));

                    // AssemblyVersionFunctions.Full supplies the version in the start-up line.
                    LoggingFunctions.LogInfo("Evreza Reporting Service REST API v" + AssemblyVersionFunctions.Full() + ".");
                    LoggingFunctions.LogInfo(CopyRightFunctions.CopyRightNotice());
                    RegisterCustomFunctionsFunctions.RegisterCustomFunctions();

                    // Every key-value read below, including the queue delays and the API base
                    // address, comes after this assignment.
                    KeyValueFunctions.KeyValuesTableName = @"SystemOptions";

                    ExecutionAuditFunctions.Register();
                    ReportSqlDataConnectionDescriptorFunctions.RegisterProviders();
                    // Plug-ins are loaded and registered before the licence check, so this happens
                    // whatever the licence outcome.
                    ServicePluginRegistrationFunctions.RegisterPlugins(PluginLoaderFunctions.LoadServicePlugins());

                    EnqueueReportFunctions.RegisterProviders();

                    // Stops set-up before any queue is processed or monitored; the run delegate
                    // reports the reason.
                    if (!validationResult.IsValid) return;

                    // Each queue and table monitor takes its own delay from system options, in
                    // seconds by the key's name.
                    EnqueueReportFunctions.ProcessQueue(KeyValueFunctions.GetKeyValueAsInt(@"queue-process-delay-seconds-report"));
                    EnqueueTextMessageFunctions.ProcessQueue(KeyValueFunctions.GetKeyValueAsInt(@"queue-process-delay-seconds-text-message"));

                    TextMessageQueueTableFunctions.MonitorQueue(KeyValueFunctions.GetKeyValueAsInt(@"queue-process-delay-seconds-text-message-table"));
                    RunReportQueueTableFunctions.MonitorQueue(KeyValueFunctions.GetKeyValueAsInt(@"queue-process-delay-seconds-run-report-table"));
                },
                () =>
                {
                    // The failure message is logged only here, and the API is not started.
                    if (!validationResult.IsValid)
                    {
                        LoggingFunctions.LogException("Application registration not valid." + "\r\n\r\n" + validationResult.FailureMessage);
                        return;
                    }

                    string baseAddress = KeyValueFunctions.GetKeyValueAsString("report-service-api-base-address");

                    // The server listens until Enter is read; leaving the using block disposes the
                    // host and stops it.
                    using (WebApp.Start<Startup>(baseAddress))
                    {
                        LoggingFunctions.LogInfo("Listening on: " + baseAddress);
                        Console.WriteLine("Press enter to quit.");
                        Console.ReadLine();
                    }
                }
                , exception =>
                {
                    // Exceptions go both to the console and to the log.
                    Console.WriteLine(exception);
                    LoggingFunctions.LogException(exception);
                }
                ,() =>
                {
                });
        }
    }

    /// <summary>
    /// WebApp.Start&lt;Startup&gt; calls Configuration to build the Web API pipeline.
    /// </summary>
    public class Startup
    {
        // This code configures Web API. The Startup class is specified as a type
        // parameter in the WebApp.Start method.
        public void Configuration(IAppBuilder appBuilder)
        {
            // Configure Web API for self-host.
            HttpConfiguration config = new HttpConfiguration();
            // Routes are tried in the order they are added; for example, api/report/run/7 gives
            // controller report, action run and id 7.
            config.Routes.MapHttpRoute(
                name: "DefaultActionApi",
                routeTemplate: "api/{controller}/{action}/{id}",
                defaults: new { id = RouteParameter.Optional });

            // With no {action} in the template, Web API picks the action by HTTP method.
            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{id}",
                defaults: new { id = RouteParameter.Optional });

            appBuilder.UseWebApi(config);
        }
    }
}
