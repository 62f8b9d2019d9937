/*
 * Runs the reporting command-line tool through ProgramMain. One action binds exception display,
 * runs the local database migration, sets up log4net logging, supplies the connection string and
 * names the key/value table. A second action prints the banner, then either prints usage when
 * there are no arguments or carries out the given options. The options run in a fixed order: the
 * options-file import, then the report run, then the Telegram message. Exceptions are logged, and
 * a final action waits while e-mails are still queued or being sent.
 */
using QuavoNia.Core.AppSettings;
using QuavoNia.Core.AssemblyTools;
using QuavoNia.Core.Bootstrap;
using QuavoNia.Core.DataAccess;
using QuavoNia.Core.Email;
using QuavoNia.Core.FileSystem;
using QuavoNia.Core.Lists;
using QuavoNia.Core.Logging;
using QuavoNia.Core.Strings;
using QuavoNia.Log4Net.Logging;
using ReportService.LocalDataAccess.DataAccess;
using ReportService.ReportTools.Import;
using ReportService.ReportTools.RunReport;
using ReportService.ReportTools.SendTextMessage;
using ReportService.Tools.Extensions;
using ReportService.Utilities.Extensions;
using System;

namespace ReportCli
{
    class Program
    {
        static void Main(string[] args)
        {
            RadiusProgramMainFunctions.ProgramMain("report-CLI", () =>
            {
                // Exceptions given to the report exception handler's display provider are logged.
                ReportExceptionHandlerFunctions.ExceptionDisplayProvider = exception => { exception.LogException(); };
                LocalDbContextMigrationFunctions.RunMigration();
                // Uses the log-folder app setting when UseFolderOrDefault accepts it, otherwise
                // the fixed default folder.
                Log4NetLoggingFactory.BindLog4Net(Log4NetLoggingFactory.DefaultConfig(FolderFunctions.UseFolderOrDefault(AppSettingsFunctions.AppSetting("log-folder"), @"C:\Evreza\logs\evreza\report-service"), "report-cli-log.txt", "LOG"));
                // Passed as a lambda, so the connection string is read from configuration each
                // time the provider is called.
                DataAccessConnectionFunctions.SetConnectionStringProvider(() => AppSettingsFunctions.GetConnectionString("LocalDbContext"));
                KeyValueFunctions.KeyValuesTableName = "SystemOptions";
            },
            () =>
            {
                PrintCopyRight();

                if (args.Length == 0)
                {
                    PrintUsage();
                    return;
                }

                // The import runs first, so any options it stores are written before the report
                // and message steps run.
                ImportSystemOptions(args);
                RunReport(args);
                SendTelegramMessage(args);
            },
            exception => { exception.LogException(); },
            // E-mails are handed to background sends; wait for them so they are not lost when the
            // process ends.
            () => 100.LoopWhileTrue(SendEmailNotificationAsyncFunctions.HasMessagesInQueueOrBeingSent),
            RadiusProgramMainFunctions.FinallyPause.No);
        }

        /// <summary>
        /// Failures in reading or importing the options file are printed and swallowed, so the
        /// report and message steps still run.
        /// </summary>
        private static void ImportSystemOptions(string[] args)
        {
            try
            {
                string fileName = ArgumentFunctions.GetSystemOptionsImportFileName(args);

                if (!fileName.IsNullOrWhiteSpace())
                    ImportSystemOptionsFunctions.ImportSystemOptions(fileName);
            }
            catch (Exception exception)
            {
                exception.PrintError();
            }
        }

        /// <summary>
        /// Only a positive id runs a configuration: run-config-id=7 runs configuration 7, while 0
        /// or a negative value is skipped.
        /// </summary>
        private static void RunReport(string[] args)
        {
            int runConfigId = ArgumentFunctions.GetRunConfigId(args);

            if (runConfigId > 0)
                RunReportFunctions.RunReportConfiguration(runConfigId);
        }

        /// <summary>
        /// A message goes out only when tdl is given. If the message option is absent, the text
        /// sent is an empty string.
        /// </summary>
        private static void SendTelegramMessage(string[] args)
        {
            string distributionList = ArgumentFunctions.GetTelegramDistributionList(args);

            if (!distributionList.IsNullOrWhiteSpace())
                TelegramFunctions.SendTelegramMessage(distributionList, ArgumentFunctions.GetMessage(args));
        }

        /// <summary>
        /// Printed on every run, before either the usage text or any option is handled.
        /// </summary>
        private static void PrintCopyRight()
        {
            PrintFunctions.PrintText("Evreza Reporting Service CLI v" + AssemblyVersionFunctions.Full() + ".");
            PrintFunctions.PrintText(CopyRightFunctions.CopyRightNotice());
            PrintFunctions.NewLine();
        }

        /// <summary>
        /// The option names listed here must match the names that ArgumentFunctions looks up.
        /// </summary>
        private static void PrintUsage()
        {
            PrintFunctions.PrintHeading("Usage:");
            PrintFunctions.PrintText("ReportCli.exe [Options]");
            PrintFunctions.NewLine();

            PrintFunctions.PrintHeading("Options:");
            PrintFunctions.PrintOption("import-options-file=\"<file name>\"", "Import system options from the specified file.");
            PrintFunctions.PrintOptionValue("\"<file name>\"", "The name of the key/value pair file.");

            PrintFunctions.PrintOption("run-config-id=<configuration id>", "Defines the ID of report configuration to run.");
            PrintFunctions.PrintOptionValue("<configuration id>", "The configuration id (RunReportConfigurations.Id) of the report configuration to run.");

            PrintFunctions.PrintOption("tdl=<telegram distribution list>", "Defines the Telegram distribution list to send the message to.");
            PrintFunctions.PrintOptionValue("<telegram distribution list>", "The Telegram distribution list ID starting with #. E.g.: #default");

            PrintFunctions.PrintOption("message=\"<message>\"", "Send a text message.");
            PrintFunctions.PrintOptionValue("\"<message>\"", "Text message to send. The message must be enclosed in double quotes (\"). E.g.: \"Backup successful.\"");

            PrintFunctions.NewLine();
            PrintFunctions.PrintHeading("E.g.:");
            PrintFunctions.PrintText("ReportCli.exe run-config-id=1");
        }
    }
}
