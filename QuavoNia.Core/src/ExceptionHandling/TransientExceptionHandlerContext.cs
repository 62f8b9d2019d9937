/*
 * Carries retry delays, a process name and a callback picking each exception's retry mode.
 */
using QuavoNia.Core.Http;
using System;
using System.Collections.Generic;

namespace QuavoNia.Core.ExceptionHandling
{
    public class TransientExceptionHandlerContext
    {
        public IEnumerable<int> DelaysInSeconds;
        public string ProcessName;

        public Func<Exception, ExceptionRetryMode> WhatShouldHappenFunc;
    }
}
