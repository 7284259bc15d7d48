/*
 * Groups B1 tasks into one unit of work that runs them in queue order within a single transaction.
 * It also offers stand-alone insert, update, remove and preview of business objects, and insert
 * and update of UDOs through GeneralService. GetNewUnitOfWork registers each instance in the
 * Enterprise Library cache under the prefix plus its transaction GUID, so a later call can fetch
 * it with RetrieveUnitOfWorkByGuid, enqueue tasks and then call Commit; Commit and Rollback both
 * drop it from the cache. The operations that touch the company get it from a RunnerFactory built
 * on the company name and lock that company object for the whole transaction, so calls sharing a
 * company run one at a time. Failures are logged, rolled back and rethrown, except in Commit,
 * which reports them in BatchCommitResults.
 */
using System;
using System.Reflection;
using SAPbobsCOM;
using log4net;
using Microsoft.Practices.EnterpriseLibrary.Caching;
using B1ServerEnabler.Utils.DTO.UOW;
using B1ServerEnabler.B1ObjectXMLProcessor;
using B1ServerEnabler.Utils;
using System.Collections.Generic;

namespace B1ServerEnabler.UOW
{
    /// <summary>
    /// The Unit Of Work class allows for a collection of actions to be handled within 1 SAP Transaction.
    /// N.b - please ensure that the ID order of tasks is correct and reflects any inter-dependecies. ie SO references BP, so BP must be ID 1 and SO ID 2.
    /// </summary>
    public class UnitOfWork
    {

        /// <summary>
        /// A cache key is this prefix followed by the transaction GUID in its string form.
        /// </summary>
        private const string UOW_CACHE_PREFIX = "UOW.";
        /// <summary>
        /// Twenty minutes of sliding expiry, used when a caller gives no duration.
        /// </summary>
        private static TimeSpan UOW_DEFAULT_CACHE_DURATION = new TimeSpan(0,20,0);
        /// <summary>
        /// RemoveUnitOfWork rebuilds the cache key from the current value, so this must not change
        /// once the instance is cached, or the entry cannot be removed.
        /// </summary>
        private Guid transactionId = Guid.NewGuid();
        private String companyName;
        private String connectionString;

        static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Queue order is execution order in Commit. A task must come after any task whose new key
        /// it depends on.
        /// </summary>
        Queue<UOWTaskRunner> taskQueue = new Queue<UOWTaskRunner>();

        public UnitOfWork() { }

        public UnitOfWork(string companyName, string connString)
        {
            this.companyName = companyName;
            this.connectionString = connString;
        }

        public Guid TransactionId { get { return transactionId; } set { transactionId = value; } }

        public void EnqueueUOWTask(UOWTask task)
                {
            if (task == null) { log.Error("A null task cannot be enqueued in the UnitOfWork."); throw new B1EnablerException("A null task cannot be enqueued in the UnitOfWork."); }
            // The runner is built at enqueue time, so any check in its constructor throws here and
            // the task never reaches the queue.
            UOWTaskRunner tr = TaskRunnerFactory.GetTaskRunner(task);
            taskQueue.Enqueue(tr);
                }

        public void EnqueueUOWBatch(UOWBatch batch)
        {
            // Tasks are enqueued in ChangeList order. If one is rejected, the loop stops, and the
            // tasks already enqueued stay in the queue.
            foreach (UOWTask task in batch.ChangeList)
            {
                EnqueueUOWTask(task);
            }
        }


