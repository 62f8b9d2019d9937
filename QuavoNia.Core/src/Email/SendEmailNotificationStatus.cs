/*
 * Outcome of sending an email notification: either sent or failed.
 */
namespace QuavoNia.Core.Email
{
    public enum SendEmailNotificationStatus
    {
        Sent,
        Failed
    }
}
