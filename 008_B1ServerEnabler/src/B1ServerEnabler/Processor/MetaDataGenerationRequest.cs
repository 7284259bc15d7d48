/*
 * Generates a metadata installer file from a posted payload for the company of the current runner.
 * ProcessRequest always takes the POST path: it builds a MetaDataGenerationOperation with the
 * runner's company name and returns that operation's result. WriteFileAttachmentToResponse reuses
 * the same stored operation. It therefore depends on an earlier ProcessRequest call with a
 * non-empty payload having created the operation.
 */
using System;
using System.Xml.Serialization;
using System.Security.Cryptography;
using B1ServerEnabler.Objects;
using B1ServerEnabler.Util;
using log4net;
using B1ServerEnabler.Utils;
using Ionic.Zip;
using B1ServerEnabler.Metadatainstaller;
using System.Web;

namespace B1ServerEnabler.Processor
{
    internal class MetaDataGenerationRequest: B1Request
    {
        public const string METADTAGEN_XML_TEMPLATE = "<METADTAGEN><STATUS>{0}</STATUS><STATUSDESCRIPTION>{1}</STATUSDESCRIPTION></METADTAGEN>";
        public const string METADTAGEN_STATUS_FAILURE = "failure";
        public const string METADTAGEN_STATUS_SUCCESS = "success";
        private IQueryRunner qrun;
        private ObjectRunner or;
        MetaDataGenerationOperation operation;
        RunnerFactory factory;
        private Attachment attach;
        private  static MD5CryptoServiceProvider hasher = new MD5CryptoServiceProvider();

        public override string ProcessRequest()
        {
            // Every HTTP method is handled as a POST.
            return this.ProcessRequest_Post();
        }  

        private string ProcessRequest_Post()
        {
            try
            {
                //Read the Service Layer payload    
                string payload = this.DataXML;
                // A null or empty payload returns null before any runner or operation is created.
                if (string.IsNullOrEmpty(payload))
                    return null;
                // The runner and the operation are kept in fields, and the runner's CCI.Name
                // supplies the company name.
                or = Runner.GetObjectRunner(Language);
                operation = new MetaDataGenerationOperation(or.CCI.Name, null);
                return operation.GenerateMetaDataInstallerFile(payload, true);
            }
            catch (Exception ex)
            {
                // Any exception clears ProcessingSuccessful and is reported as failure XML, e.g.
                // <METADTAGEN><STATUS>failure</STATUS><STATUSDESCRIPTION>message</STATUSDESCRIPTION></METADTAGEN>.
                this.ProcessingSuccessful = false;
                return String.Format(METADTAGEN_XML_TEMPLATE, METADTAGEN_STATUS_FAILURE, ex.Message);
            }          
            
        }
        /// <summary>
        /// Delegates to the operation stored by the last ProcessRequest.
        /// </summary>
        public void WriteFileAttachmentToResponse(HttpResponse response)
        {
            operation.WriteFileAttachmentToResponse(response);
        }
    }
}
