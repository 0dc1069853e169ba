using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Newtonsoft.Json;

namespace dorsato.ToolBox
{
    /// <summary>
    /// One named property of a bag: a leaf value (text, number, boolean or null) or a PropertyBag
    /// of child properties. JSON writes it as an object with its one name.
    /// </summary>
    [JsonConverter(typeof(PropertyBagJsonConverter))]
    public class ObjProperty
    {
        /// <summary>The XML name read from a file; null for properties read from JSON.</summary>
        private XName _xmlName;
        /// <summary>The own text of an XML element that is a bag.</summary>
        private string _xmlText;

        public ObjProperty(string name, object value, bool isXmlAttribute)
        {
            Name = name;
            LocalName = name;
            Value = value;
            IsXmlAttribute = isXmlAttribute;
        }

        public string Name { get; set; }

        /// <summary>The name as written, prefix kept (xsd:element).</summary>
        public string LocalName { get; }

        public object Value { get; set; }

        public bool IsXmlAttribute { get; }

        public ObjProperty Parent { get; set; }

        /// <summary>What the property was read from: the JSON token type or the XML node type.</summary>
        public string SourceDataTypeName { get; internal set; }

        public PropertyBag Children
        {
            get { return Value as PropertyBag; }
        }

        public bool HasChildren
        {
            get { return Children != null && Children.Count > 0; }
        }

        /// <summary>A leaf's value as text; null for a bag or a null value.</summary>
        public string StringValue
        {
            get { return Value == null || Value is PropertyBag ? null : Convert.ToString(Value, CultureInfo.InvariantCulture); }
        }

        public string ValueAsString
        {
            get { return StringValue; }
        }

        public string ValueTypeName
        {
            get { return Value?.GetType().Name; }
        }

        /// <summary>
        /// Every property below this one, in document order, whose name contains name and whose
        /// value contains value, ignoring case; an empty text matches all.
        /// </summary>
        public List<ObjProperty> SearchList(string name, string value)
        {
            var found = new List<ObjProperty>();
            if (Children == null) return found;
            foreach (ObjProperty child in Children)
            {
                if (Contains(child.Name, name) && Contains(child.StringValue, value)) found.Add(child);
                found.AddRange(child.SearchList(name, value));
            }
            return found;
        }

        private static bool Contains(string text, string part)
        {
            return string.IsNullOrEmpty(part) || (text != null && text.IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        /// <summary>
        /// The property as XML text: an attribute as name="value", else an element, indented by
        /// level steps when indent is set; omitNamespaces drops prefixes and xmlns declarations.
        /// </summary>
        public string ToXmlString(bool indent, int level, bool omitNamespaces)
        {
            if (IsXmlAttribute)
            {
                string name = omitNamespaces ? XmlName(true).LocalName : Name;
                return name + "=\"" + System.Security.SecurityElement.Escape(StringValue) + "\"";
            }
            XElement element = ToXmlElement(omitNamespaces);
            // Like XElement.ToString inside a document, a nested element keeps the namespace
            // declarations of its ancestors.
            for (ObjProperty parent = Parent; parent != null && !omitNamespaces; parent = parent.Parent)
            {
                foreach (ObjProperty item in parent.Children.Where(i => i.IsNamespaceDeclaration))
                {
                    if (element.Attribute(item._xmlName) == null) element.Add(item.ToXmlAttribute(false));
                }
            }
            if (!indent) return element.ToString(SaveOptions.DisableFormatting);
            string margin = new string(' ', 2 * level);
            return margin + element.ToString().Replace("\n", "\n" + margin);
        }

        private bool IsNamespaceDeclaration
        {
            get { return IsXmlAttribute && _xmlName != null && (_xmlName.Namespace == XNamespace.Xmlns || _xmlName == "xmlns"); }
        }

        /// <summary>The XML name: the one read, else the name encoded as XML allows.</summary>
        private XName XmlName(bool omitNamespaces)
        {
            if (_xmlName == null) return XmlConvert.EncodeLocalName(Name);
            return omitNamespaces ? _xmlName.LocalName : _xmlName;
        }

        private XAttribute ToXmlAttribute(bool omitNamespaces)
        {
            return new XAttribute(XmlName(omitNamespaces), StringValue ?? "");
        }

        /// <summary>
        /// The property as an XML element: a leaf holds its value, a bag its attributes, its own
        /// text and its child elements.
        /// </summary>
        internal XElement ToXmlElement(bool omitNamespaces)
        {
            var element = new XElement(XmlName(omitNamespaces));
            if (Children == null)
            {
                if (Value != null) element.Add(Value);
                return element;
            }
            if (!string.IsNullOrEmpty(_xmlText)) element.Add(_xmlText);
            foreach (ObjProperty item in Children)
            {
                if (!item.IsXmlAttribute)
                    element.Add(item.ToXmlElement(omitNamespaces));
                else if (!(omitNamespaces && item.IsNamespaceDeclaration))
                    element.Add(item.ToXmlAttribute(omitNamespaces));
            }
            return element;
        }

        /// <summary>
        /// Reads an element: with attributes or child elements it is a bag of its attributes, then
        /// its child elements, its own text kept beside them; else a leaf with its text.
        /// </summary>
        internal static ObjProperty FromXml(XElement element, ObjProperty parent)
        {
            var node = new ObjProperty(WrittenName(element, element.Name), null, false)
            {
                Parent = parent, _xmlName = element.Name, SourceDataTypeName = element.NodeType.ToString()
            };
            if (!element.HasAttributes && !element.HasElements)
            {
                // An empty element <a/> keeps a null value, so it is written back empty.
                node.Value = element.IsEmpty ? null : element.Value;
                return node;
            }
            var bag = new PropertyBag();
            foreach (XAttribute attribute in element.Attributes())
            {
                bag.Add(new ObjProperty(WrittenName(element, attribute.Name), attribute.Value, true)
                {
                    Parent = node, _xmlName = attribute.Name, SourceDataTypeName = attribute.NodeType.ToString()
                });
            }
            foreach (XElement child in element.Elements()) bag.Add(FromXml(child, node));
            node.Value = bag;
            node._xmlText = string.Concat(element.Nodes().OfType<XText>().Select(t => t.Value));
            return node;
        }

        private static string WrittenName(XElement scope, XName name)
        {
            if (name.Namespace == XNamespace.Xmlns) return "xmlns:" + name.LocalName;
            string prefix = name.Namespace == XNamespace.None ? null : scope.GetPrefixOfNamespace(name.Namespace);
            return string.IsNullOrEmpty(prefix) ? name.LocalName : prefix + ":" + name.LocalName;
        }
    }
}
