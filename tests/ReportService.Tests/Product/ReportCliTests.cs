/*
 * Runs the CLI executable as a separate process and checks its exit code, output and effects. It
 * covers the usage text, importing an options file into the key-value store, running a stored
 * configuration to a file and an e-mail, and posting a text message to the service API hosted
 * in-process.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Owin.Hosting;
using QuavoNia.Core.DataAccess;
using ReportService.Api.Models;
using Xunit;
using static ReportService.Tests.ProductFixtures;

namespace ReportService.Tests.Product
{
    public class ReportCliTests
    {
        public ReportCliTests() => TestEnvironment.Start();

        [Fact]
        public void WithoutArgumentsPrintsCopyrightAndUsage()
        {
            // With no arguments the CLI only prints, and it exits with code 0.
            var (exitCode, output) = RunProgram("ReportCli.exe", "");

            Assert.Equal(0, exitCode);
            Assert.Contains("Evreza Reporting Service CLI v", output);
            Assert.Contains("All rights reserved.", output);
            Assert.Contains("run-config-id=<configuration id>", output);
        }

        [Fact]
        public void ImportOptionsFileStoresEachPair()
        {
            var key = "test-import-" + Guid.NewGuid().ToString("N");
            var file = Path.Combine(NewTempFolder(), "options.txt");
            // A comment line, a plain pair and a value that itself contains '='. Only the first
            // '=' splits name from value, so the second key stores x=y.
            File.WriteAllText(file, $"# a comment\n{key}-a=1\n{key}-b=x=y\n");

            var (_, output) = RunProgram("ReportCli.exe", $"import-options-file={file}");

            Assert.Contains($"{key}-a: 1", output);
            Assert.Equal("x=y", KeyValueFunctions.GetKeyValueAsString($"{key}-b"));
            Assert.True(KeyValueFunctions.GetKeyNameExists($"{key}-a"));
            // The Guid prefix keeps keys from other runs out of the prefix search, so exactly the
            // two imported names come back.
            Assert.Equal(new[] { $"{key}-a", $"{key}-b" }, KeyValueFunctions.GetKeyNamesStartsWith(key).OrderBy(a => a));
        }

        [Fact]
        public void MissingImportFileIsReportedAndTheOtherStepsStillRun()
        {
            var (exitCode, output) = RunProgram("ReportCli.exe", "import-options-file=/nonexistent/options.txt");

            // A missing file is reported but is not fatal: the exit code stays 0.
            Assert.Equal(0, exitCode);
            Assert.Contains("Import file '/nonexistent/options.txt' not found.", output);
        }

        [Fact]
        public void RunConfigIdSavesTheReportToItsFile()
        {
            var folder = NewTempFolder();
            // The {param:Region} placeholder is filled from the report parameter, so with Region
            // West and CSV output the file becomes sales-West.csv.
            var descriptor = NewSaveToFileDescriptor(StoreReportLayout("Sales"), Path.Combine(folder, "sales-{param:Region}"));
            descriptor.ReportParameters.Add(new ReportParameter("Region", "West"));
            MessagingTests.UseTestMessagingOptions();
            descriptor.Email = true;
            descriptor.EmailOutput = new EmailOutputDescriptor { Subject = "Sales " + Guid.NewGuid(), AttachmentFileName = "sales", To = { new EmailAddressDescriptor { EmailAddress = "ann@example.org" } } };

            var (_, output) = RunProgram("ReportCli.exe", $"run-config-id={StoreConfiguration(descriptor)}");

            var file = Path.Combine(folder, "sales-West.csv");
            // The CLI output is passed as the assertion message, so it is shown when the file is
            // missing.
            Assert.True(File.Exists(file), output);
            Assert.Contains("Region,West", File.ReadAllText(file));
            // The e-mail is sent before ReportCli ends, not by a task the process ends with.
            var mail = SmtpSinkMessage(descriptor.EmailOutput.Subject);
            Assert.Contains("filename=sales.csv", mail);
            // The attachment is the saved file itself, matched by its base64 content.
            Assert.Contains(Convert.ToBase64String(File.ReadAllBytes(file)), mail);
        }

        [Fact]
        public void TdlPostsTheMessageToTheServiceApi()
        {
            const string address = "http://127.0.0.1:9311/";
            var message = "Backup done " + Guid.NewGuid();
            KeyValueFunctions.SetKeyValue("report-service-api-base-address", address);
            KeyValueFunctions.SetKeyValue("system-api-key", "test-api-key");

            // Hosts the service API in-process at the address the CLI reads from
            // report-service-api-base-address.
            using (WebApp.Start<Startup>(address))
            {
                var (_, output) = RunProgram("ReportCli.exe", $"tdl=#default \"message={message}\"");
                // Waits for the message to appear in the queue while the host is still up.
                Assert.True(TestEnvironment.WaitFor(() => TextMessageQueue.Any(a => a.Message == message)), output);
            }

            var queued = TextMessageQueue.First(a => a.Message == message);
            Assert.Equal("#default", queued.TelegramDistributionList);
            Assert.True(queued.SendToTelegramChannel);
            // The queued entry carries the system API key that the CLI sent with the post.
            Assert.Equal("test-api-key", queued.ApiKey);
        }
    }
}
