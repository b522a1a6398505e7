/*
 * Product reply: numeric id, guid, name, an error text and decimal ppp.
 */
namespace CyroNor.Peltezo.Objects.Product
{
    public class Response
    {
        public int id { get; set; }
        public string guid { get; set; }
        public string name { get; set; }
        public string error { get; set; }
        public decimal ppp { get; set; }
    }
}
