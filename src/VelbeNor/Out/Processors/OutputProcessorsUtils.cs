/*
 * Identifies the running installation by comparing the license's company code with fixed literals.
 * It also adjusts a sequence number according to whether an order row is routed through the
 * corrugator machine group. CompanyCode reads the active license on every access, so each Is
 * method does a fresh lookup. GetJalvovikSequence relies on the private check, which queries
 * production order row routings in the database.
 */
using ERP.Database;
using ERP.Domain;
using ERP.Domain.Components;
using System.Linq;

namespace CyroNor.VelbeNor.Out.Processors
{        
    public static class OutputProcessorsUtils
    {
        /// <summary>
        /// Expression-bodied, so the value is never cached; a null or differently cased code makes
        /// every Is check false, since == compares strings exactly.
        /// </summary>
        public static string CompanyCode => ProductActivator.GetActiveLicenseData<string>("Customer.CompanyCode");
        public static bool IsDORDANIA()
        {
            if (CompanyCode == "DORDANIA")
                return true;
            else
                return false;
        }
        public static bool IsDraderel()
        {
            if (CompanyCode == "DRADEREL")
                return true;
            else
                return false;
        }

        public static bool IsZaldaren()
        {
            if (CompanyCode == "ZALDAREN")
                return true;
            else
                return false;
        }

        public static bool IsSADAASA()
        {
            if (CompanyCode == "ASA")
                return true;
            else
                return false;
        }

        public static bool IsSADASPK()
        {
            if (CompanyCode == "RALVIVEX")
                return true;
            else
                return false;
        }

        public static bool IsSADASPV()
        {
            if (CompanyCode == "SPV")
                return true;
            else
                return false;
        }

        public static bool IsMilalor()
        {
            if (CompanyCode == "MILALOR")
                return true;
            else
                return false;
        }

        public static bool IsObnora()
        {
            if (CompanyCode == "OBNORA")
                return true;
            else
                return false;
        }

        public static bool IsSELSAVIA()
        {
            if (CompanyCode == "SELSAVIA")
                return true;
            else
                return false;
        }

        public static bool IsGalbetix()
        {
            if (CompanyCode == "GALBETIX")
                return true;
            else
                return false;
        }

        private static bool _hasCorrugator(ErpDatabaseContainer dbContainer, string orderNumber, int rowNumber)
        {
            // The corrugator machine group id comes from application settings, so the result
            // depends on that key holding the right id.
            int corrugator = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineGroups:Corrugator");
            // True when any non-deleted routing of the given order row uses a machine in that
            // group.
            return dbContainer.ProductionOrderRowRoutings
                .Any(x => !x.IsDeleted 
                    && x.ProductionOrderRow.Order.DocumentNumber == orderNumber
                    && x.ProductionOrderRow.RowNumber == rowNumber
                    && x.Machine.MachineGroupId == corrugator);
        }

        public static int GetJalvovikSequence(ErpDatabaseContainer dbContainer, string orderNumber, int rowNumber, int sequence)
        {
            // Lowers the sequence by one when the row has no corrugator routing, e.g. 3 becomes 2;
            // with such a routing it is returned unchanged.
            if (_hasCorrugator(dbContainer, orderNumber, rowNumber) == false)
                sequence--;
            return sequence;
        }
    }
}
