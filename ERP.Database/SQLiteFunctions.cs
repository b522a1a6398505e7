using System;
using System.Data.SQLite;

namespace ERP.Database
{
    /// <summary>EF6's canonical function DbFunctions.TruncateTime, which the SQLite provider writes as a call to
    /// TruncateTime(x) in its SQL: the date part of a date and time, stored in the connection's date format.</summary>
    [SQLiteFunction(Name = "TruncateTime", Arguments = 1, FuncType = FunctionType.Scalar)]
    public class TruncateTimeFunction : SQLiteFunction
    {
        public override object Invoke(object[] args) {
            if (args[0] is string text) return SQLiteConvert.ToDateTime(text).Date;
            return DBNull.Value;
        }
    }
}
