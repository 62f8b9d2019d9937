// ReSharper disable InconsistentNaming

namespace ReportService.LocalDataAccess.ReportDataServices
{
  #region Using Directives
  using DevExpress.DataAccess.ConnectionParameters;
  using DevExpress.DataAccess.Native;
  using DevExpress.DataAccess.Sql;
  #endregion

  /// <summary>
  /// Adds INamedItem so the wizard can read and rename the connection by its stored name.
  /// </summary>
  public class ReportSqlDataConnection : SqlDataConnection, INamedItem
  {
    #region Public Constructors
    #region ReportSqlDataConnection
    public ReportSqlDataConnection(string name, DataConnectionParametersBase connectionParameters) : base(name, connectionParameters)
    {
    }
    #endregion
    #endregion
    #region Explicit Interfaces
    #region INamedItem.Name
    /// <summary>
    /// Gets or sets an item name.
    /// </summary>
    /// <value>
    /// A <see cref="System.String"/> value that is an item name.
    /// </value>
    string INamedItem.Name
    {
      // Forwards to the base Name so both interfaces see one value.
      get => base.Name;
      set => base.Name = value;
    }
    #endregion
    #endregion
  }
}
