/*
 * Adds the typed-field members shared by text, number, date, decimal and integer fields. groupId
 * is not set here and defaults to 0 until a subclass constructor assigns it.
 */
namespace CyroNor.Arxivar.Objects.Document
{
    public abstract class TypedField: Field
    {
        public int additionalFieldType { get; set; }
        public int groupId { get; set; }
        public int binderFieldId { get; set; }
        public int taskWorkVariableId { get; set; }
        public int validationType { get; set; }
        public string validationString { get; set; }
        public TypedField()
        {
            additionalFieldType = 0;
            binderFieldId = 0;
            taskWorkVariableId = 0;
            validationType = 0;
            validationString = string.Empty;
        }
    }
}
