/*
 * Builds the language picker from the resource files on disk, one entry per AppStrings culture
 * file, and hides it when multi-language support is off or there is only one file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web;
using B1CustomerPortal.utility;
using B1ClientEnabler.Core.UI;
using DevExpress.Web;

namespace B1CustomerPortal.controls
{
    /***** class added to make Website-terms Language-appropriate ****/
    class CultureDisplay
    {
        /// <summary>
        /// Pairs a culture with the label the repeater shows; BindLocaleValues passes the full
        /// culture name and may shorten it later.
        /// </summary>
        public CultureDisplay(CultureInfo cultureInfo, string twoLetterIsoLanguageName)
        {
            this.CultureInfo = cultureInfo;
            this.FriendlyName = twoLetterIsoLanguageName;
        }

        public CultureInfo CultureInfo { get; set; }

        public string FriendlyName { get; set; }
    }
    /***** end of class added to make Website-terms Language-appropriate ****/
    public partial class LocaleSelector : System.Web.UI.UserControl
    {
        private const string DEFAULT_CULTURE = "en-US";

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                if (!Global.CustomerPortalConfig.EnableMultiLanguage) {
                    rptLocales.Visible = false;
                }

                BindLocaleValues();
            }
        }
        
        private void BindLocaleValues()
        {
            // Tries AppGlobalResources first and falls back to App_GlobalResources when that
            // folder is missing.
            string path = Request.PhysicalApplicationPath + "\\AppGlobalResources\\";

            if (!Directory.Exists(path))
            {
                path = Request.PhysicalApplicationPath + "\\App_GlobalResources\\";
            }

            var resourceFiles = Directory.EnumerateFiles(path, "*.resx");

            List<CultureDisplay> localValues = new List<CultureDisplay>();
            if (resourceFiles.Count() > 1 && Global.CustomerPortalConfig.EnableMultiLanguage)
            {              
                foreach (string resourceFile in resourceFiles)
                {
                    // The culture is the text between "AppStrings." and ".resx":
                    // AppStrings.fr-FR.resx gives fr-FR, while the neutral AppStrings.resx gives
                    // length -1 and falls back to en-US.
                    var firstIndex = resourceFile.IndexOf("AppStrings.") + "AppStrings.".Length;
                    var length = resourceFile.IndexOf(".resx") - firstIndex;
                    string locale = DEFAULT_CULTURE;
                    if (length > 0)
                    {                        
                        locale = resourceFile.Substring(firstIndex, length);
                    }
                    var cInfo = new CultureInfo(locale);
                    localValues.Add(new CultureDisplay(cInfo, cInfo.Name));
                }

                foreach (var culture in localValues)
                {
                    // A label is cut to the two-letter language code when no other entry shares
                    // that prefix: fr-FR alone becomes "fr", but en-US and en-GB both stay in
                    // full.
                    if (localValues.Count(x => x.FriendlyName.StartsWith(culture.CultureInfo.TwoLetterISOLanguageName)) == 1)
                    {
                        culture.FriendlyName = culture.CultureInfo.TwoLetterISOLanguageName;
                    }
                }

                rptLocales.DataSource = localValues;
                rptLocales.DataBind();
            }
            else
            {
                rptLocales.Visible = false;
            }

        }
    }
}
