using System;
using System.Data.SQLite;

namespace ERP.Database
{
    /// <summary>CHARINDEX(find, text), which the SQLite provider writes for string Contains, StartsWith and IndexOf in
    /// LINQ: the 1-based position of find in text, 0 when it is not there, NULL when either is NULL.</summary>
    [SQLiteFunction(Name = "CHARINDEX", Arguments = 2, FuncType = FunctionType.Scalar)]
    public class CharIndexFunction : SQLiteFunction
    {
        public override object Invoke(object[] args) {
            if (args[0] is DBNull || args[1] is DBNull) return DBNull.Value;
            return Convert.ToString(args[1]).IndexOf(Convert.ToString(args[0]), StringComparison.Ordinal) + 1;
        }
    }
}
