/*
 * Configures Entity Framework migrations for LocalDbContext so schema changes apply automatically
 * and no seed data is added.
 */
namespace ReportService.LocalDataAccess.Migrations
{
    using System.Data.Entity;
    using System.Data.Entity.Migrations;

    internal sealed class Configuration : DbMigrationsConfiguration<ReportService.LocalDataAccess.DataAccess.LocalDbContext>
    {
        public Configuration()
        {
            // Lets model changes update the schema without hand-written migration classes.
            AutomaticMigrationsEnabled = true;
        }

        protected override void Seed(ReportService.LocalDataAccess.DataAccess.LocalDbContext context)
        {
        }
    }
}
