using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web.UI;
using System.Xml;
using System.Xml.Serialization;
using B1ClientEnabler.Core;
using B1ClientEnabler.Core.Data;
using B1ClientEnabler.Core.UI;
using DevExpress.Web;
using log4net;
using Portals.Shared.Email;
using Portals.Shared.ReportEnabler.Configuration;
using Portals.Shared.ReportEnabler.Export;
using Portals.Shared.ReportEnabler.objects;
using Portals.Shared.Utility;
using welnoTra.BLL.Objects;
using ReportEmail = Portals.Shared.ReportEnabler.EmailReport;

namespace Portals.Shared.ReportEnabler
{
    /// <summary>
    /// Base of the report viewer controls (griditem.ascx, pivotitem.ascx). It keeps the report's
    /// named layouts: those read from the query configuration, the one in view, saving them to the
    /// layouts table ({UDT_PORTAL_START}NAMEDLAYOUTS, the settings as XML in U_zed_Layout), the
    /// default one (the menu's DefaultView, the "view" request value), and exports and e-mails the
    /// report. The layouts are kept in the session per report (QUERY, TYPE and name), since the
    /// viewer page reads them from the enabler on the first request only.
    /// </summary>
    public class BaseViewerControl : UserControl
    {
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private const string LAYOUT_INSERT_URL = "/udt/{0}NAMEDLAYOUTS.aspx";
        private const string LAYOUT_UPDATE_URL = "/udt/{0}NAMEDLAYOUTS/{1}.aspx";
        private const string MENU_UPDATE_URL = "/udt/{0}MENUMASTER/{1}.aspx";

        protected BaseReportPage baseReportPage;
        protected ReportExportUtility _exportUtility;

        /// <summary>Set while the columns are made when the report has a "Z_" document-link column.</summary>
        protected bool DocLink;

        /// <summary>The layout list's text while no named layout is in view.</summary>
        protected string LAYOUT_TEXT
        {
            get { return Resources.AppStrings.LblSavedLayouts; }
        }

        private string SessionKey
        {
            get { return "REPORTVIEWER_" + Context.Request.Params["QUERY"] + "_" + Context.Request.Params["TYPE"] + "_" + Context.Request.Params["name"]; }
        }

        /// <summary>The layout in view; a new, unnamed one until a layout is loaded.</summary>
        public ViewerSettings CurrentViewerSettings
        {
            get
            {
                var settings = Context.Session[SessionKey + "_CURRENT"] as ViewerSettings;
                if (settings == null)
                {
                    settings = new ViewerSettings { IsNew = true, ReportInstance = ReportInstance };
                    CurrentViewerSettings = settings;
                }
                return settings;
            }
            set { Context.Session[SessionKey + "_CURRENT"] = value; }
        }

        /// <summary>The report's named layouts, by layout name.</summary>
        public Dictionary<string, ViewerSettings> SavedViewerSettings
        {
            get
            {
                var saved = Context.Session[SessionKey + "_SAVED"] as Dictionary<string, ViewerSettings>;
                if (saved == null)
                {
                    saved = new Dictionary<string, ViewerSettings>();
                    Context.Session[SessionKey + "_SAVED"] = saved;
                }
                return saved;
            }
        }

        /// <summary>The report's instance (a hash of query, name, type and result schema); layouts carry it.</summary>
        public string ReportInstance
        {
            get { return Context.Session[SessionKey + "_INSTANCE"] as string ?? string.Empty; }
            set { Context.Session[SessionKey + "_INSTANCE"] = value; }
        }

        /// <summary>The rows of the report as last read from the enabler.</summary>
        public DataTable ReportDataTable { get; set; }

        public virtual void BindLoadingLines(bool refreshB1Data = false)
        {
        }

        public virtual int GetDataSourceRowCount()
        {
            return 0;
        }

        /// <summary>Takes the control's own state into CurrentViewerSettings (the pivot's layout).</summary>
        public virtual void SaveLayout()
        {
        }

        #region Layouts

