/*
 * A command-line runner for the ERP's interface jobs: Main loads the connection strings, then
 * either runs the job named by its first argument or, with no arguments, builds the estimate of
 * one fixed multi-BOM. RunJob switches on the job name, parses the remaining positional arguments
 * and calls that interface's manager, turning async calls into blocking ones with
 * AsyncHelpers.RunSync. Many jobs go through a small wrapper (Sap, RunPeltezo, RunStaging,
 * RunPlant, RunExport) that turns the interface's reported errors into lines on standard error and
 * an exit code. RunJob's 0, 1 or 2 becomes the process exit code, and JobNames is printed only for
 * an unknown name.
 */
using CyroNor.Kodak.Requests;
using CyroNor.SOLNONEX.Requests;
using CyroNor.PMOne;
using CyroNor.XPORT.TripWeightMeasurement;
using ERP.Database;
using ERP.Domain;
using ERP.Domain.Estimates;
using ERP.Domain.Utilities.MathExtensions;
using System.Data.Entity;
using System;
using System.Linq;

namespace CyroNor
{
    class Program
    {
        /// <summary>With no argument: the estimate of multi-BOM 82. Otherwise the first argument names a job and
        /// the rest are its arguments.</summary>
        static void Main(string[] args) {
            try {
                // Every context below is opened on SelectedConnectionString, so the connection
                // strings must be loaded before anything else runs.
                DatabaseContextManager.InitConnectionsStrings();
                if (args.Length > 0) {
                    // The job's 0, 1 or 2 becomes the process exit code, and returning here skips
                    // the estimate run.
                    Environment.ExitCode = RunJob(args[0], args.Skip(1).ToArray());
                    return;
                }

                DatabaseContextManager.InitConnectionsStrings();
                using ErpDatabaseContainer dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString);
                // Include loads the BOM's components with it; First throws when no multi-BOM has
                // that id, which lands in the generic catch below and exits with 1.
                var bom = dbContext.MultiBoms.Where(x => x.Id == 82).Include(x => x.MultiBomComponents).First();
                MultiEstimateHub estimateHub = new MultiEstimateHub(bom);
                // Initialize runs to completion before the lot is added; both are blocked on in
                // turn, so the estimate is finished when Main returns.
                AsyncHelpers.RunSync(() => estimateHub.Initialize());
                AsyncHelpers.RunSync(() => estimateHub.AddLotAsync(5000));
            }
            catch (DatabaseUnavailableException e) {
                // This exception prints only its own message, without the chain of causes the
                // generic handler prints.
                Console.Error.WriteLine(e.Message);
                Environment.ExitCode = 1;
            }
            catch (Exception e) {
                // What a job throws and nothing in it catches: its message with its causes, and exit code 1.
                PrintCauses(e);
                Environment.ExitCode = 1;
            }
        }

        /// <summary>The jobs the start runs, by name.</summary>
        static readonly string[] JobNames = {
            "Request",
            "PMOne.ImportRolls",
            "Odoo.GetOrders", "XPORT.TripWeight", "ZENRORIX.SendInks", "ZENRORIX.InkStatus", "IF_PRESSA.Write", "IF_PRESSA.GetWritings",
            "IF_PRESSA.GetReadings", "IxdeRa.Write", "IxdeRa.Exists", "IxdeRa.WriteOut", "Rolls.Parse",
            "DolarApi",
            "BcpGovPy",
            "GoogleMaps.GetHTML",
            "GoogleMaps.Geocode",
            "Arxivar.SendDocument",
            "Arxivar.SendDocuments",
            "TALLARIA.SendQualityDocument",
            "Ellarix.Product",
            "Ellarix.DispatchOrder",
            "DM7.SendInbound",
            "DM7.SendPurchaseOrder",
            "DM7.UpdateDocument",
            "DM7.GetInvoiceId",
            "Webord.SendPurchaseOrder",
            "Webord.SendDdt",
            "Webord.ImportInbound",
            "Webord.GetInbounds",
            "Webord.GetOrders",
            "Webord.GetAIOrders",
            "Renmevia.ImportInbounds",
            "Renmevia.SendEmail",
            "CydaVan.ImportInbounds",
            "CydaVan.SendEmail",
            "ApiSAP.Authenticate", "ApiSAP.GetCustomer", "ApiSAP.GetCustomers", "ApiSAP.GetSupplier", "ApiSAP.GetSuppliers",
            "ApiSAP.StoreCustomerRiskInfos", "ApiSAP.StoreBulkCustomerRiskInfos", "ApiSAP.CreateOrUpdateProduct",
            "ApiSAP.CreateOrUpdateDispatchOrder", "ApiSAP.CreateOrUpdateInvoice", "ApiSAP.CreateOrUpdateCreditNote", "ApiSAP.StoreCreditNotes",
            "ApiSAP.SetStandardSalesCostPerUnit", "ApiSAP.SendStandardSalesCostPerUnit", "ApiSAP.SetProductionOrderRowStandardCostPerUnit",
            "Drarotix.SendTransfer", "Drarotix.SendTripPlanning", "Drarotix.GetShipments", "Evrarex.SendTransfer", "Evrarex.SendTripPlanning",
            "TOSCA.Send", "ZenneRia.SendOutbounds", "InkInbound.ImportInbounds",
            "Pelvinex.Upload", "Pelvinex.Download", "Pelvinex.CustomersDestinations", "BRANOLIX.Upload", "WELTEZO.DownloadAndParseOrders", "WELTEZO.DownloadFiles",
            "JaldaLix.LoadPallets",
            "Peltezo.Customer", "Peltezo.CustomerStatus", "Peltezo.CustomerDue", "Peltezo.Supplier", "Peltezo.Product", "Peltezo.ProductValue",
            "Peltezo.PurchaseOrder", "Peltezo.ImportInbounds", "Peltezo.ConfirmInbound", "Peltezo.DispatchOrder", "Peltezo.DispatchOrderReturns",
            "Peltezo.WareHouseTransferOrder", "Peltezo.GenericIngress", "Peltezo.GenericEgress", "Peltezo.ConsumeEgress", "Peltezo.ScrapIngress",
            "Peltezo.SpecialOrder", "Peltezo.Stock", "Peltezo.ProductionOrderRow",
            "SAP.Customers", "SAP.CustomerRisks", "SAP.Suppliers", "SAP.Products", "SAP.WriteProduct", "SAP.PurchaseOrders",
            "SAP.InboundProductTransactions", "SAP.Invoices", "SAP.ProductTransactions",
            "SOLNONEX.Customers", "SOLNONEX.Suppliers", "SOLNONEX.ProductTransactions", "Esolver.ProductTransaction",
            "Salesforce.WriteCustomer", "Salesforce.ReadCustomers", "Salesforce.WriteQuote", "Salesforce.WriteOrder", "Salesforce.ReadQuotes",
            "Kodak.ExportCustomers", "Kodak.ExportCustomer", "RalviVex.SendOutbounds", "Lordarix.SendOutbounds", "Melmetec.SendOutbounds", "Melmetec.SendInvoices",
            "VelbeNor.Process", "PcTopp.Process", "VelbeNor.Input", "VelbeNor.InputText", "PcTopp.CreateFile",
        };

