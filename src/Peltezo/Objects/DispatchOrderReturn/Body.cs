/*
 * Response tells whether any return is pending and lists each one by return GUID, linked to its
 * dispatch order. Body sends such a list, and ConfirmResponse has no fields, so any reply maps to
 * an empty object.
 */
using System.Collections.Generic;

namespace CyroNor.Peltezo.Objects.DispatchOrderReturn
{
    public class Body {

        public List<Return> returns { get; set; }  
    }
    
    public class ConfirmResponse {
    }

    public class Response
    {
        public bool isThereSomethingToReturn { get; set; }
        public List<Return> Returns { get; set; }
    }
    
    public class Return
    {
        public string returnGUID { get; set; }
        public string warehouseCode { get; set; }
        public string jalvovikRemissionNote { get; set; }
        public string dispatchOrderGuid { get; set; }
        
    }
}
