/*
 * Queues a posted text message through its queueing function and replies with its request id
 * without waiting for the message to be sent.
 */
using System.Web.Http;
using ReportService.Api.Models;
using ReportService.ReportTools.Queues;

namespace ReportService.Controllers
{
    public class TextMessageController : ApiController
    {
        public IHttpActionResult PostMessage([FromBody] TextMessageDescriptor messageDescriptor)
        {
            EnqueueTextMessageFunctions.EnqueueTextMessage(messageDescriptor);
            // The null-conditional gives a null Id instead of throwing when no descriptor was
            // posted.
            return Ok(new { Message = @"Text message queued.", Id = messageDescriptor?.RequestId });
        }
    }
}
