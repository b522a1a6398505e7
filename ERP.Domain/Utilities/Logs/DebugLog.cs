using System;
using System.Diagnostics;

namespace ERP.Domain.Utilities.Logs
{
    public class DebugLog
    {
        public DebugLog(bool isDebugEnabled) {
            IsDebugEnabled = isDebugEnabled;
        }

        public bool IsDebugEnabled { get; set; }
        public Action<int, EventLogEntryType, string, object[]> LogAction { get; set; }
        public int EventId { get; set; }

        public void Info(string format, params object[] args) => throw new NotImplementedException("TODO-REAL");

        public void Debug(string format, params object[] args) => throw new NotImplementedException("TODO-REAL");
    }
}
