/*
 * Holds a date string with its timezone fields, filled from the JSON corte value.
 */
namespace CyroNor.BcpGovPy.Objects
{
    public class Corte
    {
        public string date { get; set; }
        public int timezone_type { get; set; }
        public string timezone { get; set; }
    }
}
