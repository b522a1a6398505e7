/*
 * XmlElement on the list writes each entry directly as a Routing element, with no extra wrapper.
 */
namespace CyroNor.Kodak.Export
{
    using System.Collections.Generic;
    using System.Xml.Serialization;
    [XmlRoot(ElementName = "Routings")]
    public class Routings
    {
        [XmlElement(ElementName = "Routing")]
        public List<Routing> Routing { get; set; }
    }
}
