using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using IIS7SetupUtilities.Utilities;
using Microsoft.Web.Administration;

namespace IIS7SetupUtilities
{
    /// <summary>
    /// Settings for one portal instance, saved to and loaded from WebsiteDataInstances.xml beside
    /// the running program.
    /// </summary>
    public class WebsiteData
    {


        #region declarations
        // website instance specific variables
        private string _InstanceName = "B1CustomerPortal";
        private string _WebFilesLocation = "C:\\Program Files\\selriRo\\B1 Customer Portal\\";

 

        private string _DBServer = "(local)";
        private string _DBUser = "sa";
        private string _DBPassword = "";
        private int _DBCommandTimeout = 600;
        private string _DBName = "CustomerPortal";

        


        private string _DBWebUser = "sa";
        private string _DBWebPassword = "";

        /// <summary>
        /// Used as the password for encrypting DBPassword and DBWebPassword on save; it is written
        /// to the same file as the ciphertext.
        /// </summary>
        private string _PrivateKey = "";

        private bool _EncryptConnection = true;

        private bool _CreateNewVirtualDirectory = false;
        private string _VirtualDirectoryName = "B1CustPortal";

        
        private long _WebsiteIndex = 1;

        /// <summary>
        /// Only instances with this set are written by WriteInstances; everything loaded by
        /// ReadInstances has it set.
        /// </summary>
        private bool _Completed = false; //tells us we are dealing with website instance that actually exists.

        private bool _CreateNewSite = true;
        private string _NewSiteName = "Customer Portal";
        private string _NewSiteIPAddr = "127.0.0.1";
        private int _NewSitePort = 4202;

        private bool _CreateNewAppPool = false;
        private string _AppPoolName = "CustPortal";

        

        private string _NewSiteDomainName = "localhost";
        private int _IISMaxProcesses = 1;
        private int _IISPeriodicRestartMemory = 0;

        private ProcessModelIdentityType _AppPoolIdentityType =  Microsoft.Web.Administration.ProcessModelIdentityType.NetworkService;

        private string _DefaultPagename = "index.aspx"; 

        private string _RegLocation = "Software\\selriRo Solutions\\zed Customer Portal";
        


        #endregion
        #region properties
        public string InstanceName
        {
            get { return _InstanceName; }
            set { _InstanceName = value; }
        }
        
        public string WebFilesLocation
        {
            get { return _WebFilesLocation; }
            set { _WebFilesLocation = value; }
        }
        
        
        public string DBServer
        {
            get { return _DBServer; }
            set { _DBServer = value; }
        }

        public string DBUser
        {
            get { return _DBUser; }
            set { _DBUser = value; }
        }

        public string DBPassword
        {
            get { return _DBPassword; }
            set { _DBPassword = value; }
        }

        public int DBCommandTimeout
        {
            get { return _DBCommandTimeout; }
            set { _DBCommandTimeout = value; }
        }

        public string DBName
        {
            get { return _DBName; }
            set { _DBName = value; }
        }


        public string DBWebUser
        {
            get { return _DBWebUser; }
            set { _DBWebUser = value; }
        }

        public string DBWebPassword
        {
            get { return _DBWebPassword; }
            set { _DBWebPassword = value; }
        }

        public string PrivateKey
        {
            get { return _PrivateKey; }
            set { _PrivateKey = value; }
        }

        public bool EncryptConnection
        {
            get { return _EncryptConnection; }
            set { _EncryptConnection = value; }
        }

        public bool CreateNewVirtualDirectory
        {
            get { return _CreateNewVirtualDirectory; }
            set { _CreateNewVirtualDirectory = value; }
        }
        public string VirtualDirectoryName
        {
            get { return _VirtualDirectoryName; }
            set { _VirtualDirectoryName = value; }
        }
        public bool IsIntegrated { get; set; }
        public bool SetupE2O { get; set; }

        public long WebsiteIndex
        {
            get { return _WebsiteIndex; }
            set { _WebsiteIndex = value; }
        }

        public bool Completed
        {
            get { return _Completed; }
            set { _Completed = value; }
        }

        public bool CreateNewSite
        {
            get { return _CreateNewSite; }
            set { _CreateNewSite = value; }
        }

        public string NewSiteName
        {
            get { return _NewSiteName; }
            set { _NewSiteName = value; }
        }

        public string NewSiteIPAddr
        {
            get { return _NewSiteIPAddr; }
            set { _NewSiteIPAddr = value; }
        }

        public int NewSitePort
        {
            get { return _NewSitePort; }
            set { _NewSitePort = value; }
        }


