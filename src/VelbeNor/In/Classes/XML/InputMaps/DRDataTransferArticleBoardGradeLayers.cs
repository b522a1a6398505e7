// The FSC certificate and the board grade layers of an article message, as the input map gives their paths.
namespace CyroNor.VelbeNor.In.Classes.XML.InputMaps
{
    /// <summary>
    /// The article's FSC certificate: its code, its description and the certified percentage.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class DRDataTransferArticleFscCertificate
    {
        public string Code { get; set; }

        public string Description { get; set; }

        public string Percentage { get; set; }
    }

    /// <summary>
    /// The OuterLiner layer of the board grade: the paper's code and grammage.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class DRDataTransferArticleBoardGradeDefinitionOuterLiner
    {
        public string Code { get; set; }

        public string Grammage { get; set; }
    }

    /// <summary>
    /// The Flute1 layer of the board grade: the paper's code and grammage.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class DRDataTransferArticleBoardGradeDefinitionFlute1
    {
        public string Code { get; set; }

        public string Grammage { get; set; }
    }

    /// <summary>
    /// The InnerLiner1 layer of the board grade: the paper's code and grammage.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class DRDataTransferArticleBoardGradeDefinitionInnerLiner1
    {
        public string Code { get; set; }

        public string Grammage { get; set; }
    }

    /// <summary>
    /// The Flute2 layer of the board grade: the paper's code and grammage.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class DRDataTransferArticleBoardGradeDefinitionFlute2
    {
        public string Code { get; set; }

        public string Grammage { get; set; }
    }

    /// <summary>
    /// The InnerLiner2 layer of the board grade: the paper's code and grammage.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class DRDataTransferArticleBoardGradeDefinitionInnerLiner2
    {
        public string Code { get; set; }

        public string Grammage { get; set; }
    }

    /// <summary>
    /// The Flute3 layer of the board grade: the paper's code and grammage.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class DRDataTransferArticleBoardGradeDefinitionFlute3
    {
        public string Code { get; set; }

        public string Grammage { get; set; }
    }

    /// <summary>
    /// The InnerLiner3 layer of the board grade: the paper's code and grammage.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class DRDataTransferArticleBoardGradeDefinitionInnerLiner3
    {
        public string Code { get; set; }

        public string Grammage { get; set; }
    }
}
