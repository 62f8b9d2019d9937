/*
 * Registers an Entity Framework initializer that migrates the LocalDbContext database to its
 * latest migration using Configuration. The migration runs on the first context use after this
 * call, so this call must come before that use.
 */
namespace ReportService.LocalDataAccess.DataAccess
{
  #region Using Directives
  using ReportService.LocalDataAccess.Migrations;

  using System.Data.Entity;
  #endregion

  public static class LocalDbContextMigrationFunctions
  {
    #region Public Static Methods
    #region RunMigration
    public static void RunMigration()
    {
      Database.SetInitializer(new MigrateDatabaseToLatestVersion<LocalDbContext, Configuration>());
    }
    #endregion
    #endregion
  }
}
