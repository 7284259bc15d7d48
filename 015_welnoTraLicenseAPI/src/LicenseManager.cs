/*
 * Manages a signed XML license stored through the licensing service, and the module assignments
 * derived from it. Licenses are serialized from a LicenseContainer and signed with an RSA key from
 * the machine key store. They are checked later against a public key embedded as an assembly
 * resource. Installing a verified license stores its text, deletes all assignments and installed
 * modules, recreates modules from the license and reapplies the user assignments captured during
 * the delete. Validation combines the signature, a comparison of the connection string's data
 * source with the server name the service reports, and a module-by-module comparison with the
 * installed modules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Security.Cryptography.Xml;
using System.IO;
using System.IO.IsolatedStorage;
using System.Security.Cryptography;
using System.Reflection;
using welnoTra.BLL;
using welnoTra.DAL;
using System.Data.SqlClient;


namespace welnoTra.LicenseAPI
{
    public class LicenseManager
    {
        /// <summary>
        /// Set only by the connection-string constructor; the parameterless constructor leaves this
        /// and ValidationErrors unassigned.
        /// </summary>
        private welnoTraLicensingService service;
        /// <summary>
        /// Key container name SignLicenseXML uses to find the signing RSA key in the machine key
        /// store.
        /// </summary>
        public const string LICENSE_DBNAME = "welnoTraLicensing";
        private string LICENSE_FILE_NAME = System.Environment.MachineName + "_welnoTra.lic";

        /// <summary>
        /// Built by GenerateHardwareKey from the connection string; ValidateLicense(XmlDocument)
        /// calls VerifyKey on it.
        /// </summary>
        public IHardwareKeyManager KeyManager { get; set; }
        /// <summary>
        /// ValidateLicense() and AssignApplication replace this list, while AssignUser,
        /// ValidateModule and ValidateAssignments only append to it.
        /// </summary>
        public List<string> ValidationErrors { get; private set; }
        
        /// <summary>
        /// Used internally to keep track of PerUser Assignments
        /// </summary>
        public List<UserAssignment> PreviousPerUserAssignments { get; set; }

        public LicenseManager()
        {
        }

        /// <summary>
        /// Builds the service, derives the hardware key from connStr and, unless DoValidation is
        /// false, runs ValidateLicense(). Its result is discarded, so callers read ValidationErrors
        /// for the outcome.
        /// </summary>
        public LicenseManager(string connStr, bool DoValidation = true)
        {
            this.service = new welnoTraLicensingService(connStr);
            this.ValidationErrors = new List<string>();
            // Must run before ValidateLicense, which dereferences KeyManager; it throws
            // HardwareKeyException if connStr cannot be parsed.
            GenerateHardwareKey(connStr);
            if (DoValidation)
            {
                ValidateLicense();
            }
        }

        /// <summary>
        /// Updates the welnoTraLicensing database with any new objects required.
        /// Throws an exception if there is a problem
        /// </summary>
        /// <param name="connStr"></param>
        public static void CheckDatabaseIntegrity(string connStr)
        {
            using (SqlConnection licensing = new SqlConnection(connStr))
            {
                try
                {
                    licensing.Open();
                    // Idempotent: the column is added only when INFORMATION_SCHEMA shows it is
                    // missing, so repeated calls change nothing.
                    SqlCommand cmd = new SqlCommand(@"IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'InstalledModules' AND COLUMN_NAME = 'DisplayName')
	                    BEGIN
		                    ALTER TABLE InstalledModules ADD DisplayName nvarchar(100) NULL;
	                    END", licensing);
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.ExecuteNonQuery();
                    // Reuses the same command; only rows whose DisplayName is null or empty are
                    // filled, so names already set are kept.
                    cmd.CommandText = @"UPDATE InstalledModules SET DisplayName = 'B1 Query Portal' WHERE Name = 'ZQP' AND (DisplayName is null OR DisplayName = '');
                              UPDATE InstalledModules SET DisplayName = 'B1 Customer Portal' WHERE Name = 'ZPORC' AND (DisplayName is null OR DisplayName = '');
                              UPDATE InstalledModules SET DisplayName = 'B1 Customer Portal - Order Pad' WHERE Name = 'ZPORCO' AND (DisplayName is null OR DisplayName = '');";
                    cmd.ExecuteNonQuery();
                    
                }
                catch (SqlException ex)
                {
                    throw ex;
                }
            }
        }

        public void GenerateAndInsertLicense(LicenseContainer lc, string outputPath)
        {
            // The container returned by InsertLicense, not the argument, is what gets signed and
            // written.
            GenerateLicense(service.InsertLicense(lc), outputPath);
        }

        /// <summary>
        /// Serializes the container, appends an enveloped signature and saves the signed document
        /// to outputPath.
        /// </summary>
        public void GenerateLicense(LicenseContainer lc, string outputPath)
        {
            //Output as xml
            XmlDocument xml = new XmlDocument();
            xml = lc.Serialize();

            //Digitally sign
            xml = SignLicenseXML(xml);
            xml.Save(outputPath);

        }

        /// <summary>
        /// The signature is checked before anything is stored, so a tampered document leaves the
        /// database untouched.
        /// </summary>
        public void InstallLicense(XmlDocument xml)
        {
            if (!ValidateSignature(xml))
            {
                throw new welnoTraLicenseException("Purchased license has been modified. License no longer valid\n");
            }
            SaveLicenseToIsolatedStorage(xml);
            LicenseContainer lc = new LicenseContainer().Deserialize(xml);
            // Must come after the license text is saved and before the inserts: it clears the
            // tables and fills PreviousPerUserAssignments, which the final loop reads.
            UninstallLicense();
            foreach (LicenseAssignment assignment in lc.LicenseAssignments)
            {
                foreach (LicenseModule licModule in assignment.LicenseModules)
                {
                    // Copies every field including Id, so installed modules keep the identifiers
                    // that ValidateLicense later matches on.
                    InstalledModule module = new InstalledModule();
                    module.CreationDate = licModule.CreationDate;
                    module.DevelopmentAvailable = licModule.DevelopmentAvailable;
                    module.ExpiryDate = licModule.ExpiryDate;
                    module.Id = licModule.Id;
                    module.IsPerUser = licModule.IsPerUser;
                    module.LicenseAssignmentId = licModule.LicenseAssignmentId;
                    module.ModificationDate = licModule.ModificationDate;
                    module.Name = licModule.Name;
                    module.DisplayName = licModule.DisplayName;
                    module.ProductionAvailable = licModule.ProductionAvailable;
                    module.Version = licModule.Version;
                    service.InsertInstalledModule(module);
                }
            }
            // Only user assignments are restored; application assignments deleted by
            // UninstallLicense are not recreated here.
            if (this.PreviousPerUserAssignments != null)
            {
                if (this.PreviousPerUserAssignments.Count() > 0)
                {
                    foreach (UserAssignment ua in this.PreviousPerUserAssignments)
                    {
                        // Matches by name; First throws InvalidOperationException if the new
                        // license no longer contains that module, and AssignUser throws if the
                        // module is expired or has no free seat of the type.
                        InstalledModule module = this.GetInstalledModules().Where(x => x.Name == ua.InstalledModule.Name).First();
                        AssignUser(module, ua.UserId, ua.B1Company, ua.Type);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes user assignments, then application assignments, then installed modules, so rows
        /// holding an InstalledModuleId go before the modules they point at.
        /// </summary>
        public void UninstallLicense()
        {
            List<UserAssignment> ua_tempstorage = new List<UserAssignment>();
            foreach (var assignment in service.GetAllUserAssignments())
            {
                // Keeps only what InstallLicense needs, naming the module by Name because the
                // module rows are deleted below and reinserted from the new license.
                ua_tempstorage.Add(new UserAssignment
                {
                    B1Company = assignment.B1Company,
                    UserId = assignment.UserId,
                    Type = assignment.Type,
                    InstalledModule = new InstalledModule { Name = assignment.InstalledModule.Name }
                });
                service.DeleteUserAssignment(assignment);
            }
            // Overwrites any earlier cache, so two calls in a row leave an empty list for the next
            // install.
            this.PreviousPerUserAssignments = ua_tempstorage;
            foreach (var assignment in service.GetAllApplicationAssignments())
            {
                service.DeleteApplicationAssignment(assignment);
            }
            foreach (var module in this.GetInstalledModules())
            {
                service.DeleteInstalledModule(module);
            }
        }

        /// <summary>
        /// Return the modules installed on the licensing database (All users)
        /// </summary>
        /// <returns></returns>
        public IEnumerable<InstalledModule> GetInstalledModules()
        {
            return service.GetClientInstalledModules();
        }

        /// <summary>
        /// Stops at the first failing check and adds one message: the signature first, then the
        /// hardware key against the service's server name, compared case-insensitively. A document
        /// without a Signature element throws from ValidateSignature rather than returning false.
        /// </summary>
        public bool ValidateLicense(XmlDocument xml)
        {
            LicenseContainer lc = new LicenseContainer().Deserialize(xml);
            if (!ValidateSignature(xml))
            {
                this.ValidationErrors.Add("Purchased license has been modified. License no longer valid\n");
                return false;
            }
            if (!this.KeyManager.VerifyKey(service.GetSQLServerName()))
            {
                this.ValidationErrors.Add("Current machine name is not equal to machine name on the purchased license. License is not valid on this machine\n");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Collects every problem rather than stopping at the first, except when no license is
        /// stored, which returns false with a single message.
        /// </summary>
        public bool ValidateLicense()
        {
            this.ValidationErrors = new List<string>();
            bool isOK = true;
            XmlDocument xml = new XmlDocument();
            // Read once up front; license modules with no installed counterpart are skipped, not
            // reported.
            IEnumerable<InstalledModule> installedModules = service.GetClientInstalledModules();
            LicenseContainer lc = new LicenseContainer();
            //Validate the license signature
            //Validate the hardware key
            xml = GetLicenseFromIsolatedStorage();
            // GetLicenseFromIsolatedStorage leaves the document empty when the service returns an
            // empty string.
            if (xml.InnerXml == string.Empty)
            {
                isOK = false;
                this.ValidationErrors.Add("No valid license found! Please install purchased license via welnoTra add-on.\n");
                return isOK;
            }
            if (!ValidateLicense(xml))
            {
                isOK = false;
            }
            // Runs even when the signature or key check failed, so module mismatches are still
            // reported.
            lc = lc.Deserialize(xml);
            foreach (LicenseAssignment assignment in lc.LicenseAssignments)
            {
                foreach (var licModule in assignment.LicenseModules)
                {
                    // Matched by Id, which InstallLicense copies from the license module.
                    var module = installedModules.Where(x => x.Id == licModule.Id).FirstOrDefault();
                    if (module != null)
                    {
                        // Adds one message per mismatching module, so the same text can appear
                        // several times.
                        if (!licModule.ValidateAgainstInstalled(module))
                        {
                            this.ValidationErrors.Add("Installed license differs from the purchased license. Please re-install purchased license\n");
                            isOK = false;
                        }
                    }
                }
            }
            return isOK;
        }

        /// <summary>
        /// Expired means ExpiryDate at or before now: an ExpiryDate of yesterday makes CompareTo
        /// return a negative value and adds the message. Appends without clearing ValidationErrors.
        /// </summary>
        public bool ValidateModule(InstalledModule module)
        {
            bool isOK = true;
            //Validate module not expired
            if (module.ExpiryDate.CompareTo(DateTime.Now) <= 0)
            {
                this.ValidationErrors.Add("The license has expired\n");
                isOK = false;
            }
            return isOK;
        }

        /// <summary>
        /// Fails when CheckAvailableAssignments reports no seat left for the type; types other than
        /// P and D are not checked and pass.
        /// </summary>
        public bool ValidateAssignments(InstalledModule module, string type = "P")
        {
            bool isOK = true;
            if (type == "P")
            {
                if (this.CheckAvailableAssignments(module, "P") == 0)
                {
                    this.ValidationErrors.Add(string.Format("More than the allowable production assignments for {0}\n", module.Name));
                    isOK = false;
                }
            }
            else if (type == "D")
            {
                if (this.CheckAvailableAssignments(module, "D") == 0)
                {
                    this.ValidationErrors.Add(string.Format("More than the allowable development assignments for {0}\n", module.Name));
                    isOK = false;
                }
            }
            return isOK;
        }

        /// <summary>
        /// This will be used at some point to scan the 
        /// licensing table to make sure that there
        /// are no errors in the licensing table itself.
        /// That is to say, that all the license assignments 
        /// are for the licensed modules and no extra license 
        /// modules assignments have been made
        /// </summary>
        public List<string> AnalyseLicense(LicenseContainer lc)
        {
            return new List<string>();
        }

        /// <summary>
        /// Free seats are the licensed count for the type minus existing assignments, taken from
        /// user assignments for per-user modules and application assignments otherwise. Example:
        /// ProductionAvailable 5 with 3 production user assignments gives 2. Codes other than P and
        /// D throw.
        /// </summary>
        public int CheckAvailableAssignments(InstalledModule module, string type = "P")
        {
            int count;
            if (module.IsPerUser)
            {
                var userAssignments = service.GetUserAssignmentForModule(module.Id, type);
                if (type == "P")
                {
                    count = module.ProductionAvailable - userAssignments.Count();
                }
                else if (type == "D")
                {
                    count = module.DevelopmentAvailable - userAssignments.Count();
                }
                else
                {
                    throw new welnoTraLicenseException(type + " Is not a recognized license assignment type code\n");
                }
            }
            else
            {
                var appAssignments = service.GetApplicationAssignmentForModule(module.Id, type);
                if (type == "P")
                {
                    count = module.ProductionAvailable - appAssignments.Count();
                }
                else if (type == "D")
                {
                    count = module.DevelopmentAvailable - appAssignments.Count();
                }
                else
                {
                    throw new welnoTraLicenseException(type + " Is not a recognized license assignment type code\n");
                }

            }
            return count;
        }

        /// <summary>
        /// Returns the latest license text stored through the service, or an empty document if none
        /// is stored.
        /// </summary>
        public XmlDocument GetInstalledLicense()
        {
            return GetLicenseFromIsolatedStorage();
        }

        /// <summary>
        /// Checks expiry and free seats, then replaces any matching assignment. ValidationErrors is
        /// not cleared first, so the thrown message also carries earlier messages.
        /// </summary>
        public void AssignUser(InstalledModule module, string userid, string b1Company, string type)
        {
            if (!ValidateModule(module) ||
                !ValidateAssignments(module, type))
            {
                throw new welnoTraLicenseException(string.Join("\n", ValidationErrors));
            }
            // Deletes the matching user, company and type row first, so repeating the call does
            // not add a second row.
            UnassignUser(module, userid, b1Company, type);
            UserAssignment ua = new UserAssignment
            {
                B1Company = b1Company,
                UserId = userid,
                Type = type,
                InstalledModuleId = module.Id
            };
            service.InsertUserAssignment(ua);
        }

        /// <summary>
        /// Matches user and company as given, whereas the application variants compare companies
        /// after ToUpper; only the first match is deleted.
        /// </summary>
        public void UnassignUser(InstalledModule module, string userid, string b1Company, string type)
        {
            var assignment = service.FilterUserAssignments(
                                x=>x.InstalledModuleId ==  module.Id &&
                                    x.Type == type &&
                                    x.UserId == userid &&
                                    x.B1Company == b1Company);
            if (assignment.Count() > 0)
            {
                var ua = assignment.First();
                service.DeleteUserAssignment(ua);
            }
        }

        /// <summary>
        /// Unlike AssignUser, clears ValidationErrors first and joins only distinct messages, with
        /// CRLF.
        /// </summary>
        public void AssignApplication(InstalledModule module, string b1Company, string type)
        {
            this.ValidationErrors = new List<string>();
            if (!ValidateModule(module) ||
               !ValidateAssignments(module, type))
            {
                throw new welnoTraLicenseException(string.Join("\r\n", this.ValidationErrors.Distinct()));
            }
            UnassignApplication(module, b1Company, type);
            ApplicationAssignment aa = new ApplicationAssignment
            {
                B1Company = b1Company,
                Type = type,
                InstalledModuleId = module.Id
            };
            service.InsertApplicationAssignment(aa);
        }

        public void UnassignApplication(InstalledModule module, string b1Company, string type)
        {
            var assignment = service.FilterApplicationAssignments(x=> 
                                x.InstalledModuleId == module.Id && 
                                x.Type == type && 
                                x.B1Company.ToUpper() == b1Company.ToUpper());
            if (assignment.Count() > 0)
            {
                var aa = assignment.First();
                service.DeleteApplicationAssignment(aa);
            }
        }

        /// <summary>
        /// True when any assignment of the type for this module has exactly this company and user.
        /// </summary>
        public bool IsUserAssigned(InstalledModule module, string user, string b1Company, string type)
        {
            if (service.GetUserAssignmentForModule(module.Id, type).Where(x => x.B1Company == b1Company &&
                                               x.UserId == user).Count() > 0)
            {
                return true;
            }
            return false;
        }

        public bool IsApplicationAssigned(InstalledModule module, string b1Company, string type)
        {
            if (service.GetApplicationAssignmentForModule(module.Id, type).Where(x => x.B1Company.ToUpper() == b1Company.ToUpper()).Count() > 0)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// True only when at least one installed module has this name and the user is assigned on
        /// every one; no match gives false.
        /// </summary>
        public bool IsUserAssigned(string moduleName, string user, string b1Company, string type)
        {
            var modules = service.GetClientInstalledModules().Where(x => x.Name == moduleName);
            if (modules.Count() == 0)
            {
                return false;
            }
            foreach (var module in modules)
            {
                if (!IsUserAssigned(module, user, b1Company, type))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Same rule as the user overload, with the company compared after ToUpper.
        /// </summary>
        public bool IsApplicationAssigned(string moduleName, string b1Company, string type)
        {
            var modules = service.GetClientInstalledModules().Where(x => x.Name == moduleName);
            if (modules.Count() == 0)
            {
                return false;
            }
            foreach (var module in modules)
            {
                if (!IsApplicationAssigned(module, b1Company, type))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True if any of the company's application assignments, matched ordinally ignoring case,
        /// points at an unexpired module. Each expired module checked on the way appends an expiry
        /// message to ValidationErrors.
        /// </summary>
        public bool IsValidApplicationFound(string b1Company)
        {
            var assignments = service.GetAllApplicationAssignments().Where(x => string.Equals(x.B1Company, b1Company, StringComparison.OrdinalIgnoreCase));
            if (assignments.Count() == 0)
            { return false; }

            foreach (var assignment in assignments)
            {
                if (ValidateModule(assignment.InstalledModule))
                {
                    return true;
                }
            }
            return false;
        }

        public List<InstalledModule> GetValidModules(string b1Company)
        {
            // Same filter as IsValidApplicationFound with the expiry check inline, so no messages
            // are added; a module assigned for both P and D appears twice.
            var assignments = service.GetAllApplicationAssignments().Where(x => string.Equals(x.B1Company, b1Company, StringComparison.OrdinalIgnoreCase) && DateTime.Compare(x.InstalledModule.ExpiryDate, DateTime.Now) > 0);
            List<InstalledModule> list = new List<InstalledModule>();
            foreach (var assignment in assignments)
            {
                list.Add(assignment.InstalledModule);
            }
            return list;
        }

        /// <summary>
        /// Compares company and user ignoring case under the current culture; a null userName gives
        /// null and no match gives an empty string.
        /// </summary>
        public string GetLicenseAssignments(string userName, string companyName)
        {
            if (userName == null) { return null;  }
            string[] modules = service.GetAllUserAssignments().
                                Where(n => n.B1Company.Equals(companyName, StringComparison.CurrentCultureIgnoreCase) && n.UserId.Equals(userName, StringComparison.CurrentCultureIgnoreCase)).
                                Select(n => n.InstalledModule.Name).ToArray();
            return (modules == null) ? string.Empty : string.Join(",", modules);
        }

        #region Private Methods

        /// <summary>
        /// Signs the whole document through an empty-Uri reference, using the private key in the
        /// machine-store container named LICENSE_DBNAME with KeyNumber 2, the signature key. The
        /// passed document is modified and returned.
        /// </summary>
        private XmlDocument SignLicenseXML(XmlDocument xml)
        {
            var cspp = new CspParameters
                    {
                        Flags = CspProviderFlags.UseMachineKeyStore,
                        KeyContainerName = LICENSE_DBNAME,
                        KeyNumber = 2
                    };
            RSACryptoServiceProvider rsaKey = new RSACryptoServiceProvider(cspp);
            //SignedXml
            //SignedXml
            SignedXml signedXml = new SignedXml(xml);
            //Setting Key
            signedXml.SigningKey = rsaKey;
            //Adding Reference
            Reference reference = new Reference();
            reference.Uri = "";
            //Adding Transform
            XmlDsigEnvelopedSignatureTransform env = new XmlDsigEnvelopedSignatureTransform();
            // Without the enveloped transform, the appended Signature element would change the
            // digest and verification would fail.
            reference.AddTransform(env);
            signedXml.AddReference(reference);
            //Compute
            signedXml.ComputeSignature();
            //Get the XML representation the signature and save it to an XmlElement object.
            XmlElement xmlDigitalSignature = signedXml.GetXml();
            // AppendChild needs a node owned by xml, hence ImportNode.
            xml.DocumentElement.AppendChild(xml.ImportNode(xmlDigitalSignature, true));
            return xml;
        }

        /// <summary>
        /// Verifies with the public key embedded in the assembly, so only documents signed by the
        /// matching private key pass. A missing Signature element throws welnoTraLicenseException,
        /// while an error inside CheckSignature returns false.
        /// </summary>
        private bool ValidateSignature(XmlDocument xml)
        {
            string key = string.Empty;
            //Extract the public key
            Assembly assembly = Assembly.GetAssembly(typeof(LicenseManager));
            // The name must match the embedded resource exactly; a missing resource gives a null
            // stream, and the StreamReader constructor then throws.
            using (Stream pubKey = assembly.GetManifestResourceStream("welnoTra.LicenseAPI.welnoTraPub.xml"))
            {
                using (StreamReader keyReader = new StreamReader(pubKey))
                {
                    key = keyReader.ReadToEnd();
                }
            }

            //use the public key
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
            rsa.FromXmlString(key);
            SignedXml signedXml = new SignedXml(xml);
            //Extract signature
            //Find the "Signature" node and create a new
            //XmlNodeList object.
            try
            {
                XmlNodeList nodeList = xml.GetElementsByTagName("Signature");
                // Load the signature node.
                signedXml.LoadXml((XmlElement)nodeList[0]);
            }
            catch
            {
                throw new welnoTraLicenseException(
                    "The license file you are attempting to " +
                    "import is not valid. Please contact your SAP Business One partner " +
                    "to obtain a valid license, or send an email to support@licensing.example for " +
                    "more information");
            }

            // Check the signature and return the result.
            try
            {
                return signedXml.CheckSignature(rsa);
            }
            catch (Exception)
            {
                //Return error
                return false;
            }
        }

        private XmlDocument GetLicenseFromIsolatedStorage()
        {
            XmlDocument xml = new XmlDocument();
            // A null XmlResolver stops external resources such as DTDs from being fetched while
            // the text is parsed.
            xml.XmlResolver = null;
            string lic_str = service.GetLatestLicenseFile();
            if (lic_str != string.Empty)
            {
                xml.InnerXml = lic_str;  
            }
            return xml;
        }

        /// <summary>
        /// Stores the license text with the current time as install date through the service;
        /// GetLicenseFromIsolatedStorage reads back whichever license the service reports as
        /// latest.
        /// </summary>
        private void SaveLicenseToIsolatedStorage(XmlDocument xml)
        {
            LicenseFiles lic = new LicenseFiles();
            lic.LicenseFile = xml.InnerXml;
            lic.InstallDate = DateTime.Now;
            service.AddLicenseFile(lic);
        }

        /// <summary>
        /// Generates the hardware key to validate the license against
        /// The KeyManager object is not null if this step succeeds
        /// </summary>
        private void GenerateHardwareKey(string key)
        {
            KeyManager = new SQLServerHardwareKeyManager();
            KeyManager.GenerateHardwareKey(key);
        }

        #endregion
    }

    /// <summary>
    /// Internal exception for license and assignment failures; its message is the text callers see.
    /// </summary>
    class welnoTraLicenseException : Exception
    {
        public welnoTraLicenseException(string message) : base(message)
        {
        }
    }
}
