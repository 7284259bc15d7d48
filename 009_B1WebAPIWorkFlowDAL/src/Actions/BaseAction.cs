/*
 * Abstract base for workflow actions that are configured from XML attributes and share helpers for
 * transformation, persistence and logging. ApplyXsltToXml loads a stylesheet from the workflow's
 * xslt directory, refreshes the shared argument list with date, batch and sync-key parameters, and
 * returns the transformed text. PersistMessage stamps a message with workflow context, picks the
 * copy, exception or retry folder, and then updates or inserts it through the master's service.
 * LogToTransactionFolder writes a message's transformed and source XML under the assembly
 * directory, then records a message log entry naming those files. The transform, persistence and
 * logging helpers reach the workflow through the WorkFlow property and log through a static logger
 * shared by every action instance.
 */
namespace B1WebAPI.WorkFlow.DAL.Actions
{
    using B1WebAPI.WorkFlow.DAL.Entity;
    using B1ServerEnabler.Utils;
    using log4net;
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Data.Common;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.Serialization;
    using System.Xml.Xsl;
    using System.Xml.XPath;

    /// <summary>
    /// Serialized under the type name "Action", so derived actions map to that XML type; the
    /// XmlAttribute properties below become attributes of that element.
    /// </summary>
    [XmlType(TypeName = "Action")]
    abstract public class BaseAction
    {
        protected internal string ExecutingBranch = string.Empty;
        /// <summary>
        /// FAILFOLDER is not used in this class; SUCCESSFOLDER doubles as the success status
        /// written into message logs.
        /// </summary>
        internal const string FAILFOLDER = "FAILURE";
        internal const string SUCCESSFOLDER = "SUCCESS";

        /// <summary>
        /// Static, so the Log setter or ApplyXsltToXml reassigning it changes the logger for every
        /// action instance, not only this one.
        /// </summary>
        protected static ILog log;
        /// <summary>
        /// Both folders are resolved lazily by name on the first PersistMessage call and cached for
        /// later calls on this instance.
        /// </summary>
        protected WorkFlowFolder CopyFolder;
        protected WorkFlowFolder ErrorFolder;
        /// <summary>
        /// Runtime-only flag, excluded from XML so it is never read from or written to workflow
        /// definitions.
        /// </summary>
        [XmlIgnore()]
        public bool ProcessRetryFailed;
        /// <summary>
        /// Fallback for message IDs: when the current message was never persisted (Id 0), logging
        /// uses this message's Id and log record instead.
        /// </summary>
        protected internal WorkFlowMessage OriginalMessage = null;

        /// <summary>
        /// Defaults make an unconfigured action retry on failure and halt on failure, with every
        /// string setting empty so optional steps such as the XSLT apply are skipped.
        /// </summary>
        public BaseAction()
        {
            ActionParameters = new List<Parameter>();
            RelatedInfoNode = string.Empty;
            TransformXSLT = string.Empty;
            TransformRoot = string.Empty;
            CopyToFolder = string.Empty;
            ExceptionFolder = string.Empty;
            MessageType = string.Empty;
            WebMethod = string.Empty;
            ActionCompleted = false;
            RetryOnFail = true;
            RetryStep = false;
            ProcessRetryFailed = false;
            HaltOnFail = true;
        }

        #region Properties

        [XmlAttribute()]
        public string Type { get; set; }

        [XmlAttribute()]
        public bool HaltOnFail { get; set; }

        [XmlAttribute()]
        public string RelatedInfoNode { get; set; }

        [XmlAttribute()]
        public string TransformXSLT { get; set; }

        [XmlAttribute()]
        public string TransformRoot { get; set; }

        [XmlAttribute()]
        public string CopyToFolder { get; set; }

        [XmlAttribute()]
        public string ExceptionFolder { get; set; }

        [XmlAttribute()] // Used when a particular tag needs to be used instead of derived type
        public string MessageType { get; set; }

        [XmlAttribute()]
        public string WebMethod { get; set; }

        public List<Parameter> ActionParameters { get; set; }

        [XmlAttribute()]
        public bool ActionCompleted { get; set; }

        [XmlAttribute()]
        public bool RetryStep { get; set; }

        [XmlAttribute()]
        public bool RetryOnFail { get; set; }

        /// <summary>
        /// Internal and not serialized by XmlSerializer; copied onto persisted messages and message
        /// logs to identify the step.
        /// </summary>
        internal int ActionIndex { get; set; }

