/*
 * Describes the ProductCategory element inside a Bom, carrying its code, external code and
 * description as attributes rather than child elements.
 */
namespace CyroNor.Kodak.Export
{
    using System.Xml.Serialization;
    [XmlRoot(ElementName = "ProductCategory")]
    public class ProductCategory
    {
        [XmlAttribute(AttributeName = "Code")]
        public string Code { get; set; }
        [XmlAttribute(AttributeName = "ExternalCode")]
        public string ExternalCode { get; set; }
        [XmlAttribute(AttributeName = "Description")]
        public string Description { get; set; }
    }
}
