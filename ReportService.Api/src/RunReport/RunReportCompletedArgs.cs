using System;

namespace ReportService.Api.RunReport
{
    /// <summary>
    /// Published with the RunReportDescriptor (or e-mail batch) as sender when a step of a run ends.
    /// </summary>
    public class RunReportCompletedArgs : EventArgs
    {
        public RunReportActivity RunReportActivity { get; private set; }
        public RunReportOutcome RunReportOutcome { get; private set; }
        public Guid RequestId { get; private set; }
        public string ErrorMessage { get; set; }

        public static RunReportCompletedArgs Success(RunReportActivity activity, Guid requestId) =>
            new RunReportCompletedArgs { RunReportActivity = activity, RunReportOutcome = RunReportOutcome.Success, RequestId = requestId };

        public static RunReportCompletedArgs Failed(RunReportActivity activity, Guid requestId) =>
            new RunReportCompletedArgs { RunReportActivity = activity, RunReportOutcome = RunReportOutcome.Failed, RequestId = requestId };
    }
}