        /// <summary>
        /// Reused across calls; LoadSystemParams replaces its system parameters each time a
        /// stylesheet is applied, while any other parameters added elsewhere stay in place.
        /// </summary>
        [XmlIgnore()]
        internal XsltArgumentList XsltArguments { get; set; }

        [XmlIgnore()]
        public WorkFlow WorkFlow { get; internal set; }

        [XmlIgnore()]
        public ILog Log
        {
            set
            {
                log = value;
            }
        }

        [XmlIgnore()]
        protected string CurrentDirectory
        {
            get
            {
                // Strips the file name from the assembly path, keeping everything before the last
                // backslash, e.g. "C:\app\bin\x.dll" gives "C:\app\bin"; a path without a
                // backslash would make Substring throw because LastIndexOf returns -1.
                string dir = Assembly.GetExecutingAssembly().Location;
                dir = dir.Substring(0, dir.Length - (dir.Length - dir.LastIndexOf('\\')));
                return dir;
            }
        }

        #endregion

        #region Abstract Methods
        /// <summary>
        /// Each concrete action implements its own processing, debug tracing and error tracing.
        /// </summary>
        public abstract string ProcessMessage(WorkFlowMessage Message, NameValueCollection Variables, string workFlowBatchID, string branchName);

        public abstract void DebugTrace(WorkFlowMessage message, string batchID);
        public abstract void ErrorTrace(WorkFlowMessage message, Exception traceEx, string batchID);

        #endregion

        #region Virtual Methods

        /// <summary>
        /// Returns an empty string when no stylesheet name is configured; otherwise returns the
        /// serialized output of applying the named stylesheet to rawXML.
        /// </summary>
        public virtual string ApplyXsltToXml(string name, string xslt, string rawXML, bool includeDeclaration, string batchID, string batchSynchKey)
        {
            string returnValue = string.Empty;

            // Only an exact empty string skips the transform.
            if (xslt != string.Empty)
            {
                // Swaps the shared static logger for the current company's logger before tracing.
                log = CompanyLoggerFactory.GetLogger(this.WorkFlow.Master.Runner.CurrentCompanyConnectionInfo.Name);
                log.Debug("ApplyXsltToXml() - START XSL APPLY - " + name);
                // Parameters are refreshed before the file check, so they are in place even if the
                // method then throws.
                LoadSystemParams(batchID,batchSynchKey);
                // Stylesheets are looked up as <WorkFlowDirectory>\xslt\<name>.
                string tranformPath = this.WorkFlow.Master.WorkFlowDirectory + "\\xslt\\";
                string xsltPath = tranformPath + xslt;

                if (!File.Exists(xsltPath))
                {
                    throw new Exception("The xslt [" + xsltPath + "] doesn't exist.");
                }

                StringReader strReader = new StringReader(rawXML);
                XmlReaderSettings readerSettings = new XmlReaderSettings();
                // DTDs in the input are parsed, but with a null resolver no external DTD or entity
                // is fetched.
                readerSettings.DtdProcessing = DtdProcessing.Parse;
                readerSettings.XmlResolver = null;
                XPathDocument doc = new XPathDocument(XmlReader.Create(strReader, readerSettings));
                XPathNavigator nav = doc.CreateNavigator();

                StringWriter writer = new StringWriter();
                XslCompiledTransform xslt_transform = new XslCompiledTransform();

                try
                {
                    using (TextReader transform = File.OpenText(xsltPath))
                    {
                        XmlTextReader XmlTrans = new XmlTextReader(transform);
                        // With a null resolver, external documents referenced by the stylesheet
                        // are not loaded while it is read.
                        XmlTrans.XmlResolver = null;
                        xslt_transform.Load(XmlTrans);
                        // The stylesheet's own output settings (method, indent) are kept.
                        XmlWriterSettings settings = xslt_transform.OutputSettings.Clone();
                        // OutputSettings of a loaded transform is read-only, hence the clone; only
                        // the declaration flag is overridden.
                        if (!includeDeclaration)
                            settings.OmitXmlDeclaration = true;

                        XmlWriter xmlwriter = XmlWriter.Create(writer, settings);
                        // XsltArguments carries DOCDATE, RAWDATE, TRANSID and BATCHSYNCHKEY, which
                        // the stylesheet can read as top-level parameters.
                        xslt_transform.Transform(nav, this.XsltArguments, xmlwriter);
                        xmlwriter.Flush();
                        returnValue = writer.ToString();
                        log.Debug("ApplyXsltToXml() - FINISH XSL APPLY - " + name);
                    }
                }
                finally
                {
                    // Runs even when Load or Transform throws, so the readers and writer are
                    // closed and the exception still reaches the caller.
                    writer.Close();
                    strReader.Close();
                    doc = null;
                    nav = null;
                    xslt_transform = null;
                }
            }
            else
            {
                log.Debug("ApplyXsltToXml() - No XSLT will be applied!");
            }

            return returnValue;
        }

