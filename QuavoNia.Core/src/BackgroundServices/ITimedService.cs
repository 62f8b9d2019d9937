/*
 * Contract to start an action after a delay in seconds, and to stop it.
 */
using System;

namespace QuavoNia.Core.BackgroundServices
{
    public interface ITimedService
    {
        void Start(int delaySeconds, Action action);

        void Stop();
    }
}
