/*
 * Entity row holding a report's design layout as raw bytes, keyed by Id, under a name of at most
 * 200 characters.
 */
namespace ReportService.LocalDataAccess.Models
{
  #region Using Directives
  using System.ComponentModel.DataAnnotations;
  #endregion

  public class ReportDesignLayout
  {
    #region Public Properties
    #region Id
    [Key]
    public int Id { get; set; }
    #endregion
    #region Layout
    public byte[] Layout { get; set; }
    #endregion
    #region ReportName
    [StringLength(200)]
    public string ReportName { get; set; }
    #endregion
    #endregion
  }
}
