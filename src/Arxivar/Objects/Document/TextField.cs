/*
 * String field sent with className AdditionalFieldStringDTO and additionalFieldType 0. It carries
 * a value limited to numMaxChar characters on a single row, and displayValue left null.
 */
namespace CyroNor.Arxivar.Objects.Document
{
    public class TextField: TypedField
    {
        public string value { get; set; }
        public string? displayValue { get; set; }
        public int numMaxChar { get; set; }
        public int numRows {  get; set; }
        public bool focus { get; set; }

        public TextField(string _value, int _numMaxChar, int _groupId, string _name, string _description, int _order)
        {
            displayValue = null;
            // A null or empty input becomes an empty string, and a longer one is cut. For example,
            // numMaxChar 5 turns "123456" into "12345" for the cap.
            value = !string.IsNullOrEmpty(_value) ? _value.Length <= _numMaxChar ? _value : _value.Substring(0, _numMaxChar) : string.Empty;
            numMaxChar = _numMaxChar;
            numRows = 1;
            additionalFieldType = 0;
            groupId = _groupId;
            name = _name;
            description = _description;
            order = _order;
            className = "AdditionalFieldStringDTO";
            focus = true;
        }
    }
}
