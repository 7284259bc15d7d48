/*
 * Runs one unit-of-work task whose payload is business-object XML against the company held by a
 * TransactionContext. The constructor checks the task first: the XML must be present, the type
 * name must parse into BoObjectTypes, and the key must convert into an argument array, with each
 * failure rethrown as B1EnablerException. PerformInsert and PerformUpdate share one flow: get a
 * business object of that type, let the processor manager rewrite the XML and adjust the object
 * around the DataBrowser read, then call Add or Update by reflection. GetResult reports the
 * action, type, status and the key, which an insert replaces with the one B1 assigned.
 */
using System;
using System.Reflection;
using SAPbobsCOM;
using log4net;
using B1ServerEnabler.B1ObjectXMLProcessor;
using B1ServerEnabler.Utils.DTO.UOW;
using B1ServerEnabler.Utils;
using B1ServerEnabler.Mappers;

namespace B1ServerEnabler.UOW
{
    class B1ObjectTaskRunner : UOWTaskRunner
    {
        static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Chosen once in Init from the task's type name; every GetBusinessObject call in this
        /// runner creates an object of this type.
        /// </summary>
        public BoObjectTypes ObjectType { get; set; }

        /// <summary>
        /// Holds the key as the argument array that reflection passes to GetByKey. After a
        /// successful insert it holds the new key, so GetResult reports the key B1 assigned rather
        /// than the one the task arrived with.
        /// </summary>
        public object[] B1Key { get; set; }

        public B1ObjectTaskRunner(UOWTask task)
        {
            this.Task = task;
            // Validation runs in the constructor, so a malformed task throws when its runner is
            // built, before any business object is touched.
            Init();
        }

        private void Init()
        {
            // Null is checked before empty; a string of only whitespace passes both checks and
            // fails later, when the XML is read.
            if (this.Task.Rawxml == null) { log.Error("The b1ObjectXML cannot be null"); throw new B1EnablerException("The b1ObjectXML cannot be null"); }
            if (string.Empty.Equals(this.Task.Rawxml)) { log.Error("The b1ObjectXML cannot be an empty string"); throw new B1EnablerException("The b1ObjectXML cannot be an empty string"); }

            try
            {
                // The name is matched ignoring case. A name that matches no member, or a null
                // name, throws and is wrapped with the bad value in the message.
                this.ObjectType = (BoObjectTypes)Enum.Parse(typeof(BoObjectTypes), this.Task.B1ObjectTypeName, true);
            }
            catch (Exception e)
            {
                log.Error(e);
                throw new B1EnablerException("The b1ObjectType is not a valid value [" + this.Task.B1ObjectTypeName + "]", e);
            }

            try
            {
                // The conversion is keyed by the type name, so the same key string can yield
                // different arrays for different object types.
                this.B1Key = KeyConverter.ConvertKeyToArray(this.Task.Key, this.Task.B1ObjectTypeName);
            }
            catch (Exception e)
            {
                log.Error(e);
                throw new B1EnablerException("The key string passed is not a valid value for objects of " + this.Task.B1ObjectTypeName + " type. [" + this.Task.Key + "]", e);
            }
        }

