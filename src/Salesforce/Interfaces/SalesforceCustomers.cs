/*
 * Exchanges customer records between the ERP database and a CRM through CSV files. Export runs
 * WriteCustomer, which loads one customer; _generateDocument then writes a header row and one data
 * row to the output folder and returns the file path. Import runs ReadCustomers over the input
 * folder: _processFile parses each data line into a ParsedCustomer, and _createOrUpdateCustomer
 * matches or creates the customer and its destination, links the CRM id through an additional
 * field and reports the saved id to the caller's callback. The export column order is the same
 * index order that ParsedCustomer reads back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ERP.Database;
using ERP.Domain.Components;
using ERP.Domain.DatabaseContextManager;
using ERP.Domain.Utilities.String;
using ZetaLongPaths;

namespace CyroNor.Salesforce.Interfaces
{
    public class SalesforceCustomers
    {
        /// <summary>
        /// Both folder paths are read from app settings on every access, so a changed setting takes
        /// effect on the next call.
        /// </summary>
        public static string InputAttachmentPath => AppSettings.GetValue("CyroNor.Salesforce.Customers.InputAttachmentPath");
        public static string OutputAttachmentPath => AppSettings.GetValue("CyroNor.Salesforce.Customers.OutputAttachmentPath");
        /// <summary>
        /// Holds one imported CSV row. Field indices follow the export header, except column 5
        /// (customer type), which is never read.
        /// </summary>
        public class ParsedCustomer
        {
            public string SalesforceId;
            public string Name1;
            public string PhoneNumber;
            public string Code;
            public string VatNumber;
            public string Address;
            public string DestinationAddress;
            public int PaymentMethodId;
            public string CustomersStatisticalGroupDescription;
            public string Name3;
            public int? SalesAgentId;
            public int CarriageTypeId;
            public int TransportTypeId;
            public int DeadlineId;
            public string CurrencyCode;
            public int? CommercialId;
            public string CityName;
            public string DestinationCityName;

            public ParsedCustomer(string csvLine)
            {
                // The split is on every comma outside double quotes, so a quoted field keeps its
                // commas. A line with fewer than 19 fields throws IndexOutOfRangeException, which
                // escapes to ReadCustomers.
                var components = SalesforceManager.SplitCsvLine(csvLine);
                // Every field has its double quotes stripped, so quoting only serves the split and
                // never reaches the stored value.
                SalesforceId = components[0].Replace("\"", string.Empty);
                Name1 = components[1].Replace("\"", string.Empty);
                PhoneNumber = components[2].Replace("\"", string.Empty);
                Code = components[3].Replace("\"", string.Empty);
                VatNumber = components[4].Replace("\"", string.Empty);
                Address = components[6].Replace("\"", string.Empty);
                // Addresses are cut to their first 40 characters, so a 45-character street keeps
                // characters 0 to 39 and loses the last five.
                if (Address.Length > 40)
                {
                    Address = Address.Substring(0, 40);
                }
                DestinationAddress = components[7].Replace("\"", string.Empty);
                if (DestinationAddress.Length > 40)
                {
                    DestinationAddress = DestinationAddress.Substring(0, 40);
                }
                // When parsing fails, TryParse leaves 0, so an empty or non-numeric payment method
                // column gives id 0 and not an exception.
                int.TryParse(components[8].Replace("\"", string.Empty), out var paymentMethodId);
                PaymentMethodId = paymentMethodId;
                CustomersStatisticalGroupDescription = components[9].Replace("\"", string.Empty);
                Name3 = components[10].Replace("\"", string.Empty);
                int.TryParse(components[11].Replace("\"", string.Empty), out var salesAgentId);
                // An empty column gives null, but non-numeric text gives 0, because the null test
                // looks only at emptiness while the value comes from TryParse.
                SalesAgentId = string.IsNullOrEmpty(components[11].Replace("\"", string.Empty)) ? null : (int?)salesAgentId;
                int.TryParse(components[12].Replace("\"", string.Empty), out var carriageTypeId);
                CarriageTypeId = carriageTypeId;
                int.TryParse(components[13].Replace("\"", string.Empty), out var transportTypeId);
                TransportTypeId = transportTypeId;
                int.TryParse(components[14].Replace("\"", string.Empty), out var deadlineId);
                DeadlineId = deadlineId;
                CurrencyCode = components[15].Replace("\"", string.Empty);
                int.TryParse(components[16].Replace("\"", string.Empty), out var commercialId);
                // Same rule as the sales agent: empty means no commercial, and unparsable text
                // means 0.
                CommercialId = string.IsNullOrEmpty(components[16].Replace("\"", string.Empty)) ? null : (int?)commercialId;
                CityName = components[17].Replace("\"", string.Empty);
                DestinationCityName = components[18].Replace("\"", string.Empty);
            }
        }

        public static string WriteCustomer(int customerId)
        {
            // Lazy loading must be on and the document built inside this using block, because
            // _generateDocument reaches PaymentMethod, Currency, City and the other navigation
            // properties after the query.
            using (var context = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
            {
                context.Configuration.LazyLoadingEnabled = true;
                // First throws when no customer has this id. That call sits outside the try, so
                // that error is not wrapped.
                var customer = context.Customers.Where(x => x.Id == customerId).First();
                try
                {
                    return _generateDocument(customer);
                } 
                catch (Exception ex)
                {
                    // The wrapper keeps the original exception as InnerException, so callers can
                    // still see which navigation or file write failed.
                    throw new Exception("Error generating Salesforce customer", ex);
                }
            }
        }

        static string _generateDocument(Customer customer)
        {
            // These 19 headers give the column positions ParsedCustomer uses on import, so
            // reordering them breaks the round trip.
            var header = new List<string>()
            {
                "SALESFORCEID",
                "NOMBRE DE LA CUENTA",
                "TELEFONO",
                "CODIGO DE CLIENTE",
                "NIT",
                "TIPO DE CLIENTE",
                "BILLINGADDRESS",
                "SHIPPINGADDRESS",
                "DIAS DE CREDITO",
                "INDUSTRY",
                "NOMBRE COMERCIAL",
                "COBRADOR ASIGNADO",
                "PORTE",
                "MEDIO DE TRANSPORTE",
                "TERMINO",
                "MONEDA",
                "OWNERSHIP",
                "CIUDAD",
                "CIUDAD_DESTINO"
            };

            var builder = new StringBuilder();
            builder.AppendLine(string.Join(",", header));

            var values = new List<string>();

            // Only the first non-deleted destination link is exported. A customer with no
            // destinations gives empty shipping address and destination city columns through the
            // null-conditional operators.
            var destination = customer.CustomerDestinations.Where(x => !x.IsDeleted).Select(x => x.Destination).FirstOrDefault();

            values.Add(SalesforceManager.GetSalesforceId(customer.Id, nameof(Customer)));
            values.Add(customer.Name1);
            values.Add(customer.PhoneNumber);
            values.Add(customer.Code);
            values.Add(customer.VatNumber);
            // Customer type column is left empty. The import also skips index 5, so nothing
            // depends on its content.
            values.Add(string.Empty);
            values.Add(customer.Address);
            values.Add(destination?.Address);
            // PaymentMethod, CarriageType, TransportType, Deadline and Currency are dereferenced
            // without null checks, so each must be set or a NullReferenceException reaches
            // WriteCustomer's wrapper.
            values.Add(customer.PaymentMethod.Id.ToString());
            values.Add(customer.CustomersStatisticalGroup?.Description);
            values.Add(customer.Name3);
            values.Add(customer.SalesAgent?.Id.ToString());
            values.Add(customer.CarriageType.Id.ToString());
            values.Add(customer.TransportType.Id.ToString());
            values.Add(customer.Deadline.Id.ToString());
            values.Add(customer.Currency.Code);
            values.Add(customer.Commercial?.Id.ToString());
            values.Add(customer.City?.Name);
            values.Add(destination?.City?.Name);
            // ToCsvLine gets the values in header order, and null entries from the optional
            // references are passed on as they are.
            builder.AppendLine(SalesforceManager.ToCsvLine(values));

            var today = DateTime.Today;
            // Name is the date as yyyyMMdd, a dash and the customer code, for example a code
            // C00042 gives date-dash-C00042.csv, so a second export of the same customer on the
            // same day targets the same file.
            var fileName = string.Format("{0:yyyyMMdd}-{1}", today, customer.Code);
            fileName = fileName.MakeValidFileName();
            var outputPath = Path.Combine(OutputAttachmentPath, fileName + ".csv");
            // StreamWriter with a path overwrites an existing file, so the later same-day export
            // replaces the earlier one.
            using (StreamWriter sw = new StreamWriter(outputPath))
            {
                sw.Write(builder.ToString());
            }
            return outputPath;
        }


        public static void ReadCustomers(Action<int> onRead)
        {
            // GetFiles lists only the top level of the input folder, so files already moved into
            // Parsed or Errors are not picked up again.
            var filesInDirectory = Directory.GetFiles(InputAttachmentPath);
            foreach (var filePath in filesInDirectory)
            {
                var inputFile = new ZlpFileInfo(filePath);
                // A file goes to Parsed only when every row was saved. Otherwise the whole file
                // goes to Errors, even if some customers were already stored.
                if (_processFile(filePath, onRead))
                {
                    var processedFile = new ZlpFileInfo(Path.Combine(InputAttachmentPath, "Parsed", inputFile.Name));
                    // The second argument allows overwrite, so a file with the same name already
                    // in the subfolder is replaced.
                    inputFile.MoveTo(processedFile, true);
                }
                else
                {
                    var processedFile = new ZlpFileInfo(Path.Combine(InputAttachmentPath, "Errors", inputFile.Name));
                    inputFile.MoveTo(processedFile, true);
                }
            }
        }

        static bool _processFile(string filePath, Action<int> onRead)
        {
            // Skip(1) drops the header row that _generateDocument writes as the first line.
            var lines = File.ReadAllLines(filePath).Skip(1);
            // ToList parses every row before any database work starts, so a malformed line throws
            // here and no row of that file is imported.
            var parsedCustomers = lines.Select(v => new ParsedCustomer(v)).ToList();
            bool noErrors = true;
            foreach (var parsedCustomer in parsedCustomers)
            {
                // Because && short-circuits, once a row fails the later rows are not imported at
                // all, and the result stays false.
                noErrors = noErrors && _createOrUpdateCustomer(parsedCustomer, onRead);
            }
            return noErrors;
        }

        private static bool _createOrUpdateCustomer(ParsedCustomer parsedCustomer, Action<int> onRead)
        {
            using (var context = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
            {
                // The match is by code among non-deleted customers, then by the linked CRM id. A
                // new customer gets a counter-generated code, not the CSV code, so the same CSV
                // row imported again is found through its CRM id link.
                var linkedId = string.IsNullOrEmpty(parsedCustomer.SalesforceId) ? null : context.AdditionalFields.Where(x => x.AdditionalFieldDefinition.Table.EntityName == nameof(Customer)
                    && x.AdditionalFieldDefinition.Name == SalesforceManager.AdditionalFieldName && x.Value == parsedCustomer.SalesforceId).Select(x => (int?)x.RecordId).FirstOrDefault();
                // Code match wins over the CRM link. linkedId is null when the CSV has no CRM id
                // or no additional field carries it.
                var customer = context.Customers.Where(x => x.Code == parsedCustomer.Code && !x.IsDeleted).FirstOrDefault()
                    ?? (linkedId == null ? null : context.Customers.Where(x => x.Id == linkedId.Value && !x.IsDeleted).FirstOrDefault());
                if (customer == null)
                {
                    customer = new Customer
                    {
                        CustomerTypeId = context.ComboBoxItems.Where(x => x.Name == "Cliente Effettivo"
                            && x.ComboBox.Description == "CustomerTypes").Select(x => x.Id).FirstOrDefault(),

                        Discount1 = 0,
                        Discount2 = 0,

                        IsExonerated = false,

                        OrderConfirmationRuleId = context.ComboBoxItems.Where(x => x.Name == "Consigliata"
                            && x.ComboBox.Description == "OrderConfirmationRules").Select(x => x.Id).FirstOrDefault(),

                        BlockId = context.ComboBoxItems.Where(x => x.Name == "Cliente Non Bloccato"
                            && x.ComboBox.Description == "CustomerBlocks").Select(x => x.Id).FirstOrDefault(),

                        DefaultOrderTemplateId = context.ComboBoxItems.Where(x => x.Name == "Produzione e Spedizione"
                            && x.ComboBox.Description == "DefaultOrderTemplates").Select(x => x.Id).FirstOrDefault(),

                        Cap = "00000",

                        ShouldIgnoreOnStatistics = false,
                        PriceInDocuments = false,
                        HasEnvironmentCost = false,
                        ShouldPrintConaiDetail = false,
                        ShouldPrintQualityOnQuotes = false,
                        MustShipSameProduct = false,
                    };

                    #region Set the Customer Code

                    // Code generation: find the customer table's counters that are conditioned on
                    // CustomerTypeId, pick one whose condition matches the new customer's type,
                    // then format its next number.
                    int tableId = context.Tables.Where(x => x.Name == "Customers").First().Id;
                    var tableField = context.TableFields.Where(x => x.Name == "CustomerTypeId" && x.TableId == tableId).Select(x => x.Id).First();
                    string condition = customer.CustomerTypeId.ToString();

                    Counter counter = null;
                    foreach (var availableCounter in context.Counters.Where(x => x.TableId == tableId && x.ConditionTableFieldId == tableField && x.IsDeleted == false).ToList())
                    {
                        // The condition is a semicolon list of type ids. A later matching counter
                        // replaces an earlier one, so the last match in the list wins.
                        if ((availableCounter.TableFieldValueConditions ?? "").Split(';').Where(y => y != "").ToList().Any(x => x == condition)) counter = availableCounter;
                        // The exact-string match is only a fallback when no list match has been
                        // found so far.
                        if (counter == null && condition == availableCounter.TableFieldValueConditions) counter = availableCounter;
                    }
                    // With no conditioned match, the first non-deleted counter of the table is
                    // used, whatever its condition.
                    if (counter == null) counter = context.Counters.Where(x => x.TableId == tableId && x.IsDeleted == false).FirstOrDefault();

                    // Example: NextAvailableNumber 42, Padding 5 and no PaddingChar give "00042".
                    // A null Padding pads to width 0, which leaves the number unchanged.
                    string paddedNumber = counter.NextAvailableNumber.ToString().PadLeft(counter.Padding ?? 0, string.IsNullOrEmpty(counter.PaddingChar) ? '0' : counter.PaddingChar[0]);
                    string fiscalCode = counter.Prefix + paddedNumber + counter.Suffix;
                    customer.Code = fiscalCode;
                    customer.ExternalCode = customer.Code;
                    // Increment is saved with the customer in the same SaveImportChanges, so the
                    // code and the counter advance together.
                    counter.NextAvailableNumber++;

                    context.Customers.Add(customer);

                    #endregion
                }

                customer.Name1 = parsedCustomer.Name1;
                customer.PhoneNumber = parsedCustomer.PhoneNumber;
                customer.VatNumber = parsedCustomer.VatNumber;
                // VAT number also fills FiscalCode, so both fields always hold the imported value.
                customer.FiscalCode = parsedCustomer.VatNumber;
                customer.Address = parsedCustomer.Address;
                customer.PaymentMethodId = parsedCustomer.PaymentMethodId;
                // Empty description clears the group. A description that matches no group gives 0,
                // not null, because FirstOrDefault on ints yields 0.
                customer.StatisticalGroupId = string.IsNullOrEmpty(parsedCustomer.CustomersStatisticalGroupDescription) ? null : (int?)context.CustomersStatisticalGroups.Where(x => x.Description == parsedCustomer.CustomersStatisticalGroupDescription && !x.IsDeleted).Select(x => x.Id).FirstOrDefault();
                customer.Name3 = parsedCustomer.Name3;
                customer.SalesAgentId = parsedCustomer.SalesAgentId;
                customer.CarriageTypeId = parsedCustomer.CarriageTypeId;
                customer.TransportTypeId = parsedCustomer.TransportTypeId;
                customer.DeadlineId = parsedCustomer.DeadlineId;
                // Unmatched currency codes and city names likewise resolve to id 0.
                customer.CurrencyId = context.Currencies.Where(x => x.Code == parsedCustomer.CurrencyCode).Select(x => x.Id).FirstOrDefault();
                customer.CommercialId = parsedCustomer.CommercialId;
                customer.CityId = context.Cities.Where(x => x.Name == parsedCustomer.CityName).Select(x => x.Id).FirstOrDefault();

                // The destination shares the customer's code and must be linked to a customer with
                // that code through a non-deleted link. This is how a re-import finds the
                // destination created on the first import.
                var destination = context.Destinations.Where(x => x.Code == customer.Code && !x.IsDeleted && x.CustomerDestinations.Any(y => y.Customer.Code == customer.Code && !y.IsDeleted)).FirstOrDefault();
                if (destination == null)
                {
                    destination = new Destination
                    {
                        PalletServiceFallBacksToDefault = true
                    };
                    var customerDestination = new CustomerDestination();
                    destination.Code = customer.Code;
                    destination.ExternalCode = customer.Code;
                    customerDestination.Destination = destination;
                    // Adding through the customer's collection lets the first save insert the
                    // destination and its link together with the customer.
                    customer.CustomerDestinations.Add(customerDestination);
                }

                destination.Name1 = customer.Name1;
                destination.Name3 = customer.Name3;
                destination.CityId = context.Cities.Where(x => x.Name == parsedCustomer.DestinationCityName).Select(x => x.Id).FirstOrDefault();
                destination.Address = parsedCustomer.DestinationAddress;

                try
                {
                    // The link is written after the first save, so customer.Id is the stored row's
                    // id even for a newly added customer.
                    context.SaveImportChanges();

                    var existingReference = context.AdditionalFields.Where(x => x.AdditionalFieldDefinition.Table.EntityName == nameof(Customer)
                        && x.RecordId == customer.Id && x.AdditionalFieldDefinition.Name == SalesforceManager.AdditionalFieldName).FirstOrDefault();
                    // An existing link keeps its old value. A row matched by code whose CRM id
                    // differs does not update the stored id.
                    if (existingReference == null)
                    {
                        existingReference = new AdditionalField
                        {
                            Value = parsedCustomer.SalesforceId,
                            AdditionalFieldDefinitionId = context.AdditionalFieldDefinitions.Where(x => x.Table.EntityName == nameof(Customer)
                                && x.Name == SalesforceManager.AdditionalFieldName).Select(x => x.Id).FirstOrDefault(),
                            RecordId = customer.Id
                        };
                        context.AdditionalFields.Add(existingReference);
                        context.SaveImportChanges();
                    }
                    // onRead runs only after both saves succeed, so the callback never sees the id
                    // of a row that failed.
                    onRead(customer.Id);
                    return true;
                }
                catch (Exception)
                {
                    // Any failure in the saves, including the link save, is reported only as
                    // false. The file then goes to Errors, and rows after this one are skipped.
                    return false;
                }
            }
        }
    }
}
