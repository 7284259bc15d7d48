/*
 * Holds retry configuration as XML attributes: whether retry is on, attempt limit, wait between
 * attempts and three folder names.
 */
using System.Xml.Serialization;

namespace B1WebAPI.WorkFlow.DAL
{
    public class RetrySettings
    {
        [XmlAttribute]
        public bool AllowRetry { get; set; }
        
        [XmlAttribute]
        public int MaxRetries { get; set; }

        [XmlAttribute]
        public int IntervalInMinutes { get; set; }

        [XmlAttribute]
        public string RetryFolder { get; set; }

        [XmlAttribute]
        public string MaxRetryFailFolder { get; set; }

        [XmlAttribute]
        public string RetrySuccessFolder { get; set; }

        /// <summary>
        /// XmlSerializer runs this before applying attributes, so absent attributes keep these
        /// defaults, e.g. three retries five minutes apart.
        /// </summary>
        public RetrySettings()
        {
            this.AllowRetry = true;
            this.MaxRetries = 3;
            this.IntervalInMinutes = 5;
            this.RetryFolder = "RETRY";
            this.RetrySuccessFolder = "SUCCESS";
            this.MaxRetryFailFolder = "FAILURE";
        }
    }
}
