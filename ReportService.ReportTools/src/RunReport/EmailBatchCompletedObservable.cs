/*
 * Turns email-batch completion notices into a shared Rx stream. Publish raises a private static
 * event with the batch as sender, and every GetObservable subscriber attaches its own handler to
 * that event.
 */
using System;
using System.Reactive.Linq;

using ReportService.Api.Models;
using ReportService.Api.RunReport;

namespace ReportService.ReportTools.RunReport
{
	public static class EmailBatchCompletedObservable
	{
		private static IObservable<System.Reactive.EventPattern<RunReportCompletedArgs>> _emailBatchCompletedEventObservable;
		private static event EventHandler<RunReportCompletedArgs> EmailBatchCompletedEvent;

		public static IObservable<System.Reactive.EventPattern<RunReportCompletedArgs>> GetObservable() =>
			_emailBatchCompletedEventObservable ??
			(_emailBatchCompletedEventObservable =
				Observable.FromEventPattern<RunReportCompletedArgs>(
					ev => EmailBatchCompletedEvent += ev,
					ev => EmailBatchCompletedEvent -= ev));

		/// <summary>
		/// With no current subscriber the event is null, so the notice is dropped, not queued.
		/// </summary>
		public static void Publish(RunReportDescriptorEmailBatch emailBatch, RunReportCompletedArgs args) =>
			EmailBatchCompletedEvent?.Invoke(emailBatch, args);
	}
}
