/*
 * Shared completion stream for report runs. The print, save-to-file and email steps call Publish
 * with the descriptor as sender and an activity-tagged result, and GetObservable subscribers
 * receive those notices.
 */
using System;
using System.Reactive.Linq;

using ReportService.Api.Models;
using ReportService.Api.RunReport;

namespace ReportService.ReportTools.RunReport
{
	public static class RunReportCompletedObservable
	{
		private static IObservable<System.Reactive.EventPattern<RunReportCompletedArgs>> _runReportCompletedEventObservable;
		private static event EventHandler<RunReportCompletedArgs> RunReportCompletedEvent;

		public static IObservable<System.Reactive.EventPattern<RunReportCompletedArgs>> GetObservable() =>
			_runReportCompletedEventObservable ??
			(_runReportCompletedEventObservable =
				Observable.FromEventPattern<RunReportCompletedArgs>(
					ev => RunReportCompletedEvent += ev,
					ev => RunReportCompletedEvent -= ev));

		/// <summary>
		/// Nothing is buffered, so a notice raised with no subscriber is lost.
		/// </summary>
		public static void Publish(RunReportDescriptor reportDescriptor, RunReportCompletedArgs args) =>
			RunReportCompletedEvent?.Invoke(reportDescriptor, args);
	}
}
