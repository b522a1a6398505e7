/*
 * Base of every entry in a profile request's fields list, holding the members sent on all fields.
 * The constructor fills in defaults for the members callers do not set and leaves name, order,
 * description and className to subclasses. Api serializes with Newtonsoft on the runtime type, so
 * subclass members such as value appear in the JSON next to these.
 */
using System.Collections.Generic;

namespace CyroNor.Arxivar.Objects.Document
{
    public abstract class Field
    {
        public string name { get; set; }
        public int order { get; set; }
        public string description { get; set; }
        public string externalId { get; set; }
        public string? dataSource { get; set; }
        public bool required { get; set; }
        public string formula { get; set; }
        public string className { get; set; }
        public bool locked { get; set; }
        public string? comboGruppiId { get; set; }
        public List<DependencyField> dependencyFields { get; set; }
        public List<Association> associations { get; set; }
        public bool isAdditional { get; set; }
        public bool visible { get; set; }
        public string predefinedProfileFormula { get; set; }
        public string visibilityCondition { get; set; }
        public string mandatoryCondition { get; set; }
        public List<EnabledAddressBook> enabledAddressBook { get; set; }
        public string? columns { get; set; }
        public string? addressBookDefaultFilter { get; set; }

        public Field()
        {
            externalId = string.Empty;
            dataSource = null;
            required = false;
            formula = string.Empty;
            locked = false;
            comboGruppiId = null;
            dependencyFields = new List<DependencyField>();
            associations = new List<Association>();
            // StandardField leaves this as true, so the origin and document type entries are also
            // sent with true.
            isAdditional = true;
            visible = true;
            // This is null, unlike formula, so the JSON carries null here rather than an empty
            // string.
            predefinedProfileFormula = null;
            visibilityCondition = string.Empty;
            mandatoryCondition = string.Empty;
            addressBookDefaultFilter = null;
            enabledAddressBook = new List<EnabledAddressBook>();
            columns = null;
        }
    }
}
