/*
 * Runs the SAP_GetCustomerRisks procedure for one import code, or for every pending customer when
 * no code is given, and records the outcome in CyroNorions history rows. The overload taking a
 * CyroNorion forwards its ImportCode with history creation turned off. A callback then writes the
 * first returned customer id back into that same record. On failure, a history row marked
 * unprocessed is saved when history applies, and the wrapped exception is rethrown.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using ERP.Database;
using ERP.Domain.DatabaseContextManager;
using System.Text.Json;

namespace CyroNor.SAP.Requests.CustomerRisks
{
    public static class Helper
    {
        public static async Task SyncPendingCustomers(CyroNorion cyroNorion)
        {

            // The lambda writes into the caller's own object. It only runs when ImportCode is
            // non-empty, because an empty code still forces the history branch even with
            // createCyroNorionRecord false.
            await SyncPendingCustomers(cyroNorion.ImportCode, false, (id) => { cyroNorion.TableRecordId = id; });
        }

        public static async Task SyncPendingCustomers(string specificCode = null, bool createCyroNorionRecord = true, Action<int> singleCallback = null)
        {
            using (var dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
            {
                try
                {
                    // The procedure returns bare integer customer ids; a null specificCode is
                    // passed through as the single parameter.
                    var customers = await dbContext.Database.SqlQuery<int>(
                        "EXEC SAP_GetCustomerRisks @p0",
                        specificCode
                    ).ToListAsync();


                    //Se non specifico un'azienda, ne forzo la creazione logica dello storico
                    if (string.IsNullOrEmpty(specificCode) | createCyroNorionRecord)
                    {
                        // One successful, already-processed history row is added per returned id,
                        // with an empty error message; an empty result adds nothing, but the save
                        // still runs.
                        foreach (var customer in customers)
                        {
                            dbContext.CyroNorions.Add(
                                new CyroNorion()
                                {
                                    ApplicantUserId = 0,
                                    CyroNorClass = "SAP#CustomerRisks",
                                    TableRecordId = customer,
                                    Read = true,
                                    Processed = true,
                                    ErrorMessage = string.Empty
                                }
                            );
                        }
                        await dbContext.SaveChangesAsync();
                    }
                    else
                    {
                        if (singleCallback != null)
                        {
                            // FirstOrDefault yields 0 when the procedure returned no ids, so the
                            // callback then stores 0 as the record id.
                            singleCallback(customers.FirstOrDefault());
                        }
                    }
                }
                catch (Exception e)
                {
                    // Built before the history row so its exception list can be serialised into
                    // ErrorMessage; the same object is thrown at the end.
                    var sapException = new SAPExceptions("Error on reading SAP_GetCustomerRisks", e.Message);
                    //Se non specifico un'azienda, ne forzo la creazione logica dello storico
                    if (string.IsNullOrEmpty(specificCode) | createCyroNorionRecord)
                    {
                        // TableRecordId -1 together with Processed false marks the failed run.
                        // ImportCode keeps the requested code (null for a full run), and
                        // ErrorMessage holds a JSON array of Title/SolmelioMessage pairs.
                        dbContext.CyroNorions.Add(
                            new CyroNorion()
                            {
                                ApplicantUserId = 0,
                                CyroNorClass = "SAP#CustomerRisks",
                                TableRecordId = -1,
                                Read = true,
                                Processed = false,
                                ImportCode = specificCode,
                                ErrorMessage = JsonSerializer.Serialize(sapException.Exceptions.Select(x => new { x.Title, x.SolmelioMessage }))
                            }
                        );

                        await dbContext.SaveChangesAsync();
                    }
                    // Rethrown whether or not a history row was written, so the caller still sees
                    // the failure.
                    throw sapException;
                }
            }
        }
    }
}
