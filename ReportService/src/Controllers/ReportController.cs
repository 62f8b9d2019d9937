/*
 * Accepts report run requests over HTTP and queues them rather than running them. Each action
 * passes the posted descriptor to a queueing function, then replies at once with the request ids
 * so callers can track the queued work.
 */
using System.Linq;
using System.Web.Http;
using ReportService.Api.Models;
using ReportService.ReportTools.Queues;

namespace ReportService.Controllers
{
    public class ReportController : ApiController
    {
        public IHttpActionResult Run([FromBody] RunReportDescriptor reportDescriptor)
        {
            EnqueueReportFunctions.EnqueueReport(reportDescriptor);
            return Ok(new { Message = "Report queued.", Id = reportDescriptor.RequestId }); 
        }

        public IHttpActionResult RunBatch([FromBody] RunReportDescriptorBatch reportDescriptorBatch)
        {
            EnqueueReportFunctions.EnqueueReportBatch(reportDescriptorBatch);
            // Ids follow the order of ReportDescriptors in the posted batch and are read after the
            // whole batch has been handed to the queue.
            return Ok(new { Message = "Report batch queued.", Ids = reportDescriptorBatch.ReportDescriptors.Select(a => a.RequestId).ToArray() });
        }

        /// <summary>
        /// Email batches go through their own queueing function but reply with the same message
        /// text as RunBatch.
        /// </summary>
        public IHttpActionResult RunEmailBatch([FromBody] RunReportDescriptorEmailBatch reportDescriptorEmailBatch)
        {
            EnqueueEmailBatchFunctions.EnqueueEmailBatch(reportDescriptorEmailBatch);
            return Ok(new { Message = "Report batch queued.", Ids = reportDescriptorEmailBatch.ReportDescriptors.Select(a => a.RequestId).ToArray() });
        }
    }
}
