/*
 * Fetches recent CydaVan mails over POP and turns each XML attachment into an in-memory
 * ProductTransaction. ImportInbounds saves every attachment into a new temp folder, hands each
 * file to CreateInbound, and then deletes the folder. CreateInbound deserializes the file into the
 * AlbaranCompra classes at the end of this file. It then looks up the supplier, purchase order
 * rows, certifications, pallet types and subjects in the ERP database to fill the header, rows and
 * pallet movements. Any validation failure or exception is reported through errorAction and drops
 * only that file. Nothing here calls SaveChanges, so the returned transactions are built but not
 * persisted.
 */
using CyroNor.Components;
using ERP.Database;
using ERP.Domain;
using ERP.Domain.Helpers;
using ERP.Domain.ProductTransactions.Components;
using ERP.Domain.StorageRelocations.Models.ViewModels;
using ERP.Domain.Utilities.MathExtensions;
using MailKit.Security;
using MimeKit;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;

namespace CyroNor.CydaVan.Input
{
    public static class InboundImport
    {
        public static async Task<List<ProductTransaction>> ImportInbounds(int transactionTypeId, Action<string> errorAction)
        {
            // Receives one entry per attachment that CreateInbound accepted. Rejected files add
            // nothing.
            var transactions = new List<ProductTransaction>();

            // Returns null rather than an empty list when Sender or Password is empty, so callers
            // must check for null.
            if (string.IsNullOrEmpty(Cydavan.CydavanManager.Sender) || string.IsNullOrEmpty(Cydavan.CydavanManager.Password))
            {
                return null;
            }
            var connection = new MailRepository(Cydavan.CydavanManager.POP, Cydavan.CydavanManager.PopPort, Cydavan.CydavanManager.Sender, Cydavan.CydavanManager.Password);
            // Uses the manager's 7-day, subject and sender filter, and upgrades the POP connection
            // with STARTTLS.
            var messages = await connection.DownloadMessages(Cydavan.CydavanManager.MailSearchQuery, SecureSocketOptions.StartTls);

            // The file-time suffix gives each run its own folder, so files from different runs do
            // not share a path.
            var tempPath = Path.Combine(Path.GetTempPath(), $"CyroNorCydaVan{DateTime.Now.ToFileTime()}");
            var dir = new DirectoryInfo(tempPath);
            dir.Create();

            foreach (var item in messages)
            {
                foreach (var attachment in item.Attachments)
                {
                    // Takes the name from Content-Disposition first, then the Content-Type name,
                    // and falls back to an empty string.
                    var fileName = attachment.ContentDisposition?.FileName ?? attachment.ContentType.Name ?? string.Empty;
                    // Path.GetFileName drops any directory part of the attachment name, so
                    // "../a.xml" becomes "a.xml" inside the run folder.
                    var filePath = Path.GetFullPath(Path.Combine(dir.FullName, Path.GetFileName(fileName)));
                    var basePath = dir.FullName.EndsWith(Path.DirectorySeparatorChar.ToString()) ? dir.FullName : dir.FullName + Path.DirectorySeparatorChar;
                    // Skips any attachment whose resolved path is not strictly inside the folder.
                    // An empty name resolves to the folder itself, which has no trailing
                    // separator, so it fails StartsWith and is skipped.
                    if (!filePath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase) || filePath.Length == basePath.Length)
                    {
                        attachment.Dispose();
                        continue;
                    }
                    // File.Create overwrites an existing file. Two attachments with the same name
                    // still both get parsed, because each file is parsed before the next
                    // attachment is written.
                    using (var fileStream = File.Create(filePath))
                    {
                        // An attached email is written as a whole message. Any other attachment is
                        // cast to MimePart and its transfer encoding is decoded, so the file holds
                        // the raw XML bytes.
                        if (attachment is MessagePart part)
                        {
                            part.Message.WriteTo(fileStream);
                        }
                        else
                        {
                            var stream = (MimePart)attachment;
                            stream.Content.DecodeTo(fileStream);
                        }
                    }
                    attachment.Dispose();

                    // A null result means CreateInbound has already reported the reason through
                    // errorAction.
                    var transaction = CreateInbound(filePath, transactionTypeId, errorAction);
                    if(transaction != null)
                    {
                        transactions.Add(transaction);
                    }
                }
                item.Dispose();
            }

