/*
 * Hands every caller the same shared cancellation token until Cancel is called. The next request
 * after a cancel starts a fresh source, so one cancel reaches every token issued since the
 * previous cancel.
 */
using System.Threading;

namespace QuavoNia.Core.RunAsync
{
    public static class CancellationTokenFunctions
    {
        private static CancellationToken _cancellationToken;
        private static CancellationTokenSource _cancellationTokenSource;
        private static readonly object Lock = new object();

        public static CancellationToken GetCancellationToken()
        {
            lock (Lock)
            {
                // A null source means no token has been issued yet. A cancelled token is replaced
                // so that new work does not start out already cancelled.
                if (_cancellationTokenSource == null || _cancellationToken.IsCancellationRequested)
                    CreateCancellationToken();

                return _cancellationToken;
            }
        }

        private static void CreateCancellationToken()
        {
            _cancellationTokenSource = new CancellationTokenSource();
            _cancellationToken = _cancellationTokenSource.Token;
        }

        public static void Cancel()
        {
            // Does nothing before the first GetCancellationToken call, or when the source is
            // already cancelled.
            if (_cancellationTokenSource?.IsCancellationRequested != true)
            {
                _cancellationTokenSource?.Cancel();
            }
        }
    }
}
