/*
 * Accepts only the request names ProductTransactions, Customers and Suppliers, matched
 * case-sensitively; any other name, including null, returns false.
 */
namespace CyroNor.SOLNONEX
{
    public static class CyroNorivityHelper
    {
        public static bool CheckRequest(string requestName)
        {
            switch (requestName)
            {
                case "ProductTransactions":
                    return true;

                case "Customers":
                    return true;

                case "Suppliers":
                    return true;
            }

            return false;

        }
    }
}
