/*
 * Drives the designer's run-report form, the wizard's connection storage and the GetWeekNumber
 * criteria function directly, and checks what each leaves in the local database, in the key-value
 * options or as its own result. The form test calls the form's private event handlers by
 * reflection in the order a user would trigger them: load, then save, then close. Before saving,
 * it edits the private descriptor field. Each test tags its data with a fresh Guid, so lookups
 * with Single find only this run's row.
 */
using System;
using System.Linq;
using System.Reflection;
using DevExpress.Data.Filtering;
using DevExpress.DataAccess.ConnectionParameters;
using DevExpress.DataAccess.Sql;
using QuavoNia.Core.DataAccess;
using QuavoNia.Core.Tools;
using ReportDesigner.Forms.RunReport;
using ReportService.Api.Extensions;
using ReportService.Api.Models;
using ReportService.LocalDataAccess.DataAccess;
using ReportService.LocalDataAccess.ReportDataServices;
using ReportService.ReportTools.CustomFunctions;
using Xunit;

namespace ReportService.Tests.Product
{
    /// <summary>
    /// The rules behind the designer's dialogs: run-report configurations, the wizard's connection
    /// storage and the GetWeekNumber function.
    /// </summary>
    public class DialogTests
    {
        public DialogTests() => TestEnvironment.Start();

        [Fact]
        public void RunReportFormSavesItsDescriptorAsAConfigurationAndItsLastOptionsOnClose()
        {
            using (var form = new FrmRunReport())
            {
                // The trailing arguments become the handler's sender and event args. Load runs
                // before the field is read, so the edits below go to the descriptor that the save
                // and close handlers use.
                Invoke(form, "FrmRunReport_Load", null, EventArgs.Empty);
                var descriptor = (RunReportDescriptor)form.GetType().GetField("_runReportDescriptor", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                descriptor.Description = "Saved from the form " + Guid.NewGuid();
                descriptor.ReportParameters.Add(new ReportParameter("Region", "East"));

                // Save stores the descriptor as a run-report configuration, and close writes the
                // last-used options under last-run-report-options, as the final assertion checks.
                Invoke(form, "btnSave_Click", null, EventArgs.Empty);
                Invoke(form, "btnClose_Click", null, EventArgs.Empty);

                // The Guid in the description makes Single match only this run's row; it throws if
                // the save wrote no row or more than one.
                var saved = LocalDbContextFunctions.WrapInLocalDbContext(context => context.RunReportConfigurations.Single(a => a.Description == descriptor.Description));
                var loaded = saved.Settings.Deserialize();
                Assert.Equal(descriptor.RequestId, loaded.RequestId);
                // Print is true in the saved settings although the test never sets it.
                Assert.True(loaded.Print);
                Assert.Equal("East", loaded.ReportParameters.Single().Value);
                Assert.Equal(descriptor.Description, KeyValueFunctions.GetKeyValueAsString("last-run-report-options").Deserialize().Description);
            }
        }

        [Fact]
        public void WizardStorageSavesConnectionsEncryptedAndUpdatesThemByName()
        {
            var service = new ReportConnectionStorageService();
            var name = "Sales " + Guid.NewGuid().ToString("N");

            // Two saves under one name: the second updates the stored row instead of adding one,
            // which Single on the name and the second database name confirm.
            service.SaveConnection(name, new SqlDataConnection(name, new MsSqlConnectionParameters("db-server", "sales", "reader", "secret", MsSqlAuthorizationType.SqlServer)), true);
            service.SaveConnection(name, new SqlDataConnection(name, new MsSqlConnectionParameters("db-server", "sales2", "reader", "secret", MsSqlAuthorizationType.SqlServer)), true);

            Assert.True(service.Contains(name));
            var stored = LocalDbContextFunctions.WrapInLocalDbContext(context => context.ReportSqlDataConnectionDescriptors.Single(a => a.ConnectionName == name));
            Assert.Equal("sales2", stored.DatabaseName);
            // With credentials saved, the stored password differs from the plain one, and
            // DecryptString recovers the original.
            Assert.NotEqual("secret", stored.Password);
            Assert.Equal("secret", stored.Password.DecryptString());
            var listed = (MsSqlConnectionParameters)service.GetConnections().Single(a => a.Name == name).ConnectionParameters;
            // The listing maps the stored row back to connection parameters, and the tuple checks
            // server, user and authorisation type in one assertion.
            Assert.Equal(("db-server", "reader", MsSqlAuthorizationType.SqlServer), (listed.ServerName, listed.UserName, listed.AuthorizationType));

            // Saved without credentials, the password is dropped and the SQL login kept.
            service.SaveConnection(name, new SqlDataConnection(name, new MsSqlConnectionParameters("db-server", "sales2", "reader", "secret", MsSqlAuthorizationType.SqlServer)), false);
            stored = LocalDbContextFunctions.WrapInLocalDbContext(context => context.ReportSqlDataConnectionDescriptors.Single(a => a.ConnectionName == name));
            Assert.Null(stored.Password);
            // The user name is still stored encrypted, hence DecryptString.
            Assert.Equal("reader", stored.UserName.DecryptString());
        }

        [Theory]
        [InlineData("2024-01-01", 1)]
        [InlineData("2024-01-07", 1)]
        [InlineData("2024-01-08", 2)]
        public void GetWeekNumberCountsMondayBasedWeeks(string date, int week)
        {
            // Must run before the lookup, so that CriteriaOperator knows GetWeekNumber by name.
            RegisterCustomFunctionsFunctions.RegisterCustomFunctions();
            var function = CriteriaOperator.GetCustomFunction("GetWeekNumber");

            // Weeks are counted from Monday: the cases put the seventh day of the year in week 1
            // and the eighth in week 2, so the boundary falls between them.
            Assert.Equal(week, function.Evaluate(DateTime.Parse(date)));
            // Besides evaluating in memory, the function formats into a SQL datepart week
            // expression around the operand it is given.
            Assert.Contains("datepart(ww, [OrderDate])", ((ICustomFunctionOperatorFormattable)function).Format(typeof(object), "[OrderDate]"));
        }

        /// <summary>
        /// Calls a non-public instance method by name; GetMethod returns null for an unknown name,
        /// so a renamed handler fails here with a NullReferenceException.
        /// </summary>
        private static void Invoke(object form, string method, params object[] arguments) =>
            form.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, arguments);
    }
}