        public override string PerformInsert(UOW.TransactionContext transMan)
        {
            log.Debug("Starting B1ObjectTaskRunner.PerformInsert");

            log.DebugFormat("Getting Business Object for {0}.", ObjectType);
            B1ObjectProcessorManager processorManager = B1ObjectProcessorManager.GetManager(ObjectType, transMan.B1Company);
            var companyObject = transMan.B1Company.GetBusinessObject(ObjectType);
            Type t = companyObject.GetType();
            // GetBusinessObject returns a plain object, so the Browser property of the COM object
            // is read through reflection.
            SAPbobsCOM.DataBrowser browser = (DataBrowser)t.InvokeMember("Browser", BindingFlags.GetProperty, null, companyObject, null);
            // With XMLAsString set, ReadXml treats its first argument as XML text rather than as a
            // file path.
            transMan.B1Company.XMLAsString = true;

            log.Debug("Beginning to preprocess inbound XML");
            // The order matters: the manager rewrites the raw XML and links are stripped before
            // the read, PreProcessInboundObject acts on the object before ReadXml fills it, and
            // ProcessInboundObject acts afterwards, so values it sets override those from the XML.
            string xml = processorManager.ProcessInboundB1ObjectXML(this.Task.Rawxml);
            xml = Utility.StripSboLinks(xml);
            processorManager.PreProcessInboundObject(companyObject);
            browser.ReadXml(xml, 0);
            processorManager.ProcessInboundObject(companyObject);

            log.DebugFormat("Inserting B1Object of type {0}", ObjectType, Task.Key);

            // Add reports failure through a non-zero return value rather than an exception, so the
            // detail is fetched from GetLastError and thrown.
            int retval = (int)t.InvokeMember("Add", BindingFlags.InvokeMethod, null, companyObject, null);
            if (retval != 0)
            {
                int errorCode = 0;
                string errMessage = string.Empty;
                transMan.B1Company.GetLastError(out errorCode, out errMessage);
                log.Error(errorCode + " - " + errMessage);
                throw new B1EnablerException(errorCode + " - " + errMessage);
            }
            // The key of the object just added is read straight after Add, then converted by
            // object type so B1Key matches what GetByKey would accept.
            string newKey = transMan.B1Company.GetNewObjectKey();
            B1Key = KeyConverter.ConvertKeyToArray(newKey, ObjectType);
            // The status is set only after a successful Add; on any exception it is left for the
            // caller to set.
            base.Status = UOWStatusEnum.C;
            return newKey;
        }

        public override void PerformUpdate(UOW.TransactionContext transMan)
        {
            log.Debug("Starting B1ObjectTaskRunner.PerformUpdate");

            log.DebugFormat("Getting Business Object for {0}.", ObjectType);
            B1ObjectProcessorManager processorManager = B1ObjectProcessorManager.GetManager(ObjectType, transMan.B1Company);
            var companyObject = transMan.B1Company.GetBusinessObject(ObjectType);
            Type t = companyObject.GetType();
            // Loads the existing record named by B1Key, so the XML read next changes that record
            // instead of filling a blank object.
            t.InvokeMember("GetByKey", BindingFlags.InvokeMethod, null, companyObject, B1Key);
            SAPbobsCOM.DataBrowser browser = (DataBrowser)t.InvokeMember("Browser", BindingFlags.GetProperty, null, companyObject, null);
            transMan.B1Company.XMLAsString = true;

            log.Debug("Beginning to preprocess inbound XML");
            string xml = processorManager.ProcessInboundB1ObjectXML(this.Task.Rawxml);
            xml = Utility.StripSboLinks(xml);
            processorManager.PreProcessInboundObject(companyObject);
            browser.ReadXml(xml, 0);
            processorManager.ProcessInboundObject(companyObject);

            log.DebugFormat("Updating B1Object of type {0} with key {1}", ObjectType, Task.Key);

            int retval = (int)t.InvokeMember("Update", BindingFlags.InvokeMethod, null, companyObject, null);
            if (retval != 0)
            {
                int errorCode = 0;
                string errMessage = string.Empty;
                transMan.B1Company.GetLastError(out errorCode, out errMessage);
                log.Error(errorCode + " - " + errMessage);
                throw new B1EnablerException(errorCode + " - " + errMessage);
            }

            base.Status = UOWStatusEnum.C;
            log.DebugFormat("Update of B1Object of type {0} and key {1} was successful", ObjectType, Task.Key);
        }

        public override B1ServerEnabler.Utils.DTO.UOW.UOWTaskResult GetResult()
        {
            UOWTaskResult result = new UOWTaskResult
            {
                Action = base.Task.Action,
                TaskClass = ObjectType.ToString(),
                TaskType = UOWTaskTypeEnum.B1_OBJECT,
                Status = base.Status
            };

            try
            {
                // A null key gives an empty string; a conversion failure is logged and the result
                // is still returned, with Key left unset.
                result.Key = (B1Key == null) ? string.Empty : KeyConverter.ConvertKeyArrayToString(B1Key);
            }
            catch (Exception e)
            {
                log.Error("Failed to convert the B1Object key while creating a UOWTaskResult object.", e);
            }

            return result;
        }
    }
}
