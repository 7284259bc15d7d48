using System;
using System.Web;
using System.Web.UI;
using System.Web.Security;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using log4net;
using B1ServerEnabler.Util;
using B1ServerEnabler.Config;

public partial class Test : System.Web.UI.Page
{
    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    protected void Page_Load(object sender, EventArgs e)
    {
        // Lists are filled only on the first request; view state keeps them across postbacks, and
        // refilling would duplicate company items.
        if(!IsPostBack)
        {
            try
            {
                LoadCompanyDropDownList();
                // Categories must load before queries, because the query list is filtered by the
                // selected category.
                LoadCategoryDropDownList();
                LoadQueryDropDownList();
            }
            catch (Exception ex)
            {
                // Errors go to the results box as well as the log, since this is an admin test
                // page.
                tbQueryXML.Text = "Page_Load Error: " + Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace;
                log.Error(ex);
            }
        }
    }


    private void LoadCompanyDropDownList()
    {
        // Add the list of companies
        foreach(CompanyConnectionInfo company in B1EnablerConfigManager.EnablerConfig.CompanyList)
        {
            ddlCompany.Items.Add(new ListItem(company.Name, company.Name));
        }
    }

    private void LoadQueryDropDownList()
    {
        // populate queries
        bool usingCategories = !string.IsNullOrEmpty(ddlCategory.SelectedValue);
        DataSet queriesDS = EnablerInterfaceUtility.DoEnablerGetForDataSet(this.CompanyURLFragment + "/queries" + (usingCategories ? "/" + ddlCategory.SelectedValue + ".aspx" : ".aspx"));

        // Sort the DataView before databinding
        DataView dv = new DataView(queriesDS.Tables[0]);
        dv.Sort = "QName";

        ddlQueryList.DataSource = dv;
        ddlQueryList.DataValueField = "QName";
        ddlQueryList.DataTextField = "QName";
        ddlQueryList.DataBind();
    }

    private void LoadCategoryDropDownList()
    {
        // Add the list of query categories
        DataSet categoriesDS = EnablerInterfaceUtility.DoEnablerGetForDataSet(this.CompanyURLFragment + "/queries/categories.aspx");

        // Sort the DataView before databinding
        DataView dv = new DataView(categoriesDS.Tables[0]);
        dv.Sort = "CategoryName";

        ddlCategory.DataSource = dv;
        ddlCategory.DataValueField = "CategoryName";
        ddlCategory.DataTextField = "CategoryName";
        ddlCategory.DataBind();
    }

    /// <summary>
    /// Load the query definition for the selected query when the load definition button is clicked
    /// </summary>
    protected void btnLoadQueryDef_Click(object sender, EventArgs e)
    {
        XElement xelem = null;
        try
        {
            string categoryFragment = (string.IsNullOrEmpty(ddlCategory.SelectedValue) ? string.Empty : ddlCategory.SelectedValue + "/");
            xelem = EnablerInterfaceUtility.DoEnablerGetForPayloadXElement(CompanyURLFragment + "/query/" + categoryFragment + ddlQueryList.SelectedValue + "/def.aspx");
            // Assumes the BOM/BO/UserQueries/row/Query path exists; a missing element throws
            // NullReferenceException, which the catch reports together with the returned XML.
            string sqlformatstring = xelem.Element("BOM").Element("BO").Element("UserQueries").Element("row").Element("Query").Value;
            tbQueryDef.Text = sqlformatstring;
            BuildQueryURL(sqlformatstring.ToString(), lblQueryURL);
        }
        catch (Exception ex)
        {
            tbQueryXML.Text = "btnLoadQueryDef_Click Error: " + Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace;
            if (xelem != null)
            {
                tbQueryXML.Text += Environment.NewLine + "XML returned:" + Environment.NewLine + xelem.ToString();
                log.Debug(tbQueryXML.Text);
            }
            log.Error(ex);
        }
    }

    /// <summary>
    /// Writes a sample request URL for the query into label, with one "name=XXX" pair per distinct
    /// parameter in the SQL.
    /// </summary>
    private void BuildQueryURL(string sqlString, Label label)
    {
        // 1) Find the parameters
        // Parameters are:  [%x]   where x is the character used by SAP B1 as the name of the parameter
        //                      e.g - [%0], [%1], [%2]
        //                      in UD we'll probably see [%CardCode], [%ItemCode], [%ItemName]
        //                  ?       each of which indicates a parameter that needs a value
        // Parameters shouldn't be repeated a 2nd time, unless they explicitly share a value
        List<string> parmsList = new List<string>();
        StringBuilder querystring = new StringBuilder();

        // Find parameters of the style [%x]
        string pattern = @"(\[%[\w]*\]|\?)";
        RegexOptions options = RegexOptions.Multiline | RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace;
        Regex squarebrace_r = new Regex(pattern, options);

        MatchCollection squarebraceMatches = squarebrace_r.Matches(sqlString);
        int questionmarkindex = 0;
        foreach (Object objMatch in squarebraceMatches)
        {
            String matchValue = ((Match)objMatch).Value;
            // Repeated "[%x]" tokens produce only one parameter. Each "?" is recorded as "P<n>",
            // not as "?", so every "?" still gets its own name.
            if (!parmsList.Contains(matchValue))
            {
                if (matchValue.Equals("?"))
                {
                    // Positional "?" parameters are numbered from zero in order of appearance:
                    // "a=? and b=?" gives P0 and P1.
                    querystring.Append("P" + questionmarkindex);
                    querystring.Append("=XXX&");
                    parmsList.Add("P" + questionmarkindex);
                    questionmarkindex++;
                }
                else
                {
                    // Strips the leading "[%" and trailing "]": "[%CardCode]" becomes "CardCode".
                    querystring.Append(matchValue.Substring(2, matchValue.Length - 3));
                    querystring.Append("=XXX&");
                    parmsList.Add(matchValue);
                }
            }
        }

        // Chop off the last ampersand and add the leading question mark
        string qparams = querystring.Length > 0 ? "?" + querystring.ToString(0, querystring.Length - 1) : string.Empty;

        // This sample URL leaves out the category segment, unlike the one built in
        // btnRunQuery_Click.
        string uri = string.Format("{0}/query/{1}.aspx{2}", this.CompanyURLFragment, ddlQueryList.SelectedValue, qparams);
        label.Text = uri;
    }

