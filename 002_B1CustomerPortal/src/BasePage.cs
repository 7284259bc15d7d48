/*
 * Ties each page request to the signed-in business partner. It picks the localized string
 * resource, records a related document entry from the query string, and keeps the current document
 * object in session, backed by a per-user data file. OnPreInit stores the related entry. OnLoad
 * sets the data file path that CurrentDocEntry and SaveDocEntryObjectToFile read, so before
 * OnLoad, or with no user, that path is empty. Other helpers resolve currency, branch names,
 * unit-of-measure visibility and XSLT extension objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Web;
using System.Web.Mvc;
using System.Web.UI;
using System.Xml;
using System.Xml.Xsl;
using B1ClientEnabler.Core.Data;
using B1CustomerPortal.objects;
using B1ServerEnabler.Utils.XSLT;
using log4net;
using Portals.Shared.Breadcrumbs;
using Portals.Shared.Language;
using welnoTra.BLL.Objects;

namespace B1CustomerPortal
{
    public class BasePage : BasePageBreadcrumb
    {
        /// <summary>
        /// Stays empty until OnLoad finds a current user, so anonymous requests never get a data
        /// file path.
        /// </summary>
        private string customerDataFile = string.Empty;

        public static string GetCurrentResource(string applicationPath)
        {
            var applicationGlobalResourcePath = applicationPath + "/AppGlobalResources/";
            var globalFolderName = "AppGlobalResources";

            // Prefers the "AppGlobalResources" folder under the application path and falls back to
            // "App_GlobalResources" when that directory is missing.
            if (!Directory.Exists(applicationGlobalResourcePath)) globalFolderName = "App_GlobalResources";

            var resourceAppStrings = string.Concat("../" + globalFolderName + "/", "AppStrings.resx");
            // Any language starting with "en", such as "en-GB", uses the neutral file. Otherwise
            // "de" yields "../AppGlobalResources/AppStrings.de.resx" if that file exists on disk,
            // else the neutral one.
            if (!LanguageHelper.QueryLanguage.StartsWith("en"))
            {
                if (!File.Exists(applicationPath + "/" + globalFolderName + "/AppStrings." +
                                 LanguageHelper.QueryLanguage + ".resx"))
                    //Checking if the file exist. If not return default
                    return resourceAppStrings;

                resourceAppStrings = "../" + globalFolderName + "/AppStrings." + LanguageHelper.QueryLanguage + ".resx";
                return resourceAppStrings;
            }

            return resourceAppStrings;
        }

        protected override void OnPreInit(EventArgs e)
        {
            // The related entry reaches session before the base pre-initialization runs.
            ExtractB1DocEntry();
            base.OnPreInit(e);

        }

        protected override void OnLoad(EventArgs e)
        {
            // For example, partner "C100" with web id 7 gives "C100_7.cdata" in the mapped
            // customerData folder, so each partner and web id pair has its own file.
            if (CurrentUser != null) customerDataFile = Server.MapPath("~/customerData") + "\\" + CurrentUser.B1BusinessPartnerCode + "_" + CurrentUser.B1WebID + ".cdata";
            base.OnLoad(e);
        }

        public override bool IsPageLicensed(List<string> AvailableLicenses)
        {
            // The B1WebAPI2 flag alone grants access. Without it, the "ZPORC" license is required,
            // and NoLicensePage is set before refusing.
            if (!Global.B1WebAPI2 && !AvailableLicenses.Contains("ZPORC"))
            {
                NoLicensePage = "~/licenseerror.aspx";
                return false;
            }

            return true;
        }

        public Currency GetCurrency()
        {
            // Unlike UserCurrency, this reads CurrentUser without a null check, so it needs a
            // signed-in user.
            return Global.CustomerPortalConfig.GetUserCurrency(CurrentUser.B1BusinessPartnerCurrency);
        }

        public string CustomerDataFile
        {
            get { return customerDataFile; }
        }

        public B1AuthenticationResultData CurrentUser
        {
            get
            {
                return B1AuthenticationResultData.CurrentAuthenticationResultData;
            }
        }

        public Currency UserCurrency
        {
            get
            {
                if (CurrentUser != null)
                {
                    return Global.CustomerPortalConfig.GetUserCurrency(CurrentUser.B1BusinessPartnerCurrency);
                }
                return null;
            }
        }

        protected DocEntryObject CurrentDocEntry
        {
            get
            {
                // Looks in session first, then in the customer data file, then falls back to a new
                // empty object. The result is cached in session, so the file is read again only
                // after the key is cleared or set to null.
                var docEntry = Session["CurrentDocEntry"];

                if (docEntry == null)
                {
                    docEntry = DocEntryObject.LoadDocumentFromFile(CustomerDataFile);
                    if (docEntry == null) docEntry = new DocEntryObject();
                    Session.Add("CurrentDocEntry", docEntry);
                }

                return (DocEntryObject)docEntry;
            }
            set
            {
                Session["CurrentDocEntry"] = value;
            }
        }

        protected void SaveDocEntryObjectToFile()
        {
            // FileMode.Create truncates any earlier file, so only the latest document is kept.
            // Reading CurrentDocEntry here may first load it from the same file, so it is read
            // before the file is opened.
            DocEntryObject doc = CurrentDocEntry;
            Stream st = File.Open(CustomerDataFile, FileMode.Create, FileAccess.ReadWrite);
            BinaryFormatter bf = new BinaryFormatter();
            // Writes the whole object graph, so every object reachable from the document must be
            // serializable or Serialize throws.
            bf.Serialize(st, doc);
            st.Close();
        }

        protected string GetBranchName(string branchId)
        {
            if (!string.IsNullOrWhiteSpace(branchId))
            {
                // Matching is an exact string comparison. Blank or unknown ids return an empty
                // string rather than null.
                var branch = Global.CustomerPortalConfig.ConfiguredBranches.Find(x => x.BranchId == branchId);

                if (branch != null)
                {
                    return branch.BranchName;
                }
            }

            return string.Empty;
        }

        protected void ExtractB1DocEntry()
        {
            if (Request.QueryString["b1datauri"] != null)
            {
                const string noDocEntry = "-1";
                // For example, "a/b/c/d/1234.aspx" splits into five parts, and index 4 gives
                // "1234". A URI with fewer than five segments stores "-1".
                var splittedDataUri = Request.QueryString["b1datauri"].Split('/');
                Session.Add("RelatedDocEntry", splittedDataUri.Length > 4 ? splittedDataUri[4].Replace(".aspx", "") : noDocEntry);
            }
        }

        protected bool IsShowUoM(B1Data b1document)
        {
            var isShow = false;
            // Only documents with OK status and non-empty payload text are inspected. All others
            // report false.
            if (b1document.Status == B1Status.OK && !string.IsNullOrEmpty(b1document.Payload.InnerText))
            {
                XmlNodeList list = b1document.Payload.SelectNodes("//Document_Lines/row/UoMEntry");
                foreach (XmlNode node in list)
                {
                    // Empty and "-1" values are skipped before conversion. For values "-1", "",
                    // "3" the loop stops at "3" and returns true.
                    if (!string.IsNullOrEmpty(node.InnerText) && node.InnerText != "-1" && Convert.ToInt32(node.InnerText) > 0)
                    {
                        isShow = true;
                        break;
                    }
                }
            }

            return isShow;
        }

        public void LoadExtension(XsltArgumentList args)
        {
            // Registers each resolved extension under its own namespace URI.
            var xsltExtensions = DependencyResolver.Current.GetServices(typeof(IXsltExtension));

            foreach (var xsltExtension in xsltExtensions)
            {
                var extension = xsltExtension as IXsltExtension;
                args.AddExtensionObject(extension.NamespaceUri, extension);
            }

            //For IIS fix if casting issue
            if (!xsltExtensions.Any())
            {
                var extension = DependencyResolver.Current.GetService(typeof(IXsltExtension)) as IXsltExtension;
                if (extension != null)
                    args.AddExtensionObject(extension.NamespaceUri, extension);
            }
        }

        public string QueryLanguageSuffix
        {
            get
            {
                // For example, "fr" gives "_fr", while any language starting with "en" gives an
                // empty suffix.
                if (!LanguageHelper.QueryLanguage.StartsWith("en"))
                {
                    return "_" + LanguageHelper.QueryLanguage;
                }

                return string.Empty;
            }
        }
    }
}
