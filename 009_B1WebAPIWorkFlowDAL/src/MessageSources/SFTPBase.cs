/*
 * Reads XML messages from a directory on an SFTP server using SSH.NET. Each regular, non-empty
 * file whose name matches an optional prefix is downloaded into memory, tagged with its file name,
 * and then moved to OutputFolder or deleted. Settings come from the XML attributes or, when Host
 * is blank, all of them come from the shared Config, with Port -1 meaning the default SSH port 22.
 * A single SftpClient connection serves the whole pass over the directory. GetMessages hands the
 * work to the base ProcessFileContents and turns any exception into a logged null result.
 */
namespace B1WebAPI.WorkFlow.DAL.MessageSources
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Serialization;
    using Renci.SshNet;
    using Renci.SshNet.Sftp;
    using System.Xml.Linq;
    using System.Xml;

    public abstract class SFTPBase : InputBase
    {
        [XmlAttribute]
        public bool AnonymousAuthentication { get; set; }
        [XmlAttribute]
        public string Host { get; set; }
        [XmlAttribute]
        public int Port { get; set; }
        [XmlAttribute]
        public string UserName { get; set; }
        [XmlAttribute]
        public string Password { get; set; }

        public override void InitializeMessageSource()
        {
            base.InitializeMessageSource();
            // As in the FTP source, Host decides where all settings come from, and a Host set in
            // XML keeps the Port, AnonymousAuthentication and credentials given in XML.
            if (string.IsNullOrEmpty(this.Host))
            {
                MessageSource.log.Debug("Using global SFTP configuration");
                this.Host = Config.Get("Host");

                string port = Config.Get("Port");
                int portOut = -1;
                // A missing or non-numeric port setting becomes -1, which GetSourceMsgs replaces
                // with 22. A value such as 2222 is used as it is, and only -1 is mapped to 22.
                if (Int32.TryParse(port, out portOut))
                    this.Port = portOut;
                else
                    this.Port = -1;
                // Boolean.Parse throws when AnonymousAuthentication is absent or is not true or
                // false.
                this.AnonymousAuthentication = Boolean.Parse(Config.Get("AnonymousAuthentication"));
                if (!AnonymousAuthentication)
                {
                    this.UserName = Config.Get("UserName");
                    this.Password = Config.Get("Password");
                }
            }
        }

        /// <summary>
        /// FilePrefix must not be null. An empty string accepts every file, and otherwise names are
        /// compared case-insensitively by upper-casing both, so prefix ord matches ORDER_1.xml.
        /// </summary>
        protected List<string> GetSourceMsgs(string FilePrefix)
        {
            List<string> SourceMsgs = new List<string>();

            // Anonymous access signs in as anonymous with an empty password (the client takes no
            // null credentials); the client tries the none method first.
            using (var client = new SftpClient(this.Host, this.Port == -1 ? 22 : this.Port,
                AnonymousAuthentication ? "anonymous" : this.UserName, AnonymousAuthentication ? string.Empty : this.Password))
            {
                client.Connect();
                // Only the directory's direct entries are read, and subdirectories are not
                // searched.
                IEnumerable<SftpFile> dirContents = client.ListDirectory(this.InputFolder);

                foreach (SftpFile file in dirContents)
                {
                    // Only regular files pass: directories, links, devices, pipes and sockets are
                    // skipped, and so are zero-length files.
                    if (!file.IsBlockDevice && !file.IsCharacterDevice && !file.IsDirectory && !file.IsNamedPipe && !file.IsSocket && !file.IsSymbolicLink)
                        if (file.Attributes.Size > 0)
                            if (FilePrefix == string.Empty || file.Name.ToUpper().StartsWith(FilePrefix.ToUpper()))
                            {
                                using (MemoryStream tmpStream = new MemoryStream())
                                {
                                    client.DownloadFile(file.FullName, tmpStream);
                                    tmpStream.Flush();
                                    // DownloadFile leaves the memory stream positioned at its end,
                                    // so it is rewound before reading.
                                    tmpStream.Position = 0;

                                    using (StreamReader tmpReader = new StreamReader(tmpStream))
                                    {
                                        // The file must be well-formed XML, because otherwise
                                        // XDocument.Parse throws and the exception leaves this
                                        // method with that file still in place.
                                        XDocument tmpDoc = XDocument.Parse(tmpReader.ReadToEnd());
                                        // The file name is appended as the last child of the root
                                        // element, so <Order>...</Order> becomes
                                        // <Order>...<FileName>a.xml</FileName></Order>.
                                        tmpDoc.Elements().First().Add(new XElement("FileName", file.Name));
                                        using (XmlReader tmpXmlReader = tmpDoc.CreateReader())
                                        {
                                            // MoveToContent skips any XML declaration, so the
                                            // message holds only the root element's markup.
                                            tmpXmlReader.MoveToContent();
                                            SourceMsgs.Add(tmpXmlReader.ReadOuterXml());
                                        }
                                    }
                                }

                                //Rename or Delete File
                                string DelFile = InputFolder + "/" + file.Name;
                                // The file is moved or deleted only after its message has been
                                // captured. OutputFolder is used as given, not made relative to
                                // InputFolder as in the FTP source. If the move fails, that file's
                                // message is taken back and the file stays for the next pass.
                                try
                                {
                                    if (!string.IsNullOrEmpty(this.OutputFolder))
                                        client.RenameFile(DelFile, this.OutputFolder + "/" + file.Name);
                                    else
                                        client.DeleteFile(DelFile);
                                }
                                catch (Exception ex)
                                {
                                    // This file's message was the last one added, so removing the
                                    // last entry takes back only that message.
                                    SourceMsgs.RemoveAt(SourceMsgs.Count - 1);
                                    MessageSource.log.Error(ex);
                                }
                            }
                }
                // Disconnect runs only on a normal exit, but on an exception the using block still
                // disposes the client.
                client.Disconnect();
            }
            return SourceMsgs;
        }

        public override WorkFlowResponse GetMessages(string workFlowBatchID)
        {
            try
            {
                MessageSource.log.Debug("Processing SFTP File");

                return ProcessFileContents(workFlowBatchID);
            }
            catch (Exception ex)
            {
                // Any exception, including connection, download or parse failures, is logged and
                // turned into a null response instead of being thrown, so callers must handle
                // null.
                MessageSource.log.Error(ex);
                return null;
            }
        }
        /// <summary>
        /// The trace hooks do nothing for this source.
        /// </summary>
        public override void DebugMessageSourceTrace(WorkFlowResponse message, string batchID)
        {
        }

        public override void ErrorMessageSourceTrace(WorkFlowResponse message, Exception traceEx, string batchID)
        {
        }

        public override bool ValidateMessageSource()
        {
            if (string.IsNullOrEmpty(this.Host))
            {
                // The message says Server URI, but the value checked is Host.
                MessageSource.log.Error("Could not retrieve Server URI ");
                return false;
            }

            // With anonymous access no credentials are required, which matches the anonymous
            // sign-in with an empty password in GetSourceMsgs.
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
    }
}
