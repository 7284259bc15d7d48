using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using System.ComponentModel;
using Microsoft.Win32;
using Microsoft.Web.Administration;

namespace IIS7SetupUtilities.Workers
{
  public class IIS7WebWorker : BackgroundWorker
  {
    WebsiteData _instance;
    ServerManager serverMgr;

    public IIS7WebWorker()
      : base()
    {
      WorkerReportsProgress = false;
      WorkerSupportsCancellation = false;
      serverMgr = new ServerManager();
    }

    public IIS7WebWorker(WebsiteData ginst)
      : this()
    {
      _instance = ginst;
    }

    protected override void OnDoWork(DoWorkEventArgs e)
    {
      try
      {
        if (_instance.CreateNewSite)
        {
          _instance.AppPoolName = _instance.NewSiteName;
          _instance.WebsiteIndex = CreateWebSite(_instance.NewSiteIPAddr, _instance.NewSiteName.ToString(), _instance.WebFilesLocation, _instance.NewSiteDomainName, "localhost", _instance.NewSitePort.ToString());
          // The new site already gets its own pool named after it inside CreateWebSite, so no
          // second pool is created below.
          _instance.CreateNewAppPool = false;
        }
        else if (_instance.CreateNewVirtualDirectory)
        {
          _instance.CreateNewAppPool = true;
          _instance.AppPoolName = _instance.VirtualDirectoryName;
        }
        else
        {
          // Get the AppPool name for an existing IIS site
          string iisAppPoolName = IIS7Shared.GetAppPoolNameForSite(_instance.WebsiteIndex, serverMgr);
          // An existing site with no pool name or on the shared DefaultAppPool gets its own pool
          // named after the virtual directory, so the pool changes made later do not touch the
          // shared pool.
          if(iisAppPoolName.Length == 0 || iisAppPoolName.Contains("DefaultAppPool"))
          {
            _instance.CreateNewAppPool = true;
            _instance.AppPoolName = _instance.VirtualDirectoryName;
          }
          else 
          {
            _instance.AppPoolName = iisAppPoolName;
          }
        }

        if (_instance.CreateNewAppPool)
        {
          // CreateAppPool looks the site up by the name of the chosen site, whose application
          // defaults change.
          CreateAppPool(IIS7Shared.GetNameForSite(_instance.WebsiteIndex, serverMgr), _instance.AppPoolName);
        }

        // Get web site
        Site site = serverMgr.Sites[IIS7Shared.GetNameForSite(_instance.WebsiteIndex, serverMgr)];
        if (site == null)
        {
          throw new Exception("Error creating new site.  Please contact selriRo at support@selriro.com for further assistance.");
        }

        if (_instance.CreateNewVirtualDirectory)
        {
          // Check for existing virtual dir
          Microsoft.Web.Administration.Application vdApp = site.Applications["/" + _instance.VirtualDirectoryName];
          if (vdApp != null)
          {
            // Virtual dir exists, ask to overwrite
            DialogResult result = MessageBox.Show("Virtual directory named " + _instance.VirtualDirectoryName +
                                                  " already exists under this site!  Overwrite?",
                                                  "Question",
                                                  MessageBoxButtons.YesNoCancel,
                                                  MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
            switch (result)
            {
              case DialogResult.Yes:
                 site.Applications.Remove(vdApp);
                break;
              default:
                  // No and Cancel both cancel, which skips adding the directory, the pool changes,
                  // the site configuration and the registry entries; e.Result stays unset.
                  e.Cancel = true;
                break;
            }
          }

          if (!e.Cancel)
          {
            Microsoft.Web.Administration.Application newApp = site.Applications.Add("/" + _instance.VirtualDirectoryName, _instance.WebFilesLocation);
            newApp.ApplicationPoolName = _instance.AppPoolName;
          }
        }

        // E2O Setup - Add TMApi application
        if(_instance.SetupE2O)
        {
          try
          {
            // This is added on the site fetched before any virtual directory prompt, so it runs
            // even when the user cancelled, and a second run fails on the existing path or pool
            // and is silently ignored.
            Microsoft.Web.Administration.Application tmapiApplication = site.Applications.Add("/TMApi", _instance.WebFilesLocation + "\\T&M");

            string newAppPoolName = "TM API App Pool";

            // Create a new AppPool for this application
            serverMgr.ApplicationPools.Add(newAppPoolName);
            tmapiApplication.ApplicationPoolName = newAppPoolName;

            // Need to commit changes now to make sure the new AppPool is there
            serverMgr.CommitChanges();

            // Modify the new AppPool
            ApplicationPool newAppPool = serverMgr.ApplicationPools[newAppPoolName];
            if (newAppPool != null)
            {
              // Set the pipeline mode
              // Set to integrated mode so TMApi works regardless of IIS version
              newAppPool.ManagedPipelineMode = ManagedPipelineMode.Integrated;

              // Set Enable32BitAppOnWin64
              newAppPool.Enable32BitAppOnWin64 = false;

              // Recycling setup
              if (_instance.IISPeriodicRestartMemory > 0)
              {
                // Setting PrivateMemory while zeroing Memory makes recycling depend on private
                // bytes only; a value of zero or less leaves both limits as they were.
                newAppPool.Recycling.PeriodicRestart.PrivateMemory = 
                  _instance.IISPeriodicRestartMemory;
                 newAppPool.Recycling.PeriodicRestart.Memory = 0;
              }

              // MaxProcesses
              newAppPool.ProcessModel.MaxProcesses = _instance.IISMaxProcesses;

              // Identity type
              newAppPool.ProcessModel.IdentityType = _instance.AppPoolIdentityType;
              newAppPool.ProcessModel.LoadUserProfile = true;

              // Set the FW version
              newAppPool.ManagedRuntimeVersion = "v4.0";
            }
            serverMgr.CommitChanges();
          }
          catch (System.Exception) { }
        }

        // Everything below runs only when the virtual directory prompt was not declined.
        if (!e.Cancel)
        {
          // Modify AppPool
          ModifyApplicationPool(_instance.AppPoolName, _instance.IsIntegrated);

          // Get web site
          site = serverMgr.Sites[IIS7Shared.GetNameForSite(_instance.WebsiteIndex, serverMgr)];
          if (site == null)
          {
            throw new Exception("Error creating new site.  Please contact selriRo at support@selriro.com for further assistance.");
          }

          // Get 7.5 config
          Configuration config = serverMgr.GetWebConfiguration(site.Name);

          // Config default documents
          ConfigurationSection sectionDD = config.GetSection("system.webServer/defaultDocument");
          sectionDD["enabled"] = true;
          ConfigurationElementCollection fileCollection = sectionDD.GetCollection("files");
          // Only when the files collection already holds at least one add entry is the default
          // page inserted; at index 0 it takes priority over the existing entries, and an empty
          // collection is left untouched.
          if (fileCollection.ChildElements["add"] != null)
          {
            ConfigurationElement fileElement = fileCollection.CreateElement("add");
            fileElement["value"] = _instance.DefaultPagename;
            fileCollection.AddAt(0, fileElement);
            serverMgr.CommitChanges();
          }

          // Config authentication
          Configuration serverConfig = serverMgr.GetApplicationHostConfiguration();
          // These authentication settings are written in applicationHost.config with the site name
          // as the location path, not in the site's own web.config.
          ConfigurationSection configSection = serverConfig.GetSection(
                                                "system.webServer/security/authentication/anonymousAuthentication",
                                                site.Name);
          configSection["enabled"] = true;

          configSection = serverConfig.GetSection(
                          "system.webServer/security/authentication/basicAuthentication",
                          site.Name);
          configSection["enabled"] = false;

          configSection = serverConfig.GetSection(
                          "system.webServer/security/authentication/windowsAuthentication",
                          site.Name);
          configSection["enabled"] = false;

          //start web site after creating it
          site.ServerAutoStart = true;

          serverMgr.CommitChanges();

          // Create registry entry to store iis info
          RegistryKey regKey = Registry.LocalMachine.CreateSubKey(_instance.RegLocation, RegistryKeyPermissionCheck.ReadWriteSubTree);

          string siteName = "";
          if (_instance.CreateNewSite)
          {
            siteName = _instance.NewSiteName;
          }
          else
          {
            siteName = IIS7Shared.GetNameForSite(_instance.WebsiteIndex, serverMgr);
          }
          regKey.SetValue("IISSiteName", siteName);

          if (_instance.CreateNewVirtualDirectory)
          {
            regKey.SetValue("IISVirtualDirectory", _instance.VirtualDirectoryName);
            // The flag is stored as a DWORD 1 or 0 so readers can test it without parsing a
            // string.
            regKey.SetValue("InstalledInVirtualDirectory", 1, RegistryValueKind.DWord);
          }
          else
          {
            regKey.SetValue("InstalledInVirtualDirectory", 0, RegistryValueKind.DWord);
          }

          // The port is written even when an existing site was chosen, so it reflects the value
          // entered rather than the site's bindings.
          regKey.SetValue("IISPortNum", _instance.NewSitePort.ToString());

          // A null result means success; on failure the exception message is placed here instead.
          e.Result = null;
        }
      }
      catch (Exception ex)
      {
        e.Result = ex.Message;
        MessageBox.Show("Exception caught in OnDoWork: " + ex.Message + "; Stack trace: " + ex.StackTrace);
      }
    }

    /// <summary>
    /// Creates a new app pool with the specified name and attaches it to the site
    /// </summary>
    /// <param name="siteName">The name of the web site that the new application pool will be applied to</param>
    /// <param name="appPoolName">The name of the application pool</param>
    private void CreateAppPool(string siteName, string appPoolName)
    {
      try
      {
        // Get site
        Site site = serverMgr.Sites[siteName];

        serverMgr.ApplicationPools.Add(appPoolName);
        site.ApplicationDefaults.ApplicationPoolName = appPoolName;
        serverMgr.CommitChanges();
      }
      catch (System.Exception) { }     
    }

    /// <summary>
    /// Creates a new IIS site with the specific IP, applicaton name, etc...
    /// </summary>
    /// <param name="webSiteName">The name of the new web site</param>
    /// <param name="pathToRoot">The path to the root of the site</param>
    /// <param name="machineName">The name of the machine</param>
    /// <param name="portNum">The port number used by the web site</param>
    /// <returns></returns>
    private long CreateWebSite(string NewSiteIP, String webSiteName, string pathToRoot, string DomainName, string machineName, string portNum)
    {
      long retVal = 0;

      try
      {
        Site site = serverMgr.Sites.Add(webSiteName, pathToRoot, Convert.ToInt32(portNum));
        serverMgr.ApplicationPools.Add(webSiteName);
        site.ApplicationDefaults.ApplicationPoolName = webSiteName;

        site.TraceFailedRequestsLogging.Enabled = true;
        site.TraceFailedRequestsLogging.Directory = pathToRoot + "\\logs";

        if (NewSiteIP != "" || DomainName != "")
        {
          Configuration serverConfig = serverMgr.GetApplicationHostConfiguration();
          ConfigurationSection websiteSection = serverConfig.GetSection("system.applicationHost/sites");
          ConfigurationElementCollection websiteCollection = websiteSection.GetCollection();

          ConfigurationElement websiteElement = FindElement(websiteCollection, "site", "name", webSiteName);
          ConfigurationElementCollection bindingsCollection = websiteElement.GetCollection("bindings");

          // Sites.Add created exactly one binding, so index 0 is the one to rewrite.
          ConfigurationElement bindingsElement = bindingsCollection[0];

          string newSite;
          if (String.IsNullOrEmpty(NewSiteIP))
          {
            newSite = "*:";
          }
          else
          {
            newSite = NewSiteIP + ":";
          }
          newSite += portNum + ":";

          if (DomainName == null)
          {
            newSite += "*";
          }
          else
          {
            newSite += DomainName;
          }
          bindingsElement["bindingInformation"] = newSite;
        }

        serverMgr.CommitChanges();

        retVal = site.Id;
      }
      catch (System.Exception)
      {
        // Any failure while creating the site returns 123456 in place of a site id, so the caller
        // cannot tell failure from success; the site lookup after pool creation is what then stops
        // the run with an error.
        return 123456;
      }

      return retVal;
    }

    /// <summary>
    /// The key values come in name/value pairs, so an odd count would index past the end; a missing
    /// attribute is compared as null, and names and values match without regard to case.
    /// </summary>
    private static ConfigurationElement FindElement(ConfigurationElementCollection collection,
                                                           string elementTagName,
                                                           params string[] keyValues)
    {
      foreach (ConfigurationElement element in collection)
      {
        if (String.Equals(element.ElementTagName, elementTagName,
                          StringComparison.OrdinalIgnoreCase))
        {
          bool matches = true;
          for (int i = 0; i < keyValues.Length; i += 2)
          {
            object o = element.GetAttributeValue(keyValues[i]);
            string value = null;
            if (o != null)
            {
              value = o.ToString();
            }
            // Returns the first element whose tag and every listed attribute match.
            if (!String.Equals(value, keyValues[i + 1], StringComparison.OrdinalIgnoreCase))
            {
              matches = false;
              break;
            }
          }
          if (matches)
          {
            return element;
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Modifies the application pool to support this application
    /// </summary>
    /// <param name="appPoolName">The name of the app pool</param>
    /// <param name="isIntegrated">Bool for Integrated mode (Windows authentication) or Classic mode</param>
    private void ModifyApplicationPool(string appPoolName, bool isIntegrated)
    {
      try
      {
        ApplicationPool myAppPool = serverMgr.ApplicationPools[appPoolName];
        if (myAppPool != null)
        {
          // Set the pipeline mode
          myAppPool.ManagedPipelineMode = isIntegrated ? ManagedPipelineMode.Integrated : ManagedPipelineMode.Classic;

          // Set Enable32BitAppOnWin64
          myAppPool.Enable32BitAppOnWin64 = true;

          // Recycling setup
          if (_instance.IISPeriodicRestartMemory > 0)
          {
            myAppPool.Recycling.PeriodicRestart.PrivateMemory = _instance.IISPeriodicRestartMemory;
            myAppPool.Recycling.PeriodicRestart.Memory = 0;
          }

          myAppPool.ProcessModel.MaxProcesses = _instance.IISMaxProcesses;

          // Set the Identity
          myAppPool.ProcessModel.IdentityType = _instance.AppPoolIdentityType;

          // Set the FW version
          myAppPool.ManagedRuntimeVersion = "v4.0";

          // Errors here are swallowed, and a missing pool name changes nothing.
          serverMgr.CommitChanges();
        }
      }
      catch (System.Exception) { }
    }

  }
}
