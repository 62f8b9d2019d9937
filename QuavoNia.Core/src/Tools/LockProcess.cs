/*
 * Runs functions and actions one at a time under one lock per instance.
 */
using System;

namespace QuavoNia.Core.Tools
{
	public class LockProcess
	{
		private readonly object _lock = new object();

		public T Execute<T>(Func<T> func)
		{
			lock (_lock)
			{
				return func();
			}
		}
		
		public void Execute(Action action)
		{
			lock (_lock)
			{
				action();
			}
		}
	}
}
