/*
 * Tags an inner node's value as none, text or XML.
 */
using System.Web;
using System.Xml.Serialization;

namespace XML_UTILS
{
    public enum InnerNodeValueType
    {
        invt_none = 0,
        invt_text = 1,
        invt_xml = 2
    }   
     
}
