/*
 * Exports one trip as an SLO20OC CSV file in the attachment folder, named after the trip's
 * document number. _write writes a BGM row first. For each group of eligible trip rows it then
 * writes an OCT header, an OCDM address row and one OCD row per trip row, and it closes with an
 * END row. The helpers resolve the group's holder deposit, plant or destination in the same
 * priority order, and _getOCD falls back on _getPalletNumber when a row has no unit count.
 */
using CsvHelper;
using CsvHelper.Configuration;
using System;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using ERP.Database;
using ERP.Domain.Utilities.MathExtensions;

namespace CyroNor.Drarotix.SLO20OC
{
    public class SLO20OC
    {
        /// <summary>
        /// Returns the path and the first non-empty deposit code found across the groups, or an
        /// empty string if there is none. When no row passes the filter, the file holds only the
        /// BGM and END rows.
        /// </summary>
        private static async Task<(string, string)> _write(ErpDatabaseContainer dbContext, Trip trip)
        {
            var filePath = System.IO.Path.Combine(DrarotixManager.AttachmentPath, "SLO20OC", trip.DocumentNumber + ".csv");
            var depositCode = string.Empty;

            using (var writer = new System.IO.StreamWriter(filePath))
            {
                using (var csv = new CsvWriter(writer, DrarotixUtils.CsvConfiguration))
                {
                    // Each record type's map is registered just before that type is written, so
                    // CsvHelper applies that type's column indexes; the same pattern repeats
                    // below.
                    csv.Context.RegisterClassMap<BGMMap>();

                    var BGM = new BGM();
                    csv.WriteRecord(BGM);
                    csv.NextRecord();

                    var depositIds = await DrarotixManager.GetDepositIds(dbContext);

                    // Keeps rows that are not deleted and whose deposit is among those
                    // GetDepositIds returns. Grouping on holder deposit, destination and plant
                    // together gives one header block per distinct combination.
                    foreach (var group in trip.TripRows.Where(x => !x.IsDeleted && depositIds.Contains(x.DepositId)).GroupBy(x => new { x.HolderDepositId, x.DestinationId, x.PlantId }))
                    {
                        csv.Context.RegisterClassMap<OCTMap>();

                        // The header and address rows come from the group's first row, so the
                        // deposit behind the deposit code is that row's deposit only.
                        var OCT = _getOCT(dbContext, trip, group.First());
                        csv.WriteRecord(OCT);
                        csv.NextRecord();

                        if (string.IsNullOrEmpty(depositCode))
                        {
                            depositCode = OCT.DepositCode;
                        }

                        csv.Context.RegisterClassMap<OCDMMap>();

                        var OCDM = _getOCDM(dbContext, group.First());
                        csv.WriteRecord(OCDM);
                        csv.NextRecord();

                        csv.Context.RegisterClassMap<OCDMap>();
                        foreach (var row in group.ToList())
                        {
                            var OCD = _getOCD(dbContext, row);
                            csv.WriteRecord(OCD);
                            csv.NextRecord();
                        }
                    }

                    csv.Context.RegisterClassMap<ENDMap>();

                    var END = new END();
                    csv.WriteRecord(END);
                }
            }

            return (filePath, depositCode);
        }


        private static OCT _getOCT(ErpDatabaseContainer dbContext, Trip trip, TripRow tripRow)
        {
            // Reads the "IDDELMA" additional field of the row's deposit. When no matching
            // non-deleted field exists, this is null and the OCT keeps a null deposit code.
            var depositIdDrarotix = dbContext.AdditionalFields.Where(x => x.RecordId == tripRow.DepositId && x.AdditionalFieldDefinition.Name == "IDDELMA" && x.AdditionalFieldDefinition.Table.Name == "Deposits" && !x.IsDeleted).Select(x => x.Value).FirstOrDefault();
            var documentNumber = trip.DocumentNumber;
            // The suffix comes from the holder deposit if one is set, else the plant, else the
            // destination: trip "T100" with holder deposit "D01" gives "T100_D01". First() throws
            // if the referenced record is missing.
            if (!tripRow.HolderDepositId.IsNullOrZero())
            {
                var deposit = dbContext.Deposits.Where(x => x.Id == tripRow.HolderDepositId).First();
                documentNumber += "_" + deposit.Code;
            }
            else if (!tripRow.PlantId.IsNullOrZero())
            {
                var plant = dbContext.Plants.Where(x => x.Id == tripRow.PlantId).First();
                documentNumber += "_" + plant.Code;
            }
            else
            {
                var destination = dbContext.Destinations.Where(x => x.Id == tripRow.DestinationId).First();
                documentNumber += "_" + destination.Code;
            }
            return new OCT(documentNumber, trip.TransportDateTime, depositIdDrarotix);
        }