        /// <summary>
        /// XsltArgumentList.AddParam throws if a parameter with the same name and namespace already
        /// exists, so each one is removed before being re-added on repeat calls.
        /// </summary>
        private void LoadSystemParams(string batchID, string batchSynchkey)
        {
            if (this.XsltArguments == null)
            {
                this.XsltArguments = new XsltArgumentList();
            }
            
            if (this.XsltArguments.GetParam("DOCDATE", String.Empty) != null)
            {
                this.XsltArguments.RemoveParam("DOCDATE", String.Empty);
            }

            // DOCDATE is today's date in yyyyMMdd form; RAWDATE below is a separate read of the
            // clock formatted by the current culture.
            this.XsltArguments.AddParam("DOCDATE", String.Empty, BaseAction.ConvertDateTimeToB1Date(System.DateTime.Now));

            if (this.XsltArguments.GetParam("RAWDATE", String.Empty) != null)
            {
                this.XsltArguments.RemoveParam("RAWDATE", String.Empty);
            }

            this.XsltArguments.AddParam("RAWDATE", String.Empty, System.DateTime.Now.ToString());

            if (this.XsltArguments.GetParam("TRANSID", String.Empty) != null)
            {
                this.XsltArguments.RemoveParam("TRANSID", String.Empty);
            }

            // TRANSID receives the batch ID and BATCHSYNCHKEY the sync key, both in the empty
            // namespace.
            this.XsltArguments.AddParam("TRANSID", String.Empty, batchID);

            if (this.XsltArguments.GetParam("BATCHSYNCHKEY", String.Empty) != null)
            {
                this.XsltArguments.RemoveParam("BATCHSYNCHKEY", String.Empty);
            }

            this.XsltArguments.AddParam("BATCHSYNCHKEY", String.Empty, batchSynchkey);

        }

        /// <summary>
        /// Builds an eight-digit yyyyMMdd string by zero-padding year to four digits and month and
        /// day to two, so month 3 becomes "03".
        /// </summary>
        public static string ConvertDateTimeToB1Date(DateTime dateObj)
        {
            return dateObj.Year.ToString().PadLeft(4, Convert.ToChar("0")) + dateObj.Month.ToString().PadLeft(2, Convert.ToChar("0")) + dateObj.Day.ToString().PadLeft(2, Convert.ToChar("0"));
        }

