/*
 * Checks that the first use of the local database context creates every table in one migration,
 * and that a second process, the CLI, then runs against the database without migrating again.
 */
using System.Data;
using System.Linq;
using QuavoNia.Core.DataAccess;
using ReportService.LocalDataAccess.DataAccess;
using Xunit;
using static ReportService.Tests.ProductFixtures;

namespace ReportService.Tests.Product
{
    public class LocalDataTests
    {
        public LocalDataTests() => TestEnvironment.Start();

        [Fact]
        public void FirstUseMigratesEveryTableAndAnotherProcessDoesNotMigrateAgain()
        {
            // The count only forces the context to open, which is the first use that creates the
            // tables.
            LocalDbContextFunctions.WrapInLocalDbContext(context => context.WebReportLinks.Count());
            RunProgram("ReportCli.exe", "run-config-id=999999");

            var tables = Fetch("select TABLE_NAME from INFORMATION_SCHEMA.TABLES").Select(a => (string)a[0]).ToArray();
            Assert.Subset(tables.ToHashSet(), new[] { "EventAuditEntries", "ReportDesignLayouts", "ReportSqlDataConnectionDescriptors", "RunReportConfigurations", "RunReportQueueEntries", "TextMessageQueueEntries", "WebReportLinks", "__MigrationHistory" }.ToHashSet());
            // A single history row means the CLI run added no second migration.
            Assert.Single(Fetch("select MigrationId from __MigrationHistory"));
        }

        private static DataRow[] Fetch(string sql) =>
            DataAccessConnectionFunctions.GetConnectionString().WrapInTransaction(connection => connection.FetchData(sql.NewDataAccessParameters()).Rows.Cast<DataRow>().ToArray());
    }
}
