/*
 * Compares one saved enabler query between the local enabler, addressed by a company-relative
 * path, and a remote server whose base URL the user types in. The company, category and query
 * dropdowns are filled in that order, because each later list is requested through URLs built from
 * the earlier selections. Loading shows both SQL definitions side by side, with a per-line match
 * indicator and a sample URL for each. Running also executes both queries and compares their first
 * tables by MD5 hash. A separate button runs free SQL over ODBC against the selected company, only
 * to check that it executes.
 */
using System;
using System.Xml.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.IO;
using System.Data.Odbc;
using System.Security.Cryptography;
using System.Linq;
using System.Collections.Generic;
using System.Xml;
using log4net;
using System.Reflection;
using B1ServerEnabler.Config;
using System.Text;
using System.Text.RegularExpressions;
using B1ServerEnabler.Util;
using System.Drawing;

namespace B1ServerWeb
{
    public partial class VerifyQuery : System.Web.UI.Page
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);       

        protected void Page_Load(object sender, EventArgs e)
        {
            // The dropdowns are filled only on the first request, and the selection handlers
            // refresh them on postbacks. A failure is logged and leaves the remaining lists
            // unfilled.
            if (!IsPostBack)
                try
                {
                    LoadCompanyDropDownList();
                    LoadCategoryDropDownList();
                    LoadQueryDropDownList();
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                }
        }

        /// <summary>
        /// Adds one item per configured company, with the name as both text and value. Items are
        /// appended, not replaced.
        /// </summary>
        private  void LoadCompanyDropDownList()
        {
            foreach (CompanyConnectionInfo cci in B1EnablerConfigManager.EnablerConfig.CompanyList)
            {                
                LocalCompanyList.Items.Add(new ListItem(cci.Name, cci.Name));
            }            
        }

        private void LoadQueryDropDownList()
        {
            DataSet dsQueries = EnablerInterfaceUtility.DoEnablerGetForDataSet(CompanyURLFragment + "/queries"
                   + (string.IsNullOrEmpty(LocalCatagoryList.SelectedValue) ? ".aspx" : "/" + LocalCatagoryList.SelectedValue + ".aspx"));
            LocalQueryList.DataSource = dsQueries;
            LocalQueryList.DataValueField = "QName";
            LocalQueryList.DataTextField = "QName";
            LocalQueryList.DataBind();
        }

        private void LoadCategoryDropDownList()
        {            
            // Lists the selected company's categories, for example from
            // /C1/queries/categories.aspx, and binds them on the CategoryName column.
            DataSet dsCategory = EnablerInterfaceUtility.DoEnablerGetForDataSet(CompanyURLFragment + "/queries/categories.aspx");
            
            LocalCatagoryList.DataSource = dsCategory;
            LocalCatagoryList.DataValueField = "CategoryName";
            LocalCatagoryList.DataTextField = "CategoryName";
            LocalCatagoryList.DataBind();
        }

        /// <summary>
        /// Empty when no company is selected, so URLs then start at /queries or /query.
        /// </summary>
        private string CompanyURLFragment {
            get {
                return LocalCompanyList.SelectedValue == string.Empty ? string.Empty : "/" + LocalCompanyList.SelectedValue;
            } 
        }

        /// <summary>
        /// Categories are reloaded before queries, so the query list is requested with the new
        /// company's category selection.
        /// </summary>
        protected void LocalCompany_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                LoadCategoryDropDownList();

                LoadQueryDropDownList();
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }

        protected void LocalCatagoryList_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                LoadQueryDropDownList();
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }

        protected void LoadQuery_Click(object sender, EventArgs e)
        {
            LoadQueries(RemoteServer.Text);
        }

        /// <summary>
        /// Pass 0 fetches the local definition under the company path, and pass 1 fetches the
        /// remote one under the typed URL. Each result is inserted at its pass index, so
        /// queryList[0] is local and queryList[1] is remote.
        /// </summary>
        protected void LoadQueries(string url)
        {
            var queryList = new List<string>(2);
            XElement response = null;
            try
            {
                for (int i = 0; i <= 1; i++)
                {
                    var category = string.IsNullOrEmpty(LocalCatagoryList.SelectedValue) ? string.Empty : LocalCatagoryList.SelectedValue + "/";

                    // The remote base is used as typed, so it must end with a slash to form
                    // <remote>query/Sales/Q1/def.aspx; the local path is, for example,
                    // /C1/query/Sales/Q1/def.aspx.
                    response = B1ServerEnabler.Util.EnablerInterfaceUtility.DoEnablerGetForPayloadXElement((i == 0 ? CompanyURLFragment + "/" : url) + "query/" + category + LocalQueryList.SelectedValue + "/def.aspx");
                    // A response without the BOM/BO/UserQueries/row/Query chain throws
                    // NullReferenceException, which lands in the catch below.
                    string queryDefinition = response.Element("BOM").Element("BO").Element("UserQueries").Element("row").Element("Query").Value;

                    queryList.Insert(i, queryDefinition);
                }

                // The local sample URL uses bracketed named parameters; the remote one uses
                // positional question marks.
                BuildQueryURL(queryList[0], lblQueryURL);
                BuildQueryURL(queryList[1], RemoteQueryUrl, true);
            }
            catch (Exception ex)
            {
                if (response != null)
                {
                    // response holds the last document fetched, which can be the local one when
                    // the remote request itself failed.
                    ErrorPanel.Controls.Add(new LiteralControl("<p>XML returned:</br>" + Server.HtmlEncode(response.ToString()) + "</p>"));
                    log.Debug("Error");
                }
                ErrorPanel.Controls.Add(new LiteralControl("<p> StackTrace: </br>" + ex.ToString() + "</p>"));
                log.Error(ex);
            }
            finally
            {
                // Runs even after an error, so whatever definitions were collected are still
                // shown; a missing definition becomes an empty column.
                BuildTableFromString(QueryTable, queryList);
            }
        }

        private void BuildQueryURL(string sqlString, Label label, bool hana = false)
        {
            var paramList = new List<string>();
            var sb = new StringBuilder();

            // Named parameters look like [%CardCode]; a positional parameter is each ? in the SQL.
            var pattern = hana ? "\\?" : "\\[%[\\w]*\\]";
            RegexOptions options = RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.IgnorePatternWhitespace;
            var regEx = new Regex(pattern, options);
            var match = regEx.Matches(sqlString);

            int hanaParamCount = 0;

            // Named parameters are reduced by stripping [% and ], so [%CardCode] gives
            // CardCode=XXX, and repeats are skipped. For positional parameters, paramList holds
            // P0, P1 and so on, never the ? itself, so every ? adds a new name: a = ? and b = ?
            // gives P0=XXX&P1=XXX.
            foreach (var param in match)
            {
                var paramStr = param.ToString();
                if (!paramList.Contains(paramStr))
                {
                    if (hana)
                    {
                        sb.Append("P" + hanaParamCount);
                        sb.Append("=XXX&");
                        paramList.Add("P" + hanaParamCount);
                        hanaParamCount++;
                    }
                    else
                    {
                        sb.Append(paramStr.Substring(2, paramStr.Length - 3));
                        sb.Append("=XXX&");
                        paramList.Add(paramStr);
                    }
                }
            }

            // The trailing & is dropped, giving for example /C1/query/Q1.aspx?CardCode=XXX; with
            // no parameters, no ? is added.
            var queryString = sb.Length > 0 ? "?" + sb.ToString(0, sb.Length - 1) : string.Empty;
            var url = string.Format("{0}/query/{1}.aspx{2}", CompanyURLFragment, LocalQueryList.SelectedValue, queryString);
            label.Text = url;
        }

        protected void btnRunQuery_Click(object sender, EventArgs e)
        {
            // Definitions are reloaded first, so the comparison table and sample URLs are rebuilt
            // on each run alongside the result grids.
            LoadQueries(RemoteServer.Text);
            RunQuery(RemoteServer.Text);
        }

        private void RunQuery(string url)
        {
            var queryList = new List<DataSet>(2);
            try
            {

                for (int i = 0; i <= 1; i++)
                {
                    var category = string.IsNullOrEmpty(LocalCatagoryList.SelectedValue) ? string.Empty : LocalCatagoryList.SelectedValue + "/";

                    // Whether a query string is added depends only on the local parameter box.
                    // When that box is filled, pass 0 uses it and pass 1 uses the remote box, even
                    // if the remote box is empty.
                    var queryString = string.IsNullOrEmpty(tbQueryStringParams.Text.Trim()) ? string.Empty : "?" + (i == 0 ? tbQueryStringParams.Text.Trim() : RemoteQueryStringParams.Text.Trim());

                    // For example, /C1/query/Sales/Q1.aspx?CardCode=C1 for the local pass;
                    // format=dataset is then appended with & or ?.
                    string queryURI = string.Format("{0}/query/{1}{2}.aspx{3}", (i == 0 ? CompanyURLFragment + "/" : url), category, LocalQueryList.SelectedValue, queryString);

                    XElement response = B1ServerEnabler.Util.EnablerInterfaceUtility.DoEnablerGetForPayloadXElement(queryURI + (queryURI.Contains('?') ? "&format=dataset" : "?format=dataset"));

                    string newDataSetXml = response.Element("NewDataSet").ToString();

                    DataSet newDS = new DataSet();
                    XmlReader newDsReader = new XmlTextReader(new StringReader(newDataSetXml));
                    newDS.ReadXml(newDsReader);

                    queryList.Insert(i, newDS);

                }


                // Reached only when both passes succeeded, so both data sets are present.
                BuildTableFromDataSet(queryList);
            }
            catch (Exception ex)
            {
                ErrorPanel.Controls.Add(new LiteralControl("<p> StackTrace: </br>" + ex.ToString() + "</p>"));
                log.Error(ex);
            }
        }


        private void BuildTableFromString(Table table, IList<string> list)
        {
            // Lines are split on carriage return, so in CRLF text every line after the first keeps
            // a leading line feed; a null or empty definition yields no lines.
            string[] listOne = string.IsNullOrEmpty(list.ElementAtOrDefault(0)) ? new string[] { } : list[0].Trim().Split('\r');
            string[] listTwo = string.IsNullOrEmpty(list.ElementAtOrDefault(1)) ? new string[] { } : list[1].Trim().Split('\r');

            // Walks to the end of the longer list and pads the shorter side with empty cells; a
            // row where both sides are empty is skipped.
            for (int i = 0; i < listOne.Length || i < listTwo.Length; i++)
            {
                var cellValueOne = "";
                var cellValueTwo = "";

                if (listOne.Length > i)
                    cellValueOne = listOne[i];

                if (listTwo.Length > i)
                    cellValueTwo = listTwo[i];

                if (!(string.IsNullOrEmpty(cellValueOne) && string.IsNullOrEmpty(cellValueTwo)))
                {
                    TableRow row = new TableRow();
                    TableCell cell1 = new TableCell();
                    TableCell cell2 = new TableCell();
                    TableCell cellInd = new TableCell();
                    // Angle brackets are replaced so that comparison operators in the SQL show as
                    // text rather than as markup.
                    cell1.Text = cellValueOne.Replace("<","&lt").Replace(">", "&gt");
                    cell2.Text = cellValueTwo.Replace("<", "&lt").Replace(">", "&gt");
                    // The middle cell is green when the two lines match ignoring case, and red
                    // otherwise.
                    if (string.Compare(cellValueOne, cellValueTwo, true) == 0)
                    {
                        cellInd.BackColor = System.Drawing.Color.Green;
                    }
                    else
                    {
                        cellInd.BackColor = System.Drawing.Color.Red;
                    }
                    cellInd.Width = new Unit(10, UnitType.Percentage);
                    cell1.Width = new Unit(45, UnitType.Percentage);
                    cell2.Width = new Unit(45, UnitType.Percentage);

                    row.Cells.Add(cell1);
                    row.Cells.Add(cellInd);
                    row.Cells.Add(cell2);
                    row.BorderWidth = new Unit(1, UnitType.Pixel);
                    row.BorderColor = System.Drawing.Color.Black;
                    row.BorderStyle = BorderStyle.Solid;
                    row.BackColor = System.Drawing.Color.White;
                    table.Rows.Add(row);
                }
            }

        }

        private void BuildTableFromDataSet(IList<DataSet> list)
        {
            DataSet localDS = list.ElementAtOrDefault(0) == null ? new DataSet() : list[0];
            DataSet remoteDS = list.ElementAtOrDefault(1) == null ? new DataSet() : list[1];


            // Equal hashes mean the first tables hold the same cell values in the same order;
            // column names and types are not part of the hash.
            string localDataHash = ComputeHash(localDS);
            string remoteDataHash = ComputeHash(remoteDS);
            if (localDataHash == remoteDataHash)
            {
                PanelInd.BackColor = System.Drawing.Color.Green;
            }
            else
            {
                PanelInd.BackColor = System.Drawing.Color.Red;
            }

            LocalGrid.DataSource = localDS.Tables[0];
            LocalGrid.DataBind();
            RemoteGrid.DataSource = remoteDS.Tables[0];
            RemoteGrid.DataBind();
            
        }

        private static string ComputeHash(DataSet dataSet)
        {
            using (MD5 md5 = MD5.Create())
            {
                // Concatenate all row values and compute the hash. 
                System.Collections.IEnumerator rows = dataSet.Tables[0].Rows.GetEnumerator();
                // Each row's values are appended in column order with no separator; a DBNull adds
                // nothing.
                string toHash = "";
                while (rows.MoveNext())
                {
                    ((DataRow)rows.Current).ItemArray.ToList().ForEach(x => toHash += x.ToString());
                }

                byte[] data = md5.ComputeHash(Encoding.UTF8.GetBytes(toHash));

                // Create a new Stringbuilder to collect the bytes 
                // and create a string.
                var sBuilder = new StringBuilder();

                // Loop through each byte of the hashed data  
                // and format each one as a hexadecimal string.
                for (int i = 0; i < data.Length; i++)
                {
                    // Each byte becomes two lowercase hex characters, so the 16-byte MD5 gives 32
                    // characters.
                    sBuilder.Append(data[i].ToString("x2"));
                }
                // Return the hexadecimal string.
                return sBuilder.ToString();
            }            
        }

        protected void RunLiveQuery_Click(object sender, EventArgs e)
        {
            // The connection is built from the selected company's configuration, so a company must
            // be selected before anything runs.
            if (string.IsNullOrEmpty(LocalCompanyList.SelectedValue))
            {
                ErrorPanel.Controls.Add(new LiteralControl("<p> Company selection required</p>"));
                return;
            }

            CompanyConnectionInfo cci = B1EnablerConfigManager.EnablerConfig.GetCompanyConnectionInfoByName(LocalCompanyList.SelectedValue);
            string connStr = ConnectionStringUtil.BuildConnectionString(ConnectionStringUtil.ConnectionStringType.Native, cci);
            try
            {
                using (OdbcConnection conn = new OdbcConnection(connStr))
                {
                    conn.Open();
                    OdbcCommand command = conn.CreateCommand();
                    command.CommandText = LiveQuery.Text;
                    // The reader is never read. Green only means the statement executed without an
                    // exception; red comes with the error text in ErrorPanel.
                    command.ExecuteReader(CommandBehavior.KeyInfo);
                }
                this.LiveQueryResult.BackColor = System.Drawing.Color.Green;
            }
            catch (Exception ex)
            {
                this.LiveQueryResult.BackColor = System.Drawing.Color.Red;
                this.ErrorPanel.Controls.Add(new LiteralControl("<p> StackTrace: </br>" + ex.ToString() + "</p>"));
                log.Error(ex);
            }
        }
    }
}
