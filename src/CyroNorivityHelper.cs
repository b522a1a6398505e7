/*
 * Queues a request for a named external interface as a CyroNorion row, keyed by a "class#request"
 * text, the record it concerns and the applicant user. Each Request overload returns silently on
 * empty class or request text, asks CheckRequest whether that class's own helper accepts the
 * request name, and only then adds the row and saves. The overloads without a context open their
 * own ErpDatabaseContainer on the selected connection string and pass it to the matching overload
 * that takes one, so a caller holding a context can queue inside it.
 */
using CyroNor.Esolver;
using ERP.Database;
using ERP.Domain;
using System;

namespace CyroNor
{
    public class CyroNorivityHelper
    {
        /// <summary>
        /// Builds the key by joining class and request with "#", e.g. "SAP" and "Invoices" give
        /// "SAP#Invoices", with ErrorMessage starting empty. Nothing is returned either way, so a
        /// caller that needs to know whether the row was queued must check the set itself, as the
        /// Request job does by counting rows.
        /// </summary>
        public static void Request(ErpDatabaseContainer dbContext, int userId, string className, string requestName, int tableRecordId) {
            if (String.IsNullOrEmpty(className)) {
                return;
            }
            if (String.IsNullOrEmpty(requestName)) {
                return;
            }
            var dynaCon = new CyroNorion() { CyroNorClass = className + "#" + requestName, ApplicantUserId = userId, TableRecordId = tableRecordId, ErrorMessage = String.Empty };
            if (CheckRequest(className, requestName)) {
                // SaveChanges saves every pending change in the context, so a caller sharing its
                // context also gets its own changes saved here.
                dbContext.CyroNorions.Add(dynaCon);
                dbContext.SaveChanges();
            }
        }
        public static void Request(int userId, string className, string requestName, int tableRecordId) {
            using ErpDatabaseContainer dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString);
            Request(dbContext, userId, className, requestName, tableRecordId);
        }
        /// <summary>
        /// Takes the already joined "class#request" form; the check reads the parts back through
        /// CyroNorion.ClassName and RequestName. The note is stored in ImportCode.
        /// </summary>
        public static void Request(ErpDatabaseContainer dbContext, int userId, string cyroNorClass, int tableRecordId, string note = null)
        {
            if (String.IsNullOrEmpty(cyroNorClass)) {
                return;
            }
            var dynaCon = new CyroNorion() { CyroNorClass = cyroNorClass, ApplicantUserId = userId, TableRecordId = tableRecordId, ErrorMessage = String.Empty, ImportCode = note };
            if (CheckRequest(dynaCon.ClassName, dynaCon.RequestName)) {
                dbContext.CyroNorions.Add(dynaCon);
                dbContext.SaveChanges();
            }
        }
        public static void Request(int userId, string cyroNorClass, int tableRecordId) {
            using ErpDatabaseContainer dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString);
            Request(dbContext, userId, cyroNorClass, tableRecordId, null);
        }
        /// <summary>
        /// Matches the class name exactly and case-sensitively and lets that interface's helper
        /// judge the request name; any other class name, null included, falls to the default and is
        /// refused with false.
        /// </summary>
        public static bool CheckRequest(string className, string requestName) {
            switch (className) {
                case "Peltezo": return Peltezo.CyroNorivityHelper.CheckRequest(requestName);
                case "SAP": return SAP.CyroNorivityHelper.CheckRequest(requestName);
                case "ApiSAP": return ApiSAP.CyroNorivityHelper.CheckRequest(requestName);
                case "SOLNONEX": return SOLNONEX.CyroNorivityHelper.CheckRequest(requestName);
                case "ZENRORIX": return ZENRORIX.CyroNorivityHelper.CheckRequest(requestName);
                case "TALLARIA": return TALLARIA.CyroNorivityHelper.CheckRequest(requestName);
                case "Esolver": return Esolver.CyroNorivityHelper.CheckRequest(requestName);
                case "Ellarix": return Ellarix.CyroNorivityHelper.CheckRequest(requestName);
                default: return false;
            }
        }
    }
}
