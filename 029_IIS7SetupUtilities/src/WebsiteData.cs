/*
 * Holds the install settings for one portal instance: web file location, database credentials, IIS
 * site, binding, application pool and virtual directory. It also saves and loads a list of these
 * to WebsiteDataInstances.xml in the application base directory. WriteInstances writes one element
 * per instance marked Completed, encrypting both database passwords with RMEncryption keyed by
 * that instance's own PrivateKey. That key is stored in the same element. ReadInstances reverses
 * this attribute by attribute and marks every loaded instance Completed, so attribute names must
 * stay identical in both methods.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using IIS7SetupUtilities.Utilities;
using Microsoft.Web.Administration;

namespace IIS7SetupUtilities
{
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

        


        /// <summary>
        /// Second set of database credentials, kept apart from _DBUser and _DBPassword. Its
        /// password is encrypted on save the same way.
        /// </summary>
        private string _DBWebUser = "sa";
        private string _DBWebPassword = "";

        /// <summary>
        /// Used as the password for RMEncryption when saving and loading. When it is empty,
        /// EncryptString returns "", so both passwords are written as empty attributes and read
        /// back as "".
        /// </summary>
        private string _PrivateKey = "";

        private bool _EncryptConnection = true;

        private bool _CreateNewVirtualDirectory = false;
        private string _VirtualDirectoryName = "B1CustPortal";

        
        /// <summary>
        /// Saved as text and read back through Convert.ToInt32, so a value outside the int range
        /// makes ReadInstances throw OverflowException.
        /// </summary>
        private long _WebsiteIndex = 1;

        /// <summary>
        /// WriteInstances skips instances where this is false, and ReadInstances sets it true on
        /// every instance it loads.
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

        /// <summary>
        /// Saved by enum member name through ToString and restored with Enum.Parse.
        /// </summary>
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
        /// <summary>
        /// This auto-property and the next are not written by WriteInstances, so they come back
        /// false on every instance from ReadInstances.
        /// </summary>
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

        /// <summary>
        /// Sets only the instance name; every other setting keeps its field default until assigned.
        /// </summary>
        public WebsiteData(string instancename)
        {
            _InstanceName = instancename;

        }


        #endregion





        #region instancing
        /// <summary>
        /// Overwrites the XML file with UTF-16 (Unicode) encoding. Returns true once the document
        /// is flushed and closed, or false if any exception occurs while writing.
        /// </summary>
        public static bool WriteInstances(List<WebsiteData> instancelist)
        {
            try
            {
                XmlTextWriter writer = new XmlTextWriter(AppDomain.CurrentDomain.BaseDirectory + "WebsiteDataInstances.xml", System.Text.Encoding.Unicode);
                writer.Formatting = Formatting.Indented;
                writer.WriteStartDocument();
                writer.WriteStartElement("WebsiteDataInstances");

                foreach (WebsiteData instance in instancelist)
                {
                    //ONLY WRITE INSTANCES THAT ARE ACTUALLY ADDED, DELETED ONES MUST BE REMOVED!!!
                    if (instance._Completed)
                    {
                        writer.WriteStartElement("WebsiteData");
                        writer.WriteAttributeString("WebsiteDataName", instance.InstanceName);

                        writer.WriteAttributeString("PrivateKey", instance.PrivateKey);
                        
                        writer.WriteAttributeString("WebFilesLocation", instance.WebFilesLocation);
                        writer.WriteAttributeString("DBServer", instance.DBServer);
                        writer.WriteAttributeString("DBUser", instance.DBUser);
                        // Each password is encrypted with the instance's PrivateKey; ReadInstances
                        // needs that key to decrypt it.
                        writer.WriteAttributeString("DBPassword", RMEncryption.EncryptString(instance.DBPassword,instance.PrivateKey));
                        writer.WriteAttributeString("DBName", instance.DBName);
                        writer.WriteAttributeString("DBWebUser", instance.DBWebUser);
                        writer.WriteAttributeString("DBWebPassword", RMEncryption.EncryptString(instance.DBWebPassword,instance.PrivateKey));

                        writer.WriteAttributeString("DBCommandTimeout", instance.DBCommandTimeout.ToString());
                        // Booleans are written as "True" or "False", which Convert.ToBoolean
                        // accepts when reading.
                        writer.WriteAttributeString("EncryptConnection", instance.EncryptConnection.ToString());
                        writer.WriteAttributeString("CreateNewVirtualDirectory", instance.CreateNewVirtualDirectory.ToString());
                        writer.WriteAttributeString("VirtualDirectoryName", instance.VirtualDirectoryName);
                        writer.WriteAttributeString("WebsiteIndex", instance.WebsiteIndex.ToString());


                        writer.WriteAttributeString("CreateNewSite", instance.CreateNewSite.ToString());
                        // This and the following .ToString() calls dereference the property, so a
                        // null value here throws. That exception is caught, and WriteInstances
                        // returns false.
                        writer.WriteAttributeString("NewSiteName", instance.NewSiteName.ToString());
                        writer.WriteAttributeString("NewSiteIPAddr", instance.NewSiteIPAddr.ToString());
                        writer.WriteAttributeString("NewSitePort", instance.NewSitePort.ToString());
                        writer.WriteAttributeString("CreateNewAppPool", instance.CreateNewAppPool.ToString());
                        writer.WriteAttributeString("AppPoolName", instance.AppPoolName.ToString());


                        writer.WriteAttributeString("NewSiteDomainName", instance.NewSiteDomainName.ToString());

                        writer.WriteAttributeString("IISMaxProcesses", instance.IISMaxProcesses.ToString());
                        writer.WriteAttributeString("IISPeriodicRestartMemory", instance.IISPeriodicRestartMemory.ToString());
                        writer.WriteAttributeString("AppPoolIdentityType", instance.AppPoolIdentityType.ToString());
                        writer.WriteAttributeString("DefaultPagename", instance.DefaultPagename.ToString());

                        writer.WriteAttributeString("RegLocation", instance.RegLocation.ToString());


                        writer.WriteEndElement();

                    }

                }
                writer.WriteEndElement();
                writer.WriteEndDocument();
                writer.Flush();
                writer.Close();


                return true;
            }
            catch (Exception ex)
            {


                // The exception text stays in this local; the caller only sees false.
                string debug = ex.ToString();
                return false;
            }
        }


        /// <summary>
        /// Rebuilds the list in file order. A missing file gives an empty list. Any other failure
        /// propagates to the caller, including malformed XML, a missing attribute (Attributes[...]
        /// returns null and .Value throws NullReferenceException) or an unparsable number, and the
        /// instances parsed so far are discarded.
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

                // GetElementsByTagName matches WebsiteData elements at any depth, not only direct
                // children of the root.
                foreach (XmlNode instanceNode in readdoc.GetElementsByTagName("WebsiteData"))
                {
                    // The placeholder name is replaced on the next line by the saved one.
                    WebsiteData newobj = new WebsiteData("_newfromreadinstances");

                    newobj.InstanceName = instanceNode.Attributes["WebsiteDataName"].Value;

                    // PrivateKey must be read before the two password attributes, because
                    // DecryptString uses it.
                    newobj.PrivateKey = instanceNode.Attributes["PrivateKey"].Value;
                    newobj.WebFilesLocation = instanceNode.Attributes["WebFilesLocation"].Value;
                    newobj.DBServer = instanceNode.Attributes["DBServer"].Value;
                    newobj.DBUser = instanceNode.Attributes["DBUser"].Value;
                    newobj.DBPassword = RMEncryption.DecryptString(instanceNode.Attributes["DBPassword"].Value, newobj.PrivateKey);
                    newobj.DBName = instanceNode.Attributes["DBName"].Value;
                    newobj.DBWebUser = instanceNode.Attributes["DBWebUser"].Value;
                    newobj.DBWebPassword = RMEncryption.DecryptString(instanceNode.Attributes["DBWebPassword"].Value, newobj.PrivateKey);
                    // Numbers and booleans are parsed with Convert, which throws FormatException
                    // on text it cannot read.
                    newobj.DBCommandTimeout = Convert.ToInt32(instanceNode.Attributes["DBCommandTimeout"].Value);
                    newobj.EncryptConnection = Convert.ToBoolean(instanceNode.Attributes["EncryptConnection"].Value);
                    newobj.CreateNewVirtualDirectory = Convert.ToBoolean(instanceNode.Attributes["CreateNewVirtualDirectory"].Value);
                    newobj.VirtualDirectoryName = instanceNode.Attributes["VirtualDirectoryName"].Value;
                    newobj.WebsiteIndex = Convert.ToInt32(instanceNode.Attributes["WebsiteIndex"].Value);
                    newobj.Completed = true; //its completed, if its not in here its not real;

                    newobj.CreateNewSite = Convert.ToBoolean(instanceNode.Attributes["CreateNewSite"].Value);
                    newobj.NewSiteName = instanceNode.Attributes["NewSiteName"].Value;
                    newobj.NewSiteIPAddr = instanceNode.Attributes["NewSiteIPAddr"].Value;
                    newobj.NewSitePort = Convert.ToInt32(instanceNode.Attributes["NewSitePort"].Value);
                    newobj.CreateNewAppPool = Convert.ToBoolean(instanceNode.Attributes["CreateNewAppPool"].Value);
                    newobj.AppPoolName = instanceNode.Attributes["AppPoolName"].Value;
                    newobj.NewSiteDomainName = instanceNode.Attributes["NewSiteDomainName"].Value;
                    newobj.IISMaxProcesses = Convert.ToInt32(instanceNode.Attributes["IISMaxProcesses"].Value);
                    newobj.IISPeriodicRestartMemory = Convert.ToInt32(instanceNode.Attributes["IISPeriodicRestartMemory"].Value);
                    // The stored name must match a member of ProcessModelIdentityType exactly,
                    // since Enum.Parse is case-sensitive here. Any other name throws
                    // ArgumentException.
                    newobj.AppPoolIdentityType = (ProcessModelIdentityType)Enum.Parse(typeof(ProcessModelIdentityType), instanceNode.Attributes["AppPoolIdentityType"].Value);
                    newobj.DefaultPagename = instanceNode.Attributes["DefaultPagename"].Value;
                    newobj.RegLocation = instanceNode.Attributes["RegLocation"].Value;
                    returnlist.Add(newobj);
                   

                }





            }
            catch (FileNotFoundException ex)
            {
                // Only a missing file is absorbed here, so the empty list is returned.
                string message = ex.Message;
            }

            return returnlist;
        }



        #endregion instancing



    }
}
