using System;
using ERP.Database;

namespace ERP.Domain.Helpers
{
    /// <summary>The kinds of records exchanged with the plant's scheduling system.</summary>
    public enum DrDataTransferClass
    {
        In,
        Out,
        ProductionOrderRow,
        ProductionOrderRowRoutings
    }

    public static class SyncDataLog
    {
        public static void Write(ErpDatabaseContainer dbContext, DrDataTransferClass dataClass, int recordId, int? parentId, bool isDeleted = false, string user = null) => throw new NotImplementedException("TODO-REAL");
    }
}
