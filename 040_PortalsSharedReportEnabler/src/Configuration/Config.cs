/*
 * Exposes the portal's settings as properties over AppSettingsReader, each reading one appSettings
 * key with a fixed default, so no key is required. Access goes through the static Instance, so
 * callers share one cache and each key is read from configuration only on first use.
 */
namespace Portals.Shared.ReportEnabler.Configuration
{
    using DevExpress.Utils;
    using System;
    using System.Configuration;
    using System.Data.SqlClient;
    using System.Web.UI.WebControls;

    public class Config : AppSettingsReader
    {
        /// <summary>
        /// The value is cached as a string and converted by Convert.ToBoolean, which accepts "true"
        /// or "false" in any case and throws FormatException otherwise. "False" gives
        /// DefaultBoolean.False; any true value gives DefaultBoolean.True, never
        /// DefaultBoolean.Default.
        /// </summary>
        public DefaultBoolean AllowFiltering
        {
            get
            {
                if (!Convert.ToBoolean(GetStringProperty("AllowFiltering", "true")))
                {
                    return DefaultBoolean.False;
                }
                return DefaultBoolean.True;
            }
        }

        public DefaultBoolean AllowSorting
        {
            get
            {
                if (!Convert.ToBoolean(GetStringProperty("AllowSorting", "true")))
                {
                    return DefaultBoolean.False;
                }
                return DefaultBoolean.True;
            }
        }

        /// <summary>
        /// Key names differ from property names: this reads "ObjectTypeCol", and the next two read
        /// "ObjectLinkCol" and "ObjectDisplayLink".
        /// </summary>
        public string ObjectTypeColumn
        {
            get
            {
                return GetStringProperty("ObjectTypeCol", "Z_TYPE");
            }
        }
        public string ObjectKeyColumn
        {
            get
            {
                return GetStringProperty("ObjectLinkCol", "Z_PRIMARY");
            }
        }
        public string ObjectDisplayColumn
        {
            get
            {
                return GetStringProperty("ObjectDisplayLink", "Z_DISPLAY");
            }
        }
        /// <summary>
        /// Shares the default "Z_DISPLAY" with ObjectDisplayColumn but has its own key, so the two
        /// can be set apart.
        /// </summary>
        public string GridColumn
        {
            get
            {
                return GetStringProperty("GridColumn", "Z_DISPLAY");
            }
        }
        /// <summary>
        /// A non-numeric value throws on every read, since nothing is cached after a failed parse.
        /// </summary>
        public int DefaultGridWidth
        {
            get
            {
                return GetIntegerProperty("DefaultGridWidth", 1000);
            }
        }
        public int ColumnSpacer
        {
            get
            {
                return GetIntegerProperty("ColumnSpacer", 75);
            }
        }
        public int ColumnCount
        {
            get
            {
                return GetIntegerProperty("ColumnCount", 10);
            }
        }
        public string SuperUserRole
        {
            get
            {
                return GetStringProperty("SuperUserRole", "Super");
            }
        }
        public string ReportURL
        {
            get
            {
                return GetStringProperty("ReportURL", "~/reporting/viewer.aspx");
            }
        }
        public string MasterPageFile
        {
            get
            {
                return GetStringProperty("MasterPageFile", "~/QueryPortalTool.Master");
            }
        }
        public string ReportControlURL
        {
            get
            {
                return GetStringProperty("ReportControlURL", "~/reporting/");
            }
        }
        public string SettingsDirectory
        {
            get
            {
                return this.GetStringProperty("SettingsDir", "Settings");
            }
        }
        /// <summary>
        /// A custom numeric format whose '$' is literal; with en-US settings, 1234.5 formatted with
        /// it gives "$1,234.50".
        /// </summary>
        public string CurrencyFormat
        {
            get
            {
                return this.GetStringProperty("CurrencyFormat", @"$##,#.00");
            }
        }
        public string ActiveTheme
        {
            get
            {
                return this.GetStringProperty("ActiveTheme", "MaterialCompactOrange");
            }
        }
        public string GoldenArrow
        {
            get
            {
                return this.GetStringProperty("GoldenArrow", @"../assets/img/arrow.gif");
            }
        }
        public string ThumbnailsPath
        {
            get
            {
                return this.GetStringProperty("ThumbnailsPath", @"../assets/thumbnails/");
            }

        }
        public string DefaultThumbnailImage
        {
            get
            {
                return this.GetStringProperty("DefaultThumbnailImage", @"../assets/img/no-image.png");
            }
        }
        public string ApplicationID
        {
            get
            {
                return this.GetStringProperty("ApplicationID", "ZQP");
            }
        }
        /// <summary>
        /// Same string then Convert.ToBoolean path as AllowFiltering, but returns a plain bool,
        /// false by default.
        /// </summary>
        public bool B1WebAPI2
        {
            get
            {
                return Convert.ToBoolean(GetStringProperty("B1WebAPI2", "false"));
            }
        }

        /// <summary>
        /// Built by the static initializer; its cache is never cleared here, so a value once read
        /// stays for the life of this instance.
        /// </summary>
        private static Config instance = new Config();
        public static Config Instance
        {
            get { return Config.instance; }
        }

    }
}
