/*
 * Exercises the shared tool helpers: the keyed cache, per-item throttling, rate limiting, the two
 * encryption helpers, the cancellable loop, the timed service, aggregates, tagged async tasks, the
 * progress log and Result-returning Try. Tests that rely on logging read the log file set up by
 * TestEnvironment.Start, and cache or log tests use a fresh Guid marker so entries left by other
 * tests cannot match. Timing tests sleep or poll with TestEnvironment.WaitFor and allow a margin
 * for scheduling.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using QuavoNia.Core.Aggregate;
using QuavoNia.Core.BackgroundServices;
using QuavoNia.Core.Encryption;
using QuavoNia.Core.ExceptionHandling;
using QuavoNia.Core.Lists;
using QuavoNia.Core.RunAsync;
using QuavoNia.Core.Tools;
using ReportService.Utilities.Extensions;
using Xunit;

namespace ReportService.Tests.Library
{
    // Cache, throttle, rate limit, encryption, timers and loops, ResultFunctions.Try and 013
    // AsyncToolFunctions.RunAsync.
    public class CoreToolsTests
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so the environment and its log file are in
        /// place before each one runs.
        /// </summary>
        public CoreToolsTests() => TestEnvironment.Start();

        /// <summary>
        /// A new key per call keeps values cached by other tests or earlier runs from satisfying a
        /// lookup.
        /// </summary>
        private static string NewKey() => "lib-cache-" + Guid.NewGuid().ToString("N");

        [Fact]
        public void GetFromCacheOr_ComputesOnce_NullIsNotStored()
        {
            var key = NewKey();
            var calls = 0;
            Assert.Equal("v1", key.GetFromCacheOr<string>(() => { calls++; return "v1"; }));
            // The second factory would give "v2" but is not called, because "v1" is already
            // cached; calls stays 1.
            Assert.Equal("v1", key.GetFromCacheOr<string>(() => { calls++; return "v2"; }));
            Assert.Equal(1, calls);

            var nullKey = NewKey();
            nullKey.GetFromCacheOr<string>(() => { calls++; return null; });
            nullKey.GetFromCacheOr<string>(() => { calls++; return null; });
            // A null result is not stored, so both factories on nullKey run and calls goes from 1
            // to 3.
            Assert.Equal(3, calls);

            key.RemoveFromCache();
            // After RemoveFromCache the key is empty again, so the new factory runs and its value
            // is returned.
            Assert.Equal("v3", key.GetFromCacheOr<string>(() => "v3"));
        }

        [Fact]
        public void UpdateCache_ReplacesAStoredValue_ButAddsNoMissingKey()
        {
            var key = NewKey();
            key.GetFromCacheOr<int>(() => 1);
            key.UpdateCache(2);
            Assert.Equal(2, key.GetFromCacheOr<int>(() => 99));

            var missing = NewKey();
            missing.UpdateCache(5);
            // UpdateCache on a key that was never cached stores nothing, so the factory's 7 is
            // returned, not 5.
            Assert.Equal(7, missing.GetFromCacheOr<int>(() => 7));
        }

        [Fact]
        public void ActionThrottle_SkipsRepeatsWithinThePeriod_PerItem()
        {
            var throttle = new ActionThrottle(TimeSpan.FromMilliseconds(300));
            var runs = 0;
            throttle.ExecuteThrottled(1, () => runs++);
            throttle.ExecuteThrottled(1, () => runs++);
            throttle.ExecuteThrottled(2, () => runs++);
            // Item 1 runs once within its 300 ms period and item 2 is throttled separately, giving
            // 2 runs.
            Assert.Equal(2, runs);

            // 400 ms is past the 300 ms period, so item 1 may run again.
            Thread.Sleep(400);
            throttle.ExecuteThrottled(1, () => runs++);
            Assert.Equal(3, runs);
        }

        [Theory]
        [InlineData(60, true)]
        [InlineData(0, false)]
        public void RateLimit_MoreExecutionsThanAllowedInTheWindow_WaitTheThrottlePeriod(int windowSeconds, bool expectWait)
        {
            // Each Execute returns the context to use next, so the execution count carries from
            // call to call.
            var context = 2.NewRateLimitContext(windowSeconds, 1);
            var watch = Stopwatch.StartNew();
            context = context.Execute();
            Assert.True(watch.Elapsed < TimeSpan.FromSeconds(0.5));

            context = context.Execute();
            context.Execute();
            // After three executions, a 60 second window makes the total take at least 0.9 s,
            // while a zero window never waits.
            Assert.Equal(expectWait, watch.Elapsed >= TimeSpan.FromSeconds(0.9));
        }

        [Theory]
        [InlineData("")]
        [InlineData("sa")]
        [InlineData("pässwörd with spaces & symbols !#")]
        [InlineData("a-long-smtp-password-that-spans-many-cipher-blocks-0123456789-abcdefghijklmnopqrstuvwxyz-0123456789")]
        public void PasswordEncryptor_RoundTrips(string secret)
        {
            // Even the empty string encrypts to different text.
            var encrypted = secret.EncryptString();
            Assert.NotEqual(secret, encrypted);
            Assert.Equal(secret, encrypted.DecryptString());
        }

        [Theory]
        [InlineData(null)]
        [InlineData("not base64 !")]
        [InlineData("AAAAAAAAAAA=")]
        public void PasswordEncryptor_DecryptingBlankOrForeignText_GivesEmpty(string data)
        {
            // Null, text that is not base64 and the third input all give an empty string instead
            // of throwing.
            Assert.Equal(string.Empty, data.DecryptString());
        }

        [Fact]
        public void EncryptionFunctions_RoundTripStringsAndBase64()
        {
            var encrypted = "Connection secret ü".Encrypt();
            Assert.Equal("Connection secret ü", encrypted.DecryptToString());

            var bytes = new byte[] { 1, 2, 3, 250 };
            var base64 = bytes.EncryptToBase64();
            // The encrypted base64 must differ from a plain base64 encoding of the same bytes.
            Assert.NotEqual(Convert.ToBase64String(bytes), base64);
            Assert.Equal(bytes, base64.DecryptFromBase64());
        }

        [Theory]
        [InlineData(0, false)]
        [InlineData(3600, true)]
        public void LoopUntilCancellationRequest_SurvivesExceptions_AndWaitsUntilTheNextDueTime(int waitSeconds, bool expectSingleRun)
        {
            var runs = 0;
            var reported = 0;
            var marker = "lib-loop-" + Guid.NewGuid().ToString("N");
            using (var cts = new CancellationTokenSource())
            {
                // With waitSeconds 0 the next due time is already reached, so the action keeps
                // running every 20 ms. With 3600 the loop waits an hour after the first run, so
                // only one run fits before the cancel.
                var loop = Task.Run(() => cts.Token.LoopUntilCancellationRequest(marker,
                    () => DateTime.Now.AddSeconds(waitSeconds),
                    () => { Interlocked.Increment(ref runs); throw new InvalidOperationException(marker); },
                    _ => Interlocked.Increment(ref reported),
                    withMillisecondsDelay: 20));
                Thread.Sleep(500);
                cts.Cancel();
                // Cancellation must end the loop within five seconds, even while it is waiting for
                // a due time an hour away.
                Assert.True(loop.Wait(5000));
            }

            // Every exception from the action reaches the handler, and the loop carries on after
            // each one.
            Assert.Equal(runs, reported);
            Assert.True(expectSingleRun ? runs == 1 : runs > 1, runs.ToString());
            Assert.True(TestEnvironment.WaitFor(() => TestEnvironment.ReadLog().Contains(marker)));
        }

        [Fact]
        public void TimedService_RunsTheActionEverySeconds_UntilStopped()
        {
            using (var service = new TimedService())
            {
                // An interval of zero seconds is refused before anything starts.
                Assert.Throws<ArgumentOutOfRangeException>(() => service.Start(0, () => { }));

                var runs = 0;
                service.Start(1, () => Interlocked.Increment(ref runs));
                Assert.True(TestEnvironment.WaitFor(() => runs >= 2, 5));
                service.Stop();
                var stoppedAt = runs;
                Thread.Sleep(1500);
                // One more run may still land after Stop when its tick had already begun.
                Assert.InRange(runs, stoppedAt, stoppedAt + 1);

                // A stop that comes while the action runs is not undone when the action ends.
                var slowRuns = 0;
                using (var running = new ManualResetEventSlim())
                {
                    // The action signals, then sleeps 500 ms, so Stop arrives while it is running;
                    // in the following two seconds no second run may start.
                    service.Start(1, () => { Interlocked.Increment(ref slowRuns); running.Set(); Thread.Sleep(500); });
                    Assert.True(running.Wait(5000));
                    service.Stop();
                    Thread.Sleep(2000);
                    Assert.Equal(1, slowRuns);
                }
            }
        }

        /// <summary>
        /// CombineWith casts its argument, so a Sum can only be combined with another Sum.
        /// </summary>
        private sealed class Sum : ICombinable
        {
            public readonly int Value;
            public Sum(int value) => Value = value;
            public ICombinable CombineWith(ICombinable item) => new Sum(Value + ((Sum)item).Value);
        }

        [Fact]
        public void AggregateTotal_CombinesTheItemsWithTheIdentity_AndLeavesTheItemsAsGiven()
        {
            var aggregate = new QuavoNia.Core.Aggregate.Aggregate(new Sum(0), new System.Collections.Generic.List<ICombinable> { new Sum(2), new Sum(3) });

            // 0 + 2 + 3 = 5, and the second call gives 5 again, so Total neither accumulates into
            // the identity item nor alters Items.
            Assert.Equal(5, ((Sum)aggregate.Total()).Value);
            Assert.Equal(5, ((Sum)aggregate.Total()).Value);
            Assert.Equal(2, aggregate.Items.Count);
        }

        [Fact]
        public void AsyncFunctionsWaitAll_WaitsForTheTaskStillRunning_AfterAnotherOfTheTagEnded()
        {
            var tag = "lib-tag-" + Guid.NewGuid().ToString("N");
            var slowDone = false;
            // Two actions share one tag: one sleeps 1.5 s, the other returns at once. By the time
            // WaitAll is called the quick one has ended, yet WaitAll must still block until the
            // slow one finishes.
            new Action<CancellationToken>[]
            {
                _ => { Thread.Sleep(1500); slowDone = true; },
                _ => { }
            }.RunAsync(tag);
            Thread.Sleep(500);

            tag.WaitAll();

            Assert.True(slowDone);
            // Polled, because the tag's task record may clear only shortly after WaitAll returns.
            Assert.True(TestEnvironment.WaitFor(() => AsyncFunctions.NoTaskRunning(tag), 5));
        }

        [Fact]
        public void ConcurrentProgressLog_FlushesTheEntriesInTheOrderLogged()
        {
            var marker = "lib-progress-" + Guid.NewGuid().ToString("N");
            for (var i = 0; i < 5; i++) (marker + i).LogConcurrentProgress();
            var flushed = new System.Collections.Generic.List<string>();

            // Entries may carry text before the marker, so the comparison starts at the marker,
            // and entries from other tests are skipped.
            ConcurrentProgressLogFunctions.FlushLog(entry => { if (entry.Contains(marker)) flushed.Add(entry.Substring(entry.IndexOf(marker))); });

            Assert.Equal(new[] { marker + 0, marker + 1, marker + 2, marker + 3, marker + 4 }, flushed);
        }

        [Fact]
        public void ResultTry_ReturnsAFailureWithTheMessage_InsteadOfThrowing()
        {
            var failed = ResultFunctions.Try<int>(() => throw new Exception("disk full"));
            // This overload takes a Result-returning function and a format string whose {0}
            // receives the exception message.
            var formatted = ResultFunctions.Try(new Func<Result<int>>(() => throw new Exception("disk full")), "Saving failed: {0}");

            Assert.Equal("disk full", failed.Error);
            Assert.Equal(0, failed.ValueOrDefault());
            Assert.Equal("Saving failed: disk full", formatted.Error);
            Assert.Equal(42, ResultFunctions.Try(() => 42).Value);
        }

        [Fact]
        public void AsyncToolRunAsync_ExceptionFromTheAction_IsLogged()
        {
            var marker = "lib-async-" + Guid.NewGuid().ToString("N");
            // The exception is thrown on a background task and never reaches this caller, so the
            // only evidence is the log.
            AsyncToolFunctions.RunAsync(_ => throw new InvalidOperationException(marker));
            Assert.True(TestEnvironment.WaitFor(() => TestEnvironment.ReadLog().Contains(marker)));
        }
    }
}
