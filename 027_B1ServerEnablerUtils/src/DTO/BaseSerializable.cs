namespace B1ServerEnabler.Utils.DTO
{
    using System.IO;
    using System.Text;
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary>
    /// Base of the DTOs the enabler and its clients exchange: they travel as XmlSerializer XML,
    /// written by GetAsXMLString and read back by LoadFromXMLString.
    /// </summary>
    public abstract class BaseSerializable<T> where T : BaseSerializable<T>
    {
        /// <summary>
        /// The object as XML text. omitXmlDeclaration leaves out the declaration (for XML placed
        /// inside a reply envelope); omitNamespaces leaves out the xsi and xsd declarations on the
        /// root.
        /// </summary>
        public string GetAsXMLString(bool omitXmlDeclaration, bool omitNamespaces)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            XmlSerializerNamespaces namespaces = null;
            if (omitNamespaces)
            {
                namespaces = new XmlSerializerNamespaces();
                namespaces.Add(string.Empty, string.Empty);
            }

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.OmitXmlDeclaration = omitXmlDeclaration;
            using (StringWriter text = new Utf8StringWriter())
            {
                using (XmlWriter writer = XmlWriter.Create(text, settings))
                {
                    serializer.Serialize(writer, this, namespaces);
                }
                return text.ToString();
            }
        }

        /// <summary>
        /// Reads an object back from its XML. With ignoreNamespaces, namespace declarations are read
        /// as plain attributes, so XML carrying a default namespace loads too.
        /// </summary>
        public static T LoadFromXMLString(string xml, bool ignoreNamespaces)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (XmlTextReader reader = new XmlTextReader(new StringReader(xml)))
            {
                reader.XmlResolver = null;
                reader.DtdProcessing = DtdProcessing.Prohibit;
                reader.Namespaces = !ignoreNamespaces;
                return (T)serializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// Makes the XML declaration name UTF-8, the encoding the text is sent in.
        /// </summary>
        private class Utf8StringWriter : StringWriter
        {
            public override Encoding Encoding
            {
                get { return new UTF8Encoding(false); }
            }
        }
    }
}
