/*
 * Declares a Response type that inherits BaseObject and adds no members.
 */
namespace CyroNor.ApiSAP.Objects.StandardSalesCostPerUnit
{
    public class Response: BaseObject
    {
       
    }
   
}