        /// <summary>
        /// Reads the report's layouts from the query configuration's rows (the layouts table's
        /// columns) and puts the default one in view.
        /// </summary>
        public void LoadViewerSettings(DataTable layouts)
        {
            SavedViewerSettings.Clear();
            CurrentViewerSettings = null;
            if (layouts != null)
            {
                foreach (DataRow row in layouts.Rows)
                {
                    var settings = ReadSettings(row["U_zed_Layout"].ToString());
                    settings.Code = row["Code"].ToString();
                    settings.Name = row["Name"].ToString();
                    settings.LayoutName = row["U_zed_LayoutName"].ToString();
                    settings.IsGlobal = row["U_zed_Global"].ToString() == "Y";
                    settings.ReportInstance = row["U_zed_ReportInstance"].ToString();
                    settings.Type = row["U_zed_DisplayType"].ToString();
                    settings.B1Query = row["U_zed_Query"].ToString();
                    settings.PortalQueryID = row["U_zed_PortalQueryID"].ToString();
                    settings.IsNew = false;
                    SavedViewerSettings[settings.LayoutName] = settings;
                }
            }
            LoadDefault();
        }

        /// <summary>Marks the layout in view with the report instance just read.</summary>
        public void UpdateViewerSettings()
        {
            CurrentViewerSettings.ReportInstance = ReportInstance;
        }

        /// <summary>Puts the default layout (the "view" request value) in view, else a new one.</summary>
        public void LoadDefault()
        {
            string view = Request.Params["view"];
            if (!string.IsNullOrEmpty(view) && SavedViewerSettings.ContainsKey(view))
            {
                LoadLayout(view);
            }
            else
            {
                CurrentViewerSettings = null;
            }
        }

        public void LoadLayout(string layoutName)
        {
            ViewerSettings settings;
            if (SavedViewerSettings.TryGetValue(layoutName, out settings))
            {
                CurrentViewerSettings = settings;
            }
        }

        /// <summary>Marks the layout deleted in the layouts table and drops it from the list.</summary>
        public void DeleteLayout(string layoutName)
        {
            ViewerSettings settings;
            if (SavedViewerSettings.TryGetValue(layoutName, out settings))
            {
                if (!string.IsNullOrEmpty(settings.Code))
                {
                    DoEnablerPost(LayoutRecord(settings, "Y").GenerateUpdateXML(), string.Format(LAYOUT_UPDATE_URL, baseReportPage.UdtLayoutPrefix, settings.Code));
                }
                SavedViewerSettings.Remove(layoutName);
            }
        }

        /// <summary>The update of a layouts-table row, e.g. with deleted "Y" for a layout of an earlier report instance.</summary>
        public string MarkOldLayoutsDeleted(string code, string name, string layoutName, string layout, string global, string reportInstance,
            string deleted, string query, string portalQueryId, string displayType)
        {
            return LayoutRecord(code, name, layoutName, layout, global, reportInstance, deleted, query, portalQueryId, displayType).GenerateUpdateXML();
        }

        private static ZEDS_NAMEDLAYOUTS LayoutRecord(ViewerSettings settings, string deleted)
        {
            return LayoutRecord(settings.Code, settings.Name, settings.LayoutName, WriteSettings(settings), settings.IsGlobal ? "Y" : "N",
                settings.ReportInstance, deleted, settings.B1Query, settings.PortalQueryID, settings.Type);
        }

        private static ZEDS_NAMEDLAYOUTS LayoutRecord(string code, string name, string layoutName, string layout, string global, string reportInstance,
            string deleted, string query, string portalQueryId, string displayType)
        {
            return new ZEDS_NAMEDLAYOUTS
            {
                Code = code,
                Name = name,
                LayoutName = layoutName,
                Layout = layout,
                Global = global,
                AssignedUser = B1AuthenticationResultData.CurrentAuthenticationResultData.B1WebUserName,
                ReportInstance = reportInstance,
                Deleted = deleted,
                Query = query,
                PortalQueryID = portalQueryId,
                DisplayType = displayType
            };
        }

