/*
 * Runs the Request command with a user id, class, request name, record id and optional import
 * code, and checks which requests are stored in CyroNorions and in what form.
 */
using System.Linq;
using Xunit;

namespace CyroNor.Tests
{
    public class RequestTests
    {
        [DbFact]
        public void AcceptedRequestsAreQueuedWithClassUserRecordAndNote() {
            using var db = new TestDatabase();
            // Without this path the same Esolver request is refused, as the second test shows.
            db.Setting("CyroNor.Esolver.Path", "/tmp/esolver");

            Assert.Equal(0, Start.Run("Request", "7", "Esolver", "ProductTransactions", "42", "doc.pdf").ExitCode);
            Assert.Equal(0, Start.Run("Request", "8", "Ellarix", "DispatchOrder", "9").ExitCode);

            using var context = db.Context();
            var requests = context.CyroNorions.OrderBy(x => x.Id).ToList();
            Assert.Equal(2, requests.Count);
            // Esolver requests are stored with class and request joined by '#' in CyroNorClass;
            // Ellarix requests keep ClassName and RequestName apart.
            Assert.Equal(("Esolver#ProductTransactions", 7, 42, "doc.pdf"), (requests[0].CyroNorClass, requests[0].ApplicantUserId.Value, requests[0].TableRecordId, requests[0].ImportCode));
            Assert.Equal(("Ellarix", "DispatchOrder", 8, 9), (requests[1].ClassName, requests[1].RequestName, requests[1].ApplicantUserId.Value, requests[1].TableRecordId));
        }

        [DbFact]
        public void RefusedRequestsAndEmptyClassNamesStoreNothing() {
            using var db = new TestDatabase();

            Assert.Equal(1, Start.Run("Request", "7", "Esolver", "ProductTransactions", "42", "doc.pdf").ExitCode);
            // An Ellarix Invoice request and an empty class name also exit with 1.
            Assert.Equal(1, Start.Run("Request", "7", "Ellarix", "Invoice", "42").ExitCode);
            Assert.Equal(1, Start.Run("Request", "7", "", "Product", "42").ExitCode);

            using var context = db.Context();
            Assert.Empty(context.CyroNorions);
        }
    }
}