        public BatchCommitResults Commit()
                {

            log.DebugFormat("Starting UOW.Commit with {0} tasks.", taskQueue.Count);
            BatchCommitResults batchResults = new BatchCommitResults();
            // The factory supplies both the shared company object, used as the lock, and the
            // connection info for the transaction context.
            RunnerFactory rf = new RunnerFactory(companyName);
            var company = rf.GetCompany();
            lock (company)
            {
                TransactionContext transactionCtx = null;
                try
                {

                    // Maps the key an insert task arrived with to the key B1 assigned. For
                    // example, if task 1 inserts with Key "BP1" and B1 returns "C00042", the entry
                    // "BP1"→"C00042" lets later tasks that mention "BP1" be rewritten before they
                    // run.
                    Dictionary<string, string> newKeyMap = new Dictionary<string, string>();
                    transactionCtx = new TransactionContext(rf.CurrentCompanyConnectionInfo);
                    // The transaction starts before the first task runs, so all tasks commit or
                    // roll back together.
                    transactionCtx.StartTransaction();

                    // Used only in the debug log; it counts the tasks that completed.
                    int taskCount = 0;
                    while (taskQueue.Count > 0)
                    {
                        UOWTaskRunner taskRunner = null;
                        try
                        {
                            // execute action
                            taskRunner = taskQueue.Dequeue();
                            log.DebugFormat("Processing task #{0}: action={1}, type={2}, objectType={3}, key={4}", taskCount, taskRunner.Task.Action, taskRunner.Task.TaskType, taskRunner.Task.B1ObjectTypeName, taskRunner.Task.Key);

                            //if this is not the first task, check if it has placeholders for new keys that were just created and replace those placeholders with newly created KeyValues
                            taskRunner.ReplaceKeyPlaceholdersWithNewKeyValues(newKeyMap);

                            //perform the action
                            if (taskRunner.Action == UOWTaskActionEnum.U)
                    {
                                taskRunner.PerformUpdate(transactionCtx);
                                batchResults.Updates++;
                    }
                            else if (taskRunner.Action == UOWTaskActionEnum.I)
                    {
                                //In the case of an insert, store the original key along with the new key of any tasks that creates new data in the system to be used for inter dependent task processing
                                string originalKey = taskRunner.Task.Key;
                                string newKey = taskRunner.PerformInsert(transactionCtx);
                                // A mapping is stored only when both keys are non-empty.
                                // Dictionary.Add throws on a repeated original key, and the throw
                                // goes to the catch below and aborts the whole commit.
                                if (!string.IsNullOrEmpty(originalKey) && !string.IsNullOrEmpty(newKey))
                        {
                                    //Add the entry to the map
                                    newKeyMap.Add(originalKey, newKey);
                        }
                        batchResults.Inserts++;
                    }


                            //build result
                            UOWTaskResult rslt = taskRunner.GetResult();
                            // One result is added per completed task, in execution order.
                            batchResults.TaskResults.Add(rslt);
                            taskCount++;
                }
                        catch (Exception err)
                {
                            // On a failing task, its result with status E goes into the batch
                            // results, and the exception is rethrown so the outer catch rolls back
                            // everything done so far.
                            log.Error("UnitOfWork.Commit failed", err);
                            taskRunner.Status = UOWStatusEnum.E;
                            UOWTaskResult errResult = taskRunner.GetResult();
                            batchResults.TaskResults.Add(errResult);
                            batchResults.TaskExceptionType = err.GetType().ToString();
                            batchResults.TaskExceptionMessage = err.Message;
                            //terminate the process
                            throw err;
                        }
                            }

                    // The commit happens only after the queue is empty, meaning every task
                    // succeeded.
                    transactionCtx.Commit();
                    batchResults.Status = UOWStatusEnum.C;

                }
                catch (Exception e)
                {
                    // The outer catch records the failure and returns the results instead of
                    // throwing, so callers must check Status.
                    batchResults.Status = UOWStatusEnum.E;
                    batchResults.TaskExceptionType = e.GetType().ToString();
                    batchResults.TaskExceptionMessage = e.Message;
                    log.Error(e);
                    // If the context could not be built or its transaction never started, there is
                    // nothing to roll back.
                    if (transactionCtx != null && transactionCtx.IsStarted)
                    {
                        transactionCtx.RollBack();
                }

                }
                finally
                {
                    //cleanup
                    taskQueue.Clear();
                    // Runs whatever the outcome, so after Commit the instance can no longer be
                    // found by its GUID and its queue is empty.
                    RemoveUnitOfWork(this);

                }
            }
            return batchResults;

                    }

        
        /// <summary>
        /// Performs an Insert of the object passed in against the business company
        /// </summary>
        /// <param name="company"></param>
        /// <param name="taskRunner"></param>
        private static void PerformB1ObjectInsert(SAPbobsCOM.Company company, B1ObjectTaskRunner taskRunner)
        {
            // Follows the same steps as the task runner's insert, but against a company passed in,
            // with no transaction of its own and no capture of the new key.
            B1ObjectProcessorManager processorManager = B1ObjectProcessorManager.GetManager(taskRunner.ObjectType, company);
            var companyObject = company.GetBusinessObject(taskRunner.ObjectType);
            Type t = companyObject.GetType();
            SAPbobsCOM.DataBrowser browser = (DataBrowser)t.InvokeMember("Browser", BindingFlags.GetProperty, null, companyObject, null);
            company.XMLAsString = true;

            string xml = processorManager.ProcessInboundB1ObjectXML(taskRunner.Task.Rawxml);
            xml = Utility.StripSboLinks(xml);
            processorManager.PreProcessInboundObject(companyObject);
            browser.ReadXml(xml, 0);
            processorManager.ProcessInboundObject(companyObject);
            int retval = (int)t.InvokeMember("Add", BindingFlags.InvokeMethod, null, companyObject, null);
            if (retval != 0)
            {
                int errorCode = 0;
                string errMessage = string.Empty;
                company.GetLastError(out errorCode, out errMessage);
                log.Error(errorCode + " - " + errMessage);
                throw new B1EnablerException(errorCode + " - " + errMessage);
            }
        }

