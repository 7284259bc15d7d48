/*
 * Runs the enabler query given by the URL-decoded queryURI request parameter and asks for it in
 * dataset form. It loads the returned NewDataSet element into a DataSet and shows the first table
 * in a grid. EnumExtensions returns an enum value's Description attribute text, or the value's
 * name when it has none.
 */
using System.Xml.Linq;
using System;
using System.Linq;
using System.Data;
using System.IO;
using System.Xml;
using B1ServerEnabler.Util;

namespace B1ServerWeb
{
    public partial class QueryDisplay : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            string url = Server.UrlDecode(Request.Params["queryURI"]);
            // format=dataset is joined with & or ? depending on whether the URL already has a
            // query; for example, /q.aspx?a=1 becomes /q.aspx?a=1&format=dataset.
            XElement response = B1ServerEnabler.Util.EnablerInterfaceUtility.DoEnablerGetForPayloadXElement(url + (url.Contains('?') ? "&format=dataset" : "?format=dataset"));

            string newDataSetXml = response.Element("NewDataSet").ToString();

            DataSet newDS = new DataSet();
            XmlReader newDsReader = new XmlTextReader(new StringReader(newDataSetXml));
            newDS.ReadXml(newDsReader);

            grdQueryDisplay.DataSource = newDS.Tables[0];
            grdQueryDisplay.DataBind();
        }
    }


    public static class EnumExtensions
    {
        public static string GetDescriptionAttribute(this Enum value)
        {
            var attributes = value.GetType().GetMember(value.ToString())[0].GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
            return attributes.Length == 0 ? value.ToString() : ((System.ComponentModel.DescriptionAttribute)attributes[0]).Description;
        }
    }
}
