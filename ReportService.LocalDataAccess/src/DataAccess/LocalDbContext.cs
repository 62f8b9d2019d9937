// ReSharper disable InconsistentNaming
namespace ReportService.LocalDataAccess.DataAccess
{
  #region Using Directives
  using ReportService.LocalDataAccess.Models;

  using System.Data.Entity;
  using System.Linq;
  #endregion

  /// <summary>
  /// Entity Framework 6 context for the local store. Each DbSet below maps one model class to a
  /// table, and the two helper methods query this context directly.
  /// </summary>
  public class LocalDbContext : DbContext
  {
    #region Public Constructors
    #region LocalDbContext
    /// <summary>
    /// With no argument, DbContext picks its connection by convention from the context type name.
    /// The string overload takes a connection string or name, which LocalDbContextFunctions passes
    /// when one is given.
    /// </summary>
    public LocalDbContext() { }
    public LocalDbContext(string connectionString) : base(connectionString) { }
    #endregion
    #endregion

    #region Public Properties
    #region EventAuditEntries
    public DbSet<EventAuditEntry> EventAuditEntries { get; set; }
    #endregion
    #region ReportDesignLayouts
    public DbSet<ReportDesignLayout> ReportDesignLayouts { get; set; }
    #endregion
    #region ReportSqlDataConnectionDescriptors
    public DbSet<ReportSqlDataConnectionDescriptor> ReportSqlDataConnectionDescriptors { get; set; }
    #endregion
    #region RunReportConfigurations
    public DbSet<RunReportConfiguration> RunReportConfigurations { get; set; }
    #endregion
    #region RunReportQueueEntries
    public DbSet<RunReportQueueEntry> RunReportQueueEntries { get; set; }
    #endregion
    #region TextMessageQueueEntries
    public DbSet<TextMessageQueueEntry> TextMessageQueueEntries { get; set; }
    #endregion
    #region WebReportLinks
    public DbSet<WebReportLink> WebReportLinks { get; set; }
    #endregion
    #endregion

    #region Public Methods
    #region GetConnectionDescriptorOrNew
    /// <summary>
    /// Returns the tracked row whose name matches, or an unattached descriptor with Id 0 when none
    /// does. The caller can then fill in its fields and hand it to AddOrUpdate, which inserts or
    /// updates as needed.
    /// </summary>
    public ReportSqlDataConnectionDescriptor GetConnectionDescriptorOrNew(string connectionName)
    {
      var descriptorFromDatabase = ReportSqlDataConnectionDescriptors.FirstOrDefault(a => a.ConnectionName.Equals(connectionName));

      return descriptorFromDatabase ?? new ReportSqlDataConnectionDescriptor();
    }
    #endregion
    #region LoadReportDesignLayout
    /// <summary>
    /// Returns null when no layout has the given Id.
    /// </summary>
    public ReportDesignLayout LoadReportDesignLayout(int reportDesignLayoutId)
    {
      return ReportDesignLayouts.FirstOrDefault(a => a.Id == reportDesignLayoutId);
    }
    #endregion
    #endregion
  }
}