        /// <summary>Runs one job: 0 when it succeeded, 1 when it failed, 2 for an unknown job.</summary>
        static int RunJob(string job, string[] args) {
            // Arguments are positional and read by index: a missing one throws
            // IndexOutOfRangeException and a malformed number FormatException, and where nothing
            // in the case catches that, it reaches Main's generic handler, which prints it and
            // sets exit code 1.
            switch (job) {
                case "Request": {
                    // Request <userId> <class> <request> <recordId> [note]
                    using ErpDatabaseContainer dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString);
                    // Counting before and after is how the job learns whether the request was
                    // queued, since Request returns nothing; e.g. 120 rows before and 121 after
                    // means queued, and the highest Id in the set is printed.
                    int before = dbContext.CyroNorions.Count();
                    // A fifth argument selects the overload that takes the joined "class#request"
                    // form and stores the note; with four, the class-and-request overload joins
                    // them itself and stores no note.
                    if (args.Length > 4) {
                        CyroNorivityHelper.Request(dbContext, int.Parse(args[0]), args[1] + "#" + args[2], int.Parse(args[3]), args[4]);
                    }
                    else {
                        CyroNorivityHelper.Request(dbContext, int.Parse(args[0]), args[1], args[2], int.Parse(args[3]));
                    }
                    bool queued = dbContext.CyroNorions.Count() > before;
                    Console.WriteLine(queued ? $"Request queued: {dbContext.CyroNorions.Max(x => x.Id)}" : "Request refused");
                    // A refused request (unknown class, request not accepted by its helper, or
                    // empty text) adds no row and exits with 1.
                    return queued ? 0 : 1;
                }
                case "PMOne.ImportRolls":
                    // Roll source "0" runs TestPMOne and exits 0 unless it throws, whatever the
                    // import answers; any other number exits by ImportRolls' bool, 0 for true and
                    // 1 for false.
                    if (args[0] == "0") {
                        TestPMOne();
                    }
                    else {
                        return AsyncHelpers.RunSync(() => PMOneManager.ImportRolls(int.Parse(args[0]))) ? 0 : 1;
                    }
                    return 0;
                case "Odoo.GetOrders":
                    AsyncHelpers.RunSync(() => Odoo.OdooManager.GetOrders());
                    Console.WriteLine("Order requests read");
                    return 0;
                case "XPORT.TripWeight":
                    using (var dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString)) {
                        int tripId = int.Parse(args[0]);
                        // GetTripWeight answers an empty text on success and a message otherwise;
                        // only the exact second argument "gross" weighs gross, and any other text
                        // records the tare.
                        string error = AsyncHelpers.RunSync(() => XPORT.XPORTManager.GetTripWeight(tripId, dbContext, args[1] == "gross"));
                        if (error.Length > 0) {
                            Console.Error.WriteLine(error);
                            return 1;
                        }
                        // Find returns the trip already tracked by this context, so it shows the
                        // weight just set and saved by GetTripWeight, including the net recomputed
                        // from it.
                        var trip = dbContext.Trips.Find(tripId);
                        // FormattableString.Invariant prints the decimals with a point whatever
                        // the machine's culture.
                        Console.WriteLine(FormattableString.Invariant($"Trip {tripId}: gross {trip.GrossWeight}, tare {trip.TareWeight}, net {trip.NetWeight}"));
                        return 0;
                    }
                case "ZENRORIX.SendInks":
                    return RunPlant(() => {
                        AsyncHelpers.RunSync(() => ZENRORIX.Requests.OrderExchange.Helper.SendToZENRORIX(int.Parse(args[0])));
                        Console.WriteLine("Inks sent");
                    });
                case "ZENRORIX.InkStatus":
                    return RunPlant(() => {
                        // Each status prints as document, ink code and status, followed by their
                        // count.
                        var statuses = ZENRORIX.Requests.OrderReturns.Helper.GetZENRORIX_InkStatus(int.Parse(args[0]));
                        statuses.ForEach(x => Console.WriteLine($"{x.DocumentNumber} {x.InkCode} {x.Status}"));
                        Console.WriteLine($"{statuses.Count} ink statuses");
                    });
                case "IF_PRESSA.Write":
                    // The SCRITTURA values in column order: three flags, then four numbers.
                    return RunPlant(() => Console.WriteLine(IF_PRESSA.IF_PRESSAManager.Write(new IF_PRESSA.IF_PRESSA_SCRITTURA {
                        AbilitazioneMarciaDaEsterno = bool.Parse(args[0]),
                        AbilitazioneStopDaEsterno = bool.Parse(args[1]),
                        WatchdogReceive = bool.Parse(args[2]),
                        P3_PS_STRETTOIO1 = int.Parse(args[3]),
                        P3_PS_STRETTOIO2 = int.Parse(args[4]),
                        P3_LUNGH_BALLA = int.Parse(args[5]),
                        P3_GIRI_ANNOD = int.Parse(args[6])
                    }) ? "Written" : "Not written"));
                case "IF_PRESSA.GetWritings":
                    return RunPlant(() => {
                        var writing = AsyncHelpers.RunSync(() => IF_PRESSA.IF_PRESSAManager.GetWritings());
                        // A null writing prints "No writing" and still exits 0; otherwise the
                        // seven values print in the same order Write takes them.
                        Console.WriteLine(writing == null ? "No writing" : $"{writing.AbilitazioneMarciaDaEsterno} {writing.AbilitazioneStopDaEsterno} {writing.WatchdogReceive} {writing.P3_PS_STRETTOIO1} {writing.P3_PS_STRETTOIO2} {writing.P3_LUNGH_BALLA} {writing.P3_GIRI_ANNOD}");
                    });
                case "IF_PRESSA.GetReadings":
                    // Optional: from and to (a date and time each, "-" for none) and the most rows to read.
                    return RunPlant(() => {
                        // date(i) yields null for an absent or "-" argument and parses anything
                        // else invariantly, so the start can be left open while an end is given;
                        // without a third argument 0 is passed as the row count.
                        Func<int, DateTime?> date = i => args.Length > i && args[i] != "-" ? DateTime.Parse(args[i], System.Globalization.CultureInfo.InvariantCulture) : null;
                        var readings = AsyncHelpers.RunSync(() => IF_PRESSA.IF_PRESSAManager.GetReadings(date(0), date(1), args.Length > 2 ? int.Parse(args[2]) : 0));
                        readings.ForEach(x => Console.WriteLine(FormattableString.Invariant($"{x.Timestamp:yyyy-MM-dd HH:mm:ss} {x.Nome_programma}: {x.BalleTotali} bales")));
                        Console.WriteLine($"{readings.Count} readings");
                    });
                case "IxdeRa.Write":
                    // 001: product transaction row ids; 150: sales order row ids (comma-separated).
                    return RunPlant(() => {
                        // The second argument's ids are split on commas; any record type other
                        // than "001" is written as 150, each id wrapped in a bare SalesOrderRow
                        // that carries only its Id.
                        var ids = args[1].Split(',').Select(int.Parse).ToList();
                        AsyncHelpers.RunSync(() => args[0] == "001"
                            ? IxdeRa.IxdeRaManager.Write_IN_Table(IxdeRa.RecordTypes._001, ids)
                            : IxdeRa.IxdeRaManager.Write_IN_Table(IxdeRa.RecordTypes._150, ids.Select(x => new SalesOrderRow { Id = x }).ToList()));
                        Console.WriteLine("Records written");
                    });
                case "IxdeRa.Exists":
                    // The record's two key fields: Field1 and Field6 for 001, Field1 and Field2 for 150.
                    return RunPlant(() => Console.WriteLine(AsyncHelpers.RunSync(() => args[0] == "001"
                        ? IxdeRa.IxdeRaManager.Exists_IN_Table(IxdeRa.RecordTypes._001, new IxdeRa.IN_Table { Field1 = args[1], Field6 = args[2] })
                        : IxdeRa.IxdeRaManager.Exists_IN_Table(IxdeRa.RecordTypes._150, new IxdeRa.IN_Table { Field1 = args[1], Field2 = args[2] }))));
                case "IxdeRa.WriteOut":
                    // Every argument is handed to Write_OUT_Table unchanged.
                    return RunPlant(() => Console.WriteLine(IxdeRa.IxdeRaManager.Write_OUT_Table(args) ? "Written" : "Not written"));
                case "Rolls.Parse":
                    using (var dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString)) {
                        // Parse hands back the pallet and the decoded roll fields through out
                        // parameters; a null pallet means it failed, with the reason in error.
                        var pallet = UniversalRollInformations.UniversalRollInformations.Parse(dbContext, args[0], args[1], out string supplierCode,
                            out string paperCode, out int grammage, out int height, out int weight, out int linearMeters, out string error);
                        if (pallet == null) {
                            Console.Error.WriteLine(error);
                            return 1;
                        }
                        Console.WriteLine($"Roll {pallet.Sscc}: product {pallet.ProductId}, paper {paperCode} {grammage} g/m2 {height} mm, {pallet.Quantity} kg, {pallet.LinearMeters} m, supplier {supplierCode}");
                        return 0;
                    }
                case "DolarApi": {
                    // The job exits by UpdateUSDConvertion's bool: 0 when updated, 1 when not.
                    bool updated = AsyncHelpers.RunSync(() => DolarApi.DolarApiManager.UpdateUSDConvertion());
                    Console.WriteLine(updated ? "Dollar rates updated" : "Dollar rates not updated");
                    return updated ? 0 : 1;
                }
                case "BcpGovPy": {
                    // Same shape as DolarApi, with UpdatePyConvertion's bool deciding the exit
                    // code.
                    bool updated = AsyncHelpers.RunSync(() => BcpGovPy.BcpGovPyManager.UpdatePyConvertion());
                    Console.WriteLine(updated ? "Dollar rate updated" : "Dollar rate not updated");
                    return updated ? 0 : 1;
                }
                case "GoogleMaps.GetHTML":
                    Console.WriteLine(GoogleMaps.GoogleMapsWrapper.GetHTML());
                    return 0;
                case "GoogleMaps.Geocode": {
                    // The first argument is the address text; a null location exits 1, otherwise
                    // latitude and longitude print with invariant decimal points.
                    var location = AsyncHelpers.RunSync(() => GoogleMaps.GoogleMapsWrapper.GetLocationFrom(args[0]));
                    if (location == null) {
                        Console.Error.WriteLine($"No location found for '{args[0]}'");
                        return 1;
                    }
                    Console.WriteLine(FormattableString.Invariant($"{location.lat} {location.lng}"));
                    return 0;
                }
                case "Arxivar.SendDocument": {
                    // A null answer is printed as "not connected" and exits 1 like a failed send;
                    // only true exits 0.
                    bool? sent = Arxivar.ArxivarManager.SendDocument(int.Parse(args[0]), args[1]);
                    Console.WriteLine(sent == null ? "Arxivar is not connected" : sent.Value ? "Document sent" : "Document not sent");
                    return sent == true ? 0 : 1;
                }
                case "Arxivar.SendDocuments":
                    try {
                        // Parsing the ids sits inside the try, so a malformed list prints its
                        // message and exits 1 rather than reaching Main.
                        var ids = args[0].Split(',').Select(int.Parse).ToList();
                        using (var dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString)) {
                            // Contains becomes an IN filter, so ids with no transaction are simply
                            // absent from the list sent.
                            bool? sent = Arxivar.ArxivarManager.SendDocuments(dbContext.ProductTransactions.Where(x => ids.Contains(x.Id)).ToList());
                            Console.WriteLine(sent == null ? "Arxivar is not connected" : sent.Value ? "Documents sent" : "Documents not sent");
                            return sent == true ? 0 : 1;
                        }
                    }
                    catch (Exception e) {
                        Console.Error.WriteLine(e.Message);
                        return 1;
                    }
                case "TALLARIA.SendQualityDocument":
                    try {
                        int requestId = int.Parse(args[0]);
                        CyroNorion request;
                        using (var dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString)) {
                            // Single throws for an unknown id, which the catch below reports; the
                            // context is closed before the send, so any change the helper makes to
                            // request is not saved here.
                            request = dbContext.CyroNorions.Single(x => x.Id == requestId);
                        }
                        AsyncHelpers.RunSync(() => TALLARIA.Requests.SendQualityDocument.Helper.SendQualityDocument(request));
                        Console.WriteLine("Quality document sent");
                        return 0;
                    }
                    catch (Exception e) {
                        Console.Error.WriteLine(e.Message);
                        return 1;
                    }
                case "Ellarix.Product":
                    try {
                        // Authenticate runs first in its own RunSync; only EllarixExceptions are
                        // caught, so any other exception, a malformed id included, goes on to
                        // Main.
                        AsyncHelpers.RunSync(() => Ellarix.Api.Authenticate());
                        Console.WriteLine(AsyncHelpers.RunSync(() => Ellarix.Api.CreateOrUpdateProduct(int.Parse(args[0]))));
                        return 0;
                    }
                    catch (Ellarix.Requests.EllarixExceptions e) {
                        Console.Error.WriteLine(string.Join("; ", e.Exceptions.Select(x => $"{x.Title}: {x.DynaMessage}")));
                        return 1;
                    }
                case "Ellarix.DispatchOrder":
                    try {
                        AsyncHelpers.RunSync(() => Ellarix.Api.Authenticate());
                        // A null invoice number prints the "already sent" text and still exits 0.
                        string invoiceNumber = AsyncHelpers.RunSync(() => Ellarix.Api.CreateOrUpdateDispatchOrder(int.Parse(args[0])));
                        Console.WriteLine(invoiceNumber ?? "Already sent: the transaction has an invoice number");
                        return 0;
                    }
                    catch (Ellarix.Requests.EllarixExceptions e) {
                        Console.Error.WriteLine(string.Join("; ", e.Exceptions.Select(x => $"{x.Title}: {x.DynaMessage}")));
                        return 1;
                    }
                case "DM7.SendInbound":
                    try {
                        // The optional third argument is split on commas into a list, or null when
                        // absent; a failure prints its message followed by its inner exception's
                        // message, if any.
                        Console.WriteLine(DM7.DM7Manager.SendInbound(int.Parse(args[0]), args[1], args.Length > 2 ? args[2].Split(',').ToList() : null));
                        return 0;
                    }
                    catch (Exception e) {
                        Console.Error.WriteLine($"{e.Message} {e.InnerException?.Message}");
                        return 1;
                    }
                case "DM7.SendPurchaseOrder":
                    try {
                        // Same arguments and error printing as SendInbound.
                        Console.WriteLine(DM7.DM7Manager.SendPurchaseOrder(int.Parse(args[0]), args[1], args.Length > 2 ? args[2].Split(',').ToList() : null));
                        return 0;
                    }
                    catch (Exception e) {
                        Console.Error.WriteLine($"{e.Message} {e.InnerException?.Message}");
                        return 1;
                    }
                case "DM7.UpdateDocument":
                    try {
                        // Same optional comma-separated third argument as the two sends, but the
                        // first argument stays text.
                        Console.WriteLine(DM7.DM7Manager.UpdateDocument(args[0], args[1], args.Length > 2 ? args[2].Split(',').ToList() : null));
                        return 0;
                    }
                    catch (Exception e) {
                        Console.Error.WriteLine($"{e.Message} {e.InnerException?.Message}");
                        return 1;
                    }
                case "DM7.GetInvoiceId":
                    try {
                        // A failure prints only the outer message, not its inner one.
                        Console.WriteLine(DM7.DM7Manager.GetInvoiceId(args[0], args[1]));
                        return 0;
                    }
                    catch (Exception e) {
                        Console.Error.WriteLine(e.Message);
                        return 1;
                    }
                case "Webord.SendPurchaseOrder":
                    // Nothing is printed here; the exit code alone tells whether the order was
                    // sent.
                    return WebOrd.WebordManager.SendPurchaseOrder(int.Parse(args[0]), args[1]) ? 0 : 1;
                case "Webord.SendDdt": {
                    // The second argument is the one recipient, wrapped in a one-item list.
                    bool sent = OutboundProductTransaction.DynaDdtOutput.SendEmail(int.Parse(args[0]), new[] { args[1] }.ToList());
                    Console.WriteLine(sent ? "Delivery note sent" : "Delivery note not sent");
                    return sent ? 0 : 1;
                }
                case "Webord.ImportInbound":
                    AsyncHelpers.RunSync(() => WebOrd.WebordManager.ImportInbound());
                    Console.WriteLine("Delivery notes imported");
                    return 0;
                case "Webord.GetOrders":
                case "Webord.GetAIOrders": {
                    int days = int.Parse(args[0]);
                    // Both names share this branch: the job name picks GetOrders or Get_AI_Orders,
                    // each given the number of days from the first argument, and every order
                    // prints followed by its rows.
                    var orders = AsyncHelpers.RunSync(() => job == "Webord.GetOrders" ? WebOrd.Requests.Orders.DynaOrdOrders.GetOrders(days) : WebOrd.Requests.Orders.DynaOrdOrders.Get_AI_Orders(days));
                    foreach (var order in orders) {
                        Console.WriteLine($"{order.Interface} order {order.CustomerReference} of customer {order.CustomerId} {order.CustomerName}");
                        foreach (var row in order.Rows)
                            Console.WriteLine(FormattableString.Invariant($"  row {row.CustomerReferenceRow} {row.SheetWidth}x{row.SheetLength} quantity {row.Quantity} price {row.Price} per unit {row.MeasureUnitId} delivery {row.DeliveryDate:yyyy-MM-dd} quality {row.ProductionQualityId} scores {row.ScoresString} notes '{row.Notes}'"));
                    }
                    return 0;
                }
                case "Webord.GetInbounds":
                case "Renmevia.ImportInbounds":
                case "CydaVan.ImportInbounds": {
                    int transactionTypeId = int.Parse(args[0]);
                    Action<string> error = message => Console.Error.WriteLine(message);
                    // The three names share one argument, the transaction type id; Renmevia and
                    // CydaVan get the error callback so each problem prints as it is found, and a
                    // null answer from any of the three is reported as missing mail settings.
                    var transactions = AsyncHelpers.RunSync(() => job == "Webord.GetInbounds" ? WebOrd.WebordManager.GetInbounds(transactionTypeId)
                        : job == "Renmevia.ImportInbounds" ? Renmevia.RenmeviaManager.ImportInbounds(transactionTypeId, error) : Cydavan.CydavanManager.ImportInbounds(transactionTypeId, error));
                    if (transactions == null) {
                        Console.Error.WriteLine("The mail settings are missing");
                        return 1;
                    }
                    foreach (var transaction in transactions)
                        Console.WriteLine(FormattableString.Invariant($"{transaction.DocumentNumber} {transaction.DocumentDate:yyyy-MM-dd} supplier {transaction.SupplierId}: {transaction.ProductTransactionRows.Count} rows ({string.Join(", ", transaction.ProductTransactionRows.Select(x => $"order row {x.PurchaseOrderRowId} quantity {x.MainQuantity}"))}), {transaction.PalletMovements.Count} pallet movements"));
                    // The transactions are only printed; this job adds none of them to a context.
                    return 0;
                }
                case "Renmevia.SendEmail":
                case "CydaVan.SendEmail": {
                    var recipients = new[] { args[1] }.ToList();
                    // The first argument is the id passed to SendEmail; Item2 holds the messages
                    // printed to standard error, and Item1 whether the order was sent, which
                    // decides the exit code.
                    var sent = job == "Renmevia.SendEmail" ? Renmevia.RenmeviaManager.SendEmail(int.Parse(args[0]), recipients) : Cydavan.CydavanManager.SendEmail(int.Parse(args[0]), recipients);
                    sent.Item2.ForEach(Console.Error.WriteLine);
                    Console.WriteLine(sent.Item1 ? "Purchase order sent" : "Purchase order not sent");
                    return sent.Item1 ? 0 : 1;
                }
                case "ApiSAP.Authenticate":
                    // Authenticate is itself the job, so login is off to keep it from running
                    // twice; its answer prints like any other result.
                    return Sap(() => ApiSAP.Api.Authenticate(), false);
                case "ApiSAP.GetCustomer":
                    return Sap(() => ApiSAP.Api.GetCustomer(int.Parse(args[0])));
                case "ApiSAP.GetCustomers":
                    return Sap(() => ApiSAP.Api.GetCustomers());
                case "ApiSAP.GetSupplier":
                    return Sap(() => ApiSAP.Api.GetSupplier(int.Parse(args[0])));
                case "ApiSAP.GetSuppliers":
                    return Sap(() => ApiSAP.Api.GetSuppliers());
                case "ApiSAP.StoreCustomerRiskInfos":
                    return Sap(() => ApiSAP.Api.StoreCustomerRiskInfos(int.Parse(args[0]), DateTime.Parse(args[1], System.Globalization.CultureInfo.InvariantCulture)));
                case "ApiSAP.StoreBulkCustomerRiskInfos":
                    return Sap(() => ApiSAP.Api.StoreBulkCustomerRiskInfos(DateTime.Parse(args[0], System.Globalization.CultureInfo.InvariantCulture)));
                case "ApiSAP.CreateOrUpdateProduct":
                    return Sap(() => ApiSAP.Api.CreateOrUpdateProduct(int.Parse(args[0])));
                case "ApiSAP.CreateOrUpdateDispatchOrder":
                    // The optional second argument is a bool flag, false when absent.
                    return Sap(() => ApiSAP.Api.CreateOrUpdateDispatchOrder(int.Parse(args[0]), args.Length > 1 && bool.Parse(args[1])));
                case "ApiSAP.CreateOrUpdateInvoice":
                    return Sap(() => ApiSAP.Api.CreateOrUpdateInvoice(int.Parse(args[0]), args.Length > 1 && bool.Parse(args[1])));
                case "ApiSAP.CreateOrUpdateCreditNote":
                    return Sap(() => ApiSAP.Api.CreateOrUpdateCreditNote(int.Parse(args[0])));
                case "ApiSAP.StoreCreditNotes":
                    return Sap(() => ApiSAP.Api.StoreCreditNotes(DateTime.Parse(args[0], System.Globalization.CultureInfo.InvariantCulture), DateTime.Parse(args[1], System.Globalization.CultureInfo.InvariantCulture)));
                case "ApiSAP.SetStandardSalesCostPerUnit":
                    return Sap(() => ApiSAP.Api.SetStandardSalesCostPerUnit(int.Parse(args[0]), bool.Parse(args[1])));
                case "ApiSAP.SendStandardSalesCostPerUnit":
                    return Sap(() => ApiSAP.Api.SendStandardSalesCostPerUnit(int.Parse(args[0]), bool.Parse(args[1]), bool.Parse(args[2])));
                case "ApiSAP.SetProductionOrderRowStandardCostPerUnit":
                    return Sap(() => ApiSAP.Api.SetProductionOrderRowStandardCostPerUnit(int.Parse(args[0])));
                case "Drarotix.SendTransfer":
                    // The Drarotix and Evrarex sends exit 0 whenever they return; only an
                    // exception, which reaches Main, makes them fail.
                    AsyncHelpers.RunSync(() => Drarotix.DrarotixManager.TrySendTransferToDrarotix(int.Parse(args[0])));
                    return 0;
                case "Drarotix.SendTripPlanning":
                    AsyncHelpers.RunSync(() => Drarotix.DrarotixManager.SendTripPlanningToDrarotix(int.Parse(args[0])));
                    return 0;
                case "Drarotix.GetShipments":
                    try {
                        // Each shipment comes with its own open context: its outbound is saved there, then its trip rows get
                        // the shipped pallets and its file moves to PARSED.
                        foreach (var shipment in AsyncHelpers.RunSync(() => Drarotix.DrarotixManager.GetDelmasProductTransactions(int.Parse(args[0]), System.Threading.CancellationToken.None))) {
                            // The using disposes each shipment's context at the end of its
                            // iteration, including when the shipment is skipped.
                            using (shipment.dbContext) {
                                // A shipment without a transaction is reported and skipped:
                                // nothing is saved and its file is not moved, and the job still
                                // exits 0.
                                if (shipment.pt == null) {
                                    Console.Error.WriteLine($"{shipment.drarotixOutbound.FptFileName}: no customer or supplier for destination {shipment.drarotixOutbound.DestinationCode}, or no trip row for its lots");
                                    continue;
                                }
                                shipment.dbContext.ProductTransactions.Add(shipment.pt);
                                // The outbound is saved before the trip rows and the file move, so
                                // a failure in either leaves the outbound already stored.
                                shipment.dbContext.SaveChanges();
                                AsyncHelpers.RunSync(() => Drarotix.SLO20OCC.SLO20OCC.AddTripRowPallets(shipment.dbContext, shipment.drarotixOutbound, shipment.pt));
                                Drarotix.DrarotixManager.MoveFileToParsed(shipment.drarotixOutbound);
                                Console.WriteLine($"{shipment.drarotixOutbound.FptFileName}: outbound {shipment.pt.Id} with {shipment.pt.ProductTransactionRows.Count} rows");
                            }
                        }
                        return 0;
                    }
                    catch (Exception e) {
                        Console.Error.WriteLine($"Drarotix shipments: {e.Message}");
                        return 1;
                    }
                case "Evrarex.SendTransfer":
                    AsyncHelpers.RunSync(() => Evrarex.EvrarexManager.TrySendTransferToEvrarex(int.Parse(args[0])));
                    return 0;
                case "Evrarex.SendTripPlanning":
                    AsyncHelpers.RunSync(() => Evrarex.EvrarexManager.SendTripPlanningToEvrarex(int.Parse(args[0])));
                    return 0;
                case "TOSCA.Send":
                case "ZenneRia.SendOutbounds": {
                    // Both answer "" when done (TOSCA also when the document has no pallets to report), else the error.
                    string error = AsyncHelpers.RunSync(() => job == "TOSCA.Send" ? TOSCA.TOSCAManager.SendToTOSCA(int.Parse(args[0]))
                        : ZenneRia.ZenneRiaManager.SendOutbounds(args[0].Split(',').Select(x => new ProductTransaction { Id = int.Parse(x) }).ToList()));
                    // ZenneRia's comma-separated ids go as bare ProductTransaction stubs holding
                    // only Id; an empty or null answer prints "Done" and exits 0, and any other
                    // text is printed as the error and exits 1.
                    Console.WriteLine(string.IsNullOrEmpty(error) ? "Done" : error);
                    return string.IsNullOrEmpty(error) ? 0 : 1;
                }
                case "InkInbound.ImportInbounds": {
                    // The job refuses to run while InkInbound is disabled, without contacting
                    // anything.
                    if (!InkInbound.InkInboundManager.IsInkInboundEnabled) {
                        Console.Error.WriteLine("InkInbound is not enabled or its settings are missing");
                        return 1;
                    }
                    var errors = AsyncHelpers.RunSync(() => InkInbound.InkInboundManager.ImportInbounds());
                    // Any file in error fails the whole job even if others imported;
                    // CreateErrorAttachment's answer is printed after the label.
                    if (errors.Any()) {
                        Console.Error.WriteLine($"Files with errors: {InkInbound.InkInboundManager.CreateErrorAttachment(errors)}");
                        return 1;
                    }
                    Console.WriteLine("Delivery notes imported");
                    return 0;
                }
                case "Peltezo.Customer":
                    return RunPeltezo(() => Peltezo.Api.CreateOrUpdateCustomer(int.Parse(args[0])));
                case "Peltezo.CustomerStatus":
                    // The async lambda turns the bool into "blocked" or "not blocked", so the
                    // result is a string and this job exits 0 either way.
                    return RunPeltezo(async () => await Peltezo.Api.CreateOrUpdateCustomerStatus(int.Parse(args[0])) ? "blocked" : "not blocked");
                case "Peltezo.CustomerDue":
                    // Runs without Authenticate first, as do ImportInbounds and ConfirmInbound
                    // below.
                    return RunPeltezo(() => Peltezo.Requests.Customer.Helper.GetBulkRiskInfos(), login: false);
                case "Peltezo.Supplier":
                    return RunPeltezo(() => Peltezo.Api.CreateOrUpdateSupplier(int.Parse(args[0])));
                case "Peltezo.Product":
                    return RunPeltezo(() => Peltezo.Api.CreateOrUpdateProduct(int.Parse(args[0])));
                case "Peltezo.ProductValue":
                    return RunPeltezo(() => Peltezo.Api.GetProductMonthlyValue(int.Parse(args[0])));
                case "Peltezo.PurchaseOrder":
                    return RunPeltezo(() => Peltezo.Api.CreateOrUpdatePurchaseOrder(int.Parse(args[0])));
                case "Peltezo.ImportInbounds":
                    // The receptions become inbound transactions that are saved, then confirmed to the service one by one.
                    return RunPeltezo(async () => {
                        // Each reception's problem is printed as it is found; the transactions are
                        // then added and saved in one SaveChanges, which gives each the Id that
                        // ConfirmInbound is called with.
                        var transactions = await Peltezo.PeltezoManager.ImportInbounds(int.Parse(args[0]), message => Console.Error.WriteLine(message));
                        using (var dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString)) {
                            dbContext.ProductTransactions.AddRange(transactions);
                            dbContext.SaveChanges();
                        }
                        // confirmed starts true and is ANDed with each answer, so one failed
                        // confirmation makes the job exit 1 while the rest are still tried; e.g.
                        // true, false, true gives false, and no transactions at all gives true.
                        bool confirmed = true;
                        foreach (var transaction in transactions) {
                            bool ok = await Peltezo.PeltezoManager.ConfirmInbound(transaction.Id);
                            Console.WriteLine($"Inbound {transaction.Id} {transaction.DocumentNumber}: {transaction.ProductTransactionRows.Count} rows, {(ok ? "confirmed" : "not confirmed")}");
                            confirmed &= ok;
                        }
                        return confirmed;
                    }, login: false);
                case "Peltezo.ConfirmInbound":
                    return RunPeltezo(() => Peltezo.PeltezoManager.ConfirmInbound(int.Parse(args[0])), login: false);
                case "Peltezo.DispatchOrder":
                    return RunPeltezo(() => Peltezo.Api.CreateOrUpdateDispatchOrder(int.Parse(args[0])));
                case "Peltezo.DispatchOrderReturns":
                    return RunPeltezo(() => Peltezo.Api.ParseDispatchOrderReturns());
                case "Peltezo.WareHouseTransferOrder":
                    return RunPeltezo(() => Peltezo.Api.CreateOrUpdateWareHouseTransferOrder(int.Parse(args[0])));
                case "Peltezo.GenericIngress":
                    return RunPeltezo(() => Peltezo.Api.CreateOrUpdateGenericIngress(int.Parse(args[0])));
                case "Peltezo.GenericEgress":
                    return RunPeltezo(() => Peltezo.Api.CreateOrUpdateGenericEgress(int.Parse(args[0])));
                case "Peltezo.ConsumeEgress":
                    return RunPeltezo(() => Peltezo.Api.CreateOrUpdateConsumeEgress(int.Parse(args[0])));
                case "Peltezo.ScrapIngress":
                    return RunPeltezo(() => Peltezo.Api.CreateOrUpdateScrapIngress(int.Parse(args[0])));
                case "Peltezo.SpecialOrder":
                    return RunPeltezo(() => Peltezo.Api.CreateOrUpdateSpecialOrder(int.Parse(args[0])));
                case "Peltezo.Stock":
                    // Only product id and date come from the arguments; the four trailing
                    // parameters are passed as null.
                    return RunPeltezo(() => Peltezo.Api.CreateOrUpdateStock(int.Parse(args[0]), DateTime.Parse(args[1], System.Globalization.CultureInfo.InvariantCulture), null, null, null, null));
                case "Peltezo.ProductionOrderRow":
                    return RunPeltezo(() => Peltezo.Api.CreateOrUpdateProductionOrderRow(int.Parse(args[0])));
                case "SAP.Customers":
                    // The optional first argument is passed through as text, null when absent.
                    return RunStaging(() => SAP.Requests.Customers.Helper.SyncPendingCustomers(args.FirstOrDefault()));
                case "SAP.CustomerRisks":
                    return RunStaging(() => SAP.Requests.CustomerRisks.Helper.SyncPendingCustomers(args.FirstOrDefault()));
                case "SAP.Suppliers":
                    return RunStaging(() => SAP.Requests.Suppliers.Helper.SyncPendingSuppliers(args.FirstOrDefault()));
                case "SAP.Products":
                    return RunStaging(() => SAP.Requests.Products.Helper.SyncPendingProducts(args.FirstOrDefault()));
                case "SAP.WriteProduct":
                    return RunStaging(() => SAP.Requests.Products.Helper.WriteProduct(int.Parse(args[0])));
                case "SAP.PurchaseOrders":
                    // A numeric first argument is taken as a queued request id and run through
                    // OnRequest, any other text goes straight to the sync; e.g. "57" runs
                    // OnRequest(57, …), while "ABC" runs SyncPendingPurchaseOrders("ABC").
                    return RunStaging(int.TryParse(args[0], out int purchaseOrderRequestId)
                        ? () => OnRequest(purchaseOrderRequestId, SAP.Requests.PurchaseOrders.Helper.SyncPendingPurchaseOrders)
                        : () => SAP.Requests.PurchaseOrders.Helper.SyncPendingPurchaseOrders(args[0]));
                case "SAP.InboundProductTransactions":
                    // Same choice as PurchaseOrders: a number names a queued request, other text
                    // goes to the sync as is.
                    return RunStaging(int.TryParse(args[0], out int inboundRequestId)
                        ? () => OnRequest(inboundRequestId, SAP.Requests.InboundProductTransactions.Helper.SyncPendingInboundProductTransactions)
                        : () => SAP.Requests.InboundProductTransactions.Helper.SyncPendingInboundProductTransactions(args[0]));
                case "SAP.Invoices":
                    // Without an argument null is passed; otherwise the first argument is parsed
                    // as an int.
                    return RunStaging(() => SAP.Requests.Invoices.Helper.SyncPendingInvoices(args.Length > 0 ? int.Parse(args[0]) : null));
                case "SAP.ProductTransactions":
                    return RunStaging(() => SAP.Requests.ProductTransactions.Helper.SyncPendingTransactions(args.Length > 0 ? int.Parse(args[0]) : null));
                case "SOLNONEX.Customers":
                    return RunStaging(() => SOLNONEX.Requests.Customers.Helper.SyncPendingCustomers(args.FirstOrDefault()));
                case "SOLNONEX.Suppliers":
                    return RunStaging(() => SOLNONEX.Requests.Suppliers.Helper.SyncPendingSuppliers(args.FirstOrDefault()));
                case "SOLNONEX.ProductTransactions":
                    return RunStaging(() => SOLNONEX.Requests.ProductTransactions.Helper.SyncPendingTransactions(args.Length > 0 ? int.Parse(args[0]) : null));
                case "Esolver.ProductTransaction":
                    return RunStaging(() => Esolver.Requests.ProductTransactions.Helper.SyncPendingTransaction(int.Parse(args[0])));
                case "VelbeNor.Input":
                    // Prints the path of the input file written for that entity and record id.
                    Console.WriteLine(VelbeNorInput(args[0], int.Parse(args[1])));
                    return 0;
                case "VelbeNor.InputText":
                    // Every argument after the kind and the file id is one record.
                    Console.WriteLine(VelbeNorInputText(args[0], args[1], args.Skip(2).ToArray()));
                    return 0;
                case "PcTopp.CreateFile": {
                    // The first argument must match an OTDATA_Actions member exactly, since
                    // Enum.Parse<T> with no ignoreCase flag is case-sensitive; the second is the
                    // comma-separated ids, and on success the printed path is OutPath combined
                    // with "Otdata".
                    bool created = PcTopp.PcToppManager.CreateFile(args[1].Split(',').Select(int.Parse).ToList(), Enum.Parse<PcTopp.Transfers.OTDATA.OTDATA.OTDATA_Actions>(args[0]));
                    Console.WriteLine(created ? $"Written: {System.IO.Path.Combine(PcTopp.PcToppManager.OutPath, "Otdata")}" : "Not written");
                    return created ? 0 : 1;
                }
                case "VelbeNor.Process": {
                    // A null report path means every record applied and exits 0; otherwise the
                    // path prints, flagged when isDbError is set, and the job exits 1.
                    var (isDbError, reportPath) = AsyncHelpers.RunSync(() => VelbeNor.Out.Processors.ProcessorsManager.Process(args[0]));
                    Console.WriteLine(reportPath == null ? "Every record applied" : $"Errors report{(isDbError ? " (database errors)" : "")}: {reportPath}");
                    return reportPath == null ? 0 : 1;
                }
                case "PcTopp.Process": {
                    string reportPath = AsyncHelpers.RunSync(() => PcTopp.PcToppManager.Process(args[0]));
                    Console.WriteLine(reportPath == null ? "Every record applied" : $"Errors report: {reportPath}");
                    return reportPath == null ? 0 : 1;
                }
                case "Salesforce.WriteCustomer":
                    // RunExport prints "Done" on return and exits 0; anything thrown, a malformed
                    // id included, prints with its causes and exits 1.
                    return RunExport(() => Salesforce.SalesforceManager.WriteCustomer(int.Parse(args[0])));
                case "Salesforce.ReadCustomers":
                    return RunExport(Salesforce.SalesforceManager.ReadCustomers);
                case "Salesforce.WriteQuote":
                    return RunExport(() => Salesforce.SalesforceManager.WriteQuote(int.Parse(args[0])));
                case "Salesforce.WriteOrder":
                    return RunExport(() => Salesforce.SalesforceManager.WriteOrder(int.Parse(args[0])));
                case "Salesforce.ReadQuotes":
                    return RunExport(Salesforce.SalesforceManager.ReadQuotes);
                case "Kodak.ExportCustomers":
                    return RunExport(KodakManager.ExportCustomers);
                case "Kodak.ExportCustomer":
                    return RunExport(() => KodakManager.ExportCustomer(int.Parse(args[0])));
                case "RalviVex.SendOutbounds":
                    return RunExport(RalviVex.RalviVexManager.SendOutbounds);
                case "Lordarix.SendOutbounds":
                    return RunExport(Lordarix.LordarixManager.SendOutbounds);
                case "Melmetec.SendOutbounds":
                    return RunExport(Melmetec.MelmetecManager.SendOutbounds);
                case "Melmetec.SendInvoices":
                    return RunExport(Melmetec.MelmetecManager.SendInvoices);
                case "Pelvinex.Upload":
                case "Pelvinex.CustomersDestinations":
                case "BRANOLIX.Upload": {
                    // Each answers "" when its file is uploaded, else the error.
                    string error = AsyncHelpers.RunSync(() => job == "Pelvinex.Upload" ? Pelvinex.PelvinexManager.GenerateDocumentAndUpload(int.Parse(args[0]))
                        : job == "BRANOLIX.Upload" ? BRANOLIX.BRANOLIXManager.GenerateDocumentAndUpload(int.Parse(args[0])) : Pelvinex.PelvinexManager.GenerateCustomersDestinationsFileAndUpload(args[0]));
                    // CustomersDestinations passes its argument as text, while the two uploads
                    // parse it as an id; an empty or null answer means uploaded.
                    Console.WriteLine(string.IsNullOrEmpty(error) ? "Uploaded" : error);
                    return string.IsNullOrEmpty(error) ? 0 : 1;
                }
                case "Pelvinex.Download": {
                    // The delivery notes of the downloaded sheets become (unsaved) transactions; their rows in error go to the
                    // error workbook.
                    var downloaded = AsyncHelpers.RunSync(() => Pelvinex.PelvinexManager.DownloadAndParseFiles());
                    downloaded.Errors.ForEach(x => Console.Error.WriteLine($"{x.Filename}: {x.ErrorMessage}"));
                    var failed = new System.Collections.Generic.List<Pelvinex.PelvinexItem>();
                    using (var dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString)) {
                        foreach (var document in downloaded.Items.SelectMany(x => x).GroupBy(x => x.NumDoc_Cli)) {
                            var transaction = Pelvinex.PelvinexManager.CreateProductTransaction(document.First(), dbContext);
                            int rowNumber = 0;
                            foreach (var item in document) {
                                // Row numbers advance only while a transaction exists, and a null
                                // row still uses its number; e.g. three items with the second
                                // failing give rows 1 and 3.
                                var row = transaction == null ? null : Pelvinex.PelvinexManager.CreateProductTransactionRow(item, ++rowNumber, dbContext);
                                if (row != null) transaction.ProductTransactionRows.Add(row);
                            }
                            // Errors are checked after the rows are built, so errors added while
                            // building count, and items of a document whose transaction failed are
                            // still collected.
                            failed.AddRange(document.Where(x => x.Errors.Any()));
                            if (transaction != null)
                                Console.WriteLine($"{transaction.DocumentNumber} customer {transaction.Customer.Code}: {transaction.ProductTransactionRows.Count} rows");
                        }
                    }
                    // The error export is made only when some item failed, and its answer is
                    // printed after the label.
                    if (failed.Any()) Console.Error.WriteLine($"Rows in error: {AsyncHelpers.RunSync(() => Pelvinex.PelvinexManager.CreateErrorExport(failed))}");
                    // Exits 1 if any file or any item failed, even when other documents were
                    // built.
                    return downloaded.Errors.Any() || failed.Any() ? 1 : 0;
                }
                case "WELTEZO.DownloadAndParseOrders":
                case "WELTEZO.DownloadFiles":
                    try {
                        if (job == "WELTEZO.DownloadFiles") {
                            // Each entry DownloadFiles returns prints on its own line.
                            AsyncHelpers.RunSync(() => WELTEZO.WELTEZOManager.DownloadFiles(System.Threading.CancellationToken.None)).ForEach(Console.WriteLine);
                            return 0;
                        }
                        var orders = AsyncHelpers.RunSync(() => WELTEZO.WELTEZOManager.DownloadAndParseOrders());
                        // A null answer prints "No files"; otherwise the file count and the total
                        // of rows over all files.
                        Console.WriteLine(orders == null ? "No files" : $"{orders.Count} files, {orders.Sum(x => x.Count)} order rows");
                        return 0;
                    }
                    catch (Exception e) {
                        Console.Error.WriteLine($"WELTEZO: {e.Message}");
                        return 1;
                    }
                case "JaldaLix.LoadPallets":
                    // The second argument is a decimal parsed invariantly, e.g. "12.5"; each
                    // loaded pallet prints through the callback.
                    AsyncHelpers.RunSync(() => JaldaLixInbound.JaldaLixInboundManager.LoadPallets(args[0], decimal.Parse(args[1], System.Globalization.CultureInfo.InvariantCulture), args[2],
                        pallet => Console.WriteLine(FormattableString.Invariant($"{pallet.Sscc} {pallet.Barcode} {pallet.ExternalReference} {pallet.Quantity}"))));
                    return 0;
                default:
                    // Unknown names list every job and exit 2, distinct from a job's failure.
                    Console.Error.WriteLine($"Unknown job '{job}'. Jobs: {string.Join(", ", JobNames)}");
                    return 2;
            }
        }

        /// <summary>Runs an ApiSAP job after logging in to the Service Layer (as the ERP does before each call) and prints
        /// its result; the errors the service or the job report are printed as "title: message".</summary>
        static int Sap<T>(Func<System.Threading.Tasks.Task<T>> call, bool login = true) {
            try {
                if (login) AsyncHelpers.RunSync(() => ApiSAP.Api.Authenticate());
                T result = AsyncHelpers.RunSync(call);
                Console.WriteLine(result);
                // `result is false` holds only when the result is a boxed bool false; any other
                // result, a string or null included, exits 0, e.g. false gives 1 while a null
                // object gives 0.
                return result is false ? 1 : 0;
            }
            catch (ApiSAP.Requests.SapExceptions e) {
                // Only the two SAP exception types are caught; anything else, a malformed argument
                // included, passes on to Main.
                e.Exceptions.ForEach(x => Console.Error.WriteLine($"{x.Title}: {x.DynaMessage}"));
                return 1;
            }
            catch (ApiSAP.Requests.SapException e) {
                Console.Error.WriteLine($"{e.Title}: {e.DynaMessage}");
                return 1;
            }
        }

        /// <summary>Runs a Peltezo job, after logging in to the warehouse service as the ERP does before these calls, and
        /// prints its result (a guid, a value, or whether it succeeded); the errors reported are printed as "title: message".</summary>
        static int RunPeltezo<T>(Func<System.Threading.Tasks.Task<T>> call, bool login = true) {
            try {
                if (login) AsyncHelpers.RunSync(() => Peltezo.Api.Authenticate());
                T result = AsyncHelpers.RunSync(call);
                Console.WriteLine(result);
                // Same exit rule as Sap: only a bool false result exits 1.
                return result is false ? 1 : 0;
            }
            catch (Peltezo.Requests.PeltezoExceptions e) {
                // Only the two Peltezo exception types are caught here; other exceptions pass on
                // to Main.
                e.Exceptions.ForEach(x => Console.Error.WriteLine($"{x.Title}: {x.DynaMessage}"));
                return 1;
            }
            catch (Peltezo.Requests.PeltezoException e) {
                Console.Error.WriteLine($"{e.Title}: {e.DynaMessage}");
                return 1;
            }
        }

        /// <summary>Runs a file or mail export (or the read of a file drop); what it throws is printed with its causes.</summary>
        static int RunExport(Action export) {
            try {
                // Unlike the other wrappers, any exception is caught here.
                export();
                Console.WriteLine("Done");
                return 0;
            }
            catch (Exception e) {
                PrintCauses(e);
                return 1;
            }
        }

        /// <summary>Prints an error's message and those of its inner causes on standard error, one a line.</summary>
        static void PrintCauses(Exception e) {
            // Follows InnerException until null; e.g. an error wrapped twice prints three lines,
            // outermost first.
            for (var cause = e; cause != null; cause = cause.InnerException)
                Console.Error.WriteLine(cause.Message);
        }

        /// <summary>Runs an exchange through the ERP database's staging objects (SAP, SOLNONEX, Esolver); the errors it
        /// reports are printed as "title: message".</summary>
        static int RunStaging(Func<System.Threading.Tasks.Task> exchange) {
            try {
                // Only the three staging exception types are caught, each printed per contained
                // error before falling to return 1; anything else goes on to Main.
                AsyncHelpers.RunSync(exchange);
                Console.WriteLine("Done");
                return 0;
            }
            catch (SAP.Requests.SAPExceptions e) {
                // SAP's errors print SolmelioMessage where the other two print DynaMessage.
                e.Exceptions.ForEach(x => Console.Error.WriteLine($"{x.Title}: {x.SolmelioMessage}"));
            }
            catch (SOLNONEXExceptions e) {
                e.Exceptions.ForEach(x => Console.Error.WriteLine($"{x.Title}: {x.DynaMessage}"));
            }
            catch (Esolver.Requests.EsolverExceptions e) {
                e.Exceptions.ForEach(x => Console.Error.WriteLine($"{x.Title}: {x.DynaMessage}"));
            }
            // Reached only from one of the catches, since success returns above.
            return 1;
        }

        /// <summary>Runs an exchange on the queued request (CyroNorion) with this id and keeps the record id it sets.</summary>
        static async System.Threading.Tasks.Task OnRequest(int requestId, Func<CyroNorion, System.Threading.Tasks.Task> exchange) {
            using (var dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString)) {
                // Single throws when no request has this id; the exchange gets the tracked entity,
                // so what it changes on it is written by the SaveChanges after it, which runs only
                // if the exchange finishes without throwing.
                var request = dbContext.CyroNorions.Single(x => x.Id == requestId);
                await exchange(request);
                dbContext.SaveChanges();
                Console.WriteLine($"Request {requestId}: record {request.TableRecordId}");
            }
        }

        /// <summary>Runs a job of the plant systems reached through OLE DB (ZENRORIX, IF_PRESSA, IxdeRa) and prints the
        /// errors they report: ZENRORIX's as "title: message", the others' (plain exceptions) as their message.</summary>
        static int RunPlant(Action job) {
            try {
                job();
                return 0;
            }
            catch (ZENRORIX.Requests.ZENRORIXExceptions e) {
                e.Exceptions.ForEach(x => Console.Error.WriteLine($"{x.Title}: {x.DynaMessage}"));
            }
            catch (Exception e) when (e.GetType() == typeof(Exception)) {
                Console.Error.WriteLine(e.Message);
            }
            return 1;
        }

        /// <summary>The ERP record each message to the scheduling system is made from.</summary>
        static readonly System.Collections.Generic.Dictionary<string, Type> VelbeNorInputRecords = new System.Collections.Generic.Dictionary<string, Type> {
            ["Customer"] = typeof(Customer), ["Article"] = typeof(Product), ["Order"] = typeof(ProductionOrderRow), ["RollStock"] = typeof(Pallet),
            ["LoadingListShipment"] = typeof(Trip), ["MaterialAvailability"] = typeof(Product), ["LabelPrintRequest"] = typeof(Pallet),
            ["OrderSheets"] = typeof(ProductionOrderRow), ["RecordProduction"] = typeof(ProductionOrderRowRoutingStatus), ["RecordPallet"] = typeof(Pallet),
            ["PalletStatusRequest"] = typeof(Pallet), ["MaterialStock"] = typeof(Product), ["PaperDefinition"] = typeof(PaperType),
            ["ScheduleMachine"] = typeof(ProductionOrderRowRouting)
        };

        /// <summary>Writes the scheduling system's input file of a message (entity) made, as the input map says, from the
        /// ERP record of that id; the path written.</summary>
        static string VelbeNorInput(string entity, int id) {
            var map = VelbeNor.In.Processors.DRInput.LoadInputMap();
            // The map node is read by property name through reflection; an entity name
            // DRDataTransfer has no property for makes GetProperty return null and the GetValue
            // call throw.
            object node = typeof(VelbeNor.In.Classes.XML.InputMaps.DRDataTransfer).GetProperty(entity).GetValue(map);
            // The map holds the one PalletStatusRequest of its list.
            if (node is Array nodes) node = nodes.GetValue(0);
            using (var dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString)) {
                // Set(type).Find(id) loads the record of the type mapped to the entity, and the
                // generated message is then sanitized when it is an Article or an Order.
                object message = VelbeNor.In.Processors.DRInput.GenerateInputXML(node, dbContext.Set(VelbeNorInputRecords[entity]).Find(id), entity);
                if (message is VelbeNor.In.Classes.XML.DRDataTransferArticle article) VelbeNor.In.Processors.DRInput.SanitizePersFiledsToArticleXML(article);
                if (message is VelbeNor.In.Classes.XML.DRDataTransferOrder order) VelbeNor.In.Processors.DRInput.SanitizePersFiledsToOrderXML(order);
                var data = new VelbeNor.In.Classes.XML.DRDataTransfer();
                var property = typeof(VelbeNor.In.Classes.XML.DRDataTransfer).GetProperty(entity);
                // A property typed as an array gets a one-element array holding the message, the
                // counterpart of taking the node's first element above.
                if (property.PropertyType.IsArray) {
                    var messages = Array.CreateInstance(property.PropertyType.GetElementType(), 1);
                    messages.SetValue(message, 0);
                    message = messages;
                }

                property.SetValue(data, message);
                // The file is named from entity and id, e.g. "Customer-15" for Customer 15.
                return VelbeNor.In.Processors.DRInput.WriteXMLInputFile(data, $"{entity}-{id}");
            }
        }

        /// <summary>Writes fixed-width records of a kind, one argument each, its values separated by commas (Reservation:
        /// order,part,arrival date,quantity; Shipping: order,row,transport date and time,quantity,closed); the path written.</summary>
        static string VelbeNorInputText(string kind, string fileId, string[] records) {
            // Each record is split on commas with no quoting, so a field can't hold a comma; dates
            // are parsed invariantly.
            var files = records.Select(x => x.Split(',')).Select(f => {
                if (kind == "Reservation") {
                    var reservation = new VelbeNor.In.Classes.PlainText.ReservationPlainTextFile();
                    reservation.SetValues(f[0], f[1], DateTime.Parse(f[2], System.Globalization.CultureInfo.InvariantCulture), int.Parse(f[3]));
                    return (VelbeNor.In.Classes.PlainText.PlainTextFile)reservation;
                }
                // The kind is checked only as records are built; with zero records the empty list
                // is passed to GenerateInputText.
                if (kind != "Shipping") throw new ArgumentException($"Unknown kind '{kind}': Reservation or Shipping");
                var shipping = new VelbeNor.In.Classes.PlainText.ShippingPlainTextFile();
                shipping.SetValues(f[0], int.Parse(f[1]), DateTime.Parse(f[2], System.Globalization.CultureInfo.InvariantCulture), int.Parse(f[3]), bool.Parse(f[4]));
                return shipping;
            }).ToList();
            // One record uses the single-file overload of GenerateInputText, more records the list
            // overload.
            return files.Count == 1 ? VelbeNor.In.Processors.DRInput.GenerateInputText(fileId, files[0]) : VelbeNor.In.Processors.DRInput.GenerateInputText(fileId, files);
        }

        static void TestPMOne() {
            DatabaseContextManager.InitConnectionsStrings();
            // ImportRolls(0) runs while this context is open, and its answer is not used.
            using (new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString)) {
                AsyncHelpers.RunSync(() => PMOneManager.ImportRolls(0));
            }
        }
    }
}
