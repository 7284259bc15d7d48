/*
 * Intercepts every request at BeginRequest and serves the API itself. It checks the installation
 * license, authentication and the caller's company role, strips the configured base path and URL
 * extension, reads any posted body or uploaded file, and passes path and body to B1RequestFactory.
 * The B1Request's payload is wrapped in an XML envelope, optionally transformed by XSLT or
 * converted to JSON, and written before the response ends. License state is static and shared by
 * all instances: licenseCheckStatus, guarded by lockObject, and LicensedCompanies, filled by
 * VerifyLicense. Init must run first so the base path and extension are set.
 */
#region REQUIRED NAMESPACES

using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Web;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Xml.Xsl;
using B1ServerEnabler.Config;
using B1ServerEnabler.Processor;
using B1ServerEnabler.Util;
using B1ServerEnabler.Utils;
using log4net;
using log4net.Config;
using Newtonsoft.Json;
using welnoTra.BLL;
using welnoTra.LicenseAPI;

#endregion

namespace B1ServerEnabler
{
    /// <summary>
    /// ASP.NET creates instances of this module for the application. The per-instance fields come
    /// from the constructor and Init, while license results are static and shared across all
    /// instances.
    /// </summary>
    public class B1EnablerModule : IHttpModule
    {
        /// <summary>License check status</summary>
        private static LicenseTestStatusEnum licenseCheckStatus = LicenseTestStatusEnum.NOTCHECKED;

        /// <summary>
        /// Guards the NOTCHECKED test-and-verify in IsLicensed and the reset in
        /// ResetLicenseCheckStatus.
        /// </summary>
        private static readonly object lockObject = new object();
        private const string DEFAULT_URL_EXTENSION = ".aspx";
        private const string STATUS_OK = "OK"; 
        private const string STATUS_ERROR = "ERROR";
        private const string STATUS_NOT_LICENSED = "NOT_LICENSED";
        /// <summary>
        /// Placeholder order is HTML-encoded message, exception type name, then stack trace. The
        /// result becomes the envelope's error element and, depending on where the failure
        /// happened, also the posted body or the payload.
        /// </summary>
        private const string ERROR_TEMPLATE = "<message>{0}</message><exceptionType>{1}</exceptionType><stackTrace>{2}</stackTrace>";
        private const string NOT_LICENSED_TEMPLATE = "<message>A welnoTra product license could not be found. Please contact your SAP Business One partner to obtain a license, or contact us at support@vendor.example for more information.</message>";
        private const string COMP_NOT_LICENSED_TEMPLATE = "<message>A license for this welnoTra product cannot be found for company {0}. Ensure that you have assigned a license correctly in the <br/>welnoTra Manager License Administration screen. Go to www.vendor.example/help/ for more information.</message>";
        /// <summary>
        /// Placeholders are {0} request type, {1} HTML-encoded path and query, {2} status, {3}
        /// payload inserted as raw markup, {4} error markup and {5} schema digest. Payload and
        /// error must be well-formed fragments whenever the result is later parsed for XSLT or JSON
        /// conversion.
        /// </summary>
        private const string XML_ENVELOPE_TEMPLATE = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><b1Reply:response requestType=\"{0}\" xmlns:b1Reply=\"http://www.vendor.example/2006/b1Reply\"><b1Reply:uri>{1}</b1Reply:uri><b1Reply:status>{2}</b1Reply:status><b1Reply:payload schemaDigest=\"{5}\">{3}</b1Reply:payload><b1Reply:error>{4}</b1Reply:error></b1Reply:response>";
        /// <summary>
        /// Uses the same placeholders as the XML envelope but has no namespace prefix or
        /// declaration. It is still XML, and RenderOutput turns it into JSON text when the accept
        /// type is application/json.
        /// </summary>
        private const string JSON_ENVELOPE_TEMPLATE = "<response requestType=\"{0}\"><uri>{1}</uri><status>{2}</status><payload schemaDigest=\"{5}\">{3}</payload><error>{4}</error></response>";
        private const string PUBLIC_KEY_XML = "<RSAKeyValue><Modulus>rAsSAIIYh3DdNIEP0jtKrGgtX10ggK8OqN4nZuaDSbxE3DL/lzBg+zs58Fu4rYYDiyZD6e4JvQjQOXotac5iyQ1UNk6J0Y/QI2X/lB5j6fWqaBld7m5FJy+cp6NQ6/YfsfL9N/T86awj1OhFar6lLZNFJQ4SIxySE5y/Ju2x7vU=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Set once in Init from the enabler configuration. Only FeedBasePath is read from it;
        /// other file paths are read directly from B1EnablerConfigManager.
        /// </summary>
        private EnablerConfigFilePaths _filePaths;
        /// <summary>
        /// Prefix that marks a request as an API call; it is stripped from the path before
        /// dispatch. Defaults to "/" when Unlock yields null.
        /// </summary>
        private string _feedBasePath;
        /// <summary>
        /// Suffix cut from the end of API paths. Defaults to .aspx when Unlock yields null or an
        /// empty string.
        /// </summary>
        private string _urlExtension;
        /// <summary>
        /// When true, licensing is bypassed. VerifyLicense marks the installation LICENSED without
        /// calling the license manager, and BeginRequest skips the per-company check.
        /// </summary>
        private bool b1WebAPI2;
        /// <summary>
        /// Maps each upper-cased company Name to its licensed modules. VerifyLicense adds or
        /// overwrites entries; this class never removes them.
        /// </summary>
        internal static Dictionary<string, B1EnablerLicense> LicensedCompanies = new Dictionary<string, B1EnablerLicense>();

