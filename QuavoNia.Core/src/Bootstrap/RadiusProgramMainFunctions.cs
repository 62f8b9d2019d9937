/*
 * Runs a program's startup sequence inside one try block: the bootstrap, then the optional
 * afterBootstrapAction, then mainAction. Any exception from these steps is logged first, then
 * handed to onExceptionAction, or rethrown when no handler is given. onFinallyAction runs in every
 * case, followed by an optional wait for Enter on the console.
 */
using System;
using System.Diagnostics;
using QuavoNia.Core.DataAccess;
using QuavoNia.Core.FiniteStateMachine;
using QuavoNia.Core.Logging;
using QuavoNia.Core.Tools;

namespace QuavoNia.Core.Bootstrap
{
    public static class RadiusProgramMainFunctions
    {
        public enum FinallyPause
        {
            Yes,
            No,
            IfDebuggerAttached
        }

        public static void ProgramMain(string logName, Action afterBootstrapAction, Action mainAction, Action<Exception> onExceptionAction, Action onFinallyAction, FinallyPause finallyPause = FinallyPause.No)
        {
            try
            {
                RadiusBootstrapFunctions.Bootstrap();

                afterBootstrapAction?.Invoke();

                mainAction();
            }
            catch (Exception exception)
            {
                exception.LogException();

                // The bare throw keeps the original stack trace, and the finally block still runs
                // before the exception propagates.
                if (onExceptionAction != null)
                    onExceptionAction.Invoke(exception);
                else
                    throw;
            }
            finally
            {
                onFinallyAction?.Invoke();

                if (finallyPause == FinallyPause.Yes || (finallyPause == FinallyPause.IfDebuggerAttached && Debugger.IsAttached))
                {
                    Console.WriteLine();
                    Console.WriteLine();
                    Console.WriteLine("Press Enter");
                    Console.ReadLine();
                }
            }
        }
    }
}
