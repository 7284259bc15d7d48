using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using B1ClientEnabler.Core.Data;
using B1ServerEnabler.Utils;
using B1WebClientAPI.DOL;
using B1WebClientAPI.MVC.Models;
using Portals.Shared.Email.Models;

namespace Portals.Shared.Utility
{
    /// <summary>
    /// What the shared code needs to know about the portal it runs in. The site names itself by
    /// the appSettings key ApplicationID: ZQP the employee (query) portal, ZPORC the customer
    /// portal, ZB1VP the vendor portal.
    /// </summary>
    public class PortalUtility
    {
        public static string ApplicationId
        {
            get { return ConfigurationManager.AppSettings["ApplicationID"]; }
        }

        public static PortalType Environment
        {
            get
            {
                switch ((ApplicationId ?? string.Empty).ToUpper())
                {
                    case "ZQP":
                        return PortalType.EMPLOYEE;
                    case "ZPORC":
                        return PortalType.CUSTOMER;
                    case "ZB1VP":
                        return PortalType.VENDOR;
                    default:
                        return PortalType.UNKNOWN;
                }
            }
        }

        /// <summary>
        /// The menu code of the current portal (PortalMenuType).
        /// </summary>
        public static string MenuType
        {
            get
            {
                switch (Environment)
                {
                    case PortalType.EMPLOYEE:
                        return PortalMenuType.EMPLOYEE;
                    case PortalType.CUSTOMER:
                        return PortalMenuType.CUSTOMER;
                    case PortalType.VENDOR:
                        return PortalMenuType.VENDOR;
                    default:
                        return PortalMenuType.UNKNOWN;
                }
            }
        }

        /// <summary>
        /// The role that sees every menu entry (appSettings SuperUserRole, "Super" when unset, as
        /// the report enabler reads it).
        /// </summary>
        public static string SuperUserRole
        {
            get { return ConfigurationManager.AppSettings["SuperUserRole"] ?? "Super"; }
        }

        public static bool HasB2BLicense
        {
            get { return License.IsB2BLicensed(); }
        }

        public static bool HasUserRole(string role)
        {
            var authData = B1AuthenticationResultData.CurrentAuthenticationResultData;
            return authData != null && authData.Roles.Contains(role);
        }

        public static bool HasDashboardRole()
        {
            return HasUserRole("Dashboard") || HasUserRole("Dashboard Admin");
        }

        /// <summary>
        /// The name a document type is shown under in e-mail subjects and attachment names; the
        /// type is a B1 object type (name or code) or a DocumentEmailDocumentType.
        /// </summary>
        public static string GetDocumentTypeName(string documentType)
        {
            B1ObjectType objectType;
            DocumentEmailDocumentType emailDocumentType;
            if (System.Enum.TryParse(documentType, out objectType))
            {
                switch ((int)objectType)
                {
                    case 13: return "Invoice";
                    case 14: return "Credit Memo";
                    case 15: return "Delivery";
                    case 16: return "Return";
                    case 17: return "Sales Order";
                    case 18: return "Purchase Invoice";
                    case 22: return "Purchase Order";
                    case 23: return "Sales Quotation";
                    case 24: return "Incoming Payment";
                    case 191: return "Service Call";
                }
            }
            else if (System.Enum.TryParse(documentType, out emailDocumentType) && emailDocumentType == DocumentEmailDocumentType.SELECTEDINVOICES)
            {
                return "Billing Statement";
            }
            return documentType;
        }

        /// <summary>
        /// Sets one query parameter of a link, replacing a parameter of that name.
        /// </summary>
        public static string AddQueryParamToUrl(string url, string name, string value)
        {
            var parts = url.Split(new[] { '?' }, 2);
            var query = HttpUtility.ParseQueryString(parts.Length > 1 ? parts[1] : string.Empty);
            query[name] = value;
            return parts[0] + "?" + query;
        }

        /// <summary>
        /// AES under the shared secret (Encryption.AESEncryptString), as the receiving gateway
        /// decrypts it.
        /// </summary>
        public static string EncryptText(string text, string secret)
        {
            return Encryption.AESEncryptString(text, secret);
        }

        /// <summary>
        /// Posts JSON and returns the reply body.
        /// </summary>
        public static string DoPostJson(string json, string url)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "application/json";
            byte[] body = Encoding.UTF8.GetBytes(json);
            request.ContentLength = body.Length;
            using (var stream = request.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }
            using (var response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
