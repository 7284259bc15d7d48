/*
 * Wraps deletion: builds a DeleteWebWorker from the site and virtual directory names and returns
 * the bool its DoWork call gives.
 */
using IIS7SetupUtilities.Workers;

namespace IIS7SetupUtilities
{
        public class IIS7SetupUtilities
        {
            public bool DeleteWebSite(string siteName, string virtualDirectoryName)
            {
                DeleteWebWorker worker = new DeleteWebWorker(siteName, virtualDirectoryName);
                return worker.DoWork();
            }
        } 
    
}
