/*
 * Builds a supplier purchase-order XML file for one purchase order and can email it as an
 * attachment. _createXML loads the order with its supplier, rows, products and arrivals. It
 * resolves a bill of materials and an optional product sheet for each non-deleted row, then fills
 * one LineaPedido per row under a CabeceraPedido header. It serializes the PedidosPlanchas tree to
 * a file in the temp folder and returns its path. Any failure yields an empty path, and SendEmail
 * only mails when the path is set and no errors were collected.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using CyroNor.Cydavan;
using ERP.Database;
using ERP.Domain.Components;
using ERP.Domain.DatabaseContextManager;
using ERP.Domain.Utilities.MathExtensions;
using MimeKit;

namespace CyroNor.CydaVan.Output
{
    public static class SendPurchaseOrder
    {
        /// <summary>
        /// Returns whether the mail was sent together with the messages collected while building
        /// the XML. When no file was produced, the flag is false. The list can be empty if the
        /// failure was not one of the checks that record a message, such as an unknown order id
        /// making First throw.
        /// </summary>
        public static Tuple<bool, List<string>> SendEmail(int purchaseOrderId, List<string> recipients = null)
        {
            var path = _createXML(purchaseOrderId, out var errors);

            if (!string.IsNullOrWhiteSpace(path) && !errors.Any())
            {
                // Connection settings and the mail body come from CydavanManager, so every call
                // uses the same configured account.
                var sender = new MailSender(CydavanManager.Sender, CydavanManager.SMTP, CydavanManager.Port,
                    CydavanManager.User, CydavanManager.Password, CydavanManager.IsSSLEnabled);
                var email = _buildEmail(recipients, path);
                var msg = sender.GetMailMessage(email, true);
                return new Tuple<bool, List<string>>(sender.Send(msg), errors);
            }
            else
            {
                return new Tuple<bool, List<string>>(false, errors);
            }
        }

        /// <summary>
        /// Writes the XML file exactly as SendEmail would and returns its path, or an empty string,
        /// while discarding the collected messages.
        /// </summary>
        public static string TextXML(int purchaseOrderId)
        {
            return _createXML(purchaseOrderId, out _);
        }
        
        /// <summary>
        /// Every validation failure adds a message to errors and then throws, and the catch turns
        /// any exception into an empty return. Callers must test the path, and a non-empty path
        /// means every row was built.
        /// </summary>
        private static string _createXML(int purchaseOrderId, out List<string> errors)
        {
            using (var ctx = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString))
            {
                errors = new List<string>();
                {
                    try
                    {
                        // First throws when the id does not exist, which ends in an empty path
                        // with no message.
                        var purchaseOrder = ctx.PurchaseOrders.Include(x => x.Supplier.Certification).Include(x => x.Deposit).Include(x=>x.Destination)
                            .Include(x => x.PurchaseOrderRows.Select(z => z.Product))
                            .Include(x=>x.PurchaseOrderRows.Select(z=>z.Arrivals.Select(a=>a.DeliveryMode)))
                            .First(x => x.Id == purchaseOrderId);
                        
                        if(purchaseOrder.Supplier == null)
                        { 
                            errors.Add("Proveedor no esta presente");
                            throw new Exception("Proveedor no esta presente");

                        }
                        
                        var xsd = new PedidosPlanchas();
                        var cab= new CabeceraPedido();
                        cab.NombreCliente = CydavanManager.CompanyName;
                        cab.Planta = CydavanManager.CompanyCode;
                        cab.CodigoCliente = purchaseOrder.Supplier.ExternalCode;
                        xsd.CabeceraPedido = cab;

                        if (!purchaseOrder.PurchaseOrderRows.Any(x => !x.IsDeleted))
                        {
                            errors.Add("No lineas presente");
                            throw new Exception("No lineas presente");
                        }
                        // The array is sized to the non-deleted rows and filled in order through
                        // index. A row that cannot be built throws, so a partly filled array is
                        // never serialized.
                        xsd.LineaPedidos= new LineaPedido[purchaseOrder.PurchaseOrderRows.Count(x=>!x.IsDeleted)];
                        var index = 0;
                        foreach (var purchaseOrderRow in purchaseOrder.PurchaseOrderRows.Where(x => !x.IsDeleted))
                        {
                            // The BOM is looked up first through a non-deleted component that uses
                            // the row's product, and FirstOrDefault gives 0 when none exists.
                            var bomid = ctx.BomComponents.Where(x => x.ProductId == purchaseOrderRow.ProductId && x.IsDeleted==false)
                                .Select(x => x.BomId).FirstOrDefault();
                            ProductSheetDetail productSheetDetail=null;
                            // Fallback path: the BOM of the product on the linked production-order
                            // row is used. Only in this path is a product sheet loaded, which
                            // later overrides quality, sizes and scores.
                            if(MathExtensions.IsNullOrZero(bomid))
                            {
                                var productid = ctx.ProductionOrderRows.Where(x => x.Id == purchaseOrderRow.ProductionOrderRowId)
                                    .Select(x => x.ProductId).FirstOrDefault();
                                bomid = ctx.Boms.Where(x => x.ProductId == productid).Select(x => x.Id)
                                    .FirstOrDefault();
                                productSheetDetail = ctx.ProductSheetDetails.Include(x=>x.ProductSheetDetailScoreTypes)
                                    .FirstOrDefault(x => x.ProductId == purchaseOrderRow.ProductId && x.IsDeleted==false);
                            }
                            
                            
                            Bom bom=null;
                            if (!MathExtensions.IsNullOrZero(bomid))
                            {
                                bom = ctx.Boms.Include(x => x.BomDetail).Include(x => x.BomDetail.ProductionQuality)
                                    .Include(x => x.BomScoreTypes).Include(x => x.BomScoreTypes.Select(a => a.ScoreType))
                                    .Include(x => x.BomScoreTypes.Select(z => z.OrientationIdComboBoxItem))
                                    .FirstOrDefault(x => x.Id == bomid);
                            }

                            // A row with no BOM found by either route stops the whole build.
                            if (bom != null)
                            {
                                var _ = new LineaPedido();
                                // Example: DocumentNumber 57, RowNumber 3 and row Id 812 give
                                // "57.3_812".
                                _.SuPedido = $"{purchaseOrder.DocumentNumber}.{purchaseOrderRow.RowNumber}_{purchaseOrderRow.Id}";
                                // The quality comes from the product sheet when one was loaded,
                                // otherwise from the BOM detail. It is then mapped to this
                                // supplier's non-deleted code for that quality.
                                var qualityId =productSheetDetail != null
                                    ? productSheetDetail.QualityId
                                    : bom.BomDetail.ProductionQualityId;
                                var qualitySupplier =
                                    ctx.QualitySuppliers.Where(x => x.SupplierId == purchaseOrder.SupplierId && x.IsDeleted==false)
                                        .Where(x => x.QualityId == qualityId).FirstOrDefault();
                                if (qualitySupplier != null)
                                {
                                    _.CodigoEAN = qualitySupplier.Code;
                                }
                                else
                                {
                                    errors.Add("Linea " + purchaseOrderRow.RowNumber +": CodigoEAN por calidad"+bom.BomDetail.ProductionQuality.Code + " no presente");
                                    throw new Exception("Linea " + purchaseOrderRow.RowNumber +":CodigoEAN por calidad"+bom.BomDetail.ProductionQuality.Code + " no presente");
                                }

                                // These values are constants, the same for every line.
                                _.DireccionEnvio = "1 ";
                                // In a custom date format the "/" is replaced by the current
                                // culture's date separator, so the text depends on the thread
                                // culture.
                                _.FechaEntrega = purchaseOrderRow.DeliveryDate.ToString("yyyy/MM/dd");
                                _.HoraEntrega = "12";
                                _.DiasMargen = "0";
                                _.TipoPeticion = "A";

                                // The BOM sizes are checked even when a product sheet will supply
                                // the sizes. The sheet's sizes are checked as well.
                                if (MathExtensions.IsNullOrZero(bom.BomDetail.SheetLength) ||
                                    MathExtensions.IsNullOrZero(bom.BomDetail.SheetWidth))
                                {
                                    errors.Add("Linea " + purchaseOrderRow.RowNumber +":Medidas no presente");
                                    throw new Exception("Linea " + purchaseOrderRow.RowNumber +":Medidas no presente");
                                }

                                if (productSheetDetail != null)
                                {
                                    if (MathExtensions.IsNullOrZero(productSheetDetail.SheetLength) ||
                                        MathExtensions.IsNullOrZero(productSheetDetail.SheetWidth))
                                    {
                                        errors.Add("Linea " + purchaseOrderRow.RowNumber +":Medidas no presente");
                                        throw new Exception("Linea " + purchaseOrderRow.RowNumber +":Medidas no presente");
                                    }
                                }
                                
                                
                                // The "#####" format rounds to a whole number and writes no digits
                                // for zero, for example 1200.6 becomes "1201". The quantity uses
                                // the same rule with "#######".
                                _.AnchoPlancha = productSheetDetail!=null? productSheetDetail.SheetWidth.ToString("#####"): bom.BomDetail.SheetWidth.ToString("#####");
                                _.LargoPlancha = productSheetDetail!=null? productSheetDetail.SheetLength.ToString("#####"): bom.BomDetail.SheetLength.ToString("#####");
                                _.Cantidad = purchaseOrderRow.MainQuantity.ToString("#######");
                                
                                // Notes for either entity name are matched only by TableRecordId
                                // equal to the row id, and only printable, non-deleted notes
                                // count.
                                var notes = ctx.Notes.Include(x=>x.NoteUsage)
                                    .Where(x => (x.NoteUsage.EntityName=="PurchaseOrder" || x.NoteUsage.EntityName=="PurchaseOrderRow") && !x.IsDeleted && x.TableRecordId == purchaseOrderRow.Id && x.NoteUsage.IsPrintable)
                                    .Select(x => x.Text).ToList();

                                if (notes.Any())
                                {
                                    // Example: notes "A" and "B" join to "A-B". The joined text is
                                    // cut to its first 500 characters.
                                    var m = string.Join("-", notes);

                                    if (m.Length > 500)
                                        _.Observacion = m.Substring(0, 500);
                                    else
                                        _.Observacion = m;
                                }

                                    // Vertical, non-deleted BOM scores are used only when the
                                    // product sheet gave no scores.
                                    var scoreVertical = bom.BomScoreTypes.Where(x => x.OrientationIdComboBoxItem.Name == "Vertical" && x.IsDeleted==false);
                                var scoresFromSheet = false;
                                if (productSheetDetail != null)
                                {
                                    if (productSheetDetail.ProductSheetDetailScoreTypes.Any(x => !x.IsDeleted))
                                    {
                                        var count1 = 1;
                                        foreach (var scoreType in productSheetDetail.ProductSheetDetailScoreTypes.Where(x => !x.IsDeleted).OrderBy(x=>x.Sequence))
                                        {
                                            // Scores fill Hendido01, Hendido02 and so on by
                                            // ascending Sequence through reflection. Only
                                            // Hendido01 to Hendido20 exist, so a 21st score makes
                                            // GetProperty return null, the call throws, and the
                                            // build returns an empty path.
                                            typeof(LineaPedido).GetProperty("Hendido" + count1.ToString("00")).SetValue(_,scoreType.Value.ToString("#####"));
                                            count1++;
                                        }
									
                                        // The score type code is taken from the first non-deleted
                                        // entry in the order the collection yields it, not sorted
                                        // by Sequence.
                                        _.TipoHendido = productSheetDetail.ProductSheetDetailScoreTypes.Where(x => !x.IsDeleted).FirstOrDefault().ScoreType.ExternalCode;
                                        scoresFromSheet = true;
                                    }
                                }

                                if (!scoresFromSheet && scoreVertical != null && scoreVertical.Any())
                                {
                                    var count = 1;
                                    foreach (var scoreType in scoreVertical.OrderBy(x => x.Sequence))
                                    {
                                        typeof(LineaPedido).GetProperty("Hendido" + count.ToString("00")).SetValue(_,scoreType.Value.ToString("#####"));
                                        count++;
                                    }
									
                                    _.TipoHendido = scoreVertical.FirstOrDefault().ScoreType.ExternalCode;
                                }
                                
                                // Any certification on the supplier marks every line with the same
                                // value. Without one, CertFSC stays null and the element is left
                                // out.
                                if (purchaseOrder.Supplier.Certification!=null)
                                {
                                    _.CertFSC = "MIX";
                                }
                                
                                xsd.LineaPedidos[index] = _;
                                
                                index++;
                            }
                            else
                            {
                                errors.Add("Linea " + purchaseOrderRow.RowNumber +":producto no encontrado");
                                throw new Exception("Linea " + purchaseOrderRow.RowNumber +":producto no encontrado");
                            }
                        }

                        // Adding an empty prefix and namespace stops XmlSerializer from writing
                        // the xsi and xsd namespace declarations on the root element.
                        var ns = new XmlSerializerNamespaces();
                        ns.Add("", "");
                        // File.Create overwrites an existing file of the same name. Rebuilding the
                        // same order replaces the earlier file.
                        var filePath = _createFileName(purchaseOrder);
                        var serializer = new XmlSerializer(xsd.GetType(), "");
                        using (var stream = File.Create(filePath))
                        {
                            serializer.Serialize(stream, xsd, ns);
                        }

                        return filePath;
                    }
                    catch (Exception ex)
                    {
                        return string.Empty;
                    }
                }
            }
        }

        private static string _createFileName(PurchaseOrder purchaseOrder)
        {
            return Path.Combine(Path.GetTempPath(), $"PedidosComprasPlancha {purchaseOrder.DocumentDate:yyyy} PL {purchaseOrder.DocumentNumber}.xml");
        }
        
        private static Email _buildEmail(List<string> recipients, string filePath)
        {
            // The subject repeats the file name without its ".xml" extension, for example "Pedidos
            // de compras (PedidosComprasPlancha <year> PL 57)".
            var subject = "Pedidos de compras (" + Path.GetFileName(filePath).Replace(".xml", string.Empty) + ")";
            var atts = new List<System.Net.Mail.Attachment>() {new System.Net.Mail.Attachment(filePath)};
            return new Email(recipients, subject, CydavanManager.Body, atts);
        }
    }
    
    /// <summary>
    /// Root of the serialized document; the root element takes the class name.
    /// </summary>
    public class PedidosPlanchas
    {
        public CabeceraPedido CabeceraPedido { get; set; }
        /// <summary>
        /// XmlElement makes each line a repeated LineaPedido element directly under the root
        /// instead of inside a wrapping array element.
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
    /// Every field is a string, so all number and date formatting happens before serialization.
    /// Properties left null are omitted from the XML. The Hendido names must keep the two-digit
    /// pattern built by reflection.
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
        public string Observacion { get; set; }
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
        public string Hendido11 { get; set; }
        public string Hendido12 { get; set; }
        public string Hendido13 { get; set; }
        public string Hendido14 { get; set; }
        public string Hendido15 { get; set; }
        public string Hendido16 { get; set; }
        public string Hendido17 { get; set; }
        public string Hendido18 { get; set; }
        public string Hendido19 { get; set; }
        public string Hendido20 { get; set; }
        public string TipoHendido { get; set; }
        public string CertFSC { get; set; }
    }
}
