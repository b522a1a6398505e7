/*
 * Finds or creates a live measure unit by code and returns its id, saving in a short-lived
 * context. The code also fills ExternalCode and Description, and the type is reset to the default
 * on every call. The SAP row helpers call this for main and alternative units.
 */
using CyroNor.SAP.Objects.Clients;
using CyroNor.SAP.Objects.PaymentMethods;
using ERP.Database;
using ERP.Domain.DatabaseContextManager;
using Infralution.Localization.Wpf;
using Infralution.Localization.Wpf.Properties;
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

namespace CyroNor.SAP.Requests.MeasureUnits
{
    public static class Helper
    {
        public static async Task<int> CreateOrUpdate(string code)
        {
            return await _createOrUpdate(code);
        }

        private static async Task<int> _createOrUpdate(string code)
        {
            using (var dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
            {
                // Soft-deleted units are ignored; there is no check on the code, so whatever is
                // passed, empty included, is looked up and stored.
                MeasureUnit measureUnit = await dbContext.MeasureUnits.Where(
                    x => x.Code == code && !x.IsDeleted
                ).FirstOrDefaultAsync();

                if (measureUnit == null)
                {
                    measureUnit = new MeasureUnit();
                }

                measureUnit.Code = code;
                measureUnit.ExternalCode = code;
                measureUnit.Description = code;
                // Applied to existing units too, so a unit of another type found by this code is
                // switched back to the default type.
                measureUnit.Type = MeasureUnitType._default;

                // Only a newly constructed unit is detached, so only it is added; a loaded unit is
                // already tracked and simply updated.
                if (dbContext.Entry(measureUnit).State == System.Data.Entity.EntityState.Detached)
                    dbContext.MeasureUnits.Add(measureUnit);

                await BaseHelper.SaveChanges(dbContext);

                // Read after the save, so a new unit returns the key produced by that save.
                return measureUnit.Id;
            }
        }
    }
}
