/*
 * Entity row for a queued report run, holding the parameters, e-mail subject, body and
 * distribution list. ReportConfigurationId is a plain int with no navigation property or foreign
 * key attribute, so the model declares no relationship. RequestId is an optional Guid, unlike the
 * string RequestId on EventAuditEntry.
 */
namespace ReportService.LocalDataAccess.Models
{
  #region Using Directives
  using System;
  using System.ComponentModel.DataAnnotations;
  #endregion

  public class RunReportQueueEntry
  {
    #region Public Properties
    #region EmailDistributionList
    public string EmailDistributionList { get; set; }
    #endregion
    #region EmailMessage
    [StringLength(int.MaxValue)]
    public string EmailMessage { get; set; }
    #endregion
    #region EmailSubject
    [StringLength(500)]
    public string EmailSubject { get; set; }
    #endregion
    #region Id
    [Key]
    public int Id { get; set; }
    #endregion
    #region Parameters
    [StringLength(int.MaxValue)]
    public string Parameters { get; set; }
    #endregion
    #region ReportConfigurationId
    public int ReportConfigurationId { get; set; }
    #endregion
    #region RequestId
    public Guid? RequestId { get; set; }
    #endregion
    #endregion
  }
}
