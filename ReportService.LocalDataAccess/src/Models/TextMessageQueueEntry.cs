/*
 * Entity row for a queued text message with an unbounded Message and an e-mail subject capped at
 * 500 characters. It has separate e-mail and Telegram distribution lists with no length limit, and
 * an optional Guid RequestId.
 */
namespace ReportService.LocalDataAccess.Models
{
  #region Using Directives
  using System;
  using System.ComponentModel.DataAnnotations;
  #endregion

  public class TextMessageQueueEntry
  {
    #region Public Properties
    #region EmailDistributionList
    public string EmailDistributionList { get; set; }
    #endregion
    #region EmailSubject
    [StringLength(500)]
    public string EmailSubject { get; set; }
    #endregion
    #region Id
    [Key]
    public int Id { get; set; }
    #endregion
    #region Message
    [StringLength(int.MaxValue)]
    public string Message { get; set; }
    #endregion
    #region RequestId
    public Guid? RequestId { get; set; }
    #endregion
    #region TelegramDistributionList
    public string TelegramDistributionList { get; set; }
    #endregion
    #endregion
  }
}
