using System;
using Valrinor.Base;

namespace Valrinor.Internal
{
    internal class Logger : IDisposable
    {
        private string klassName;
        private string methodName;

        public Logger()
        {
            methodName = "";
            klassName = "";
        }

        public Logger(string _klassName, string _methodName)
        {
            this.SetDebugData(_klassName, _methodName);
            LogEnter();
        }

        public void Dispose()
        {
            LogLeave();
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

        private void LogLeave()
        {
            NZDebug.Leave(string.Format("{0}::{1}", klassName, methodName));
        }
    }

    internal class Uri
    {
        string build()
        {
            string packageName = "";
            string gameId = "";
            return string.Format("{0}://{1}.{2}", scheme, packageName, gameId);
        }

        private static readonly string scheme = "NZSDK";
    }
}
