/*
 * Event args whose values are set only inside the class, through two factories. The factories
 * differ in the outcome they record and in whether an error text is kept.
 */
using System;

namespace ReportService.Api.SendTextMessage
{
    /// <summary>
    /// Published with the TextMessageDescriptor as sender when a send ends.
    /// </summary>
    public class SendTextMessageCompletedArgs : EventArgs
    {
        public SendTextMessageActivity SendTextMessageActivity { get; private set; }
        public SendTextMessageOutcome SendTextMessageOutcome { get; private set; }
        public string ErrorMessage { get; private set; }

        /// <summary>
        /// ErrorMessage stays null on success.
        /// </summary>
        public static SendTextMessageCompletedArgs Success(SendTextMessageActivity activity) =>
            new SendTextMessageCompletedArgs { SendTextMessageActivity = activity, SendTextMessageOutcome = SendTextMessageOutcome.Success };

        /// <summary>
        /// The error text is stored as given, including null or empty.
        /// </summary>
        public static SendTextMessageCompletedArgs Failed(SendTextMessageActivity activity, string errorMessage) =>
            new SendTextMessageCompletedArgs { SendTextMessageActivity = activity, SendTextMessageOutcome = SendTextMessageOutcome.Failed, ErrorMessage = errorMessage };
    }
}
