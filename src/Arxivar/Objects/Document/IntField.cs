/*
 * Integer field sent with className AdditionalFieldIntDTO and additionalFieldType 2, the same type
 * code DecimalField uses.
 */
namespace CyroNor.Arxivar.Objects.Document
{
    public class IntField: TypedField
    {
        public int value { get; set; }
        public IntField(int _value, int _groupId, string _name, string _description, int _order)
        {
            value = _value;
            additionalFieldType = 2;
            groupId = _groupId;
            name = _name;
            description = _description;
            order = _order;
            className = "AdditionalFieldIntDTO";
        }
    }
}