        public B1EnablerModule()
        {
            // A missing B1WEBAPI2 setting means false. A present value must parse as true or
            // false, otherwise Convert.ToBoolean throws and module construction fails.
            b1WebAPI2 = ConfigurationManager.AppSettings["B1WEBAPI2"] != null ? Convert.ToBoolean(ConfigurationManager.AppSettings["B1WEBAPI2"]) : false;
        }

        /// <summary>
        /// Dispose of the resources (other than memory) used by the module that implements <see cref="T:System.Web.IHttpModule"/>.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Prefix for UDTs that should be ignored for metadata operations/output.
        /// </summary>
        public static string UdtPrefix
        {
            get
            {
                // A null, empty or whitespace UDT_START setting falls back to the built-in prefix.
                string udtPrefix = ConfigurationManager.AppSettings["UDT_START"];
                if (!string.IsNullOrWhiteSpace(udtPrefix))
                {
                    return udtPrefix;
                }

                return "ZEDS"; // default initial characters for UDT tables/fields added by welnoTra modules. This can be overridden by a config entry.
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is licensed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is licensed; otherwise, <c>false</c>.
        /// </value>
        private bool IsLicensed
        {
            get
            {
                // Double-checked test. The unlocked read avoids locking once a result exists. The
                // second read inside the lock stops a thread that was waiting from verifying again
                // after another thread already has.
                if (licenseCheckStatus == LicenseTestStatusEnum.NOTCHECKED)
                {
                    lock (lockObject)
                    {
                        if (licenseCheckStatus == LicenseTestStatusEnum.NOTCHECKED)
                        {
                            this.VerifyLicense();
                        }
                    }
                }

                // DEMO counts as licensed. If VerifyLicense throws before setting a status, the
                // status stays NOTCHECKED and the next access retries. NOT_LICENSED stays until
                // ResetLicenseCheckStatus is called.
                if (licenseCheckStatus == LicenseTestStatusEnum.LICENSED || licenseCheckStatus == LicenseTestStatusEnum.DEMO)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Resets the license check - use after a license install, ensuring that the license status is set to 'NOTCHECKED' so it will reverify the next time the application is used.
        /// </summary>
        public static void ResetLicenseCheckStatus()
        {
            // Taking the lock keeps the reset from interleaving with a verification in IsLicensed.
            // LicensedCompanies is not cleared, so companies licensed earlier stay listed.
            lock (lockObject)
            {
                licenseCheckStatus = LicenseTestStatusEnum.NOTCHECKED;
            }
        }

        #region IHttpModule Members

        /// <summary>
        /// Initializes a module and prepares it to handle requests.
        /// </summary>
        /// <param name="application">An <see cref="T:System.Web.HttpApplication"/> that provides access to methods, properties, and events common to all application objects within an ASP.NET application</param>
        public void Init(HttpApplication application)
        {
            // Configuration is read once per module instance. The base path and URL extension
            // captured here are used for every later request on this instance.
            EnablerConfig config = B1EnablerConfigManager.EnablerConfig;
            this._filePaths = config.FilePaths;

            // BeginRequest
            application.BeginRequest += new EventHandler(this.application_BeginRequest);

            // The configured value goes through melreTro.Cryptex.Unlock. A null result means API
            // paths are matched from the site root.
            this._feedBasePath = melreTro.Cryptex.Unlock(this._filePaths.FeedBasePath);
            if (this._feedBasePath == null)
            {
                this._feedBasePath = "/";
            }

            // A null or empty result falls back to .aspx, so BeginRequest always has a non-null
            // suffix whose length it can cut.
            this._urlExtension = melreTro.Cryptex.Unlock(config.URLExtension);
            if (this._urlExtension == null || string.Empty.Equals(this._urlExtension))
            {
                this._urlExtension = DEFAULT_URL_EXTENSION;
            }
        }

        /// <summary>
        /// Verifies the welnoTra license by checking against the B1Server API to check whether the combination of current company and product is licensed.
        /// </summary>
        private void VerifyLicense()
        {
            // Runs with lockObject held when called from IsLicensed. BeginRequest also calls it
            // directly, without the lock, when LicensedCompanies is empty.
            EnablerConfig config = B1EnablerConfigManager.EnablerConfig;
            if (b1WebAPI2)
            {
                // In override mode the status becomes LICENSED and LicensedCompanies is left
                // untouched. BeginRequest skips the company lookup in this mode, so no entries are
                // needed.
                licenseCheckStatus = LicenseTestStatusEnum.LICENSED;
                log.Debug("There was a problem with the welnoTra License API, temporarily skipping license check!");
            }
            else
            {
                try
                {
                    // The license connection string is built from the first configured company. An
                    // empty CompanyList throws here, and the general catch then leaves the status
                    // NOTCHECKED.
                    CompanyConnectionInfo primaryComp = config.CompanyList[0];
                    LicenseManager adminMan = new LicenseManager(ConnectionStringUtil.BuildConnectionString(ConnectionStringUtil.ConnectionStringType.LICENCE, primaryComp), true);

                    // A non-zero Capacity on ValidationErrors is treated as a failed license. Each
                    // listed error is logged, and the whole installation is marked NOT_LICENSED
                    // with no company entries added.
                    if (adminMan.ValidationErrors.Capacity != 0)
                    {
                        foreach (String validationError in adminMan.ValidationErrors)
                        {
                            log.Error(validationError);
                        }

                        licenseCheckStatus = LicenseTestStatusEnum.NOT_LICENSED;
                        log.Error("License errors found, ensure valid license installed via welnoTra add-on.");
                    }
                    else
                    {
                        log.Debug("Valid license file found, proceeding with application check!");
                        // The installation is marked LICENSED before the company loop. If the loop
                        // then throws, the status stays LICENSED and only the companies processed
                        // so far are in LicensedCompanies.
                        licenseCheckStatus = LicenseTestStatusEnum.LICENSED;
                        foreach (CompanyConnectionInfo comp in config.CompanyList)
                        {
                            // Only companies with at least one valid module get an entry.
                            // Companies with none are just logged, so BeginRequest answers
                            // NOT_LICENSED for them.
                            List<InstalledModule> licMods = adminMan.GetValidModules(comp.CompanyDb);
                            if (licMods.Count > 0)
                            {
                                B1EnablerLicense enablerLicense = new B1EnablerLicense();
                                enablerLicense.B1EnablerInfo = comp;
                                enablerLicense.LicensedApps = licMods;

                                // The key is the upper-cased Name, not CompanyDb. BeginRequest
                                // upper-cases the company taken from the path the same way, so the
                                // lookup ignores case.
                                LicensedCompanies[comp.Name.ToUpper()] = enablerLicense;
                                log.Debug("Company " + comp.Name + "(" + comp.CompanyDb + ") is properly licensed.");
                            }
                            else
                            {
                                log.Debug("Company " + comp.Name + "(" + comp.CompanyDb + ") is not properly licensed, verify in welnoTra add-on.");
                            }
                        }
                    }
                }
                catch (ReflectionTypeLoadException rTypeLoadEx)
                {
                    // Collects each loader exception's message into one error entry, plus the
                    // fusion log of any FileNotFoundException that has one. The status is not
                    // changed here, so a NOTCHECKED status is retried on the next check.
                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    foreach (Exception exSub in rTypeLoadEx.LoaderExceptions)
                    {
                        sb.AppendLine(exSub.Message);
                        FileNotFoundException exFileNotFound = exSub as FileNotFoundException;
                        if (exFileNotFound != null)
                        {
                            if (!string.IsNullOrEmpty(exFileNotFound.FusionLog))
                            {
                                sb.AppendLine("Fusion Log:");
                                sb.AppendLine(exFileNotFound.FusionLog);
                            }
                        }
                        sb.AppendLine();
                    }

                    {
                        string errorMessage = sb.ToString();
                        log.ErrorFormat("Failed to load type with error(s) --> {0}", errorMessage);
                    }
                }
                catch (Exception e)
                {
                    // Any other failure is only logged. If it happened before a status was set,
                    // the status stays NOTCHECKED and the next request retries.
                    log.Debug("There was a problem with the welnoTra License API! Set the license override config value to true to temporarily skip licensing.");
                    log.Error(e);
                }
            }

        }

        #endregion

        #region NON-DISPATCHER METHODS

        /// <summary>
        /// Called at the beginning of the application request pipeline. Inspects incoming request, hands off to the <see cref="B1Request"/> subclass for processing appropriately.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void application_BeginRequest(object sender, EventArgs e)
        {
            // Runs for every request. The license and authentication gates come first, and only
            // paths under the feed base path go further. Returning without ending the response
            // leaves the request to the rest of the ASP.NET pipeline.
            HttpApplication app = (HttpApplication)sender;
            HttpRequest request = app.Context.Request;
            HttpResponse response = app.Context.Response;
            string payload = null;
            string exceptionString = null; // set when exceptions happen to convey to the caller
            string status = STATUS_OK;
            // The accept type chooses both the envelope template and whether output is converted
            // to JSON. It is decided before licensing, so even the not-licensed reply uses the
            // caller's format.
            string acceptType = DetermineAcceptMimeType(request);
            string contentTypeHeader = DetermineContentType(request);

            // A failed license is retried once per request: the status is reset to NOTCHECKED and
            // IsLicensed runs VerifyLicense again. A newly installed license therefore takes
            // effect without a restart.
            if (!IsLicensed)
            {
                ResetLicenseCheckStatus();
                if (!IsLicensed)
                {
                    status = STATUS_NOT_LICENSED;
                    payload = NOT_LICENSED_TEMPLATE;
                    // The URI slot is left empty in this reply. RenderOutput writes the envelope
                    // and ends the response.
                    string envelope = string.Format(GetEnvelopeTemplateForType(acceptType), new object[] { "schema", HttpUtility.HtmlEncode(string.Empty), status, payload, exceptionString, string.Empty });
                    RenderOutput(app, envelope, acceptType);
                    return;
                }
            }

            // Unauthenticated callers get a bare 401 with no body, and the method returns without
            // ending the response.
            if (!RequestIsAuthenticated(request))
            {
                HttpContext.Current.Response.StatusCode = 401;
                return;
            }

            Uri requestUri = request.Url;
            string requestPath = requestUri.AbsolutePath;

            // Check if this is a request for the API
            if (requestPath.StartsWith(this._feedBasePath) && requestPath.Length > this._feedBasePath.Length && requestPath.Length > this._urlExtension.Length)
            {
                // Example: with base path "/" and extension ".aspx", "/query/CompA/items.aspx"
                // becomes "query/CompA/items". The tail is cut by the extension's length only; the
                // code does not check that the path ends with it. Paths outside the base, or too
                // short, are ignored by this module.
                requestPath = requestPath.Remove(0, this._feedBasePath.Length);
                requestPath = requestPath.Substring(0, requestPath.Length - this._urlExtension.Length);
            }
            else
            {
                return;
            }

            this.ValidateRequest(requestUri);

            // UrlDecodeRequestPath is optional. When it is true, the whole path is URL-decoded
            // before the fixed replacements in HandleRequestSpecialCharacters.
            bool urlDecodeRequestPath = string.IsNullOrEmpty(ConfigurationManager.AppSettings["UrlDecodeRequestPath"]) ? false : Convert.ToBoolean(ConfigurationManager.AppSettings["UrlDecodeRequestPath"]);

            if (urlDecodeRequestPath)
            {
                requestPath = app.Server.UrlDecode(requestPath);
            }

            requestPath = HandleRequestSpecialCharacters(requestPath);
            string currCompany = EnablerInterfaceUtility.ReturnCompanyName(requestPath);

            //// If 401 Unauthorized error
            GenericPrincipal uDetails = (GenericPrincipal)HttpContext.Current.User;
            // The current user must be a GenericPrincipal. Access needs the wildcard role "*" or a
            // role named exactly like the company taken from the path; otherwise a bare 401 is
            // set.
            if (!uDetails.IsInRole("*") && !uDetails.IsInRole(currCompany))
            {
                HttpContext.Current.Response.StatusCode = 401;
                return;
            }

            if (!b1WebAPI2)
            {
                // An empty map triggers a fresh verification here, outside lockObject, so
                // companies can be loaded even when the cached status is already LICENSED.
                if (LicensedCompanies.Count == 0)
                {
                    this.VerifyLicense();
                }

                // For an unlisted company the not-licensed reply is built with the request path,
                // and RenderOutput ends the response.
                if (!LicensedCompanies.ContainsKey(currCompany.ToUpper()))
                {
                    status = STATUS_NOT_LICENSED;
                    payload = string.Format(COMP_NOT_LICENSED_TEMPLATE, currCompany);
                    string envelope = string.Format(GetEnvelopeTemplateForType(acceptType), new object[] { "schema", HttpUtility.HtmlEncode(requestUri.PathAndQuery), status, payload, exceptionString, string.Empty });
                    RenderOutput(app, envelope, acceptType);
                }
            }

            // Connector paths pass the license and role checks but are left to the rest of the
            // pipeline rather than dispatched here.
            if (requestPath.ToLower().Contains("connector/"))
            {
                return;
            }

            string postedRequest = null;
            if (request.HttpMethod == "POST")
            {
                if (requestPath.ToLower().Contains("attachment/uploadfile"))
                {
                    try
                    {
                        // The file name follows "/uploadFile" and one separator. The +12 skips the
                        // 11-character marker plus the slash, so
                        // "attachment/uploadFile/report.pdf" yields "report.pdf".
                        FileInfo fileInfo = new FileInfo(requestPath.Substring(requestPath.LastIndexOf("/uploadFile") + 12));
                        if (AttachmentRequest.IsTypeExtensionSupported(fileInfo.Extension))
                        {
                            // Eight tick bytes encode to 12 Base64 characters. '/' and '+' are
                            // swapped for '~' and '-' so the text can sit in a file name, giving
                            // names such as "report_<ticks>.pdf".
                            string ticksStr = Convert.ToBase64String(BitConverter.GetBytes(DateTime.Now.Ticks)).Replace('/', '~').Replace('+', '-');
                            string uniqueFileName = fileInfo.Name.Replace(fileInfo.Extension, string.Empty) + "_" + ticksStr + fileInfo.Extension;
                            Stream file = request.InputStream;

                            string uploadFolder;

                            // Without a configured TempFilesDir, files go to an Attachments folder
                            // under the application's physical root, which is created on first
                            // use.
                            if (string.IsNullOrEmpty(B1EnablerConfigManager.EnablerConfig.FilePaths.TempFilesDir))
                            {
                                string physRoot = request.PhysicalApplicationPath;
                                string targetTempDir = physRoot + @"Attachments\";
                                if (!Directory.Exists(targetTempDir))
                                {
                                    Directory.CreateDirectory(targetTempDir);
                                }

                                uploadFolder = targetTempDir;
                            }
                            else
                            {
                                // get specified temp dir
                                uploadFolder = B1EnablerConfigManager.EnablerConfig.FilePaths.TempFilesDir;
                            }

                            // CreateNew throws if the name already exists, and the catch turns
                            // that into an error element instead of overwriting the file. The body
                            // is copied in 1 KB chunks.
                            using (FileStream fs = new FileStream(Path.Combine(uploadFolder, uniqueFileName), FileMode.CreateNew, FileAccess.Write))
                            {
                                byte[] buffer = new byte[1024];
                                int bytesRead = 0;

                                while ((bytesRead = file.Read(buffer, 0, buffer.Length)) > 0)
                                {
                                    fs.Write(buffer, 0, bytesRead);
                                }
                            }

                            // The factory receives not the file but a small element naming the
                            // stored file.
                            postedRequest = string.Format("<uniqueFileName>{0}</uniqueFileName>", uniqueFileName);
                        }
                        else
                        {
                            // Files with unsupported extensions are not written to disk. The error
                            // element becomes the posted request, and the status is still OK at
                            // this point.
                            postedRequest = string.Format("<error>Extension of '" + fileInfo.Extension + "' not supported.</error>");
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex);

                        // Upload failures still go on to dispatch. The encoded error becomes the
                        // posted request, and the later processing result can set the status back
                        // to OK.
                        status = STATUS_ERROR;
                        string errorMessage = app.Server.HtmlEncode(ex.Message);
                        string exceptionType = app.Server.HtmlEncode(ex.GetType().ToString());
                        string stackTrace = app.Server.HtmlEncode(ex.StackTrace);
                        exceptionString = string.Format(ERROR_TEMPLATE, errorMessage, exceptionType, stackTrace);

                        postedRequest = string.Format("<error>{0}</error>", exceptionString);
                    }
                }
                else if (requestPath.ToLower().Contains("metadatainstaller/insert"))
                {
                    try
                    {
                        // Metadata uploads always use the base name MetaData.zip plus the tick
                        // suffix and are written to the MetadataScriptsFolderPath folder. If that
                        // setting is missing, ToString throws and the failure is reported like any
                        // other upload failure.
                        FileInfo fileInfo = new FileInfo("MetaData.zip");
                        string ticksStr = Convert.ToBase64String(BitConverter.GetBytes(DateTime.Now.Ticks)).Replace('/', '~').Replace('+', '-');
                        string uniqueFileName = fileInfo.Name.Replace(fileInfo.Extension, string.Empty) + "_" + ticksStr + fileInfo.Extension;
                        Stream file = request.InputStream;

                        using (FileStream fs = new FileStream(Path.Combine(ConfigurationManager.AppSettings["MetadataScriptsFolderPath"].ToString(), uniqueFileName), FileMode.CreateNew, FileAccess.Write))
                        {
                            byte[] buffer = new byte[1024];
                            int bytesRead = 0;

                            while ((bytesRead = file.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                fs.Write(buffer, 0, bytesRead);
                            }
                        }

                        postedRequest = string.Format("<uniqueFileName>{0}</uniqueFileName>", uniqueFileName);
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex);

                        status = STATUS_ERROR;
                        string errorMessage = app.Server.HtmlEncode(ex.Message);
                        string exceptionType = app.Server.HtmlEncode(ex.GetType().ToString());
                        string stackTrace = app.Server.HtmlEncode(ex.StackTrace);
                        exceptionString = string.Format(ERROR_TEMPLATE, errorMessage, exceptionType, stackTrace);

                        postedRequest = string.Format("<error>{0}</error>", exceptionString);
                    }
                }
                else
                {
                    // Ordinary POSTs first try the form collection's encoded text. An empty form
                    // means the body was not form data, so it is read raw from the input stream.
                    postedRequest = request.Form.ToString();

                    if (postedRequest == string.Empty)
                    {
                        // In some cases (ie. Posting XML directly without encoding), the form collection will appear blank.
                        // We check for this "blank" condition and read directly from the stream.
                        log.Debug("Reading posted XML from the stream.");
                        postedRequest = new StreamReader(request.InputStream).ReadToEnd();
                    }

                    // Form-encoded bodies, including ones read raw from the stream, are
                    // URL-decoded so the factory gets plain text; for example "a%3Cb" becomes
                    // "a<b".
                    if (request.ContentType.Contains("application/x-www-form-urlencoded"))
                    {
                        postedRequest = app.Server.UrlDecode(postedRequest);
                    }
                }
            }

            // The factory can return null. A null request leaves the payload null, so the method
            // returns further down without writing anything.
            B1Request b1Request = B1RequestFactory.GetRequest(requestPath, request.QueryString, request.HttpMethod, postedRequest, acceptType, contentTypeHeader);

            try
            {
                log.Debug("Processing request - path=" + requestPath + ")");

                payload = (b1Request != null) ? b1Request.ProcessRequest() : null;

                // An unsuccessful request also copies its own payload into the error element, and
                // the status becomes ERROR.
                if (b1Request != null && !b1Request.ProcessingSuccessful)
                {
                    status = STATUS_ERROR;
                    exceptionString = payload;
                }
                else
                {
                    status = STATUS_OK;
                }

                if (payload != null)
                {
                    log.Debug("Valid payload retreived - path=" + requestPath + ",paramcount=" + b1Request.Parameters.Count);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
                status = STATUS_ERROR;
                string errorMessage = app.Server.HtmlEncode(ex.Message);
                string exceptionType = app.Server.HtmlEncode(ex.GetType().ToString());
                string stackTrace = app.Server.HtmlEncode(ex.StackTrace);
                // The inner exception's message and stack trace are appended to the outer stack
                // trace text.
                if (ex.InnerException != null)
                {
                    stackTrace = stackTrace + "  INNER EXCEPTION --> " + ex.InnerException.Message + " {" + ex.InnerException.StackTrace + "}";
                }

                exceptionString = string.Format(ERROR_TEMPLATE, errorMessage, exceptionType, stackTrace);
                payload = exceptionString;
            }

            // A null payload means there was no request object or it produced nothing, so the
            // response is left to the pipeline.
            if (payload == null)
            {
                return;
            }

            // generate schema digest which can be used client side to determine if schema has changed
            string schemaDigest = "";
            // Error replies carry an empty schemaDigest.
            if (status == STATUS_OK)
            {
                schemaDigest = GenerateSchemaDigest(payload, b1Request);
            }

            string renderedOutput = null;

            // If we are posting a transaction in WS-I format, we need to return an XML based response.
            if (requestPath.Contains("transaction"))
            {
                bool success = true;

                if (status == STATUS_ERROR)
                {
                    success = false;
                }

                // Transaction replies always use the XML envelope, whatever the accept type. They
                // are transformed by the XSLT named after the third path token if that file
                // exists, and sent with status 200 or 500.
                renderedOutput = string.Format(XML_ENVELOPE_TEMPLATE, new object[] { "schema", HttpUtility.HtmlEncode(requestUri.PathAndQuery), status, payload, exceptionString, schemaDigest });
                RenderOutputAsHttpResponse(app, ProcessResponseUsingXslt(b1Request.Tokens[2], renderedOutput), success, false);
                return;
            }
            
            // Scalar query results are written as the bare payload with no envelope and status 200
            // or 500. Passing false for returnHeader keeps the payload in the body.
            if (requestPath.Contains("queryscalar"))
            {
                log.Debug("QUERY SCALAR REQUEST CHECK");
                bool success = true;

                if (status == STATUS_ERROR)
                {
                    success = false;
                }

                RenderOutputAsHttpResponse(app, payload, success, false);
                return;
            }


            // Special case for attachments, files are loaded directly from disk instead of reading from the base64 payload.
            if (b1Request is AttachmentRequest && ((AttachmentRequest)b1Request).IsGetFileRequest)
            {
                ((AttachmentRequest)b1Request).WriteFileAttachmentToResponse(app.Context.Response);
                return;
            }
            else if (b1Request is MetaDataGenerationRequest && b1Request.ProcessingSuccessful)
            {
                ((MetaDataGenerationRequest)b1Request).WriteFileAttachmentToResponse(app.Context.Response);
                return;
            }
            
            // Paths starting with "schema" return the payload unwrapped. Every other path is
            // wrapped in the envelope for its accept type.
            if (requestPath.StartsWith("schema"))
            {
                renderedOutput = payload;
            }
            else
            {
                renderedOutput = string.Format(GetEnvelopeTemplateForType(acceptType), new object[] { "schema", HttpUtility.HtmlEncode(requestUri.PathAndQuery), status, payload, exceptionString, schemaDigest });
            }

            // Simply write the result out to the browser if/when required (XML output for RESTful calls or error messages etc).
            if (b1Request.XsltName != null)
            {
                // A request that names an XSLT takes precedence over the accept type. The wrapped
                // output is transformed and streamed instead of being rendered as XML or JSON.
                log.Debug("XSLT return - " + b1Request.XsltName);
                RenderOutputUsingXslt(app, b1Request.XsltName, renderedOutput);
                return;
            }
            else
            {
                log.Debug(acceptType + " return");
                RenderOutput(app, renderedOutput, acceptType);
            }


        }

        private static string GetEnvelopeTemplateForType(string mimeType)
        {
            // Only the exact, case-sensitive string "application/json" selects the JSON template;
            // null, empty or any other value gets the namespaced XML envelope.
            // DetermineAcceptMimeType returns only "application/json" or "text/xml", so its output
            // always matches one of the two.
            if (string.IsNullOrEmpty(mimeType) || !mimeType.Equals("application/json"))
            {
                return XML_ENVELOPE_TEMPLATE;
            }

            return JSON_ENVELOPE_TEMPLATE;
        }

        /// <summary>
        /// Determines the content type of the incoming request.
        /// </summary>
        private string DetermineContentType(HttpRequest request)
        {
            return request.ContentType;
        }

        private string DetermineAcceptMimeType(HttpRequest request)
        {
            // First check for an explicit accept querystring - allows for easier testing when 'accept' header cannot be set.
            foreach (string key in request.QueryString.Keys)
            {
              // A query-string key named accept, in any case, overrides the header. A value of
              // application/json in any case gives JSON; any other value gives text/xml.
              if ("accept".Equals(key, StringComparison.InvariantCultureIgnoreCase))
              {
                string keyValue = request.QueryString[key];
                return ("application/json".Equals(keyValue, StringComparison.InvariantCultureIgnoreCase)) ? "application/json" : "text/xml";
              }
            }

            // Next - check the HTTP ACCEPT headers
            if (request.AcceptTypes == null)
            {
                return "text/xml"; // fallback
            }

            // Example: "text/xml,application/json" has text/xml at 0 and application/json at 9, so
            // XML wins. Whichever of the two appears first in the joined header is chosen, and XML
            // is the fallback when JSON is absent. Quality values are ignored.
            string requestAcceptTypes = string.Join(",", request.AcceptTypes);
            int jsonIndex = requestAcceptTypes.IndexOf("application/json", 0, StringComparison.InvariantCultureIgnoreCase);
            int xmlIndex = requestAcceptTypes.IndexOf("text/xml", 0, StringComparison.InvariantCultureIgnoreCase);

            if (jsonIndex == -1)
            {
                return "text/xml";
            }
            else if (xmlIndex == -1)
            {
                return "application/json";
            }
            else if (jsonIndex >= xmlIndex)
            {
                return "text/xml";
            }
            else
            {
                return "application/json";
            }
        }

        private bool RequestIsAuthenticated(HttpRequest req)
        {
            // Reads the current context's request; during BeginRequest this is the same request
            // passed in.
            return HttpContext.Current.Request.IsAuthenticated;
        }

        private static void RenderOutput(HttpApplication app, string xml, string mimeType = "text/xml")
        {
            // The content type is set to the requested type, and JSON output is made by converting
            // the XML envelope. End then finishes the response so nothing else is written.
            app.Context.Response.ContentType = mimeType;
            string formattedOut = (mimeType == "application/json") ? ConvertXMLToJSON(xml) : xml;
            app.Context.Response.Write(formattedOut);
            app.Context.Response.End();
        }

        private static string ConvertXMLToJSON(string xml)
        {
            // The XML goes through Utility.StripSboLinks first and must then parse as one
            // well-formed document, or LoadXml throws. Json.NET turns elements into properties and
            // attributes into properties prefixed with @.
            string cleanXml = Utility.StripSboLinks(xml);
            XmlDocument dom = new XmlDocument();
            dom.LoadXml(cleanXml);
            return JsonConvert.SerializeXmlNode(dom);
        }

        private static string ConvertJSONToXML(string json)
        {
            return JsonConvert.DeserializeXmlNode(json).OuterXml;
        }

        private static string ProcessResponseUsingXslt(string xsltName, string xml)
        {
            // The path is built by plain concatenation, so XsltBasePath needs its own trailing
            // separator.
            string xsltPath = B1EnablerConfigManager.EnablerConfig.FilePaths.XsltBasePath + xsltName + ".xslt";
            // A missing XSLT is not an error here; the XML is returned unchanged.
            if (File.Exists(xsltPath))
            {
                // perform xslt on output xml (eg. snake_case conversions for pretty output)
                log.Debug("ProcessResponseUsingXslt() - START XSL APPLY - " + xsltPath);

                StringReader sr = new StringReader(xml);
                XPathDocument sourceDocument = new XPathDocument(sr);
                XPathNavigator sourceNavigator = sourceDocument.CreateNavigator();
                XslCompiledTransform transform = new XslCompiledTransform();
                StringWriter output = new StringWriter();
                XmlWriterSettings settings = new XmlWriterSettings();
                XmlWriter writer = XmlWriter.Create(output, settings);

                try
                {
                    using (TextReader textReader = File.OpenText(xsltPath))
                    {
                        XmlTextReader xsltReader = new XmlTextReader(textReader);
                        transform.Load(xsltReader);
                        transform.Transform(sourceNavigator, null, writer);
                        xml = output.ToString();
                        xsltReader.Close();
                        log.Debug("ProcessResponseUsingXslt() - FINISH XSL APPLY - " + xsltPath);
                    }
                }
                finally
                {
                    output.Close();
                    sr.Close();
                    sourceNavigator = null;
                    transform = null;
                }
            }

            return xml;
        }

        private static void RenderOutputUsingXslt(HttpApplication app, string xsltName, string xml)
        {
            // The underscore mimetype convention for xslt files hurts, but is easier to pass through URL parameters as a single value.
            string mimeType = xsltName.Replace('_', '/');
            // Example: XsltName "text_html" sets the content type to text/html and loads
            // text_html.xslt.
            app.Context.Response.ContentType = mimeType;
            string xsltPath = B1EnablerConfigManager.EnablerConfig.FilePaths.XsltBasePath + xsltName + ".xslt";

            // Unlike ProcessResponseUsingXslt, a missing file throws here, and BeginRequest calls
            // this method outside any try block.
            if (!File.Exists(xsltPath))
            {
                throw new Exception("The xslt [" + xsltPath + "] doesn't exist.");
            }

            XPathDocument sourceDocument = new XPathDocument(new StringReader(xml));
            XPathNavigator sourceNavigator = sourceDocument.CreateNavigator();
            XslCompiledTransform xslt = new XslCompiledTransform();
            using (TextReader textReader = File.OpenText(xsltPath))
            {
                XmlTextReader xsltReader = new XmlTextReader(textReader);
                xslt.Load(xsltReader);
                // The transform writes straight to the response stream, and End then finishes the
                // response.
                xslt.Transform(sourceNavigator, null, app.Context.Response.OutputStream);
            }

            app.Context.Response.End();
        }

        private void ValidateRequest(Uri requestUri)
        {
        }

        private string HandleRequestSpecialCharacters(string requestPath)
        {
            // Only these five exact upper-case escapes are replaced; for example "items%5B1%5D"
            // becomes "items[1]". Other escapes, and lower-case forms such as %5b, stay encoded.
            // This runs after the optional full URL decode.
            Dictionary<string, string> specialCharMap = new Dictionary<string, string>();
            specialCharMap.Add("%20", " ");
            specialCharMap.Add("%23", "#");
            specialCharMap.Add("%5B", "[");
            specialCharMap.Add("%5D", "]");
            specialCharMap.Add("%60", "`");

            foreach (string specialKey in specialCharMap.Keys)
            {
                if (requestPath.Contains(specialKey))
                {
                    requestPath = requestPath.Replace(specialKey, specialCharMap[specialKey]);
                }
            }

            return requestPath;
        }

        private static void RenderOutputAsHttpResponse(HttpApplication app, string xml, bool success, bool returnHeader)
        {
            // Success gives status 200 with description OK; failure gives 500 with description
            // Error. Only when both success and returnHeader are true does the content go into an
            // Available header instead of the body.
            if (success)
            {
                app.Context.Response.StatusCode = 200;
                app.Context.Response.StatusDescription = STATUS_OK;
            }
            else
            {
                app.Context.Response.StatusCode = 500;
                app.Context.Response.StatusDescription = "Error";
            }

            if (success & returnHeader)
            {
                log.Debug("QUERY SCALAR XML OUT - " + xml);
                app.Context.Response.AddHeader("Available", xml);
            }
            else
            {
                app.Context.Response.Write(xml);
            }

            app.Context.Response.End();
        }

        private static string GenerateSchemaDigest(string xml, B1Request req)
        {
            string schemaDigest = "";
            // When the request has any tokens, the payload is parsed as XML, so a non-XML payload
            // throws here. Only a first token of "query" selects a node to hash.
            if (req.Tokens.Length > 0)
            {
                XmlDocument dom = new XmlDocument();
                dom.LoadXml(xml);
                XmlNamespaceManager manager = new XmlNamespaceManager(dom.NameTable);

                manager.AddNamespace("xs", "http://www.w3.org/2001/XMLSchema");

                XmlNode schemaNode = null;
                if (req.Tokens[0].Equals("query"))
                {
                    // The querydata columns element is preferred, with an inline xs:schema under
                    // NewDataSet as the fallback. If neither exists, the digest stays empty.
                    schemaNode = dom.SelectSingleNode("//querydata/columns", manager);

                    if (schemaNode == null)
                    {
                        schemaNode = dom.SelectSingleNode("//NewDataSet/xs:schema", manager);
                    }
                }

                if (schemaNode != null)
                {
                    // The node's OuterXml is hashed, so any change in the schema markup, even
                    // attribute order, gives a new digest.
                    schemaDigest = GenerateMD5Hash(schemaNode.OuterXml);
                }
            }

            return schemaDigest;
        }

        private static string GenerateMD5Hash(string inp)
        {
            System.Text.Encoder enc = System.Text.Encoding.Unicode.GetEncoder();

            // Each UTF-16 char becomes two little-endian bytes, so n chars give 2n bytes; for
            // example "ab" hashes the four bytes 61 00 62 00.
            byte[] unicodeText = new byte[inp.Length * 2];
            enc.GetBytes(inp.ToCharArray(), 0, inp.Length, unicodeText, 0, true);

            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] result = md5.ComputeHash(unicodeText);

            StringBuilder sb = new StringBuilder();
            // MD5's 16 bytes become 32 upper-case hex characters, two per byte through X2.
            for (int i = 0; i < result.Length; i++)
            {
                // specify "X" for hexadecimal string (MD5)
                sb.Append(result[i].ToString("X2"));
            }

            return sb.ToString();
        }
        #endregion
    }
}
