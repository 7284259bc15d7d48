/*
 * Holds a document being entered in the portal, made of header fields, two addresses and a DataSet
 * of lines, and saves it with .NET binary serialization. GetObjectData writes named values, and
 * the serialization constructor reads them back by the same names. LoadDocumentFromFile
 * deserializes a file through a private binder that limits which types the stream may name. The
 * list of invalid items is never serialized and starts empty after every construction.
 */
using SAPbobsCOM;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;

namespace B1CustomerPortal.objects
{
    [Serializable]
    public class DocEntryAddress
    {
        public string Street { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Country { get; set; }
        public string Zip { get; set; }

        /// <summary>
        /// Builds three lines: the street, then "City State Country", then the zip. For example,
        /// Street "1 Main", City "Town", State "ST", Country "US" and Zip "12345" give "1 Main",
        /// "Town ST US" and "12345". Null parts become empty text.
        /// </summary>
        public override string ToString()
        {
            StringBuilder addr = new StringBuilder();
            addr.AppendLine(this.Street);
            addr.Append(this.City);
            addr.Append(' ');
            addr.Append(this.State);
            addr.Append(' ');
            addr.AppendLine(this.Country);
            addr.Append(this.Zip);
            return addr.ToString();
        }
    }


    [Serializable]
    public class DocEntryObject : ISerializable
    {
        /// <summary>
        /// Excluded from serialization, so both constructors have to create the list or
        /// InvalidItems would return null.
        /// </summary>
        [NonSerialized]
        private List<string> _invalidItems;
        public DocEntryObject()
        {
            // A new document starts as an invoice type.
            this.DocType = (int)BoObjectTypes.oInvoices;
            this.Lines = new DataSet();
            this.ShippingAddress = new DocEntryAddress();
            this.BillingAddress = new DocEntryAddress();
            this._invalidItems = new List<string>();
        }

        public int DocType { get; set; }
        public string CardCode { get; set; }
        public string ContactCode { get; set; }
        public string ShippingAddressId { get; set; }
        public DocEntryAddress ShippingAddress { get; set; }
        public string BillingAddressId { get; set; }
        public DocEntryAddress BillingAddress { get; set; }
        public DateTime DeliveryDate { get; set; }
        public string ShipMethod { get; set; }
        public string PONum { get; set; }
        public string Notes { get; set; }
        public bool Confirmed { get; set; }
        public DataSet Lines { get; set; }
        /// <summary>
        /// There is no setter, but the returned list can still be changed; AddInvalidItem is the
        /// way to add an entry without duplicates.
        /// </summary>
        public List<string> InvalidItems
        {
            get { return this._invalidItems; }
        }

        #region BinarySerialization
        /// <summary>
        /// Writes every header field, both addresses and Lines, but neither DocType nor the invalid
        /// items.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("CardCode", this.CardCode);
            info.AddValue("ContactCode", this.ContactCode);
            info.AddValue("ShippingAddressId", this.ShippingAddressId);
            info.AddValue("ShippingAddress", this.ShippingAddress);
            info.AddValue("BillingAddressId", this.BillingAddressId);
            info.AddValue("BillingAddress", this.BillingAddress);
            info.AddValue("DeliveryDate", this.DeliveryDate);
            info.AddValue("ShipMethod", this.ShipMethod);
            info.AddValue("PONum", this.PONum);
            info.AddValue("Notes", this.Notes);
            info.AddValue("Confirmed", this.Confirmed);
            info.AddValue("Lines", this.Lines);
        }

