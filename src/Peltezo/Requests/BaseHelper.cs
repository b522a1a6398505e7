/*
 * Links ERP record ids to external GUIDs stored as additional-field rows named "PeltezoGuid",
 * scoped by table name, and turns ERP codes into the values the external side expects. StoreGuid
 * writes the link and creates the field definition the first time a table needs one. GetGuidFromId
 * and GetIdFromGuid read the link in either direction, each on a context it opens and disposes on
 * the selected connection string. GetBusinessUnit derives a unit label from that same connection
 * string, and GetPKGSku uses it to decide whether a product's group code is replaced by a fixed
 * SKU.
 */
using ERP.Database;
using ERP.Domain;
using ERP.Domain.Utilities.MathExtensions;
using MongoDB.Driver;
using MongoDB.Driver.Core.Configuration;
using Renci.SshNet;
using Renci.SshNet.Sftp;
using SpreadsheetLight;
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using ZetaLongPaths;

namespace CyroNor.Peltezo.Requests
{
    /// <summary>
    /// Keeps the service's record GUIDs in ERP extra fields named "PeltezoGuid", one per record and
    /// table, so each lookup opens its own context on the selected connection string.
    /// </summary>
    public static class BaseHelper
    {

        /// <summary>
        /// Upserts the GUID for one record. A live field row for this table and record is updated
        /// in place; otherwise a new row is added. When the table has no live "PeltezoGuid"
        /// definition yet, one is built and saved in the same call.
        /// </summary>
        public static void StoreGuid(int Id, string guid, string tableName)
        {
            using (var dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                // Deleted rows are ignored, so a record whose earlier link was soft-deleted gets a
                // fresh row rather than reviving the old one.
                var externalAdditionalFieldBefore = dbContext.AdditionalFields.Where(x => x.AdditionalFieldDefinition.Name == "PeltezoGuid" && x.AdditionalFieldDefinition.Table.Name == tableName && !x.IsDeleted && x.RecordId == Id).FirstOrDefault();
                if (externalAdditionalFieldBefore == null)
                {
                    var additionalFieldDefinition = dbContext.AdditionalFieldDefinitions.Where(x => x.Name == "PeltezoGuid" && x.Table.Name == tableName && !x.IsDeleted).FirstOrDefault();
                    if (additionalFieldDefinition == null)
                    {
                        // FirstOrDefault yields 0 when no table has this name.
                        int tableId = dbContext.Tables.Where(x => x.Name == tableName).Select(x => x.Id).FirstOrDefault();
                        // Places the new definition after the table's highest live sequence. With
                        // no definitions, DefaultIfEmpty(-1) makes it 0; with sequences 0, 1 and 4
                        // it becomes 5.
                        int sequence = dbContext.AdditionalFieldDefinitions.Where(x => x.Table.Name == tableName && !x.IsDeleted).Select(x => x.Sequence).DefaultIfEmpty(-1).Max() + 1;
                        additionalFieldDefinition = new AdditionalFieldDefinition
                        {
                            TableId = tableId,
                            Name = "PeltezoGuid",
                            Description = "PeltezoGuid",
                            FieldType = "nvarchar(200)",
                            Sequence = sequence,
                            ShouldSync = false
                        };
                    }
                    externalAdditionalFieldBefore = new AdditionalField
                    {
                        RecordId = Id,
                        Value = guid,
                    };
                    // A freshly built definition has not been saved and has Id 0. It is attached
                    // through the navigation property so the context inserts it together with the
                    // field row, while an existing definition with a nonzero Id is linked by its
                    // key.
                    if (MathExtensions.IsNullOrZero(additionalFieldDefinition.Id) == false)
                        externalAdditionalFieldBefore.AdditionalFieldDefinitionId = additionalFieldDefinition.Id;
                    else
                        externalAdditionalFieldBefore.AdditionalFieldDefinition = additionalFieldDefinition;

                    dbContext.AdditionalFields.Add(externalAdditionalFieldBefore);
                }
                // Runs for both new and existing rows; for an existing row this overwrites the
                // stored GUID.
                externalAdditionalFieldBefore.Value = guid;
                // One SaveChanges commits the new definition, the new row or the update together.
                dbContext.SaveChanges();
            }
        }

        /// <summary>
        /// Returns null both when no live row matches and when the stored value is an empty string.
        /// </summary>
        public static async Task<string> GetGuidFromId(int id, string tableName)
        {
            using (var dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                var guid = await dbContext.AdditionalFields.Where(x => x.AdditionalFieldDefinition.Name == "PeltezoGuid" && x.AdditionalFieldDefinition.Table.Name == tableName && !x.IsDeleted && x.RecordId == id).Select(x => x.Value).FirstOrDefaultAsync();
                if (!string.IsNullOrEmpty(guid))
                    return guid;

                return null;
            }
        }


