/*
 * Date-time field: the constructor fixes additionalFieldType to 1 and className to
 * AdditionalFieldDateTimeDTO, and it takes a group, name, label and order.
 */
using System;

namespace CyroNor.Arxivar.Objects.Document
{
    public class DateTimeField: TypedField
    {
        public DateTime value { get; set; }
        
        public DateTimeField(DateTime _value, int _groupId, string _name, string _description, int _order)
        {
            value = _value;
            additionalFieldType = 1;
            groupId = _groupId;
            name = _name;
            description = _description;
            order = _order;
            className = "AdditionalFieldDateTimeDTO";
        }
    }
}
