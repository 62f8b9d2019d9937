/*
 * Entity row for an audit event. EventDate defaults to local DateTime.Now when the object is
 * built, EventType is capped at 100 characters, and Log carries an int.MaxValue length so its
 * column is unbounded.
 */
namespace ReportService.LocalDataAccess.Models
{
  #region Using Directives
  using System;
  using System.ComponentModel.DataAnnotations;
  #endregion

  public class EventAuditEntry
  {
    #region Public Properties
    #region EventDate
    public DateTime EventDate { get; set; } = DateTime.Now;
    #endregion
    #region EventType
    [StringLength(100)]
    public string EventType { get; set; }
    #endregion
    #region Id
    [Key]
    public int Id { get; set; }
    #endregion
    #region Log
    [StringLength(int.MaxValue)]
    public string Log { get; set; }
    #endregion
    #region RequestId
    public string RequestId { get; set; }
    #endregion
    #endregion
  }
}
