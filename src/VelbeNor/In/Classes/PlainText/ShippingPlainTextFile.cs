/*
 * Describes a five-field shipping record as a PlainTextFile. The constructor creates the typed
 * fields and registers them under keys 1 to 5. SetValues formats the combined order-and-row value,
 * the quantity and the closed flag itself before assigning them.
 */
using System;

namespace CyroNor.VelbeNor.In.Classes.PlainText
{
    public class ShippingPlainTextFile : PlainTextFile
    {
        private readonly StringPlainTextField orderAndRowNumberField;
        private readonly DatePlainTextField shippingDateField;
        private readonly TimePlainTextField shippingTimeField;
        private readonly StringPlainTextField shippingQuantityField;
        private readonly StringPlainTextField isClosedField;

        #region Contructors

        public ShippingPlainTextFile()
        {
            int index = 1;
            orderAndRowNumberField = new StringPlainTextField(14);
            fields.Add(index++, orderAndRowNumberField);
            shippingDateField = new DatePlainTextField(8);
            fields.Add(index++, shippingDateField);
            shippingTimeField = new TimePlainTextField(4);
            fields.Add(index++, shippingTimeField);
            shippingQuantityField = new StringPlainTextField(6);
            fields.Add(index++, shippingQuantityField);
            isClosedField = new StringPlainTextField(1);
            fields.Add(index++, isClosedField);
        }

        #endregion

        public void SetValues(string orderNumber, int rowNumber, DateTime transportDatetime, int quantity, bool isClosed)
        {
            // Appends the row number with at least two digits, e.g. order "AB1234" and row 7 give
            // "AB123407"; a row of 100 or more adds three or more digits.
            orderAndRowNumberField.Value = orderNumber + string.Format("{0:00}", rowNumber);
            shippingDateField.Value = transportDatetime;
            shippingTimeField.Value = transportDatetime;
            // Left-pads with zeros to six characters, e.g. 42 becomes "000042"; PadLeft does not
            // shorten a longer number.
            shippingQuantityField.Value = quantity.ToString().PadLeft(6, '0');
            // The flag is "X" when closed and an empty string otherwise.
            isClosedField.Value = isClosed ? "X" : string.Empty;
        }
    }
}
