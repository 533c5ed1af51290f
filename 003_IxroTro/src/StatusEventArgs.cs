/*
 * Defines three event-argument types, each carrying one settable string: a status text, a log line
 * and SQL DDL. They add no behavior beyond EventArgs.
 */
using System;

namespace IxroTro
{
    class StatusEventArgs : EventArgs
    {
        private string _statusText;
        public string StatusText
        {
            get { return _statusText; }
            set { _statusText = value; }
        }
    }

    class LogEventArgs : EventArgs
    {
        private string _logLine;
        public string LogLine
        {
            get { return _logLine; }
            set { _logLine = value; }
        }
    }


    class DDLEventArgs : EventArgs
    {
        private string _ddl;
        public string SQLDDL
        {
            get { return _ddl; }
            set { _ddl = value; }
        }
    }

}