    private string CompanyURLFragment
    {
        get
        {
            // No selected company gives an empty fragment, so requests go to the server root.
            return (ddlCompany.SelectedValue == string.Empty ? string.Empty : "/" + ddlCompany.SelectedValue);
        }
    }

    protected void ddlCompany_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            tbQueryXML.Text = string.Empty;
            // A new company can have different categories and queries, so both lists are reloaded
            // in dependency order.
            LoadCategoryDropDownList();
            LoadQueryDropDownList();
        }
        catch (Exception ex)
        {
            tbQueryXML.Text = "ddlCompany_SelectedIndexChanged Error: " + Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace;
            log.Error(ex);
        }
    }

    protected void ddlCategory_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            tbQueryXML.Text = string.Empty;
            LoadQueryDropDownList();
        }
        catch (Exception ex)
        {
            tbQueryXML.Text = "ddlCategory_SelectedIndexChanged Error: " + Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace;
            log.Error(ex);
        }
    }

    protected void btnRunQuery_Click(object sender, EventArgs e)
    {
        string responsetext = null;
        try
        {
            // get the query params
            string categoryFragment =  (string.IsNullOrEmpty(ddlCategory.SelectedValue) ? string.Empty : ddlCategory.SelectedValue + "/");
            // The parameter text is appended verbatim after "?"; the user supplies "a=1&b=2"
            // already encoded.
            string qparams = string.IsNullOrEmpty(tbQueryStringParams.Text.Trim()) ? string.Empty : "?" + tbQueryStringParams.Text.Trim();
            string uri = string.Format("{0}/query/{1}{2}.aspx{3}", CompanyURLFragment, categoryFragment, ddlQueryList.SelectedValue, qparams);

            // Get the response - set the query accept type if applicable
            string acceptType = ddlAcceptType.SelectedValue;
            // The JSON switch is appended with "&", which assumes a query string is already
            // present; without parameters the displayed link has "&" with no "?". It affects only
            // the displayed link, not the request itself.
            string acceptTypeSuffix = (acceptType.Equals("application/json")) ? "&accept=application/json" : "";
            // display in test page
            hlSampleQueryLink.Text = uri + acceptTypeSuffix;
            hlSampleQueryLink.NavigateUrl = uri + acceptTypeSuffix;

            if (acceptType.Equals("text/xml"))
            {
                // Only the first "payload" element in the reply namespace is shown; if there is
                // none, indexing yields null and "{null}" is displayed.
                XmlNode queryNode = EnablerInterfaceUtility.DoEnablerGet(uri).GetElementsByTagName("payload", B1ServerEnabler.Utils.WireNamespaces.B1Reply)[0];
                responsetext = null;
                if (queryNode != null)
                {
                    responsetext = EnablerInterfaceUtility.FormatXml(queryNode);
                }
                else
                {
                    responsetext = "{null}";
                }
            }
            else
            {
                // The payload node proper won't have a namespace, so the above approach won't work when the request is in JSON
                // We need raw response text
                responsetext = EnablerInterfaceUtility.DoEnablerGetAsJson(uri, false);
            }

            tbQueryXML.Text = responsetext;

            // The grid link carries the URI encoded, so any "&" in the query parameters stays
            // part of the queryURI value passed to QueryDisplay.aspx.
            lnkQueryGrid.NavigateUrl = string.Format("/QueryDisplay.aspx?queryURI={0}", HttpUtility.UrlEncode(uri));
            lnkQueryGrid.Text = "Display Results in Grid";
        }
        catch (Exception ex)
        {
            tbQueryXML.Text = "btnRunQuery_Click Error: " + Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace;
            // responsetext is non-null only if the Enabler returned something before the failure.
            if (responsetext != null)
            {
                tbQueryXML.Text += Environment.NewLine + "XML returned:" + Environment.NewLine + responsetext;
                log.Debug(tbQueryXML.Text);
            }            
            log.Error(ex);
        }
    }
}
