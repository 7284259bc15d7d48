/*
 * Builds a MetadataConfig XML selection for one company on an eight-tab ASP.NET page. For each
 * kind of object (post-transaction script, config records, custom queries, stored procedures and
 * views, UDTs, UDFs, UDOs) it fetches a source list through EnablerInterfaceUtility. The user
 * copies checked rows into a target DataTable kept in ViewState under a "GV...Targetdata" key.
 * Each Bind* method stores its target table and rebinds its repeater, and each add handler first
 * calls it with no argument to create the empty schema. GetXMLFromTables reads every target table
 * back into one document for display, download or MetaDataGenerationOperation, while the LoadGrid*
 * methods rebuild the tables from an uploaded file. Adding UDOs pulls in their UDTs, and adding
 * UDTs pulls in their UDFs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.Xml;
using B1ServerEnabler.Util;
using B1X.Lib;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using B1ServerEnabler.Config;
using B1ServerEnabler;
using B1ServerEnabler.Metadatainstaller;
namespace B1ServerWeb
{
    public partial class MetaDataGeneration : System.Web.UI.Page
    {
        /// <summary>
        /// Rows per page in the config-record source grid; BindUDTRecordsSource gives it to
        /// PagedDataSource.PageSize, so 85 records make three pages (40, 40, 5).
        /// </summary>
        const int defaultPageSize = 40;
        /// <summary>
        /// Initial setup runs only on the first GET; later requests rely on ViewState for the
        /// target tables and the dropdown contents.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // Any change to the file input calls the client-side UploadFile function, which
                // must exist in the page markup.
                FileUpload1.Attributes["onchange"] = "UploadFile(this)";
                // Opens the custom query tab (view index 2) as the starting tab.
                TabChange(Tab3, 2);
                try
                {
                    LoadCompanyDropDownList();
                    MemoryStream stream = new MemoryStream();
                    string sampleText = "This is a String that needs to beconvert in stream";
                    byte[] bytes = System.Text.Encoding.UTF8.GetBytes(sampleText);
                    stream.Write(bytes, 0, bytes.Length);
                    stream.Position = 0;
                    #region "TEST"
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        String line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            Console.WriteLine(line);
                        }
                    }
                    #endregion
                }
                catch (Exception ex)
                {
                    // Message and stack trace both go to the label, and saving is turned off
                    // because the page could not be set up.
                    lblmessage.Text= "Page_Load Error: "+Environment.NewLine+ex.Message + Environment.NewLine +ex.StackTrace ;
                    btnSave.Enabled = false;
                   
                }
            }
            // Runs on every request, postbacks included, so the hidden field always holds the text
            // of the company selected when the request began.
            hidPreviousCompanyName.Value = ddlCompany.SelectedItem.Text;
        }

        #region Common methods
        /// <summary>
        /// The tab button and the view index have to match (Tab1 to 0 through Tab8 to 7).
        /// CheckTabStatus runs first and resets every tab's class, then the clicked tab gets
        /// "Clicked", which replaces any "Completed" state it had.
        /// </summary>
        public void TabChange(Button tab, int index)
        {
            // Must come before the CssClass assignment below; CheckTabStatus overwrites all eight
            // classes.
            CheckTabStatus();
            tab.CssClass = "Clicked";
            MainView.ActiveViewIndex = index;
            LoadSourceRecords();
        }

        /// <summary>
        /// Tab1 through Tab7 are marked "Completed" when their target data is non-empty (script
        /// text for Tab1, target repeater items for the rest) and "Initial" otherwise. Tab8, the
        /// XML preview, is never marked completed.
        /// </summary>
        public void CheckTabStatus()
        {
            Tab1.CssClass = "Initial";
            Tab2.CssClass = "Initial";
            Tab3.CssClass = "Initial";
            Tab4.CssClass = "Initial";
            Tab5.CssClass = "Initial";
            Tab6.CssClass = "Initial";
            Tab7.CssClass = "Initial";
            Tab8.CssClass = "Initial";
            if (!string.IsNullOrEmpty(txtPostTrxNotScript.Text))
            {
                Tab1.CssClass = "Completed";
            }
            else
            {
                Tab1.CssClass = "Initial";
            }
            // These checks count repeater items, so they reflect the last DataBind of each target
            // repeater, not the ViewState table itself.
            if (GVConfigTarget.Items.Count > 0)
            {
                Tab2.CssClass = "Completed";
            }
            else
            {
                Tab2.CssClass = "Initial";
            }
            if (GVQueryTarget.Items.Count > 0)
            {
                Tab3.CssClass = "Completed";
            }
            else
            {
                Tab3.CssClass = "Initial";
            }
            if (GVSPViewTarget.Items.Count > 0)
            {
                Tab4.CssClass = "Completed";
            }
            else
            {
                Tab4.CssClass = "Initial";
            }
            if (GVUDFTarget.Items.Count > 0)
            {
                Tab5.CssClass = "Completed";
            }
            else
            {
                Tab5.CssClass = "Initial";
            }
            if (GVUDTTarget.Items.Count > 0)
            {
                Tab6.CssClass = "Completed";
            }
            else
            {
                Tab6.CssClass = "Initial";
            }
            if (GVUDOTarget.Items.Count > 0)
            {
                Tab7.CssClass = "Completed";
            }
            else
            {
                Tab7.CssClass = "Initial";
            }
        }

        /// <summary>
        /// Refreshes the source list for whichever view is active. Views 0 (script) and 7 (XML
        /// preview) have no server-side source, so nothing is loaded for them.
        /// </summary>
        public void LoadSourceRecords()
        {
            if (MainView.ActiveViewIndex == 1)
            {
                LoadUDTForConfig();
            }
            else if (MainView.ActiveViewIndex == 2)
            {
                LoadCategoryDropDownList();
            }
            else if (MainView.ActiveViewIndex == 3)
            {
                LoadSPView();
            }
            else if (MainView.ActiveViewIndex == 4)
            {
                LoadddlUDTUDF();
            }
            else if (MainView.ActiveViewIndex == 5)
            {
                LoadUDT();
            }
            else if (MainView.ActiveViewIndex == 6)
            {
                LoadUDO();
            }
        }
        #endregion

        #region Tile1 Post Transaction Notice
        protected void Tab1_Click(object sender, EventArgs e)
        {
            TabChange(Tab1, 0);
        }
        #endregion

        #region Tile3 Custom Queries and Query Category

        protected void Tab3_Click(object sender, EventArgs e)
        {
            TabChange(Tab3, 2);
        }

        protected void ddlCategory_SelectedIndexChanged(object sender, EventArgs e)
        {
            LoadQueryGrid();
        }

        /// <summary>
        /// Builds the request path from the company and category, for example
        /// "/Co/queries/Cat.aspx", or "/Co/queries.aspx" when no category is selected. Without a
        /// company the leading segment is dropped.
        /// </summary>
        private void LoadQueryGrid()
        {
            DataSet ds = EnablerInterfaceUtility.DoEnablerGetForDataSet((ddlCompany.SelectedValue == string.Empty ? string.Empty : "/" + ddlCompany.SelectedValue) + "/queries" + (string.IsNullOrEmpty(ddlCategory.SelectedValue) == true ? ".aspx" : "/" + ddlCategory.SelectedValue + ".aspx"));
            DataTable dt = ds.Tables[0];
            // When the response has no Category column, one is added with the selected category as
            // its default, so each row carries the category the target rows are keyed on.
            if (dt.Columns.Contains("Category") == false)
            {
                DataColumn dc = new DataColumn("Category", typeof(string));
                dc.DefaultValue = ddlCategory.SelectedValue;
                dt.Columns.Add(dc);
            }
            DataView dv = new DataView(dt);
            // The grid is bound to a view sorted by QName; the table itself stays in response
            // order.
            dv.Sort = "QName";
            GVQuerySource.DataSource = dv;
            GVQuerySource.DataBind();
            btnQueryAdd.Visible = dv.Count > 0 ? true : false;
        }

        /// <summary>
        /// Refills the category list for the current company and resets the query area. The grid is
        /// cleared and the add button hidden, so queries only show up after a category has been
        /// picked.
        /// </summary>
        private void LoadCategoryDropDownList()
        {
            DataSet ds = EnablerInterfaceUtility.DoEnablerGetForDataSet((ddlCompany.SelectedValue == string.Empty ? string.Empty : "/" + ddlCompany.SelectedValue) + "/queries/categories.aspx");
            DataView dv = new DataView(ds.Tables[0]);
            dv.Sort = "CategoryName";
            // The list is bound to the DataSet, not to the sorted DataView built above.
            ddlCategory.DataSource = ds;
            ddlCategory.DataValueField = "CategoryName";
            ddlCategory.DataTextField = "CategoryName";
            ddlCategory.DataBind();
            // The placeholder sits at index 0 with value "0" and is selected after each reload.
            ddlCategory.Items.Insert(0, new ListItem("Select Category", "0"));
            ddlCategory.SelectedIndex = 0;
            GVQuerySource.DataSource = null;
            GVQuerySource.DataBind();
            btnQueryAdd.Visible = false;
        }

        /// <summary>
        /// Copies each checked source query into the target table kept in ViewState. A query is
        /// skipped when a row with the same QName and category is already there, but its checkboxes
        /// are still cleared.
        /// </summary>
        protected void btnQueryAdd_Click(object sender, EventArgs e)
        {
            // First use creates the empty target schema, so the cast below always has a table.
            if (ViewState["GVQueryTargetdata"] == null)
            {
                BindQuery();
            }
            DataTable dt = (DataTable)ViewState["GVQueryTargetdata"];
            for (int i = 0; i < GVQuerySource.Items.Count; i++)
            {
                if (((CheckBox)GVQuerySource.Items[i].FindControl("SelectCheckbox")).Checked)
                {
                    string queryName = ((Literal)GVQuerySource.Items[i].FindControl("litQName")).Text;
                    // Dedup key is QName plus the currently selected category, so one query name
                    // can appear once per category.
                    var queryCount = dt.Select().Where(row => row["QName"].ToString() == queryName && row["Category"].ToString() == ddlCategory.SelectedValue).Count();
                    if (queryCount <= 0)
                    {
                        DataRow dr = dt.NewRow();
                        dr["Category"] = ddlCategory.SelectedValue;
                        dr["QName"] = queryName;
                        // AlertQuery and SampleQuery are string columns, so these booleans are
                        // stored as "True"/"False"; GetXMLFromTables turns them back with
                        // Convert.ToBoolean.
                        dr["AlertQuery"] = ((CheckBox)GVQuerySource.Items[i].FindControl("chkAlertQuery")).Checked;
                        dr["SampleQuery"] = ((CheckBox)GVQuerySource.Items[i].FindControl("chkSampleQuery")).Checked;
                        dr["RemoveOnly"] = ((CheckBox)GVQuerySource.Items[i].FindControl("chkRemoveOnly")).Checked;
                        dt.Rows.Add(dr);
                    }
                    ((CheckBox)GVQuerySource.Items[i].FindControl("SelectCheckbox")).Checked = false;
                    ((CheckBox)GVQuerySource.Items[i].FindControl("chkAlertQuery")).Checked = false;
                    ((CheckBox)GVQuerySource.Items[i].FindControl("chkSampleQuery")).Checked = false;
                    ((CheckBox)GVQuerySource.Items[i].FindControl("chkRemoveOnly")).Checked = false;
                }
            }
            BindQuery(dt);
        }

        /// <summary>
        /// Called with no argument, it creates the empty target schema. Either way it stores the
        /// table in ViewState, rebinds the target repeater and clears the four "all" header
        /// checkboxes of the source grid.
        /// </summary>
        private void BindQuery(DataTable dt = null)
        {
            if (dt == null)
            {
                dt = new DataTable();
                dt.Columns.Add(new DataColumn("Category", typeof(string)));
                dt.Columns.Add(new DataColumn("QName", typeof(string)));
                dt.Columns.Add(new DataColumn("AlertQuery", typeof(string)));
                dt.Columns.Add(new DataColumn("SampleQuery", typeof(string)));
                dt.Columns.Add(new DataColumn("RemoveOnly", typeof(bool)));
            }
            ViewState["GVQueryTargetdata"] = dt;
            GVQueryTarget.DataSource = dt;
            GVQueryTarget.DataBind();
            chkGVQuerySourceSelectAll.Checked = false;
            chkGVQuerySourceSampleQueryAll.Checked = false;
            chkGVQuerySourceRemoveOnlyAll.Checked = false;
            chkGVQuerySourceAlertQueryAll.Checked = false;
        }
        /// <summary>
        /// CommandArgument carries the index of the row in the target repeater. Because the
        /// repeater is bound straight to the table, that index is also the DataTable row index.
        /// </summary>
        protected void GVQueryTarget_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            if (e.CommandName == "ItemDelete")
            {
                int i = -1;
                int.TryParse(e.CommandArgument.ToString(), out i);
                DataTable dt = (DataTable)ViewState["GVQueryTargetdata"];
                dt.Rows.RemoveAt(i);
                BindQuery(dt);
            }
        }
        #endregion

        #region Tile4 Custom Views and SPs

        /// <summary>
        /// After the tab switch, the SP/View mode handler runs again so the controls match the
        /// current dropdown value.
        /// </summary>
        protected void Tab4_Click(object sender, EventArgs e)
        {
            TabChange(Tab4, 3);
            SPView_SelectedIndexChanged();
        }
        protected void ddlSPView_SelectedIndexChanged(object sender, EventArgs e)
        {
            SPView_SelectedIndexChanged();
        }

        /// <summary>
        /// Shows the input that fits the chosen mode. "CSP" and "CV" show a text box for a
        /// hand-written procedure or view, an empty value hides the add button, and any other value
        /// ("SP" or "V") loads the server object list. Every control is hidden first so only one
        /// mode's controls stay visible.
        /// </summary>
        public void SPView_SelectedIndexChanged()
        {
            txtCustomView.Visible = false;
            txtCustomSP.Visible = false;
            GVSPViewSource.Visible = false;
            lblCustomView.Visible = false;
            lblCustomSP.Visible = false;
            btnAddSPView.Visible = true;
            if (ddlSPView.SelectedValue == "CSP")
            {
                lblCustomSP.Visible = true;
                txtCustomSP.Visible = true;
            }
            else if (ddlSPView.SelectedValue == "CV")
            {
                lblCustomView.Visible = true;
                txtCustomView.Visible = true;
            }
            else if (ddlSPView.SelectedValue == "")
            {
                GVSPViewSource.Visible = false;
                btnAddSPView.Visible = false;
            }
            else
            {
                LoadSPView();
                GVSPViewSource.Visible = true;
            }
        }

        /// <summary>
        /// Loads objects only for the "SP" and "V" modes; custom and empty modes keep the grid as
        /// it was.
        /// </summary>
        private void LoadSPView()
        {
            if (ddlSPView.SelectedValue == "SP" || ddlSPView.SelectedValue == "V")
            {
                string companyname = ddlCompany.SelectedValue == string.Empty ? string.Empty : "/" + ddlCompany.SelectedValue;
                // The name filter is URL-encoded so it stays a single query-string value; "a b&c"
                // is sent as "a%20b%26c".
                string objectLike = Uri.EscapeDataString(txtObjectLike.Text.Trim());
                var result = EnablerInterfaceUtility.DoEnablerGetForPayloadXElement(companyname + @"/scripts/objectslist.aspx?objecttype=" + ddlSPView.SelectedValue + @"&ObjectNameSubstring=" + objectLike)
                .Element("Objects").Elements("object").Select(row => new { Name = row.Element("Name").Value, Definition = row.Element("Definition").Value, Type = row.Element("Type").Value }
                ).ToList();
                GVSPViewSource.DataSource = result;
                GVSPViewSource.DataBind();
                btnAddSPView.Visible = result.Count > 0 ? true : false;
            }
        }

        /// <summary>
        /// Three paths. In custom procedure or custom view mode, one row is added with the fixed
        /// name "CustomSP" or "CustomView" and the text box as its definition, with no duplicate
        /// check, so each click appends another row. Otherwise each checked listed object is added
        /// once, keyed by Name alone.
        /// </summary>
        protected void btnAddSPView_Click(object sender, EventArgs e)
        {
            if (ViewState["GVSPViewTargetdata"] == null)
            {
                BindSPorView();
            }
            DataTable dt = (DataTable)ViewState["GVSPViewTargetdata"];
            if (ddlSPView.SelectedValue == "CSP" && !string.IsNullOrEmpty(txtCustomSP.Text))
            {
                DataRow dr = dt.NewRow();
                dr["Name"] = "CustomSP";
                dr["Type"] = "SP";
                dr["Definition"] = txtCustomSP.Text;
                dt.Rows.Add(dr);
            }
            else if (ddlSPView.SelectedValue == "CV" && !string.IsNullOrEmpty(txtCustomView.Text))
            {
                DataRow dr = dt.NewRow();
                dr["Name"] = "CustomView";
                dr["Type"] = "V";
                dr["Definition"] = txtCustomView.Text;
                dt.Rows.Add(dr);
            }
            else
            {
                for (int i = 0; i < GVSPViewSource.Items.Count; i++)
                {
                    if (((CheckBox)GVSPViewSource.Items[i].FindControl("SelectCheckbox")).Checked)
                    {
                        string name = ((Literal)GVSPViewSource.Items[i].FindControl("lblName")).Text;
                        var sPorViewCount = dt.Select().Where(row => row["Name"].ToString() == name).Count();
                        if (sPorViewCount <= 0)
                        {
                            string definition = ((HiddenField)GVSPViewSource.Items[i].FindControl("hidDefinition")).Value;
                            string type = ((HiddenField)GVSPViewSource.Items[i].FindControl("hidType")).Value;
                            DataRow dr = dt.NewRow();
                            dr["Name"] = name;
                            // A type reported as "View" is saved as "V", the same code the custom
                            // view branch uses; other types are kept as given.
                            dr["Type"] = type == "View" ? "V" : type;
                            dr["Definition"] = definition;
                            dt.Rows.Add(dr);
                        }
                        ((CheckBox)GVSPViewSource.Items[i].FindControl("SelectCheckbox")).Checked = false;
                    }
                }
            }
            BindSPorView(dt);
        }
        protected void GVSPViewTarget_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            if (e.CommandName == "ItemDelete")
            {
                int i = -1;
                int.TryParse(e.CommandArgument.ToString(), out i);
                DataTable dt = (DataTable)ViewState["GVSPViewTargetdata"];
                dt.Rows.RemoveAt(i);
                BindSPorView(dt);
            }
        }
        /// <summary>
        /// With no argument it creates the empty Name/Type/Definition schema. It then stores the
        /// table in ViewState, rebinds the target repeater and clears the source "select all" box.
        /// </summary>
        private void BindSPorView(DataTable dt = null)
        {
            if (dt == null)
            {
                dt = new DataTable();
                dt.Columns.Add(new DataColumn("Name", typeof(string)));
                dt.Columns.Add(new DataColumn("Type", typeof(string)));
                dt.Columns.Add(new DataColumn("Definition", typeof(string)));
            }
            ViewState["GVSPViewTargetdata"] = dt;
            GVSPViewTarget.DataSource = dt;
            GVSPViewTarget.DataBind();
            chkGVSPViewSourceSelectAll.Checked = false;
        }

        /// <summary>
        /// Reloads the object list with the current filter text; only has an effect in "SP" or "V"
        /// mode.
        /// </summary>
        protected void btnSearchObject_Click(object sender, EventArgs e)
        {
            LoadSPView();
            chkGVSPViewSourceSelectAll.Checked = false;
        }
        #endregion

        #region Tile6 UDT

        protected void Tab6_Click(object sender, EventArgs e)
        {
            TabChange(Tab6, 5);
        }

        /// <summary>
        /// Lists the company's UDTs that have a table name. The add button shows when there is at
        /// least one row, and the empty label shows when there are none.
        /// </summary>
        private void LoadUDT()
        {
            var udts = EnablerInterfaceUtility.DoEnablerGetForPayloadXElement((ddlCompany.SelectedValue == string.Empty ? string.Empty : "/" + ddlCompany.SelectedValue) + @"/udt.aspx").Element("UDTList").Elements("UDT").Where(row => !string.IsNullOrEmpty(row.Element("TableName").Value))
                .Select(row => new { Description = row.Element("Description").Value, TableName = row.Element("TableName").Value }
                ).ToList();
            GVUDTSource.DataSource = udts;
            GVUDTSource.DataBind();
            btnAddUDT.Visible = udts.Count() > 0 ? true : false;
            lblUDTEmpty.Visible = udts.Count() <= 0 ? true : false;
        }

        /// <summary>
        /// Adds each checked UDT once, keyed by UDTName. Its fields are then pulled into the UDF
        /// target even when the table was already present; AddUTFBasedonUDT does its own dedup.
        /// </summary>
        protected void btnAddUDT_Click(object sender, EventArgs e)
        {
            if (ViewState["GVUDTTargetdata"] == null)
            {
                BindUDT();
            }
            DataTable dt = (DataTable)ViewState["GVUDTTargetdata"];
            for (int i = 0; i < GVUDTSource.Items.Count; i++)
            {
                if (((CheckBox)GVUDTSource.Items[i].FindControl("SelectCheckbox")).Checked)
                {
                    string udtName = ((Literal)GVUDTSource.Items[i].FindControl("lblName")).Text;
                    var udtCount = dt.Select().Where(row => row["UDTName"].ToString() == udtName).Count();
                    if (udtCount <= 0)
                    {
                        DataRow dr = dt.NewRow();
                        dr["UDTName"] = udtName;
                        dr["Description"] = ((Literal)GVUDTSource.Items[i].FindControl("lblDescription")).Text;
                        dt.Rows.Add(dr);
                    }
                    AddUTFBasedonUDT(udtName);
                    ((CheckBox)GVUDTSource.Items[i].FindControl("SelectCheckbox")).Checked = false;
                }
            }
            BindUDT(dt);
        }

        /// <summary>
        /// Besides storing the table and rebinding, this switches to the UDT tab (view 5) and
        /// reloads the UDT source list. Callers working in other tabs, such as the UDO add handler,
        /// have to switch back afterwards.
        /// </summary>
        private void BindUDT(DataTable dt = null)
        {
            if (dt == null)
            {
                dt = new DataTable();
                dt.Columns.Add(new DataColumn("UDTName", typeof(string)));
                dt.Columns.Add(new DataColumn("Description", typeof(string)));
            }
            ViewState["GVUDTTargetdata"] = dt;
            GVUDTTarget.DataSource = dt;
            GVUDTTarget.DataBind();
            chkGVUDTSourceSelectCheckboxAll.Checked = false;
            TabChange(Tab6, 5);
        }
        /// <summary>
        /// The UDT name is read before RemoveAt, because the UDF rows belonging to that table are
        /// removed first, keyed by that name.
        /// </summary>
        protected void GVUDTTarget_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            if (e.CommandName == "ItemDelete")
            {
                int i = -1;
                int.TryParse(e.CommandArgument.ToString(), out i);
                DataTable dt = (DataTable)ViewState["GVUDTTargetdata"];
                DeleteUTFBasedonUDT(dt.Rows[i]["UDTName"].ToString());
                dt.Rows.RemoveAt(i);
                BindUDT(dt);
            }
        }
        /// <summary>
        /// Fetches the UDT to UDO usage list once and turns it into a DataTable by a JSON round
        /// trip, so DataTable.Select can filter it by UDOName. For each UDO name, every table it
        /// uses is added to the UDT target if missing, and that table's fields are added to the UDF
        /// target.
        /// </summary>
        private void AddUDTforUDO(List<string> udoList)
        {
            DataTable udoUdtdt = JsonConvert.DeserializeObject<DataTable>(JsonConvert.SerializeObject(EnablerInterfaceUtility.DoEnablerGetForPayloadXElement((ddlCompany.SelectedValue == string.Empty ? string.Empty : "/" + ddlCompany.SelectedValue) + @"/udoudt.aspx").Element("udts").Elements("udt")
           .Select(row => new { Description = row.Element("Descr").Value, UDTName = row.Element("TableName").Value, UDOName = row.Element("UsedInObj").Value }).ToList()));
            if (ViewState["GVUDTTargetdata"] == null)
            {
                BindUDT();
            }
            DataTable dt = (DataTable)ViewState["GVUDTTargetdata"];
            foreach (string udo in udoList)
            {
                // The filter is a DataTable expression built from the name in single quotes, for
                // example UDOName='ABC'.
                if (udoUdtdt.Select("UDOName='" + udo + "'").Count() > 0)
                {
                    DataRow[] udtRows = udoUdtdt.Select("UDOName='" + udo + "'");
                    for (int i = 0; i < udtRows.Length; i++)
                    {
                        DataRow udtRow = udtRows[i];
                        var udtCount = dt.Select().Where(row => row["UDTName"].ToString() == udtRow["UDTName"].ToString()).Count();
                        if (udtCount <= 0)
                        {
                            DataRow dr = dt.NewRow();
                            dr["UDTName"] = udtRow["UDTName"].ToString();
                            dr["Description"] = udtRow["Description"].ToString();
                            dt.Rows.Add(dr);
                        }
                        AddUTFBasedonUDT(udtRow["UDTName"].ToString());
                    }
                }
            }
            // BindUDT also switches the view to the UDT tab.
            BindUDT(dt);
        }
        #endregion

        #region Tile5 UDF

        protected void Tab5_Click(object sender, EventArgs e)
        {
            TabChange(Tab5, 4);
        }

        /// <summary>
        /// Fills the UDF table dropdown. UDT entries come first, sorted by description, with "@"
        /// put before the table name so the value matches the udfmeta path form. A "Select UDT"
        /// placeholder comes first and a "--- Native Tables ---" separator follows the UDTs. Both
        /// use value "0", then the native tables are appended.
        /// </summary>
        private void LoadddlUDTUDF()
        {
            var udts = EnablerInterfaceUtility.DoEnablerGetForPayloadXElement((ddlCompany.SelectedValue == string.Empty ? string.Empty : "/" + ddlCompany.SelectedValue) + @"/udt.aspx").Element("UDTList").Elements("UDT").Where(row => !string.IsNullOrEmpty(row.Element("TableName").Value))
                .Select(row => new { Description = row.Element("Description").Value, TableName = "@" + row.Element("TableName").Value }
                ).ToList();
            ddlUDTUDF.DataSource = udts.OrderBy(i => i.Description);
            ddlUDTUDF.DataBind();
            ddlUDTUDF.Items.Insert(0, new ListItem("Select UDT", "0"));
            ddlUDTUDF.Items.Insert(ddlUDTUDF.Items.Count, new ListItem("--- Native Tables ---", "0"));
            AddNativeTables(ddlUDTUDF);
            ddlUDTUDF.SelectedIndex = 0;
        }

        /// <summary>
        /// Appends only those NativeTables enum members that the server reports as having UDFs.
        /// Each item's text is the member's description attribute and its value is the member name;
        /// the list is sorted by description.
        /// </summary>
        private void AddNativeTables(DropDownList list)
        {
            var tables = JsonConvert.DeserializeObject<DataTable>(GetTablesNamesHasUDF());
            Dictionary<string, string> nLTables = new Dictionary<string, string>();
            foreach (Enum nLTable in Enum.GetValues(typeof(NativeTables)))
            {
                var desc = EnumExtensions.GetDescriptionAttribute(nLTable);
                // The column check guards Select. An empty server list deserialises to a DataTable
                // with no columns, and filtering on a missing column throws instead of returning
                // no rows.
                if (tables.Columns.Contains("TableName") && tables.Select("TableName='" + nLTable.ToString() + "'").Count() > 0)
                {
                    nLTables.Add(nLTable.ToString(), desc);
                }
            }
            foreach (var row in nLTables.OrderBy(i => i.Value))
            {
                list.Items.Insert(list.Items.Count, new ListItem(row.Value.ToString(), row.Key));
            }
        }


        /// <summary>
        /// Returns the company's tables that have UDFs as a JSON array of objects with a single
        /// TableName property, ready for the DataTable deserialisation in AddNativeTables.
        /// </summary>
        public string GetTablesNamesHasUDF()
        {
            var tablelist = EnablerInterfaceUtility.DoEnablerGetForPayloadXElement((ddlCompany.SelectedValue == string.Empty ? string.Empty : "/" + ddlCompany.SelectedValue) + @"/udftables.aspx").Element("UDFTableList").Elements("UDFTable").Select(row => new { TableName = row.Element("TableName").Value }
                    ).ToList();
            return JsonConvert.SerializeObject(tablelist);
        }
        /// <summary>
        /// Loads UDFs for a typed table name. Names containing '/', '\', '?', '#' or '%' are
        /// refused and the grid is cleared, because those characters would change the request path
        /// or query.
        /// </summary>
        protected void btnLoadTableUdfs_Click(object sender, EventArgs e)
        {
            string tableName = tbTableName.Text;
            if (tableName.IndexOfAny(new[] { '/', '\\', '?', '#', '%' }) >= 0)
            {
                GVUDFSource.DataSource = null;
                GVUDFSource.DataBind();
                btnAddUDF.Visible = false;
                return;
            }
            var udfs = EnablerInterfaceUtility.DoEnablerGetForPayloadXElement((ddlCompany.SelectedValue == string.Empty ? string.Empty : "/" + ddlCompany.SelectedValue) + @"/udfmeta/" + tableName + ".aspx").Element("ArrayOfUDFMeta").Elements("UDFMeta").Where(row => !string.IsNullOrEmpty(row.Element("B1TableName").Value))
                  .Select(row => new { TableName = ddlUDTUDF.SelectedItem.Text, B1TableName = row.Element("B1TableName").Value, FieldName = row.Element("FieldName").Value, Description = row.Element("Description").Value }
                  ).ToList();
            GVUDFSource.DataSource = udfs;
            GVUDFSource.DataBind();
            btnAddUDF.Visible = udfs.Count() > 0 ? true : false;
        }
        protected void ddlUDTUDF_SelectedIndexChanged(object sender, EventArgs e)
        {
            LoadUDF();
        }

        private void LoadUDF()
        {
            var udfs = EnablerInterfaceUtility.DoEnablerGetForPayloadXElement((ddlCompany.SelectedValue == string.Empty ? string.Empty : "/" + ddlCompany.SelectedValue) + @"/udfmeta/" + ddlUDTUDF.SelectedValue + ".aspx").Element("ArrayOfUDFMeta").Elements("UDFMeta").Where(row => !string.IsNullOrEmpty(row.Element("B1TableName").Value))
                  .Select(row => new { TableName = ddlUDTUDF.SelectedItem.Text, B1TableName = row.Element("B1TableName").Value, FieldName = row.Element("FieldName").Value, Description = row.Element("Description") != null ? row.Element("Description").Value : row.Element("FieldName").Value }
                  ).ToList();
            GVUDFSource.DataSource = udfs;
            GVUDFSource.DataBind();
            btnAddUDF.Visible = udfs.Count() > 0 ? true : false;
            lblUDFEmpty.Visible = udfs.Count() <= 0 ? true : false;
        }
        /// <summary>
        /// With no argument it creates the UDF target schema. It then stores the table, rebinds the
        /// target repeater and clears both header checkboxes of the source grid.
        /// </summary>
        private void BindUDF(DataTable dt = null)
        {
            if (dt == null)
            {
                dt = new DataTable();
                dt.Columns.Add(new DataColumn("TableName", typeof(string)));
                dt.Columns.Add(new DataColumn("B1TableName", typeof(string)));
                dt.Columns.Add(new DataColumn("FieldName", typeof(string)));
                dt.Columns.Add(new DataColumn("Description", typeof(string)));
                dt.Columns.Add(new DataColumn("RemoveOnly", typeof(bool)));
            }
            ViewState["GVUDFTargetdata"] = dt;
            GVUDFTarget.DataSource = dt;
            GVUDFTarget.DataBind();
            chkGVUDFSourceSelectCheckboxAll.Checked = false;
            chkGVUDFSourceRemoveOnlyAll.Checked = false;
        }

        /// <summary>
        /// Adds each checked field once, keyed by B1TableName plus FieldName. The RemoveOnly
        /// checkbox is cleared on every source row, checked or not.
        /// </summary>
        protected void btnAddUDF_Click(object sender, EventArgs e)
        {
            if (ViewState["GVUDFTargetdata"] == null)
            {
                BindUDF();
            }
            DataTable dt = (DataTable)ViewState["GVUDFTargetdata"];
            for (int i = 0; i < GVUDFSource.Items.Count; i++)
            {
                if (((CheckBox)GVUDFSource.Items[i].FindControl("SelectCheckbox")).Checked)
                {
                    string b1TableName = ((Literal)GVUDFSource.Items[i].FindControl("lblB1TableName")).Text;
                    string fieldName = ((Literal)GVUDFSource.Items[i].FindControl("litFieldName")).Text;
                    var udfCount = dt.Select().Where(row => row["B1TableName"].ToString() == b1TableName && row["FieldName"].ToString() == fieldName).Count();
                    if (udfCount <= 0)
                    {
                        DataRow dr = dt.NewRow();
                        dr["TableName"] = ((HiddenField)GVUDFSource.Items[i].FindControl("hidTableName")).Value;
                        dr["B1TableName"] = b1TableName;
                        dr["FieldName"] = fieldName;
                        dr["Description"] = ((HiddenField)GVUDFSource.Items[i].FindControl("hidDescription")).Value;
                        dr["RemoveOnly"] = ((CheckBox)GVUDFSource.Items[i].FindControl("RemoveOnly")).Checked;
                        dt.Rows.Add(dr);
                    }
                    ((CheckBox)GVUDFSource.Items[i].FindControl("SelectCheckbox")).Checked = false;
                }
                ((CheckBox)GVUDFSource.Items[i].FindControl("RemoveOnly")).Checked = false;
            }
            BindUDF(dt);
        }

        /// <summary>
        /// Returns the Description of the UDT whose TableName equals the argument exactly, so the
        /// name must be given without "@". Returns an empty string when nothing matches or when the
        /// request or parse throws.
        /// </summary>
        private string GetUDTTableName(string udtName)
        {
            try
            {
                var udt = EnablerInterfaceUtility.DoEnablerGetForPayloadXElement((ddlCompany.SelectedValue == string.Empty ? string.Empty : "/" + ddlCompany.SelectedValue) + @"/udt.aspx").Element("UDTList").Elements("UDT").Where(row => !string.IsNullOrEmpty(row.Element("TableName").Value) && row.Element("TableName").Value == udtName)
                    .Select(row => new { Description = row.Element("Description").Value, TableName = "@" + row.Element("TableName").Value }
                    ).ToList();
                if (udt.Count > 0)
                {
                    return udt[0].Description;
                }
                return string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }
        private void AddUTFBasedonUDT(string udtName)
        {
            string tableName = GetUDTTableName(udtName);
            var udfs = EnablerInterfaceUtility.DoEnablerGetForPayloadXElement((ddlCompany.SelectedValue == string.Empty ? string.Empty : "/" + ddlCompany.SelectedValue) + @"/udfmeta/@" + udtName.TrimStart('@') + ".aspx").Element("ArrayOfUDFMeta").Elements("UDFMeta").Where(row => !string.IsNullOrEmpty(row.Element("B1TableName").Value))
                  .Select(row => new { TableName = tableName, B1TableName = row.Element("B1TableName").Value, FieldName = row.Element("FieldName").Value, Description = row.Element("Description") != null ? row.Element("Description").Value : row.Element("FieldName").Value }
                  ).ToList();
            if (ViewState["GVUDFTargetdata"] == null)
            {
                BindUDF();
            }
            DataTable dt = (DataTable)ViewState["GVUDFTargetdata"];
            foreach (var udf in udfs)
            {
                // Same dedup key as the manual add (B1TableName plus FieldName), so fields chosen
                // by hand earlier are not duplicated.
                var udfCount = dt.Select().Where(i => i["B1TableName"].ToString() == udf.B1TableName && i["FieldName"].ToString() == udf.FieldName).Count();
                if (udfCount <= 0)
                {
                    DataRow dr = dt.NewRow();
                    dr["TableName"] = udf.TableName;
                    dr["B1TableName"] = udf.B1TableName;
                    dr["FieldName"] = udf.FieldName;
                    dr["Description"] = udf.Description;
                    dr["RemoveOnly"] = false;
                    dt.Rows.Add(dr);
                }
            }
            BindUDF(dt);
        }

        /// <summary>
        /// Removes every UDF target row whose B1TableName equals "@" plus the UDT name, with any
        /// leading "@" normalised the same way as AddUTFBasedonUDT.
        /// </summary>
        private void DeleteUTFBasedonUDT(string udtName)
        {
            if (ViewState["GVUDFTargetdata"] == null)
            {
                BindUDF();
            }
            DataTable dt = (DataTable)ViewState["GVUDFTargetdata"];
            // Select returns an array, so deleting rows while looping over it does not disturb the
            // iteration.
            var udfs = dt.Select("B1TableName='@" + udtName.TrimStart('@') + "'");
            foreach (DataRow udfRow in udfs)
            {
                udfRow.Delete();
                // AcceptChanges removes each deleted row from the collection right away, so the
                // repeater's row indices stay equal to table indices for the ItemDelete handler.
                dt.AcceptChanges();
            }
            BindUDF(dt);
        }

        protected void GVUDFTarget_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            if (e.CommandName == "ItemDelete")
            {
                int i = -1;
                int.TryParse(e.CommandArgument.ToString(), out i);
                DataTable dt = (DataTable)ViewState["GVUDFTargetdata"];
                dt.Rows.RemoveAt(i);
                BindUDF(dt);
            }
        }
        #endregion

        #region Tile2 Configuration Records

        /// <summary>
        /// Clears the config record source grid and its page number, so records from an earlier UDT
        /// are not shown until one is chosen again.
        /// </summary>
        protected void Tab2_Click(object sender, EventArgs e)
        {
            TabChange(Tab2, 1);
            ViewState["PageNumber"] = null;
            BindUDTRecordsSource(new DataTable());
        }

        protected void tbUdtName_SelectedIndexChanged1(object sender, EventArgs e)
        {
            LoadUDTRecords();
        }
        /// <summary>
        /// Fills the config UDT dropdown with table names and a "Select UDT" placeholder of value
        /// "0" at index 0.
        /// </summary>
        public void LoadUDTForConfig()
        {
            var udts = EnablerInterfaceUtility.DoEnablerGetForPayloadXElement((ddlCompany.SelectedValue == string.Empty ? string.Empty : "/" + ddlCompany.SelectedValue) + @"/udt.aspx").Element("UDTList").Elements("UDT").Where(row => !string.IsNullOrEmpty(row.Element("TableName").Value))
                .Select(row => new { Description = row.Element("Description").Value, TableName = row.Element("TableName").Value }
                ).ToList();
            tbUdtName.DataSource = udts;
            tbUdtName.DataBind();
            tbUdtName.Items.Insert(0, new ListItem("Select UDT", "0"));
            tbUdtName.SelectedIndex = 0;
        }

        /// <summary>
        /// Fetches all records of the selected UDT, for example "/Co/udt/ABC.aspx", and reads the
        /// "UDTdata" payload as a list of Code/Name entries. The list is kept in ViewState as a
        /// DataTable so pager clicks can rebind without another request, and the pager restarts at
        /// the first page.
        /// </summary>
        private void LoadUDTRecords()
        {
            string CompanyName = ddlCompany.SelectedValue == string.Empty ? string.Empty : "/" + ddlCompany.SelectedValue;
            string UDTName = tbUdtName.SelectedValue == string.Empty ? string.Empty : tbUdtName.SelectedValue;
            XmlDocument xmlResponse = EnablerInterfaceUtility.DoEnablerGet(string.Format(CompanyName + @"/udt/{0}.aspx", UDTName));
            bool hasPayload;

            // GetPayLoadFromXmlDocument takes out the named payload from the response, and
            // FormatXml's output is reparsed as an XElement whose UDTEntry children become
            // anonymous rows.
            var result = XElement.Parse(EnablerInterfaceUtility.FormatXml(EnablerInterfaceUtility.GetPayLoadFromXmlDocument("UDTdata", xmlResponse, out hasPayload)))
            .Elements("UDTEntry").Select(row => new { Name = row.Element("Name").Value, Code = row.Element("Code").Value }).ToList();

            ViewState["PageNumber"] = null;
            // The JSON round trip turns the anonymous list into a DataTable with Name and Code
            // columns that ViewState can hold.
            ViewState["GVConfigSource"] = JsonConvert.DeserializeObject<DataTable>(JsonConvert.SerializeObject(result));

            BindUDTRecordsSource((DataTable)ViewState["GVConfigSource"]);
            btnAdd.Visible = result.Count() > 0 ? true : false;
            lblConfigRecEmpty.Visible = result.Count() <= 0 ? true : false;
        }
        /// <summary>
        /// Shows one page of the given table and builds the pager tiles. PageNumber in ViewState
        /// holds the one-based page picked in the pager; when it is absent the first page is shown.
        /// With more than five pages the tiles are First, Previous, a "..." jump back, a block of
        /// five page numbers, a "..." jump forward, Next and Last. For example, 12 pages with page
        /// 7 current give 1, 6, 5, 6 to 10, 11, 8, 12.
        /// </summary>
        private void BindUDTRecordsSource(DataTable dt)
        {
            PagedDataSource objpds = new PagedDataSource();
            DataView dv = new DataView(dt);
            objpds.DataSource = dv;
            objpds.AllowPaging = true;
            objpds.PageSize = defaultPageSize;
            int currentpageindex = 1;
            if (ViewState["PageNumber"] == null)
            {
                ViewState["PageNumber"] = 0;
            }
            else
            {
                currentpageindex = Convert.ToInt32(ViewState["PageNumber"]);
            }
            // PagedDataSource counts pages from zero, so page 1 becomes index 0.
            objpds.CurrentPageIndex = currentpageindex - 1;

            if (objpds.PageCount > 1)
            {
                GVConfigSourcePage.Visible = true;
                ArrayList pagelist = new ArrayList();
                DataTable pageDT = null;
                if (objpds.PageCount > 5)
                {
                    pageDT = CreatePageTable(1, "First", 0, pageDT);
                    if (currentpageindex > 1)
                    {
                        pageDT = CreatePageTable(currentpageindex - 1, "Previous", 0, pageDT);
                    }
                    // The backward jump only appears from page 6 onward and targets the page just
                    // before the current block: for page 7 the block starts at 6, so the tile
                    // points to 5.
                    if (currentpageindex > 5)
                    {
                        pageDT = CreatePageTable(PageStartAndEnd(currentpageindex) - 1, "...", 0, pageDT);
                    }
                    for (int i = PageStartAndEnd(currentpageindex); i <= PageStartAndEnd(currentpageindex, false); i++)
                    {
                        // Caps the last block at the real page count: with 12 pages and page 11
                        // current the block is 11 to 15, but only 11 and 12 are shown.
                        if (i <= objpds.PageCount)
                        {
                            pageDT = CreatePageTable(i, Convert.ToString(i), currentpageindex, pageDT);
                        }
                    }
                    if (PageStartAndEnd(currentpageindex, false) < objpds.PageCount)
                    {
                        pageDT = CreatePageTable(PageStartAndEnd(currentpageindex, false) + 1, "...", 0, pageDT);
                    }
                    if (currentpageindex < objpds.PageCount)
                    {
                        pageDT = CreatePageTable(currentpageindex + 1, "Next", 0, pageDT);
                    }
                    pageDT = CreatePageTable(objpds.PageCount, "Last", 0, pageDT);
                }
                else
                {
                    for (int i = 1; i <= objpds.PageCount; i++)
                    {
                        pageDT = CreatePageTable(i, Convert.ToString(i), currentpageindex, pageDT);
                    }
                }
                GVConfigSourcePage.DataSource = pageDT;
                GVConfigSourcePage.DataBind();
            }
            else
            {
                GVConfigSourcePage.Visible = false;
            }
            GVConfigSource.DataSource = objpds;
            GVConfigSource.DataBind();
        }
        /// <summary>
        /// Returns the first or last page number of the five-page block holding currentPage. For 7:
        /// 7/5 is 1 and 7%5 is 2, so the block is 6 to 10. For 5: 5/5 is 1, but the remainder is 0,
        /// so the block index drops to 0 and the block is 1 to 5.
        /// </summary>
        private int PageStartAndEnd(int currentPage, bool start = true)
        {
            int totalGroupCount = currentPage / 5;
            if (currentPage % 5 == 0)
            {
                totalGroupCount = totalGroupCount - 1;
            }
            if (start)
            {
                return (totalGroupCount * 5) + 1;
            }
            else
            {
                return (totalGroupCount + 1) * 5;
            }
        }
        /// <summary>
        /// Appends one pager tile and returns the table, creating it on the first call when dt is
        /// null. Only the tile whose page number equals currentPageNumber gets "SelectedTile";
        /// navigation tiles pass 0, which never matches a page number.
        /// </summary>
        private DataTable CreatePageTable(int pageNumber, string displayName, int currentPageNumber, DataTable dt = null)
        {
            if (dt == null)
            {
                dt = new DataTable();
                dt.Columns.Add("PageNumber", typeof(int));
                dt.Columns.Add("DisplayName", typeof(string));
                dt.Columns.Add("ClassName", typeof(string));
            }
            DataRow dr = dt.NewRow();
            dr["PageNumber"] = pageNumber;
            dr["DisplayName"] = displayName;
            dr["ClassName"] = pageNumber == currentPageNumber ? "SelectedTile" : "ActiveTile";
            dt.Rows.Add(dr);
            dt.AcceptChanges();
            return dt;
        }
        /// <summary>
        /// The command argument is the tile's page number. The stored source table is rebound, so
        /// paging needs no new request.
        /// </summary>
        protected void GVConfigSourcePage_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            ViewState["PageNumber"] = Convert.ToInt32(e.CommandArgument);
            BindUDTRecordsSource((DataTable)ViewState["GVConfigSource"]);
        }
        /// <summary>
        /// With no argument it creates the config target schema (UDTName, Code, Name, OverWrite).
        /// It stores the table, rebinds the target repeater and clears both header checkboxes.
        /// </summary>
        private void BindUDTRecords(DataTable dt = null)
        {
            if (dt == null)
            {
                dt = new DataTable();
                dt.Columns.Add(new DataColumn("UDTName", typeof(string)));
                dt.Columns.Add(new DataColumn("Code", typeof(string)));
                dt.Columns.Add(new DataColumn("Name", typeof(string)));
                dt.Columns.Add(new DataColumn("OverWrite", typeof(bool)));
            }
            ViewState["GVConfigTargetdata"] = dt;
            GVConfigTarget.DataSource = dt;
            GVConfigTarget.DataBind();
            chkGVConfigSourceOverWriteAll.Checked = false;
            chkGVConfigSourceSelectCheckboxAll.Checked = false;
        }

        /// <summary>
        /// Adds checked records from the page currently shown, keyed by Code plus the selected UDT,
        /// so the same code can be chosen from different tables. Only rows on the visible page can
        /// be picked at once. The overwrite checkbox is cleared on every source row.
        /// </summary>
        protected void btnAdd_Click(object sender, EventArgs e)
        {
            if (ViewState["GVConfigTargetdata"] == null)
            {
                BindUDTRecords();
            }
            DataTable dt = (DataTable)ViewState["GVConfigTargetdata"];
            for (int i = 0; i < GVConfigSource.Items.Count; i++)
            {
                if (((CheckBox)GVConfigSource.Items[i].FindControl("SelectCheckbox")).Checked)
                {
                    string code = ((Literal)GVConfigSource.Items[i].FindControl("lblCode")).Text;
                    var recordCount = dt.Select().Where(row => row["Code"].ToString() == code && row["UDTName"].ToString() == tbUdtName.SelectedValue).Count();
                    if (recordCount <= 0)
                    {
                        DataRow dr = dt.NewRow();
                        dr["UDTName"] = tbUdtName.SelectedValue;
                        dr["Code"] = code;
                        dr["Name"] = ((Literal)GVConfigSource.Items[i].FindControl("lblName")).Text;
                        dr["OverWrite"] = ((CheckBox)GVConfigSource.Items[i].FindControl("chkOverWrite")).Checked;
                        dt.Rows.Add(dr);
                    }
                    ((CheckBox)GVConfigSource.Items[i].FindControl("SelectCheckbox")).Checked = false;
                }
                ((CheckBox)GVConfigSource.Items[i].FindControl("chkOverWrite")).Checked = false;
            }
            BindUDTRecords(dt);
        }

        protected void GVConfigTarget_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            if (e.CommandName == "ItemDelete")
            {
                int i = -1;
                int.TryParse(e.CommandArgument.ToString(), out i);
                DataTable dt = (DataTable)ViewState["GVConfigTargetdata"];
                dt.Rows.RemoveAt(i);
                BindUDTRecords(dt);
            }
        }
        #endregion

        #region Tile7 UDO

        protected void Tab7_Click(object sender, EventArgs e)
        {
            TabChange(Tab7, 6);
        }

        /// <summary>
        /// Lists the company's UDOs by Code and Name; the add button shows only when the list is
        /// non-empty.
        /// </summary>
        public void LoadUDO()
        {
            var udos = EnablerInterfaceUtility.DoEnablerGetForPayloadXElement((ddlCompany.SelectedValue == string.Empty ? string.Empty : "/" + ddlCompany.SelectedValue) + @"/udo.aspx").Element("UDOList").Elements("UDO")
                .Select(row => new { Code = row.Element("Code").Value, Name = row.Element("Name").Value }
                ).ToList();
            GVUDOSource.DataSource = udos;
            GVUDOSource.DataBind();
            btnAddUDO.Visible = udos.Count() > 0 ? true : false;
        }

        private void BindUDO(DataTable dt = null)
        {
            if (dt == null)
            {
                dt = new DataTable();
                dt.Columns.Add(new DataColumn("UDOName", typeof(string)));
                dt.Columns.Add(new DataColumn("Description", typeof(string)));
            }
            ViewState["GVUDOTargetdata"] = dt;
            GVUDOTarget.DataSource = dt;
            GVUDOTarget.DataBind();
            chkGVUDOSourceSelectCheckboxAll.Checked = false;
        }

        /// <summary>
        /// Adds each checked UDO once, keyed by name, and collects only the newly added names.
        /// Those go to AddUDTforUDO, which pulls in their UDTs and fields. BindUDT inside that call
        /// switches to the UDT tab, so TabChange at the end brings the user back to the UDO tab.
        /// </summary>
        protected void btnAddUDO_Click(object sender, EventArgs e)
        {
            if (ViewState["GVUDOTargetdata"] == null)
            {
                BindUDO();
            }
            DataTable dt = (DataTable)ViewState["GVUDOTargetdata"];
            List<string> udoList = new List<string>();
            for (int i = 0; i < GVUDOSource.Items.Count; i++)
            {
                if (((CheckBox)GVUDOSource.Items[i].FindControl("SelectCheckbox")).Checked)
                {
                    string name = ((Literal)GVUDOSource.Items[i].FindControl("lblName")).Text;
                    var UDOCount = dt.Select().Where(row => row["UDOName"].ToString() == name).Count();
                    if (UDOCount <= 0)
                    {
                        DataRow dr = dt.NewRow();
                        dr["UDOName"] = name;
                        dr["Description"] = ((Literal)GVUDOSource.Items[i].FindControl("lblDescription")).Text;
                        dt.Rows.Add(dr);
                        udoList.Add(name);
                    }
                    ((CheckBox)GVUDOSource.Items[i].FindControl("SelectCheckbox")).Checked = false;
                }
            }
            // The UDO target is stored before the cascade, so AddUDTforUDO's own rebinding does
            // not overwrite it.
            BindUDO(dt);
            if (udoList.Count > 0)
            {
                AddUDTforUDO(udoList);
            }
            TabChange(Tab7, 6);
        }
        /// <summary>
        /// Removes only the UDO row; tables and fields it pulled in stay in their target lists.
        /// </summary>
        protected void GVUDOTarget_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            if (e.CommandName == "ItemDelete")
            {
                int i = -1;
                int.TryParse(e.CommandArgument.ToString(), out i);
                DataTable dt = (DataTable)ViewState["GVUDOTargetdata"];
                dt.Rows.RemoveAt(i);
                BindUDO(dt);
            }
        }
        #endregion

        #region Common method

        /// <summary>
        /// Adds one list item per configured company, with the company name as both text and value.
        /// </summary>
        private void LoadCompanyDropDownList()
        {
            foreach (CompanyConnectionInfo co in B1EnablerConfigManager.EnablerConfig.CompanyList)
            {
                ddlCompany.Items.Add(new ListItem(co.Name, co.Name));
            }
        }

        /// <summary>
        /// Switching company reloads every source list for the new company. Calling each Bind* with
        /// no argument replaces every target table with an empty one, so all selections made for
        /// the previous company are dropped. The page then returns to the query tab.
        /// </summary>
        protected void ddlCompany_SelectedIndexChanged(object sender, EventArgs e)
        {
            txtPostTrxNotScript.Text = "";
            txtDisplayXML.Text = "";
            LoadUDTForConfig();
            LoadCategoryDropDownList();
            LoadSPView();
            LoadddlUDTUDF();
            LoadUDT();
            LoadUDO();
            LoadUDF();
            LoadUDTRecords();
            // Clearing the mode selection before SPView_SelectedIndexChanged sets the SP/View
            // controls to whatever mode the dropdown now shows.
            ddlSPView.SelectedIndex = -1;
            SPView_SelectedIndexChanged();
            BindQuery();
            BindSPorView();
            BindUDT();
            BindUDF();
            BindUDTRecords();
            BindUDO();
            LoadSourceRecords();
            CheckTabStatus();
            TabChange(Tab3, 2);
        }

        /// <summary>
        /// Builds the XML from the current target tables and shows it in indented form.
        /// </summary>
        protected void Tab8_Click(object sender, EventArgs e)
        {
            TabChange(Tab8, 7);
            string xmlData = GetXMLFromTables();
            txtDisplayXML.Text = formatXMl(null,xmlData);
        }
        /// <summary>
        /// Builds the selection XML and hands it, with the selected company, to
        /// MetaDataGenerationOperation, which creates the installer file and writes it to the
        /// response as an attachment. Any exception's message is shown in the label.
        /// </summary>
        protected void btnsave_Click(object sender, EventArgs e)
        {
            #region "methods"
            try
            {
                string companyname = ddlCompany.SelectedValue;
                string dataXml = GetXMLFromTables();
                lblmessage.Text = "dataXml";
                MetaDataGenerationOperation metaDataOperation = new MetaDataGenerationOperation(companyname, null);
                
                metaDataOperation.GenerateMetaDataInstallerFile(dataXml, false);
                metaDataOperation.WriteFileAttachmentToResponse(Response);
                lblmessage.Text= "Success";
            }
            catch (Exception ex)
            {
                lblmessage.Text = ex.Message;
            }
            #endregion

        }

        /// <summary>
        /// Serialises all target tables from ViewState into one MetadataConfig document.
        /// PostTransactionNotice is written only when the script box has text; each other section
        /// element is always written, empty when its table was never created. Only the columns the
        /// loaders read back are written: config record names, UDF table names and descriptions,
        /// and UDT and UDO descriptions are left out.
        /// </summary>
        private string GetXMLFromTables()
        {
            XmlDocument doc = new XmlDocument();
            XmlNode docNode = doc.CreateElement("MetadataConfig");
            doc.AppendChild(docNode);

            // PostTransactionNotice
            if (!string.IsNullOrEmpty(txtPostTrxNotScript.Text))
            {
                XmlNode postTrxNode = doc.CreateElement("PostTransactionNotice");
                docNode.AppendChild(postTrxNode);
                XmlNode postTrxScript = doc.CreateElement("SQLScript");
                postTrxNode.AppendChild(postTrxScript);
                postTrxScript.InnerText = txtPostTrxNotScript.Text;
            }

            // ConfigRecords
            XmlNode configRecordsNode = doc.CreateElement("ConfigRecs");
            docNode.AppendChild(configRecordsNode);
            DataTable configDT = (DataTable)ViewState["GVConfigTargetdata"];
            if (configDT != null)
            {
                // Records are grouped under one ConfigTable per distinct UDTName, for example
                // <ConfigTable name="ABC"><Record Code="01" overwrite="Y"/></ConfigTable>.
                foreach (string tableName in configDT.AsEnumerable().Select(r => r.Field<string>("UDTName")).ToList().Distinct())
                {
                    XmlNode configTableNode = doc.CreateElement("ConfigTable");
                    configRecordsNode.AppendChild(configTableNode);
                    XmlAttribute attrName = doc.CreateAttribute("name");
                    attrName.Value = tableName;
                    configTableNode.Attributes.Append(attrName);

                    foreach (DataRow dr in configDT.Select().Where(i => i["UDTName"].ToString() == tableName))
                    {
                        XmlNode recordNode = doc.CreateElement("Record");
                        configTableNode.AppendChild(recordNode);
                        XmlAttribute attrCode = doc.CreateAttribute("Code");
                        attrCode.Value = dr["Code"].ToString();
                        recordNode.Attributes.Append(attrCode);
                        // OverWrite may hold a bool from the add handler or the file loader;
                        // ToString gives "True"/"False" in both cases, which Convert.ToBoolean
                        // accepts.
                        bool isOverwrite = Convert.ToBoolean(dr["OverWrite"].ToString());
                        // The attribute is written only for true records, so its value is always
                        // "Y"; LoadGridConfigRecs reads a missing attribute as false.
                        if (isOverwrite)
                        {
                            XmlAttribute attrOverWrite = doc.CreateAttribute("overwrite");
                            attrOverWrite.Value = isOverwrite == true ? "Y" : "N";
                            recordNode.Attributes.Append(attrOverWrite);
                        }
                    }
                }
            }

            // CustomQueries and QueryCategory
            XmlNode customQueryNode = doc.CreateElement("CustomQryAndCats");
            docNode.AppendChild(customQueryNode);
            DataTable queryCatDT = (DataTable)ViewState["GVQueryTargetdata"];
            if (queryCatDT != null)
            {
                foreach (DataRow item in queryCatDT.Rows)
                {
                    XmlNode rowNode = doc.CreateElement("row");
                    customQueryNode.AppendChild(rowNode);
                    XmlNode catName = doc.CreateElement("CatName");
                    rowNode.AppendChild(catName);
                    catName.InnerText = item["Category"].ToString();
                    XmlNode QName = doc.CreateElement("QName");
                    rowNode.AppendChild(QName);
                    QName.InnerText = item["QName"].ToString();
                    XmlNode AlertQuery = doc.CreateElement("AlertQuery");
                    rowNode.AppendChild(AlertQuery);
                    // Alert and sample flags are written as "yes"/"no" while RemoveOnly is written
                    // as "Y"/"N"; LoadGridCustomQueryCats accepts both forms for the first two but
                    // only "Y" for RemoveOnly.
                    bool isAleartQuery = Convert.ToBoolean(item["AlertQuery"].ToString());
                    AlertQuery.InnerText = isAleartQuery == true ? "yes" : "no";
                    XmlNode SampleQuery = doc.CreateElement("SampleQuery");
                    rowNode.AppendChild(SampleQuery);
                    bool isSampleQuery = Convert.ToBoolean(item["SampleQuery"].ToString());
                    SampleQuery.InnerText = isSampleQuery == true ? "yes" : "no";
                    XmlNode RemoveOnly = doc.CreateElement("RemoveOnly");
                    rowNode.AppendChild(RemoveOnly);
                    bool isRemoveOnly = Convert.ToBoolean(item["RemoveOnly"].ToString());
                    RemoveOnly.InnerText = isRemoveOnly == true ? "Y" : "N";
                }
            }

            //SQL scripts
            XmlNode SQLScriptNode = doc.CreateElement("SQLScripts");
            docNode.AppendChild(SQLScriptNode);
            DataTable SQLScriptDT = (DataTable)ViewState["GVSPViewTargetdata"];
            if (SQLScriptDT != null)
            {
                foreach (DataRow item in SQLScriptDT.Rows)
                {
                    XmlNode SQLScript = doc.CreateElement("SQLScript");
                    SQLScriptNode.AppendChild(SQLScript);
                    XmlAttribute attrName = doc.CreateAttribute("Name");
                    attrName.Value = item["Name"].ToString();
                    SQLScript.Attributes.Append(attrName);
                    XmlAttribute attrType = doc.CreateAttribute("Type");
                    attrType.Value = item["Type"].ToString();
                    SQLScript.Attributes.Append(attrType);
                    SQLScript.InnerText = item["Definition"].ToString();
                }
            }

            //UDT
            XmlNode UDTNode = doc.CreateElement("UDT");
            docNode.AppendChild(UDTNode);
            DataTable UDTDT = (DataTable)ViewState["GVUDTTargetdata"];
            if (UDTDT != null)
            {
                foreach (DataRow item in UDTDT.Rows)
                {
                    XmlNode row = doc.CreateElement("UDTName");
                    UDTNode.AppendChild(row);
                    row.InnerText = item["UDTName"].ToString();
                }
            }

            //UDF
            XmlNode UDFNode = doc.CreateElement("UDFs");
            docNode.AppendChild(UDFNode);
            DataTable UDFDT = (DataTable)ViewState["GVUDFTargetdata"];
            if (UDFDT != null)
            {
                foreach (DataRow item in UDFDT.Rows)
                {
                    XmlNode row = doc.CreateElement("UDFMeta");
                    UDFNode.AppendChild(row);
                    XmlNode B1TableName = doc.CreateElement("B1TableName");
                    row.AppendChild(B1TableName);
                    B1TableName.InnerText = item["B1TableName"].ToString();
                    XmlNode FieldName = doc.CreateElement("FieldName");
                    row.AppendChild(FieldName);
                    FieldName.InnerText = item["FieldName"].ToString();
                    XmlNode RemoveOnly = doc.CreateElement("RemoveOnly");
                    row.AppendChild(RemoveOnly);
                    // Written as bool text ("True"/"False"), which LoadGridUDF assigns back into a
                    // bool column.
                    RemoveOnly.InnerText = item["RemoveOnly"].ToString();
                }
            }

            //UDO
            XmlNode UDONode = doc.CreateElement("UDO");
            docNode.AppendChild(UDONode);
            DataTable UDODT = (DataTable)ViewState["GVUDOTargetdata"];
            if (UDODT != null)
            {
                foreach (DataRow item in UDODT.Rows)
                {
                    XmlNode row = doc.CreateElement("UDOName");
                    UDONode.AppendChild(row);
                    row.InnerText = item["UDOName"].ToString();
                }
            }
            return doc.OuterXml;
        }

        /// <summary>
        /// Sends the selection XML, unindented, as a downloadable selection.xml. Response.End ends
        /// the request, so the page is not rendered and the text box value set here never reaches
        /// the browser.
        /// </summary>
        protected void btnSaveBackUp_Click(object sender, EventArgs e)
        {
            string XML = GetXMLFromTables();
            txtDisplayXML.Text = formatXMl(null,XML);
            Response.AddHeader("content-disposition", "attachment;filename=selection.xml");
            Response.ContentType = "text/xml";
            Response.Write(XML);
            Response.End();
        }

        /// <summary>
        /// Returns the document as indented text. When no document is given, xmldata is parsed
        /// first. If parsing or saving throws, xmldata is returned unchanged, which is an empty
        /// string when a document was passed.
        /// </summary>
        private string formatXMl(XmlDocument xdoc, string xmldata = "")
        {
            try
            {
                if (xdoc == null)
                {
                    xdoc = new XmlDocument();
                    xdoc.LoadXml(xmldata);
                }
                var stringWriter = new StringWriter();
                xdoc.Save(stringWriter);
                return stringWriter.ToString();
            }
            catch (Exception)
            {
                return xmldata;
            }
        }

        /// <summary>
        /// Reads the uploaded selection file and rebuilds every target table from it, replacing
        /// whatever was selected before. Any exception's message is shown in the XML text box
        /// instead.
        /// </summary>
        protected void btnLoadGrid_Click(object sender, EventArgs e)
        {
            try
            {
                string strTextValue = new StreamReader(FileUpload1.FileContent).ReadToEnd();
                XmlDocument xdoc = new XmlDocument();
                // With no resolver, external DTDs and entities in the uploaded file are not
                // fetched.
                xdoc.XmlResolver = null;
                xdoc.LoadXml(strTextValue);
                txtDisplayXML.Text = formatXMl(xdoc, "");
                LoadPostTrxNotScript(xdoc);
                LoadGridConfigRecs(xdoc);
                LoadGridCustomQueryCats(xdoc);
                LoadGridSPView(xdoc);
                LoadGridUDT(xdoc);
                LoadGridUDO(xdoc);
                LoadGridUDF(xdoc);
                CheckTabStatus();
            }
            catch (Exception ex)
            {
                txtDisplayXML.Text = ex.Message;
            }
        }

        /// <summary>
        /// Only B1TableName, FieldName and RemoveOnly are read; TableName and Description stay
        /// empty. RemoveOnly text such as "True" is converted by the bool column. A UDFMeta missing
        /// any of the three child elements throws a NullReferenceException.
        /// </summary>
        private void LoadGridUDF(XmlDocument xdoc)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add(new DataColumn("TableName", typeof(string)));
            dt.Columns.Add(new DataColumn("B1TableName", typeof(string)));
            dt.Columns.Add(new DataColumn("FieldName", typeof(string)));
            dt.Columns.Add(new DataColumn("Description", typeof(string)));
            dt.Columns.Add(new DataColumn("RemoveOnly", typeof(bool)));
            XmlNodeList udfNodeList = xdoc.SelectNodes("MetadataConfig/UDFs/UDFMeta");
            foreach (XmlNode item in udfNodeList)
            {
                DataRow dr = dt.NewRow();
                dr["B1TableName"] = item.SelectSingleNode("B1TableName").InnerText;
                dr["FieldName"] = item.SelectSingleNode("FieldName").InnerText;
                dr["RemoveOnly"] = item.SelectSingleNode("RemoveOnly").InnerText;
                dt.Rows.Add(dr);
            }
            ViewState["GVUDFTargetdata"] = dt;
            GVUDFTarget.DataSource = dt;
            GVUDFTarget.DataBind();
        }
        /// <summary>
        /// Rebuilds the UDT target from UDTName elements; descriptions stay empty. Fields are not
        /// pulled in here, because the file carries them in its own UDFs section.
        /// </summary>
        private void LoadGridUDT(XmlDocument xdoc)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add(new DataColumn("UDTName", typeof(string)));
            dt.Columns.Add(new DataColumn("Description", typeof(string)));
            XmlNodeList udtNodeList = xdoc.SelectNodes("MetadataConfig/UDT/UDTName");
            foreach (XmlNode item in udtNodeList)
            {
                DataRow dr = dt.NewRow();
                dr["UDTName"] = item.InnerText;
                dt.Rows.Add(dr);
            }
            ViewState["GVUDTTargetdata"] = dt;
            GVUDTTarget.DataSource = dt;
            GVUDTTarget.DataBind();
        }
        /// <summary>
        /// Rebuilds the UDO target from UDOName elements; descriptions stay empty and no UDTs are
        /// cascaded.
        /// </summary>
        private void LoadGridUDO(XmlDocument xdoc)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add(new DataColumn("UDOName", typeof(string)));
            dt.Columns.Add(new DataColumn("Description", typeof(string)));
            XmlNodeList udoNodeList = xdoc.SelectNodes("MetadataConfig/UDO/UDOName");
            foreach (XmlNode item in udoNodeList)
            {
                DataRow dr = dt.NewRow();
                dr["UDOName"] = item.InnerText;
                dt.Rows.Add(dr);
            }
            ViewState["GVUDOTargetdata"] = dt;
            GVUDOTarget.DataSource = dt;
            GVUDOTarget.DataBind();
        }
        /// <summary>
        /// Each SQLScript must have Name and Type attributes; its text becomes the definition.
        /// </summary>
        private void LoadGridSPView(XmlDocument xdoc)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add(new DataColumn("Name", typeof(string)));
            dt.Columns.Add(new DataColumn("Type", typeof(string)));
            dt.Columns.Add(new DataColumn("Definition", typeof(string)));
            XmlNodeList spViewNodeList = xdoc.SelectNodes("MetadataConfig/SQLScripts/SQLScript");
            foreach (XmlNode item in spViewNodeList)
            {
                DataRow dr = dt.NewRow();
                dr["Name"] = item.Attributes["Name"].Value;
                dr["Type"] = item.Attributes["Type"].Value;
                dr["Definition"] = item.InnerText;
                dt.Rows.Add(dr);
            }
            ViewState["GVSPViewTargetdata"] = dt;
            GVSPViewTarget.DataSource = dt;
            GVSPViewTarget.DataBind();
        }
        /// <summary>
        /// Sets the script box from the file, or clears it when the file has no script, so an
        /// earlier script does not survive a load.
        /// </summary>
        private void LoadPostTrxNotScript(XmlDocument xdoc)
        {
            if (xdoc.SelectSingleNode("MetadataConfig/PostTransactionNotice/SQLScript") != null)
            {
                txtPostTrxNotScript.Text = xdoc.SelectSingleNode("MetadataConfig/PostTransactionNotice/SQLScript").InnerText;
            }
            else
            {
                txtPostTrxNotScript.Text = string.Empty;
            }
        }
        /// <summary>
        /// ConfigTable elements without a name attribute are skipped. Each child node of a named
        /// table is read as a record with a required Code attribute, and records whose overwrite is
        /// absent or not "Y" get false. Names are not in the file, so that column stays empty.
        /// </summary>
        private void LoadGridConfigRecs(XmlDocument xdoc)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add(new DataColumn("UDTName", typeof(string)));
            dt.Columns.Add(new DataColumn("Code", typeof(string)));
            dt.Columns.Add(new DataColumn("Name", typeof(string)));
            dt.Columns.Add(new DataColumn("OverWrite", typeof(Boolean)));
            XmlNodeList configTableList = xdoc.SelectNodes("MetadataConfig/ConfigRecs/ConfigTable");
            foreach (XmlNode configTable in configTableList)
            {
                if (configTable.Attributes["name"] != null)
                {
                    foreach (XmlNode configRow in configTable.ChildNodes)
                    {
                        DataRow dr = dt.NewRow();
                        dr["UDTName"] = configTable.Attributes["name"].Value;
                        dr["Code"] = configRow.Attributes["Code"].Value;
                        dr["OverWrite"] = configRow.Attributes["overwrite"] != null && configRow.Attributes["overwrite"].Value == "Y" ? true : false;
                        dt.Rows.Add(dr);
                    }
                }
            }
            ViewState["GVConfigTargetdata"] = dt;
            GVConfigTarget.DataSource = dt;
            GVConfigTarget.DataBind();
        }
        private void LoadGridCustomQueryCats(XmlDocument xdoc)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add(new DataColumn("Category", typeof(string)));
            dt.Columns.Add(new DataColumn("QName", typeof(string)));
            dt.Columns.Add(new DataColumn("AlertQuery", typeof(string)));
            dt.Columns.Add(new DataColumn("SampleQuery", typeof(string)));
            dt.Columns.Add(new DataColumn("RemoveOnly", typeof(Boolean)));

            XmlNodeList customQueryList = xdoc.SelectNodes("MetadataConfig/CustomQryAndCats/row");
            foreach (XmlNode customQueryRow in customQueryList)
            {
                DataRow dr = dt.NewRow();
                dr["Category"] = customQueryRow.SelectSingleNode("CatName").InnerText;
                dr["QName"] = customQueryRow.SelectSingleNode("QName").InnerText;
                // Accepts "Y" or "yes" as true. The boolean lands in a string column, so it is
                // stored as "True"/"False", the same as rows added by hand.
                dr["AlertQuery"] = customQueryRow.SelectSingleNode("AlertQuery").InnerText == "Y" || customQueryRow.SelectSingleNode("AlertQuery").InnerText == "yes";
                dr["SampleQuery"] = customQueryRow.SelectSingleNode("SampleQuery").InnerText == "Y" || customQueryRow.SelectSingleNode("SampleQuery").InnerText == "yes";
                dr["RemoveOnly"] = customQueryRow.SelectSingleNode("RemoveOnly").InnerText == "Y";
                dt.Rows.Add(dr);
            }
            // Goes through BindQuery, unlike the other loaders, so the query source header
            // checkboxes are also cleared.
            BindQuery(dt);
        }
        /// <summary>
        /// Runs the same file load as btnLoadGrid_Click, but from the upload control's Load event
        /// and without a try/catch in this method.
        /// </summary>
        protected void FileUpload1_Load(object sender, EventArgs e)
        {
            string strTextValue = new StreamReader(FileUpload1.FileContent).ReadToEnd();
            XmlDocument xdoc = new XmlDocument();
            xdoc.XmlResolver = null;
            // With no resolver set, external references in the uploaded XML are not fetched here
            // either.
            xdoc.LoadXml(strTextValue);
            txtDisplayXML.Text = formatXMl(xdoc, "");
            LoadPostTrxNotScript(xdoc);
            LoadGridConfigRecs(xdoc);
            LoadGridCustomQueryCats(xdoc);
            LoadGridSPView(xdoc);
            LoadGridUDT(xdoc);
            LoadGridUDO(xdoc);
            LoadGridUDF(xdoc);
            CheckTabStatus();
        }
        #endregion
    }
}
