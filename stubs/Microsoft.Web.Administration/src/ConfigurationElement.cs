// Stand-in for Microsoft.Web.Administration (IIS), written from its callers in
// 029_IIS7SetupUtilities. Every element is a view over one XML element of the configuration file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace Microsoft.Web.Administration
{
    public class ConfigurationElement
    {
        internal ConfigurationElement(XmlElement element)
        {
            Element = element;
        }

        internal XmlElement Element { get; private set; }

        public string ElementTagName
        {
            get { return Element.Name; }
        }

        /// <summary>
        /// Values are kept as text: booleans as "true"/"false", numbers invariant, enums by name.
        /// An attribute not set reads as null.
        /// </summary>
        public object this[string attributeName]
        {
            get { return GetAttributeValue(attributeName); }
            set { SetAttributeValue(attributeName, value); }
        }

        public ConfigurationAttributeCollection Attributes
        {
            get { return new ConfigurationAttributeCollection(this); }
        }

        public ConfigurationChildElementCollection ChildElements
        {
            get { return new ConfigurationChildElementCollection(Element); }
        }

        public object GetAttributeValue(string attributeName)
        {
            return Element.HasAttribute(attributeName) ? Element.GetAttribute(attributeName) : null;
        }

        public void SetAttributeValue(string attributeName, object value)
        {
            string text = value is bool ? value.ToString().ToLowerInvariant() : Convert.ToString(value, CultureInfo.InvariantCulture);
            Element.SetAttribute(attributeName, text);
        }

        public ConfigurationElementCollection GetCollection()
        {
            return new ConfigurationElementCollection(Element);
        }

        public ConfigurationElementCollection GetCollection(string collectionName)
        {
            return new ConfigurationElementCollection(Child(collectionName));
        }

        internal XmlElement Child(string name)
        {
            return Element[name] ?? (XmlElement)Element.AppendChild(Element.OwnerDocument.CreateElement(name));
        }

        internal T Get<T>(string attributeName, T defaultValue)
        {
            object text = GetAttributeValue(attributeName);
            if (text == null)
            {
                return defaultValue;
            }
            return typeof(T).IsEnum
                ? (T)Enum.Parse(typeof(T), (string)text, true)
                : (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
        }
    }

    public class ConfigurationSection : ConfigurationElement
    {
        internal ConfigurationSection(XmlElement element) : base(element)
        {
        }
    }

    public class ConfigurationAttribute
    {
        internal ConfigurationAttribute(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public object Value { get; private set; }
    }

    public class ConfigurationAttributeCollection
    {
        private readonly ConfigurationElement owner;

        internal ConfigurationAttributeCollection(ConfigurationElement owner)
        {
            this.owner = owner;
        }

        public ConfigurationAttribute this[string name]
        {
            get { return new ConfigurationAttribute(name, owner.GetAttributeValue(name)); }
        }
    }

    public class ConfigurationChildElementCollection
    {
        private readonly XmlElement parent;

        internal ConfigurationChildElementCollection(XmlElement parent)
        {
            this.parent = parent;
        }

        /// <summary>
        /// The first child element with this tag, or null.
        /// </summary>
        public ConfigurationElement this[string elementName]
        {
            get { return parent[elementName] == null ? null : new ConfigurationElement(parent[elementName]); }
        }
    }

    /// <summary>
    /// The child elements of one element (only those named itemName, when given), in file order.
    /// </summary>
    public class ConfigurationElementCollectionBase<T> : ConfigurationElement, IEnumerable<T> where T : ConfigurationElement
    {
        private readonly string itemName;
        private readonly Func<XmlElement, T> wrap;

        internal ConfigurationElementCollectionBase(XmlElement element, string itemName, Func<XmlElement, T> wrap) : base(element)
        {
            this.itemName = itemName;
            this.wrap = wrap;
        }

        private List<XmlElement> Items
        {
            get { return Element.ChildNodes.OfType<XmlElement>().Where(e => itemName == null || e.Name == itemName).ToList(); }
        }

        public int Count
        {
            get { return Items.Count; }
        }

        public T this[int index]
        {
            get { return wrap(Items[index]); }
        }

        public T CreateElement(string elementTagName)
        {
            return wrap(Element.OwnerDocument.CreateElement(elementTagName));
        }

        public T Add(T element)
        {
            Element.AppendChild(element.Element);
            return element;
        }

        public T AddAt(int index, T element)
        {
            List<XmlElement> items = Items;
            if (index < items.Count)
            {
                Element.InsertBefore(element.Element, items[index]);
            }
            else
            {
                Element.AppendChild(element.Element);
            }
            return element;
        }

        public void Remove(T element)
        {
            Element.RemoveChild(element.Element);
        }

        /// <summary>
        /// Names are matched as IIS matches them, without regard to case; no match gives null.
        /// </summary>
        internal T Find(string attributeName, string value)
        {
            XmlElement found = Items.FirstOrDefault(e => string.Equals(e.GetAttribute(attributeName), value, StringComparison.OrdinalIgnoreCase));
            return found == null ? null : wrap(found);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return Items.Select(wrap).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ConfigurationElementCollection : ConfigurationElementCollectionBase<ConfigurationElement>
    {
        internal ConfigurationElementCollection(XmlElement element) : base(element, null, e => new ConfigurationElement(e))
        {
        }
    }
}
