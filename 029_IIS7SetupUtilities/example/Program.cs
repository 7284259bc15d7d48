// Example for 029_IIS7SetupUtilities: sets up the customer portal site with its app pool, or
// removes it again, through the IIS stand-in (its configuration file is applicationHost.config
// beside this program).
//   mono IIS7SetupExample.exe create "Customer Portal" /path/to/site 4202
//   mono IIS7SetupExample.exe delete "Customer Portal"
using System;
using System.Threading;
using IIS7SetupUtilities.Workers;

namespace IIS7SetupUtilities.Example
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length == 2 && args[0] == "delete")
            {
                bool deleted = new IIS7SetupUtilities().DeleteWebSite(args[1], "/");
                Console.WriteLine(deleted ? "Site removed." : "Site not found.");
                return deleted ? 0 : 1;
            }
            if (args.Length != 4 || args[0] != "create")
            {
                Console.WriteLine("usage: create <site name> <web folder> <port> | delete <site name>");
                return 2;
            }

            WebsiteData site = new WebsiteData("B1CustomerPortal");
            site.NewSiteName = args[1];
            site.WebFilesLocation = args[2];
            site.NewSitePort = int.Parse(args[3]);

            object result = null;
            ManualResetEvent done = new ManualResetEvent(false);
            IIS7WebWorker worker = new IIS7WebWorker(site);
            worker.RunWorkerCompleted += (sender, e) => { result = e.Error != null ? e.Error.Message : e.Result; done.Set(); };
            worker.RunWorkerAsync();
            done.WaitOne();

            Console.WriteLine(result == null ? "Site " + site.NewSiteName + " created with id " + site.WebsiteIndex + "." : "Failed: " + result);
            return result == null ? 0 : 1;
        }
    }
}
