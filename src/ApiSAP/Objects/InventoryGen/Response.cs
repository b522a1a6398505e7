/*
 * Inventory result type that adds nothing to BaseObject and carries only its members.
 */
namespace CyroNor.ApiSAP.Objects.InventoryGen
{
    public class Response : BaseObject
    {
    }
}