        /// <summary>
        /// Writes the message's transformed and source XML to text files and then records a message
        /// log entry; any exception is logged and swallowed, so the caller continues.
        /// </summary>
        public virtual void LogToTransactionFolder(WorkFlowMessage currentMessage, string workFlowID, string branchName, bool error)
        {
            string uniqueNonLinkedFolder = "NonLinked";
            string transFileName = string.Empty;
            string sourceFileName = string.Empty;

            // Files go under <assembly dir>\logs\TransactionXML\<workflow name>\<workFlowID>, with
            // invalid path characters in the added segments replaced by spaces.
            string dir = CurrentDirectory + "\\logs\\TransactionXML";

            try
            {
                dir = dir + CleanInvalidCharacters(@"\" + this.WorkFlow.Header.Name + @"\" + workFlowID);

                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                // When neither the current nor the original message has an ID, files go into a
                // NonLinked subfolder and names use clock ticks; the two Ticks reads are separate,
                // so the two names can differ.
                if (currentMessage.Id == 0 && OriginalMessage.Id == 0)
                {
                    dir = dir + @"\" + uniqueNonLinkedFolder;

                    if (!Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir);
                    }

                    transFileName = branchName + "_" + currentMessage.B1ObjectType + "_" + DateTime.Now.Ticks.ToString() + "_Transformed.txt";
                    sourceFileName = branchName + "_" + currentMessage.B1ObjectType + "_" + DateTime.Now.Ticks.ToString() + "_Source.txt";
                }
                else
                {
                    // Prefers the current message's ID and falls back to the original's; these
                    // ID-based names are reused, so a later write for the same branch, object type
                    // and ID overwrites the earlier file.
                    var requiredId = currentMessage.Id != 0 ? currentMessage.Id : OriginalMessage.Id;
                    if (currentMessage.Id == 0) log.Debug("No message persisted by Action WIT will use original message ID.");

                    transFileName = branchName + "_" + currentMessage.B1ObjectType + "_" + requiredId + "_Transformed.txt";          
                    sourceFileName = branchName + "_" + currentMessage.B1ObjectType + "_" + requiredId + "_Source.txt";
                }

                // A file is only written when there is non-whitespace content.
                if (!string.IsNullOrWhiteSpace(currentMessage.TransformedXML))
                {
                    // Only the file name is cleaned of invalid file-name characters; the directory
                    // path was cleaned separately.
                    using (StreamWriter outputFile = new StreamWriter(dir + "\\" + CleanInvalidFileCharacters(transFileName)))
                    {
                        outputFile.WriteLine(currentMessage.TransformedXML);
                    }
                }
                else
                {
                    log.Debug($"Transformed xml for {transFileName} is empty or missing, no file created!");
                }


                if (!string.IsNullOrWhiteSpace(currentMessage.MessageContainer.ToString()))
                {
                    using (StreamWriter outputFile = new StreamWriter(dir + "\\" + CleanInvalidFileCharacters(sourceFileName)))
                    {
                        outputFile.WriteLine(currentMessage.MessageContainer.ToString());
                    }
                }
                else
                {
                    log.Debug($"Source xml for {sourceFileName} is empty or missing, no file created!");
                }

                // Receives bare file names, not full paths, and runs even when neither file was
                // written.
                UpdateMessageLog(currentMessage, sourceFileName, transFileName, branchName, error);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Adds a WorkFlowMessageLog row through the master's service, linking to the current
        /// message when it has a positive ID or else to the original; exceptions are logged and
        /// swallowed.
        /// </summary>
        public virtual void UpdateMessageLog(WorkFlowMessage currentMessage, string sourceFile, string transFile, string branchName, bool error)
        {
            try
            {
                // With both IDs 0 there is no message to link, so only debug lines are written.
                if (currentMessage.Id != 0 || OriginalMessage.Id != 0)
                {
                    WorkFlowMessageLog messageLog = new WorkFlowMessageLog();
                    messageLog.ActionIndex = ActionIndex;
                    messageLog.ActionType = this.GetType().ToString();
                    messageLog.BranchName = branchName;
                    messageLog.SourceXML = sourceFile;
                    messageLog.TransformedXML = transFile;
                    // Status is "FAIL" on error, otherwise the SUCCESSFOLDER value "SUCCESS".
                    messageLog.Status = error ? "FAIL" : SUCCESSFOLDER;

                    // The outer check accepts any non-zero ID, but only a positive current ID is
                    // linked; otherwise the original message is used.
                    if(currentMessage.Id > 0)
                    {
                        log.Debug("Message with ID "+currentMessage.Id+ " persisted by Action WIT will use new message for message log.");           
                        messageLog.WorkFlowMessage = currentMessage;
                        messageLog.WorkFlowMessageId = currentMessage.WorkFlowMessageId;
                        
                    }
                    else
                    {
                        log.Debug("No message persisted by Action WIT will use original message for message log.");
                        messageLog.WorkFlowMessage = OriginalMessage;
                        messageLog.WorkFlowMessageId = OriginalMessage.WorkFlowMessageId;
                    }

                    messageLog.WorkFlowBatchId = currentMessage.WorkFlowBatchID;
                    messageLog.ActionXslt = TransformXSLT;
                    this.WorkFlow.Master.Service.AddWorkFlowMessageLog(messageLog);
                }
                else
                {
                    log.Debug("WorkFlowMessageLog will not be created! No original message found and no persisted message to use.");
                    log.Debug("NO WorkFlowMessageLog Source File: " + sourceFile);
                    log.Debug("No WorkFlowMessageLog Transform File: " + transFile);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message,ex);
            }
        }

        /// <summary>
        /// Stores the message with workflow context and returns an empty string; errors are logged
        /// and rethrown to the caller.
        /// </summary>
        public virtual string PersistMessage(WorkFlowMessage message, string workFlowID, string branchName, bool failure, string optionalstr = "")
        {
            try
            {
                // Skips the save when a retry-mode run fails again on a step that already has a
                // retry message, so no duplicate is created.
                if (this.WorkFlow.RetryMode && RetryStep && failure)
                {
                    log.Debug("PersistMessage call will be ignored because workflow is in retry mode and retry message already exists for this step! (No Duplicates)");
                    return string.Empty;
                }

                if (CopyFolder == null) CopyFolder = this.WorkFlow.Master.Service.FindWorkFlowFolderByName(CopyToFolder);
                if (ErrorFolder == null) ErrorFolder = this.WorkFlow.Master.Service.FindWorkFlowFolderByName(ExceptionFolder);

                log.Debug(@"PersistMessage - Start");

                message.BranchName = branchName;
                message.WorkFlowName = this.WorkFlow.Header.Name;
                message.ActionIndex = this.ActionIndex;
                message.WorkFlowMaster = this.WorkFlow.Master;
                message.SystemMessage = optionalstr;

                // Default target is the exception folder on failure, the copy folder otherwise.
                message.WorkFlowFolder = failure ? ErrorFolder : CopyFolder;

                // Failures go to the retry folder instead when the workflow allows retries and
                // this action has RetryOnFail set, with NextRetry set to now plus the configured
                // interval.
                if (failure && this.WorkFlow.RetrySettings.AllowRetry && RetryOnFail)
                {
                    log.Debug("Moving workflow generated message into retry folder.");
                    message.NextRetry = DateTime.Now.AddMinutes(this.WorkFlow.RetrySettings.IntervalInMinutes);
                    message.WorkFlowFolder = this.WorkFlow.Master.Service.FindWorkFlowFolderByName(this.WorkFlow.RetrySettings.RetryFolder);
                }
                else
                {
                    // Non-retry path clears the schedule and resets the count; for an update after
                    // a failure the count is then incremented from 0 to 1.
                    message.NextRetry = null;
                    message.RetryCount = 0;
                }

                // Raised whenever the chosen folder, copy, exception or retry, did not resolve by
                // name, though the message names only the retry folder.
                if(message.WorkFlowFolder == null)
                {
                    throw new Exception("Retry folder name cannot be found!");
                }

                // Messages are always saved under the executing workflow's batch ID.
                if(message.WorkFlowBatchID != this.WorkFlow.workFlowBatchID)
                {
                    message.WorkFlowBatchID = this.WorkFlow.workFlowBatchID;
                    log.Debug("Workflow batchID # " + message.WorkFlowBatchID + " on message does not match executing workflow. Updating batch # to "+this.WorkFlow.workFlowBatchID);
                }

                if (message.Id > 0)
                {
                    // On update, a failure increments the count, e.g. a retried message at 2
                    // becomes 3; success resets it to 0.
                    message.RetryCount = failure ? message.RetryCount + 1 : 0;
                    message.DateModified = DateTime.Now;
                    this.WorkFlow.Master.Service.UpdateWorkFlowMessage(message);
                    log.Debug("Message ID #" + message.Id + " updated at " + DateTime.Now);
                }
                else
                {
                    message.DateCreated = DateTime.Now;
                    message.DateModified = DateTime.Now;
                    this.WorkFlow.Master.Service.AddWorkFlowMessage(message);
                    log.Debug("Message inserted at " + DateTime.Now);
                }

                log.Debug(@"PersistMessage - Finish");

                return string.Empty;
            }
            catch (Exception e)
            {
                log.Error(workFlowID, e);
                throw e;
            }
        }

        /// <summary>
        /// Returns the XML of the single descendant named TransformRoot; zero matches throw the
        /// explicit exception and more than one make Single throw.
        /// </summary>
        public virtual string FindTransformRoot(WorkFlowMessage message)
        {
            var found = message.MessageContainer.Descendants(TransformRoot).Any();

            if (!found)
                throw new Exception($"No element found at {TransformRoot}");

            return message.MessageContainer.Descendants(TransformRoot).Single().ToString();
        }


        /// <summary>
        /// Replaces each character from Path.GetInvalidPathChars with a space; backslashes are
        /// kept, so folder separators survive.
        /// </summary>
        public string CleanInvalidCharacters(string path)
        {
            char[] invalidPathChars = Path.GetInvalidPathChars();
            foreach (char c in invalidPathChars)
            {
                path = path.Replace(c, ' ');
            }
            return path;
        }

        /// <summary>
        /// Replaces each character from Path.GetInvalidFileNameChars with a space, which includes
        /// path separators, so it is applied to file names only.
        /// </summary>
        public string CleanInvalidFileCharacters(string filename)
        {
            char[] invalidFileChars = Path.GetInvalidFileNameChars();
            foreach (char c in invalidFileChars)
            {
                filename = filename.Replace(c, ' ');
            }
            return filename;
        }
        #endregion
    }
}