        public DocEntryObject(SerializationInfo info, StreamingContext ctxt)
        {
            // DocType is not in the stream, so every loaded document is set back to the invoice
            // type.
            this.DocType = (int)BoObjectTypes.oInvoices;
            this.CardCode = (string)info.GetValue("CardCode", typeof(string));
            this.ContactCode = (string)info.GetValue("ContactCode", typeof(string));
            this.ShippingAddressId = (string)info.GetValue("ShippingAddressId", typeof(string));
            this.BillingAddressId = (string)info.GetValue("BillingAddressId", typeof(string));
            this.DeliveryDate = (DateTime)info.GetValue("DeliveryDate", typeof(DateTime));
            this.ShipMethod = (string)info.GetValue("ShipMethod", typeof(string));
            this.PONum = (string)info.GetValue("PONum", typeof(string));
            this.Notes = (string)info.GetValue("Notes", typeof(string));
            this.Confirmed = (bool)info.GetValue("Confirmed", typeof(bool));
            this.Lines = (DataSet)info.GetValue("Lines", typeof(DataSet));
            // If an address value is missing or cannot be read, an empty address is used in its
            // place and loading does not fail.
            try
            {
                this.BillingAddress = (DocEntryAddress)info.GetValue("BillingAddress", typeof(DocEntryAddress));
            }
            catch
            {
                this.BillingAddress = new DocEntryAddress();
            }
            try
            {
                this.ShippingAddress = (DocEntryAddress)info.GetValue("ShippingAddress", typeof(DocEntryAddress));
            }
            catch
            {
                this.ShippingAddress = new DocEntryAddress();
            }
            this._invalidItems = new List<string>();
        }
        #endregion

        /// <summary>
        /// Returns null when the path is null, empty or names no existing file. Errors while
        /// opening or deserializing the file are not caught and reach the caller, and so does a
        /// cast error if the root object is not a DocEntryObject.
        /// </summary>
        public static DocEntryObject LoadDocumentFromFile(string path)
        {
            DocEntryObject document = null;
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
            {
                using (Stream openFileStream = File.Open(path, FileMode.Open))
                {
                    BinaryFormatter deserializer = new BinaryFormatter();
                    // Every type the stream names goes through BindToType, so a type that
                    // IsAllowed rejects stops the load with a SerializationException.
                    deserializer.Binder = new DocEntrySerializationBinder();
                    document = (DocEntryObject)deserializer.Deserialize(openFileStream);
                }
            }
            return document;
        }

        /// <summary>
        /// Skips a code that is already listed. The comparison is the default string equality,
        /// which is case-sensitive, so "abc" and "ABC" are both kept.
        /// </summary>
        public void AddInvalidItem(string itemcode)
        {
            if (!this.InvalidItems.Contains(itemcode))
            {
                this.InvalidItems.Add(itemcode);
            }
        }

        private sealed class DocEntrySerializationBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // With throwOnError set to false, a name that cannot be resolved gives null; it is
                // then reported by the same exception as a type that is not allowed.
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type != null && IsAllowed(type))
                {
                    return type;
                }
                throw new SerializationException("Unexpected type in document file: " + typeName);
            }

            private static bool IsAllowed(Type type)
            {
                // Arrays are judged by their element type; string[] passes, and jagged arrays
                // recurse one level at a time.
                if (type.IsArray)
                {
                    return IsAllowed(type.GetElementType());
                }
                if (type == typeof(DocEntryObject) || type == typeof(DocEntryAddress))
                {
                    return true;
                }
                // Only types whose namespace is exactly System.Data pass; types from other
                // namespaces in the same assembly, such as System.Data.Common, are refused.
                if (type.Assembly == typeof(DataSet).Assembly)
                {
                    return type.Namespace == "System.Data";
                }
                // The namespace checks are exact too, so types in System.Collections pass but
                // types in System.Collections.Generic do not.
                if (type.Assembly == typeof(object).Assembly)
                {
                    return type.IsPrimitive
                        || type == typeof(string)
                        || type == typeof(DateTime)
                        || type == typeof(TimeSpan)
                        || type == typeof(decimal)
                        || type == typeof(Guid)
                        || type == typeof(DBNull)
                        || type.Namespace == "System.Collections"
                        || type.Namespace == "System.Globalization";
                }
                // Types from any other assembly, including this one apart from the two document
                // classes, are refused.
                return false;
            }
        }
    }
}
