using System;
using System.IO;
using System.Collections;
using System.Web;
using System.Collections.Generic;
using B1ServerEnabler.Util;
using log4net;


namespace B1ServerWeb
{
    /// <summary>
    /// Summary description for logViewer
    /// </summary>
    public partial class _Default : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            //Find all the previously generated log files, sort them and add them to the 
            //list of availible logs.
            ArrayList files = new ArrayList();
            // Only rotated files match this pattern. Names ending in "log" are dropped, because
            // the current log is shown in the text box by Readlog.
            foreach (string file in Directory.GetFiles(MapPath("~/logs"), "B1ServerEnabler.log.*")) 
            {
                string fileName = Path.GetFileName(file.ToString());
                if (!fileName.EndsWith("log"))
                {
                    files.Add(fileName);
                }

                // Log4NetFileNameComparer puts the most recent rotated file last, so the list
                // reads oldest to newest.
                Log4NetFileNameComparer log4NetFileNameComparer = new Log4NetFileNameComparer();
                files.Sort(log4NetFileNameComparer);
            }
            ddlPreviousLogs.DataSource = files;
            ddlPreviousLogs.DataBind();

            //Read in the contents of the current log file 
            tbLog.Text = Readlog();
        }

        /// <summary>
        /// Function to read the contents of the current log file into a text box
        /// </summary>
        /// <returns></returns>
        private string Readlog()
        {
            string logText = "";            
            try
            {
                // FileShare.ReadWrite lets this open the file while log4net still holds it for
                // writing. Without it the open fails with a sharing error.
                using (FileStream fs = File.Open(MapPath("~/logs/B1ServerEnabler.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (var sr = new StreamReader(fs))
                    {
                        logText = sr.ReadToEnd();
                        sr.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing file or denied access, shows up as text in the
                // box instead of failing the page.
                logText = "Error opening log file - " + ex.Message;
            }

            return logText;
        }

        /// <summary>
        /// When one of the previous logs is bound this method adds the log name
        /// as a link to the log file, opened in a new window.
        /// </summary>
        protected void LogBound(object sender, System.Web.UI.WebControls.RepeaterItemEventArgs e)
        {
            // Header, footer and separator items carry no DataItem, so only data rows get a link.
            if (e.Item.ItemType == System.Web.UI.WebControls.ListItemType.Item || e.Item.ItemType == System.Web.UI.WebControls.ListItemType.AlternatingItem)
            {
                string item = e.Item.DataItem.ToString();
                
                System.Web.UI.WebControls.HyperLink hyperLink = (System.Web.UI.WebControls.HyperLink)e.Item.FindControl("prevLog");
                if (hyperLink != null)
                {
                    hyperLink.Text = item;
                    hyperLink.NavigateUrl = "~/logs/" + item;
                    hyperLink.Target = "_Blank";
                }

            }
        }
    }

    /// <summary>
    /// Orders log4net rolled file names. A name always sorts before any longer name it is a prefix
    /// of, so "app.log" comes before "app.log.1".
    /// </summary>
    public class Log4NetFileNameComparer : IComparer
    {
        /// <summary>
        /// Will order the previous log files with the most 
        /// recent file at the bottom
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public int Compare(object x, object y)
        {
            string xName = x.ToString();
            string yName = y.ToString();

            if (xName == yName)
            {
                return 0;
            }
            else if (yName.StartsWith(xName))
            {
                return -1;
            }
            else if (xName.StartsWith(yName))
            {
                return 1;
            }
            else
            {
                int xIndex = xName.LastIndexOf(".");
                int yIndex = yName.LastIndexOf(".");

                string xPrefix = xName.Substring(0, xIndex);
                string xSuffix = xName.Substring(xIndex + 1);
                string yPrefix = yName.Substring(0, yIndex);
                string ySuffix = yName.Substring(yIndex + 1);

                if (xPrefix == yPrefix) // same logging prefix "logging.someapp.log.*"
                {
                    int test;
                    // Only whether a suffix parses matters; test is discarded. One numeric suffix
                    // on either side is enough to use the ascending comparison.
                    if (int.TryParse(xSuffix, out test) || int.TryParse(ySuffix, out test))
                    {
                        // if there is a numeric suffix for either x or y,
                        // use string comparison
                        return xName.CompareTo(yName);
                    }
                    else
                    {
                        // otherwise use reversed string comparison
                        return yName.CompareTo(xName);
                    }
                }
                else
                {
                    return yName.CompareTo(xName); // the log prefixes don't match, so just sort them somehow
                }
            }
        }
    }
}
