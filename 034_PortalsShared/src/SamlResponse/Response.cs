using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;

namespace Portals.Shared.SamlResponse
{
    /// <summary>
    /// A SAML 2.0 response posted by the identity provider: valid when it carries one signature,
    /// over the response or its assertion, made with the provider's certificate, and the
    /// assertion has not expired.
    /// </summary>
    public class Response
    {
        private readonly X509Certificate2 _certificate;
        private XmlDocument _xmlDoc;
        private XmlNamespaceManager _xmlNameSpaceManager;

        /// <param name="certificateStr">The provider's signing certificate, base64 (PEM armour allowed).</param>
        public Response(string certificateStr)
        {
            var base64 = string.Concat(certificateStr.Split('\n').Select(l => l.Trim()).Where(l => !l.StartsWith("-----")));
            _certificate = new X509Certificate2(Convert.FromBase64String(base64));
        }

        public void LoadXml(string xml)
        {
            _xmlDoc = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };
            _xmlDoc.LoadXml(xml);
            _xmlNameSpaceManager = new XmlNamespaceManager(_xmlDoc.NameTable);
            _xmlNameSpaceManager.AddNamespace("samlp", "urn:oasis:names:tc:SAML:2.0:protocol");
            _xmlNameSpaceManager.AddNamespace("saml", "urn:oasis:names:tc:SAML:2.0:assertion");
            _xmlNameSpaceManager.AddNamespace("ds", SignedXml.XmlDsigNamespaceUrl);
        }

        public void LoadXmlFromBase64(string response)
        {
            LoadXml(Encoding.UTF8.GetString(Convert.FromBase64String(response)));
        }

        public bool IsValid()
        {
            var signatures = _xmlDoc.SelectNodes("//ds:Signature", _xmlNameSpaceManager);
            if (signatures.Count != 1)
            {
                return false;
            }

            var signedXml = new SignedXml(_xmlDoc);
            signedXml.LoadXml((XmlElement)signatures[0]);
            if (signedXml.SignedInfo.References.Count != 1)
            {
                return false;
            }

            // The signature must cover the response or its assertion, not some other element.
            var signedId = ((Reference)signedXml.SignedInfo.References[0]).Uri.TrimStart('#');
            if (signedId.Length == 0 || signedId.Contains("'"))
            {
                return false;
            }
            var signedElement = _xmlDoc.SelectSingleNode("/samlp:Response[@ID='" + signedId + "'] | /samlp:Response/saml:Assertion[@ID='" + signedId + "']", _xmlNameSpaceManager);
            return signedElement != null && signedXml.CheckSignature(_certificate, true) && !IsExpired();
        }

        private bool IsExpired()
        {
            var notOnOrAfter = _xmlDoc.SelectSingleNode("/samlp:Response/saml:Assertion/saml:Subject/saml:SubjectConfirmation/saml:SubjectConfirmationData/@NotOnOrAfter", _xmlNameSpaceManager)
                ?? _xmlDoc.SelectSingleNode("/samlp:Response/saml:Assertion/saml:Conditions/@NotOnOrAfter", _xmlNameSpaceManager);
            return notOnOrAfter != null && DateTime.UtcNow >= XmlConvert.ToDateTime(notOnOrAfter.Value, XmlDateTimeSerializationMode.Utc);
        }

        public string GetNameID()
        {
            var node = _xmlDoc.SelectSingleNode("/samlp:Response/saml:Assertion/saml:Subject/saml:NameID", _xmlNameSpaceManager);
            return node != null ? node.InnerText : null;
        }
    }
}
