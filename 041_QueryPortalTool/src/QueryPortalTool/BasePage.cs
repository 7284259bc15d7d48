/*
 * Base Web Forms page that restricts the portal to one license code and sets each request's look
 * before its controls are built. Page_PreInit runs early enough that the theme, client target and
 * master page can still change. It reads the touch, width and full-screen flags from session and
 * flags new sessions that replace an expired one. GetCurrentResource picks a localized string
 * resource path, and LoadExtension feeds XSLT extension objects from the dependency resolver into
 * an argument list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Xsl;
using Portals.Shared.Breadcrumbs;
using Portals.Shared.Locale;
using System.Web.Mvc;
using QueryPortalTool.objects;

namespace QueryPortalTool
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.IO;
    using System.Web;
    using System.Web.UI.HtmlControls;
    using System.Web.UI;
    using System.Web.UI.WebControls;
 
    public class BasePage : BasePageBreadcrumb
    {
        public override bool IsPageLicensed(List<string> AvailableLicenses)
        {
            // The license list must hold the exact code ZQP. NoLicensePage is set only when the
            // check fails.
            if (!AvailableLicenses.Contains("ZQP")) { NoLicensePage = "~/licenseerror.aspx"; return false; }
            return true;
        }


        #region Themes
        protected void Page_PreInit(object sender, EventArgs e)
        {
            Theme = Global.ActiveTheme;

            // If a new session's request still carries an ASP.NET_SessionId cookie, the browser
            // held a session the server no longer has, so ZED_TIMEOUT is stored in the new one.
            // The cookie test is a substring match on the whole header.
            if (Session.IsNewSession)
            {
                string cookieHeader = System.Web.HttpContext.Current.Request.Headers["Cookie"];
                if ((null != cookieHeader) && (cookieHeader.IndexOf("ASP.NET_SessionId") > -1))
                {
                    Page.Session.Add("ZED_TIMEOUT", true);
                }
            }

            if (Request.ServerVariables["http_user_agent"] != null)
            {
                if (Request.ServerVariables["http_user_agent"].IndexOf("Safari", StringComparison.CurrentCultureIgnoreCase) != -1)
                {
                    // mainly to make drag & drop work in safari
                    Page.ClientTarget = "uplevel";
                }
            }

            // With touch on and a width under 600, the mobile master is used only when full screen
            // is also true; otherwise QueryPortalTool.Master is used. For example, width 480
            // without full screen gets QueryPortalTool.Master. A width of 600 or more, touch off
            // or no flag leaves MasterPageFile unchanged. Once touch is true, CLIENT_SCREEN_WIDTH
            // must hold an int, because its .Value is read directly.
            if(Session["CLIENT_TOUCH_ENABLED"] != null)
            {
                if((Session["CLIENT_TOUCH_ENABLED"] as bool?).Value)
                {   
                    if((Session["CLIENT_SCREEN_WIDTH"] as int?).Value < 600)
                    {
                        // it is a mobile phone (touch enabled and less than 600 pixels wide)
                        if(Session["CLIENT_FULL_SCREEN"] != null)
                        {
                            if((Session["CLIENT_FULL_SCREEN"] as bool?).Value)
                            {
                                MasterPageFile = "~/QueryPortalToolMobile.Master";
                                return;
                            }
                        }
                        MasterPageFile = "~/QueryPortalTool.Master";
                    }
                }
            }
        }
        #endregion
        public static String GetCurrentResource(String applicationPath)
        {
            String currentPath = applicationPath + "/AppGlobalResources/"; //Add "/" and the name of the new directory
            String resourcePath;
            // The folder choice depends on whether AppGlobalResources exists under
            // applicationPath; App_GlobalResources is used otherwise, without a check.
            if (System.IO.Directory.Exists(currentPath))
            {
                currentPath = "../AppGlobalResources/";
            }
            else
            {
                currentPath = "../App_GlobalResources/";
            }

            resourcePath = currentPath + "AppStrings.resx";

            string cultureName = LocaleHelper.CurrentCulture.Name;
            // The test is an exact match, so en-US also takes this branch and looks for
            // AppStrings.en-US.resx.
            if (!cultureName.Equals("en"))
            {
                // For example, culture "fr" gives AppStrings.fr.resx in the folder chosen above.
                resourcePath = currentPath.Substring("../".Length) + "AppStrings." + cultureName + ".resx";
            }

            // A missing culture file falls back to the neutral AppStrings.resx in the chosen
            // folder. For example, fr without AppStrings.fr.resx yields
            // ../AppGlobalResources/AppStrings.resx.
            if (!File.Exists(Path.Combine(applicationPath, resourcePath)))
            {
                return currentPath + "AppStrings.resx";
            }

            resourcePath = "../" + resourcePath;
            return resourcePath;
        }

        /// <summary>
        /// Adds every registered IXsltExtension service as an XSLT extension object under its own
        /// namespace URI.
        /// </summary>
        public void LoadExtension(XsltArgumentList args)
        {
            IEnumerable<B1ServerEnabler.Utils.XSLT.IXsltExtension> extensions = DependencyResolver.Current.GetServices(typeof(B1ServerEnabler.Utils.XSLT.IXsltExtension))
                .OfType<B1ServerEnabler.Utils.XSLT.IXsltExtension>();
            foreach (B1ServerEnabler.Utils.XSLT.IXsltExtension extension in extensions)
            {
                // AddExtensionObject throws when a namespace URI is already taken, so each
                // registered extension needs its own URI.
                args.AddExtensionObject(extension.NamespaceUri, extension);
            }
        }
    }
}
