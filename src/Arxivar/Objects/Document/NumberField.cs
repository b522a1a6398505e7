/*
 * Text-like field with className NumberFieldDTO and additionalFieldType 0. It is used for the
 * document number and keeps its value as a string limited to numMaxChar characters, always on one
 * row.
 */
namespace CyroNor.Arxivar.Objects.Document
{
    public class NumberField: TypedField
    {
        public string value { get; set; }
        public string? displayValue { get; set; }
        public int numMaxChar { get; set; }
        public int numRows { get; set; }
        public bool focus { get; set; }

        public NumberField(string _value, int _numMaxChar, int _groupId, string _name, string _description, int _order)
        {
            displayValue = null;
            // A null or empty input becomes an empty string, and a longer one is cut. For example,
            // numMaxChar 5 turns "1234567" into "12345".
            value = !string.IsNullOrEmpty(_value) ? _value.Length <= _numMaxChar ? _value : _value.Substring(0, _numMaxChar) : string.Empty;
            numMaxChar = _numMaxChar;
            numRows = 1;
            additionalFieldType = 0;
            groupId = _groupId;
            name = _name;
            description = _description;
            order = _order;
            className = "NumberFieldDTO";
            focus = true;
        }
    }
}
