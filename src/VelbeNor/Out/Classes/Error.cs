/*
 * Holds one error message and flags it as a database error when the text contains SaveChanges or
 * CRASH.
 */
using System;
using System.Linq;

namespace CyroNor.VelbeNor.Out.Classes {
    public class Error {
        public string Message { get; set; }

        public bool IsDbError {
            get {
                // Null or empty messages are never database errors; matching is case-sensitive.
                return !string.IsNullOrEmpty(Message)
                    && ( Message.Contains("SaveChanges")
                    || Message.Contains("CRASH") );
            }
        }
    }

}
