/*
 * Supplier reply where duplicateId reads and writes the same value as guid.
 */
namespace CyroNor.Peltezo.Objects.Supplier
{
    public class Response
    {
        public string guid { get; set; }
        public string duplicateId { get { return guid; } set { guid = value; } }
    }
}
