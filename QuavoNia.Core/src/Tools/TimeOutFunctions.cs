/*
 * Measures timeouts against wall-clock time: StartTimeOut returns a check that turns true once the
 * delay has passed, and WaitForTimeOut polls it every 100 ms until then or until cancellation.
 */
using System;
using System.Threading;

namespace QuavoNia.Core.Tools
{
	public static class TimeOutFunctions
	{
		public static Func<bool> StartTimeOut(this TimeSpan timeOutDelay)
		{
			var startTime = DateTime.Now;
			return () => 
				DateTime.Now.Subtract(startTime) > timeOutDelay;
		}

		public static void WaitForTimeOut(this TimeSpan timeoutDelay, CancellationToken cancellationToken)
		{
			var timeout = StartTimeOut(timeoutDelay);
			while (!timeout() && !cancellationToken.IsCancellationRequested)
				Thread.Sleep(100);
		}
	}
}