        public bool CreateNewAppPool
        {
            get { return _CreateNewAppPool; }
            set { _CreateNewAppPool = value; }
        }

        public string AppPoolName
        {
            get { return _AppPoolName; }
            set { _AppPoolName = value; }
        }

        public string NewSiteDomainName
        {
            get { return _NewSiteDomainName; }
            set { _NewSiteDomainName = value; }
        }

        public int IISMaxProcesses
        {
            get { return _IISMaxProcesses; }
            set { _IISMaxProcesses = value; }
        }

        public int IISPeriodicRestartMemory
        {
            get { return _IISPeriodicRestartMemory; }
            set { _IISPeriodicRestartMemory = value; }
        }

        public ProcessModelIdentityType AppPoolIdentityType
        {
            get { return _AppPoolIdentityType; }
            set { _AppPoolIdentityType = value; }
        }

        public string DefaultPagename
        {
            get { return _DefaultPagename; }
            set { _DefaultPagename = value; }
        }

        public string RegLocation
        {
            get { return _RegLocation; }
            set { _RegLocation = value; }
        }

        #endregion





        #region constructors

        public WebsiteData(string instancename)
        {
            _InstanceName = instancename;

        }


        #endregion





        #region instancing
        /// <summary>
        /// Rewrites the whole file from the list, so any instance left out or not Completed
        /// disappears from it; returns false on any error, and the writer is left unclosed in that
        /// case.
        /// </summary>
        public static bool WriteInstances(List<WebsiteData> instancelist)
        {
            try
            {
                XmlTextWriter TW = new XmlTextWriter(AppDomain.CurrentDomain.BaseDirectory + "WebsiteDataInstances.xml", System.Text.Encoding.Unicode);
                TW.Formatting = Formatting.Indented;
                TW.WriteStartDocument();
                TW.WriteStartElement("WebsiteDataInstances");

                foreach (WebsiteData A in instancelist)
                {
                    //ONLY WRITE INSTANCES THAT ARE ACTUALLY ADDED, DELETED ONES MUST BE REMOVED!!!
                    if (A._Completed)
                    {
                        TW.WriteStartElement("WebsiteData");
                        TW.WriteAttributeString("WebsiteDataName", A.InstanceName);

                        TW.WriteAttributeString("PrivateKey", A.PrivateKey);
                        
                        TW.WriteAttributeString("WebFilesLocation", A.WebFilesLocation);
                        TW.WriteAttributeString("DBServer", A.DBServer);
                        TW.WriteAttributeString("DBUser", A.DBUser);
                        // An empty password or empty PrivateKey is stored as an empty string, and
                        // reads back as empty.
                        TW.WriteAttributeString("DBPassword", RMEncryption.EncryptString(A.DBPassword,A.PrivateKey));
                        TW.WriteAttributeString("DBName", A.DBName);
                        TW.WriteAttributeString("DBWebUser", A.DBWebUser);
                        TW.WriteAttributeString("DBWebPassword", RMEncryption.EncryptString(A.DBWebPassword,A.PrivateKey));

                        TW.WriteAttributeString("DBCommandTimeout", A.DBCommandTimeout.ToString());
                        TW.WriteAttributeString("EncryptConnection", A.EncryptConnection.ToString());
                        TW.WriteAttributeString("CreateNewVirtualDirectory", A.CreateNewVirtualDirectory.ToString());
                        TW.WriteAttributeString("VirtualDirectoryName", A.VirtualDirectoryName);
                        TW.WriteAttributeString("WebsiteIndex", A.WebsiteIndex.ToString());


                        TW.WriteAttributeString("CreateNewSite", A.CreateNewSite.ToString());
                        // A null value in any of these string properties throws from ToString,
                        // failing the whole write.
                        TW.WriteAttributeString("NewSiteName", A.NewSiteName.ToString());
                        TW.WriteAttributeString("NewSiteIPAddr", A.NewSiteIPAddr.ToString());
                        TW.WriteAttributeString("NewSitePort", A.NewSitePort.ToString());
                        TW.WriteAttributeString("CreateNewAppPool", A.CreateNewAppPool.ToString());
                        TW.WriteAttributeString("AppPoolName", A.AppPoolName.ToString());


                        TW.WriteAttributeString("NewSiteDomainName", A.NewSiteDomainName.ToString());

                        TW.WriteAttributeString("IISMaxProcesses", A.IISMaxProcesses.ToString());
                        TW.WriteAttributeString("IISPeriodicRestartMemory", A.IISPeriodicRestartMemory.ToString());
                        TW.WriteAttributeString("AppPoolIdentityType", A.AppPoolIdentityType.ToString());
                        TW.WriteAttributeString("DefaultPagename", A.DefaultPagename.ToString());

                        TW.WriteAttributeString("RegLocation", A.RegLocation.ToString());


                        TW.WriteEndElement();

                    }

                }
                TW.WriteEndElement();
                TW.WriteEndDocument();
                TW.Flush();
                TW.Close();


                return true;
            }
            catch (Exception ex)
            {


                string debug = ex.ToString();
                return false;
            }
        }


