/*
 * Chaining helpers: DoAction runs a side effect and returns the same object, while DoFunc returns
 * whatever the function produces.
 */
using System;

namespace QuavoNia.Core.FlowControl
{
    public static class DoActionFunctions
    {
        public static T DoAction<T>(this T obj, Action<T> doAction)
        {
            doAction(obj);
            return obj;
        }

        public static T DoFunc<T>(this T obj, Func<T, T> doFunc) => doFunc(obj);
    }
}
