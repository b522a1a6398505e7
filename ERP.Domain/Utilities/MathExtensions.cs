/*
 * Zero tests for int and decimal; the nullable overloads also count null as zero.
 */
namespace ERP.Domain.Utilities.MathExtensions
{
    public static class MathExtensions
    {
        /// <summary>True for null or zero.</summary>
        public static bool IsNullOrZero(this int? value) => !value.HasValue || value.Value == 0;

        public static bool IsNullOrZero(this int value) => value == 0;

        public static bool IsNullOrZero(this decimal? value) => !value.HasValue || value.Value == 0;

        /// <summary>
        /// Decimal equality ignores scale, so 0.00m == 0 is true and a zero with trailing decimals
        /// counts as zero too.
        /// </summary>
        public static bool IsNullOrZero(this decimal value) => value == 0;
    }
}