        /// <summary>
        /// Reverse lookup by stored value. FirstOrDefaultAsync yields 0 for an int when nothing
        /// matches, so 0 means no linked record. If several records hold the same GUID, whichever
        /// row the query returns first wins.
        /// </summary>
        public static async Task<int> GetIdFromGuid(string guid, string tableName)
        {
            using (var dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                var recordId = await dbContext.AdditionalFields.Where(x => x.AdditionalFieldDefinition.Name == "PeltezoGuid" && x.AdditionalFieldDefinition.Table.Name == tableName && !x.IsDeleted && x.Value == guid).Select(x => x.RecordId).FirstOrDefaultAsync();
                if (!MathExtensions.IsNullOrZero(recordId))
                    return recordId;

                return 0;
            }
        }
        /// <summary>
        /// The order matters because the check is by substring: a connection string containing
        /// "Jalvovik_LPZ" but neither earlier name falls to the third check. Anything unmatched is
        /// treated as "Corrugado".
        /// </summary>
        public static string GetBusinessUnit()
        {
            if (DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString.Contains("Jalvovik_LPSA"))
                return "Packaging";
            if (DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString.Contains("Jalvovik_LPCH"))
                return "Bolsas y Sacos";
            if (DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString.Contains("Jalvovik_LPZ"))
                return "Corrugado";

            return "Corrugado";
        }

        /// <summary>
        /// Matches the external unit code exactly and case-sensitively, so "kg" or a null code
        /// falls to the default branch and throws.
        /// </summary>
        public static string GetMeasureUnitGuid(string externalCode)
        {
            switch (externalCode)
            {
                case "KG":
                    return "93bd644c-39fc-4a91-9868-b82f90dfd783";
                case "LT":
                    return "0fe8446d-fb11-47e3-8452-31111dffecd3";
                case "PZ":
                    return "932225f7-1762-4227-99b7-22db15486680";
                // "N" returns the same GUID as "PZ", so both codes resolve to one unit.
                case "N":
                    return "932225f7-1762-4227-99b7-22db15486680";
                case "M2":
                    return "a01c2f28-5e63-4b29-a794-3058acbacd01";
                case "M3":
                    return "be07aab7-34d4-429e-9b44-b2112e3c1aca";
                case "MIN":
                    return "9259db3c-aca2-4692-bf52-09a5ca57f8c7";
                case "BOB":
                    return "41f073b5-b4a0-4d52-9b1e-e8440363a2eb";
                case "JG":
                    return "e3dedbad-8a14-42eb-a04a-7633453d3a5f";
                case "PR":
                    return "4e71bc88-3596-4c07-a14d-063681c8f8e4";
                case "M":
                    return "fe99f0d2-e625-4921-92df-779c9b390bb3";
                case "RL":
                    return "1a89af90-046b-4686-82dd-2850654fd93c";
                case "PC":
                    return "196926d8-c1ee-4149-b128-d9833fc3062b";
                case "ML":
                    return "740aa7ef-d90f-4c9b-b08f-351420dc9914";
                case "CJ":
                    return "534959c9-f98e-48a2-85dc-54c40812b3f1";
                case "LB":
                    return "cca2bc3e-ae31-41bd-b24e-3cbe83b72759";
                // The thrown PeltezoExceptions carries a single entry titled "MeasureUnits" whose
                // message names the unmapped code.
                default:
                    throw new PeltezoExceptions("MeasureUnits", externalCode + " not mapped");                    
            }
        }

        /// <summary>
        /// Chooses the SKU sent for a product. Products without a group keep their trimmed code. In
        /// the Packaging unit, known group codes collapse into shared SKUs whatever the product
        /// code: group "TI" gives "PKG-TINTA".
        /// </summary>
        public static string GetPKGSku(ERP.Database.Product product)
        {
            if (product.ProductGroup == null)
            {
                return product.Code.Trim();
            }
            // GetBusinessUnit reads the selected connection string on each call, so the branch
            // follows whichever database is currently selected.
            if (GetBusinessUnit() == "Packaging")
            {
                switch (product.ProductGroup.Code)
                {
                    case "PLACA":
                        return "PKG-PLACAS";
                    case "MT":
                        return "PKG-MATERIALES";
                    case "BA":
                        return "PKG-BARNIZ";
                    case "TI":
                        return "PKG-TINTA";
                    case "AD":
                        return "PKG-ADH";
                    case "IN":
                        return "PKG-INSUMOS";
                    case "IS":
                        return "PKG-INSER";
                    case "EM":
                        return "PKG-EMBALAJE";
                    default:
                        // Groups not listed here fall back to the trimmed product code even in
                        // Packaging.
                        return product.Code.Trim();
                }
            }
            else
            {
                // Outside Packaging the code is returned as stored, without trimming.
                return product.Code;
            }
        }
    }
}
