/*
 * Traces scope entry and exit: the two-argument constructor logs Enter with "Class::Method" text
 * and Dispose logs Leave with the same text, so a using block brackets the call.
 */
using System;
using Valrinor.Base;

namespace Valrinor.Internal
{
    // Tracing
    class Logger : IDisposable
    {
        /// <summary>
        /// Logs nothing on creation, but Dispose still logs Leave with the text "::".
        /// </summary>
        public Logger()
        {
            methodName = "";
            klassName = "";
        }

        public Logger(string _klassName, string _methodName)
        {
            SetDebugData(_klassName, _methodName);
            LogEnter();
        }

        private void SetDebugData(string _klassName, string _methodName)
        {
            klassName = _klassName;
            methodName = _methodName;
        }

        private void LogEnter()
        {
            NZDebug.Enter(string.Format("{0}::{1}", klassName, methodName));
        }

        // Implement IDisposable.
        public void Dispose()
        {
            LogLeave();
        }

        private void LogLeave()
        {
            NZDebug.Leave(string.Format("{0}::{1}", klassName, methodName));
        }

        private string klassName;
        private string methodName;
    }

}
