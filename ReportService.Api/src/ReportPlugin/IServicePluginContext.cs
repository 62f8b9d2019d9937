/*
 * Exposes three completion event streams as Rx observables. Each item pairs the event's sender
 * with its args, so a subscriber can read both.
 */
using System;
using System.Reactive;
using ReportService.Api.RunReport;
using ReportService.Api.SendTextMessage;

namespace ReportService.Api.ReportPlugin
{
    /// <summary>
    /// The service's completion events, handed to each plug-in.
    /// </summary>
    public interface IServicePluginContext
    {
        IObservable<EventPattern<RunReportCompletedArgs>> EmailBatchCompleted { get; }
        IObservable<EventPattern<RunReportCompletedArgs>> ReportCompletedObservable { get; }
        IObservable<EventPattern<SendTextMessageCompletedArgs>> SendTextMessageCompleted { get; }
    }
}
