/*
 * Entity row describing a named SQL connection, written and read by
 * ReportConnectionStorageService. UserName and Password hold EncryptString output rather than the
 * entered text. A blank UserName selects Windows authentication when the connection is rebuilt,
 * and DatabaseType must be "MSSqlServer" for that rebuild to succeed.
 */
namespace ReportService.LocalDataAccess.Models
{
  #region Using Directives
  using System.ComponentModel.DataAnnotations;
  #endregion

  public class ReportSqlDataConnectionDescriptor
  {
    #region Public Properties
    #region ConnectionName
    [StringLength(100)]
    public string ConnectionName { get; set; }
    #endregion
    #region DatabaseName
    [StringLength(100)]
    public string DatabaseName { get; set; }
    #endregion
    #region DatabaseType
    [StringLength(100)]
    public string DatabaseType { get; set; }
    #endregion
    #region Id
    [Key]
    public int Id { get; set; }
    #endregion
    #region Password
    [StringLength(200)]
    public string Password { get; set; }
    #endregion
    #region ServerName
    [StringLength(100)]
    public string ServerName { get; set; }
    #endregion
    #region UserName
    [StringLength(100)]
    public string UserName { get; set; }
    #endregion
    #endregion
  }
}
