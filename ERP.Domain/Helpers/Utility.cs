using System.Linq;
using ERP.Domain.Components;

namespace ERP.Domain.Helpers
{
    public static class Utility
    {
        /// <summary>
        /// The SSCC (GS1 serial shipping container code) of a pallet from its id: extension digit 0, the company's GS1
        /// prefix (setting Advanced.Sscc.CompanyPrefix, none when unset) and the id as serial reference, 17 digits in
        /// all, then the GS1 check digit when withCheckDigit.
        /// </summary>
        public static string BuildSscc(int id, bool withCheckDigit = true) {
            string prefix = "0" + (AppSettings.GetValue("Advanced.Sscc.CompanyPrefix") ?? string.Empty).Trim();
            string body = prefix + id.ToString().PadLeft(17 - prefix.Length, '0');
            if (!withCheckDigit) return body;

            // GS1: from the rightmost digit, weights 3 and 1 alternate; the check digit brings the sum to a multiple of 10.
            int sum = body.Reverse().Select((c, i) => (c - '0') * (i % 2 == 0 ? 3 : 1)).Sum();
            return body + ((10 - sum % 10) % 10);
        }
    }
}