        /// <summary>
        /// Performs and Update against the supplied SAP company with the XML supplied
        /// </summary>
        /// <param name="company"></param>
        /// <param name="taskRunner"></param>
        private static void PerformB1ObjectUpdate(SAPbobsCOM.Company company, B1ObjectTaskRunner taskRunner)
        {
            B1ObjectProcessorManager processorManager = B1ObjectProcessorManager.GetManager(taskRunner.ObjectType, company);
            var companyObject = company.GetBusinessObject(taskRunner.ObjectType);
            Type t = companyObject.GetType();
            // Loads the record named by the runner's key, so the XML read next updates it.
            t.InvokeMember("GetByKey", BindingFlags.InvokeMethod, null, companyObject, taskRunner.B1Key);
            SAPbobsCOM.DataBrowser browser = (DataBrowser)t.InvokeMember("Browser", BindingFlags.GetProperty, null, companyObject, null);

            company.XMLAsString = true;

            string xml = processorManager.ProcessInboundB1ObjectXML(taskRunner.Task.Rawxml);
            xml = Utility.StripSboLinks(xml);
            processorManager.PreProcessInboundObject(companyObject);
            browser.ReadXml(xml, 0);
            processorManager.ProcessInboundObject(companyObject);
            // The processor manager names the update method, so object types whose update is not
            // called Update are handled by the same reflective call.
            string updateMethod = processorManager.GetUpdateMethodName();
            int retval = (int)t.InvokeMember(updateMethod, BindingFlags.InvokeMethod, null, companyObject, null);
            if (retval != 0)
            {
                int errorCode = 0;
                string errMessage = string.Empty;
                company.GetLastError(out errorCode, out errMessage);
                log.Error(errorCode + " - " + errMessage);
                throw new B1EnablerException(errorCode + " - " + errMessage);
            }
        }

        public void Rollback()
        {
            // Only drops the cached instance; the queued runners are left in place.
            RemoveUnitOfWork(this);
        }

