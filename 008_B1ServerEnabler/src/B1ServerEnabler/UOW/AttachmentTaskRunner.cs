/*
 * Loads an SAP Business One attachment object, fills it from the task's XML, and adds or updates
 * it inside an open transaction. The constructor validates the task and derives the object type
 * and key array once. PerformInsert or PerformUpdate then drive the business object through
 * late-bound reflection calls, and GetResult reports the outcome. Both write paths throw a
 * B1EnablerException holding the company's last error code and text when the write call returns
 * nonzero. After an insert the new key replaces B1Key, so GetResult reports it only when called
 * after the write.
 */
using System;
using System.Linq;
using B1ServerEnabler.Config;
using B1ServerEnabler.Mappers;
using B1ServerEnabler.Processor;
using B1ServerEnabler.Utils;
using B1ServerEnabler.Utils.DTO.UOW;
using SAPbobsCOM;

namespace B1ServerEnabler.UOW
{
    internal class AttachmentTaskRunner : UOWTaskRunner
    {
        #region Fields

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Parsed from the task's type name without regard to case. It selects which business
        /// object PerformInsert and PerformUpdate request from the company.
        /// </summary>
        public BoObjectTypes ObjectType { get; set; }
        /// <summary>
        /// Holds the key values in the form KeyConverter produces for this object type. They are
        /// passed as the argument list of GetByKey and replaced with the new key after an insert.
        /// </summary>
        public Object[] B1Key { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// This constructor takes the UOW task. There are key fields in this class that are derived from the
        /// UOW task. These fields are created and initialized from the UOW task in this constructor.
        /// </summary>
        /// <param name="task"></param>
        public AttachmentTaskRunner(UOWTask task)
        {
            Task = task;
            Init();
        }

        #endregion




        #region Methods

        /// <summary>
        /// Initializes all fields and ensures integrity in all fields needed to perform UOW DML
        /// as defined by the UOWTask object.
        /// </summary>
        private void Init()
        {
            if (Task.Rawxml == null)
            {
                log.Error("The b1ObjectXML cannot be null");
                throw new B1EnablerException("The b1ObjectXML cannot be null");
            }
            else if (string.Empty.Equals(Task.Rawxml))
            {
                log.Error("The b1ObjectXML cannot be an empty string");
                throw new B1EnablerException("The b1ObjectXML cannot be an empty string");
            }

            // Both conversions wrap their failure in a B1EnablerException that quotes the
            // offending value, so a bad task fails when the runner is constructed rather than
            // during the write.
            try
            {
                ObjectType = (BoObjectTypes)Enum.Parse(typeof(BoObjectTypes), Task.B1ObjectTypeName, true);
            }
            catch (Exception ex)
            {
                log.Error(ex);
                throw new B1EnablerException("The b1ObjectType is not a valid value [" + Task.B1ObjectTypeName + "]", ex);
            }
            try
            {
                B1Key = KeyConverter.ConvertKeyToArray(Task.Key, Task.B1ObjectTypeName);
            }
            catch (Exception ex)
            {
                log.Error(ex);
                throw new B1EnablerException("The key string passed is not a valid value for objects of " + Task.B1ObjectTypeName + " type. [" + Task.Key + "]", ex);
            }
        }

        public override void PerformUpdate(TransactionContext transMan)
        {
            log.Debug("Starting AttachmentTaskRunner.PerformUpdate");
            log.DebugFormat("Getting Business Object for {0}.", ObjectType);
            object businessObj = transMan.B1Company.GetBusinessObject(this.ObjectType);
            Type businessObjType = businessObj.GetType();

            // Loads the existing record into the object so that the XML read below and the later
            // Update apply to it. The elements of B1Key become GetByKey's arguments.
            businessObjType.InvokeMember(
                "GetByKey"
                , System.Reflection.BindingFlags.InvokeMethod
                , null
                , businessObj
                , B1Key);

            DataBrowser browser = (DataBrowser)businessObjType.InvokeMember(
                "Browser"
                , System.Reflection.BindingFlags.GetProperty
                , null
                , businessObj
                , null);

            // Makes the company's XML methods work with XML text instead of file paths, which
            // ReadXml below needs because it is handed the XML string itself.
            transMan.B1Company.XMLAsString = true;

            log.Debug("Beginning to preprocess inbound XML");
            string preProccessedXml = Utility.StripSboLinks(Task.Rawxml);

            browser.ReadXml(preProccessedXml, 0);

            log.DebugFormat("Updating Attachment of type {0} with key {1}", this.ObjectType, this.Task.Key);

            Int32 didInsertFail = (Int32)businessObjType.InvokeMember(
                "Update"
                , System.Reflection.BindingFlags.InvokeMethod
                , null
                , businessObj
                , null);

            // A nonzero return from Update means failure. The company's last error code and
            // description are then read and thrown together as one message.
            if (didInsertFail != 0)
            {
                Int32 lastErrorCode = 0;
                string lastErrorDesc = String.Empty;
                transMan.B1Company.GetLastError(out lastErrorCode, out lastErrorDesc);
                log.Error(lastErrorCode.ToString() + " - " + lastErrorDesc);
                throw new B1EnablerException(lastErrorCode.ToString() + " - " + lastErrorDesc);
            }
            this.Status = UOWStatusEnum.Succeeded;

            log.DebugFormat("Update of Attachment of type {0} and key {1} was successful", this.ObjectType, this.Task.Key);

        }

        public override string PerformInsert(TransactionContext transMan)
        {
            object businessObj = transMan.B1Company.GetBusinessObject(this.ObjectType);
            Type businessObjType = businessObj.GetType();

            EnablerConfig b1EnablerConfig = B1EnablerConfigManager.EnablerConfig;
            string currentDBName = transMan.B1Company.CompanyDB;
            // Single throws if the configuration lists no company, or more than one, whose
            // CompanyDb matches the connected database, so an unconfigured database fails here
            // before anything is written.
            CompanyConnectionInfo connextionInfo = b1EnablerConfig.CompanyList.Single(x => x.CompanyDb == transMan.B1Company.CompanyDB);
            string attachPath = transMan.B1Company.AttachMentPath;
            DataBrowser browser = (DataBrowser)businessObjType.InvokeMember(
                "Browser"
                , System.Reflection.BindingFlags.GetProperty
                , null
                , businessObj
                , null);

            transMan.B1Company.XMLAsString = true;

            log.Debug("Beginning to preprocess inbound XML");
            string preProccessedXml = Utility.StripSboLinks(Task.Rawxml);

            browser.ReadXml(preProccessedXml, 0);

            // The cast succeeds only when ObjectType yields an Attachments2 object; any other type
            // throws InvalidCastException here.
            SAPbobsCOM.Attachments2 oAttach = (SAPbobsCOM.Attachments2)businessObj;

            // Every attachment line read from the XML has its SourcePath replaced by the directory
            // obtained through the transaction's query runner, and that directory is looked up
            // once per line.
            for (int i = 0; i < oAttach.Lines.Count; i++)
            {
                oAttach.Lines.SetCurrentLine(i);
                oAttach.Lines.SourcePath = AttachmentRequest.GetAttachmentDirectoryfromSapB1(transMan.QueryRunner);
            }

            log.DebugFormat("Inserting B1Object of type {0}", this.ObjectType, this.Task.Key);

            Int32 didInsertFail = (Int32)businessObjType.InvokeMember(
                "Add"
                , System.Reflection.BindingFlags.InvokeMethod
                , null
                , businessObj
                , null);

            if (didInsertFail != 0)
            {
                Int32 lastErrorCode = 0;
                string lastErrorDesc = String.Empty;
                transMan.B1Company.GetLastError(out lastErrorCode, out lastErrorDesc);
                log.Error(lastErrorCode.ToString() + " - " + lastErrorDesc);
                throw new B1EnablerException(lastErrorCode.ToString() + " - " + lastErrorDesc);
            }

            // The key B1 assigned to the new record is also converted into B1Key, so GetResult
            // reports it instead of the key the task arrived with.
            string key = transMan.B1Company.GetNewObjectKey();
            this.B1Key = KeyConverter.ConvertKeyToArray(key, this.ObjectType);
            this.Status = UOWStatusEnum.Succeeded;
            return key;
        }

        public override UOWTaskResult GetResult()
        {
            UOWTaskResult result = new UOWTaskResult()
            {
                Action = Task.Action,
                TaskClass = this.ObjectType.ToString(),
                TaskType = UOWTaskTypeEnum.B1Object,
                Status = Status,
            };

            try
            {
                // A null B1Key yields an empty key. If conversion throws, the error is logged and
                // the result is returned without a key instead of failing.
                result.Key = (B1Key == null) ? string.Empty : KeyConverter.ConvertKeyArrayToString(B1Key);
            }
            catch (Exception ex)
            {
                log.Error("Failed to convert the B1Object key while creating a UOWTaskResult object.", ex);
            }

            return result;
        }

        #endregion
    }
}
