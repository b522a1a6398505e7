/*
 * Describes a Material element with four string attributes: type, code, description and a drawing
 * path. Null strings are left out of the attributes.
 */
namespace CyroNor.Kodak.Export
{
    using System;
    using System.Xml.Serialization;
    [XmlRoot(ElementName = "Material")]
    public class Material
    {
        [XmlAttribute(AttributeName = "Type")]
        public string Type { get; set; }
        [XmlAttribute(AttributeName = "Code")]
        public string Code { get; set; }
        [XmlAttribute(AttributeName = "Description")]
        public string Description { get; set; }
        [XmlAttribute(AttributeName = "DrawingPath")]
        public string DrawingPath { get; set; }

    }
}
