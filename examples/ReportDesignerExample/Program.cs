/*
 * Opens one report designer dialog, chosen by a single command-line argument, or prints usage. The
 * set-up delegate sends caught dialog errors to the exception dialog, migrates the local database,
 * binds logging, sets the connection string and the options table, and registers custom functions.
 * The run delegate then picks the dialog. Start-up exceptions also go to the exception dialog, and
 * ProgramMain is told not to pause at the end.
 */
using QuavoNia.Core.AppSettings;
using QuavoNia.Core.Bootstrap;
using QuavoNia.Core.DataAccess;
using QuavoNia.Core.FileSystem;
using QuavoNia.Log4Net.Logging;
using QuavoNia.WinForms.Dialogs;
using ReportDesigner.Forms.Connections;
using ReportDesigner.Forms.RunReport;
using ReportService.LocalDataAccess.DataAccess;
using ReportService.ReportTools.CustomFunctions;
using ReportService.Tools.Extensions;
using ReportService.Utilities.Extensions;
using System;
using System.Windows.Forms;

namespace ReportDesignerExample
{
    class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            RadiusProgramMainFunctions.ProgramMain("report-designer", () =>
            {
                // Errors the dialogs catch are logged by the handler and shown in the error dialog.
                ReportExceptionHandlerFunctions.ExceptionDisplayProvider = exception => { exception.ShowExceptionDialog(); };
                LocalDbContextMigrationFunctions.RunMigration();
                Log4NetLoggingFactory.BindLog4Net(Log4NetLoggingFactory.DefaultConfig(FolderFunctions.UseFolderOrDefault(AppSettingsFunctions.AppSetting("log-folder"), @"C:\Evreza\logs\evreza\report-designer"), "report-designer-log.txt", "LOG"));
                DataAccessConnectionFunctions.SetConnectionStringProvider(() => AppSettingsFunctions.GetConnectionString("LocalDbContext"));
                // Same options table as the service, so both read the same system options.
                KeyValueFunctions.KeyValuesTableName = "SystemOptions";
                // Report expressions may call GetWeekNumber.
                RegisterCustomFunctionsFunctions.RegisterCustomFunctions();
            },
            () =>
            {
                // Only exactly one argument selects a dialog; no arguments or several give "" and
                // the usage, and the comparison is case-sensitive, so "Connections" also prints
                // usage.
                var dialog = args.Length == 1 ? args[0] : "";

                if (dialog == "connections")
                    RunDialog(() => new FrmConnections());
                else if (dialog == "run-report")
                    RunDialog(() => new FrmRunReport());
                else
                    PrintUsage();
            },
            exception => { exception.ShowExceptionDialog(); },
            () => { },
            RadiusProgramMainFunctions.FinallyPause.No);
        }

        /// <summary>
        /// Windows are set up only here, so printing the usage needs no display.
        /// </summary>
        private static void RunDialog(Func<Form> newForm)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // The form is built through the delegate only after the two calls above, because
            // SetCompatibleTextRenderingDefault must run before the first window is created.
            Application.Run(newForm());
        }

        private static void PrintUsage()
        {
            // Written to the console through PrintFunctions, with no window opened.
            PrintFunctions.PrintHeading("Usage:");
            PrintFunctions.PrintText("ReportDesignerExample.exe connections | run-report");
            PrintFunctions.NewLine();
            PrintFunctions.PrintOption("connections", "Open the database connections dialog.");
            PrintFunctions.PrintOption("run-report", "Open the run report dialog.");
        }
    }
}
