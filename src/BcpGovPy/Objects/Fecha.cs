/*
 * Holds a date string with its timezone fields, filled from the JSON fecha value.
 */
namespace CyroNor.BcpGovPy.Objects
{
    public class Fecha
    {
        public string date { get; set; }
        public int timezone_type { get; set; }
        public string timezone { get; set; }
    }
}
