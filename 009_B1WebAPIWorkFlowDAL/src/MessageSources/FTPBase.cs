/*
 * Reads messages from a folder on an FTP server. A name listing of InputFolder is taken, each
 * listed file is downloaded and its lines are joined into one message string, and the file is then
 * moved to OutputFolder or deleted. Connection settings come from the XML attributes or, when
 * FTPServerURI is blank, all of them come from the shared Config after the base initialization.
 * Every server call goes through PerformFTPAction, which builds a new FtpWebRequest per call with
 * the same credentials. InitializeMessageSource has to run before ValidateMessageSource, which
 * checks the resolved values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.IO;
using log4net;
using System.Xml.Serialization;
using System.Xml;

namespace B1WebAPI.WorkFlow.DAL.MessageSources
{
    public abstract class FTPBase : InputBase
    {
        [XmlAttribute]
        public bool AnonymousAuthentication { get; set; }
        [XmlAttribute]
        public string FTPServerURI { get; set; }
        [XmlAttribute]
        public string UserName { get; set; }
        [XmlAttribute]
        public string Password { get; set; }

        public override void InitializeMessageSource()
        {
            base.InitializeMessageSource();
            // The server URI decides where all settings come from. When it is set in XML,
            // AnonymousAuthentication, UserName and Password are also taken only from XML, even if
            // they are empty.
            if (string.IsNullOrEmpty(this.FTPServerURI))
            {
                MessageSource.log.Debug("Using global FTP configuration");
                this.FTPServerURI = Config.Get("FTPServerURI");
                // Boolean.Parse throws if the AnonymousAuthentication setting is missing or is not
                // true or false, so the global configuration must define it.
                this.AnonymousAuthentication = Boolean.Parse(Config.Get("AnonymousAuthentication"));
                if (!AnonymousAuthentication)
                {
                    this.UserName = Config.Get("UserName");
                    this.Password = Config.Get("Password");
                }
            }
        }

        public override WorkFlowResponse GetMessages(string workFlowBatchID)
        {
            MessageSource.log.Debug("Processing FTP File");

            // Message retrieval is left to the base class ProcessFileContents, and this override
            // only adds the debug line.
            return ProcessFileContents(workFlowBatchID);
        }

        /// <summary>
        /// Both trace hooks are empty, so this source records nothing per message beyond its own
        /// log lines.
        /// </summary>
        public override void DebugMessageSourceTrace(WorkFlowResponse message, string batchID)
        {
        }

        public override void ErrorMessageSourceTrace(WorkFlowResponse message, Exception traceEx, string batchID)
        {
        }

        protected override List<string> GetSourceMsgs()
        {
            // NLST returns one name per response line, so each line of the listing is taken as a
            // file name in InputFolder. FTPServerURI and InputFolder are concatenated as they are,
            // so the slash between them must come from one of the two values.
            var SourceMsgs = new List<string>();
            //Get File Names to Process
            List<string> FileNames = PerformFTPAction(this.FTPServerURI + InputFolder, "NLST");

            //Process Each File
            FileNames.ForEach(delegate(string filename)
            {
                string SourceFile = this.FTPServerURI + InputFolder + "/" + filename;
                //Download and Read File            
                List<string> FileContents;
                try
                {
                    FileContents = PerformFTPAction(SourceFile, "RETR");
                }
                catch (WebException)
                {
                    // The download failed and was logged; leave the file in place for a later run.
                    return;
                }
                // The lines are rejoined with Environment.NewLine, so the original line endings
                // are normalised and a trailing line break is dropped.
                SourceMsgs.Add(String.Join(Environment.NewLine, FileContents.ToArray()));

                if (!string.IsNullOrEmpty(OutputFolder))
                {
                    // DirLevel counts the slashes in InputFolder, and the rename target starts
                    // with one ../ per slash to climb back out of it. For example, InputFolder
                    // /in/sub splits into three parts, giving ../../, and OutputFolder /out then
                    // yields ../../out/name.
                    int DirLevel = InputFolder.Split('/').Count() - 1;
                    StringBuilder DestFolder = new StringBuilder();
                    for (int i = 0; i < DirLevel; i++)
                        DestFolder.Append("../");

                    // A leading slash is removed so that OutputFolder is appended after the ../
                    // steps instead of forming an absolute path.
                    if (OutputFolder.StartsWith("/"))
                        DestFolder.Append(OutputFolder.Substring(1));
                    else
                        DestFolder.Append(OutputFolder);

                    DestFolder.Append("/");
                    DestFolder.Append(filename);

                    //Move File to Outbound Directory
                    PerformFTPAction(SourceFile, "RENAME", DestFolder.ToString());
                }
                else
                {
                    //Delete the File
                    PerformFTPAction(SourceFile, "DELE");
                }
            });

            // Each file that downloads without error adds exactly one entry, in the order of the
            // listing.
            return SourceMsgs;
        }

        public override bool ValidateMessageSource()
        {
            if (string.IsNullOrEmpty(this.FTPServerURI))
            {
                MessageSource.log.Error("Could not retrieve Server URI ");
                return false;
            }

            if (!AnonymousAuthentication)
            {
                if (string.IsNullOrEmpty(this.UserName))
                {
                    MessageSource.log.Error("Could not retrieve User Name");
                    return false;
                }

                if (string.IsNullOrEmpty(this.Password))
                {
                    MessageSource.log.Error("Could not retrieve Password");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the response lines. A WebException is logged and the lines read so far, usually
        /// none, are returned. A failed listing therefore yields no files. A failed download is
        /// logged and rethrown so the file is neither queued nor moved or deleted.
        /// </summary>
        private List<string> PerformFTPAction(string Path, string Method, string Dest = "")
        {
            MessageSource.log.Debug(string.Format("Performing FTP action {0} on path {1}", Method, Path));
            List<string> responseLines = new List<string>();
            try
            {
                FtpWebRequest ftpRequest = (FtpWebRequest)WebRequest.Create(Path);

                if (!this.AnonymousAuthentication)
                    ftpRequest.Credentials = new NetworkCredential(this.UserName, this.Password);
                ftpRequest.Method = Method;

                // RenameTo is set only for RENAME with a non-blank destination, and every other
                // method ignores Dest.
                if (Method == WebRequestMethods.Ftp.Rename && !String.IsNullOrWhiteSpace(Dest))
                    ftpRequest.RenameTo = Dest;

                FtpWebResponse ftpResponse = (FtpWebResponse)ftpRequest.GetResponse();
                // For NLST the lines are file names and for RETR they are the file's text lines.
                // RENAME and DELE are read the same way and usually return no lines.
                using (StreamReader sourceStream = new StreamReader(ftpResponse.GetResponseStream()))
                {
                    string currentLine = null;
                    while (null != (currentLine = sourceStream.ReadLine()))
                        responseLines.Add(currentLine);
                }
                ftpResponse.Close();
            }
            catch (WebException x)
            {
                // TargetSite, the method that threw, is passed as the log message with the
                // exception attached.
                MessageSource.log.Error(x.TargetSite, x);
                // WebRequestMethods.Ftp.DownloadFile is the string RETR, the same method name
                // GetSourceMsgs passes for a download.
                if (Method == WebRequestMethods.Ftp.DownloadFile)
                    throw;
            }
            return responseLines;
        }

    }
}
