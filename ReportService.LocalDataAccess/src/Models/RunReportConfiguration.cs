/*
 * Entity row storing a report run setting as an unbounded Settings string, with a description
 * capped at 500 characters and a RequestId string that has no length limit.
 */
namespace ReportService.LocalDataAccess.Models
{
  #region Using Directives
  using System.ComponentModel.DataAnnotations;
  #endregion

  public class RunReportConfiguration
  {
    #region Public Properties
    #region Description
    [StringLength(500)]
    public string Description { get; set; }
    #endregion
    #region Id
    [Key]
    public int Id { get; set; }
    #endregion
    #region RequestId
    public string RequestId { get; set; }
    #endregion
    #region Settings
    [StringLength(int.MaxValue)]
    public string Settings { get; set; }
    #endregion
    #endregion
  }
}