        /// <summary>
        /// The layout list (column LayoutName): the user's own layouts under the "my layouts" title,
        /// then the shared (global) ones under the "shared layouts" title.
        /// </summary>
        public DataTable GetLayoutsForReport()
        {
            var list = new DataTable();
            list.Columns.Add("LayoutName");
            var mine = SavedViewerSettings.Values.Where(x => !x.IsGlobal).Select(x => x.LayoutName).OrderBy(x => x).ToList();
            var shared = SavedViewerSettings.Values.Where(x => x.IsGlobal).Select(x => x.LayoutName).OrderBy(x => x).ToList();
            if (mine.Count > 0)
            {
                list.Rows.Add(baseReportPage.myLayouts);
                mine.ForEach(x => list.Rows.Add(x));
            }
            if (shared.Count > 0)
            {
                list.Rows.Add(baseReportPage.sharedLayouts);
                shared.ForEach(x => list.Rows.Add(x));
            }
            return list;
        }

        /// <summary>
        /// Writes the layout in view to the layouts table (an insert while it is new, which gives
        /// its code), keeps it in the list, and saves its custom parameter values under its code.
        /// </summary>
        public void SaveCurrentSettings()
        {
            ViewerSettings settings = CurrentViewerSettings;
            string previousCode = settings.Code;
            settings.ReportInstance = ReportInstance;
            settings.Type = baseReportPage.ViewerControlType;
            settings.B1Query = baseReportPage.QueryName;
            settings.PortalQueryID = baseReportPage.QueryID;
            ZEDS_NAMEDLAYOUTS record = LayoutRecord(settings, "N");
            if (settings.IsNew || string.IsNullOrEmpty(settings.Code))
            {
                XmlNode reply = DoEnablerPost(record.GenerateInsertXML(), string.Format(LAYOUT_INSERT_URL, baseReportPage.UdtLayoutPrefix));
                settings.Code = settings.Name = reply.SelectSingleNode("descendant-or-self::key").InnerText;
            }
            else
            {
                DoEnablerPost(record.GenerateUpdateXML(), string.Format(LAYOUT_UPDATE_URL, baseReportPage.UdtLayoutPrefix, settings.Code));
            }
            settings.IsNew = false;
            SavedViewerSettings[settings.LayoutName] = settings;

            foreach (CustomParamObject param in baseReportPage.QueryParams.FindAll(x => x.Type == ParamType.CUSTOM).Cast<CustomParamObject>().Where(x => x.SaveValues))
            {
                foreach (CustomParamValue value in param.SavedValues.Where(x => string.IsNullOrEmpty(x.LayoutCode) || x.LayoutCode == previousCode))
                {
                    value.LayoutCode = settings.Code;
                    param.Save(value);
                }
            }
        }

        /// <summary>Makes the named layout the report's default: the menu entry's DefaultView.</summary>
        public void SaveDefaultSettings(string layoutName)
        {
            var menu = new ZEDS_MENUMASTER { Code = Request.Params["menuid"], DefaultView = layoutName };
            DoEnablerPost(menu.GenerateUpdateXML(), string.Format(MENU_UPDATE_URL, baseReportPage.UdtLayoutPrefix, menu.Code));
        }

        /// <summary>
        /// Gives the layout about to be saved under a new name the custom parameter values of the
        /// layout in view (as new values, which take the new layout's code when it is saved).
        /// </summary>
        public void CopyCustomParameters()
        {
            string code = CurrentViewerSettings.Code;
            foreach (CustomParamObject param in baseReportPage.QueryParams.FindAll(x => x.Type == ParamType.CUSTOM).Cast<CustomParamObject>())
            {
                foreach (CustomParamValue value in param.SavedValues.Where(x => x.LayoutCode == code).ToList())
                {
                    param.SavedValues.Add(new CustomParamValue
                    {
                        AssignedUser = value.AssignedUser,
                        ParamName = value.ParamName,
                        PortalQueryID = value.PortalQueryID,
                        Value = value.Value
                    });
                }
            }
        }

        /// <summary>Builds the custom parameter fields (the control's CustomParams) for the layout in view.</summary>
        public void AddCustomParamFields()
        {
            var customParams = FindCustomParams(this);
            if (customParams != null)
            {
                customParams.AddCustomParamFieldsToPanel();
            }
        }

