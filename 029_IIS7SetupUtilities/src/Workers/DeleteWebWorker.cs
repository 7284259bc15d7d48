using System;
using System.Collections.Generic;
using Microsoft.Web.Administration;



namespace IIS7SetupUtilities.Workers
{
    /// <summary>
    /// Removes a portal application, or its whole site, from IIS and then its app pool when nothing
    /// else uses it.
    /// </summary>
    public class DeleteWebWorker
    {

        #region declarations
        private ServerManager serverMgr;
        int webSiteID = -1;
        string virtualDirectoryName = string.Empty;

        #endregion


        #region constructors
        public DeleteWebWorker()
        {
            serverMgr = new ServerManager();

        }


        public DeleteWebWorker(string siteName, string virtualDirectory):this()
        {
            // A site name that is not found gives an ID of -1, which makes DoWork return false.
            webSiteID = Convert.ToInt32(IIS7Shared.GetIDForSite(siteName, serverMgr));

            virtualDirectoryName = virtualDirectory;


        }
        #endregion
        

        #region methods
        /// <summary>
        /// Performs all the iteslf workings of the server.
        /// </summary>
        /// <returns></returns>
        public bool DoWork()
        {
            try
            {

                if (webSiteID < 0)
                {

                    return false;
                }  //invalid identifier

                //grab the name for reporting
                string sSiteName = IIS7Shared.GetNameForSite(webSiteID, serverMgr);

                //find the site object, we need it to test for applications quantity and ultimately remove the application or website completely
                Site site = GetSiteById(webSiteID);


                //get appool name for this application in order remove it if its required
                string appPoolName = this.virtualDirectoryName.Equals("/") ? IIS7Shared.GetAppPoolNameForSite(webSiteID, serverMgr) : site.Applications[this.virtualDirectoryName].ApplicationPoolName;

                //set true by default
                bool bRemoveApppool = true;

                // An empty pool name or any name containing DefaultAppPool is never removed.
                if (appPoolName.Length == 0 || appPoolName.Contains("DefaultAppPool"))
                    bRemoveApppool = false;   //Default app pool, must not be removed


                //Count websites referring to app pool
                int iAppCnt = 0;

                foreach (Site currentSite in serverMgr.Sites)
                {
                    foreach (Application currentApp in currentSite.Applications)
                    {
                        // This count includes the application being removed, so a pool used by
                        // exactly one application counts 1 and is still removed.
                        if (currentApp.ApplicationPoolName.Equals(appPoolName))
                        {
                            iAppCnt++;

                        }
                    }
                }

                if (iAppCnt > 1) bRemoveApppool = false; //App pool is used by numerous applications, do not remove app pool!!

                // A non-root path removes just that application; removing the root application is
                // never done directly, and the site is deleted only when the root is its sole
                // application.
                if (!this.virtualDirectoryName.Equals("/"))
                {
                    Application app = site.Applications[this.virtualDirectoryName];
                    site.Applications.Remove(app);
                    // Commits the application removal before the pool is removed, so the pool
                    // change is committed separately below.
                    serverMgr.CommitChanges(); //COMMIT HERE!
                    serverMgr = new ServerManager();
                }
                else if (site.Applications.Count == 1)
                {

                    //DEL COMPLETE WEBSITE AS ITS NOT USED?????
                    DeleteWebSite(webSiteID);

                }
                else
                {
                    bRemoveApppool = false;
                }



                //IF TO KILL APP POOL
                //---finally remove app pool if reqd
                if (bRemoveApppool) RemoveAppPool(appPoolName);


                serverMgr.CommitChanges();

                return true;

            }
            catch (Exception)
            {
                return false;

            }
        }

        private Site GetSiteById(int webSiteID)
        {

            foreach (Site site in serverMgr.Sites)
            {

                if (site.Id == webSiteID)
                    return site;
            }

            throw new Exception(string.Format("Site for ID {0} not found", webSiteID));
        }




        void RemoveAppPool(string appPoolName)
        {
            string.Format("\nRemoving application pool named " + appPoolName);

            try
            {
                // An unknown pool name makes Remove throw, which is swallowed so removal of the
                // site still reports success.
                serverMgr.ApplicationPools.Remove(serverMgr.ApplicationPools[appPoolName]);


            }
            catch (Exception)
            {
            }
        }



        private bool DeleteWebSite(string webSiteName)
        {
            try
            {
                serverMgr.Sites.Remove(serverMgr.Sites[webSiteName]);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private bool DeleteWebSite(int webSiteID)
        {
            try
            {
                serverMgr.Sites.Remove(GetSiteById(webSiteID));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }






        #endregion methods



    }
}
