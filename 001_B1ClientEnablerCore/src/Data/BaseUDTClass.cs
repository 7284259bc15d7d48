/*
 * Base for classes mapped to rows of a user-defined table. Subclasses mark properties with
 * UDTColumnAttribute, and reflection maps each one to an element named "U_", then an optional
 * prefix plus "_", then the column name. LoadFromXML reads a UDTEntry document into Code, Name and
 * the marked properties, converting text with the property type's TryParse or Parse.
 * GenerateInsertXML and GenerateUpdateXML write the same mapping back out. DoInsert and DoUpdate
 * post that XML through the data source to a link built from the runtime class name and Code. The
 * edit link in the response then sets Code, so a later update targets the row that was just
 * inserted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using B1ClientEnabler.Core.Data;
using B1ClientEnabler.Core.UI;

namespace B1ClientEnabler.Core.Data
{
    public abstract class BaseUDTClass
    {
        /// <summary>
        /// Filled with the runtime class name, e.g. a subclass Payment gives "/udt/Payment.aspx".
        /// </summary>
        private const string INSERT_LINK_TEMPLATE = "/udt/{0}.aspx";
        /// <summary>
        /// Filled with the class name and Code, e.g. "/udt/Payment/42.aspx".
        /// </summary>
        private const string EDIT_LINK_TEMPLATE = "/udt/{0}/{1}.aspx";
        /// <summary>
        /// Captures the digits before ".aspx", e.g. "42" from "/udt/Payment/42.aspx".
        /// </summary>
        private const string REG = @"/(\d*).aspx";
       
        public BaseUDTClass() { }

        /// <summary>
        /// Loads only when a data source with non-empty Data is given, so an empty instance can be
        /// built for an insert.
        /// </summary>
        public BaseUDTClass(B1DataSource dataSource)
        {
            this.DataSource = dataSource;
            if (this.DataSource != null && !string.IsNullOrEmpty(this.DataSource.Data))
            {
                this.LoadFromXML(this.DataSource.Data);
            }
        }
        /// <summary>
        /// Set by the XML code
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Set by the XML code
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Set in by the B1DataSource.Data object str for Populating the class
        /// </summary>
        public B1DataSource DataSource { get; set; }

        /// <summary>
        /// Prefix for the column name
        /// </summary>
        public virtual string ColumnNamePrefix { get { return string.Empty; } }

        /// <summary>
        /// Loads the class with data from the XML Str
        /// </summary>
        /// <param name="xml">the XML UDT Formatted Str</param>
        public void LoadFromXML(string xml)
        {
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.LoadXml(xml);
            }
            catch (Exception e)
            {
                throw new UDTParsingException("Failed to load UDT from XML String.  [" + xml + "]", e);
            }
            // The root is checked by local name, so it must be UDTEntry whatever its prefix.
            if (!doc.DocumentElement.LocalName.Equals("UDTEntry"))
            {
                throw new UDTParsingException("Not valid UDT XML.  Expected root of <UDTEntry> and found <" + doc.DocumentElement.LocalName + ">.");
            }
            int columnLength = doc.DocumentElement.ChildNodes.Count;
            // An entry with no child nodes is rejected, because then there are no columns to read.
            if (columnLength == 0)
            {
                throw new UDTParsingException("The root UDTEntry node did not contain any child nodes (columns).");
            }
            Dictionary<string, string> nodeValuePairs = new Dictionary<string, string>(columnLength);

            // load preset values
            foreach (XmlNode thisChild in doc.DocumentElement.ChildNodes)
            {
                // Code and Name are matched case-insensitively in the current culture and are
                // still added to the dictionary below.
                if (thisChild.LocalName.Equals("Code", StringComparison.CurrentCultureIgnoreCase))
                {
                    this.Code = thisChild.InnerText;
                }
                if (thisChild.LocalName.Equals("Name", StringComparison.CurrentCultureIgnoreCase))
                {
                    this.Name = thisChild.InnerText;
                }

                // Dictionary keys are case-sensitive, and Add throws on a repeated element name,
                // so duplicate columns fail the load.
                nodeValuePairs.Add(thisChild.LocalName, thisChild.InnerText);
            }

            // go through and set values
            foreach (PropertyInfo thisProperty in this.GetType().GetProperties())
            {
                // GetCustomAttributes returns an empty array for unmarked properties, so they pass
                // through with no work. With several attributes, each one is tried and the last
                // match that is set wins.
                object[] attributes = thisProperty.GetCustomAttributes(typeof(UDTColumnAttribute), true);
                if (attributes != null)
                {
                    foreach (UDTColumnAttribute column in attributes)
                    {
                        String propertyColumnName = column.ColumnName == null ? thisProperty.Name : column.ColumnName;
                        // A null or empty prefix gives "U_Col"; otherwise the name is "U_Prefix_Col".
                        propertyColumnName = string.IsNullOrEmpty(ColumnNamePrefix) ? propertyColumnName : ColumnNamePrefix + "_" + propertyColumnName;
                        // The "U_" part is added last: prefix "Pay" with property "Amount" gives
                        // "U_Pay_Amount", and no prefix gives "U_Amount".
                        propertyColumnName = "U_" + propertyColumnName;
                        // A property whose column element is absent keeps its current value.
                        if (nodeValuePairs.ContainsKey(propertyColumnName))
                        {
                            string value = nodeValuePairs[propertyColumnName];
                            object finalValue = null;
                            if (thisProperty.PropertyType.Equals(typeof(string)))
                            {
                                finalValue = value;
                            }
                            else
                            {
                                // Looks up a public TryParse(string, out T) on the property type,
                                // e.g. int.TryParse for an int property, and invokes it as a
                                // static method.
                                MethodInfo parseMethodInfo = thisProperty.PropertyType.GetMethod("TryParse", new Type[] { typeof(string), thisProperty.PropertyType.MakeByRefType() });
                                if (parseMethodInfo != null)
                                {
                                    object[] paramArry = new object[2];
                                    paramArry[0] = value;
                                    // Creates a default instance to seed the out-argument slot.
                                    finalValue = thisProperty.PropertyType.InvokeMember(
                                        "ctor",
                                        BindingFlags.CreateInstance,
                                        null,
                                        null,
                                        null
                                        );
                                    paramArry[1] = finalValue;
                                    try
                                    {
                                        // The boolean result of TryParse is not checked: for an
                                        // int property the text "abc" leaves 0 in the slot, and 0
                                        // is assigned.
                                        parseMethodInfo.Invoke(null, paramArry);
                                        // Reflection writes the out parameter back into the
                                        // argument array, so the parsed value is read from there.
                                        finalValue = paramArry[1];
                                    }
                                    catch (Exception e)
                                    {
                                        throw new UDTParsingException(
                                            "Failed to convert value [" + value + "] to type [" + thisProperty.PropertyType.FullName + "] for property [" + thisProperty.Name + "].",
                                            e
                                        );
                                    }
                                }
                                else
                                {
                                    // Used only for types without TryParse; a type that has
                                    // neither method throws.
                                    parseMethodInfo = thisProperty.PropertyType.GetMethod("Parse", new Type[] { typeof(string) });
                                    if (parseMethodInfo == null)
                                    {
                                        throw new UDTParsingException("Property [" + thisProperty.Name + "] of type [" + thisProperty.PropertyType.FullName + "] doesn't provide a TryParse(string, out <objType>) or Parse(string) method.");
                                    }
                                    object[] paramArray = new object[1];
                                    paramArray[0] = value;

                                    try
                                    {
                                        finalValue = parseMethodInfo.Invoke(null, paramArray);
                                    }
                                    catch (Exception e)
                                    {
                                        throw new UDTParsingException("Failed to convert value [" + value + "] to type [" + thisProperty.PropertyType.FullName + "] for property [" + thisProperty.Name + "].",
                                            e
                                        );
                                    }
                                }
                            }
                            // have the output
                            try
                            {
                                thisProperty.SetValue(this, finalValue, null);
                            }
                            catch (Exception e)
                            {
                                throw new UDTParsingException("Error while setting property [" + thisProperty.Name + "] to value [" + finalValue.ToString() + "(" + finalValue.GetType().FullName + ")].", e);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Generates the XML to send to the insert method
        /// A nonempty string is "sent" to the enabler
        /// </summary>
        /// <returns></returns>
        public string GenerateInsertXML()
        {
            StringBuilder sb = new StringBuilder();
            // A StringWriter reports UTF-16, so the XML declaration written below names utf-16.
            XmlWriter xw = new XmlTextWriter(new StringWriter(sb));
            xw.WriteStartDocument();
            xw.WriteStartElement("UDTEntry");

            // The insert body carries only the mapped columns: no Code, no Name and no EditLink.
            InsertUDTColumnXML(xw);

            xw.WriteEndElement();
            xw.WriteEndDocument();
            // Flushed so all buffered output is in the builder before it is read.
            xw.Flush();

            return sb.ToString();
        }

        /// <summary>
        /// Generates the XML to send to the Update method
        /// A - nonempty string is "sent" to the enabler
        /// </summary>
        /// <returns></returns>
        public string GenerateUpdateXML()
        {
            StringBuilder sb = new StringBuilder();
            XmlWriter xw = new XmlTextWriter(new StringWriter(sb));
            xw.WriteStartDocument();
            xw.WriteStartElement("UDTEntry");

            //EditLink attribute in the b1Link namespace
            xw.WriteAttributeString("EditLink", "http://www.vendor.example/v1.0/b1Link", this.EditLink);

            xw.WriteElementString("Code", this.Code);
            // Name falls back to Code when it is empty.
            xw.WriteElementString("Name", string.IsNullOrEmpty(this.Name) ? this.Code : this.Name);

            InsertUDTColumnXML(xw);

            xw.WriteEndElement();
            xw.WriteEndDocument();
            xw.Flush();

            return sb.ToString();
        }

        /// <summary>
        /// Inserts the columns for an UDT XML Str.  NOTE not for insert/update wrapper
        /// </summary>
        /// <param name="xw">the Xml Writer to use</param>
        private void InsertUDTColumnXML(XmlWriter xw)
        {
            foreach (PropertyInfo pi in this.GetType().GetProperties())
            {
                // Must apply the same name mapping as LoadFromXML, so that what is written can be
                // read back.
                object[] attributes = pi.GetCustomAttributes(typeof(UDTColumnAttribute), true);
                if (attributes != null)
                {
                    // The value is read once and written under every column that the property's
                    // attributes name.
                    object value = pi.GetValue(this, null);
                    foreach (UDTColumnAttribute column in attributes)
                    {
                        String propertyColumnName = column.ColumnName == null ? pi.Name : column.ColumnName;
                        propertyColumnName = string.IsNullOrEmpty(ColumnNamePrefix) ? propertyColumnName : ColumnNamePrefix + "_" + propertyColumnName;
                        propertyColumnName = "U_" + propertyColumnName;

                        if (value == null)
                        {
                            // A null value produces an empty element.
                            xw.WriteElementString(propertyColumnName, null); // <-- tell the db to set it to null (nvl_str and nvl_num support nulls)
                        }
                        else
                        {
                            xw.WriteStartElement(propertyColumnName);
                            // WriteValue formats typed values in XML schema form, such as "true"
                            // for a bool, rather than through culture formatting.
                            xw.WriteValue(value);
                            xw.WriteEndElement();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the edit linkfor the class
        /// </summary>
        public string EditLink
        {
            get
            {
                // A null Code gives "/udt/Payment/.aspx" for a Payment subclass.
                return string.Format(EDIT_LINK_TEMPLATE, this.GetType().Name, this.Code);
            }
            set
            {
                Regex r = new Regex(REG);
                Match m = r.Match(value);
                // On a match, Code takes the captured digits; a link that does not match leaves
                // Code unchanged.
                if (m.Success && m.Groups.Count >= 2)
                {
                    this.Code = m.Groups[1].Value;
                }
            }
        }

        /// <summary>
        /// Do the actual insert as a "transaction"
        /// </summary>
        public string DoInsert()
        {
            string xmlString = this.GenerateInsertXML();

            // The insert link has no Code segment; the server's reply supplies the row identity.
            string link = string.Format(INSERT_LINK_TEMPLATE, this.GetType().Name);

            this.SendXMLToB1Enabler(xmlString, link);

            // Returned after SendXMLToB1Enabler has set Code from the response, so it points at
            // the new row.
            return this.EditLink;
        }
        /// <summary>
        /// Do the actual update as a "transaction"
        /// </summary>
        public void DoUpdate()
        {
            string xmlString = this.GenerateUpdateXML();

            // Posts to the row's own edit link, so Code must already be set by a load or an
            // earlier insert.
            string link = this.EditLink;

            SendXMLToB1Enabler(xmlString, link);
        }
        private void SendXMLToB1Enabler(string xmlString, string udtURI)
        {
            // DataSource must be set. The XML is stored as its Data, Update posts it to Host plus
            // this link, and the editLink attribute of the reply then resets Code through
            // EditLink.
            string requestUri = this.DataSource.GetUOW().Host + udtURI;

            // only to do a request if a body has content
            if (xmlString.Length > 0)
            {
                // set dataSource data to refrence the xml
                this.DataSource.Data = xmlString;

                // issue on POST command
                B1Data b1Response = this.DataSource.Update(requestUri);

                // if error in the returned XML, throw exception w\ \r\n
                if (b1Response.Status == B1Status.ERROR)
                {
                    // On an error status the error XML is appended to the message, and Code is
                    // left unchanged.
                    throw new B1ClientEnablerException("Error occurred while recording the transaction in the creditcardauthlog UDT. " + b1Response.ErrorXML);
                }

                // have edit link know where it is so the update can edit the item just inserted
                this.EditLink = b1Response.GetXPathValueFromPayload("/UDTEntryUpdate/attribute::b1Link:editLink");
            }
            else
            {
                throw new B1ClientEnablerException("Invalid information submitted. Please enter valid information!");
            }
        }
    }
}
