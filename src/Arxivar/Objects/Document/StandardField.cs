/*
 * Field with an integer value and a caller-chosen className, used for the origin and document type
 * entries. It has no group or type code.
 */
namespace CyroNor.Arxivar.Objects.Document
{
    public class StandardField: Field
    {
        public int value { get; set; }
        public bool focus { get; set; }

        public StandardField(int _value, string _name, string _description, int _order, string _className)
        {
            value = _value;
            name = _name;
            description = _description;
            order = _order;
            className = _className;
            focus = true;
        }
    }
}
