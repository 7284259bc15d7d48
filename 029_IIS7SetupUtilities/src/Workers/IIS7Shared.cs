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

            // Looks up a pool named after the site; a missing pool gives null and Name then
            // throws.
            ApplicationPool pool = serverMgr.ApplicationPools[SiteName];
            return pool.Name;


        }



        /// <summary>
        /// Find AppPool Name for a specific WebSite ID
        /// </summary>
        /// <param name="SiteID"></param>
        /// <returns></returns>
        public static string GetAppPoolNameForSite(long SiteID, ServerManager serverMgr)
        {

            string retname = "";

            // The lookup assumes the pool shares the site's name; otherwise an empty name comes
            // back and the caller keeps the pool.
            string siteName = GetNameForSite(SiteID, serverMgr);

            if (siteName != "")
            {
                ApplicationPool pool = serverMgr.ApplicationPools[siteName];
                if (pool != null)
                {
                    retname = pool.Name;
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


            // An unknown ID falls back to "Default Web Site" rather than empty, so the empty check
            // in GetAppPoolNameForSite does not catch it.
            string retname = "Default Web Site";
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
