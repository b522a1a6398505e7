using System;

namespace ERP.Domain.Helpers
{
    public static class Utility
    {
        public static string BuildSscc(int id, bool withCheckDigit = true) => throw new NotImplementedException("TODO-REAL");
    }
}