        /// <summary>
        /// Inserts the object type, supplied as a string along with the data to be inserted into the company supplied at construction of this object.
        /// </summary>
        /// <param name="rawxml"></param>
        /// <param name="udoType"></param>
        /// <returns></returns>
        public string InsertUDOFromXML(string rawxml, string udoType)
        {
            // Removes the literal wrapper tags, matched by exact case only, so GeneralService
            // receives the inner XML.
            rawxml = rawxml.Replace("<UDO>", string.Empty).Replace("</UDO>", string.Empty);
            string strXml = Utility.StripSboLinks(rawxml);

            string sapKey = null;

            RunnerFactory rf = new RunnerFactory(companyName);
            var company = rf.GetCompany();
            lock (company)
            {
                // The company transaction starts inside the lock. Both commit and rollback are
                // guarded by InTransaction, so they act only on a transaction still open.
                company.StartTransaction();
                GeneralService oGenServ = null;
                GeneralData data = null;
                CompanyService compService = null;
                GeneralDataParams param = null;
                try
                {
                    //Get a general service object to operate on
                    compService = company.GetCompanyService();
                    //Get General service dependent upon the type of udo being inserted
                    oGenServ = compService.GetGeneralService(udoType);
                    data = (GeneralData)oGenServ.GetDataInterfaceFromXMLString(strXml);
                    // Add returns the parameters of the new record, and the key is read from them.
                    param = oGenServ.Add(data);

                    // Document UDOs are keyed by the integer DocEntry and others by Code; for
                    // example, a DocEntry of 15 is returned as "15".
                    if (rf.GetObjectRunner().GetUDOType(udoType) == UDOTypeEnum.Document)
                    {
                        sapKey = ((int)param.GetProperty("DocEntry")).ToString();
                    }
                    else
                    {
                        sapKey = param.GetProperty("Code").ToString();
                    }
                    if (company.InTransaction) { company.EndTransaction(BoWfTransOpt.wf_Commit); }
                }
                catch (Exception e)
                {
                    log.Error(e);
                    if (company.InTransaction) { company.EndTransaction(BoWfTransOpt.wf_RollBack); }
                    // The error is rethrown after the rollback, so the caller sees the failure and
                    // the finally block still releases the COM objects.
                    throw e;
                }
                finally
                {
                    // Each COM wrapper is released explicitly and in this block, so references are
                    // freed on both success and failure.
                    if (oGenServ != null)
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(oGenServ);
                        oGenServ = null;
                    }

                    if (data != null)
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(data);
                        data = null;
                    }

                    if (compService != null)
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(compService);
                        compService = null;
                    }

