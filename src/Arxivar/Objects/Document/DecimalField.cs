/*
 * Decimal field sent with className AdditionalFieldDoubleDTO and additionalFieldType 2, storing
 * its value rounded to the given number of decimals.
 */
using System;

namespace CyroNor.Arxivar.Objects.Document
{
    public class DecimalField: TypedField
    {
        public decimal value { get; set; }
        public int decimals { get; set; }
        public DecimalField(decimal _value, int _groupId, int _decimals, string _name, string _description, int _order)
        {
            // Math.Round uses banker's rounding by default, so 2.345 with 2 decimals becomes 2.34.
            this.value = Math.Round(_value, _decimals);
            additionalFieldType = 2;
            groupId = _groupId;
            decimals = _decimals;
            name = _name;
            description = _description;
            order = _order;
            className = "AdditionalFieldDoubleDTO";
        }
    }
}
