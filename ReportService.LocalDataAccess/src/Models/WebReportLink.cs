/*
 * Entity row linking a described web report to a layout and a connection descriptor by their
 * integer Ids. Both are plain ints, so the model enforces no foreign key.
 */
namespace ReportService.LocalDataAccess.Models
{
  #region Using Directives
  using System.ComponentModel.DataAnnotations;
  #endregion

  public class WebReportLink
  {
    #region Public Properties
    #region Description
    [StringLength(100)]
    public string Description { get; set; }
    #endregion
    #region Id
    [Key]
    public int Id { get; set; }
    #endregion
    #region ReportDesignLayoutId
    public int ReportDesignLayoutId { get; set; }
    #endregion
    #region DataConnectionDescriptorId
    public int DataConnectionDescriptorId { get; set; }
    #endregion
    #endregion
  }
}
