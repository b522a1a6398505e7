/*
 * Wraps Entity Framework saves and reads the interface configuration file, turning every failure
 * into a SOLNONEXExceptions that carries a list of title and message pairs. The per-entity Helper
 * classes stage their changes on a context they own, then call SaveChanges. GetConfiguration
 * returns the UpdateFields list for one named interface.
 */
using ERP.Database;
using ERP.Domain.Components;
using ERP.Domain.Components.Exporter;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace CyroNor.SOLNONEX.Requests
{
    /// <summary>
    /// Shared save and configuration helpers for the import requests; every failure surfaces as
    /// SOLNONEXExceptions so callers handle one exception type.
    /// </summary>
    public static class BaseHelper
    {
        /// <summary>
        /// Runs the context's SaveImportChanges on a thread-pool task, so the caller can await it.
        /// Any exception is converted inside the task and surfaces at the caller's await.
        /// </summary>
        public static async Task SaveChanges(ErpDatabaseContainer dbContext)
        {
            await Task.Run(() =>
            {
                try
                {
                    dbContext.SaveImportChanges();

                }
                catch (Exception exp)
                {
                    // Entity validation errors are flattened into one SOLNONEXException per failing
                    // property, so a record with three invalid fields reports three entries.
                    if (exp is DbEntityValidationException)
                    {
                        List<SOLNONEXException> exceptions = new List<SOLNONEXException>();

                        foreach (DbEntityValidationResult result in (exp as DbEntityValidationException).EntityValidationErrors)
                        {
                            foreach (DbValidationError error in result.ValidationErrors)
                            {
                                exceptions.Add(new SOLNONEXException(error.PropertyName, error.ErrorMessage));
                            }
                        }

                        throw new SOLNONEXExceptions(exceptions);
                    }
                    else
                    {
                        // For a DbUpdateException the message is taken from at most two levels
                        // down. If the chain is DbUpdateException, then an inner update exception,
                        // then a database exception, the database exception's text is reported. If
                        // there is only one inner exception, that one's text is used.
                        if (exp is DbUpdateException && exp.InnerException != null)
                        {
                            throw new SOLNONEXExceptions("Error on Saving", (exp.InnerException.InnerException ?? exp.InnerException).Message);
                        }
                        // Any other failure, including a DbUpdateException with no inner
                        // exception, reports its own Message.
                        throw new SOLNONEXExceptions("Error on Saving", exp.Message);
                    }
                }
            });
        }

        /// <summary>
        /// The existence check and the read build the same fixed path under the client utilities
        /// folder. A missing file, JSON that fails to deserialize and an unknown interface name
        /// each throw with an empty message.
        /// </summary>
        public  static List<string> GetConfiguration(string interfaceName)
        {
            if (!File.Exists(Path.Combine(DynaAssetsManager.GetClientUtilitiesPath(), "CyroNorSOLNONEXConfiguration.json")))
            {
                throw new SOLNONEXExceptions("Missing SOLNONEX interfaces configuration file", string.Empty);
            }

            CyroNorSOLNONEXConfiguration configuration = null;

            try
            {
                configuration = JsonConvert.DeserializeObject<CyroNorSOLNONEXConfiguration>(File.ReadAllText(Path.Combine(DynaAssetsManager.GetClientUtilitiesPath(), "CyroNorSOLNONEXConfiguration.json")));
            }
            catch (Exception)
            {
                throw new SOLNONEXExceptions("Failed to parse SOLNONEX interfaces configuration file", string.Empty);
            }

            // Names are compared with exact, case-sensitive string equality. If several entries
            // share a name, the first one in the file wins.
            CyroNorSOLNONEXInterface solnonexInterface = configuration.Interfaces.FirstOrDefault(x => x.Name == interfaceName);
            if (solnonexInterface == null)
            {
                throw new SOLNONEXExceptions("Missing SOLNONEX " +  interfaceName + " configuration", string.Empty);
            }

            return solnonexInterface.UpdateFields;
        }
    }


    public class CyroNorSOLNONEXConfiguration
    {
        public List<CyroNorSOLNONEXInterface> Interfaces { get; set; }
    }

    public class CyroNorSOLNONEXInterface
    {
        public string Name { get; set; }
        public List<string> UpdateFields { get; set; }
    }

    public class SOLNONEXExceptions : Exception
    {
        private List<SOLNONEXException> _exceptions;
        /// <summary>
        /// Created on first access, so the list is never null and the constructors can add to it
        /// directly.
        /// </summary>
        public List<SOLNONEXException> Exceptions
        {
            get
            {
                if (_exceptions == null)
                {
                    _exceptions = new List<SOLNONEXException>();
                }
                return _exceptions;
            }
        }

        public SOLNONEXExceptions()
        {

        }

        public SOLNONEXExceptions(List<SOLNONEXException> peltezoExceptions)
        {
            Exceptions.AddRange(peltezoExceptions);
        }

        /// <summary>
        /// Wraps a single title and message pair. The base Exception constructor gets neither
        /// argument, so the details are read from Exceptions rather than from Message.
        /// </summary>
        public SOLNONEXExceptions(string title, string message)
        {
            Exceptions.Add(new SOLNONEXException(title, message));
        }
    }

    public class SOLNONEXException : Exception
    {
        public string Title { get; set; }
        public string DynaMessage { get; set; }

        public SOLNONEXException(string title, string message)
        {
            Title = title;
            DynaMessage = message;
        }
    }
}
