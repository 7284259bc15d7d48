/*
 * Fills each container with an arrow-image hyperlink and then a second hyperlink, both named after
 * a column and sharing an optional target.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;
using DevExpress.Web;
using Portals.Shared.ReportEnabler.Configuration;

namespace Portals.Shared.ReportEnabler.widgets
{
    public class MyTemplate : ITemplate
    {
        string colName = string.Empty;
        string targetName = string.Empty;

        public MyTemplate(string colName, string target)
        {
            this.colName = colName;
            this.targetName = target;
        }

        public void InstantiateIn(System.Web.UI.Control container)
        {
            HyperLink ImgLink = new HyperLink();
            ImgLink.ImageUrl = Config.Instance.GoldenArrow;
            // With colName "Status" the IDs become "Status_imgLink" and "Status_urlLink".
            ImgLink.ID = colName + "_imgLink";
            // A null or empty target leaves Target at its default.
            if (!string.IsNullOrEmpty(targetName))
            {
                ImgLink.Target = targetName;
            }
            container.Controls.Add(ImgLink);

            // No URL or text is set on this link here.
            HyperLink UrlLink = new HyperLink();
 
            UrlLink.ID = colName + "_urlLink";
            if (!string.IsNullOrEmpty(targetName))
            {
                UrlLink.Target = targetName;
            }
            container.Controls.Add(UrlLink);
        }
    }
}
