/*
 * Saves pending import changes on a background thread and turns any save failure into an
 * EsolverExceptions, so callers catch one exception type that carries title and message pairs.
 * Validation failures become one entry per failing property. Update failures report the deeper of
 * up to two inner messages, and anything else reports its own message.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Data.Entity;
using System.Data.Entity.Validation;
using ERP.Database;

namespace CyroNor.Esolver.Requests
{
    public static class BaseHelper
    {
        #region DB Helpers

        public static async Task SaveChanges(ErpDatabaseContainer dbContext)
        {
            // Task.Run moves the blocking save off the caller's thread; anything thrown inside
            // surfaces when the returned task is awaited.
            await Task.Run(() =>
            {
                try
                {
                    dbContext.SaveImportChanges();
                }
                catch (Exception ex)
                {
                    if (ex is System.Data.Entity.Validation.DbEntityValidationException)
                    {
                        var exceptionList = new List<EsolverException>();
                        // Each entity with errors adds one EsolverException per property error, so
                        // an entity failing on two properties adds two entries, and all are thrown
                        // together.
                        var errorList = (ex as DbEntityValidationException).EntityValidationErrors;
                        foreach (var errors in errorList)
                        {
                            foreach (var error in errors.ValidationErrors)
                            {
                                exceptionList.Add(new EsolverException(error.PropertyName, error.ErrorMessage));
                            }
                        }
                        throw new EsolverExceptions(exceptionList);
                    }
                    if (ex is System.Data.Entity.Infrastructure.DbUpdateException)
                    {
                        // Uses the inner exception's own inner exception when there is one,
                        // otherwise the direct inner one; with no inner exception, control falls
                        // through to the generic message below.
                        if (ex.InnerException != null)
                            throw new EsolverExceptions("Error on Saving", (ex.InnerException.InnerException ?? ex.InnerException).Message);
                    }
                    throw new EsolverExceptions("Error on Saving", ex.Message);
                }
            });
        }
        #endregion

    }
}
