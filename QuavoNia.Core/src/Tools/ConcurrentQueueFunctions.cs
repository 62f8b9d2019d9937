/*
 * Drains a concurrent queue, passing each dequeued item to a callback until the queue is empty.
 */
using System;
using System.Collections.Concurrent;
using QuavoNia.Core.Lists;

namespace QuavoNia.Core.Tools
{
	public static class ConcurrentQueueFunctions
	{
		public static void FlushConcurrentQueue<T>(this ConcurrentQueue<T> queue, Action<T> processItem)
		{
			LoopFunctions.LoopWhileTrue
			(
				10,
				() => !queue.IsEmpty,
				() =>
				{
					if (queue.TryDequeue(out var item))
					{
						processItem(item);
					}
				}
			);
		}
	}
}
