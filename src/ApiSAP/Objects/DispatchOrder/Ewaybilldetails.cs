/*
 * Declares an empty class with no members, so it carries no data.
 */
namespace CyroNor.ApiSAP.Objects.DispatchOrder
{
    public class Ewaybilldetails
    {
        
    }
}