        private static OCDM _getOCDM(ErpDatabaseContainer dbContext, TripRow tripRow)
        {
            if (!tripRow.HolderDepositId.IsNullOrZero())
            {
                var deposit = dbContext.Deposits.Where(x => x.Id == tripRow.HolderDepositId).First();
                // A deposit has a single description, so the second name column is passed empty. A
                // missing city, province, region or country leaves the matching column null
                // instead of throwing.
                return new OCDM(deposit.Code, deposit.Description, string.Empty, deposit.Address, deposit.Cap, deposit.City?.Name, deposit.City?.Province?.Code, deposit.City?.Province?.Region?.Country?.Code);
            }
            else if (!tripRow.PlantId.IsNullOrZero())
            {
                var plant = dbContext.Plants.Where(x => x.Id == tripRow.PlantId).First();
                return new OCDM(plant.Code, plant.Name1, plant.Name2, plant.Address, plant.Cap, plant.City?.Name, plant.City?.Province?.Code, plant.City?.Province?.Region?.Country?.Code);
            }
            else
            {
                var destination = dbContext.Destinations.Where(x => x.Id == tripRow.DestinationId).First();
                return new OCDM(destination.Code, destination.Name1, destination.Name2, destination.Address, destination.Cap, destination.City?.Name, destination.City?.Province?.Code, destination.City?.Province?.Region?.Country?.Code);
            }
        }

        private static OCD _getOCD(ErpDatabaseContainer dbContext, TripRow tripRow)
        {
            // Uses the sales order row when one is linked, otherwise the production order row; the
            // order number below follows the same choice.
            var product = tripRow.Delivery.SalesOrderRow != null ? tripRow.Delivery.SalesOrderRow.Product : tripRow.Delivery.ProductionOrderRow.Product;
            // Row numbers shift to start at 1 and are padded to at least two digits: row 0 of
            // order "OV5" gives "OV5.01", and row 99 gives "OV5.100".
            var orderNumber = tripRow.Delivery.SalesOrderRow != null ? $"{tripRow.Delivery.SalesOrderRow.Order.DocumentNumber}.{tripRow.Delivery.SalesOrderRow.RowNumber + 1:00}" : $"{tripRow.Delivery.ProductionOrderRow.Order.DocumentNumber}.{tripRow.Delivery.ProductionOrderRow.RowNumber + 1:00}";
            var variant = product.ProductGroup.Code + product.Code;
            // Only products typed "Prodotto Finito" carry the order number as an extra
            // description. "Carta in Bobina" gets package type "BB"; every other type gets "PL".
            var additionalDescription = product.ProductGroup.Material.ProductTypeIdComboBoxItem.Name == "Prodotto Finito" ? orderNumber : "";
            string packageType = product.ProductGroup.Material.ProductTypeIdComboBoxItem.Name == "Carta in Bobina" ? "BB" : "PL";

            // The unit count falls back in steps: first the row's own number, then pallets
            // computed from the shipped quantity, then 999 when both are zero.
            var udcs = tripRow.UdcNumber ?? 0;
            if (MathExtensions.IsNullOrZero(udcs))
            {
                udcs = _getPalletNumber(dbContext, (decimal)tripRow.ShippingQuantity, tripRow.Delivery);
            }
            if (MathExtensions.IsNullOrZero(udcs))
            {
                udcs = 999;
            }
            return new OCD(variant, additionalDescription, packageType, (decimal)tripRow.ShippingQuantity, udcs);
        }

        /// <summary>
        /// Returns 0 when the delivery has no linked order row, when no non-deleted BOM component
        /// exists for the product, or when the routing has no quantity per pallet.
        /// </summary>
        private static int _getPalletNumber(ErpDatabaseContainer dbContext, decimal quantity, Delivery delivery)
        {
            var productId = 0;
            if (!delivery.SalesOrderRowId.IsNullOrZero())
            {
                productId = delivery.SalesOrderRow.ProductId;
            }
            else if (!delivery.ProductionOrderRowId.IsNullOrZero())
            {
                productId = delivery.ProductionOrderRow.ProductId;
            }

            if (!MathExtensions.IsNullOrZero(productId))
            {
                // Takes whichever non-deleted component the query returns first, and loads its
                // routing without change tracking because it is only read.
                var component = dbContext.BomComponents.Include("BomRouting").Where(x => x.ProductId == productId && !x.IsDeleted).AsNoTracking().FirstOrDefault();
                if (component != null)
                {
                    if (component.BomRouting.QuantityPerPallet.IsNullOrZero())
                    {
                        return 0;
                    }
                    // Rounds up so a partial pallet still counts: 1250 units at 500 per pallet
                    // gives 2.5, which becomes 3.
                    return Convert.ToInt32(Math.Ceiling(quantity / (decimal)component.BomRouting.QuantityPerPallet.Value));
                }
                return 0;
            }
            return 0;
        }

        public static async Task<(string, string)> Write(ErpDatabaseContainer dbContext, Trip trip)
        {
            return await _write(dbContext, trip);
        }
    }
}
