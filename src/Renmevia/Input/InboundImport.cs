/*
 * Downloads mail messages that match a configured search and saves each attachment into a new
 * temporary folder. It then reads each saved file as an XML purchase delivery note (AlbaranCompra)
 * and builds a ProductTransaction from it. ImportInbounds handles the mail side and passes each
 * file path to CreateInbound. CreateInbound deserializes the XML and resolves the supplier,
 * purchase order rows, certifications, pallet types and subjects through the ERP database context.
 * It copies supplier defaults and purchase row data onto the transaction. Any rejected file is
 * reported through errorAction and yields null, so it drops only its own transaction; the classes
 * at the end map the XML elements to fields.
 */
using CyroNor.Components;
using ERP.Database;
using ERP.Domain;
using ERP.Domain.Helpers;
using ERP.Domain.Utilities.MathExtensions;
using MailKit.Security;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;

namespace CyroNor.Renmevia.Input
{
    /// <summary>
    /// Stateless static entry points; nothing is kept between calls, and every outcome goes either
    /// into the returned list or through errorAction.
    /// </summary>
    public static class InboundImport
    {
        /// <summary>
        /// Returns null when the mail credentials are missing, otherwise a list holding one
        /// transaction per attachment that CreateInbound accepted, possibly empty.
        /// </summary>
        public static async Task<List<ProductTransaction>> ImportInbounds(int transactionTypeId, Action<String> errorAction)
        {
            var transactions = new List<ProductTransaction>();

            #region Email

            // The null return here is distinct from an empty list, so a caller can tell an
            // unconfigured mailbox apart from a mailbox with nothing valid in it.
            if (string.IsNullOrEmpty(RenmeviaManager.Sender) || string.IsNullOrEmpty(RenmeviaManager.Password))
            {
                // No se ha configurado el correo
                return null;
            }

            var emailManager = new MailRepository(RenmeviaManager.POP, RenmeviaManager.PopPort, RenmeviaManager.Sender, RenmeviaManager.Password);

            // Only messages matching MailSearchQuery are fetched, over a STARTTLS-upgraded
            // connection.
            var emails = await emailManager.DownloadMessages(RenmeviaManager.MailSearchQuery, SecureSocketOptions.StartTls);

            // The folder name ends in the current time as a file time (100-nanosecond ticks), so
            // separate runs normally get separate folders.
            var tempDirectory = new DirectoryInfo(Path.Combine(Path.GetTempPath(), string.Format("CyroNorRenmevia{0}", DateTime.Now.ToFileTime())));

            tempDirectory.Create();

            foreach (var message in emails)
            {
                foreach (var attachment in message.Attachments)
                {
                    // The name comes from the Content-Disposition filename, falls back to the
                    // Content-Type name, and ends as an empty string when neither is set.
                    var name = attachment.ContentDisposition?.FileName ?? attachment.ContentType.Name ?? string.Empty;

                    // GetFileName drops any directory part of the sent name, so "a/b/note.xml"
                    // becomes "note.xml"; GetFullPath then normalizes the combined path.
                    var filename = Path.GetFullPath(Path.Combine(tempDirectory.FullName, Path.GetFileName(name)));

                    // Accepts only files whose parent is exactly the temp folder; TrimEnd removes
                    // a trailing separator that FullName may carry. An empty name resolves to the
                    // folder itself, whose parent is the system temp path, so it is rejected here.
                    if (!string.Equals(Path.GetDirectoryName(filename), tempDirectory.FullName.TrimEnd(Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase))
                    {
                        errorAction($"Renmevia: Nombre de adjunto no válido ({name})");
                        // Skipped attachments are still disposed, so every attachment is disposed
                        // whether or not it is saved.
                        attachment.Dispose();
                        continue;
                    }

                    // File.Create overwrites an existing file, so two attachments with the same
                    // name overwrite each other on disk. Each one is still parsed before the next
                    // is written.
                    using (var output = File.Create(filename))
                    {
                        // An attached mail is written out as its full MIME text, while any other
                        // part is decoded from its transfer encoding into the raw file bytes.
                        if (attachment is MimeKit.MessagePart)
                        {
                            var part = (MimeKit.MessagePart)attachment;

                            part.Message.WriteTo(output);
                        }
                        else
                        {
                            var part = (MimeKit.MimePart)attachment;

                            part.Content.DecodeTo(output);
                        }
                    }

                    // The attachment is no longer needed once its bytes are on disk; CreateInbound
                    // reads only the saved file.
                    attachment.Dispose();

                    // The using block has closed the output stream by this point, so the file is
                    // complete when the XML reader opens it.
                    ProductTransaction trans = CreateInbound(filename, transactionTypeId, errorAction);
                    if (trans != null)
                    {
                        transactions.Add(trans);
                    }
                }

                message.Dispose();
            }

            // Removes the folder and all saved attachments recursively after every message has
            // been handled.
            tempDirectory.Delete(true);

            #endregion Email

            return transactions;
        }

        /// <summary>
        /// Builds one transaction from one XML file. Each validation failure calls errorAction with
        /// the file name and returns null, and any exception is caught at the end and reported the
        /// same way, so this method does not throw on bad input.
        /// </summary>
        public static ProductTransaction CreateInbound(String filename, int transactionTypeId, Action<String> errorAction)
        {
            ProductTransaction trans = new ProductTransaction();

            // The XML root element must be AlbaranCompra, matching the XmlRoot on the class below.
            var serializer = new System.Xml.Serialization.XmlSerializer(typeof(AlbaranCompra));
            AlbaranCompra albaranCompra;
            var fileNameInfo = new System.IO.FileInfo(filename);

            try
            {
                using (var reader = XmlReader.Create(filename))
                {
                    albaranCompra = (AlbaranCompra)serializer.Deserialize(reader);
                }

                using (var context = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
                {
                    // The supplier is matched on its Code against the header's CodigoProveedor,
                    // ignoring deleted suppliers; the first match wins.
                    Supplier supplier = context.Suppliers.Where(x => x.IsDeleted == false && x.Code == albaranCompra.CabeceraAlbaran.CodigoProveedor).FirstOrDefault();
                    if (supplier == null)
                    {
                        errorAction($"Renmevia: Proveedor inexistente {albaranCompra.CabeceraAlbaran.CodigoProveedor}");
                        return null;
                    }

                    trans.SupplierId = supplier.Id;

                    // Projecting to int? makes a missing default plant come back as null; PlantId
                    // is then left unset instead of failing the import.
                    int? plant = context.SuppliersPlants
                        .Where(x => x.SupplierId == supplier.Id && !x.IsDeleted && x.IsDefault == true)
                        .Select(x => x.PlantId).FirstOrDefault();

                    if (!plant.IsNullOrZero())
                    {
                        trans.PlantId = plant.Value;
                    }

                    // Payment, deadline, carriage, transport, discounts and currency all come from
                    // the supplier record, not from the XML.
                    trans.PaymentMethodId = supplier.PaymentMethodId;
                    trans.DeadlineId = supplier.DeadlineId;
                    trans.CarriageTypeId = supplier.CarriageTypeId;
                    trans.TransportTypeId = supplier.TransportTypeId;
                    trans.Discount1 = supplier.Discount1;
                    trans.Discount2 = supplier.Discount2;
                    trans.CurrencyId = supplier.CurrencyId;

                    trans.UserId = 1;

                    // The latest non-deleted rate for the supplier's currency by Date is used;
                    // with no rate at all the value is set to 0.
                    var exchangeCurrencies = context.ExchangeRates
                       .Where(x => !x.IsDeleted && x.CurrencyId == trans.CurrencyId)
                       .OrderByDescending(x => x.Date);

                    if (exchangeCurrencies.Any())
                    {
                        trans.ExchangeRateValue = exchangeCurrencies.First().ExchangeRateValue;
                    }
                    else
                    {
                        trans.ExchangeRateValue = 0;
                    }

                    // The supplier's delivery note number becomes the document number; a missing
                    // or whitespace value rejects the file.
                    trans.DocumentNumber = albaranCompra.CabeceraAlbaran.NumAlbaran;

                    if (string.IsNullOrWhiteSpace(trans.DocumentNumber))
                    {
                        errorAction($"Renmevia: {fileNameInfo.Name} - Numero Albaran vacío");
                        return null;
                    }

                    DateTime date;
                    // TryParse follows the current thread culture, so the day/month order of Fecha
                    // depends on the machine running the import.
                    if (DateTime.TryParse(albaranCompra.CabeceraAlbaran.Fecha, out date))
                    {
                        trans.DocumentDate = date;
                    }
                    else
                    {
                        errorAction($"Renmevia: {fileNameInfo.Name} - DocumentDate vacío / invalido");
                        return null;
                    }

                    trans.IsDeleted = false;

                    trans.IssueDate = null;
                    trans.IssueDateTime = null;
                    trans.TransactionTypeId = transactionTypeId;
                    // The state is taken from ProductionOrderStateEnum.Established.
                    trans.StateId = (int)ProductionOrderStateEnum.Established;                 

                    if (!albaranCompra.LineaAlbaran.Any())
                    {
                        errorAction($"Renmevia: {fileNameInfo.Name} - Líneas del documento no presentes");
                        return null;
                    }

                    // Rows are numbered from 1 in the order their LineaAlbaran elements appear.
                    var counter = 1;
                    foreach (var linea in albaranCompra.LineaAlbaran)
                    {
                        var row = new ProductTransactionRow();

                        // Both the order number and the row reference must be present before any
                        // lookup is tried.
                        if (string.IsNullOrWhiteSpace(linea.NNumPedido))
                        {
                            errorAction($"Renmevia: {fileNameInfo.Name} - pedido de compra no presentes");
                            return null;
                        }

                        if (string.IsNullOrWhiteSpace(linea.NReferencia))
                        {
                            errorAction($"Renmevia: {fileNameInfo.Name} - Valor de campo NReferencia no válido");
                            return null;
                        }

                        // Only the part before the first dot is kept, and it is used just for the
                        // error text. For example, "4512.3" gives "4512", and the message shows
                        // "4512.3".
                        var po = linea.NNumPedido.Split('.');

                        var purchaseNumber = po[0];

                        // NReferencia is read as the purchase order row Id: "875" looks up row
                        // 875, while "abc" or "0" leaves rowId at 0 and rejects the file.
                        int rowId = 0;

                        if (Int32.TryParse(linea.NReferencia, out int referencia))
                        {
                            rowId = referencia;
                        }

                        if (rowId == 0)
                        {
                            errorAction($"Renmevia: {fileNameInfo.Name} - Id de línea no válido");
                            return null;
                        }

                        // PurchaseOrder and Product are eager-loaded because the deposit and every
                        // product field below are read from them.
                        var purchaseRow = context.PurchaseOrderRows
                            .Include("PurchaseOrder")
                            .Include("Product")
                            .Where(x => x.Id == rowId).FirstOrDefault();

                        if (purchaseRow == null)
                        {
                            errorAction($"Renmevia: {fileNameInfo.Name} - linea inexistente / no encontrada ({purchaseNumber}.{(po.Length > 1 ? po[1] : string.Empty)})");
                            return null;
                        }

                        // Overwritten on each line, so the deposit of the last line's purchase
                        // order is the one the transaction keeps.
                        trans.DepositId = purchaseRow.PurchaseOrder.DepositId;

                        row.PurchaseOrderRowId = purchaseRow.Id;

                        row.ProductionOrderRowId = purchaseRow.ProductionOrderRowId;

                        row.RowNumber = counter;
                        counter++;

                        row.ProductCategoryId = purchaseRow.Product.ProductCategoryId;

                        row.Product = purchaseRow.Product;
                        // Any nonzero Finalizada closes both the new row and the matched purchase
                        // order row; 0 leaves both open.
                        row.IsClosed = linea.Finalizada == 0 ? false : true;

                        purchaseRow.IsClosed = linea.Finalizada == 0 ? false : true;

                        row.IsDeleted = false;
                        row.Description1 = purchaseRow.Product.Description1;
                        row.Description2 = purchaseRow.Product.Description2;
                        row.Description3 = purchaseRow.Product.Description3;
                        // Missing product dimensions become 0, which is also what the quantity
                        // conversions below receive.
                        row.Dimension1 = purchaseRow.Product.Dimension1.GetValueOrDefault();
                        row.Dimension2 = purchaseRow.Product.Dimension2.GetValueOrDefault();
                        row.Dimension3 = purchaseRow.Product.Dimension3.GetValueOrDefault();
                        row.Grammage = purchaseRow.Product.Grammage;
                        row.VatId = purchaseRow.Product.VatId;
                        row.MainMeasureUnitId = purchaseRow.MainMeasureUnitId;
                        row.AlternativeMeasureUnitId = purchaseRow.AlternativeMeasureUnitId;
                        row.InvoiceMeasureUnitId = purchaseRow.InvoiceMeasureUnitId;
                        row.ValuePerUnit = purchaseRow.ValuePerUnit;
                        row.InvoiceValuePerUnit = purchaseRow.InvoiceValuePerUnit;

                        // Every imported row is marked suspended.
                        row.IsSuspended = true;

                        // An unknown certification code leaves CertificationId unset without an
                        // error; only a blank CertFSC skips the lookup.
                        if (!string.IsNullOrWhiteSpace(linea.CertFSC))
                        {
                            int? cert = context.Certifications
                                .Where(x => x.Code == linea.CertFSC)
                                .Select(x => x.Id).FirstOrDefault();

                            if (!cert.IsNullOrZero())
                            {
                                row.CertificationId = cert;
                            }
                        }

                        // Here we indicate the quantity from the XML, no conversions can be applied
                        row.MainQuantity = (decimal)linea.Unidades;

                        // The alternative quantity is converted from the main quantity using the
                        // product dimensions and grammage, with a null grammage passed as 0; the
                        // boolean result of TryConvert is not checked.
                        MeasureUnitsHelpers.TryConvert(row.ProductId, row.MainMeasureUnitId, row.AlternativeMeasureUnitId,
                            row.Dimension1, row.Dimension2, row.Grammage.GetValueOrDefault(), row.MainQuantity, out decimal altQuantity);

                        row.AlternativeQuantity = altQuantity;

                        // Then we could calculate the invoice quantity as main quantity is the same product unit
                        MeasureUnitsHelpers.TryConvert(row.ProductId, row.MainMeasureUnitId, row.InvoiceMeasureUnitId.Value,
                            row.Dimension1, row.Dimension2, row.Grammage.GetValueOrDefault(), row.MainQuantity, out decimal invoiceQuantity);

                        row.InvoiceQuantity = invoiceQuantity;

                        trans.ProductTransactionRows.Add(row);
                    }

                    // A note with no PieAlbaran or no Palets element is imported with no pallet
                    // movements.
                    if (albaranCompra.PieAlbaran?.Palets?.Any() == true)
                    {
                        // Each Palets element yields a pair of movements: a negative one against
                        // the supplier and a positive one against the deposit. For example,
                        // UnidadesPalet 5 gives -5 and +5.
                        List<Palets> pallets = new List<Palets>(albaranCompra.PieAlbaran.Palets);

                        foreach (var pallet in pallets)
                        {
                            var palmov = new PalletMovement();

                            palmov.ProductTransactionId = trans.Id;
                            palmov.Quantity = pallet.UnidadesPalet * -1;
                            palmov.IsDeleted = false;

                            // The pallet type must be non-deleted, match Cod_Palet and be flagged
                            // IsFromSupplier.
                            var type = context.PalletTypes.Include("PalletTypeDetails").Where(x => !x.IsDeleted && x.Code == pallet.Cod_Palet && x.IsFromSupplier).FirstOrDefault();
                            if (type == null)
                            {
                                errorAction($"Renmevia: {fileNameInfo.Name} - Tipo de pallet inexistente / no encontrado ({pallet.Cod_Palet})");
                                return null;
                            }

                            // This check counts details whether deleted or not, while the product
                            // pick below takes the lowest-Sequence detail among non-deleted ones
                            // only.
                            if (!type.PalletTypeDetails.Any())
                            {
                                errorAction($"Renmevia: {fileNameInfo.Name} - Producto de pallet inexistente / no encontrado ({pallet.Cod_Palet})");
                                return null;
                            }

                            palmov.ProductId = type.PalletTypeDetails.Where(x => x.IsDeleted == false)
                                .OrderBy(x => x.Sequence)
                                .Select(x => x.ProductId).FirstOrDefault();

                            // A supplier's subject is found through the Tables entry whose
                            // EntityName is "Supplier", with TableRecordId equal to the supplier
                            // id.
                            var supplierTable = context.Tables.Where(x => x.EntityName == "Supplier").Select(x => x.Id).FirstOrDefault();

                            var supplierSubjectId = context.Subjects
                                .Where(x => x.IsDeleted == false && x.TableId == supplierTable && x.TableRecordId == supplier.Id)
                                .Select(x => x.Id).FirstOrDefault();

                            if (MathExtensions.IsNullOrZero(supplierSubjectId))
                            {
                                errorAction($"Renmevia: {fileNameInfo.Name} - Sujeto inexistente / no encontrado (Cydavan)");
                                return null;
                            }

                            palmov.SubjectId = supplierSubjectId;
                            trans.PalletMovements.Add(palmov);

                            var palmov2 = new PalletMovement();

                            palmov2.ProductTransactionId = trans.Id;
                            palmov2.ProductId = type.PalletTypeDetails.Where(x => x.IsDeleted == false)
                                .OrderBy(x => x.Sequence)
                                .Select(x => x.ProductId).FirstOrDefault();
                            palmov2.Quantity = pallet.UnidadesPalet;
                            palmov2.IsDeleted = false;

                            // The deposit subject is found the same way through the "Deposit"
                            // table entry, using the deposit taken from the last delivery line.
                            var depositTable = context.Tables.Where(x => x.EntityName == "Deposit").Select(x => x.Id).FirstOrDefault();

                            var depositSubjectId = context.Subjects
                                .Where(x => x.IsDeleted == false && x.TableId == depositTable && x.TableRecordId == trans.DepositId)
                                .Select(x => x.Id).FirstOrDefault();

                            if (MathExtensions.IsNullOrZero(depositSubjectId))
                            {
                                errorAction($"Renmevia: {fileNameInfo.Name} - Sujeto inexistente / no encontrado (Almacen)");
                                return null;
                            }

                            palmov2.SubjectId = depositSubjectId;
                            trans.PalletMovements.Add(palmov2);
                        }
                    }
                }

                // Reached only when every check passed; the transaction carries its rows and any
                // pallet movements.
                return trans;
            }
            catch (Exception ex)
            {
                // Exceptions from XML parsing, database access or the .Value read above all end
                // here, with only the exception message reported.
                errorAction($"Renmevia: Error General, {ex.Message}");
                return null;
            }            
        }
    }

    /// <summary>
    /// Header of the delivery note; Fecha stays a string so that a bad date is reported by
    /// CreateInbound instead of failing deserialization.
    /// </summary>
    [System.Xml.Serialization.XmlRoot(ElementName = "CabeceraAlbaran")]
    public class CabeceraAlbaran
    {
        [System.Xml.Serialization.XmlElement(ElementName = "CodigoProveedor")]
        public string CodigoProveedor;

        [System.Xml.Serialization.XmlElement(ElementName = "NumAlbaran")]
        public string NumAlbaran;

        [System.Xml.Serialization.XmlElement(ElementName = "Fecha")]
        public string Fecha;
    }

    [System.Xml.Serialization.XmlRoot(ElementName = "LineaAlbaran")]
    public class LineaAlbaran
    {
        [System.Xml.Serialization.XmlElement(ElementName = "NNumPedido")]
        public string NNumPedido;

        [System.Xml.Serialization.XmlElement(ElementName = "NReferencia")]
        public string NReferencia;

        [System.Xml.Serialization.XmlElement(ElementName = "SReferencia")]
        public string SReferencia;

        /// <summary>
        /// Parsed as an integer and cast to decimal as the row's main quantity; a non-integer value
        /// fails deserialization for the whole file.
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "Unidades")]
        public int Unidades;

