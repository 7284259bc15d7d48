/*
 * Contract for XSLT extension objects, exposing their namespace URI string.
 */
using System.Web;

namespace QueryPortalTool.objects
{
    public interface IXsltExtensions
    {
        string NamespaceUri { get; }
    }
}
