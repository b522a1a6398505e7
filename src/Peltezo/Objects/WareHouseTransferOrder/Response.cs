/*
 * Warehouse transfer reply with the transfer's guid and name.
 */
namespace CyroNor.Peltezo.Objects.WareHouseTransferOrder
{
    public class Response
    {
        public string guid { get; set; }
        public string name { get; set; }
    }
}
