namespace B1WebAPI.WorkFlow.DAL.MessageSources
{
    using System;
    using System.Reflection;
    using System.Xml.Serialization;
    using B1WebAPI.WorkFlow.DAL.Entity;
    using log4net;

    /// <summary>
    /// Base of a workflow's message sources (read from the workflow XML): where the messages come
    /// from. Its settings may come from the master's configurations under ConfigurationName.
    /// </summary>
    public abstract class MessageSource
    {
        protected internal static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string ConfigurationName { get; set; }

        /// <summary>Element path that splits one XML input into messages (the last step counts).</summary>
        [XmlAttribute]
        public string SplitterXPath { get; set; }

        /// <summary>At most this many messages are taken per run; zero or less takes all.</summary>
        [XmlAttribute]
        public int BatchSize { get; set; }

        /// <summary>The folder names that processed and failed messages go to.</summary>
        [XmlAttribute]
        public string SuccessFolder { get; set; }

        [XmlAttribute]
        public string DefaultFailFolder { get; set; }

        [XmlIgnore]
        public WorkFlow WorkFlow { get; set; }

        [XmlIgnore]
        protected WorkFlowFolder SuccessfulFolder { get; set; }

        [XmlIgnore]
        protected WorkFlowFolder FailureFolder { get; set; }

        [XmlIgnore]
        protected MessageSourceConfig Config { get; set; }

        /// <summary>
        /// Looks up the success and fail folders, and takes the named configuration of the
        /// workflow master when one is named.
        /// </summary>
        public virtual void InitializeMessageSource()
        {
            SuccessfulFolder = WorkFlow.Master.Service.FindWorkFlowFolderByName(SuccessFolder);
            FailureFolder = WorkFlow.Master.Service.FindWorkFlowFolderByName(DefaultFailFolder);
            if (!string.IsNullOrWhiteSpace(ConfigurationName))
            {
                Config = WorkFlow.Master.Configurations[ConfigurationName];
            }
        }

        public abstract bool ValidateMessageSource();

        public abstract WorkFlowResponse GetMessages(string workFlowBatchID);

        public abstract void DebugMessageSourceTrace(WorkFlowResponse message, string batchID);

        public abstract void ErrorMessageSourceTrace(WorkFlowResponse message, Exception traceEx, string batchID);
    }
}
