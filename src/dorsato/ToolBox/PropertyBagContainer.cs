using System.Xml.Linq;

namespace dorsato.ToolBox
{
    /// <summary>
    /// A named property bag, read from XML or JSON, and its XML form.
    /// </summary>
    public class PropertyBagContainer
    {
        public string Name { get; set; }

        public PropertyBag PropertyBag { get; set; }

        public string XmlString
        {
            get { return ToXmlElement()?.ToString(); }
        }

        /// <summary>A container whose bag holds the root element.</summary>
        public static PropertyBagContainer ParseXml(XElement root)
        {
            return new PropertyBagContainer { Name = root.Name.LocalName, PropertyBag = new PropertyBag { ObjProperty.FromXml(root, null) } };
        }

        /// <summary>
        /// The whole bag as one XML element: its only element, else an element named after the
        /// container holding the bag.
        /// </summary>
        public XElement ToXmlElement()
        {
            if (PropertyBag == null) return null;
            if (PropertyBag.Count == 1 && !PropertyBag[0].IsXmlAttribute) return PropertyBag[0].ToXmlElement(false);
            return new ObjProperty(Name, PropertyBag, false).ToXmlElement(false);
        }
    }
}