        /// <summary>
        /// An absent file gives an empty list; any other load or parse error, or a missing
        /// attribute, is not caught and propagates to the caller.
        /// </summary>
        public static List<WebsiteData> ReadInstances()
        {


            //instantiate return value, and fill from broker
            List<WebsiteData> returnlist = new List<WebsiteData>();



            string filename = AppDomain.CurrentDomain.BaseDirectory + "WebsiteDataInstances.xml";
            XmlDocument readdoc = new XmlDocument();
            try
            {

                readdoc.Load(filename);

                foreach (XmlNode s in readdoc.GetElementsByTagName("WebsiteData"))
                {
                    WebsiteData newobj = new WebsiteData("_newfromreadinstances");

                    // Each attribute is required; a missing one makes Attributes return null and
                    // throws NullReferenceException.
                    newobj.InstanceName = s.Attributes["WebsiteDataName"].Value;

                    newobj.PrivateKey = s.Attributes["PrivateKey"].Value;
                    newobj.WebFilesLocation = s.Attributes["WebFilesLocation"].Value;
                    newobj.DBServer = s.Attributes["DBServer"].Value;
                    newobj.DBUser = s.Attributes["DBUser"].Value;
                    // PrivateKey must be read before the passwords because it is the decryption
                    // password.
                    newobj.DBPassword = RMEncryption.DecryptString(s.Attributes["DBPassword"].Value, newobj.PrivateKey);
                    newobj.DBName = s.Attributes["DBName"].Value;
                    newobj.DBWebUser = s.Attributes["DBWebUser"].Value;
                    newobj.DBWebPassword = RMEncryption.DecryptString(s.Attributes["DBWebPassword"].Value, newobj.PrivateKey);
                    newobj.DBCommandTimeout = Convert.ToInt32(s.Attributes["DBCommandTimeout"].Value);
                    newobj.EncryptConnection = Convert.ToBoolean(s.Attributes["EncryptConnection"].Value);
                    newobj.CreateNewVirtualDirectory = Convert.ToBoolean(s.Attributes["CreateNewVirtualDirectory"].Value);
                    newobj.VirtualDirectoryName = s.Attributes["VirtualDirectoryName"].Value;
                    // WebsiteIndex is a long but is parsed as Int32, so values above
                    // Int32.MaxValue fail to load.
                    newobj.WebsiteIndex = Convert.ToInt32(s.Attributes["WebsiteIndex"].Value);
                    newobj.Completed = true; //its completed, if its not in here its not real;

                    newobj.CreateNewSite = Convert.ToBoolean(s.Attributes["CreateNewSite"].Value);
                    newobj.NewSiteName = s.Attributes["NewSiteName"].Value;
                    newobj.NewSiteIPAddr = s.Attributes["NewSiteIPAddr"].Value;
                    newobj.NewSitePort = Convert.ToInt32(s.Attributes["NewSitePort"].Value);
                    newobj.CreateNewAppPool = Convert.ToBoolean(s.Attributes["CreateNewAppPool"].Value);
                    newobj.AppPoolName = s.Attributes["AppPoolName"].Value;
                    newobj.NewSiteDomainName = s.Attributes["NewSiteDomainName"].Value;
                    newobj.IISMaxProcesses = Convert.ToInt32(s.Attributes["IISMaxProcesses"].Value);
                    newobj.IISPeriodicRestartMemory = Convert.ToInt32(s.Attributes["IISPeriodicRestartMemory"].Value);
                    // Enum.Parse is case sensitive here and expects the name written by the enum
                    // ToString on save.
                    newobj.AppPoolIdentityType = (ProcessModelIdentityType)Enum.Parse(typeof(ProcessModelIdentityType), s.Attributes["AppPoolIdentityType"].Value);
                    newobj.DefaultPagename = s.Attributes["DefaultPagename"].Value;
                    newobj.RegLocation = s.Attributes["RegLocation"].Value;
                    returnlist.Add(newobj);
                   

                }





            }
            catch (FileNotFoundException ex)
            {
                string message = ex.Message;
            }

            return returnlist;
        }



        #endregion instancing



    }
}
