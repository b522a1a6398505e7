/*
 * Describes the Customer element written for export: six strings, each written as a child element.
 * XmlSerializer leaves out null strings, which is why the export fills most of these fields with
 * empty strings instead.
 */
using System.Xml.Serialization;

namespace CyroNor.Kodak.Export
{
    [XmlRoot(ElementName = "Customer")]
    public class Customer
    {
        [XmlElement(ElementName = "Code")]
        public string Code { get; set; }
        [XmlElement(ElementName = "Name1")]
        public string Name1 { get; set; }
        [XmlElement(ElementName = "Commercial")]
        public string Commercial { get; set; }
        [XmlElement(ElementName = "StatisticalGroup")]
        public string StatisticalGroup { get; set; }
        [XmlElement(ElementName = "Contact")]
        public string Contact { get; set; }
        [XmlElement(ElementName = "Email")]
        public string Email { get; set; }
    }
}
