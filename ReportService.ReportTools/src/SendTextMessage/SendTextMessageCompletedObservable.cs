/*
 * Shared completion stream for text-message sends. The Telegram and email senders call Publish
 * with the descriptor as sender and an activity-tagged Success or Failed result.
 */
using System;
using System.Reactive.Linq;

using ReportService.Api.Models;
using ReportService.Api.SendTextMessage;

namespace ReportService.ReportTools.SendTextMessage
{
	public static class SendTextMessageCompletedObservable
	{
		private static IObservable<System.Reactive.EventPattern<SendTextMessageCompletedArgs>> _sendTextMessageCompletedEventObservable;
		private static event EventHandler<SendTextMessageCompletedArgs> SendTextMessageCompletedEvent;

		/// <summary>
		/// The observable is built on the first call and reused. Each subscription adds a handler
		/// to the private event and removes it on dispose.
		/// </summary>
		public static IObservable<System.Reactive.EventPattern<SendTextMessageCompletedArgs>> GetObservable() =>
			_sendTextMessageCompletedEventObservable ??
			(_sendTextMessageCompletedEventObservable =
				Observable.FromEventPattern<SendTextMessageCompletedArgs>(
					ev => SendTextMessageCompletedEvent += ev,
					ev => SendTextMessageCompletedEvent -= ev));

		public static void Publish(TextMessageDescriptor textMessageDescriptor, SendTextMessageCompletedArgs args) =>
			SendTextMessageCompletedEvent?.Invoke(textMessageDescriptor, args);
	}
}
