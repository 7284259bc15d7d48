/*
 * Holds the settings and last-run state of one message poller as a ZedDataObject. These cover its
 * name and interval, the last and next poll times, a splitter XPath and body XSLT string, the
 * outbound URI with its user and password, and the linked and notification message types. Init
 * fills every field, Id included, in one call. Afterwards plain properties read and write each
 * value, except Version, which only Init and IncrementVersion change. Two pollers count as equal
 * when their Ids match, and the hash is built from the same Id so it agrees with Equals.
 */
using System;
using ZedData;

namespace B1IntegrationDAL.Messages
{
    /// <summary>
    /// Information relating to a Message Poller (subscription mechanism)
    /// </summary>
    public class MessagePoller : ZedDataObject
    {
        #region Fields

        private string pollerName = string.Empty;
        private int pollerInterval = 0;
        /// <summary>
        /// Both poll times stay at DateTime.MinValue until Init or the setters supply real values.
        /// </summary>
        private DateTime lastPoll = DateTime.MinValue;
        private DateTime nextPoll = DateTime.MinValue;
        private string splitterXPath = string.Empty;
        private int version = 0;
        /// <summary>
        /// Null until assigned; nothing in this class loads or checks the referenced message types.
        /// </summary>
        private MessageType linkedMessageType = null;
        private MessageType notificationMessageType = null;

        private int lastRunSuccess = 0;
        private int lastRunMessages = 0;
        private string bodyXSLT = string.Empty;
        private string outBoundURI = string.Empty;
        private string outBoundURI_User = string.Empty;
        private string outBoundURI_Pass = string.Empty;
        private string lastRunStatus = string.Empty;
        private int inProcess = 0;

        #endregion

        #region Begin Constructor/Destructor
        /// <summary>
        /// Begin Constructor/Destructor
        /// </summary>

        public MessagePoller()
        {

        }
        #endregion

        #region Business Logic

        /// <summary>
        /// Arguments are assigned in a different order from the parameter list, but each lands in
        /// its matching field. No argument is validated, so null strings or references are stored
        /// as given.
        /// </summary>
        public void Init(int id, string PollerName, int PollerInterval, DateTime LastPoll, DateTime NextPoll, string SplitterXPath, int Version, MessageType LinkedMessageType, MessageType NotificationMessageType, int lastRunSuccess, int lastRunMessages, string BodyXSLT, string outBoundURI, string outBoundURI_User, string outBoundURI_Pass, string lastRunStatus, int inProcess)
        {
            this.Id = id;
            this.pollerName = PollerName;
            this.pollerInterval = PollerInterval;
            this.lastPoll = LastPoll;
            this.nextPoll = NextPoll;
            this.splitterXPath = SplitterXPath;
            this.version = Version;
            this.linkedMessageType = LinkedMessageType;
            this.notificationMessageType = NotificationMessageType;
            this.lastRunMessages = lastRunMessages;
            this.lastRunSuccess = lastRunSuccess;
            this.outBoundURI = outBoundURI;
            this.outBoundURI_User = outBoundURI_User;
            this.outBoundURI_Pass = outBoundURI_Pass;
            this.bodyXSLT = BodyXSLT;
            this.lastRunStatus = lastRunStatus;
            this.inProcess = inProcess;
        }

        public int IncrementVersion()
        {
            // Post-increment returns the value before the bump: with version 3 the call returns 3
            // and leaves Version at 4.
            return version++;
        }

        public override bool Equals(object obj)
        {
            // Only the inherited Id is compared, so two pollers with different names but the same
            // Id are equal. A null or non-poller argument fails the is test and gives false.
            if (obj is MessagePoller && ((MessagePoller)obj).Id == Id)
                return true;
            else
                return false;
        }

        public override int GetHashCode()
        {
            // Hashes the type name joined with the Id, so Id 7 hashes a string ending in
            // MessagePoller7. Equal Ids therefore give equal hashes, as Equals requires.
            return String.Concat("B1IntegrationDAL.Messages.MessagePoller", Id).GetHashCode();
        }

        #endregion

        #region Properties

        public string PollerName
        {
            get { return pollerName; }
            set { pollerName = value; }
        }
        public int PollerInterval
        {
            get { return pollerInterval; }
            set { pollerInterval = value; }
        }
        public DateTime LastPoll
        {
            get { return lastPoll; }
            set { lastPoll = value; }
        }
        public DateTime NextPoll
        {
            get { return nextPoll; }
            set { nextPoll = value; }
        }
        public string SplitterXPath
        {
            get { return splitterXPath; }
            set { splitterXPath = value; }
        }
        /// <summary>
        /// No setter, so Version changes only through Init or IncrementVersion.
        /// </summary>
        public int Version
        {
            get { return version; }
        }
        public MessageType LinkedMessageType
        {
            get { return linkedMessageType; }
            set { linkedMessageType = value; }
        }
        public MessageType NotificationMessageType
        {
            get { return notificationMessageType; }
            set { notificationMessageType = value; }
        }
        public int LastRunSuccess
        {
            get { return lastRunSuccess; }
            set { lastRunSuccess = value; }
        }
        public int LastRunMessages
        {
            get { return lastRunMessages; }
            set { lastRunMessages = value; }
        }
        public string BodyXSLT
        {
            get { return bodyXSLT; }
            set { bodyXSLT = value; }
        }
        public string OutBoundURI
        {
            get { return outBoundURI; }
            set { outBoundURI = value; }
        }
        public string OutBoundURI_User
        {
            get { return outBoundURI_User; }
            set { outBoundURI_User = value; }
        }
        public string OutBoundURI_Pass
        {
            get { return outBoundURI_Pass; }
            set { outBoundURI_Pass = value; }
        }
        public string LastRunStatus
        {
            get { return lastRunStatus; }
            set { lastRunStatus = value; }
        }
        /// <summary>
        /// Indicates whether message poller is currently subscribing to define source or not. Prevents Multiple Pollers of the same channel happening at the same time
        /// </summary>
        public int InProcess
        {
            // The flag is only stored here; setting and clearing it is left to callers.
            get { return inProcess; }
            set { inProcess = value; }
        }
        #endregion

    }

}
