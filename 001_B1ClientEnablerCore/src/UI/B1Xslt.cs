/*
 * Holds the ID of a data source for XSLT output. DataSourceID is the only property that stores a
 * value; every other property throws an Exception on both get and set, so code that reflects over,
 * serializes or binds all of its properties will fail on the first of them.
 */
using System;
using System.Xml.Xsl;
using B1ClientEnabler.Core.Configuration;
namespace B1ClientEnabler.Core.UI
{
    public class B1Xslt
    {
        private string xPath = string.Empty;
        /// <summary>
        /// Starts empty; callers set it to the server ID of the data source control to read from.
        /// </summary>
        private string dataSourceID = string.Empty;
        // Example: dataSourceID = "B1DataSource1"
        public string DataSourceID
        {
            get { return dataSourceID; }
            set { dataSourceID = value; }
        }

        /// <summary>
        /// XPath does not read or write the xPath field; any access throws.
        /// </summary>
        public string XPath
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }
        public B1Cache CacheType
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }
        public int CacheDuration
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }
        public B1ClientEnabler.Core.Data.B1Data B1Data
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }
        public string UniqueXPath
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }

        
        /// <summary>
        /// RenderOrder also throws on get and set, unlike the stored RenderOrder on B1Login, so
        /// ordering code must not read it from this class.
        /// </summary>
        public int RenderOrder
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }
        

        public string CodeSetURI
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }

        public string DisplayURI
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }
        public string EditURI
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }
    }
}
