/*
 * Moves text between this program and an SFTP server through SSH.NET's SftpClient, opening one
 * connection per call from the settings the constructor stores. UploadFile writes a string to a
 * remote path built from folder, prefix, name and extension. It reports success or failure in a
 * WorkFlowResponse instead of throwing. DownloadFile reads each non-empty regular file in a folder
 * whose name matches a prefix, parses it as XML and tags its root with a FileName element. It
 * returns the resulting XML strings and then moves each file to an archive folder or deletes it.
 */
namespace B1WebAPI.WorkFlow.DAL.MessageSources.Connections
{
	using System;
    using System.Collections.Generic;
    using System.Text;
    using Renci.SshNet.Sftp;
    using Renci.SshNet;
    using System.Xml.Linq;
    using System.Linq;
    using System.IO;
    using B1WebAPI.WorkFlow.DAL.MessageSources;
    using log4net;
    
    

    /// <summary>
    /// Opens a new SFTP connection for each upload or download call, using password authentication
    /// (anonymous: user anonymous, empty password) and port 22 when the port text is not a number.
    /// </summary>
    public class SFTPHandler
    {

        bool anonymousAuthentication;
        string sftpHost;
        string sftpport;
        string userName;
        string password;
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        

        /// <summary>
        /// The port stays as text and is parsed again on every call, so an unparsable value only
        /// takes effect as the default port when a connection is made.
        /// </summary>
        public SFTPHandler(string host, string user, string pass, bool anon, string port)
        {
            sftpHost = host;
            userName = user;
            password = pass;
            sftpport = port;
            anonymousAuthentication = anon;

        }

        /// <summary>
        /// Any exception, whether from connecting, authentication or the write, is caught and
        /// turned into an Error status. Example: folder "in", prefix "PO_", name "123" and the
        /// default extension give "/in/PO_123.xml"; a blank fileExt appends nothing.
        /// </summary>
        public WorkFlowResponse UploadFile(string fileContent, string fileName, string folder, string filePrefix, string fileExt = ".xml")
        {
            WorkFlowResponse response = new WorkFlowResponse();
            try
            {

                // OK is set first and is replaced only by the catch block, so the response is OK
                // exactly when every step below completed.
                response.ResponseStatus = WorkFlowResponseStatus.OK;
                int port = -1;
                // TryParse leaves 0 on failure, so the value is reset to the -1 marker that the
                // client constructor maps to 22. Example: "abc" connects on 22, and so does the
                // literal text "-1".
                if (!Int32.TryParse(sftpport, out port))
                    port = -1;
                using (SftpClient client = new SftpClient(
                    sftpHost, port == -1 ? 22 : port, anonymousAuthentication ? "anonymous" : userName, anonymousAuthentication ? string.Empty : password))
                {
                    using (var mf = new MemoryStream())
                    {
                        using (MemoryStream ms = new MemoryStream())
                        {



                            // The content is fully encoded into memory before connecting. Flush
                            // moves the writer's buffer into ms, and rewinding is required because
                            // the upload reads from the current position, which would otherwise be
                            // at the end.
                            using (StreamWriter writer = new StreamWriter(ms))
                            { 
  
                                writer.Write(fileContent);
                                writer.Flush();
                                ms.Position = 0;
            
                                client.Connect();
                                StringBuilder remotePath = new StringBuilder();
                                // The leading slash makes the path absolute from the server root
                                // rather than relative to the login directory.
                                remotePath.Append("/");
                                remotePath.Append(folder);
                                remotePath.Append("/");
                                remotePath.Append(filePrefix);
                                remotePath.Append(fileName);

                                if (!string.IsNullOrWhiteSpace(fileExt))
                                    remotePath.Append(fileExt);


                                client.UploadFile(ms, remotePath.ToString());
                                client.Disconnect();
                            }

                            
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                response.ResponseStatus = WorkFlowResponseStatus.Error;
            }
            
            return response;
        }


        /// <summary>
        /// Unlike UploadFile, this method has no catch, so connection, listing, parse or move
        /// errors reach the caller. Files handled before a failure have already been moved or
        /// deleted, and their contents are not returned.
        /// </summary>
        public List<string> DownloadFile(string inputFolder, string outputFolder, string filePrefix)
        {
            List<string> Ret = new List<string>();

            int port = -1;
            if (!Int32.TryParse(sftpport, out port))
                port = -1;
            using (SftpClient client = new SftpClient(
                 sftpHost, port == -1 ? 22 : port, anonymousAuthentication ? "anonymous" : userName, anonymousAuthentication ? string.Empty : password))
            {
                client.Connect();
                var files = client.ListDirectory(inputFolder);

                foreach (SftpFile file in files)
                {
                    // Only regular files with a size greater than zero pass. The prefix test is
                    // case-insensitive, so prefix "po" matches "PO_1.xml", and an empty prefix
                    // matches every name.
                    if (!file.IsBlockDevice && !file.IsCharacterDevice && !file.IsDirectory && !file.IsNamedPipe && !file.IsSocket && !file.IsSymbolicLink && file.Attributes.Size > 0
                        && (filePrefix == string.Empty || file.Name.ToUpper().StartsWith(filePrefix.ToUpper())))
                    {
                        using (var ms = new MemoryStream())
                        {
                            client.DownloadFile(file.FullName, ms);
                            ms.Flush();
                            // The download leaves the stream at its end, so it is rewound before
                            // reading.
                            ms.Position = 0;

                            using (StreamReader sr = new StreamReader(ms))
                            {
                                // Content must be a well-formed XML document, or Parse throws and
                                // the method fails. The appended FileName element becomes the
                                // root's last child, and InputBase.HandleXml reads it as the
                                // message name.
                                var newdoc = XDocument.Parse(sr.ReadToEnd());
                                newdoc.Elements().First().Add(new XElement("FileName", file.Name));
                                var reader = newdoc.CreateReader();
                                // MoveToContent skips the declaration to the root, so ReadOuterXml
                                // returns only the root element's markup.
                                reader.MoveToContent();
                                Ret.Add(reader.ReadOuterXml());
                            }
                        }

                        // The remote path is rebuilt from inputFolder and the file name rather
                        // than taken from file.FullName.
                        var fileFullName = inputFolder + "/" + file.Name;
                        if (!string.IsNullOrEmpty(outputFolder)) //Move File to Archive Folder
                            client.RenameFile(fileFullName, outputFolder + "/" + file.Name);
                        else  //Delete file from FTP
                            client.DeleteFile(fileFullName);
                    }
                }

                client.Disconnect();
            }

            return Ret;
        }
    }
}
