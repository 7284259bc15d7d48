/****************************************************
 * Purpose: This file deals with a specific incoming request
 *          from the UI. The request is directed to files being
 *          read from the hard drive.
 * **************************************************/
using System.Xml;
using System.Reflection;
using log4net;
namespace B1ServerEnabler.Processor
{
    ///***********************************************************
    /// <summary>Deals with an incoming request that passes through
    ///details of a specific file.</summary>
    ///***********************************************************
    public class XmlPassthruRequest :B1Request
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        ///***********************************************************
        /// <summary>This method processes the xml passthru request.</summary>
        /// <returns>The content of the xml file.</returns>
        ///***********************************************************
        public override string ProcessRequest()
        {
            string mResponseXML = null;
            // Token 1 is passed unchanged as the file name to the document loader.
            string mFileName = Tokens[1];
           XmlDocument mResultXmlDoc = XMLDocumentRunner.GetXMLDocument(mFileName);
            // A null document is turned into an exception, so this method never returns null.
            if (mResultXmlDoc != null)
            {
                mResponseXML = mResultXmlDoc.OuterXml;
            }
            else
            {
                log.Error("Failed to load xml file [" + mFileName + "]");
                throw new B1EnablerException("Failed to load xml file [" + mFileName + "]");
            }
            return mResponseXML;
        }
    }
}
