/*
 * Stock reply carrying a single guid string.
 */
namespace CyroNor.Peltezo.Objects.Stock
{
    public class Response
    {
        public string guid { get; set; }
    }
}
