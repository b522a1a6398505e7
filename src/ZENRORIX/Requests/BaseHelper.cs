/*
 * Saves an ERP context through SaveImportChanges and turns any failure into a ZENRORIXExceptions,
 * which carries a list of title and message pairs instead of a single message. Validation failures
 * yield one pair per invalid property. Update failures report the message of the deepest of up to
 * two inner exceptions, and any other error reports its own message.
 */
using ERP.Database;
using System;
using System.Collections.Generic;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using System.Threading.Tasks;

namespace CyroNor.ZENRORIX.Requests
{
    public static class BaseHelper
    {
        public static async Task SaveChanges(ErpDatabaseContainer dbContext)
        {
            // The save runs on a thread-pool thread; since EF contexts are not thread-safe, the
            // caller must leave dbContext alone until this task completes.
            await Task.Run(() =>
            {
                try
                {
                    dbContext.SaveImportChanges();
                }
                catch (Exception ex)
                {
                    if (ex is DbEntityValidationException)
                    {
                        var exceptions = new List<ZENRORIXException>();

                        foreach (var entityError in (ex as DbEntityValidationException).EntityValidationErrors)
                        {
                            foreach (var error in entityError.ValidationErrors)
                            {
                                exceptions.Add(new ZENRORIXException(error.PropertyName, error.ErrorMessage));
                            }
                        }

                        throw new ZENRORIXExceptions(exceptions);
                    }

                    if (ex is DbUpdateException && ex.InnerException != null)
                    {
                        // A DbUpdateException that wraps an exception which itself wraps a
                        // database error reports the database error's message; with only one inner
                        // exception, that one's message is used.
                        throw new ZENRORIXExceptions("Error on Saving", (ex.InnerException.InnerException ?? ex.InnerException).Message);
                    }

                    throw new ZENRORIXExceptions("Error on Saving", ex.Message);
                }
            });
        }
    }

    public class ZENRORIXExceptions : Exception
    {
        private List<ZENRORIXException> _exceptions;

        /// <summary>
        /// Created on first read, so Exceptions is never null, even after the parameterless
        /// constructor.
        /// </summary>
        public List<ZENRORIXException> Exceptions
        {
            get
            {
                if (_exceptions == null)
                {
                    _exceptions = new List<ZENRORIXException>();
                }

                return _exceptions;
            }
        }

        public ZENRORIXExceptions() : base()
        {

        }

        public ZENRORIXExceptions(List<ZENRORIXException> exceptions) : base()
        {
            Exceptions.AddRange(exceptions);
        }

        public ZENRORIXExceptions(string title, string message) : base()
        {
            Exceptions.Add(new ZENRORIXException(title, message));
        }
    }

    public class ZENRORIXException : Exception
    {
        public string Title { get; set; }
        /// <summary>
        /// The base constructor gets no message, so Exception.Message holds default text and the
        /// real message is kept in DynaMessage.
        /// </summary>
        public string DynaMessage { get; set; }

        public ZENRORIXException(string title, string message) : base()
        {
            Title = title;
            DynaMessage = message;
        }
    }
}
