/*
 * Builds a supplier purchase-order XML file from a stored purchase order and emails it as an
 * attachment. SendEmail calls CreateXML, which loads the order with its rows, resolves a bill of
 * materials and optional sheet detail per row, and fills PedidosPlanchas and LineaPedido objects.
 * CreateXML serializes them to a file in the temp folder and returns its path. A non-empty path
 * then goes to BuildEmail and MailSender, with SMTP settings read from RenmeviaManager. Every
 * failure inside CreateXML ends as an empty path, so no mail is sent and only the collected error
 * messages come back.
 */
using ERP.Database;
using ERP.Domain.Components;
using ERP.Domain.DatabaseContextManager;
using ERP.Domain.Utilities.MathExtensions;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace CyroNor.Renmevia.Output
{
    public static class SendPurchaseOrder
    {


        #region Methods

        /// <summary>
        /// Returns a pair of the send result and the validation messages from CreateXML. If
        /// CreateXML yields an empty path, the result is false and no mail is built. recipients is
        /// passed through unchanged, including null.
        /// </summary>
        public static Tuple<bool, List<string>> SendEmail(int purchaseOrderId, List<string> recipients = null)
        {
            var errors = new List<string>();
            var path = CreateXML(purchaseOrderId, out errors);

            if (!string.IsNullOrWhiteSpace(path))
            {
                var mailSender = new MailSender(RenmeviaManager.Sender, RenmeviaManager.SMTP, RenmeviaManager.Port, RenmeviaManager.User, RenmeviaManager.Password, RenmeviaManager.IsSSLEnabled);
                var email = BuildEmail(recipients, path);

                return new Tuple<bool, List<string>>(mailSender.Send(email), errors);
            }

            return new Tuple<bool, List<string>>(false, errors);

        }

        /// <summary>
        /// Opens its own database context for the whole build. Any exception, including one thrown
        /// on purpose after adding a message, is caught and turns into an empty string. Callers
        /// therefore rely on errors for the reason. Some failures throw without adding a message,
        /// such as no order with the id, where First throws, or a row without a BOM, so errors can
        /// be empty.
        /// </summary>
        private static string CreateXML(int purchaseOrderId, out List<string> errors)
        {
            using (var context = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
            {
                errors = new List<string>();

                try
                {
                    var purchaseOrder = context.PurchaseOrders.Include(x => x.Supplier.Certification)
                                                            .Include(x => x.Deposit)
                                                            .Include(x => x.Destination)
                                                            .Include(x => x.PurchaseOrderRows.Select(y => y.Product))
                                                            .Include(x => x.PurchaseOrderRows.Select(y => y.Arrivals.Select(z => z.DeliveryMode)))
                                                            .Where(x => x.Id == purchaseOrderId)
                                                            .First();

                    // A supplier is needed later, because the EAN code is looked up per supplier
                    // and quality.
                    if (purchaseOrder.Supplier == null)
                    {
                        errors.Add("Proveedor no esta presente");
                        throw new Exception("Proveedor no esta presente");
                    }

                    var pedido = new PedidosPlanchas();

                    var header = new CabeceraPedido();
                    header.NombreCliente = RenmeviaManager.CompanyName;
                    header.Planta = "1";
                    header.CodigoCliente = RenmeviaManager.CompanyCode;

                    pedido.CabeceraPedido = header;


                    // Soft-deleted rows are skipped here and in the loop below, so the array size
                    // matches the number of lines written.
                    if (!purchaseOrder.PurchaseOrderRows.Where(x => x.IsDeleted == false).Any())
                    {
                        errors.Add("No lineas presente");
                        throw new Exception("No lineas presente");
                    }

                    pedido.LineaPedidos = new LineaPedido[purchaseOrder.PurchaseOrderRows.Where(x => x.IsDeleted == false).Count()];

                    var i = 0;
                    foreach (var row in purchaseOrder.PurchaseOrderRows.Where(x => x.IsDeleted == false))
                    {
                        var withScore = false;

                        // First source for the BOM is any non-deleted BOM that uses the row's
                        // product as a component. A result of 0 or null means none was found.
                        var bomid = context.BomComponents.Where(x => x.ProductId == row.ProductId && !x.IsDeleted).Select(x => x.BomId).FirstOrDefault();
                        ProductSheetDetail productSheetDetail = null;

                        // Fallback: take the BOM of the product on the linked production order
                        // row. The sheet detail, which can override quality, sizes and scores, is
                        // loaded only on this path.
                        if (MathExtensions.IsNullOrZero(bomid))
                        {
                            var productid = context.ProductionOrderRows.Where(x => x.Id == row.ProductionOrderRowId).Select(x => x.ProductId).FirstOrDefault();
                            bomid = context.Boms.Where(x => x.ProductId == productid).Select(x => x.Id).FirstOrDefault();

                            productSheetDetail = context.ProductSheetDetails.Include(x=>x.ProductSheetDetailScoreTypes.Select(y=>y.ScoreType)).Where(x => x.ProductId == row.ProductId && !x.IsDeleted).FirstOrDefault();

                        }

                        Bom bom = null;

                        if (!MathExtensions.IsNullOrZero(bomid))
                        {
                            bom = context.Boms.Include(x => x.BomDetail.ProductionQuality)
                                              .Include(x => x.BomScoreTypes.Select(y=>y.ScoreType))
                                              .Include(x => x.BomScoreTypes.Select(y => y.OrientationIdComboBoxItem))
                                              .Where(x => x.Id == bomid).FirstOrDefault();
                        }

                        if (bom != null)
                        {
                            var line = new LineaPedido();
                            line.SuPedido = purchaseOrder.DocumentNumber + "." + row.RowNumber + "_" + row.Id;
                            // Quality comes from the sheet detail when one was found, otherwise
                            // from the BOM's production quality. The supplier must have a
                            // non-deleted code for that quality, or the whole order fails.
                            var qualityId = productSheetDetail != null ? productSheetDetail.QualityId : bom.BomDetail.ProductionQualityId;
                            var qualitySupplier = context.QualitySuppliers.Where(x => x.SupplierId == purchaseOrder.SupplierId && !x.IsDeleted).Where(x => x.QualityId == qualityId).FirstOrDefault();
                            if (qualitySupplier != null)
                            {
                                line.CodigoEAN = qualitySupplier.Code;
                            }
                            else
                            {
                                errors.Add("Linea " + row.RowNumber + ": CodigoEAN por calidad" + bom.BomDetail.ProductionQuality.Code + " no presente");
                                throw new Exception("Linea " + row.RowNumber + ":CodigoEAN por calidad" + bom.BomDetail.ProductionQuality.Code + " no presente");
                            }

                            line.DireccionEnvio = "1 ";
                            line.FechaEntrega = row.DeliveryDate.ToString("yyyy/MM/dd");
                            line.HoraEntrega = "12";
                            line.DiasMargen = "0";
                            // The check uses the BOM sizes even when the sheet detail supplies the
                            // written sizes, so a BOM with no length or width stops the order
                            // either way.
                            if (MathExtensions.IsNullOrZero(bom.BomDetail.SheetLength) || MathExtensions.IsNullOrZero(bom.BomDetail.SheetWidth))
                            {
                                errors.Add("Linea " + row.RowNumber + ":Medidas no presente");
                                throw new Exception("Linea " + row.RowNumber + ":Medidas no presente");
                            }

                            // The "#####" format rounds to a whole number with no leading zeros. A
                            // width of 1234.6 would be written as 1235, and zero as an empty
                            // string.
                            line.AnchoPlancha = productSheetDetail != null ? productSheetDetail.SheetWidth.ToString("#####") : bom.BomDetail.SheetWidth.ToString("#####");
                            line.LargoPlancha = productSheetDetail != null ? productSheetDetail.SheetLength.ToString("#####") : bom.BomDetail.SheetLength.ToString("#####");
                            line.Cantidad = row.MainQuantity.ToString("#######");
                            // Collects the printable, non-deleted notes whose record id equals
                            // this row's id, for either entity name, and joins them with "-". The
                            // result is cut to its first 500 characters.
                            var notes = context.Notes.Include(x => x.NoteUsage).Where(x => (x.NoteUsage.EntityName == "PurchaseOrder" || x.NoteUsage.EntityName == "PurchaseOrderRow") && !x.IsDeleted && x.TableRecordId == row.Id && x.NoteUsage.IsPrintable).Select(x => x.Text).ToList();
                            if (notes.Any())
                            {
                                var obs = string.Join("-", notes);
                                if (obs.Length > 500)
                                {
                                    line.Observacion = obs.Substring(0, 500);
                                }
                                else
                                {
                                    line.Observacion = obs;
                                }

                            }

                            // Vertical-orientation BOM scores are used only when the sheet detail
                            // gave no scores.
                            var vartical = bom.BomScoreTypes.Where(x => x.OrientationIdComboBoxItem.Name == "Vertical" && !x.IsDeleted);
                            var scoresFromSheet = false;

                            if (productSheetDetail != null)
                            {
                                // withScore depends on the first non-deleted sheet score as
                                // returned, before ordering by Sequence. Values are then written
                                // in Sequence order to Hendido01, Hendido02 and so on. The name is
                                // built by reflection with a two-digit counter.
                                if (productSheetDetail.ProductSheetDetailScoreTypes.Where(x => !x.IsDeleted).Any())
                                {
                                    if (productSheetDetail.ProductSheetDetailScoreTypes.Where(x => !x.IsDeleted).First().ScoreType.ExternalCode == "P")
                                    {
                                        withScore = true;
                                    }
                                    line.TipoPeticion = "A";
                                    var j = 1;
                                    foreach (var scoreType in productSheetDetail.ProductSheetDetailScoreTypes.Where(x => !x.IsDeleted).OrderBy(x => x.Sequence))
                                    {
                                        line.GetType().GetProperty("Hendido" + j.ToString("00")).SetValue(line, scoreType.Value.ToString("#####"));
                                        j++;
                                    }
                                    scoresFromSheet = true;
                                }
                            }

                            // The same pattern as above, applied to the BOM's vertical scores: a
                            // leading "P" code marks the line with flat scores, and values fill
                            // Hendido01 onward by Sequence.
                            if (!scoresFromSheet && vartical != null && vartical.Any())
                            {
                                if (vartical.First().ScoreType.ExternalCode == "P")
                                {
                                    withScore = true;
                                }
                                line.TipoPeticion = "A";
                                var j = 1;
                                foreach (var scoreType in vartical.OrderBy(x => x.Sequence))
                                {
                                    line.GetType().GetProperty("Hendido" + j.ToString("00")).SetValue(line, scoreType.Value.ToString("#####"));
                                    j++;
                                }
                            }

                            // TipoPeticion is "A" on every line, whether or not any score was
                            // written.
                            line.TipoPeticion = "A";

                            // Adds "Hendidos Planos" after the notes with a " - " separator, or
                            // sets it alone when there are no notes. The text is added after the
                            // 500-character cut.
                            if (withScore)
                            {
                                line.Observacion = line.Observacion + (!string.IsNullOrWhiteSpace(line.Observacion) ? " - Hendidos Planos" : "Hendidos Planos");
                            }
                            pedido.LineaPedidos[i] = line;
                            i++;
                        }
                        else { throw new Exception("producto no encontrado"); }
                    }

                    // An empty prefix and namespace keep the serializer from adding the xsi and
                    // xsd namespace declarations to the root element.
                    XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
                    namespaces.Add("", "");

                    var filePath = CreateFileName(purchaseOrder);

                    XmlSerializer xmlSerializer = new XmlSerializer(pedido.GetType(), "");
                    XmlWriterSettings settings = new XmlWriterSettings()
                    {
                        Indent = true,
                        OmitXmlDeclaration = false,
                        Encoding = Encoding.UTF8
                    };
                    // File.Create overwrites an existing file with the same name, so resending the
                    // same order replaces the earlier XML in the temp folder.
                    using (FileStream fs = File.Create(filePath))
                    {
                        using (XmlWriter xmlWriter = XmlWriter.Create(fs, settings))
                        {
                            xmlSerializer.Serialize(xmlWriter, pedido, namespaces);
                        }
                    }

                    return filePath;
                }
                catch (Exception)
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// The path is the temp folder plus "PedidosComprasPlancha", the four-digit document year,
        /// "PL" and the document number, with an .xml extension. For example, document number 1050
        /// gives "PedidosComprasPlancha &lt;year&gt; PL 1050.xml".
        /// </summary>
        private static string CreateFileName(PurchaseOrder purchaseOrder)
        {
            return Path.Combine(Path.GetTempPath(), "PedidosComprasPlancha " + purchaseOrder.DocumentDate.ToString("yyyy") + " PL " + purchaseOrder.DocumentNumber + ".xml");
        }

        private static Email BuildEmail(List<string> recipients, string filePath)
        {
            // The subject repeats the file name without ".xml", so the order year and number
            // appear in it. The body text comes from settings.
            var subject = "Pedidos de compras (" + Path.GetFileName(filePath).Replace(".xml", string.Empty) + ")";
            var body = RenmeviaManager.Body;
            var attachments = new List<Attachment>();

            attachments.Add(new Attachment(filePath));

            return new Email(recipients, subject, body, attachments);
        }
        #endregion
    }

    /// <summary>
    /// Root object of the serialized file: one header element followed by the lines.
    /// </summary>
    public class PedidosPlanchas
    {
        public CabeceraPedido CabeceraPedido { get; set; }

        /// <summary>
        /// XmlElement on the array writes each line as a repeated LineaPedido element directly
        /// under the root, with no wrapping array element.
        /// </summary>
        [XmlElement("LineaPedido")]
        public LineaPedido[] LineaPedidos { get; set; }
    }

    public class CabeceraPedido
    {
        public string NombreCliente { get; set; }
        public string Planta { get; set; }
        public string CodigoCliente { get; set; }
    }

    /// <summary>
    /// All fields are strings that hold already-formatted values. Properties left null are not
    /// written by XmlSerializer, so unset Hendido, Cota, CleanCut and RippaTape values do not
    /// appear in the output.
    /// </summary>
    public class LineaPedido
    {
        public string SuPedido { get; set; }
        public string CodigoEAN { get; set; }
        public string DireccionEnvio { get; set; }
        public string FechaEntrega { get; set; }
        public string HoraEntrega { get; set; }
        public string DiasMargen { get; set; }
        public string TipoPeticion { get; set; }
        public string AnchoPlancha { get; set; }
        public string LargoPlancha { get; set; }
        public string Cantidad { get; set; }

        public string Hendido01 { get; set; }
        public string Hendido02 { get; set; }
        public string Hendido03 { get; set; }
        public string Hendido04 { get; set; }
        public string Hendido05 { get; set; }
        public string Hendido06 { get; set; }
        public string Hendido07 { get; set; }
        public string Hendido08 { get; set; }
        public string Hendido09 { get; set; }
        public string Hendido10 { get; set; }

        /// <summary>
        /// The element names for these two properties come from the attributes, not from the
        /// property names.
        /// </summary>
        [XmlElement("Clen-Cut")]
        public string CleanCut { get; set; }

        [XmlElement("Rippa-Tape")]
        public string RippaTape { get; set; }

        public string Cota01 { get; set; }
        public string Cota02 { get; set; }
        public string Cota03 { get; set; }
        public string Cota04 { get; set; }
        public string Cota05 { get; set; }
        public string Cota06 { get; set; }
        public string Cota07 { get; set; }
        public string Cota08 { get; set; }
        public string Observacion { get; set; }
    }
}
