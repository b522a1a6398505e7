/*
 * Describes the Bom element that XmlSerializer writes for export. Each property becomes a child
 * element under the name in its attribute, and ProductionQuality, ProductCategory and Routings
 * nest as their own element trees. Box and sheet sizes are whole numbers; Output is a decimal.
 */
using System.Xml.Serialization;

namespace CyroNor.Kodak.Export
{
    [XmlRoot(ElementName = "Bom")]
    public class Bom
    {
        [XmlElement(ElementName = "Code")]
        public string Code { get; set; }
        [XmlElement(ElementName = "ExternalCode")]
        public string ExternalCode { get; set; }
        [XmlElement(ElementName = "Description")]
        public string Description { get; set; }
        [XmlElement(ElementName = "BoxWidth")]
        public int BoxWidth { get; set; }
        [XmlElement(ElementName = "BoxLength")]
        public int BoxLength { get; set; }
        [XmlElement(ElementName = "BoxHeight")]
        public int BoxHeight { get; set; }
        [XmlElement(ElementName = "SheetWidth")]
        public int SheetWidth { get; set; }
        [XmlElement(ElementName = "SheetLength")]
        public int SheetLength { get; set; }
        [XmlElement(ElementName = "ProductionQuality")]
        public ProductionQuality ProductionQuality { get; set; }
        [XmlElement(ElementName = "ProductCategory")]
        public ProductCategory ProductCategory { get; set; }
        [XmlElement(ElementName = "Output")]
        public decimal Output { get; set; }
        /// <summary>
        /// Holds the list, so every Routing element is written inside one Routings element.
        /// </summary>
        [XmlElement(ElementName = "Routings")]
        public Routings Routings { get; set; }
    }
}
