// Namespace the Salesforce manager imports; it holds no types.
namespace CyroNor.Salesforce.Models { }
