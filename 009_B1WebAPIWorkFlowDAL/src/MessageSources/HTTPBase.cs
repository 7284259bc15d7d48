/*
 * Fetches one message per call from an HTTP endpoint. The request string is sent as a query string
 * for GET or as a form-encoded body for POST, and the whole response body becomes a single
 * message. Credentials are either the process's Windows credentials or a user name and password,
 * which InitializeMessageSource may take from Config when ConfigurationName is set.
 */
namespace B1WebAPI.WorkFlow.DAL.MessageSources
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml.Serialization;
    using System.Net;
    using System.Linq;

    public abstract class HTTPBase : InputBase
    {
        [XmlAttribute]
        public string ServerURI { get; set; }
        [XmlAttribute]
        public HttpMethodTypes HttpMethod { get; set; }
        [XmlAttribute]
        public string RequestString { get; set; }
        [XmlAttribute]
        public string UserName { get; set; }
        [XmlAttribute]
        public string Password { get; set; }
        [XmlAttribute]
        public bool WindowsAuthentication { get; set; }

        public override void InitializeMessageSource()
        {
            base.InitializeMessageSource();
            // Config is read only when ConfigurationName is set. Each setting overrides the XML
            // value only when the config value is not blank, so XML values survive missing config
            // entries.
            if(!string.IsNullOrWhiteSpace(ConfigurationName))
            {
                if (!string.IsNullOrWhiteSpace(Config.Get("WindowsAuthentication")))
                    this.WindowsAuthentication = Boolean.Parse(Config.Get("WindowsAuthentication"));

                if (!WindowsAuthentication)
                {
                   // Password is copied only together with a non-blank UserName, even if Password
                   // itself is blank.
                   if(!string.IsNullOrWhiteSpace(Config.Get("UserName")))
                    { 
                    this.UserName = Config.Get("UserName");
                    this.Password = Config.Get("Password");
                    }
                }
            }
        }

        protected override List<string> GetSourceMsgs()
        {
            List<string> sourceMsgs = new List<string>();

            var resourceURI = ServerURI + (this.HttpMethod == HttpMethodTypes.GET ? "?" + this.RequestString : string.Empty);
            HttpWebRequest sourceReq = (HttpWebRequest)WebRequest.Create(resourceURI);
            // The enum names double as the HTTP verbs, so ToString yields GET or POST.
            sourceReq.Method = this.HttpMethod.ToString();

            if (!WindowsAuthentication && !string.IsNullOrWhiteSpace(UserName))
                sourceReq.Credentials = new NetworkCredential(this.UserName, this.Password);

            // Windows authentication takes precedence, and when it is on the user name and
            // password are not used.
            if (WindowsAuthentication)
                sourceReq.Credentials = CredentialCache.DefaultCredentials;

            if (this.HttpMethod == HttpMethodTypes.POST)
            {
                 sourceReq.ContentType = "application/x-www-form-urlencoded";

                using (var sourceRequestStream = new StreamWriter(sourceReq.GetRequestStream()))
                {
                    sourceRequestStream.Write(this.RequestString);
                    sourceRequestStream.Flush();
                }
            }

            // A non-success status or a connection failure raises WebException here, and this
            // method does not catch it.
            HttpWebResponse sourceRes = (HttpWebResponse)sourceReq.GetResponse();
            List<string> responseLines = new List<string>();
            using (StreamReader sourceStream = new StreamReader(sourceRes.GetResponseStream()))
            {
                string currentLine = null;
                while (null != (currentLine = sourceStream.ReadLine()))
                    responseLines.Add(currentLine);
            }
            // The list always holds exactly one entry: the whole body with its lines rejoined by
            // Environment.NewLine, even when the body is empty.
            sourceMsgs.Add(String.Join(Environment.NewLine, responseLines.ToArray()));

            return sourceMsgs;
        }

        public override WorkFlowResponse GetMessages(string workFlowBatchID)
        {
            MessageSource.log.Debug("Processing HTTP Source");

            return ProcessFileContents(workFlowBatchID);
        }

        public override bool ValidateMessageSource()
        {
            // No settings are checked, so a missing ServerURI only surfaces as an exception when
            // the request is built.
            return true;
        }

        public override void DebugMessageSourceTrace(WorkFlowResponse message, string batchID)
        {
        }

        public override void ErrorMessageSourceTrace(WorkFlowResponse message, Exception traceEx, string batchID)
        {
        }

        /// <summary>
        /// Member names must match HTTP verbs, since GetSourceMsgs sends the name as the request
        /// method.
        /// </summary>
        public enum HttpMethodTypes
        { 
            GET,
            POST
        }
    }
}
