/*
 * Wraps an order's Comment elements so the wrapper element can carry a ForEach attribute.
 * XmlElementAttribute places each Comment directly inside the wrapper without a further container,
 * and the array keeps the elements in document order.
 */
namespace CyroNor.VelbeNor.In.Classes.XML.InputMaps
{
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DRDataTransferOrderComments
    {

        private DRDataTransferOrderCommentsComment[] commentField;

        /// <summary>
        /// Taken from an attribute on the Comments element and stored as given.
        /// </summary>
        private string forEachField;
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Comment")]
        public DRDataTransferOrderCommentsComment[] Comment
        {
            get
            {
                return this.commentField;
            }
            set
            {
                this.commentField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ForEach
        {
            get
            {
                return this.forEachField;
            }
            set
            {
                this.forEachField = value;
            }
        }
    }
}
