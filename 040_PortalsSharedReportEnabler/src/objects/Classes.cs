/*
 * Plain data classes for saved viewer layouts, query parameters and document links, plus a
 * string-matching helper. ViewerSettings owns one GridSettings, PivotSettings and ChartSettings,
 * and Copy builds a duplicate by cloning each of them. Properties marked XmlIgnore are skipped by
 * XmlSerializer, so they take their default values after deserialization.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.Script;
using System.Xml.Serialization;
using DevExpress.XtraPivotGrid;
using Portals.Shared.ReportEnabler.Configuration;

namespace Portals.Shared.ReportEnabler.objects
{
    #region Properties
    /// <summary>
    /// Base of PivotSettings; Layout and CollapsedState are opaque strings here and are serialized,
    /// IsSelected is not.
    /// </summary>
    public class LayoutSettings
    {
        private bool _selected;
        /// <summary>
        /// Skipped by XmlSerializer, so a deserialized instance always starts unselected.
        /// </summary>
        [XmlIgnore]
        public bool IsSelected
        {
            get
            {
                return _selected;
            }
            set
            {
                _selected = value;
            }
        }
        private string _layout;
        public string Layout
        {
            get
            {
                return _layout;
            }
            set
            {
                _layout = value;
            }
        }
        private string _collapsedState;
        public string CollapsedState
        {
            get
            {
                return _collapsedState;
            }
            set
            {
                _collapsedState = value;
            }
        }
    }

    public class ParamObject
    {
        /// <summary>
        /// These start as empty strings, so their getters return "" until set; QueryId has no
        /// initializer and starts null.
        /// </summary>
        private string loginType = string.Empty;
        private string paramXPath = string.Empty;
        private string paramName = string.Empty;
        public string LoginType
        {
            get
            {
                return loginType;
            }
            set
            {
                loginType = value;
            }
        }

        private ParamType paramType;
        public ParamType Type
        {
            get
            {
                return paramType;
            }
            set
            {
                paramType = value;
            }
        }


        public string ParamXPath
        {
            get
            {
                return paramXPath;
            }
            set
            {
                paramXPath = value;
            }
        }

        public string ParamName
        {
            get
            {
                return paramName;
            }
            set
            {
                paramName = value;
            }
        }

        public string QueryId { get; set; }
    }

    /// <summary>
    /// MemberwiseClone copies every field; all of them are inherited bools and strings, and strings
    /// cannot change in place, so the clone is independent of the original.
    /// </summary>
    public class PivotSettings : LayoutSettings, ICloneable
    {
        public object Clone()
        {
            return this.MemberwiseClone() as PivotSettings;
        }
    }

    public class QueryDocLink
    {
        public string LinkedQuery { get; set; }
        public string LinkColumn { get; set; }
        public string URLTemplate { get; set; }
        public string GridColumnTitle { get; set; }
        public string DisplayColumn { get; set; }
        public string Target { get; set; }
    }

    public class ViewerSettings
    {
        private bool _isnew;
        /// <summary>
        /// Left out of XML, so a deserialized ViewerSettings reads false; Copy sets it to true on
        /// the duplicate.
        /// </summary>
        [XmlIgnore]
        public bool IsNew
        {
            get
            {
                return _isnew;
            }
            set
            {
                _isnew = value;
            }
        }
        private bool _isglobal;
        public bool IsGlobal
        {
            get
            {
                return _isglobal;
            }
            set
            {
                _isglobal = value;
            }
        }
        private string _code;
        public string Code
        {
            get
            {
                return _code;
            }
            set
            {
                _code = value;
            }
        }
        private string _name;
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }
        private string _type;
        public string Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }
        private string _queryID;
        private string _query;
        private string _layoutName;
        public string B1Query
        {
            get
            {
                return _query;
            }
            set
            {
                _query = value;
            }
        }
        public string PortalQueryID
        {
            get
            {
                return _queryID;
            }
            set
            {
                _queryID = value;
            }
        }
        public string LayoutName
        {
            get
            {
                return _layoutName;
            }
            set
            {
                _layoutName = value;
            }
        }
        private string _reportInstance;
        public string ReportInstance
        {
            get
            {
                return _reportInstance;
            }
            set
            {
                _reportInstance = value;
            }
        }

        private GridSettings _gridSettings;
        private PivotSettings _pivotSettings;
        private ChartSettings _chartSettings;
        public PivotSettings PivotSettings
        {
            get
            {
                return _pivotSettings;
            }
            set
            {
                _pivotSettings = value;
            }
        }
        public GridSettings GridSettings
        {
            get
            {
                return _gridSettings;
            }
            set
            {
                _gridSettings = value;
            }
        }
        public ChartSettings ChartSettings
        {
            get
            {
                return _chartSettings;
            }
            set
            {
                _chartSettings = value;
            }
        }

        /// <summary>
        /// Creates the three settings objects up front; Copy needs all three to be non-null when it
        /// runs.
        /// </summary>
        public ViewerSettings()
        {
            _gridSettings = new GridSettings();
            _pivotSettings = new PivotSettings();
            _chartSettings = new ChartSettings();
        }

        /// <summary>
        /// MemberwiseClone alone would leave the copy pointing at this instance's settings objects,
        /// so each is replaced with its own Clone. Code, Name and the query fields are copied
        /// unchanged; only IsNew is set.
        /// </summary>
        public ViewerSettings Copy()
        {
            ViewerSettings c = this.MemberwiseClone() as ViewerSettings;
            c.ChartSettings = this.ChartSettings.Clone() as ChartSettings;
            c.GridSettings = this.GridSettings.Clone() as GridSettings;
            c.PivotSettings = this.PivotSettings.Clone() as PivotSettings;
            c.IsNew = true;
            return c;
        }
    }
    #endregion

    public class Utils
    {
        /// <summary>
        /// Each constant's value equals its own name.
        /// </summary>
        public const string ENABLE_LAYOUT_EDIT = "ENABLE_LAYOUT_EDIT";
        public const string ENABLE_LAYOUT_EDIT_ROLE = "ENABLE_LAYOUT_EDIT_ROLE";
        public const string VIEW_ADMIN_ROLE = "VIEW_ADMIN_ROLE";
        public const string PORTAL_CONFIG_KEY = "PORTAL_CONFIG_KEY";
        /// <summary>
        /// Returns true when strValue equals any element of arrayB, ignoring letter case via
        /// ToUpper under the current culture. Null or whitespace-only strValue gives false, yet the
        /// match is untrimmed: "admin" matches ["X", "ADMIN"], while " admin" does not. arrayB and
        /// its elements must be non-null.
        /// </summary>
        public static bool TestForIntersection(string strValue, string[] arrayB)
        {
            if (strValue == null) return false;
            for (int i = 0; i < arrayB.Length; i++)
            {
                if (strValue.Trim() != "" && strValue.ToUpper() == arrayB[i].ToUpper())
                {
                    return true;
                }
            }
            return false;
        }
    }
}
