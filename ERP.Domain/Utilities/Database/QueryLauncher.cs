using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ERP.Database;

namespace ERP.Domain.Utilities.Database
{
    public static class QueryLauncherExtensions
    {
        public static Task<List<Dictionary<string, object>>> QueryLauncher(this ErpDatabaseContainer dbContext, string query) => throw new NotImplementedException("TODO-REAL");

        public static string ToExcel(this List<Dictionary<string, object>> rows, string pathWithoutExtension, bool overwrite) => throw new NotImplementedException("TODO-REAL");
    }
}
