using System;
using Microsoft.Web.Administration;


namespace IIS7SetupUtilities.Workers
{
    /// <summary>
    /// Common items that are IIS 7.0 specific
    /// </summary>
    public static class IIS7Shared
    {
        /// <summary>
        /// Find AppPool Name for a specific WebSite
        /// </summary>
        /// <param name="SiteName"></param>
        /// <returns></returns>
        public static string GetAppPoolNameForSite(string SiteName, ServerManager serverMgr)
        {

            // Looks up the pool used by the site's root application.
            Application app = serverMgr.Sites[SiteName].Applications["/"];
            return app.ApplicationPoolName;


        }



        /// <summary>
        /// Find AppPool Name for a specific WebSite ID
        /// </summary>
        /// <param name="SiteID"></param>
        /// <returns></returns>
        public static string GetAppPoolNameForSite(long SiteID, ServerManager serverMgr)
        {

            string retname = "";

            // The pool is taken from the site's root application; an empty name comes back when
            // the site or its root application is not found.
            string siteName = GetNameForSite(SiteID, serverMgr);

            if (siteName != "")
            {
                Application app = serverMgr.Sites[siteName].Applications["/"];
                if (app != null)
                {
                    retname = app.ApplicationPoolName;
                }
            }
            return retname;

        }


        /// <summary>
        /// Get the siteName for the site
        /// </summary>
        /// <param name="SiteIdentifier"></param>
        /// <returns></returns>
        public static string GetNameForSite(long SiteIdentifier, ServerManager serverMgr)
        {


            // An unknown ID gives an empty name, which the empty check in GetAppPoolNameForSite
            // catches.
            string retname = "";
            //loop thru, matching sites
            foreach (Site site in serverMgr.Sites)
            {

                if (site.Id == SiteIdentifier)
                {
                    retname = site.Name;
                }

            }
            return retname;
        }

        /// <summary>
        /// Get the ID for the site
        /// </summary>
        /// <param name="siteName"></param>
        /// <returns></returns>
        public static long GetIDForSite(string siteName, ServerManager serverMgr)
        {


            long retval = -1;
            //loop thru, matching sites
            foreach (Site site in serverMgr.Sites)
            {

                // Name matching is case sensitive and the last matching site wins; no match
                // returns -1.
                if (site.Name.Equals(siteName))
                {
                    retval = site.Id;
                }

            }
            return retval;
        }


    }
}
