/*
 * Exports one customer from the ERP database as a Customer XML file in the Kodak folder.
 * ExportCustomer loads the customer with its related rows, maps them into a Kodak.Export.Customer
 * and names the file with a UTC stamp. It creates the folder if needed and calls ToXML, returning
 * the path, or an empty string when ToXML reports failure.
 */
using ERP.Domain;
using ERP.Domain.Components;
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace CyroNor.Kodak.Requests.Export
{
    public class Api
    {



        public static int EmailTypeId => AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.AddressBookDocumentTypes:Email");
        public static string ExportCustomer(int customerId)
        {
            using (var db = new ERP.Database.ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                var customer = db.Customers.
                    Include("Commercial").
                    Include("CustomersStatisticalGroup").
                    Include("AddressBooks.AddressBookDetails").
                    Where(x => x.Id == customerId).
                    FirstOrDefault();

                var item = new Kodak.Export.Customer()
                {
                    Code = customer.Code,
                    Name1 = customer.Name1,
                    Commercial = customer.Commercial?.Description ?? string.Empty,
                    StatisticalGroup = customer.CustomersStatisticalGroup?.Description ?? string.Empty,
                    Contact = customer.AddressBooks?.FirstOrDefault()?.Name ?? string.Empty,
                    Email = customer.AddressBooks?.FirstOrDefault()?.AddressBookDetails?.Where(x => x.DocumentTypeId == Api.EmailTypeId)?.FirstOrDefault()?.Value ?? string.Empty,
                };

                // The UTC stamp is day, month, year, hours, minutes and seconds with no
                // separators, fourteen digits in all.
                var filename = System.IO.Path.Combine(KodakManager.FolderPath, "Customer_" + item.Code + "_" + DateTime.UtcNow.ToString("ddMMyyyyHHmmss") + ".xml");

                if (!System.IO.Directory.Exists(new System.IO.FileInfo(filename).DirectoryName))
                    System.IO.Directory.CreateDirectory(new System.IO.FileInfo(filename).DirectoryName);

                return Api.ToXML(item, filename) ? filename : String.Empty;
            }
        }

        public static bool ToXML(object obj, string filename)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(obj.GetType());

                // A single empty namespace keeps the xsi and xsd declarations off the root
                // element.
                XmlSerializerNamespaces xns = new XmlSerializerNamespaces(new[] { XmlQualifiedName.Empty }); // Turning off default namespaces

                XmlWriterSettings settings = new XmlWriterSettings();
                settings.OmitXmlDeclaration = true;
                settings.NewLineChars = System.Environment.NewLine;
                settings.ConformanceLevel = ConformanceLevel.Document;
                settings.Indent = true;

                // Serializing into memory first means the file is written only once serialization
                // has finished.
                using (StringWriter textWriter = new StringWriter())
                {
                    using (XmlWriter xmlWriter = XmlWriter.Create(textWriter, settings))
                    {
                        serializer.Serialize(xmlWriter, obj, xns);
                        xmlWriter.ToString();
                    }
                    // Read after the inner using has disposed the XmlWriter, which flushes its
                    // buffered output into textWriter.
                    System.IO.File.WriteAllText(filename, textWriter.ToString());

                    return true;
                }
            }
            catch (Exception)
            {
                // Any serialization or file error is swallowed here and reported only as false.
                return false;

            }
        }

    }
}
