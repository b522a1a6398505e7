using System;
using System.Diagnostics;

namespace ERP.Domain.Utilities.Logs
{
    /// <summary>A log that hands its lines (a format and its arguments) to the caller's LogAction with its EventId:
    /// info lines always, debug lines only while IsDebugEnabled. Without a LogAction nothing is written.</summary>
    public class DebugLog
    {
        public DebugLog(bool isDebugEnabled) {
            IsDebugEnabled = isDebugEnabled;
        }

        public bool IsDebugEnabled { get; set; }
        public Action<int, EventLogEntryType, string, object[]> LogAction { get; set; }
        public int EventId { get; set; }

        public void Info(string format, params object[] args) => LogAction?.Invoke(EventId, EventLogEntryType.Information, format, args);

        public void Debug(string format, params object[] args) {
            if (IsDebugEnabled) LogAction?.Invoke(EventId, EventLogEntryType.Information, format, args);
        }
    }
}