        private static widgets.CustomParams FindCustomParams(Control parent)
        {
            foreach (Control control in parent.Controls)
            {
                var found = control as widgets.CustomParams ?? FindCustomParams(control);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        private static string WriteSettings(ViewerSettings settings)
        {
            var writer = new StringWriter();
            new XmlSerializer(typeof(ViewerSettings)).Serialize(writer, settings);
            return writer.ToString();
        }

        private static ViewerSettings ReadSettings(string layout)
        {
            if (string.IsNullOrEmpty(layout))
            {
                return new ViewerSettings();
            }
            return (ViewerSettings)new XmlSerializer(typeof(ViewerSettings)).Deserialize(new StringReader(layout));
        }

        #endregion

        #region Enabler

        /// <summary>Posts a UDT entry to the enabler (URI relative to its host) and returns the reply's payload.</summary>
        public static XmlNode DoEnablerPost(string xml, string uri)
        {
            var dataSource = new B1DataSource();
            string host = dataSource.GetUOW().Host;
            dataSource.Data = xml;
            B1Data reply = dataSource.Update(host + uri);
            if (reply.Status != B1Status.OK)
            {
                throw new B1ClientEnablerException(reply.ErrorXML);
            }
            return reply.Payload;
        }

        #endregion

        #region Export and e-mail

        /// <summary>Sends the report, in the given export type, as a file (saveAs: as a download).</summary>
        protected void Export(string exportAs, bool saveAs, Control exportControl)
        {
            WriteFile(_exportUtility.ExportReport(baseReportPage.QueryName, exportControl, baseReportPage.ViewerControlType, exportAs), saveAs);
        }

        /// <summary>Sends the report's rows as read (ReportDataTable), not as the pivot groups them.</summary>
        protected void ExportRaw(string exportAs, bool saveAs, Control exportControl)
        {
            var grid = new ASPxGridView { ID = exportControl.ID + "Raw", DataSource = ReportDataTable };
            var exporter = new ASPxGridViewExporter { ID = grid.ID + "Exporter", GridViewID = grid.ID };
            exportControl.Parent.Controls.Add(grid);
            exportControl.Parent.Controls.Add(exporter);
            grid.DataBind();
            WriteFile(_exportUtility.ExportReport(baseReportPage.QueryName, exporter, BaseReportPage.VIEW_TYPE_GRID, exportAs), saveAs);
        }

        private void WriteFile(FileDataResult file, bool saveAs)
        {
            Response.Clear();
            Response.ContentType = file.ContentType;
            Response.AddHeader("Content-Disposition", (saveAs ? "attachment" : "inline") + "; filename=\"" + file.Filename + "\"");
            Response.BinaryWrite(file.Data);
            Response.End();
        }

        /// <summary>E-mails the report, exported in the type the e-mail form names, to the recipients chosen there.</summary>
        protected void EmailReport(object sender, EventArgs e, Control exportControl)
        {
            var email = (ReportEmail)sender;
            if (!email.IsValid())
            {
                email.Show(true);
                return;
            }
            FileDataResult file = _exportUtility.ExportReport(baseReportPage.QueryName, exportControl, baseReportPage.ViewerControlType, email.SelectedAttachmentType);
            file.Filename = email.AttachmentName;
            new DocumentEmailHelper(BaseReportPage.config, BaseReportPage.UOW).SendDocumentEmail(email.GetData(), file);
            email.Show(false);
            email.ShowMessage(Resources.AppStrings.ResourceManager.GetString("LblEmailReportSent"), true);
        }

        #endregion

        /// <summary>An amount in the currency's format, e.g. "€1,234.50".</summary>
        protected string FormatCurrency(decimal value, Currency currency)
        {
            return string.Format(CurrencyFormatString(currency), value);
        }

        /// <summary>The configured CurrencyFormat with the currency's symbol for its "$", as a format item: "{0:"€"##,#.00}".</summary>
        protected string CurrencyFormatString(Currency currency)
        {
            return "{0:" + Config.Instance.CurrencyFormat.Replace("$", "\"" + currency.CurrencySymbol + "\"") + "}";
        }
    }
}
