/*
 * Gathers the completion streams for email batches, reports and text messages into one context
 * object that plugins receive and can subscribe to.
 */
using System;
using System.Reactive;
using ReportService.Api.ReportPlugin;
using ReportService.Api.RunReport;
using ReportService.Api.SendTextMessage;
using ReportService.ReportTools.RunReport;
using ReportService.ReportTools.SendTextMessage;

namespace ReportService.ReportPlugin
{
    public class ServicePluginContext : IServicePluginContext
    {
        public IObservable<EventPattern<RunReportCompletedArgs>> EmailBatchCompleted { get; private set; }
        public IObservable<EventPattern<RunReportCompletedArgs>> ReportCompletedObservable { get; private set; }
        public IObservable<EventPattern<SendTextMessageCompletedArgs>> SendTextMessageCompleted { get; private set; }

        /// <summary>
        /// The private constructor forces creation through New, so the three streams are only ever
        /// set there.
        /// </summary>
        private ServicePluginContext()
        {
        }

        /// <summary>
        /// Each property takes whatever the matching observable class's GetObservable returns at
        /// the moment New runs.
        /// </summary>
        public static ServicePluginContext New()
        {
            return new ServicePluginContext()
            {
                EmailBatchCompleted = EmailBatchCompletedObservable.GetObservable(),
                ReportCompletedObservable = RunReportCompletedObservable.GetObservable(),
                SendTextMessageCompleted = SendTextMessageCompletedObservable.GetObservable(),
            };
        }
    }

}