                    if (param != null)
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(param);
                        param = null;
                    }
                }
            }
            return sapKey;
        }


        public void UpdateUDOFromXML(string rawxml, string udoType, string key)
        {
            rawxml = rawxml.Replace("<UDO>", string.Empty).Replace("</UDO>", string.Empty);
            string strXml = Utility.StripSboLinks(rawxml);

            RunnerFactory rf = new RunnerFactory(companyName);
            var company = rf.GetCompany();
            lock (company)
            {
                company.StartTransaction();
                GeneralService oGenServ = null;
                GeneralData data = null;
                CompanyService compService = null;
                try
                {
                    //Get a general service object to operate on
                    compService = company.GetCompanyService();
                    //Get General service dependent upon the type of udo being inserted
                    oGenServ = compService.GetGeneralService(udoType);
                    data = (GeneralData)oGenServ.GetDataInterfaceFromXMLString(strXml);
                    // Update returns nothing, so success means no exception; the record to change
                    // comes from the GeneralData built from the XML.
                    oGenServ.Update(data);

                    if (company.InTransaction) { company.EndTransaction(BoWfTransOpt.wf_Commit); }
                }
                catch (Exception e)
                {
                    log.Error(e);
                    if (company.InTransaction) { company.EndTransaction(BoWfTransOpt.wf_RollBack); }
                    throw e;
                }
                finally
                {
                    if (oGenServ != null)
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(oGenServ);
                        oGenServ = null;
                    }

                    if (data != null)
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(data);
                        data = null;
                    }

                    if (compService != null)
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(compService);
                        compService = null;
                    }
                } 
            }
                
        }

        /// <summary>
        /// Inserts the object type, supplied as a string along with the data to be inserted into the company supplied at construction of this object.
        /// </summary>
        /// <param name="rawxml"></param>
        /// <param name="objectTypeString"></param>
        /// <returns></returns>
        public KeyValuePair<String, String> InsertB1ObjectFromXML(string rawxml, string objectTypeString)
        {

            string sapKey = null;
            string sapObjType = null;
            // The type is parsed before the company is fetched, so an unknown name throws before
            // any lock or transaction.
            BoObjectTypes objectType = (BoObjectTypes)Enum.Parse(typeof(BoObjectTypes), objectTypeString, true);

            RunnerFactory rf = new RunnerFactory(companyName);
            var company = rf.GetCompany();

            // The XML is processed and stripped outside the lock, before the transaction starts.
            B1ObjectProcessorManager processorManager = B1ObjectProcessorManager.GetManager(objectTypeString, company);
            string xml = processorManager.ProcessInboundB1ObjectXML(rawxml);
            xml = Utility.StripSboLinks(xml);
            lock (company)
            {
                company.StartTransaction();

                object companyObject = null;
                DataBrowser browser = null;
                try
                {


                    //Get the company object and DataBrowser
                    companyObject = company.GetBusinessObject(objectType);
                    var t = companyObject.GetType();
                    browser = (DataBrowser)t.InvokeMember("Browser", BindingFlags.GetProperty, null, companyObject, null);
                    company.XMLAsString = true;

                    processorManager.PreProcessInboundObject(companyObject);
                    browser.ReadXml(xml, 0);
                    processorManager.ProcessInboundObject(companyObject);
                    // As elsewhere, Add reports failure by a non-zero return, which is turned into
                    // an exception so the catch rolls back.
                    int retval = (int)t.InvokeMember("Add", System.Reflection.BindingFlags.InvokeMethod, null, companyObject, null);
                    if (retval != 0)
                    {
                        int errorCode = 0;
                        string errMessage = string.Empty;
                        company.GetLastError(out errorCode, out errMessage);
                        throw new Exception(errorCode + " - " + errMessage);
                    }

                    // The new key and type are read right after Add and before the commit, while
                    // the lock keeps other calls on this company out.
                    sapKey = company.GetNewObjectKey();
                    sapObjType = company.GetNewObjectType().ToString();

                    if (company.InTransaction)
                    {
                        company.EndTransaction(BoWfTransOpt.wf_Commit);
                    }

                }
                catch (Exception e)
                {
                    log.Error(e);
                    if (company.InTransaction)
                    {
                        company.EndTransaction(BoWfTransOpt.wf_RollBack);
                    }
                    throw e;
                }
                finally
                {
                    // The business object and its browser are released even when Add fails.
                    if (companyObject != null)
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(companyObject);
                        companyObject = null;
                    }

                    if (browser != null)
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(browser);
                        browser = null;
                    }
                }
            }
            // The pair's key is the new object key and its value is the new object type as a
            // string.
            return new KeyValuePair<String, String>(sapKey, sapObjType);
        }

        /// <summary>
        /// Tests the objects constructed from the XML by inserting them; document types are inserted as drafts.
        /// Returns an empty string
        /// </summary>
        /// <param name="rawxml"></param>
        /// <param name="b1ObjectType"></param>
        /// <returns></returns>
        public String PreviewB1ObjectFromXML(string rawxml, string b1ObjectType)
        {

            // Only names in PreviewableB1ObjectsEnum are allowed; this check matches case exactly,
            // though the parse below ignores case.
            if (!Enum.IsDefined(typeof(Util.PreviewableB1ObjectsEnum), b1ObjectType))
            {
                throw new B1EnablerException ("Previewing objects of type [" + b1ObjectType + "] is not supported.");
            }

            String ret = string.Empty;

            SAPbobsCOM.BoObjectTypes objectType = (SAPbobsCOM.BoObjectTypes)Enum.Parse(typeof(SAPbobsCOM.BoObjectTypes), b1ObjectType, true);
            SAPbobsCOM.BoObjectTypes previewType = objectType;
            
            // Document types are swapped for drafts, so the data is written as a draft; other
            // previewable types are inserted as themselves.
            if (Enum.IsDefined(typeof(Util.B1DocumentTypesEnum), b1ObjectType)) {
                previewType = SAPbobsCOM.BoObjectTypes.oDrafts;
            }

            // The name is rebuilt from the enum because InsertB1ObjectFromXML takes a name and
            // picks its processor manager by it.
            string previewTypeString = Enum.GetName(typeof(SAPbobsCOM.BoObjectTypes), previewType);
            // The insert commits like any other insert, and the key it returns is discarded, so
            // the method always returns an empty string.
            InsertB1ObjectFromXML(rawxml, previewTypeString);

            return ret;
        }


        /// <summary>
        /// Delete a Row from a B1 Object (i.e. DocumentLines) supplied as a string along with the object key.
        /// </summary>
        /// <param name="objectTypeString"></param>
        /// <param name="key"></param>
        public void RemoveB1Object(string objectTypeString, object[] key)
        {

            // An unknown type name throws here, before the company is fetched or locked.
            SAPbobsCOM.BoObjectTypes objectType = (SAPbobsCOM.BoObjectTypes)Enum.Parse(typeof(SAPbobsCOM.BoObjectTypes), objectTypeString, true);

            RunnerFactory rf = new RunnerFactory(companyName);
            var company = rf.GetCompany();

            lock (company)
            {
                company.StartTransaction();

                object companyObject = null;

                try
                {

                    //Get the company object and DataBrowser
                    companyObject = company.GetBusinessObject(objectType);
                    var t = companyObject.GetType();

                    // The key array is passed as the arguments to GetByKey, so its length and
                    // types must match that method's parameters for this object type.
                    t.InvokeMember("GetByKey", BindingFlags.InvokeMethod, null, companyObject, key);
                    // Remove acts on the object just loaded; a non-zero return is turned into an
                    // exception so the catch rolls back.
                    int retval = (int)t.InvokeMember("Remove", System.Reflection.BindingFlags.InvokeMethod, null, companyObject, null);
                    if (retval != 0)
                    {
                        int errorCode = 0;
                        string errMessage = string.Empty;
                        company.GetLastError(out errorCode, out errMessage);
                        throw new Exception(errorCode + " - " + errMessage);
                    }

                    if (company.InTransaction) { company.EndTransaction(BoWfTransOpt.wf_Commit); }

                }
                catch (Exception e)
                {
                    log.Error(e);
                    if (company.InTransaction) { company.EndTransaction(BoWfTransOpt.wf_RollBack); }
                    throw e;
                }
            }
        }

        /// <summary>
        /// Updates the object type, supplied as a string along with the data to be inserted into the company supplied at construction of this object and the key/object that is to be updated. 
        /// Only performs updates on business entities e.g. BusinessPartners, Invoice, SalesOrder etc.
        /// </summary>
        /// <param name="rawxml"></param>
        /// <param name="objectTypeString"></param>
        /// <param name="key"></param>
        public void UpdateB1ObjectFromXML(string rawxml, string objectTypeString, object[] key)
        {
            SAPbobsCOM.BoObjectTypes objectType = (SAPbobsCOM.BoObjectTypes)Enum.Parse(typeof(SAPbobsCOM.BoObjectTypes), objectTypeString, true);

            RunnerFactory rf = new RunnerFactory(companyName);
            var company = rf.GetCompany();

            // The processor manager and XML are prepared outside the lock, as in the insert
            // method.
            B1ObjectProcessorManager processorManager = B1ObjectProcessorManager.GetManager(objectTypeString, company);
            string xml = processorManager.ProcessInboundB1ObjectXML(rawxml);
            xml = Utility.StripSboLinks(xml);
            lock (company)
            {
                company.StartTransaction();

                object companyObject = null;
                DataBrowser browser = null;
                try
                {

                    //Get the company object and DataBrowser
                    companyObject = company.GetBusinessObject(objectType);
                    var t = companyObject.GetType();

                    // Loads the record named by the key before the XML is read, so only the values
                    // in the XML change.
                    t.InvokeMember("GetByKey", BindingFlags.InvokeMethod, null, companyObject, key);
                    browser = (DataBrowser)t.InvokeMember("Browser", BindingFlags.GetProperty, null, companyObject, null);
                    company.XMLAsString = true;

                    processorManager.PreProcessInboundObject(companyObject);
                    browser.ReadXml(xml, 0);
                    processorManager.ProcessInboundObject(companyObject);
                    // The method name comes from the processor manager, so the call matches the
                    // object type.
                    string updateMethod = processorManager.GetUpdateMethodName();
                    int retval = (int)t.InvokeMember(updateMethod, System.Reflection.BindingFlags.InvokeMethod, null, companyObject, null);
                    if (retval != 0)
                    {
                        int errorCode = 0;
                        string errMessage = string.Empty;
                        company.GetLastError(out errorCode, out errMessage);
                        throw new Exception(errorCode + " - " + errMessage);
                    }

                    if (company.InTransaction) { company.EndTransaction(BoWfTransOpt.wf_Commit); }

                }
                catch (Exception e)
                {
                    log.Error(e);
                    if (company.InTransaction) { company.EndTransaction(BoWfTransOpt.wf_RollBack); }
                    throw e;
                }
                finally
                {
                    if (companyObject != null)
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(companyObject);
                        companyObject = null;
                    }

                    if (browser != null)
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(browser);
                        browser = null;
                    }
                }
            }

        }

        public static UnitOfWork GetNewUnitOfWork(string companyName, string connString)
        {
            // Uses the default twenty-minute sliding expiry.
            return GetNewUnitOfWork(UOW_DEFAULT_CACHE_DURATION, companyName, connString);
        }

        public static UnitOfWork GetNewUnitOfWork(TimeSpan cacheDuration, string companyName, string connString)
        {
            UnitOfWork uow = new UnitOfWork(companyName, connString);
            CacheManager cm = CacheFactory.GetCacheManager() as CacheManager;
            // The key is built from the new instance's GUID, the same form
            // RetrieveUnitOfWorkByGuid and RemoveUnitOfWork build.
            string cacheKey = UOW_CACHE_PREFIX + uow.TransactionId.ToString();
            cm.Add(cacheKey, uow);
            // High priority and a sliding expiry keep the entry alive for cacheDuration after its
            // last access.
            cm.Add(cacheKey, uow, CacheItemPriority.High, null, new Microsoft.Practices.EnterpriseLibrary.Caching.Expirations.SlidingTime(cacheDuration));
            return uow;
        }

        public static UnitOfWork RetrieveUnitOfWorkByGuid(string guid)
        {
            CacheManager cm = CacheFactory.GetCacheManager() as CacheManager;
            string cacheKey = UOW_CACHE_PREFIX + guid;
            // An entry that was never stored, has been removed or has expired comes back as null.
            return (UnitOfWork)cm[cacheKey];
        }

        public static void RemoveUnitOfWork(UnitOfWork uow)
        {
            CacheManager cm = CacheFactory.GetCacheManager() as CacheManager;
            // The key is rebuilt from the current TransactionId, so the instance must still hold
            // the GUID it was cached under.
            string cacheKey = UOW_CACHE_PREFIX + uow.TransactionId.ToString();
            cm.Remove(cacheKey);
        }
    }
}