        /// <summary>
        /// Zero means the line is still open; any other value closes the line.
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "Finalizada")]
        public int Finalizada;

        [System.Xml.Serialization.XmlElement(ElementName = "CertFSC")]
        public string CertFSC;
    }

    [System.Xml.Serialization.XmlRoot(ElementName = "Palets")]
    public class Palets
    {
        [System.Xml.Serialization.XmlElement(ElementName = "Cod_Palet")]
        public string Cod_Palet;

        [System.Xml.Serialization.XmlElement(ElementName = "Palet")]
        public string Palet;

        /// <summary>
        /// Number of pallets; CreateInbound uses it with a negative sign for the supplier side and
        /// a positive sign for the deposit side.
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "UnidadesPalet")]
        public int UnidadesPalet;
    }

    [System.Xml.Serialization.XmlRoot(ElementName = "PieAlbaran")]
    public class PieAlbaran
    {
        /// <summary>
        /// XmlElement on a list maps repeated Palets elements placed directly under PieAlbaran,
        /// with no wrapper element.
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "Palets")]
        public List<Palets> Palets;
    }

    [System.Xml.Serialization.XmlRoot(ElementName = "AlbaranCompra")]
    public class AlbaranCompra
    {
        [System.Xml.Serialization.XmlElement(ElementName = "CabeceraAlbaran")]
        public CabeceraAlbaran CabeceraAlbaran;

        /// <summary>
        /// Repeated LineaAlbaran elements sit directly under the root; CreateInbound turns each one
        /// into one transaction row.
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "LineaAlbaran")]
        public List<LineaAlbaran> LineaAlbaran;

        /// <summary>
        /// Optional; when absent, the note is imported without pallet movements.
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "PieAlbaran")]
        public PieAlbaran PieAlbaran;
    }
}
