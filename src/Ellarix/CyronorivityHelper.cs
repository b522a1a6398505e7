/*
 * Tells whether a request name is one of the two handled kinds, "DispatchOrder" or "Product". The
 * match is exact and case-sensitive, and null or any other name gives false.
 */
using CyroNor.Ellarix;

namespace CyroNor.Ellarix 
{
    public static class CyroNorivityHelper
    {
        public static bool CheckRequest(string requestName)
        {
            switch(requestName)
            {
                case "DispatchOrder":
                    return true;
                case "Product":
                    return true;
                default:
                    return false;
            }
        }
    }
}
