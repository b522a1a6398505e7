/*
 * Builds a fixed-width text file for one purchase order, writes it to the temp folder, optionally
 * stores a copy in MongoDB, and can email it as an attachment. SendEmail calls
 * CreatePurchaseOrderFile, which loads the order and hands it to _createPurchaseOrderFileContent.
 * That method calls _getDynaOrdRow once per row, or once per group of merged rows, and each call
 * returns one text line or null. Each line is taken from the BOM that uses the row's product as a
 * component, or, if no such BOM exists, from the product's first sheet detail. The fields after
 * the product code change when the supplier name contains a fixed marker string. The database
 * context opened in CreatePurchaseOrderFile is shared by the row builder and the note helpers,
 * while the _isScored overloads open their own contexts.
 */
using ERP.Database;
using ERP.Domain.Components;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Net.Mail;
using System.Text;
using ERP.Domain.Utilities.MathExtensions;
using MongoDB.Bson;
using MongoDB.Driver;
using ERP.Domain.Utilities.String;
using ERP.Domain.DatabaseContextManager;
using CyroNor.WebOrd;

namespace CyroNor.Output
{
    /// <summary>
    /// Holds no state besides the two MongoDB names. Every setting is read from AppSettings on each
    /// access, so a changed setting takes effect on the next call.
    /// </summary>
    public static class DynaOrdOutput
    {
        /// <summary>
        /// Database and collection names used only by _saveToMongo when a MongoDB connection string
        /// is supplied.
        /// </summary>
        private static string _databaseName = "Jalvovik_Data";
        private static string _collectionName = "Webords";

        /// <summary>
        /// Read on every call to _createPurchaseOrderFileContent. When true, rows with the same
        /// product descriptions, delivery date and certification become one output line whose
        /// quantity is the group's sum.
        /// </summary>
        public static bool ShouldMergeRows
        {
            get
            {
                return AppSettings.GetValue<bool>("Webord.ShouldMergeRows");
            }
        }

        /// <summary>
        /// The company's own identifiers are written on every output line. The VAT field is padded
        /// and cut to 11 characters, the CAP field to 5 and the name to 40, so longer settings are
        /// truncated.
        /// </summary>
        public static string CompanyVat
        {
            get
            {
                return AppSettings.GetValue("Webord.FileParams.CompanyVat");
            }
        }

        public static string CompanyCap
        {
            get
            {
                return AppSettings.GetValue("Webord.FileParams.CompanyCap");
            }
        }

        public static string CompanyName
        {
            get
            {
                return AppSettings.GetValue("Webord.FileParams.CompanyName");
            }
        }

        /// <summary>
        /// Only its first five characters reach the file name. The value must be at least five
        /// characters long, because StringBuilder.Append with a count of 5 throws on a shorter
        /// string.
        /// </summary>
        public static string FileNameSourceOrganization
        {
            get
            {
                return AppSettings.GetValue("Webord.FileParams.FileNameSourceOrganization");
            }
        }

        /// <summary>
        /// Returns false without sending anything when the order produced no lines. Otherwise it
        /// returns the result of MailSender.Send. The MongoDB copy is written during file creation,
        /// before any mail is attempted.
        /// </summary>
        public static bool SendEmail(int purchaseOrderId, List<string> recipients, string mongoConnectionString = null)
        {
            string filePath = CreatePurchaseOrderFile(purchaseOrderId, mongoConnectionString);

            if (filePath != null)
            {
                // Opens the generated file with the operating system's default handler for .txt
                // files before the mail is built and sent.
                Process.Start(new ProcessStartInfo(filePath) { UseShellExecute = true });

                var mailSender = new MailSender(
                    AppSettings.GetValue("Webord.MailSettings.Sender"),
                    AppSettings.GetValue("Webord.MailSettings.SMTP"),
                    AppSettings.GetValue<int>("Webord.MailSettings.Port"),
                    AppSettings.GetValue("Webord.MailSettings.User"),
                    AppSettings.GetValue("Webord.MailSettings.Password"),
                    AppSettings.GetValue<bool>("Webord.MailSettings.IsSSLEnabled"));

                // The subject and attachment come from the temp file path, so the file must still
                // exist when the Attachment is created and sent.
                var email = _buildEmail(recipients, filePath);
                // Writes the file path and the mail settings, except the password, to the console
                // before sending.
                System.Console.WriteLine(filePath);
                System.Console.WriteLine(AppSettings.GetValue("Webord.MailSettings.Sender"));
                System.Console.WriteLine(AppSettings.GetValue("Webord.MailSettings.SMTP"));
                System.Console.WriteLine(AppSettings.GetValue<int>("Webord.MailSettings.Port"));
                System.Console.WriteLine(AppSettings.GetValue("Webord.MailSettings.User"));
                System.Console.WriteLine(AppSettings.GetValue<bool>("Webord.MailSettings.IsSSLEnabled"));
                

                System.Console.WriteLine(AppSettings.GetValue("Webord.MailSettings.MailBody"));

                return mailSender.Send(email);
            }

            return false;
        }

