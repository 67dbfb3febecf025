/*
 * Extension methods that run an action under a Monitor lock on any object, bracketed by NZDebug
 * Enter and Leave traces labelled with the given message.
 */
using System;

namespace Valrinor.Base
{
    static class NZLockGuard
    {
        public static void Lock(this object obj, Action action)
        {
            obj.Lock("NZLockGuard", action);
        }

        /// <summary>
        /// If action throws, the lock statement still releases the lock, but the Leave trace is
        /// skipped.
        /// </summary>
        public static void Lock(this object obj, string msg, Action action)
        {
            NZDebug.Enter(msg + " - LockIn");
            lock (obj)
            {
                action();
            }
            NZDebug.Leave(msg + " - LockOut");
        }
    }
}
