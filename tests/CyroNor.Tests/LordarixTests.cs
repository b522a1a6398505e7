/*
 * Runs Lordarix.SendOutbounds over the notes seeded by OutboundNotes and an FTP folder, then
 * checks the uploaded pipe-separated file and the sync record. A second run, after the uploaded
 * file is removed, must upload nothing and add no record.
 */
using System;
using System.IO;
using Xunit;

namespace CyroNor.Tests
{
    public class LordarixTests
    {
        [DbFact]
        public void UploadsAPipeFilePerNoteOnceThenMarksItSent() {
            string folder = Path.Combine(Path.GetTempPath(), $"lordarix-{Guid.NewGuid():N}"), server = OutboundNotes.FtpFolder();
            using var db = OutboundNotes.Seeded("Lordarix", folder);
            db.Setting("CyroNor.Lordarix.AttachmentPath", folder);
            db.Setting("CyroNor.Lordarix.FTP.User", "cyronor");
            db.Setting("CyroNor.Lordarix.FTP.Password", "cyronor");
            db.Setting("CyroNor.Lordarix.FTP.Server", server);

            Assert.Equal(0, Start.Run("Lordarix.SendOutbounds").ExitCode);

            // The header comes first, then one line per note row: a product row with its order,
            // and a manual row with empty order and product code fields.
            Assert.Equal(new[] {
                "NumeroDoc|Sezionale|DataDocumento|NumOrdine|DataOrdine|TipoArticolo|CodiceArticolo|Colli|DescrizArticolo|DescrizAggArt|Qta|UM|Annotazioni",
                "D1/26|01|20260306|PO-77|20260220|ARTICOLO|ACME-BOX|3|Box 30x20|brown|1500|PZ|",
                "D1/26|01|20260306|||MANUALE||1|Sheet||20|PZ|",
            }, OutboundNotes.FtpRead(server, "20260306-D1_26-01.csv").Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));
            // Synced lists the note id with the integration name once the upload is done.
            Assert.Equal(new[] { "1 Lordarix" }, OutboundNotes.Synced(db));
            // A second run sends nothing.
            OutboundNotes.FtpDelete(server, "20260306-D1_26-01.csv");
            Assert.Equal(0, Start.Run("Lordarix.SendOutbounds").ExitCode);
            // The list stays empty because the note is already synced and is not sent again.
            Assert.Empty(OutboundNotes.FtpList(server));
            Assert.Single(OutboundNotes.Synced(db));
            Directory.Delete(folder, true);
        }
    }
}
