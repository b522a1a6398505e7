using System;
using System.Runtime.InteropServices;

namespace ERP.Database
{
    /// <summary>The database can't be opened on this machine: System.Data.SQLite.Core ships its native library for x86-64 only.</summary>
    public class DatabaseUnavailableException : Exception
    {
        public DatabaseUnavailableException(Exception inner)
            : base($"The ERP database can't be opened on this machine ({RuntimeInformation.ProcessArchitecture}): SQLite's native library (System.Data.SQLite.Core) loads on x86-64 only.", inner) {
        }
    }
}
