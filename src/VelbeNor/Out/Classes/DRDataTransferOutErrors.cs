/*
 * Gathers error messages for a data transfer, wrapping each text in an Error stored in a list.
 */
using System.Collections.Generic;

namespace CyroNor.VelbeNor.Out.Classes {
    public partial class DRDataTransferOutErrors {
        private List<Error> _errors;
        public List<Error> Errors {
            get {
                // The list is created on first access, so Errors never returns null.
                if ( _errors == null ) {
                    _errors = new List<Error>();
                }
                return _errors;
            }
        }

        public void AddError(string message) {
            Errors.Add(new Error() {Message = message});
        }
    }
}
