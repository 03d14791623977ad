using System;
using Beldaria.Utility;
using ProjectSwing;

namespace Beldaria.Threading
{
    /// <summary>
    /// Invokes an action on the main thread
    /// </summary>
    public static class ExtensionMethods
    {
        /// <summary>
        /// Passes the action itself to D.mainThreadDispatcher.Enqueue, while the overloads below
        /// wrap it in a SafeInvoke closure.
        /// </summary>
        public static void EnqeueOnMainThread(this Action action)
        {
            D.mainThreadDispatcher.Enqueue(action);
        }

        /// <summary>
        /// The closure captures param when this is called, so the value handed over is the one at
        /// enqueue time; a reference-type argument can still be changed before the closure runs.
        /// </summary>
        public static void EnqeueOnMainThread<T>(this Action<T> action, T param)
        {
            D.mainThreadDispatcher.Enqueue(() => action.SafeInvoke(param));
        }

        public static void EnqeueOnMainThread<T1, T2>(this Action<T1, T2> action, T1 param1, T2 param2)
        {
            D.mainThreadDispatcher.Enqueue(() => action.SafeInvoke(param1, param2));
        }

        public static void EnqeueOnMainThread<T1, T2, T3>(this Action<T1, T2, T3> action, T1 param1, T2 param2, T3 param3)
        {
            D.mainThreadDispatcher.Enqueue(() => action.SafeInvoke(param1, param2, param3));
        }
    }
}