            // Deletes the folder and every saved attachment once all messages are processed.
            dir.Delete(true);

            return transactions;
        }

        /// <summary>
        /// Deserializes one file and validates it step by step, stopping at the first problem. On
        /// that problem it reports through errorAction and returns null, and a partly filled
        /// transaction is discarded. Exceptions are caught and reported the same way.
        /// </summary>
        public static ProductTransaction CreateInbound(string filename, int transactionTypeId, Action<string> errorAction)
        {
            var transaction = new ProductTransaction();

            // The XML root element must be AlbaranCompra. Otherwise Deserialize throws and the
            // catch below reports a general error.
            var reader = new XmlSerializer(typeof(AlbaranCompra));
            var file = new FileInfo(filename);

            try
            {
                AlbaranCompra albaranCompra;

                using (XmlReader xmlReader = XmlReader.Create(filename))
                {
                    albaranCompra = (AlbaranCompra)reader.Deserialize(xmlReader);
                }
                
                // Opens one context per file. Entities loaded here are used only until the using
                // block ends.
                using (var context = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
                {
                    // Matches a non-deleted supplier by the header's CodigoProveedor. A missing
                    // header throws and ends in the general-error catch.
                    var supplier = context.Suppliers.Where(x => !x.IsDeleted && x.Code == albaranCompra.CabeceraAlbaran.CodigoProveedor).FirstOrDefault();
                    if (supplier == null)
                    {
                        errorAction("Cydavan: Proveedor inexistente " + albaranCompra.CabeceraAlbaran.CodigoProveedor);
                        return null;
                    }

                    transaction.SupplierId = supplier.Id;

                    // Selecting through int? makes FirstOrDefault yield null when the supplier has
                    // no default plant. PlantId is set only for a non-null, non-zero value.
                    int? plantId = context.SuppliersPlants.Where(x => x.SupplierId == supplier.Id && !x.IsDeleted && x.IsDefault).Select(x => x.PlantId).FirstOrDefault();

                    if (!plantId.IsNullOrZero())
                    {
                        transaction.PlantId = plantId;
                    }

                    transaction.PaymentMethodId = supplier.PaymentMethodId;
                    transaction.DeadlineId = supplier.DeadlineId;
                    transaction.CarriageTypeId = supplier.CarriageTypeId;
                    transaction.TransportTypeId = supplier.TransportTypeId;
                    transaction.Discount1 = supplier.Discount1;
                    transaction.Discount2 = supplier.Discount2;
                    transaction.CurrencyId = supplier.CurrencyId;
                    transaction.UserId = 1;

                    // Picks the most recent rate by Date for the supplier's currency. If no rate
                    // exists, the value is 0.
                    var query = context.ExchangeRates.Where(x => !x.IsDeleted && x.CurrencyId == transaction.CurrencyId).OrderByDescending(x => x.Date);

                    if(query.Any())
                    {
                        transaction.ExchangeRateValue = query.First().ExchangeRateValue;
                    }
                    else
                    {
                        transaction.ExchangeRateValue = default(decimal);
                    }

                    transaction.DocumentNumber = albaranCompra.CabeceraAlbaran.NumAlbaran;

                    if(string.IsNullOrWhiteSpace(transaction.DocumentNumber))
                    {
                        errorAction("Cydavan: " + file.Name + " - Numero Albaran vacío");
                        return null;
                    }

                    // DateTime.TryParse uses the current culture, so how the text in Fecha is read
                    // depends on the machine's regional settings.
                    if (DateTime.TryParse(albaranCompra.CabeceraAlbaran.Fecha, out var val))
                    {
                        transaction.DocumentDate = val;
                    }
                    else
                    {
                        errorAction("Cydavan: " + file.Name + " - DocumentDate vacío / invalido");
                        return null;
                    }
                    transaction.IsDeleted = false;
                    transaction.IssueDate = null;
                    transaction.IssueDateTime = null;
                    transaction.TransactionTypeId = transactionTypeId;
                    transaction.StateId = 14;

                    // The delivery note needs at least one line. One invalid line below rejects
                    // the whole file.
                    if(!albaranCompra.LineaAlbaran.Any())
                    {
                        errorAction("Cydavan: " + file.Name + " - Líneas del documento no presentes");
                        return null;
                    }

                    // Row numbers follow the order of the lines in the file: three lines get 1, 2
                    // and 3.
                    var rowNumber = 1;
                    foreach (var linea in albaranCompra.LineaAlbaran)
                    {
                        var newRow = new ProductTransactionRow();

                        if (string.IsNullOrWhiteSpace(linea.NNumPedido))
                        {
                            errorAction("Cydavan: " + file.Name + " - pedido de compra no presentes");
                            return null;
                        }
                        if(string.IsNullOrWhiteSpace(linea.NReferencia))
                        {
                            errorAction("Cydavan: " + file.Name + " - Valor de campo NReferencia no válido");
                            return null;
                        }
                        // Keeps the text before the first dot, so "1234.2" gives "1234". It is
                        // used only in the error message below.
                        var purchaseNumber = linea.NNumPedido.Split('.')[0];
                        var rowId = 0;

                        // NReferencia is the purchase order row Id. Text like "abc" and the value
                        // "0" both leave rowId at 0 and reject the file.
                        if (int.TryParse(linea.NReferencia, out var num))
                        {
                            rowId = num;
                        }

                        if (rowId == 0)
                        {
                            errorAction("Cydavan: " + file.Name + " - Id de línea no válido");
                            return null;
                        }

                        // The Includes load PurchaseOrder and Product, which the lines below read.
                        // The row is found by Id alone, and NNumPedido is not compared with it.
                        var purchaseRow = context.PurchaseOrderRows.Include("PurchaseOrder").Include("Product").Where(x => x.Id == rowId).FirstOrDefault();

                        if (purchaseRow == null)
                        {
                            errorAction("Cydavan: " + file.Name + " - linea inexistente / no encontrada (" + purchaseNumber + ")");
                            return null;
                        }

                        // This is overwritten for each line, so the order of the last line sets
                        // the deposit. The deposit's pallet subject is looked up from that value.
                        transaction.DepositId = purchaseRow.PurchaseOrder.DepositId;
                        newRow.PurchaseOrderRowId = purchaseRow.Id;
                        newRow.ProductionOrderRowId = purchaseRow.ProductionOrderRowId;
                        newRow.RowNumber = rowNumber++;
                        newRow.ProductCategoryId = purchaseRow.Product.ProductCategoryId;
                        newRow.Product = purchaseRow.Product;
                        // A Finalizada of 0 leaves the row open and any other value closes it. The
                        // same flag is set on the tracked purchase order row.
                        newRow.IsClosed = linea.Finalizada == 0 ? false : true;
                        purchaseRow.IsClosed = linea.Finalizada == 0 ? false : true;

                        newRow.IsDeleted = false;
                        newRow.Description1 = purchaseRow.Product.Description1;
                        newRow.Description2 = purchaseRow.Product.Description2;
                        newRow.Description3 = purchaseRow.Product.Description3;
                        // A missing product dimension becomes 0 for the row and for the
                        // conversions below.
                        newRow.Dimension1 = purchaseRow.Product.Dimension1 ?? 0;
                        newRow.Dimension2 = purchaseRow.Product.Dimension2 ?? 0;
                        newRow.Dimension3 = purchaseRow.Product.Dimension3 ?? 0;
                        newRow.Grammage = purchaseRow.Product.Grammage;
                        newRow.VatId = purchaseRow.Product.VatId;
                        newRow.MainMeasureUnitId = purchaseRow.MainMeasureUnitId;
                        newRow.AlternativeMeasureUnitId = purchaseRow.AlternativeMeasureUnitId;
                        newRow.InvoiceMeasureUnitId = purchaseRow.InvoiceMeasureUnitId;
                        newRow.ValuePerUnit = purchaseRow.ValuePerUnit;
                        newRow.InvoiceValuePerUnit = purchaseRow.InvoiceValuePerUnit;
                        newRow.IsSuspended = true;

                        if (!string.IsNullOrWhiteSpace(linea.CertFSC))
                        {
                            int? certId = context.Certifications.Where(x => x.Code == linea.CertFSC).Select(x => x.Id).FirstOrDefault();

                            if (!certId.IsNullOrZero())
                            {
                                newRow.CertificationId = certId;
                            }
                        }

                        newRow.MainQuantity = linea.Unidades;

                        // Both conversions start from MainQuantity and use the row's dimensions
                        // and grammage, with 0 when grammage is null. InvoiceMeasureUnitId.Value
                        // throws when it is null, and that ends in the general-error catch.
                        MeasureUnitsHelpers.TryConvert(newRow.ProductId, newRow.MainMeasureUnitId, newRow.AlternativeMeasureUnitId, newRow.Dimension1, newRow.Dimension2, newRow.Grammage.GetValueOrDefault(), newRow.MainQuantity, out decimal newAlternativeQuantity);
                        newRow.AlternativeQuantity = newAlternativeQuantity;

                        MeasureUnitsHelpers.TryConvert(newRow.ProductId, newRow.MainMeasureUnitId, newRow.InvoiceMeasureUnitId.Value, newRow.Dimension1, newRow.Dimension2, newRow.Grammage.GetValueOrDefault(), newRow.MainQuantity, out decimal newInvoiceQuantity);
                        newRow.InvoiceQuantity = newInvoiceQuantity;

                        // A certificate code that is missing or unknown falls back to the
                        // certification of the purchase order row.
                        if(newRow.CertificationId.IsNullOrZero())
                        {
                            newRow.CertificationId = purchaseRow.CertificationId;
                        }

                        transaction.ProductTransactionRows.Add(newRow);
                    }

                    // Pallets are optional. A missing footer or Palets list skips this block.
                    if(albaranCompra.PieAlbaran?.Palets?.Any() == true)
                    {
                        var allPallets = new List<Palets>(albaranCompra.PieAlbaran.Palets);

                        foreach (var pallet in allPallets)
                        {
                            // Handling de los detalles del pallet
                            var transactionPalletQuantity = new PalletMovement();
                            transactionPalletQuantity.ProductTransactionId = transaction.Id;
                            transactionPalletQuantity.Quantity =  (decimal)(pallet.UnidadesPalet * -1); // NOTE: En negativo; caso contrario de venta.
                            transactionPalletQuantity.IsDeleted = false;

                            // Select del producto del pallet... No se puede inferir... es el primero añadido lógicamente.
                            var palletType = context.PalletTypes.Include("PalletTypeDetails").Where(x => !x.IsDeleted && x.Code == pallet.Cod_Palet && x.IsFromSupplier).FirstOrDefault();
                            if (palletType == null)
                            {
                                errorAction("Cydavan: " + file.Name + " - Tipo de pallet inexistente / no encontrado (" + pallet.Cod_Palet + ")");
                                return null;
                            }
                            if (!palletType.PalletTypeDetails.Any())
                            {
                                errorAction("Cydavan: " + file.Name + " - Producto de pallet inexistente / no encontrado (" + pallet.Cod_Palet + ")");
                                return null;
                            }

                            // Uses the product of the lowest-Sequence detail that is not deleted.
                            // The Any check above also counts deleted details, so if every detail
                            // is deleted this yields the default value.
                            transactionPalletQuantity.ProductId = palletType.PalletTypeDetails.Where(x => !x.IsDeleted).OrderBy(x => x.Sequence).Select(x => x.ProductId).FirstOrDefault();
                            #region Handling del movimiento del pallet en base al proveedor/receptor (polimórfico)
                            // Subjects point to records through a table Id plus a record Id. The
                            // code looks up the "Supplier" table Id first, then the subject for
                            // this supplier. A missing subject gives 0 and rejects the file.
                            var supplierTableId = context.Tables.Where(x => x.EntityName == "Supplier").Select(x => x.Id).FirstOrDefault();
                            var supplierSubjectId = context.Subjects.Where(x => !x.IsDeleted && x.TableId == supplierTableId && x.TableRecordId == supplier.Id).Select(x => x.Id).FirstOrDefault();

                            if (MathExtensions.IsNullOrZero(supplierSubjectId))
                            {
                                errorAction("Cydavan: " + file.Name + " - Sujeto inexistente / no encontrado (Cydavan)");
                                return null;
                            }

                            transactionPalletQuantity.SubjectId = supplierSubjectId;

                            transaction.PalletMovements.Add(transactionPalletQuantity);

                            var letPalletQuantity = new PalletMovement();
                            letPalletQuantity.ProductTransactionId = transaction.Id;
                            letPalletQuantity.ProductId = palletType.PalletTypeDetails.Where(x => !x.IsDeleted).OrderBy(x => x.Sequence).Select(x => x.ProductId).FirstOrDefault();
                            letPalletQuantity.Quantity = pallet.UnidadesPalet; // NOTE: Positivo... caso contrario de venta.
                            letPalletQuantity.IsDeleted = false;

                            // Same lookup through the "Deposit" table, using the DepositId taken
                            // from the last line.
                            var depositTableId = context.Tables.Where(x => x.EntityName == "Deposit").Select(x => x.Id).FirstOrDefault();
                            var letSubjectId = context.Subjects.Where(x => !x.IsDeleted && x.TableId == depositTableId && x.TableRecordId == transaction.DepositId).Select(x => x.Id).FirstOrDefault();

                            if (MathExtensions.IsNullOrZero(letSubjectId))
                            {
                                errorAction("Cydavan: " + file.Name + " - Sujeto inexistente / no encontrado (Almacen)");
                                return null;
                            }

                            letPalletQuantity.SubjectId = letSubjectId;

                            transaction.PalletMovements.Add(letPalletQuantity);
                            #endregion
                        }
                    }
                }                
                // Omitimos la impresión de documentos, puesto que no se mandará a imprimir...

                return transaction;
            }
            catch (Exception ex)
            {
                // Covers XML errors, null references and database failures. Only the exception
                // message is passed on, and this file is dropped.
                errorAction("Cydavan: Error General, " + ex.Message);
                return null;
            }
        }

    }

