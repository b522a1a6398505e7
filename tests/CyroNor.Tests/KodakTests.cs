/*
 * Runs the Kodak export jobs into a fresh temp folder and reads back the XML files. Customers 1
 * and 2 are live and customer 3 is marked deleted. Only customer 1 has an address book, holding a
 * detail of type 4 and one of type 5, which the settings mark as the email type. ExportCustomers
 * writes one file per live customer, and ExportCustomer writes the file for one id.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace CyroNor.Tests
{
    public class KodakTests
    {
        [DbFact]
        public void WritesOneXmlFilePerLiveCustomerWithTheEmailOfItsFirstContact() {
            string folder = Path.Combine(Path.GetTempPath(), $"kodak-{Guid.NewGuid():N}");
            using var db = new TestDatabase();
            db.Setting("CyroNor.Kodak.IsConnected", true);
            db.Setting("CyroNor.Kodak.FolderPath", folder);
            db.Setting("Advanced.ComboBoxItemsIds.AddressBookDocumentTypes:Email", 5);
            db.Sql("INSERT INTO Commercials (Code, Description) VALUES ('COM', 'Mario Rossi');" +
                "INSERT INTO Customers (Code, Name1, CommercialId, IsDeleted) VALUES ('C01', 'Acme & Co', 1, 0), ('C02', 'Beta', NULL, 0), ('C03', 'Gone', NULL, 1);" +
                "INSERT INTO AddressBooks (CustomerId, Name) VALUES (1, 'Anna');" +
                "INSERT INTO AddressBookDetails (AddressBookId, DocumentTypeId, Value) VALUES (1, 4, '0123 456'), (1, 5, 'anna@acme.test');");

            Assert.Equal(0, Start.Run("Kodak.ExportCustomers").ExitCode);

            var files = Directory.GetFiles(folder).OrderBy(x => x).ToArray();
            // File names are Customer_, the code and a 14-digit stamp, so the second part of an
            // underscore split is the customer code.
            Assert.Equal(new[] { "C01", "C02" }, files.Select(x => Path.GetFileName(x).Split('_')[1]));
            Assert.All(files, x => Assert.Matches(@"^Customer_C0[12]_\d{14}\.xml$", Path.GetFileName(x)));
            var acme = XElement.Load(files[0]);
            // The elements come in this order: code, name, the commercial's description, an empty
            // element, the contact name and the email; the type 4 detail does not appear.
            Assert.Equal(new[] { "C01", "Acme & Co", "Mario Rossi", "", "Anna", "anna@acme.test" }, acme.Elements().Select(x => x.Value));
            foreach (var file in files) File.Delete(file);
            Assert.Equal(0, Start.Run("Kodak.ExportCustomer", "2").ExitCode);
            // Customer 2 has no contact, so its Email element is present but empty.
            Assert.Equal("", XElement.Load(Assert.Single(Directory.GetFiles(folder))).Element("Email").Value);
            Directory.Delete(folder, true);
        }
    }
}
