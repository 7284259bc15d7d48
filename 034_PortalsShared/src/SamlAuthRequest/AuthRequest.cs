using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Xml;

namespace Portals.Shared.SamlAuthRequest
{
    /// <summary>
    /// A SAML 2.0 AuthnRequest asking the identity provider to post its response to the portal
    /// (assertionConsumerServiceUrl), as sent by the HTTP-Redirect binding.
    /// </summary>
    public class AuthRequest
    {
        public enum AuthRequestFormat
        {
            Base64 = 1
        }

        private const string PROTOCOL = "urn:oasis:names:tc:SAML:2.0:protocol";
        private const string ASSERTION = "urn:oasis:names:tc:SAML:2.0:assertion";

        private readonly string _id;
        private readonly string _issueInstant;
        private readonly string _issuer;
        private readonly string _assertionConsumerServiceUrl;

        public AuthRequest(string issuer, string assertionConsumerServiceUrl)
        {
            _id = "_" + Guid.NewGuid().ToString();
            _issueInstant = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ");
            _issuer = issuer;
            _assertionConsumerServiceUrl = assertionConsumerServiceUrl;
        }

        /// <summary>
        /// The request XML, deflated and base64-encoded for the SAMLRequest query parameter.
        /// </summary>
        public string GetRequest(AuthRequestFormat format)
        {
            var xml = new StringBuilder();
            using (var writer = XmlWriter.Create(xml, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                writer.WriteStartElement("samlp", "AuthnRequest", PROTOCOL);
                writer.WriteAttributeString("ID", _id);
                writer.WriteAttributeString("Version", "2.0");
                writer.WriteAttributeString("IssueInstant", _issueInstant);
                writer.WriteAttributeString("ProtocolBinding", "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST");
                writer.WriteAttributeString("AssertionConsumerServiceURL", _assertionConsumerServiceUrl);
                writer.WriteElementString("saml", "Issuer", ASSERTION, _issuer);
                writer.WriteStartElement("samlp", "NameIDPolicy", PROTOCOL);
                writer.WriteAttributeString("Format", "urn:oasis:names:tc:SAML:1.1:nameid-format:unspecified");
                writer.WriteAttributeString("AllowCreate", "true");
                writer.WriteEndElement();
                writer.WriteEndElement();
            }

            using (var output = new MemoryStream())
            {
                using (var deflate = new DeflateStream(output, CompressionMode.Compress))
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(xml.ToString());
                    deflate.Write(bytes, 0, bytes.Length);
                }
                return Convert.ToBase64String(output.ToArray());
            }
        }
    }
}
