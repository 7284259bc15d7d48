/*
 * Root of the license graph: holds a LicenseInfo and the LicenseAssignments, and round-trips the
 * whole graph through XML with DataContractSerializer. Both methods build the serializer from the
 * runtime type, so XML written from a subclass must be read back through that subclass.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;

namespace welnoTra.BLL
{
    [Serializable]
    [DataContract(IsReference = true)]
    public class LicenseContainer
    {
        public LicenseContainer()
        {
            this.LicenseAssignments = new HashSet<LicenseAssignment>();
        }
        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public string Version { get; set; }

        [DataMember]
        public LicenseInfo LicenseInfo { get; set; }
        [DataMember]
        public ICollection<LicenseAssignment> LicenseAssignments { get; set; }

        public XmlDocument Serialize()
        {
            XmlDocument xml = new XmlDocument();

            // The writer appends straight into the document, and disposing it at the end of the
            // using block flushes the content, so xml is only complete after the block.
            using (XmlWriter writer = xml.CreateNavigator().AppendChild())
            {
                DataContractSerializer s = new DataContractSerializer(GetType());

                s.WriteObject(writer, this);
            }

            return xml;
        }

        public LicenseContainer Deserialize(XmlDocument xml)
        {
            using (Stream stream = new MemoryStream())
            {
                byte[] data = Encoding.UTF8.GetBytes(xml.InnerXml);
                stream.Write(data, 0, data.Length);

                // Rewinds after writing; without this ReadObject would start at the end of the
                // stream and find no data.
                stream.Position = 0;

                DataContractSerializer ds = new DataContractSerializer(GetType());

                // Returns a new graph and leaves this instance unchanged.
                return (LicenseContainer)ds.ReadObject(stream);
            }
        }
    }
}
