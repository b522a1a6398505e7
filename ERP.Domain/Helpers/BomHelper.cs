using System;
using ERP.Database;

namespace ERP.Domain.Helpers
{
    public static class BomHelper
    {
        public static decimal GetRollCutUnitQuantity(BomDetail bomDetail) => throw new NotImplementedException("TODO-REAL");
    }
}
