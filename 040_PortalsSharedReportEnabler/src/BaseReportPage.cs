/*
 * Base page for query report viewers. On every request Page_Init sets the page title, loads a grid
 * control or a pivot/chart control depending on the TYPE request parameter, and reads the query's
 * configuration dataset. On the first request it turns that dataset into the viewer settings and
 * the parameter list, then loads document links and adds custom parameter fields. The parameter
 * list and its snapshot live in Session, so postbacks reuse them and every page in the same
 * session shares them. OnPreRender checks the report against the query and name arrays held in
 * Session and redirects when the check fails. LoadReportDataSet adds the parameter values to the
 * data URI, binds the report data source, derives a report instance id from the result's schema
 * digest and returns the parsed DataSet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Reflection;
using System.Xml;
using System.IO;
using log4net;
using welnoTra.BLL.Objects;
using System.Data;
using System.Text;
using Portals.Shared.ReportEnabler.widgets;
using System.Text.RegularExpressions;
using System.Configuration;
using B1ClientEnabler.Core;
using Portals.Shared.ReportEnabler.objects;
using B1WebClientAPI.DAL;
using B1ClientEnabler.Core.UI;
using B1ClientEnabler.Core.Data;
using Portals.Shared.ReportEnabler.Configuration;
using DevExpress.Web;
using System.Data.Common;
using System.Diagnostics;
using System.Security.Cryptography;
namespace Portals.Shared.ReportEnabler
{
    /// <summary>
    /// This class represents the base of all PortalDevX Pages
    /// </summary>
    /// 

    public class BaseReportPage : BasePage
    {
        /// <summary>
        /// Short codes accepted in the TYPE request parameter. ViewerControlType maps each one to
        /// the matching VIEW_TYPE name below.
        /// </summary>
        public const string PARM_GRID_TYPE = "G";
        public const string PARM_PIVOT_TYPE = "P";
        public const string PARM_CHART_TYPE = "C";

        /// <summary>
        /// Display-type names. Page_Init loads griditem.ascx for Grid and pivotitem.ascx for both
        /// Pivot and Chart. LoadQueryConfigDataSet also sends the name as DisplayType when it looks
        /// up obsolete layouts.
        /// </summary>
        public const string VIEW_TYPE_GRID = "Grid";
        public const string VIEW_TYPE_PIVOT = "Pivot";
        public const string VIEW_TYPE_CHART = "Chart";
        public const string ZQP_PRODUCTCODE = "ZQP";
        public const string ZVP_PRODUCTCODE = "ZB1VP";
        public const string ZQP_EMBEDCODE = "ZQPA";

        //Constants used by the report layout (grid and chart) enabler
        public const string LAYOUT_PREFIX = "ZEDS_";

        /// <summary>
        /// Static, so one value is shared by every page instance and request in the application
        /// domain. Each Page_Init overwrites it.
        /// </summary>
        public static IPortalConfig config;
        /// <summary>
        /// Filled in Page_Load from the current license data.
        /// </summary>
        private B1LicenseResultData license;
        /// <summary>
        /// Parallel arrays read from Session in OnPreRender. CheckUser grants access only when the
        /// query and the name match at the same index.
        /// </summary>
        protected string[] Queries;
        protected string[] Names;
        /// <summary>
        /// Static and replaced by a new unit of work on each Page_Init.
        /// </summary>
        public static IUnitOfWork UOW;

        protected Literal ltlReportViewer;
        protected B1Validator B1Validator1;
        protected Label lblTitle;
        protected Panel errorPanel;
        protected Label lblError;
        protected Panel reportPanel;
        protected ASPxPopupControl ObsoletePopup;
        protected PopupControlContentControl Content;
        protected Literal ltlReset;
        /// <summary>
        /// Its URI is built in LoadReportDataSet from the b1datauri request parameter plus the
        /// parameter values.
        /// </summary>
        protected B1DataSource B1ReportQuery;
        /// <summary>
        /// Its URI starts as a format template with {0} for a folder and {1} for a query name.
        /// LoadCustomParams fills the template once for each query-based list choice.
        /// </summary>
        protected B1DataSource B1CustomParamsValues;
        protected B1DataSource B1QueryLinks;
        protected B1DataSource B1QueryConfig;
        protected B1DataSource B1DeleteAllLayoutsByQuery;
        protected B1DataSource B1NamedLayoutsAll;
        protected Panel queryError;
        /// <summary>
        /// The Text is used as a format string with {0} for the parameter name. It becomes the
        /// message thrown when an xpath parameter has no xpath.
        /// </summary>
        protected Literal xpathLiteral;
        protected Literal errorLiteral;
        protected Literal ltlSharedLayouts;
        protected Literal ltlMyLayouts;
        protected Literal ltlUntitled;

        private static readonly ILog log =
          LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// LoadQueryLinks appends to this list. The list starts empty with each page instance, so
        /// links are not carried from one request to the next.
        /// </summary>
        private List<QueryDocLink> queryLinks = new List<QueryDocLink>();

        /// <summary>
        /// Starts as a bare BaseViewerControl so its members can be used before Page_Init replaces
        /// it. If TYPE matches none of the view types, this bare instance stays and is the one
        /// added to reportPanel.
        /// </summary>
        private BaseViewerControl PageControl = new BaseViewerControl();
        /// <summary>
        /// Captures everything between "/query/" and the last ".aspx", because .* is greedy. For
        /// example, "/query/Sales/Top10.aspx?format=dataset" gives "Sales/Top10".
        /// </summary>
        protected Regex regex = new Regex(@"/query/(?<NameOfGroup>.*)\.aspx", RegexOptions.None);
      
        /// <summary>
        /// Kept in ViewState, so it survives postbacks of this page only. It reads as an empty
        /// string until LoadReportDataSet sets it.
        /// </summary>
        public string ReportPath
        {
            get
            {
                object obj = ViewState["V33REPORT"];

                return (obj == null) ? string.Empty : (string)obj;
            }

            set
            {
                ViewState["V33REPORT"] = value;
            }
        }

        /// <summary>
        /// Lazily creates an empty list in Session. The getter then calls itself once and returns
        /// the stored list. Because the list lives in Session, every report page in the same
        /// session reads and changes the same list.
        /// </summary>
        public List<ParamObject> QueryParams
        {
            get
            {
                if (Session["QueryParams"] != null)
                    return Session["QueryParams"] as List<ParamObject>;

                Session["QueryParams"] = new List<ParamObject>();

                return QueryParams;
            }

            set
            {
                Session["QueryParams"] = value;
            }
        }
        /// <summary>
        /// Takes a snapshot of the custom parameters into SavedCustomParams. Each parameter and
        /// each of its saved values is rebuilt as a new object, so later edits to the values in
        /// QueryParams do not reach the snapshot.
        /// </summary>
        public void SaveCustomParams()
        {
            List<CustomParamObject> allCustomParams = QueryParams.FindAll(x => x.Type == ParamType.CUSTOM).Cast<CustomParamObject>().ToList();
            // The snapshot is cleared first so it holds only the current custom parameters, never
            // ones from an earlier call.
            SavedCustomParams.Clear();
            foreach (CustomParamObject param in allCustomParams)
            {
                CustomParamObject save = new CustomParamObject();
                save.Code = param.Code;
                save.DataType = param.DataType;
                save.DefaultValue = param.DefaultValue;
                save.Label = param.Label;
                save.ListChoices = param.ListChoices;
                save.LoginType = param.LoginType;
                save.Name = param.Name;
                save.ParamName = param.ParamName;
                save.ParamXPath = param.ParamXPath;
                save.PortalQueryID = param.PortalQueryID;
                save.SaveValues = param.SaveValues;
                save.Type = ParamType.CUSTOM;

                foreach (CustomParamValue val in param.SavedValues)
                {
                    CustomParamValue saveval = new CustomParamValue();
                    saveval.AssignedUser = val.AssignedUser;
                    saveval.Code = val.Code;
                    saveval.LayoutCode = val.LayoutCode;
                    saveval.Name = val.Name;
                    saveval.ParamName = val.ParamName;
                    saveval.PortalQueryID = val.PortalQueryID;
                    saveval.Value = val.Value;
                    save.SavedValues.Add(saveval);
                }

                SavedCustomParams.Add(save);

            }
        }
        /// <summary>
        /// Replaces every custom parameter in QueryParams with fresh copies from the snapshot. The
        /// snapshot itself stays unchanged, so it can be restored again. After a restore, the
        /// custom parameters sit at the end of the list.
        /// </summary>
        public void RestoreCustomParams()
        {
            List<CustomParamObject> allCustomParams = QueryParams.FindAll(x => x.Type == ParamType.CUSTOM).Cast<CustomParamObject>().ToList();
            // FindAll returns a separate list, so removing items from QueryParams inside this loop
            // does not disturb the loop.
            foreach (CustomParamObject deleteparam in allCustomParams)
            {
                QueryParams.Remove(deleteparam);
            }

            foreach (CustomParamObject param in SavedCustomParams)
            {
                CustomParamObject save = new CustomParamObject();
                save.Code = param.Code;
                save.DataType = param.DataType;
                save.DefaultValue = param.DefaultValue;
                save.Label = param.Label;
                save.ListChoices = param.ListChoices;
                save.LoginType = param.LoginType;
                save.Name = param.Name;
                save.ParamName = param.ParamName;
                save.ParamXPath = param.ParamXPath;
                save.PortalQueryID = param.PortalQueryID;
                save.SaveValues = param.SaveValues;
                save.Type = ParamType.CUSTOM;

                foreach (CustomParamValue val in param.SavedValues)
                {
                    CustomParamValue saveval = new CustomParamValue();
                    saveval.AssignedUser = val.AssignedUser;
                    saveval.Code = val.Code;
                    saveval.LayoutCode = val.LayoutCode;
                    saveval.Name = val.Name;
                    saveval.ParamName = val.ParamName;
                    saveval.PortalQueryID = val.PortalQueryID;
                    saveval.Value = val.Value;
                    save.SavedValues.Add(saveval);
                }
                QueryParams.Add(save);
            }
        }
        /// <summary>
        /// Lazily created in Session, like QueryParams. It is written only by SaveCustomParams and
        /// read by RestoreCustomParams.
        /// </summary>
        public List<CustomParamObject> SavedCustomParams
        {
            get
            {
                if (Session["SavedCustomParams"] != null)
                    return Session["SavedCustomParams"] as List<CustomParamObject>;

                Session["SavedCustomParams"] = new List<CustomParamObject>();

                return SavedCustomParams;
            }

            set
            {
                Session["SavedCustomParams"] = value;
            }
        }

        /// <summary>
        /// Rebuilds the xpath parameters from the configuration table. A null table returns at once
        /// and leaves the list untouched. Otherwise every XPATH parameter is dropped first. Each
        /// row then removes any existing parameter with the same name, whatever its type, before
        /// the new one is added.
        /// </summary>
        public void LoadQueryParams(DataTable paramTable)
        {
            if (paramTable == null)
                return;
            if ((QueryParams != null) && (QueryParams.Count > 0))
                QueryParams.RemoveAll(x => x.Type == ParamType.XPATH);
            foreach (DataRow row in paramTable.Rows)
            {
                string key = row["U_ParamName"].ToString();

                if (QueryParams.Find(x => x.ParamName == key) != null)
                    QueryParams.Remove(QueryParams.Find(x => x.ParamName == key));

                var param = new ParamObject
                {
                    LoginType = row["U_UserType"].ToString(),
                    ParamName = row["U_ParamName"].ToString(),
                    Type = GetParamType(row["U_ParamType"].ToString()),
                    ParamXPath = row["U_ParamXPATH"].ToString(),
                };
                // A row with an empty xpath stops the load with an exception. Rows added before it
                // stay in the list. Page_Init catches the exception and shows it in queryError.
                if ((param.ParamXPath == null) || (param.ParamXPath == string.Empty))
                {
                    throw new Exception(string.Format(xpathLiteral.Text, param.ParamName));
                }
                QueryParams.Add(param);
            }
        }

        /// <summary>
        /// Rebuilds the custom parameters from three tables: the definitions, their list choices
        /// and their saved values. All CUSTOM parameters are removed first. Each definition then
        /// gets its choices and saved values attached before it is added.
        /// </summary>
        public void LoadCustomParams(DataTable paramTable, DataTable listChoices, DataTable defaults)
        {
            if ((QueryParams != null) && (QueryParams.Count > 0))
                QueryParams.RemoveAll(x => x.Type == ParamType.CUSTOM);

            // The template is read once before the loop because the URI is overwritten for every
            // query-based choice. Each later URI is formatted from the original template, not from
            // the last query.
            string queryUriTemplate = B1CustomParamsValues.URI;
            foreach (DataRow row in paramTable.Rows)
            {
                string key = row["U_ParamName"].ToString();

                if (QueryParams.Find(x => x.ParamName == key) != null)
                    QueryParams.Remove(QueryParams.Find(x => x.ParamName == key));
                var customparam = new CustomParamObject
                {
                    Code = row["Code"].ToString(),
                    Name = row["Name"].ToString(),
                    ParamName = row["U_ParamName"].ToString(),
                    Type = ParamType.CUSTOM,
                    Label = row["U_Label"].ToString(),
                    DataType = row["U_DataType"].ToString(),
                    DefaultValue = row["U_DefaultValue"].ToString(),
                    ValidationRegEx = row["U_ValidationRegEx"].ToString(),
                    PortalQueryID = row["U_PortalQueryID"].ToString(),
                    SaveValues = (row["U_SaveValues"].ToString() == "Y")
                };

                //make any list choices
                foreach (DataRow listChoiceRow in listChoices.Rows)
                {
                    if (listChoiceRow["U_ParamCode"].ToString() == customparam.Code)
                    {
                        // Type "Q" means the choices come from running another query. Any other
                        // type gives exactly one choice, taken from the row's U_Value and U_Text.
                        if (listChoiceRow["U_Type"].ToString() == "Q")
                        {
                            string query = listChoiceRow["U_Query"].ToString();
                            string queryFolder = listChoiceRow["U_Category"].ToString();
                            // For example, category "Sales" and query "Regions" fill the template
                            // with "Sales/" and "Regions". An empty category leaves {0} empty.
                            if (!string.IsNullOrEmpty(queryFolder)) queryFolder = queryFolder + "/";
                            B1CustomParamsValues.URI = string.Format(queryUriTemplate, queryFolder, query);
                            B1CustomParamsValues.DataBind();

                            DataSet customParamValues = new DataSet();
                            // Setting XmlResolver to null stops the reader from resolving external
                            // references such as DTDs while the XML is parsed.
                            XmlReader xmlreader = new XmlTextReader(new StringReader(B1CustomParamsValues.Data)) { XmlResolver = null };
                            customParamValues.ReadXml(xmlreader);
                            if (customParamValues.Tables.Count > 0 && customParamValues.Tables[0] != null)
                            {
                                foreach (DataRow customparamValueRow in customParamValues.Tables[0].Rows)
                                {
                                    CustomParamListChoices listchoice = new CustomParamListChoices();

                                    listchoice.Code = listChoiceRow["Code"].ToString();
                                    listchoice.Name = listChoiceRow["Name"].ToString();
                                    listchoice.ParamCode = listChoiceRow["U_ParamCode"].ToString();

                                    // Column 0 of each result row becomes the value and column 1
                                    // the display text, so the query must return at least two
                                    // columns.
                                    listchoice.Value = customparamValueRow[0].ToString();
                                    listchoice.Text = customparamValueRow[1].ToString();
                                    customparam.ListChoices.Add(listchoice);
                                }
                            }
                        }
                        else
                        {
                            CustomParamListChoices listchoice = new CustomParamListChoices();
                            listchoice.Code = listChoiceRow["Code"].ToString();
                            listchoice.Name = listChoiceRow["Name"].ToString();
                            listchoice.ParamCode = listChoiceRow["U_ParamCode"].ToString();
                            listchoice.Text = listChoiceRow["U_Text"].ToString();
                            listchoice.Value = listChoiceRow["U_Value"].ToString();
                            customparam.ListChoices.Add(listchoice);
                        }
                    }
                }

                //make the savedvalues
                foreach (DataRow defaultRow in defaults.Rows)
                {
                    CustomParamValue savedvalue = new CustomParamValue();
                    if (defaultRow["U_ParamName"].ToString() == row["U_ParamName"].ToString())
                    {
                        savedvalue.Code = defaultRow["Code"].ToString();
                        savedvalue.Name = defaultRow["Name"].ToString();
                        savedvalue.ParamName = defaultRow["U_ParamName"].ToString();
                        savedvalue.AssignedUser = defaultRow["U_AssignedUser"].ToString();
                        savedvalue.PortalQueryID = defaultRow["U_PortalQueryID"].ToString();
                        savedvalue.Value = defaultRow["U_Value"].ToString();
                        savedvalue.LayoutCode = defaultRow["U_LayoutCode"].ToString();
                        customparam.SavedValues.Add(savedvalue);
                    }
                }

                // When no saved value exists, a value is made from DefaultValue and tied to the
                // current layout code and web user. ValidateCustomParameters and LoadReportDataSet
                // then find a value for the current layout. This relies on LoadViewerSettings
                // having run first.
                if (customparam.SavedValues.Count == 0)
                {
                    CustomParamValue savedvalue = new CustomParamValue();
                    savedvalue.ParamName = customparam.ParamName;
                    savedvalue.PortalQueryID = customparam.PortalQueryID;
                    savedvalue.Value = customparam.DefaultValue;
                    savedvalue.LayoutCode = this.PageControl.CurrentViewerSettings.Code;
                    savedvalue.AssignedUser = B1AuthenticationResultData.CurrentAuthenticationResultData.B1WebUserName;
                    customparam.SavedValues.Add(savedvalue);
                }


                QueryParams.Add(customparam);
                // The snapshot is rewritten after each parameter is added, so after the last row
                // it holds all of them.
                SaveCustomParams();
            }
        }

        /// <summary>
        /// Returns false as soon as one custom parameter has no non-blank saved value for the
        /// current layout and also a blank DefaultValue. For example, Value "" with default "2020"
        /// passes, while Value "" with default "" fails. An empty or null list returns true.
        /// </summary>
        public bool ValidateCustomParameters()
        {
            if ((QueryParams != null) && (QueryParams.Count > 0))
            {
                
                foreach (CustomParamObject customparam in QueryParams.FindAll(x => x.Type == ParamType.CUSTOM))
                {
                    CustomParamValue layoutValue = null;
                    // Only the first saved value whose LayoutCode equals the current layout's Code
                    // is considered.
                    if(customparam.SavedValues.Where(x => x.LayoutCode == GetLayout.Code).Count() > 0)
                    {
                        layoutValue = customparam.SavedValues.Where(x => x.LayoutCode == GetLayout.Code).First();
                    }
                    if(layoutValue == null || string.IsNullOrWhiteSpace(layoutValue.Value))
                    {
                        if(string.IsNullOrWhiteSpace(customparam.DefaultValue))
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        public List<QueryDocLink> QueryLinks
        {
            set {
                this.queryLinks = value;
            }
            get
            {
                return this.queryLinks;
            }
            
        }

        /// <summary>
        /// Parses the link XML and appends one QueryDocLink for each row of its first table.
        /// Existing links are kept, not replaced.
        /// </summary>
        public void LoadQueryLinks(string paramXML)
        {

            DataSet queryLinksDs = new DataSet();
            XmlReader xReader = new XmlTextReader(new StringReader(paramXML)) { XmlResolver = null };
            queryLinksDs.ReadXml(xReader);

            // loop thru query links dataset
            foreach (DataRow dRow in queryLinksDs.Tables[0].Rows)
            {
                QueryDocLink oQueryLink = new QueryDocLink();
                oQueryLink.LinkColumn = dRow["U_LinkColumn"].ToString();
                // An empty U_DisplayColumn falls back to the link column. For example, LinkColumn
                // "DocNum" with no display column shows "DocNum".
                oQueryLink.DisplayColumn = dRow["U_DisplayColumn"].ToString().Length > 0 ? dRow["U_DisplayColumn"].ToString() : oQueryLink.LinkColumn;
                oQueryLink.URLTemplate = dRow["U_LinkTemplate"].ToString();
                oQueryLink.GridColumnTitle = dRow["U_GridColumnName"].ToString();
                oQueryLink.Target = dRow["U_OpenNew"].ToString();
                queryLinks.Add(oQueryLink);
            }
        }

        protected override void OnPreInit(EventArgs e)
        {
            // Web Forms accepts MasterPageFile only up to PreInit, so it is set here, before the
            // base handler runs.
            Page.MasterPageFile = Config.Instance.MasterPageFile;
            base.OnPreInit(e);
        }

        public string myLayouts = string.Empty;
        public string sharedLayouts = string.Empty;
        public string untitled = string.Empty;

        /// <summary>
        /// Runs on every request, including postbacks. The viewer settings and parameters are
        /// loaded only on the first request; postbacks rely on the lists kept in Session. Any
        /// exception is logged and shown in queryError instead of failing the page.
        /// </summary>
        protected void Page_Init(object sender, EventArgs e)
        {
      
            try
            {
                myLayouts = ltlMyLayouts.Text;
                sharedLayouts = ltlSharedLayouts.Text;
                untitled = ltlUntitled.Text;
                config = Portals.Shared.Utility.Configuration.ConfigUtility.GetPortalConfigFromContext();

                UOW = UnitOfWorkFactory.StartNew();
                // The name parameter is HTML-encoded before it is shown. When the master page
                // already has a title, the name is added after " - ".
                if (Request.Params["name"] != null)
                {
                    var rptName = Request.Params["name"];
                    lblTitle.Text = HttpUtility.HtmlEncode(rptName);
                    if (String.IsNullOrEmpty(Master.Page.Title))
                    {
                        Master.Page.Title = HttpUtility.HtmlEncode(rptName);
                    }
                    else
                    {
                        Master.Page.Title += " - " + HttpUtility.HtmlEncode(rptName);
                    }
                }
                //Create the page control
                switch (ViewerControlType)
                {
                    case VIEW_TYPE_GRID:
                        PageControl = (GridItem)Page.LoadControl(Config.Instance.ReportControlURL + "griditem.ascx");
                        break;
                    case VIEW_TYPE_PIVOT:
                    case VIEW_TYPE_CHART:
                        PageControl = (PivotItem)Page.LoadControl(Config.Instance.ReportControlURL + "pivotitem.ascx");
                        break;

                }

                
                // The chosen control is added to reportPanel before its settings are loaded.
                reportPanel.Controls.Add(PageControl);

                // Returns an empty DataSet when the configuration query does not exist, which
                // leads to the else branch below.
                DataSet viewerSettings = LoadQueryConfigDataSet();

                if (viewerSettings.Tables.Count > 0)
                {
                    if(!Page.IsPostBack)
                    {
                    // The tables are read by position: 0 viewer settings, 4 xpath parameters, 1
                    // custom definitions, 2 list choices, 3 saved values. The viewer settings must
                    // load first because LoadCustomParams reads the current layout code. Custom
                    // parameters load after the xpath ones, so a custom parameter replaces an
                    // xpath one with the same name.
                    PageControl.LoadViewerSettings(viewerSettings.Tables[0]);
                    LoadQueryParams(viewerSettings.Tables[4]);
                    LoadCustomParams(viewerSettings.Tables[1], viewerSettings.Tables[2], viewerSettings.Tables[3]);
                    }
                }
                else
                {
                    // With no configuration, the viewer gets null and LoadQueryParams(null)
                    // returns at once. Whatever parameters are already in Session stay as they
                    // are.
                    PageControl.LoadViewerSettings(null);
                    LoadQueryParams(null);
                }

                
                // Links and custom fields are rebuilt on every request, postbacks included,
                // because neither is kept between requests here.
                B1QueryLinks.DataBind();
                LoadQueryLinks(B1QueryLinks.Data);
                PageControl.AddCustomParamFields();
            }
            catch (Exception objError)
            {
                LogErrorMessage(objError, "Page_Init Issue:");
            }
        }


        /// <summary>
        /// Reads the license, then, when breadcrumbType is present, sets the breadcrumb title, its
        /// reset flag and its id.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            license = B1LicenseResultData.CurrentB1LicenseResultData;
            
            if (Request.Params["breadcrumbType"] != null)
            {
                string pageMenuTitle = System.Web.HttpUtility.UrlDecode(Request.Params["breadcrumbTitle"]);
                if (!String.IsNullOrEmpty(Portals.Shared.ReportEnabler.Resources.AppStrings.ResourceManager.GetString(pageMenuTitle)))
                {
                    string resourcePage = Portals.Shared.ReportEnabler.Resources.AppStrings.ResourceManager.GetString(pageMenuTitle);
                }
                // The title is looked up in the AppStrings resources using the breadcrumbTitle
                // parameter as the key. A key with no resource gives null.
                BreadcrumbPageTitle = Portals.Shared.ReportEnabler.Resources.AppStrings.ResourceManager.GetString(Request.Params["breadcrumbTitle"]);
                // The comparison ignores case, so "reset" and "Reset" both set BreadcrumbReset.
                BreadcrumbReset = (Request.Params["breadcrumbType"].ToUpper() == "RESET");

                // The id is the name with all spaces removed, so "Open Orders" becomes
                // "OpenOrders". Without a name, the decoded breadcrumb title is used the same way.
                if (Request.Params["name"] != null)
                    BreadcrumbId = Request.Params["name"].Trim().Replace(" ", "");
                else
                    BreadcrumbId = pageMenuTitle.Trim().Replace(" ", "");
            }
        }

        
        /// <summary>
        /// Override of the prerender event.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreRender(EventArgs e)
        {
            // Before the page renders, the query folder and name are taken from the request and
            // checked against the user's allowed reports. Response.Redirect with one argument ends
            // the request, so base.OnPreRender is not reached after a redirect.
            string username = B1AuthenticationResultData.CurrentAuthenticationResultData.B1WebUserName;
            string queryName = Request.Params["name"];
            // A missing SYSLEV parameter is treated as "N".
            string systemQuery = Request.Params["SYSLEV"] == null ? "N" : Request.Params["SYSLEV"];

            lblTitle.Text = HttpUtility.HtmlEncode(queryName);
            string query = regex.Match(Request.Params["b1datauri"]).Groups["NameOfGroup"].Value;
            // if the user does not have permission to view a report, redirect to the access denied page
            Queries = (String[])Session["Queries"];
            Names = (String[])Session["Names"];
            if (!CheckUser(query, queryName))
               Response.Redirect("~/Denied.aspx");
            
            // check the license and see if the export type is enabled for the report
            if (!CheckLicense(query, systemQuery))
                 Response.Redirect("~/LicenseError.aspx");    
            
            base.OnPreRender(e);
        }



        /*
         * ************     REPORT FUNCTIONS        *************
         */
        public DataSet LoadReportDataSet(string type, bool refreshB1Data = false)
        {
            // Without a valid configuration, this shows an error and returns an empty DataSet.
            // Otherwise it adds each parameter to the b1datauri URI, binds B1ReportQuery, sets the
            // report instance and ReportPath, and returns the data parsed from XML.
            if (HasValidReportConfig)
            {
                string b1uri = Page.Request.QueryString["b1datauri"];
                string b1cachetime = Page.Request.QueryString["b1cachetime"];
                StringBuilder userParamXpath = new StringBuilder();
                var stopwatch = new Stopwatch();
                try
                {

                    stopwatch.Start();

                    foreach (ParamObject param in QueryParams)
                    {
                        if (param.Type == ParamType.XPATH)
                        {
                            // Each xpath parameter adds "Name='xpath';" to the profile string. For
                            // example, CardCode with xpath /user/card gives
                            // "CardCode='/user/card';".
                            userParamXpath.Append(param.ParamName + "='" + param.ParamXPath + "';");
                            // The name is searched anywhere in the URI, ignoring case. A
                            // "&[@Name]" placeholder is added only when the name does not already
                            // appear.
                            if (b1uri.IndexOf(param.ParamName, StringComparison.InvariantCultureIgnoreCase) < 0)
                                b1uri = b1uri + "&[@" + param.ParamName + "]";
                        }
                        if (param.Type == ParamType.CUSTOM)
                        {
                            CustomParamObject customparam = (CustomParamObject)param;

                            CustomParamValue paramvalue = null;
                            if (customparam.SavedValues.Count > 0)
                            {
                                // Uses the saved value for the current layout. When there is none,
                                // the default value is sent instead.
                                paramvalue = customparam.SavedValues.Find(x => x.LayoutCode == GetLayout.Code);
                            }

                            if (paramvalue != null)
                            {
                                // A value is added only when "&Name=" is not already present. It
                                // is URL-encoded, so for Region with value "North East" the URI
                                // gets "&Region=North+East".
                                if (b1uri.IndexOf("&" + param.ParamName + "=", StringComparison.InvariantCultureIgnoreCase) < 0)
                                    b1uri = b1uri + string.Format("&{0}={1}", customparam.ParamName, Server.UrlEncode(paramvalue.Value));
                            }
                            else
                            {
                                if (b1uri.IndexOf("&" + param.ParamName + "=", StringComparison.InvariantCultureIgnoreCase) < 0)
                                    b1uri = b1uri + string.Format("&{0}={1}", customparam.ParamName, Server.UrlEncode(customparam.DefaultValue));
                            }
                        }
                    }
                    // set the b1 data source
                    B1ReportQuery.URI = b1uri;
                    // With refreshB1Data set, the cache is bypassed because the duration is 0. A
                    // missing b1cachetime makes Convert.ToInt32 return 0.
                    B1ReportQuery.UseB1Cache = !refreshB1Data;
                    B1ReportQuery.CacheDurationInSeconds = (B1ReportQuery.UseB1Cache) ? Convert.ToInt32(b1cachetime) : 0;
                    B1ReportQuery.UserProfileXpathParameter = userParamXpath.ToString();
                    B1ReportQuery.DataBind();

                    if (refreshB1Data)
                    {
                        // A refresh then stores the new result, using b1cachetime or, when that is
                        // 0 or less, the current unit of work's default duration.
                        B1ReportQuery.CacheDurationInSeconds = Convert.ToInt32(b1cachetime); // force refresh on b1servers query caching.
                        if (B1ReportQuery.CacheDurationInSeconds <= 0)
                        {
                            B1ReportQuery.CacheDurationInSeconds = B1ClientRegistry.UOWManager.GetCurrentUOW(true).CacheDuration;
                        }
                        B1ReportQuery.CacheB1Data();
                    }

                    stopwatch.Stop();

                    string queryName = Request.Params["name"];

                    string digest = B1ReportQuery.B1Data.SchemaDigest;

                    string query = regex.Match(Request.Params["b1datauri"]).Groups["NameOfGroup"].Value;

                    // A schema digest gives the control a new report instance id and updated
                    // viewer settings. Without a digest, the instance is an empty string.
                    if (!string.IsNullOrEmpty(digest))
                    {
                        PageControl.ReportInstance = GenerateReportInstance(query, queryName, type, digest);
                        PageControl.UpdateViewerSettings();

                    }
                    else
                    {
                        PageControl.ReportInstance = "";

                    }


                    // For example, query "Sales/Top10" with type "Grid" gives SettingsDirectory +
                    // "/Sales/Top10/Grid".
                    ReportPath = GenerateQuerySettingsPath(B1ReportQuery.URI, type);
                    lblError.Text = "";
                    lblError.Visible = false;
                    errorPanel.Visible = false;

                    DataSet dataSetVariable = new DataSet();
                    XmlReader xReader = new XmlTextReader(new StringReader(B1ReportQuery.Data)) { XmlResolver = null };
                    dataSetVariable.ReadXml(xReader);
                    return dataSetVariable;


                }
                catch (Exception e)
                {
                    stopwatch.Stop();
                    // The inner exception's message is preferred because the data source wraps the
                    // underlying error.
                    string innerMessage = e.InnerException != null ? e.InnerException.Message : e.Message;
                    log.Error(innerMessage);
                    log.Error(String.Format("The {0} is executed {1} milliseconds.", B1ReportQuery.URI, stopwatch.Elapsed.Milliseconds));
                    string error = string.Empty;
                    // A friendly resource message is chosen only for out-of-memory errors, with a
                    // separate text when parameters exist. Every other error is rethrown with an
                    // empty message that wraps the original.
                    if (innerMessage.Contains("OutOfMemoryException"))
                    {
                        if (QueryParams.Count() == 0)
                        {
                            error = Portals.Shared.ReportEnabler.Resources.AppStrings.ResourceManager.GetString("ReportOutOfMemory");
                        }
                        else
                        {
                            error = Portals.Shared.ReportEnabler.Resources.AppStrings.ResourceManager.GetString("ReportWithParameterOutOfMemory");
                        }
                    }
                    throw new Exception(error, e);
                }
            }

            else
            {
                // A missing configuration query gives this fixed message instead of an exception.
                lblError.Text = "Configuration Query not found.  Please ensure your add on is running the latest version";
                lblError.Visible = true;
                errorPanel.Visible = true;
                return new DataSet();
            }
        }
        public Boolean isRealTime()
        {
            return Utils.TestForIntersection("RealTime", B1AuthenticationResultData.CurrentAuthenticationResultData.Roles);
        }
        public void BindControlData()
        {
            PageControl.BindLoadingLines(false);
        }

        public void SaveLayout()
        {
            PageControl.SaveLayout();
        }

        /// <summary>
        /// Return the number of rows in the data source.  Used
        /// to determine if user is in quick state.  ie dont try
        /// to pivot it.
        /// </summary>
        /// <returns></returns>
        public int GetDataSourceRowCount()
        {
            return PageControl.GetDataSourceRowCount();
        }

        /// <summary>
        /// Reads the query configuration for the current user. When it has no rows and the control
        /// already has a report instance, the user's old named layouts for this query and display
        /// type are found. Each one is posted back marked deleted, and the obsolete-layouts popup
        /// is shown.
        /// </summary>
        public DataSet LoadQueryConfigDataSet()
        {

            try
            {
                string username = B1AuthenticationResultData.CurrentAuthenticationResultData.B1WebUserName;
                // select the data
                B1QueryConfig.URI += String.Format("&AssignedUser={0}", username);
                B1QueryConfig.DataBind();

                B1NamedLayoutsAll.URI = String.Format("/query/_QPT_OBS_LAYOUTS.aspx?format=dataset&AssignedUser={0}&Query={1}&DisplayType={2}",
                                                                    username,
                                                                     Server.UrlEncode(Request.Params["name"]),
                                                                  Server.UrlEncode(ViewerControlType));
                DataSet query_config = new DataSet();
                query_config.ReadXml(new XmlTextReader(new StringReader(B1QueryConfig.Data)) { XmlResolver = null });
                if (query_config.Tables[0].Rows.Count == 0 && !string.IsNullOrEmpty(this.PageControl.ReportInstance))
                {
                    B1NamedLayoutsAll.DataBind();
                    DataSet oldlayouts = new DataSet();
                    oldlayouts.ReadXml(new XmlTextReader(new StringReader(B1NamedLayoutsAll.Data)) { XmlResolver = null });
                    if (oldlayouts.Tables[0].Rows.Count > 0)
                    {
                        ObsoletePopup.ShowOnPageLoad=true;
                        foreach (DataRow dataRow in oldlayouts.Tables[0].Rows)
                        {
                            string code = dataRow["Code"].ToString();
                            string name = dataRow["Name"].ToString();
                            string title = dataRow["U_zed_LayoutName"].ToString();
                            string viewtype = dataRow["U_zed_DisplayType"].ToString();
                            string reportinstance = dataRow["U_zed_ReportInstance"].ToString();
                            string query = dataRow["U_zed_Query"].ToString();
                            string layout = dataRow["U_zed_Layout"].ToString();
                            string isglobal = dataRow["U_zed_Global"].ToString();
                            string queryid = dataRow["U_zed_PortalQueryID"].ToString();

                            // Posts to the layout update URL. For example, prefix "ZEDS_" and code
                            // "12" give "/udt/ZEDS_NAMEDLAYOUTS/12.aspx". The "Y" argument is what
                            // marks the layout deleted.
                            BaseViewerControl.DoEnablerPost(this.PageControl.MarkOldLayoutsDeleted(code, name, title, layout, isglobal, reportinstance, "Y", query,queryid, viewtype),
                              string.Format(LAYOUT_UPDATE_URL, this.UdtLayoutPrefix, code));
                        }
                    }
                    
                    
                }
                // Reached only after the configuration parsed without error. The flag is stored in
                // Session for LoadReportDataSet to read.
                HasValidReportConfig = true;
                return query_config;
            }
            catch (Exception e)
            {
                // A missing configuration query is recognised by this text inside the inner
                // exception's message. It yields an empty DataSet and clears the flag. Any other
                // error is rethrown.
                if (e.InnerException != null && e.InnerException.Message.Contains("<message>Query [/_QPT_QUERY_CONFIG] not found."))
                {
                    DataSet empty = new DataSet();
                    HasValidReportConfig = false;
                    return empty;
                }
                throw e;
            }
        }
        
        public void DeleteAllLayouts()
        {
            // Runs the delete query bound to this data source, then redirects to the same URL so
            // the page reloads.
            B1DeleteAllLayoutsByQuery.DataBind();
            Response.Redirect(Request.Url.AbsoluteUri);
        }

        public IPortalConfig PortalConfig
        {
            get { return config; }
        }

        public bool HasValidReportConfig
        {
            // Kept in Session, so the last page to load a configuration sets it for the whole
            // session. Read it only after LoadQueryConfigDataSet has set it, because unboxing a
            // missing entry throws.
            get { return ((bool)Session["HasReportConfig"]); }
            set { Session["HasReportConfig"] = value; }
        }

        public ViewerSettings GetLayout
        {
            // The current layout settings come from the viewer control. Their Code selects which
            // saved parameter values apply.
            get { return PageControl.CurrentViewerSettings; }
        }

        public void ShowObsoleteLayoutPopup(bool visible)
        {
            this.ObsoletePopup.ShowOnPageLoad = visible;
        }

        public string QueryName
        {
            get
            {
                // Returns an empty string rather than null when the name parameter is missing.
                string queryName = Request.Params["name"];
                if (!string.IsNullOrEmpty(queryName))
                {
                    return queryName;
                }
                return string.Empty;
            }
        }
        public string QueryID
        {
            get
            {
                string query_id = Request.Params["QUERY"];
                if (!string.IsNullOrEmpty(query_id))
                {
                    return query_id;
                }
                return string.Empty;
            }
        }
        public string ViewerControlType
        {
            get
            {
                // "G", "P" and "C" map to Grid, Pivot and Chart, so "P" gives "Pivot". Any other
                // non-empty value is returned unchanged, and a missing parameter returns null.
                String displayType = Request.Params["TYPE"];
                if (!string.IsNullOrEmpty(displayType))
                {
                    if (displayType == PARM_GRID_TYPE)
                    {
                        displayType = VIEW_TYPE_GRID;
                    }
                    else if (displayType == PARM_PIVOT_TYPE)
                    {
                        displayType = VIEW_TYPE_PIVOT;
                    }
                    else if (displayType == PARM_CHART_TYPE)
                    {
                        displayType = VIEW_TYPE_CHART;
                    }
                }
                return displayType;
            }
        }

        /*
         * ************     PRIVATE FUNCTIONS        *************
         */

        // For retrieving from web.conf
        protected const string LAYOUT_UPDATE_URL = "/udt/{0}NAMEDLAYOUTS/{1}.aspx";

        public string UdtLayoutPrefix
        {
            get
            {
                // The UDT_PORTAL_START app setting wins when it is set. Otherwise the prefix is
                // "ZEDS_".
                string udtLayoutPrefix = ConfigurationManager.AppSettings["UDT_PORTAL_START"];
                if (!String.IsNullOrEmpty(udtLayoutPrefix))
                {
                    return udtLayoutPrefix;
                }
                else
                {
                    return LAYOUT_PREFIX;
                }
            }
        }


        private ParamType GetParamType(string paramType)
        {
            // The match is case-sensitive. Only "C" gives CUSTOM; "X", an empty string and every
            // other value give XPATH.
            switch (paramType)
            {
                case "X":
                    return ParamType.XPATH;
                case "C":
                    return ParamType.CUSTOM;
                default:
                    return ParamType.XPATH;
            }
        }


        private bool CheckLicense(string query, string systemQuery)
        {
            return true;
        }

        public string WebRoot
        {
            get
            {
                // Returns "" at the site root so callers can add paths such as "/x" without a
                // double slash. Under a virtual directory it returns a value such as "/portal".
                if (Request.ApplicationPath == "/")
                {
                    return "";
                }
                else
                {
                    return Request.ApplicationPath;
                }
            }
        }

        private string GenerateQuerySettingsPath(string b1URI, string viewType)
        {
            string query = regex.Match(b1URI).Groups["NameOfGroup"].Value;
            return Config.Instance.SettingsDirectory + "/" + query + "/" + viewType;
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of query, name, type and digest joined with no separator using
        /// MD5. The 16-byte result is returned as 32 lowercase hex characters. The same inputs
        /// always give the same id.
        /// </summary>
        public static string GenerateReportInstance(string query, string name, string type, string digest)
        {
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] bs = System.Text.Encoding.UTF8.GetBytes(query + name + type + digest);
            bs = md5.ComputeHash(bs);
            StringBuilder hex = new StringBuilder();
            foreach (byte b in bs)
            {
                hex.Append(b.ToString("x2").ToLower());
            }
            return hex.ToString();
        }

        private bool CheckUser(string query, string name)
        {

            //if user is super then go ahead and return true
            if (reportmenu.CurrentUserHasSuperRole())
                return true;

            // otherwise go through the loop and find the name/query combo
            if (Queries != null && Names != null)
            {

                // Names must have at least as many entries as Queries. Matches are exact and
                // case-sensitive. For example, with Queries [Sales, Stock] and Names [Top,
                // Levels], "Stock"/"Levels" passes at index 1, while "Stock"/"Top" fails.
                for (int i = 0; i <= Queries.Length - 1; i++)
                {
                    if (Queries[i] == query && Names[i] == name)
                        return true;
                }
                return false;
            }
            return false;

        }

        /// <summary>
        /// Console log method for errors.
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="label"></param>
        private void LogErrorMessage(Exception ex, string label)
        {
            // The full exception goes to the log. The page shows the label followed by the inner
            // message when there is one, otherwise the exception's own message.
            log.Error(ex);
            string errorMsg = ex.InnerException != null ? ex.InnerException.Message : ex.Message;
            queryError.Controls.Add(new LiteralControl(label + " " + errorMsg));
            queryError.Visible = true;
        }
    }


}