    /// <summary>
    /// Header fields are kept as text. Fecha is parsed into a date only in CreateInbound.
    /// </summary>
    [XmlRoot(ElementName = "CabeceraAlbaran")]
    public class CabeceraAlbaran
    {
        [XmlElement(ElementName = "CodigoProveedor")]
        public string CodigoProveedor;
        [XmlElement(ElementName = "NumAlbaran")]
        public string NumAlbaran;
        [XmlElement(ElementName = "Fecha")]
        public string Fecha;
    }

    /// <summary>
    /// Unidades and Finalizada are ints, so non-numeric text makes Deserialize throw. SReferencia
    /// is not read in this file.
    /// </summary>
    [XmlRoot(ElementName = "LineaAlbaran")]
    public class LineaAlbaran
    {
        [XmlElement(ElementName = "NNumPedido")]
        public string NNumPedido;
        [XmlElement(ElementName = "NReferencia")]
        public string NReferencia;
        [XmlElement(ElementName = "SReferencia")]
        public string SReferencia;
        [XmlElement(ElementName = "Unidades")]
        public int Unidades;
        [XmlElement(ElementName = "Finalizada")]
        public int Finalizada;
        [XmlElement(ElementName = "CertFSC")]
        public string CertFSC;
    }

    /// <summary>
    /// UnidadesPalet sets the size of both pallet movements. Palet is not read in this file.
    /// </summary>
    [XmlRoot(ElementName = "Palets")]
    public class Palets
    {
        [XmlElement(ElementName = "Cod_Palet")]
        public string Cod_Palet;
        [XmlElement(ElementName = "Palet")]
        public string Palet;
        [XmlElement(ElementName = "UnidadesPalet")]
        public int UnidadesPalet;
    }

    /// <summary>
    /// With XmlElement on a list, each Palets element sits directly under PieAlbaran, with no
    /// wrapper element.
    /// </summary>
    [XmlRoot(ElementName = "PieAlbaran")]
    public class PieAlbaran
    {
        [XmlElement(ElementName = "Palets")]
        public List<Palets> Palets;
    }

    /// <summary>
    /// The root of each imported file. LineaAlbaran elements repeat directly under it, each
    /// becoming one transaction row.
    /// </summary>
    [XmlRoot(ElementName = "AlbaranCompra")]
    public class AlbaranCompra
    {
        [XmlElement(ElementName = "CabeceraAlbaran")]
        public CabeceraAlbaran CabeceraAlbaran;
        [XmlElement(ElementName = "LineaAlbaran")]
        public List<LineaAlbaran> LineaAlbaran;
        [XmlElement(ElementName = "PieAlbaran")]
        public PieAlbaran PieAlbaran;
    }
}
