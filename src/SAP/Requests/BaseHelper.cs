/*
 * Shared support for the SAP import helpers: SaveChanges runs a context's SaveImportChanges on a
 * worker thread and turns any failure into a SAPExceptions, and GetConfiguration reads the JSON
 * file that lists which fields each interface may overwrite. SAPExceptions holds a list of
 * SAPException items, each with a title and a message. Callers can merge errors from many rows
 * into that list and throw them together. The entity helpers call SaveChanges after staging an
 * entity, and the customer sync calls GetConfiguration before it reads any row.
 */
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using System.Threading.Tasks;
using System.IO;
using ERP.Database;
using Newtonsoft.Json;
using ERP.Domain.Components.Exporter;
using System.Collections.Generic;
using System;
using System.Linq;

namespace CyroNor.SAP.Requests
{
    public static class BaseHelper
    {
        /// <summary>
        /// Any exception from SaveImportChanges reaches the caller as a SAPExceptions when the
        /// returned task is awaited, so callers only need to catch that one type.
        /// </summary>
        public static async Task SaveChanges(ErpDatabaseContainer dbContext)
        {
            await Task.Run(() =>
            {
                try { dbContext.SaveImportChanges(); }
                catch (Exception ex)
                {
                    // DbEntityValidationException
                    if (ex is DbEntityValidationException)
                    {
                        // Each property-level validation error becomes its own item, titled with
                        // the property name; for example, two invalid entities with one bad field
                        // each give two items.
                        var validationErrors = (ex as DbEntityValidationException).EntityValidationErrors;

                        var SAPExceptions = new List<SAPException>();

                        foreach (var validationResult in validationErrors)
                            foreach (var validationError in validationResult.ValidationErrors)
                                SAPExceptions.Add(new SAPException(validationError.PropertyName, validationError.ErrorMessage));

                        throw new SAPExceptions(SAPExceptions);
                    }
                    // DbUpdateException
                    else if (ex is DbUpdateException && ex.InnerException != null)
                        throw new SAPExceptions("Error on Saving", (ex.InnerException.InnerException ?? ex.InnerException).Message);
                    else
                        throw new SAPExceptions("Error on Saving", ex.Message);
                }
            });
        }
        /// <summary>
        /// Throws SAPExceptions if the file is absent, if it cannot be parsed, or if no interface
        /// has exactly this name (ordinal, case-sensitive comparison). Otherwise it returns that
        /// interface's UpdateFields as deserialized.
        /// </summary>
        public static List<string> GetConfiguration(string interfaceName)
        {
            if (!File.Exists(Path.Combine(SolmelioAssetsManager.GetClientUtilitiesPath(), "CyroNorSAPConfiguration.json")))
                throw new SAPExceptions("Missing SAP interfaces configuration file", string.Empty);
            CyroNorSAPConfiguration configuration = null;
            try { configuration = JsonConvert.DeserializeObject<CyroNorSAPConfiguration>(File.ReadAllText(Path.Combine(SolmelioAssetsManager.GetClientUtilitiesPath(), "CyroNorSAPConfiguration.json"))); }
            catch (Exception) { throw new SAPExceptions("Failed to parse SAP interfaces configuration file", string.Empty); }
            var interfaceConfigururation = configuration.Interfaces.FirstOrDefault(x => x.Name == interfaceName);

            if (interfaceConfigururation == null)
                throw new SAPExceptions("Missing SAP " + interfaceName + " configuration", string.Empty);
            return interfaceConfigururation.UpdateFields;
        }
    }
    public class CyroNorSAPConfiguration
    {
        public List<CyroNorSAPInterface> Interfaces { get; set; }
    }
    public class CyroNorSAPInterface
    {
        public string Name { get; set; }
        public List<string> UpdateFields { get; set; }
    }
    public class SAPExceptions : Exception
    {
        private List<SAPException> _exceptions;
        /// <summary>
        /// Created on first read, so this property never returns null, even after the parameterless
        /// constructor.
        /// </summary>
        public List<SAPException> Exceptions
        {
            get
            {
                if (_exceptions == null)
                    _exceptions = new List<SAPException>();
                return _exceptions;
            }
        }
        public SAPExceptions()
        {

        }
        /// <summary>
        /// Items are copied into this instance's own list, so later changes to the argument list do
        /// not affect it.
        /// </summary>
        public SAPExceptions(List<SAPException> peltezoExceptions)
        {
            Exceptions.AddRange(peltezoExceptions);
        }
        public SAPExceptions(string title, string message)
        {
            Exceptions.Add(new SAPException(title, message));
        }
    }
    /// <summary>
    /// The text is kept in SolmelioMessage, not in Message, so Message stays the default exception
    /// text.
    /// </summary>
    public class SAPException : Exception
    {
        public string Title { get; set; }
        public string SolmelioMessage { get; set; }
        public SAPException(string title, string message)
        {
            Title = title;
            SolmelioMessage = message;
        }
    }
}