        /// <summary>
        /// Returns the full temp file path, or null when no row produced a line. In the null case
        /// nothing is written to MongoDB or to disk. The context is disposed when the method
        /// returns, so every lookup the row builder needs must happen inside this using block.
        /// </summary>
        public static string CreatePurchaseOrderFile(int purchaseOrderId, string mongoConnectionString = null)
        {
            using (var dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
            {
                // The includes load the supplier, currency, deposit, product groups,
                // certifications and production-order links that the row builder reads. First
                // throws InvalidOperationException when no order has this id.
                var purchaseOrder = dbContext.PurchaseOrders
                    .Include("Supplier")
                    .Include("PaymentMethod")
                    .Include("TransportType")
                    .Include("CarriageType")
                    .Include("Currency")
                    .Include("Deposit.City")
                    .Include("PurchaseOrderRows")
                    .Include("PurchaseOrderRows.ProductionOrderRow.Order")
                    .Include("PurchaseOrderRows.Product.ProductGroup")
                    .Include("PurchaseOrderRows.Certification")
                    .Where(x => x.Id == purchaseOrderId).First();

                // The same context is passed on so that per-row BOM, product, plant and note
                // queries run against it while it is still open.
                var output = _createPurchaseOrderFileContent(purchaseOrder, dbContext);

                if (output.Any())
                {
                    var purchaseOrderFilename = _buildPurchaseOrderFileName(purchaseOrder);
                    // The file name has no extension, so .txt is added here. _buildEmail later
                    // removes it again to form the subject.
                    var filePath = Path.Combine(Path.GetTempPath(), purchaseOrderFilename + ".txt");
                    // Lines are joined with the platform newline and no newline follows the last
                    // line.
                    var fileBody = String.Join(Environment.NewLine, output);

                    // The MongoDB insert happens before the file is written, so an exception from
                    // the insert leaves no file on disk.
                    _saveToMongo(purchaseOrderFilename, fileBody, mongoConnectionString);
                    File.WriteAllText(filePath, fileBody);

                    return filePath;
                }
            }

            return null;
        }

        /// <summary>
        /// Builds a 28-character name from fixed-width pieces; 1+1+5+1+2+1+6+1+10 gives the
        /// StringBuilder capacity of 28. For example, with organization setting "ABCDEF", document
        /// number "123" and time 14:03:27.1234567, the result is "f-ABCDE-oc-000123.1403271234".
        /// </summary>
        public static string _buildPurchaseOrderFileName(PurchaseOrder purchaseOrder)
        {
            var fileName = new StringBuilder(28);

            fileName.Append("f", 0, 1);
            fileName.Append("-", 0, 1);
            fileName.Append(FileNameSourceOrganization, 0, 5);
            fileName.Append("-", 0, 1);
            fileName.Append("oc", 0, 2);
            fileName.Append("-", 0, 1);
            // PadLeft brings short document numbers to six digits, and the count of 6 keeps only
            // the first six characters of a longer number.
            fileName.Append(purchaseOrder.DocumentNumber.PadLeft(6, '0'), 0, 6);
            fileName.Append(".", 0, 1);
            // The time of day drives uniqueness between files for the same order.
            // "14:03:27.1234567" loses its colons and dot to become "1403271234567", and only the
            // first ten characters are kept.
            fileName.Append(DateTime.Now.TimeOfDay.ToString().Replace(".", String.Empty).Replace(":", String.Empty), 0, 10);

            return fileName.ToString();
        }

        /// <summary>
        /// Deleted rows are skipped in both modes. Rows for which _getDynaOrdRow returns null or an
        /// empty string are dropped, so the returned list can be empty even when the order has
        /// rows.
        /// </summary>
        private static List<string> _createPurchaseOrderFileContent(PurchaseOrder purchaseOrder, ErpDatabaseContainer dbContext)
        {
            var output = new List<string>();

            if (ShouldMergeRows)
            {
                // Rows are grouped by product Description1, Description2, delivery date and
                // certification id. For example, two rows with the same keys and main quantities
                // 100 and 50 become one group with a quantity of 150.
                var purchaseOrderRows = purchaseOrder.PurchaseOrderRows.Where(x => !x.IsDeleted).GroupBy(x => new { x.Product.Description1, x.Product.Description2, x.DeliveryDate, x.CertificationId });
                foreach (var purchaseOrderRowsCollection in purchaseOrderRows.ToList())
                {
                    // The first row of the group supplies every field other than the quantities:
                    // row number, product, plant, price and notes all come from it.
                    var purchaseOrderRow = purchaseOrderRowsCollection.ToList().First();
                    var mainQuantity = purchaseOrderRowsCollection.ToList().Sum(x => x.MainQuantity);
                    var alternativeQuantity = purchaseOrderRowsCollection.ToList().Sum(x => x.AlternativeQuantity);
                    var productId = purchaseOrderRow.ProductId;
                    // The summed main quantity is what reaches the quantity field. The product id
                    // always comes from the group's first row, and since all grouped rows share
                    // the same descriptions it normally matches theirs.
                    var dynaOrdRow = _getDynaOrdRow(purchaseOrder, purchaseOrderRow, mainQuantity, alternativeQuantity, productId, dbContext);
                    if (!String.IsNullOrEmpty(dynaOrdRow))
                    {
                        output.Add(dynaOrdRow);
                    }
                }
            }
            else
            {
                // Without merging, each remaining row gives at most one line, in the collection's
                // order.
                foreach (var purchaseOrderRow in purchaseOrder.PurchaseOrderRows.Where(x => !x.IsDeleted).ToList())
                {
                    var mainQuantity = purchaseOrderRow.MainQuantity;
                    var alternativeQuantity = purchaseOrderRow.AlternativeQuantity;
                    var productId = purchaseOrderRow.ProductId;
                    var dynaOrdRow = _getDynaOrdRow(purchaseOrder, purchaseOrderRow, mainQuantity, alternativeQuantity, productId, dbContext);
                    if (!String.IsNullOrEmpty(dynaOrdRow))
                    {
                        output.Add(dynaOrdRow);
                    }
                }
            }
            return output;
            
        }

        /// <summary>
        /// Produces one fixed-width line, or null when the product is neither a component of
        /// another product's BOM nor has any sheet detail. Every field is first padded to at least
        /// its width and then appended with an explicit count, so it occupies exactly that many
        /// characters and longer values are cut on the right. With a certification code of at most
        /// 20 characters, each line in either layout adds up to 761 characters.
        /// </summary>
        private static string _getDynaOrdRow(PurchaseOrder purchaseOrder, PurchaseOrderRow purchaseOrderRow, decimal mainQuantity, decimal alternativeQuantity, int productId, ErpDatabaseContainer dbContext)
        {
            // Finds a BOM that lists this product among its components, excluding the product's
            // own BOM. The first such BOM supplies the quality, sheet size and scores for the BOM
            // layout.
            var componentBom = dbContext.Boms
                .Include("BomDetail.ProductionQuality.FluteDefinition")
                .Include("BomDetail.ProductionQuality.Outerliner")
                .Include("BomDetail.ProductionQuality.Flute1")
                .Include("BomDetail.ProductionQuality.Innerliner1")
                .Include("BomDetail.ProductionQuality.Flute2")
                .Include("BomDetail.ProductionQuality.Innerliner2")
                .Include("BomDetail.ProductionQuality.Flute3")
                .Include("BomDetail.ProductionQuality.Innerliner3")
                .Include("BomComponents.BomRouting.BomRoutingMaterials")
                .Include("BomScoreTypes.ScoreType")
                .Where(x => x.BomComponents.Any(y => y.ProductId == productId))
                .Where(x => x.ProductId != productId)
                .FirstOrDefault();

            if (componentBom != null)
            {
                var outputRow = new StringBuilder(763);
                // For suppliers whose first name contains the marker string, the supplier VAT and
                // CAP fields are replaced by fixed values. The same marker later switches the
                // quality block to the flute-plus-quality-code form.
                if (purchaseOrder.Supplier.Name1.Contains("PROGROUP"))
                {
                    outputRow.Append("00000000000".PadRight(11, ' '), 0, 11);
                    outputRow.Append("00011".PadRight(5, ' '), 0, 5);
                }
                else
                {
                    // Trim is applied before padding, so surrounding spaces in the stored VAT or
                    // CAP do not push characters out of the 11- and 5-character fields.
                    outputRow.Append(purchaseOrder.Supplier.VatNumber.Trim().PadRight(11, ' '), 0, 11);
                    outputRow.Append(purchaseOrder.Supplier.Cap.Trim().PadRight(5, ' '), 0, 5);
                }

                outputRow.Append(CompanyVat.PadRight(11, ' '), 0, 11);
                outputRow.Append(CompanyCap.PadRight(5, ' '), 0, 5);
                outputRow.Append(CompanyName.PadRight(40, ' '), 0, 40);
                outputRow.Append("OC", 0, 2);
                // PadLeft zero-fills short numbers: "123" becomes "00000123". A number longer than
                // eight characters keeps only its first eight.
                outputRow.Append(purchaseOrder.DocumentNumber.PadLeft(8, '0'), 0, 8);
                // In the BOM layout the stored row number is written unchanged. For example, row 3
                // is written as "0003".
                outputRow.Append(purchaseOrderRow.RowNumber.ToString().PadLeft(4, '0'), 0, 4);
                // Both dates are written as yyyyMMdd, so 5 March 2024 becomes "20240305".
                outputRow.Append(purchaseOrder.DocumentDate.ToString("yyyyMMdd"), 0, 8);
                outputRow.Append(purchaseOrderRow.DeliveryDate.ToString("yyyyMMdd"), 0, 8);

                // The 20-character reference field prefers the order's purchase request reference,
                // then the linked production order, and is otherwise blank.
                if (purchaseOrder.PurchaseRequestReference != null)
                {
                    outputRow.Append(purchaseOrder.PurchaseRequestReference.PadRight(20, ' '), 0, 20);
                }
                else if (purchaseOrderRow.ProductionOrderRow != null)
                {
                    // The reference joins the production order's document number with its row
                    // number plus one, formatted as two digits. For example, document "A123" and
                    // row number 0 give "A123.01". Null or empty parts are dropped, so no stray
                    // dot appears.
                    var components = new[] { purchaseOrderRow.ProductionOrderRow.Order.DocumentNumber?.Trim(), (purchaseOrderRow.ProductionOrderRow.RowNumber + 1).ToString("00")?.Trim() };
                    var cliRifVenReference = String.Join(".", components.Where(component => component != null && component != ""));
                    outputRow.Append(cliRifVenReference.PadRight(20, ' '), 0, 20);
                }
                else
                {
                    outputRow.Append(String.Empty.PadRight(20, ' '), 0, 20);
                }

                // The group code fills 2 characters, padded on the right. The product code fills
                // 8, padded on the left with spaces, and is followed by 10 blanks.
                outputRow.Append(purchaseOrderRow.Product.ProductGroup.Code.PadRight(2, ' '), 0, 2);
                outputRow.Append(purchaseOrderRow.Product.Code.PadLeft(8, ' '), 0, 8);
                outputRow.Append(String.Empty.PadRight(10, ' '), 0, 10);

                // All three forms of the quality block are exactly 45 characters, which keeps the
                // sheet size and later columns at the same position. The per-layer form is 3 + 7×5
                // + 7 = 45, the blank form sums to 45, and the marked-supplier form is 3 + 42 =
                // 45.
                if (!purchaseOrder.Supplier.Name1.Contains("PROGROUP"))
                {
                    if (componentBom.BomDetail.ProductionQuality != null)
                    {
                        if (componentBom.BomDetail.ProductionQuality.FluteDefinition != null)
                        {
                            // The flute definition code is upper-cased and fills 3 characters.
                            outputRow.Append(componentBom.BomDetail.ProductionQuality.FluteDefinition.Code.ToUpper().PadRight(3, ' '), 0, 3);
                        }
                        else
                        {
                            outputRow.Append(String.Empty.PadRight(3, ' '), 0, 3);
                        }
                        if (componentBom.BomDetail.ProductionQuality.Outerliner != null)
                        {
                            // Each layer code is split on spaces. The first part fills 3
                            // characters and the second fills 2, so a present layer's code must
                            // contain a space, or indexing [1] throws IndexOutOfRangeException.
                            outputRow.Append(componentBom.BomDetail.ProductionQuality.Outerliner.Code.ToUpper().Split(' ')[0].PadRight(3, ' '), 0, 3);
                            outputRow.Append(componentBom.BomDetail.ProductionQuality.Outerliner.Code.ToUpper().Split(' ')[1].PadRight(2, ' '), 0, 2);
                        }
                        else
                        {
                            outputRow.Append(String.Empty.PadRight(3, ' '), 0, 3);
                            outputRow.Append(String.Empty.PadRight(2, ' '), 0, 2);
                        }
                        // One blank follows each 5-character layer, giving seven separators after
                        // the seven layers.
                        outputRow.Append(String.Empty.PadLeft(1, ' '), 0, 1);
                        if (componentBom.BomDetail.ProductionQuality.Flute1 != null)
                        {
                            outputRow.Append(componentBom.BomDetail.ProductionQuality.Flute1.Code.ToUpper().Split(' ')[0].PadRight(3, ' '), 0, 3);
                            outputRow.Append(componentBom.BomDetail.ProductionQuality.Flute1.Code.ToUpper().Split(' ')[1].PadRight(2, ' '), 0, 2);
                        }
                        else
                        {
                            outputRow.Append(String.Empty.PadRight(3, ' '), 0, 3);
                            outputRow.Append(String.Empty.PadRight(2, ' '), 0, 2);
                        }
                        outputRow.Append(String.Empty.PadLeft(1, ' '), 0, 1);
                        if (componentBom.BomDetail.ProductionQuality.Innerliner1 != null)
                        {
                            outputRow.Append(componentBom.BomDetail.ProductionQuality.Innerliner1.Code.ToUpper().Split(' ')[0].PadRight(3, ' '), 0, 3);
                            outputRow.Append(componentBom.BomDetail.ProductionQuality.Innerliner1.Code.ToUpper().Split(' ')[1].PadRight(2, ' '), 0, 2);
                        }
                        else
                        {
                            outputRow.Append(String.Empty.PadRight(3, ' '), 0, 3);
                            outputRow.Append(String.Empty.PadRight(2, ' '), 0, 2);
                        }
                        outputRow.Append(String.Empty.PadLeft(1, ' '), 0, 1);

                        if (componentBom.BomDetail.ProductionQuality.Flute2 != null)
                        {
                            outputRow.Append(componentBom.BomDetail.ProductionQuality.Flute2.Code.ToUpper().Split(' ')[0].PadRight(3, ' '), 0, 3);
                            outputRow.Append(componentBom.BomDetail.ProductionQuality.Flute2.Code.ToUpper().Split(' ')[1].PadRight(2, ' '), 0, 2);
                        }
                        else
                        {
                            outputRow.Append(String.Empty.PadRight(3, ' '), 0, 3);
                            outputRow.Append(String.Empty.PadRight(2, ' '), 0, 2);
                        }
                        outputRow.Append(String.Empty.PadLeft(1, ' '), 0, 1);
                        if (componentBom.BomDetail.ProductionQuality.Innerliner2 != null)
                        {
                            outputRow.Append(componentBom.BomDetail.ProductionQuality.Innerliner2.Code.ToUpper().Split(' ')[0].PadRight(3, ' '), 0, 3);
                            outputRow.Append(componentBom.BomDetail.ProductionQuality.Innerliner2.Code.ToUpper().Split(' ')[1].PadRight(2, ' '), 0, 2);
                        }
                        else
                        {
                            outputRow.Append(String.Empty.PadRight(3, ' '), 0, 3);
                            outputRow.Append(String.Empty.PadRight(2, ' '), 0, 2);
                        }
                        outputRow.Append(String.Empty.PadLeft(1, ' '), 0, 1);

                        if (componentBom.BomDetail.ProductionQuality.Flute3 != null)
                        {
                            outputRow.Append(componentBom.BomDetail.ProductionQuality.Flute3.Code.ToUpper().Split(' ')[0].PadRight(3, ' '), 0, 3);
                            outputRow.Append(componentBom.BomDetail.ProductionQuality.Flute3.Code.ToUpper().Split(' ')[1].PadRight(2, ' '), 0, 2);
                        }
                        else
                        {
                            outputRow.Append(String.Empty.PadRight(3, ' '), 0, 3);
                            outputRow.Append(String.Empty.PadRight(2, ' '), 0, 2);
                        }
                        outputRow.Append(String.Empty.PadLeft(1, ' '), 0, 1);
                        if (componentBom.BomDetail.ProductionQuality.Innerliner3 != null)
                        {
                            outputRow.Append(componentBom.BomDetail.ProductionQuality.Innerliner3.Code.ToUpper().Split(' ')[0].PadRight(3, ' '), 0, 3);
                            outputRow.Append(componentBom.BomDetail.ProductionQuality.Innerliner3.Code.ToUpper().Split(' ')[1].PadRight(2, ' '), 0, 2);
                        }
                        else
                        {
                            outputRow.Append(String.Empty.PadRight(3, ' '), 0, 3);
                            outputRow.Append(String.Empty.PadRight(2, ' '), 0, 2);
                        }
                        outputRow.Append(String.Empty.PadLeft(1, ' '), 0, 1);
                    }
                    else
                    {
                        // With no production quality, the whole 45-character block is written as
                        // blanks, in the same widths as the per-layer form. The last 7 covers the
                        // final 5-character layer together with its trailing separator.
                        outputRow.Append(String.Empty.PadRight(3, ' '), 0, 3);
                        outputRow.Append(String.Empty.PadRight(3, ' '), 0, 3);
                        outputRow.Append(String.Empty.PadRight(2, ' '), 0, 2);
                        outputRow.Append(String.Empty.PadLeft(1, ' '), 0, 1);
                        outputRow.Append(String.Empty.PadRight(3, ' '), 0, 3);
                        outputRow.Append(String.Empty.PadRight(2, ' '), 0, 2);
                        outputRow.Append(String.Empty.PadLeft(1, ' '), 0, 1);

                        outputRow.Append(String.Empty.PadRight(3, ' '), 0, 3);
                        outputRow.Append(String.Empty.PadRight(2, ' '), 0, 2);
                        outputRow.Append(String.Empty.PadLeft(1, ' '), 0, 1);
                        outputRow.Append(String.Empty.PadRight(3, ' '), 0, 3);
                        outputRow.Append(String.Empty.PadRight(2, ' '), 0, 2);
                        outputRow.Append(String.Empty.PadLeft(1, ' '), 0, 1);

                        outputRow.Append(String.Empty.PadRight(3, ' '), 0, 3);
                        outputRow.Append(String.Empty.PadRight(2, ' '), 0, 2);
                        outputRow.Append(String.Empty.PadLeft(1, ' '), 0, 1);
                        outputRow.Append(String.Empty.PadRight(3, ' '), 0, 3);
                        outputRow.Append(String.Empty.PadRight(2, ' '), 0, 2);
                        outputRow.Append(String.Empty.PadRight(7, ' '), 0, 7);
                    }
                }
                else
                {
                    // Quality comes from the product's own BOM when the product is a corrugated
                    // sheet. It is replaced by the sheet detail quality when the group treatment
                    // matches the configured id. If neither applies, quality stays null and the
                    // flute and quality codes are written as blanks.
                    Quality quality = null;

                    // Setting ids are compared with the product's material type and group
                    // treatment. The numbers they hold come from configuration, not from this
                    // code.
                    var corrugateSheetProductType = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.ProductGroupProductTypes:CorrugatedSheet");

                    // A separate, untracked read of the ordered product is made so that its
                    // group's material and treatment can be checked.
                    var orderProduct = dbContext.Products
                        .AsNoTracking()
                        .Include("ProductGroup.Material")
                        .Where(x => x.Id == purchaseOrderRow.ProductId)
                        .FirstOrDefault();

                    // Only products whose group material has the corrugated-sheet type get a
                    // quality. For any other product, the flute and quality code are written as
                    // blanks.
                    if (orderProduct != null && orderProduct.ProductGroup.Material.ProductTypeId == corrugateSheetProductType)
                    {
                        // The quality is taken from the BOM that contains this product as a
                        // component. When several exist, whichever row the database returns first
                        // is used.
                        var bomComponent = dbContext.BomComponents
                            .AsNoTracking()
                            .Include("Bom.BomDetail.ProductionQuality")
                            .Where(x => x.ProductId == purchaseOrderRow.ProductId)
                            .FirstOrDefault();

                        if (bomComponent != null)
                        {
                            quality = bomComponent.Bom.BomDetail.ProductionQuality;
                        }

                        var impregnatedTreatmentItemId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.ProductGroupTreatments:Stock");
                        // When the treatment matches, the sheet detail's quality replaces the BOM
                        // quality, but only if a sheet detail exists. Otherwise the BOM quality is
                        // kept.
                        if (orderProduct.ProductGroup.TreatmentId == impregnatedTreatmentItemId)
                        {
                            var productSheetDetail = dbContext.ProductSheetDetails
                                .AsNoTracking()
                                .Include("Quality")
                                .Where(x => x.ProductId == purchaseOrderRow.ProductId)
                                .FirstOrDefault();

                            if (productSheetDetail != null)
                            {
                                quality = productSheetDetail.Quality;
                            }
                        }
                    }

                    // The flute code is looked up by the quality's FluteId and upper-cased. A null
                    // quality or a missing flute definition becomes three blanks.
                    outputRow.Append(((quality == null ? null : dbContext.FluteDefinitions.Where(x => x.Id == quality.FluteId).Select(x => x.Code).FirstOrDefault()) ?? String.Empty).ToUpper().PadRight(3, ' '), 0, 3);
                    // Quality codes for this supplier are kept in an additional field named
                    // "ProgroupQualityCode", keyed on the quality id. A missing one is written as
                    // blanks.
                    var qualityCode = quality == null ? null : dbContext.AdditionalFields.Where(x => !x.IsDeleted && x.RecordId == quality.Id && x.AdditionalFieldDefinition.Name == "ProgroupQualityCode").Select(x => x.Value).FirstOrDefault();
                    outputRow.Append((qualityCode ?? String.Empty).PadRight(42, ' '), 0, 42);
                }

                // Five zeros are followed by sheet width and length, each zero-filled to 4 digits.
                // For example, a width of 850 becomes "0850".
                outputRow.Append(String.Empty.PadLeft(5, '0'), 0, 5);
                outputRow.Append(componentBom.BomDetail.SheetWidth.ToString().PadLeft(4, '0'), 0, 4);
                outputRow.Append(componentBom.BomDetail.SheetLength.ToString().PadLeft(4, '0'), 0, 4);

                // "S" marks a BOM with a positive total of vertical score values, and "N" marks
                // anything else. The check runs in its own database context.
                if (_isScored(componentBom))
                {
                    outputRow.Append("S", 0, 1);
                }
                else
                {
                    outputRow.Append("N", 0, 1);
                }

                // The unit markers "NR" and "MQ" surround the quantity. Each marker is padded to 3
                // characters.
                outputRow.Append("NR".PadRight(3, ' '), 0, 3);
                // Only the whole part of the quantity is written, zero-filled to 6 digits: 150.7
                // becomes "000150".
                outputRow.Append(Math.Truncate(mainQuantity).ToString().PadLeft(6, '0'), 0, 6);
                outputRow.Append("MQ".PadRight(3, ' '), 0, 3);

                // Euro orders leave the 3-character currency field blank. Other codes are padded
                // with zeros to 3 and cut at 3.
                if (purchaseOrder.Currency.Code == "EUR")
                {
                    outputRow.Append(String.Empty.PadRight(3, ' '), 0, 3);
                }
                else
                {
                    outputRow.Append(purchaseOrder.Currency.Code.ToString().PadRight(3, '0'), 0, 3);
                }
                // The unit price is split into a 5-digit whole part and 5 decimal digits. For
                // example, 12.345 gives "00012" and then 0.345 × 100000 = 34500, so "34500".
                // Digits beyond the fifth decimal are dropped by the Int32 cast.
                outputRow.Append(Math.Truncate(purchaseOrderRow.InvoiceValuePerUnit).ToString().PadLeft(5, '0'), 0, 5);
                decimal decimalPart = (purchaseOrderRow.InvoiceValuePerUnit - Math.Truncate(purchaseOrderRow.InvoiceValuePerUnit));
                outputRow.Append(((Int32)((decimalPart % 1) * 100000)).ToString().PadLeft(5, '0'), 0, 5);
                // Two 4-character fields are written as zeros.
                outputRow.Append(String.Empty.PadRight(4, '0'), 0, 4);
                outputRow.Append(String.Empty.PadRight(4, '0'), 0, 4);

                // Only non-deleted BOM score types with orientation id 156 go into the score
                // slots, in ascending Sequence.
                var scoreTypes = componentBom.BomScoreTypes
                                .Where(x => x.OrientationId == 156 && !x.IsDeleted)
                                .OrderBy(x => x.Sequence)
                                .ToList();

                // There are always 20 slots of a 4-digit value plus a 1-character type code.
                // Missing slots become "0000" and a blank, and score types beyond the twentieth
                // are ignored.
                for (int i = 0; i < 20; i++)
                {
                    if (scoreTypes.Any() && scoreTypes.Count >= i + 1)
                    {
                        outputRow.Append(scoreTypes[i].Value.ToString().PadLeft(4, '0'), 0, 4);
                        outputRow.Append(scoreTypes[i].ScoreType.ExternalCode.PadLeft(1, ' '), 0, 1);
                    }
                    else
                    {
                        outputRow.Append(String.Empty.PadLeft(4, '0'), 0, 4);
                        outputRow.Append(String.Empty.PadLeft(1, ' '), 0, 1);
                    }
                }

                outputRow.Append(String.Empty.PadLeft(1, ' '), 0, 1);
                outputRow.Append(String.Empty.PadLeft(1, ' '), 0, 1);

                // The 98-character destination block (6 + 30 + 30 + 30 + 2) comes from the row's
                // plant when PlantId is set and non-zero, and otherwise from the order's deposit.
                if (!purchaseOrderRow.PlantId.IsNullOrZero())
                {
                    // FirstOrDefault is dereferenced directly, so the plant id must match an
                    // existing plant, and its name, address and city must be non-null.
                    var plant = dbContext.Plants.Include("City").Where(x => x.Id == purchaseOrderRow.PlantId).FirstOrDefault();
                    outputRow.Append(plant.ExternalCode.PadRight(6, ' '), 0, 6);
                    outputRow.Append(plant.Name1.PadRight(30, ' '), 0, 30);
                    outputRow.Append(plant.Address.PadRight(30, ' '), 0, 30);
                    outputRow.Append(plant.City.Name.PadRight(30, ' '), 0, 30);
                    outputRow.Append(string.Empty.PadRight(2, ' '), 0, 2);
                }
                else
                {
                    outputRow.Append(purchaseOrder.Deposit.ExternalCode.PadRight(6, ' '), 0, 6);
                    outputRow.Append(purchaseOrder.Deposit.Description.PadRight(30, ' '), 0, 30);
                    outputRow.Append(purchaseOrder.Deposit.Address.PadRight(30, ' '), 0, 30);
                    outputRow.Append(purchaseOrder.Deposit.City.Name.PadRight(30, ' '), 0, 30);
                    outputRow.Append(string.Empty.PadRight(2, ' '), 0, 2);
                }

                // Four zeros, one zero and two blanks fill the fixed 7-character block before the
                // certification field.
                outputRow.Append(String.Empty.PadLeft(4, '0'), 0, 4);
                outputRow.Append(String.Empty.PadLeft(1, '0'), 0, 1);
                outputRow.Append(String.Empty.PadLeft(1, ' '), 0, 1);
                outputRow.Append(String.Empty.PadLeft(1, ' '), 0, 1);

                // The certification code is written only when the WebordManager._isFenlelio flag
                // is set and the row has a certification. Unlike the other fields, it is appended
                // without a count, so the whole code is written, padded with '0' to at least 20
                // characters.
                if (WebordManager._isFenlelio)
                {
                    if (!purchaseOrderRow.CertificationId.IsNullOrZero())
                    {
                        outputRow.Append(purchaseOrderRow.Certification.Code.PadRight(20, '0'));
                    }
                    else
                    {
                        outputRow.Append(string.Empty.PadRight(20, ' '));
                    }
                }
                else
                {
                    outputRow.Append(string.Empty.PadRight(20, ' '));
                }

                // _split always yields five 60-character chunks, so the notes take exactly 300
                // characters.
                var noteLines = _split(_getNoteString(purchaseOrderRow, dbContext), 60);
                for (int i = 0; i < 5; i++)
                {
                    // Each carriage return or line feed becomes one space, which keeps the note on
                    // the same line without changing the chunk length.
                    outputRow.Append(noteLines[i].Replace("\r", " ").Replace("\n", " ").PadRight(60, ' '), 0, 60);
                }

                return outputRow.ToString();
            }

            // This query is reached only when no other product's BOM uses this product. It loads
            // the product's sheet details with their quality layers and score types for the sheet
            // layout.
            var product = dbContext.Products
                .Include("Certification")
                .Include("ProductSheetDetails")
                .Include("ProductSheetDetails.Quality")
                .Include("ProductSheetDetails.Quality.FluteDefinition")
                .Include("ProductSheetDetails.Quality.Outerliner")
                .Include("ProductSheetDetails.Quality.Flute1")
                .Include("ProductSheetDetails.Quality.Innerliner1")
                .Include("ProductSheetDetails.Quality.Flute2")
                .Include("ProductSheetDetails.Quality.Innerliner2")
                .Include("ProductSheetDetails.Quality.Flute3")
                .Include("ProductSheetDetails.Quality.Innerliner3")
                .Include("ProductSheetDetails.ProductSheetDetailScoreTypes")
                .Include("ProductSheetDetails.ProductSheetDetailScoreTypes.ScoreType")
                .Where(x => x.Id == productId)
                .FirstOrDefault();

            // Returns null further down when the product is missing or has no sheet detail, so the
            // caller drops the row.
            if (product != null && product.ProductSheetDetails.FirstOrDefault() != null)
            {
                // Only the first sheet detail in the loaded collection is used.
                var productSheetDetail = product.ProductSheetDetails.FirstOrDefault();
                var outputRow = new StringBuilder(743);
                if (purchaseOrder.Supplier.Name1.Contains("PROGROUP"))
                {
                    outputRow.Append("00000000000".PadRight(11, ' '), 0, 11);
                    outputRow.Append("00011".PadRight(5, ' '), 0, 5);
                }
                else
                {
                    outputRow.Append(purchaseOrder.Supplier.VatNumber.Trim().PadRight(11, ' '), 0, 11);
                    outputRow.Append(purchaseOrder.Supplier.Cap.Trim().PadRight(5, ' '), 0, 5);
                }

                outputRow.Append(CompanyVat.PadRight(11, ' '), 0, 11);
                outputRow.Append(CompanyCap.PadRight(5, ' '), 0, 5);
                outputRow.Append(CompanyName.PadRight(40, ' '), 0, 40);
                outputRow.Append("OC", 0, 2);
                outputRow.Append(purchaseOrder.DocumentNumber.PadLeft(8, '0'), 0, 8);
                // In the sheet layout the stored row number minus one is written. For example, row
                // 3 becomes "0003" - 1 = "0002".
                outputRow.Append((purchaseOrderRow.RowNumber - 1).ToString().PadLeft(4, '0'), 0, 4);
                outputRow.Append(purchaseOrder.DocumentDate.ToString("yyyyMMdd"), 0, 8);
                outputRow.Append(purchaseOrderRow.DeliveryDate.ToString("yyyyMMdd"), 0, 8);

                // This layout has no production-order fallback: without a purchase request
                // reference, the field is 20 blanks.
                if (purchaseOrder.PurchaseRequestReference != null)
                {
                    outputRow.Append(purchaseOrder.PurchaseRequestReference.PadRight(20, ' '), 0, 20);
                }
                else
                {
                    outputRow.Append(String.Empty.PadRight(20, ' '), 0, 20);
                }

                outputRow.Append(purchaseOrderRow.Product.ProductGroup.Code.PadRight(2, ' '), 0, 2);
                outputRow.Append(purchaseOrderRow.Product.Code.PadLeft(8, ' '), 0, 8);
                outputRow.Append(String.Empty.PadRight(10, ' '), 0, 10);

                if (!purchaseOrder.Supplier.Name1.Contains("PROGROUP"))
                {
                    if (productSheetDetail.Quality != null)
                    {
                        if (productSheetDetail.Quality.FluteDefinition != null)
                        {
                            outputRow.Append(productSheetDetail.Quality.FluteDefinition.Code.ToUpper().PadRight(3, ' '), 0, 3);
                        }
                        else
                        {
                            outputRow.Append(String.Empty.PadRight(3, ' '), 0, 3);
                        }
                        if (productSheetDetail.Quality.Outerliner != null)
                        {
                            outputRow.Append(productSheetDetail.Quality.Outerliner.Code.ToUpper().Split(' ')[0].PadRight(3, ' '), 0, 3);
                            outputRow.Append(productSheetDetail.Quality.Outerliner.Code.ToUpper().Split(' ')[1].PadRight(2, ' '), 0, 2);
                        }
                        else
                        {
                            outputRow.Append(String.Empty.PadRight(3, ' '), 0, 3);
                            outputRow.Append(String.Empty.PadRight(2, ' '), 0, 2);
                        }
                        outputRow.Append(String.Empty.PadLeft(1, ' '), 0, 1);
                        if (productSheetDetail.Quality.Flute1 != null)
                        {
                            outputRow.Append(productSheetDetail.Quality.Flute1.Code.ToUpper().Split(' ')[0].PadRight(3, ' '), 0, 3);
                            outputRow.Append(productSheetDetail.Quality.Flute1.Code.ToUpper().Split(' ')[1].PadRight(2, ' '), 0, 2);
                        }
                        else
                        {
                            outputRow.Append(String.Empty.PadRight(3, ' '), 0, 3);
                            outputRow.Append(String.Empty.PadRight(2, ' '), 0, 2);
                        }
                        outputRow.Append(String.Empty.PadLeft(1, ' '), 0, 1);
                        if (productSheetDetail.Quality.Innerliner1 != null)
                        {
                            outputRow.Append(productSheetDetail.Quality.Innerliner1.Code.ToUpper().Split(' ')[0].PadRight(3, ' '), 0, 3);
                            outputRow.Append(productSheetDetail.Quality.Innerliner1.Code.ToUpper().Split(' ')[1].PadRight(2, ' '), 0, 2);
                        }
                        else
                        {
                            outputRow.Append(String.Empty.PadRight(3, ' '), 0, 3);
                            outputRow.Append(String.Empty.PadRight(2, ' '), 0, 2);
                        }
                        outputRow.Append(String.Empty.PadLeft(1, ' '), 0, 1);

                        if (productSheetDetail.Quality.Flute2 != null)
                        {
                            outputRow.Append(productSheetDetail.Quality.Flute2.Code.ToUpper().Split(' ')[0].PadRight(3, ' '), 0, 3);
                            outputRow.Append(productSheetDetail.Quality.Flute2.Code.ToUpper().Split(' ')[1].PadRight(2, ' '), 0, 2);
                        }
                        else
                        {
                            outputRow.Append(String.Empty.PadRight(3, ' '), 0, 3);
                            outputRow.Append(String.Empty.PadRight(2, ' '), 0, 2);
                        }
                        outputRow.Append(String.Empty.PadLeft(1, ' '), 0, 1);
                        if (productSheetDetail.Quality.Innerliner2 != null)
                        {
                            outputRow.Append(productSheetDetail.Quality.Innerliner2.Code.ToUpper().Split(' ')[0].PadRight(3, ' '), 0, 3);
                            outputRow.Append(productSheetDetail.Quality.Innerliner2.Code.ToUpper().Split(' ')[1].PadRight(2, ' '), 0, 2);
                        }
                        else
                        {
                            outputRow.Append(String.Empty.PadRight(3, ' '), 0, 3);
                            outputRow.Append(String.Empty.PadRight(2, ' '), 0, 2);
                        }
                        outputRow.Append(String.Empty.PadLeft(1, ' '), 0, 1);

                        if (productSheetDetail.Quality.Flute3 != null)
                        {
                            outputRow.Append(productSheetDetail.Quality.Flute3.Code.ToUpper().Split(' ')[0].PadRight(3, ' '), 0, 3);
                            outputRow.Append(productSheetDetail.Quality.Flute3.Code.ToUpper().Split(' ')[1].PadRight(2, ' '), 0, 2);
                        }
                        else
                        {
                            outputRow.Append(String.Empty.PadRight(3, ' '), 0, 3);
                            outputRow.Append(String.Empty.PadRight(2, ' '), 0, 2);
                        }
                        outputRow.Append(String.Empty.PadLeft(1, ' '), 0, 1);
                        if (productSheetDetail.Quality.Innerliner3 != null)
                        {
                            outputRow.Append(productSheetDetail.Quality.Innerliner3.Code.ToUpper().Split(' ')[0].PadRight(3, ' '), 0, 3);
                            outputRow.Append(productSheetDetail.Quality.Innerliner3.Code.ToUpper().Split(' ')[1].PadRight(2, ' '), 0, 2);
                        }
                        else
                        {
                            outputRow.Append(String.Empty.PadRight(3, ' '), 0, 3);
                            outputRow.Append(String.Empty.PadRight(2, ' '), 0, 2);
                        }
                        outputRow.Append(String.Empty.PadLeft(1, ' '), 0, 1);
                    }
                    else
                    {
                        outputRow.Append(String.Empty.PadRight(3, ' '), 0, 3);
                        outputRow.Append(String.Empty.PadRight(3, ' '), 0, 3);
                        outputRow.Append(String.Empty.PadRight(2, ' '), 0, 2);
                        outputRow.Append(String.Empty.PadLeft(1, ' '), 0, 1);
                        outputRow.Append(String.Empty.PadRight(3, ' '), 0, 3);
                        outputRow.Append(String.Empty.PadRight(2, ' '), 0, 2);
                        outputRow.Append(String.Empty.PadLeft(1, ' '), 0, 1);

                        outputRow.Append(String.Empty.PadRight(3, ' '), 0, 3);
                        outputRow.Append(String.Empty.PadRight(2, ' '), 0, 2);
                        outputRow.Append(String.Empty.PadLeft(1, ' '), 0, 1);
                        outputRow.Append(String.Empty.PadRight(3, ' '), 0, 3);
                        outputRow.Append(String.Empty.PadRight(2, ' '), 0, 2);
                        outputRow.Append(String.Empty.PadLeft(1, ' '), 0, 1);

                        outputRow.Append(String.Empty.PadRight(3, ' '), 0, 3);
                        outputRow.Append(String.Empty.PadRight(2, ' '), 0, 2);
                        outputRow.Append(String.Empty.PadLeft(1, ' '), 0, 1);
                        outputRow.Append(String.Empty.PadRight(3, ' '), 0, 3);
                        outputRow.Append(String.Empty.PadRight(2, ' '), 0, 2);
                        outputRow.Append(String.Empty.PadRight(7, ' '), 0, 7);
                    }
                }
                else
                {
                    // A sheet detail without a quality, or a quality without a code, is written as
                    // blanks, as in the BOM layout.
                    outputRow.Append(((productSheetDetail.Quality == null ? null : dbContext.FluteDefinitions.Where(x => x.Id == productSheetDetail.Quality.FluteId).Select(x => x.Code).FirstOrDefault()) ?? String.Empty).ToUpper().PadRight(3, ' '), 0, 3);
                    var qualityCode = productSheetDetail.Quality == null ? null : dbContext.AdditionalFields.Where(x => !x.IsDeleted && x.RecordId == productSheetDetail.Quality.Id && x.AdditionalFieldDefinition.Name == "ProgroupQualityCode").Select(x => x.Value).FirstOrDefault();
                    outputRow.Append((qualityCode ?? String.Empty).PadRight(42, ' '), 0, 42);
                }

                // Sheet size comes from the sheet detail itself instead of a BOM detail, with the
                // same 4-digit zero-filled widths.
                outputRow.Append(String.Empty.PadLeft(5, '0'), 0, 5);
                outputRow.Append(productSheetDetail.SheetWidth.ToString().PadLeft(4, '0'), 0, 4);
                outputRow.Append(productSheetDetail.SheetLength.ToString().PadLeft(4, '0'), 0, 4);

                if (_isScored(productSheetDetail))
                {
                    outputRow.Append("S", 0, 1);
                }
                else
                {
                    outputRow.Append("N", 0, 1);
                }

                outputRow.Append("NR".PadRight(3, ' '), 0, 3);
                outputRow.Append(Math.Truncate(mainQuantity).ToString().PadLeft(6, '0'), 0, 6);
                outputRow.Append("MQ".PadRight(3, ' '), 0, 3);
                // Here the currency code is written for every currency, including euro, padded
                // with '0' to 3.
                outputRow.Append(purchaseOrder.Currency.Code.ToString().PadRight(3, '0'), 0, 3);
                outputRow.Append(Math.Truncate(purchaseOrderRow.InvoiceValuePerUnit).ToString().PadLeft(5, '0'), 0, 5);
                decimal decimalPart = (purchaseOrderRow.InvoiceValuePerUnit - Math.Truncate(purchaseOrderRow.InvoiceValuePerUnit));
                outputRow.Append(((Int32)((decimalPart % 1) * 100000)).ToString().PadLeft(5, '0'), 0, 5);
                outputRow.Append(String.Empty.PadRight(4, '0'), 0, 4);
                outputRow.Append(String.Empty.PadRight(4, '0'), 0, 4);

                // Every non-deleted sheet-detail score type is used, with no orientation filter,
                // in ascending Sequence.
                var scoreTypes = productSheetDetail.ProductSheetDetailScoreTypes
                                .Where(x => !x.IsDeleted)
                                .OrderBy(x => x.Sequence)
                                .ToList();

                for (int i = 0; i < 20; i++)
                {
                    if (scoreTypes.Any() && scoreTypes.Count >= i + 1)
                    {
                        outputRow.Append(scoreTypes[i].Value.ToString().PadLeft(4, '0'), 0, 4);
                        outputRow.Append(scoreTypes[i].ScoreType.ExternalCode.PadLeft(1, ' '), 0, 1);
                    }
                    else
                    {
                        outputRow.Append(String.Empty.PadLeft(4, '0'), 0, 4);
                        outputRow.Append(String.Empty.PadLeft(1, ' '), 0, 1);
                    }
                }

                outputRow.Append(String.Empty.PadLeft(1, ' '), 0, 1);
                outputRow.Append(String.Empty.PadLeft(1, ' '), 0, 1);

                if (!purchaseOrderRow.PlantId.IsNullOrZero())
                {
                    var plant = dbContext.Plants.Include("City").Where(x => x.Id == purchaseOrderRow.PlantId).FirstOrDefault();
                    outputRow.Append(plant.ExternalCode.PadRight(6, ' '), 0, 6);
                    outputRow.Append(plant.Name1.PadRight(30, ' '), 0, 30);
                    outputRow.Append(plant.Address.PadRight(30, ' '), 0, 30);
                    outputRow.Append(plant.City.Name.PadRight(30, ' '), 0, 30);
                    outputRow.Append(string.Empty.PadRight(2, ' '), 0, 2);
                }
                else
                {
                    outputRow.Append(purchaseOrder.Deposit.ExternalCode.PadRight(6, ' '), 0, 6);
                    outputRow.Append(purchaseOrder.Deposit.Description.PadRight(30, ' '), 0, 30);
                    outputRow.Append(purchaseOrder.Deposit.Address.PadRight(30, ' '), 0, 30);
                    outputRow.Append(purchaseOrder.Deposit.City.Name.PadRight(30, ' '), 0, 30);
                    outputRow.Append(string.Empty.PadRight(2, ' '), 0, 2);
                }

                outputRow.Append(String.Empty.PadLeft(4, '0'), 0, 4);
                outputRow.Append(String.Empty.PadLeft(1, '0'), 0, 1);
                outputRow.Append(String.Empty.PadLeft(1, ' '), 0, 1);
                outputRow.Append(String.Empty.PadLeft(1, ' '), 0, 1);

                if (WebordManager._isFenlelio)
                {
                    if (!purchaseOrderRow.CertificationId.IsNullOrZero())
                    {
                        outputRow.Append(purchaseOrderRow.Certification.Code.PadRight(20, '0'));
                    }
                    else
                    {
                        outputRow.Append(string.Empty.PadRight(20, ' '));
                    }
                }
                else
                {
                    outputRow.Append(string.Empty.PadRight(20, ' '));
                }

                var noteLines = _split(_getNoteString(purchaseOrderRow, dbContext), 60);
                for (int i = 0; i < 5; i++)
                {
                    outputRow.Append(noteLines[i].Replace("\r", " ").Replace("\n", " ").PadRight(60, ' '), 0, 60);
                }

                return outputRow.ToString();
            }
            // Neither a parent BOM nor a sheet detail was found, so the row is skipped by the
            // caller.
            return null;
        }

        /// <summary>
        /// Sums the values of the BOM's non-deleted score types whose orientation matches the
        /// configured vertical id. The BOM counts as scored only when the sum is positive.
        /// </summary>
        private static bool _isScored(Bom bom)
        {
            var verticalId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.ScoreOrientation:Vertical");
            // A new context is opened per call instead of reusing the caller's, so the query reads
            // directly from the database.
            using (var scope = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
            {
                scope.Configuration.LazyLoadingEnabled = false;
                // DefaultIfEmpty(0) makes a BOM with no matching score types sum to 0, meaning not
                // scored.
                var estimatedSheetHeight =
                    (scope.BomsScoreTypes
                    .Where(x => x.BomId == bom.Id && x.OrientationId == verticalId && !x.IsDeleted)
                    .Select(x => x.Value)).DefaultIfEmpty(0).Sum();

                return estimatedSheetHeight > 0;
            }
        }

        /// <summary>
        /// The same test for a sheet detail, but every non-deleted score type counts regardless of
        /// orientation.
        /// </summary>
        private static bool _isScored(ProductSheetDetail productSheetDetail)
        {
            using (var scope = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
            {
                scope.Configuration.LazyLoadingEnabled = false;
                var estimatedSheetHeight =
                    (scope.ProductSheetDetailsScoreTypes
                    .Where(x => x.ProductSheetDetailId == productSheetDetail.Id && !x.IsDeleted)
                    .Select(x => x.Value)).DefaultIfEmpty(0).Sum();

                return estimatedSheetHeight > 0;
            }
        }

        /// <summary>
        /// Pads the text to 300 characters and cuts it into five 60-character pieces. For example,
        /// 130 characters of text give pieces 0–59, 60–119, then 120–129 followed by 50 blanks,
        /// then two blank pieces. Anything past 300 characters is dropped, and null is treated as
        /// empty.
        /// </summary>
        private static List<string> _split(string str, int chunkSize)
        {
            if (str == null)
            {
                str = String.Empty;
            }
            str = str.PadRight(300, ' ');
            var result = new List<string>();
            for (int i = 0; i < 300; i += 60)
            {
                var chunk = str.Substring(i, 60);
                result.Add(chunk);
            }
            return result;
        }

        private static Email _buildEmail(List<string> recipients, string filePath)
        {
            // The subject is the file name without ".txt", with its remaining dot turned into a
            // space. For example, "f-ABCDE-oc-000123.1403271234.txt" gives "f-ABCDE-oc-000123
            // 1403271234 txt base64 att".
            string subject = Path.GetFileName(filePath).Replace(".txt", String.Empty).Replace(".", " ") + " txt base64 att";
            string body = AppSettings.GetValue("Webord.MailSettings.MailBody");
            // The file at filePath is attached by path.
            var attachments = new List<Attachment> { new Attachment(filePath) };

            return new Email(recipients, subject, body, attachments);
        }

        /// <summary>
        /// Stores one document per generated file. Head holds the file name without extension and
        /// Body holds the full text. A null or empty connection string skips storage entirely.
        /// </summary>
        private static void _saveToMongo(string fileName, string fileBody, string mongoConnectionString)
        {
            if (String.IsNullOrEmpty(mongoConnectionString))
            {
                return;
            }

            // A new client is created on every call, using the fixed database and collection
            // names.
            var mongoClient = new MongoClient(mongoConnectionString);
            var database = mongoClient.GetDatabase(_databaseName);
            var collection = database.GetCollection<WebordDocument>(_collectionName);
            var document = new WebordDocument();
            document.Head = fileName;
            document.Body = fileBody;

            collection.InsertOne(document);
        }

        /// <summary>
        /// Combines the first non-deleted note on the purchase order, the first non-deleted note on
        /// the row, and the inherited notes. The parts are joined with two spaces and passed
        /// through Strip.
        /// </summary>
        private static string _getNoteString(PurchaseOrderRow purchaseOrderRow, ErpDatabaseContainer dbContext)
        {
            // Order-level notes are matched by entity name "PurchaseOrder" and the row's
            // PurchaseOrderId, so every row of the same order gets the same first part.
            var purchaseOrderRowNotePlainText = dbContext.Notes
                .Include("NoteUsage")
                .Where(x => x.NoteUsage.EntityName == "PurchaseOrder" && x.TableRecordId == purchaseOrderRow.PurchaseOrderId && !x.IsDeleted)
                .FirstOrDefault()?.Text;

            var purchaseOrderRowNotePlainText1 = dbContext.Notes.Where(x => x.TableRecordId == purchaseOrderRow.Id && x.NoteUsage.EntityName == "PurchaseOrderRow" && !x.IsDeleted).FirstOrDefault()?.Text;

            var inheritedNoteTexts = _parseInheritedNotes(purchaseOrderRow, dbContext).Select(x => x.Text).ToList();

            var inheritedNoteText = String.Join("  ", inheritedNoteTexts);

            // In C#, a null note text concatenates as an empty string, so a missing note leaves
            // only its separating spaces.
            return (purchaseOrderRowNotePlainText + "  " + purchaseOrderRowNotePlainText1 + "  " + inheritedNoteText).Strip();
        }

        /// <summary>
        /// Gathers notes that linking rules for "PurchaseOrderRow" mark as printable. They are
        /// added in this order: product notes, BOM notes, requirement notes, then
        /// production-order-row notes. Each group only uses note usages whose entity name matches
        /// the record it is read from.
        /// </summary>
        private static List<Note> _parseInheritedNotes(PurchaseOrderRow purchaseOrderRow, ErpDatabaseContainer dbContext)
        {
            var noteUsagelinkingRules = dbContext.NoteUsageLinkingRules
                   .Where(x => x.LinkedEntityName == "PurchaseOrderRow" && !x.IsDeleted)
                   .Include("NoteUsage").ToList();

            // IsPrintable is filtered in memory after the rules are loaded, not in the database
            // query.
            noteUsagelinkingRules = noteUsagelinkingRules.Where(x => x.IsPrintable).ToList();

            var notes = new List<Note>();

            // Product notes are read only when the row has a non-zero product id.
            if (!((int?)purchaseOrderRow.ProductId).IsNullOrZero())
            {
                var noteUsageIds =
                            noteUsagelinkingRules
                           .Where(x => x.NoteUsage.EntityName == "Product")
                           .Select(x => (int?)x.NoteUsageId)
                           .ToList();

                notes = notes.Concat(dbContext.Notes.Where(x => noteUsageIds.Contains(x.UsageId) && !x.IsDeleted && x.TableRecordId == purchaseOrderRow.ProductId).ToList()).ToList();
            }
            if (!((int?)purchaseOrderRow.ProductId).IsNullOrZero())
            {
                var noteUsageIds =
                            noteUsagelinkingRules
                           .Where(x => x.NoteUsage.EntityName == "Bom")
                           .Select(x => (int?)x.NoteUsageId)
                           .ToList();

                // The BOM is the first one that lists the row's product as a component.
                // DefaultIfEmpty(0) turns "none found" into 0, which the next check treats as
                // absent.
                var bomId = dbContext.BomComponents
                                .Where(x => x.ProductId == purchaseOrderRow.ProductId)
                                .Select(x => x.BomId)
                                .DefaultIfEmpty(0)
                                .FirstOrDefault();

                if (!((int?)bomId).IsNullOrZero())
                {
                    notes = notes.Concat(dbContext.Notes.Where(x => noteUsageIds.Contains(x.UsageId) && !x.IsDeleted && x.TableRecordId == bomId).ToList()).ToList();
                }
                else if (!purchaseOrderRow.RequirementId.IsNullOrZero())
                {
                    var productId = _getOriginalRequirementProductId(purchaseOrderRow.RequirementId.Value, dbContext);
                    bomId = dbContext.BomComponents
                                 .Where(x => x.ProductId == productId)
                                 .Select(x => x.BomId)
                                 .DefaultIfEmpty(0)
                                 .FirstOrDefault();
                    if (!((int?)bomId).IsNullOrZero())
                    {
                        notes = notes.Concat(dbContext.Notes.Where(x => noteUsageIds.Contains(x.UsageId) && !x.IsDeleted && x.TableRecordId == bomId).ToList()).ToList();
                    }
                }
            }

            // Requirement and production-order-row notes are added independently of the product
            // checks above, when their ids are set.
            if (!purchaseOrderRow.RequirementId.IsNullOrZero())
            {
                var noteUsageIds =
                            noteUsagelinkingRules
                           .Where(x => x.NoteUsage.EntityName == "Requirement")
                           .Select(x => (int?)x.NoteUsageId)
                           .ToList();

                notes = notes.Concat(dbContext.Notes.Where(x => noteUsageIds.Contains(x.UsageId) && !x.IsDeleted && x.TableRecordId == purchaseOrderRow.RequirementId).ToList()).ToList();
            }

            if (!purchaseOrderRow.ProductionOrderRowId.IsNullOrZero())
            {
                var noteUsageIds =
                            noteUsagelinkingRules
                           .Where(x => x.NoteUsage.EntityName == "ProductionOrderRow")
                           .Select(x => (int?)x.NoteUsageId)
                           .ToList();

                notes = notes.Concat(dbContext.Notes.Where(x => noteUsageIds.Contains(x.UsageId) && !x.IsDeleted && x.TableRecordId == purchaseOrderRow.ProductionOrderRowId).ToList()).ToList();
            }

            return notes;
        }

        /// <summary>
        /// Follows FatherRequirementId upward, one recursive call per level, until a requirement
        /// without a father is reached, and returns that root's product id.
        /// </summary>
        private static int _getOriginalRequirementProductId(int requirementId, ErpDatabaseContainer dbContext)
        {
            // Find returns null for an unknown id, and the next line dereferences the result, so
            // every id in the chain must exist.
            var requirement = dbContext.Requirements.Find(requirementId);
            if (!requirement.FatherRequirementId.IsNullOrZero())
            {
                return _getOriginalRequirementProductId(requirement.FatherRequirementId.Value, dbContext);
            }
            else
            {
                return requirement.ProductId;
            }
        }
    }
}
