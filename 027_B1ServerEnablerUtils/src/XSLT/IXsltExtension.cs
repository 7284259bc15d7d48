namespace B1ServerEnabler.Utils.XSLT
{
    /// <summary>
    /// An object handed to XSLT transforms as an extension object, under its namespace URI.
    /// </summary>
    public interface IXsltExtension
    {
        string NamespaceUri { get; }
    }
}
