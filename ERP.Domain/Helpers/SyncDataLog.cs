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

    /// <summary>The log of records to exchange with the plant's scheduling system: what changed, when and by whom.</summary>
    public static class SyncDataLog
    {
        /// <summary>Logs a record (its id, and its parent's) of a kind as changed, or deleted, and saves the context.</summary>
        public static void Write(ErpDatabaseContainer dbContext, DrDataTransferClass dataClass, int recordId, int? parentId, bool isDeleted = false, string user = null) {
            dbContext.SyncDataLogEntries.Add(new SyncDataLogEntry {
                DataClass = (int)dataClass,
                RecordId = recordId,
                ParentId = parentId,
                IsRecordDeleted = isDeleted,
                UserName = user,
                CreatedAt = DateTime.Now
            });
            dbContext.SaveChanges();
        }
    }
}
