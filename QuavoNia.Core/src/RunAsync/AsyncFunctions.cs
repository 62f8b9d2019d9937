/*
 * Runs actions on thread-pool tasks and tracks them in per-tag sets, so callers can count or wait
 * on a tag's running tasks. Each RunAsync overload gives every action the token from
 * CancellationTokenFunctions, adds each task to its tag's set and removes it on completion,
 * optionally calling a callback first. Tag sets are created on first use and stay in the static
 * map.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using QuavoNia.Core.Lists;

namespace QuavoNia.Core.RunAsync
{
	public static class AsyncFunctions
	{
		/// <summary>
		/// Maps each tag to its tasks; the inner dictionary acts as a set, with every value true.
		/// </summary>
		private static readonly ConcurrentDictionary<string, ConcurrentDictionary<Task, bool>> TaskCollections =
			new ConcurrentDictionary<string, ConcurrentDictionary<Task, bool>>();

		public static bool NoTaskRunning(string tag = "default") => tag.GetConcurrentTaskBag().Count < 1;
		public static int RunningTaskCount(string tag = "default") => tag.GetConcurrentTaskBag().Count;


		public static CancellationToken RunAsync(this Action<CancellationToken> asyncAction, string tag = "default") => 
			new [] {asyncAction}.RunAsync(tag);

		public static CancellationToken RunLaterAsync(this Action<CancellationToken> asyncAction, int delayMilliseconds, string tag = "default")
		{
			return new [] 
				{
					new Action<CancellationToken>((t) =>
					{
						// The delay holds a pool thread and does not watch the token.
						Thread.Sleep(delayMilliseconds);
						asyncAction(t);
					})
				}
				.RunAsync(tag);
		}
		
		public static CancellationToken RunAsync(
			this IEnumerable<Action<CancellationToken>> asyncActions, string tag = "default")
		{
			var cancellationToken = CancellationTokenFunctions.GetCancellationToken();

			asyncActions.Iter<Action<CancellationToken>>(action =>
			{
				var task = Task.Run(() => action(cancellationToken), cancellationToken);
				// Added before the continuation is attached, so a fast task is always there to be
				// removed; completion takes out this task only.
				tag.GetConcurrentTaskBag().TryAdd(task, true);
				task.GetAwaiter().OnCompleted(() => RemoveTaskFromListOfRunningTasks(tag, task));
			});
			return cancellationToken;
		}

		public static CancellationToken RunAsync(
			this IEnumerable<Action<CancellationToken>> asyncActions, Action<Task> onComplete, string tag = "default")
		{
			var cancellationToken = CancellationTokenFunctions.GetCancellationToken();

			asyncActions.Iter<Action<CancellationToken>>(action =>
			{
				var task = Task.Run(() => action(cancellationToken), cancellationToken);
				tag.GetConcurrentTaskBag().TryAdd(task, true);
				task.GetAwaiter().OnCompleted(() =>
				{
					// The callback runs before removal, so inside it the task still counts as
					// running.
					onComplete?.Invoke(task);
					RemoveTaskFromListOfRunningTasks(tag, task);
				});
			});
			return cancellationToken;
		}
		
		public static void WaitAll(this string tag)
		{
			// Waits on a snapshot of the set; tasks started later are not included, and a faulted
			// task makes WaitAll throw.
			Task.WaitAll(tag.GetConcurrentTaskBag().Keys.ToArray());
		}

		
		private static ConcurrentDictionary<Task, bool> GetConcurrentTaskBag(this string tag)
		{
			ConcurrentDictionary<Task, bool> taskCollection = null;
			if (!TaskCollections.TryGetValue(tag, out taskCollection))
			{
				taskCollection = new ConcurrentDictionary<Task, bool>();
				// If another thread added the tag first, TryAdd fails and that thread's set is
				// read instead, so each tag keeps one set.
				if (!TaskCollections.TryAdd(tag, taskCollection))
					TaskCollections.TryGetValue(tag, out taskCollection);
			}
			return taskCollection;
		}

		private static void RemoveTaskFromListOfRunningTasks(string tag, Task task)
		{
			if (NoTaskRunning(tag)) return;
			tag.GetConcurrentTaskBag().TryRemove(task, out bool _);
		}

		
		public static void StopAsyncProcesses(this CancellationToken cancellationToken)
		{
			CancellationTokenFunctions.Cancel();
		}
	}
}
