/*
 * Runs a Windows service that turns expense requests and expense claims, stored as B1 user-defined
 * objects, into purchase orders on a timer. OnStart sets up logging and TLS, then ServiceSetup
 * loads GL determination data, paid-by codes and expense types. Only when that returns true does a
 * worker thread run RunMessages, which loops while serviceStarted is true. Each pass creates a
 * fresh unit of work, processes requests and then claims, and sleeps for transTimer milliseconds.
 * Each record is checked against existing PO numbers and transaction IDs before its PO is created,
 * its attachments are uploaded and linked, and its status is written back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.IO;
using System.ServiceProcess;
using System.Text;
using System.Threading;

using B1WebClientAPI.DAL;
using B1WebClientAPI.DOL;

using B1ExpensePortal.BLL.GL;
using B1ExpensePortal.DOL;
using B1ExpensePortal.DOL.Models;
using B1ExpensePortal.DOL.Interfaces;

using ExpensePortalService.objects;
using Attachment = B1ExpensePortal.DOL.Attachment;

namespace ExpensePortalService
{
    /// <summary>
    /// Service host. ServiceBase calls OnStart and OnStop, and RunConsole calls the same two
    /// methods from a console, so the worker loop behaves the same in both modes.
    /// </summary>
    public class ExpensePortalService : ServiceBase
    {
        #region private members

        /// <summary>
        /// Loop flag read by RunMessages before each pass. OnStart sets it true before starting the
        /// worker, and OnStop sets it false, so the loop ends only after the current pass and its
        /// sleep have finished.
        /// </summary>
        private bool serviceStarted;

        /// <summary>
        /// Logger named after the declaring type. Output follows the XML configuration only after
        /// OnStart has called XmlConfigurator.Configure.
        /// </summary>
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Seconds that OnStop waits for the worker thread through Thread.Join. A value of 0 gives
        /// a zero-length join, so OnStop returns without waiting for the thread.
        /// </summary>
        private int onStopTime;

        public int OnStopTime
        {
            get { return onStopTime; }
            set { onStopTime = value; }
        }

        /// <summary>
        /// Shared B1 data access object used by every query, retrieve and update call in this class
        /// except inserts. ServiceSetup uses this initial instance. RunMessages replaces it at the
        /// start of each pass, so all calls in one pass share one instance.
        /// </summary>
        UnitOfWork uow = new UnitOfWork();

        /// <summary>
        /// Milliseconds slept between passes, read from the TransactionTimer setting.
        /// Convert.ToInt32 turns a missing setting into 0, and passes then run back to back.
        /// </summary>
        private Int32 transTimer;

        private Int32 batch;

        /// <summary>
        /// Thread that runs RunMessages. It stays null when ServiceSetup returns false, and OnStop
        /// checks for that before joining.
        /// </summary>
        private Thread workerThread = null;

        /// <summary>
        /// Expense type lookup. ServiceSetup rebuilds it, and so does each PO line built by
        /// CreateVendorPOs and CreateEmployeePOs. LoadExpenseTypesFromB1 appends to whichever
        /// collection is current, so the collection must be replaced before every load or the codes
        /// repeat.
        /// </summary>
        private static ExpenseTypeLineCollection expenseTypes;

        /// <summary>
        /// Paid-by code table loaded once in ServiceSetup. CreateVendorPOs uses it to map a line's
        /// code in column 0 to the text in column 1.
        /// </summary>
        private static System.Data.DataSet paidByDS;

        /// <summary>
        /// Source folder set on every attachment line. The constructor reads it from AttachDir, and
        /// a missing setting makes ToString throw there, so the service object is never built.
        /// </summary>
        private static string attachDir;

        /// <summary>
        /// Service identifier that RunMessages sets from the ServiceID setting, falling back to 1.
        /// </summary>
        private int serviceID;

        /// <summary>
        /// When true, CreateNewB1Object logs the generated XML of each object before inserting it.
        /// </summary>
        private bool showXML;

        /// <summary>
        /// GL determination API initialised in ServiceSetup. When an allocation carries no GL
        /// account, its AllAccounts list is searched by segment values.
        /// </summary>
        private GLDeterminationAPI _gLAPI;

        /// <summary>
        /// Designer component container, released in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #endregion

        #region constructor

        /// <summary>
        /// Reads settings that stay fixed while the service runs. Convert turns a missing
        /// TransactionTimer into 0 and a missing ShowXML into false.
        /// </summary>
        public ExpensePortalService()
        {
            // -- Must call to load automatically generate InitializeComponent() method.            
            InitializeComponent();

            // -- IntegrationService settings.
            this.transTimer = Convert.ToInt32(ConfigurationManager.AppSettings["TransactionTimer"]);

            attachDir = ConfigurationManager.AppSettings["AttachDir"].ToString();

            this.showXML = Convert.ToBoolean(ConfigurationManager.AppSettings["ShowXML"]);
        }

        #endregion

        /// <summary>
        /// Start service - windows service execution.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            // -- Logging setup.
            var log4Netconfigfile = new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "log4net.xml"));

            // Must run before the first log call so that the Debug message below reaches the
            // configured appenders. The file is looked up in a Config folder under the
            // executable's base directory.
            log4net.Config.XmlConfigurator.Configure(log4Netconfigfile);

            // -- Force the service client (connect to B1B) to use TLS 1.2 protocol.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            // -- The enabler's host and login come from the B1ClientEnablerConfiguration section.
            B1ClientEnabler.Core.B1ClientRegistry.UOWManager = new B1ClientEnabler.Core.UOW.SessionUOWManager();

            log.Debug("Service Started - B1IntegrationService");

            // ServiceSetup returns false only when no expense types come back. It rethrows every
            // other failure, so such an exception leaves OnStart directly and never reaches the
            // Stop branch.
            if (ServiceSetup())
            {
                ThreadStart messageWorker = new ThreadStart(this.RunMessages);

                // A new Thread is a foreground thread by default, so the process keeps running
                // while it loops. serviceStarted is set before Start so that the loop condition is
                // already true on its first check.
                workerThread = new Thread(messageWorker);

                // -- Set test flag to true.
                serviceStarted = true;

                // -- Start This thread.
                workerThread.Start();
            }
            else
            {
                // Reached when the expense category query returned no table or no rows.
                log.Error("ServiceSetup failed! Processing will not continue.");
                // Asks the service control manager to stop, which leads to OnStop. workerThread is
                // still null at that point, so no join is attempted.
                Stop();
            }
        }

        /// <summary>
        /// Stop service - windows service execution.
        /// </summary>
        protected override void OnStop()
        {
            // -- Log event.
            log.Debug("Service Stopping - OnStop() called!");

            // -- Set test flag to false.
            serviceStarted = false;

            // -- If workerthread object is not null.
            if (workerThread != null)
            {
                // -- Timespan is less than one hour.
                if (this.OnStopTime <= 60)
                {
                    // For OnStopTime of 60 or less the value is used directly as seconds. For
                    // example, 45 joins for 45 seconds.
                    log.Debug("Service Stopping - thread joining! StopTime less than 60.");

                    // -- Join threads for given time.
                    workerThread.Join(new TimeSpan(0, 0, this.OnStopTime));
                }
                else
                {
                    log.Debug("Service Stopping - thread joining! StopTime TBD.");

                    // Splits OnStopTime into minutes and seconds. For example, 150 gives floor(150
                    // / 60) = 2 minutes, and the remainder below gives 30 seconds, so Join waits 2
                    // minutes 30 seconds.
                    int minutesToStop = (int)Math.Floor(Decimal.Divide(Convert.ToDecimal(this.OnStopTime), 60));

                    // OnStopTime is an int, so the remainder is already whole. Rounding to 2
                    // places and casting to int leaves it unchanged, for example 30.
                    int secondsToStop = (int)Math.Round(Decimal.Remainder(Convert.ToDecimal(this.OnStopTime), 60), 2);

                    // -- Join threads for given time.
                    workerThread.Join(new TimeSpan(0, minutesToStop, secondsToStop));
                }
            }

            // Logged whether or not the worker finished within the join time.
            log.Debug("Service Stopped - IntegrationService");
        }

        /// <summary>
        /// Worker loop. Each pass gets a new unit of work and processes expense requests before
        /// claims. Any exception from either step is logged and swallowed, so the loop still sleeps
        /// and tries again on the next pass.
        /// </summary>
        public void RunMessages()
        {
            // -- Check for configured ServiceID value, default to 1 if not set.
            if (ConfigurationManager.AppSettings["ServiceID"] != null)
            {
                // A ServiceID value that is not an integer throws here. This is outside the loop's
                // try block, so the worker thread ends before any pass runs.
                this.serviceID = Convert.ToInt32(ConfigurationManager.AppSettings["ServiceID"]);
                log.Debug("Updated config entry ServiceID of " + this.serviceID.ToString() + " loaded from config file.");
            }
            else
            {
                // -- Protect against missing service ID setting, to default.
                log.Debug("Updated config entry ServiceID not found in service config file, defaulting to service ID 1!");
                this.serviceID = 1;
            }

            // Checked only between passes, so a stop request waits for the running pass and the
            // following sleep to complete.
            while (this.serviceStarted)
            {
                log.Debug("Job() Start - ExpensePortalService");

                try
                {
                    // -- Create B1WebClientAPI unit of work.
                    uow = new B1WebClientAPI.DAL.UnitOfWork();                    

                    // Requests run first. An exception that escapes them jumps to the catch and
                    // skips claim processing for this pass.
                    ProcessExpenseRequestsForPO();

                    // Claims run only after every request row of this pass has been handled
                    // without an uncaught exception.
                    ProcessExpenseClaimsForPO();

                }
                catch (Exception e)
                {
                    // The whole exception, including its stack trace, is written to the log.
                    log.Error("ExpensePortalService Error : " + e);
                }

                log.Debug("Job() Finish - ExpensePortalService");

                // Sleeps even after an error, so a persistent failure repeats at most once per
                // timer interval.
                Thread.Sleep(this.transTimer);
            }
        }

        /// <summary>
        /// Runs the paid-by list query with no parameters and keeps the returned DataSet as is,
        /// without checking its tables or rows.
        /// </summary>
        private void LoadPaidByTypesFromB1()
        {
            List<KeyValuePair<string, object>> paramList = new List<KeyValuePair<string, object>>();

            paidByDS = uow.QueryAsDataset("Expense/ExpensePaidByList.aspx", paramList.ToArray());
        }

        /// <summary>
        /// Appends one ExpenseTypeLine per row of the category query to the current expenseTypes.
        /// Columns are read by position 0 to 4 as code, name, type, info-required flag and GL
        /// account. Returns false only when the result has no table or no rows.
        /// </summary>
        private bool LoadExpenseTypesFromB1()
        {
            List<KeyValuePair<string, object>> paramList = new List<KeyValuePair<string, object>>();

            bool success = true;
            System.Data.DataSet ds = this.uow.QueryAsDataset("Expense/ExpenseCategoryList.aspx", paramList.ToArray());
            // A missing table and an empty table both count as failure. ServiceSetup turns that
            // into a stop request, while the PO builders ignore the return value and simply find
            // no type name.
            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                foreach (System.Data.DataRow dr in ds.Tables[0].Rows)
                {
                    ExpenseTypeLine line = new ExpenseTypeLine();
                    line.Code = dr.ItemArray[0].ToString();
                    line.Name = dr.ItemArray[1].ToString();
                    line.Type = dr.ItemArray[2].ToString();
                    line.InfoReqd = dr.ItemArray[3].ToString();
                    line.GLAcct = dr.ItemArray[4].ToString();
                    // Adds to the static collection, so a later FirstOrDefault lookup by code
                    // picks the first row with that code.
                    expenseTypes.Lines.Add(line);
                }
            }
            else
            {
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Prepares the shared lookups in a fixed order: the GL API first, then paid-by codes, then
        /// expense types, whose result becomes the return value. Any exception is logged and
        /// rethrown to OnStart.
        /// </summary>
        private bool ServiceSetup()
        {
            bool success = true;

            try
            {
                log.Debug("Load Expense Types.");


                // -- Create business logic unit of work, setup configuration.
                _gLAPI = new GLDeterminationAPI();


                // -- Setup the unit of work.
                _gLAPI.Initialize();


                // -- Verify the UOW has been initialized.
                if (_gLAPI.Initialized == false)
                {
                    // The catch below logs and rethrows this exception, so OnStart does not start
                    // the worker when GL determination cannot be initialised.
                    throw new ExpenseException("GLDeterminationAPI not initialized. ", null, ExpenseException.ExceptionType.GlAccountDeterminationNotInitialized);
                }


                // A new collection keeps rows from any earlier load out of the lookup.
                expenseTypes = new ExpenseTypeLineCollection();

                // Uses the uow created by the field initializer, because RunMessages has not yet
                // replaced it.
                this.LoadPaidByTypesFromB1();

                success = this.LoadExpenseTypesFromB1();
            }
            catch (Exception e)
            {
                log.Error(e);
                throw;
            }

            return success;
        }

        /// <summary>
        /// Runs a request query whose rows hold, by position, the DocEntry, the line id, the
        /// employee name and two vendor codes. Each row is paired with its parent request, and each
        /// DocEntry is loaded only once. On failure the error is logged at Debug level and null is
        /// returned; the caller's ToList then throws into RunMessages' catch.
        /// </summary>
        private IEnumerable<ExpenseContainer<ExpenseRequest>> GetRequestContainers(string queryString, List<KeyValuePair<string, object>> parms)
        {
            try
            {
                System.Data.DataSet ds = uow.QueryAsDataset(queryString, parms.ToArray());

                // Parents are preloaded, so several rows for lines of the same request share one
                // retrieved object. Edits made to one line therefore remain on the shared parent
                // when a later row saves it.
                Dictionary<string, ExpenseRequest> parents = this.PreLoadParentExpenseRequests(ds);

                // Select is deferred, so errors converting row values surface when the caller
                // enumerates the result, outside this try block.
                return ds.Tables[0].AsEnumerable()
                    .Select(r => new ExpenseContainer<ExpenseRequest>
                    {
                        DocEntry = Convert.ToInt32(r[0]),
                        ParentObject = parents[r[0].ToString()],
                        LineID = Convert.ToInt32(r[1]),
                        EmployeeName = r[2].ToString(),
                        U_BRASANIX_VendorCode = r[3].ToString(),
                        U_BRASANIX_CIVendorCode = r[4].ToString()
                    });
            }
            catch (Exception ex)
            {
                log.Debug(ex.Message + " - " + ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Maps each distinct DocEntry text in column 0 to its request retrieved from the
        /// user-defined object. For example, a DocEntry that appears on three rows causes one
        /// retrieve call.
        /// </summary>
        private Dictionary<string, ExpenseRequest> PreLoadParentExpenseRequests(System.Data.DataSet qresult)
        {
            Dictionary<string, ExpenseRequest> result = new Dictionary<string, ExpenseRequest>();

            foreach (System.Data.DataRow dr in qresult.Tables[0].AsEnumerable())
            {
                string docEntry = dr[0].ToString();

                // Skips DocEntry values already loaded, so duplicate rows do not trigger extra
                // retrieve calls.
                if (!result.ContainsKey(docEntry))
                {
                    ExpenseRequest parent = this.uow.RetrieveUdoObject<ExpenseRequest>("ZEDS_EXPREQUEST", docEntry);
                    result.Add(docEntry, parent);
                }
            }

            return result;
        }

        /// <summary>
        /// Works like GetRequestContainers, but with one row per claim and no line id. The parent
        /// claim is retrieved inside the deferred Select, so retrieval happens during the caller's
        /// ToList, and each row gets its own object even when a DocEntry repeats.
        /// </summary>
        private IEnumerable<ExpenseContainer<ExpenseClaim>> GetClaimContainers(string queryString, List<KeyValuePair<string, object>> parms)
        {
            try
            {
                string udoName = "ZEDS_EXPCLAIM";

                System.Data.DataSet ds = uow.QueryAsDataset(queryString, parms.ToArray());

                // Exceptions thrown while the rows are enumerated, including retrieve failures,
                // occur outside this try block and reach RunMessages.
                return ds.Tables[0].AsEnumerable()
                    .Select(r => new ExpenseContainer<ExpenseClaim>
                    {
                        DocEntry = Convert.ToInt32(r[0]),
                        ParentObject = uow.RetrieveUdoObject<ExpenseClaim>(udoName, r[0].ToString()),
                        EmployeeName = r[1].ToString(),
                        U_BRASANIX_VendorCode = r[2].ToString(),
                        U_BRASANIX_CIVendorCode = r[3].ToString()
                    });
            }
            catch (Exception ex)
            {
                log.Debug(ex.Message + " - " + ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Test for existing purchase orders by transaction id.
        /// </summary>
        /// <param name="transactionId"></param>
        /// <returns>String of document entries (csv) if found, otherwise empty string.</returns>
        private string TestForExistingPOs(string transactionId)
        {
            // Finds POs that already carry this transaction ID and joins their document entries
            // with a comma and a space. For example, rows 101 and 105 give "101, 105". Callers
            // treat any non-empty result as a duplicate and skip creating the PO.
            List<KeyValuePair<string, object>> paramList = new List<KeyValuePair<string, object>>();
            paramList.Add(new KeyValuePair<string, object>("TransId", transactionId));

            System.Data.DataSet ds = uow.QueryAsDataset("Expense/SVC_CheckForExistingPOByTransId.aspx", paramList.ToArray());

            // Count and Aggregate each enumerate the rows. Aggregate without a seed needs at least
            // one element, which the Count check guarantees.
            var results = ds.Tables[0].AsEnumerable().Select(r => r[0].ToString());

            if (results.Count() != 0)
            {
                return results.Aggregate((current, next) => current + ", " + next);
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the approver names for a document joined with " and ". For example, two rows
        /// give "first and second". No rows, or any exception, give an empty string, so PO creation
        /// continues with a blank approver part.
        /// </summary>
        private string LookupApprovalComment(int docEntry, string docType)
        {
            try
            {
                List<KeyValuePair<string, object>> paramList = new List<KeyValuePair<string, object>>();
                paramList.Add(new KeyValuePair<string, object>("DocEntry", docEntry));
                paramList.Add(new KeyValuePair<string, object>("DocType", docType));

                System.Data.DataSet ds = uow.QueryAsDataset("Expense/GetApproverList.aspx", paramList.ToArray());

                var results = ds.Tables[0].AsEnumerable().Select(r => r[0].ToString());

                if (results.Count() == 0)
                {
                    return string.Empty;
                }
                else
                {
                    return results.Aggregate((current, next) => current + " and " + next);
                }
            }
            catch (Exception ex)
            {
                log.Error("Failed to retrieve approval details.", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Inserts a B1 object through its own new unit of work, not the shared uow. Returns the
        /// key read from uow/key in the response payload, or an empty string when the status is
        /// ERROR.
        /// </summary>
        public string CreateNewB1Object<T>(T formObj) where T : B1Object, new()
        {
            string nextDocEntry = string.Empty;

            B1WebClientAPI.DAL.UnitOfWork _unitOfWork = new B1WebClientAPI.DAL.UnitOfWork();

            // The XML preview runs only when ShowXML is on, and it adds one extra call before the
            // insert.
            if (this.showXML)
            {
                string xmlFormObj = _unitOfWork.PreviewB1ObjectXML<T>(formObj, B1ObjectActionType.FullRecord);
                log.Debug("OBJECT XML: " + xmlFormObj);
            }

            B1Data creationResult = _unitOfWork.InsertB1Object<T>(formObj, B1ObjectActionType.FullRecord);

            if (creationResult.Status != B1Status.ERROR)
            {
                // The key comes back as text. Callers test it for empty text or "-1" to decide
                // whether creation succeeded.
                nextDocEntry = creationResult.GetXPathValueFromPayload("uow/key");
                log.Debug(string.Format("Created {0} {1}: ", formObj.GetType().Name, nextDocEntry));
            }
            else if (creationResult.Status == B1Status.ERROR)
            {
                log.Debug(string.Format("Failed to create {0}. Error: {1}: ", formObj.GetType().Name, creationResult.ErrorMessage));
            }

            return nextDocEntry;
        }

        /// <summary>
        /// Handles one request line per query row. A row without attachments is only logged. A line
        /// that already has a PO number, or whose transaction ID already exists, is marked F.
        /// Otherwise a vendor PO is created, attachments are uploaded and linked, and the line is
        /// marked C with the new PO number. The parent request is saved after every row that had
        /// attachments.
        /// </summary>
        private void ProcessExpenseRequestsForPO()
        {
            List<KeyValuePair<string, object>> paramList = new List<KeyValuePair<string, object>>();

            List<ExpenseContainer<ExpenseRequest>> results = this.GetRequestContainers("Expense/SVC_BOOKING_POS.aspx", paramList).ToList();

            log.Debug("ProcessExpenseRequestsForPO() Start - Records Found:" + results.Count);

            foreach (ExpenseContainer<ExpenseRequest> expenseRecord in results)
            {
                log.Debug("////////////START REQUEST # " + expenseRecord.ParentObject.DocEntry);

                // LineID is compared as text against the line's LineId. When nothing matches,
                // selectedLine is null, attachments stay null, and the row goes to the
                // no-attachments branch.
                ExpenseRequestLine selectedLine = expenseRecord.ParentObject.Lines.Find(x => x.LineId == expenseRecord.LineID.ToString());

                List<ExpenseRequestGLAllocation> allocations = expenseRecord.ParentObject.GLAllocations;
                // Attachments are extracted only when a line matched, which keeps a null line from
                // reaching ExtractLinkedAttachments.
                List<ExpenseRequestAttachment> attachments = selectedLine == null ? null : expenseRecord.ExtractLinkedAttachments(expenseRecord.ParentObject, selectedLine);

                // A row is processed only when it has at least one attachment. Otherwise the
                // request is neither changed nor saved.
                if (attachments != null && attachments.Count > 0)
                {
                    // A PO number other than empty or "0" means a PO already exists, so the line
                    // is marked failed instead of getting a second PO.
                    if (selectedLine != null && !string.IsNullOrEmpty(selectedLine.PoNum) && !selectedLine.PoNum.Equals("0"))
                    {
                        log.Error($"A Request Line PO cannot be created for Expense Request #{selectedLine.DocEntry} line {selectedLine.LineId} because it already references PO# {selectedLine.PoNum}");
                        selectedLine.CompanyPayStatus = "F";
                    }
                    else
                    {
                        string transactionID = $"ExpenseRequest-{selectedLine.DocEntry}-{selectedLine.LineId}";

                        string existingPOs = this.TestForExistingPOs(transactionID);

                        if (!string.IsNullOrEmpty(existingPOs))
                        {
                            log.Error($"An Request Line PO cannot be created for Expense Request #{selectedLine.DocEntry} line {selectedLine.LineId} because the PO(s) '{existingPOs}' already have Transaction ID '{transactionID}'");
                            selectedLine.CompanyPayStatus = "F";
                        }
                        else
                        {
                            // Returns the new PO's DocEntry text. It returns "-1" or an empty
                            // string when the allocation, the GL account or the insert fails.
                            string docEntry = CreateVendorPOs<ExpenseRequest>(expenseRecord, selectedLine, allocations, transactionID);

                            // If PO info is wrong, don't post it. 
                            if (!string.IsNullOrEmpty(docEntry) && !docEntry.Equals("-1"))
                            {
                                // Attachments are added only after the PO exists. If the upload
                                // fails, the PO remains in B1 but the line is marked F.
                                string attachID = AddRequestAttachments(expenseRecord.ParentObject, attachments);

                                if (!string.IsNullOrWhiteSpace(attachID))
                                {
                                    log.Debug("Vendor Purchase Order with # " + docEntry + " has been created.");

                                    // Setting PoNum makes the line count as already having a PO
                                    // when it is checked again.
                                    selectedLine.PoNum = docEntry;
                                    selectedLine.CompanyPayStatus = "C";

                                    List<KeyValuePair<string, object>> linkParams = new List<KeyValuePair<string, object>>
                            {
                                new KeyValuePair<string, object>("AttachID", attachID),
                                new KeyValuePair<string, object>("DocEntry", docEntry)
                            };

                                    // Runs as a query to link the attachment document to the new
                                    // PO. Its result is not checked.
                                    uow.QueryAsDataset("Expense/LinkAttachmentToPO.aspx", linkParams.ToArray());
                                    log.Debug("Update attachment/PO linkage (" + attachID + ")");
                                }
                                else
                                {
                                    log.Error(string.Format("Failed to add attachments for Expense Request #{0}, Vendor PO {1} Record flagged as failed.", expenseRecord.DocEntry, docEntry));

                                    selectedLine.CompanyPayStatus = "F";
                                }
                            }
                            else
                            {
                                log.Error(string.Format("Vendor purchase order could not be created for Expense Request #{0}. " + docEntry + ". Record flagged as failed.", expenseRecord.DocEntry));

                                selectedLine.CompanyPayStatus = "F";
                            }
                        }
                    }

                    // Saves the whole shared parent, including any line changes made earlier in
                    // this loop for other rows of the same request.
                    B1Data updtRecord = this.uow.UpdateUdoObject<ExpenseRequest>(expenseRecord.ParentObject, expenseRecord.ParentObject.UdoName, expenseRecord.DocEntry.ToString());

                    if (updtRecord.Status == B1Status.ERROR)
                    {
                        log.Error("Failed to update Expense Request + " + expenseRecord.DocEntry.ToString() + " with error " + updtRecord.ErrorXML);
                    }
                    else
                    {
                        log.Debug(string.Format("Updated Expense Request: {0}", expenseRecord.DocEntry.ToString()));
                    }
                }
                else
                {
                    // Logged when no line matched or the matched line had no attachments.
                    log.Error("No valid attachments found on selected DocEntry #" + expenseRecord.DocEntry.ToString());
                }

                log.Debug("////////////END REQUEST # " + expenseRecord.ParentObject.DocEntry);
            }

            log.Debug("ProcessExpenseRequestsForPO() - Finish.");
        }

        /// <summary>
        /// For each claim, builds up to two POs. One covers employee-paid lines (PaidBy "E") and
        /// goes to the employee vendor code; the other covers company card lines (PaidBy "I") and
        /// goes to the card vendor code. Each group is checked against existing PO numbers and
        /// transaction IDs. The claim's ReadyToPO becomes "C" only when no group failed, and the
        /// claim is saved once at the end.
        /// </summary>
        private void ProcessExpenseClaimsForPO()
        {
            var paramList = new List<KeyValuePair<string, object>>();

            List<ExpenseContainer<ExpenseClaim>> results = this.GetClaimContainers("Expense/SVC_CLAIMS_POS.aspx", paramList).ToList();

            log.Debug("ProcessExpenseClaimsForPO() Start - Records Found:" + results.Count);

            foreach (ExpenseContainer<ExpenseClaim> expenseRecord in results)
            {
                log.Debug("////////////START CLAIM # " + expenseRecord.ParentObject.DocEntry);

                // Starts true, so a claim with neither kind of line is marked C.
                bool poCreationSucceeded = true;

                // -- Employee reimbursements
                List<ExpenseClaimLine> selectedLines = expenseRecord.ParentObject.Lines.Where(x => x.PaidBy == "E" && x.Deleted == "N").ToList();
                // Allocations come from the claim header and are later matched to lines by
                // LineGuid.
                List<ExpenseClaimGLAllocation> allocations = expenseRecord.ParentObject.GLAllocations;

                if (selectedLines.Count > 0)
                {
                    // A single line with a PO number blocks the whole group. For example, if 1 of
                    // 4 lines already has PO 77, none of the four is placed on a new PO.
                    int existingCompPOCount = selectedLines.Where(n => !string.IsNullOrEmpty(n.PONumber) && !n.PONumber.Equals("0")).Count();

                    if (existingCompPOCount > 0)
                    {
                        poCreationSucceeded = false;

                        log.Error($"An employee reimbursement PO cannot be created for claim #{expenseRecord.DocEntry} because {existingCompPOCount} lines out of {selectedLines.Count()} already have a PO number assigned.");
                    }
                    else
                    {
                        // For example, claim 42 gives "ExpenseClaim-42-Emp". The suffix keeps the
                        // employee PO and the card PO of one claim apart in the duplicate check.
                        string transactionID = $"ExpenseClaim-{expenseRecord.DocEntry}-Emp";

                        string existingPOs = this.TestForExistingPOs(transactionID);

                        if (!string.IsNullOrEmpty(existingPOs))
                        {
                            poCreationSucceeded = false;

                            log.Error($"An employee reimbursement PO cannot be created for claim #{expenseRecord.DocEntry} because the PO(s) '{existingPOs}' already have Transaction ID '{transactionID}'");
                        }
                        else
                        {
                            // Employee-paid lines are billed to the claim's employee vendor code.
                            string expDocEntry = CreateEmployeePOs(expenseRecord, selectedLines, allocations, expenseRecord.U_BRASANIX_VendorCode, expenseRecord.EmployeeName, transactionID);

                            if (!string.IsNullOrEmpty(expDocEntry) && !expDocEntry.Equals("-1"))
                            {
                                // The claim's full attachment list is uploaded here, and again for
                                // the card PO if there is one, so each PO gets its own attachment
                                // document.
                                string attachID = AddClaimAttachments(expenseRecord.ParentObject, expenseRecord.ParentObject.Attachments);

                                if (!string.IsNullOrWhiteSpace(attachID))
                                {
                                    log.Info(string.Format("Successfully uploaded attachments Employee Reimbursement PO with DocEntry of {0} for Expense Claim {1}", expDocEntry, expenseRecord.DocEntry));

                                    log.Debug("Linking Attachments to Expense Claim.");
                                    // Only lines with a GL allocation are updated, matching the
                                    // lines CreateEmployeePOs placed on the PO. POLineNumber 0, 1
                                    // and so on therefore follows the same order as the PO's
                                    // LineNum.
                                    UpdateClaimLines(expDocEntry, selectedLines.Where(l => allocations.Exists(a => a.BaseLineGuid == l.LineGuid)).ToList());

                                    if (!string.IsNullOrWhiteSpace(attachID))
                                    {
                                        List<KeyValuePair<string, object>> linkParams = new List<KeyValuePair<string, object>>();

                                        linkParams.Add(new KeyValuePair<string, object>("AttachID", attachID));
                                        linkParams.Add(new KeyValuePair<string, object>("DocEntry", expDocEntry));

                                        // Links the attachment document to the employee PO. The
                                        // query result is not checked.
                                        uow.QueryAsDataset("Expense/LinkAttachmentToPO.aspx", linkParams.ToArray());

                                        log.Debug("Update attachment/PO linkage (" + attachID + ")");
                                    }

                                    log.Info(string.Format("Successfully created Employee Reimbursement PO with DocEntry of {0} for Expense Claim {1}", expDocEntry, expenseRecord.DocEntry));
                                }
                                else
                                {
                                    // The PO remains, but its lines are not updated and the claim
                                    // ends up marked F.
                                    poCreationSucceeded = false;

                                    log.Error(string.Format("Failed to add attachments for Expense Claim #{0}, PO {1} Record flagged as failed.", expenseRecord.DocEntry, expDocEntry));
                                }
                            }
                            else
                            {
                                // Reached when the builder returns empty text or "-1", for example
                                // when a GL account cannot be determined.
                                poCreationSucceeded = false;

                                log.Error(string.Format("Employee PO could not be created for Expense Claim #{0}. " + expDocEntry + ". Record flagged as failed.", expenseRecord.DocEntry));
                            }
                        }
                    }
                }

                // -- Company issued credit cards
                List<ExpenseClaimLine> ccSelectedLines = expenseRecord.ParentObject.Lines.Where(x => x.PaidBy == "I" & x.Deleted != "Y").ToList();

                // Card lines are selected with Deleted != "Y", while employee lines need Deleted
                // == "N", so a card line whose Deleted value is empty or another code is still
                // included.
                if (ccSelectedLines.Count > 0)
                {
                    // Same blocking rule as the employee group: any card line with a PO number
                    // other than empty or "0" stops the card PO.
                    int existingCreditCardPOCount = ccSelectedLines.Where(n => !string.IsNullOrEmpty(n.PONumber) && !n.PONumber.Equals("0")).Count();

                    if (existingCreditCardPOCount > 0)
                    {
                        poCreationSucceeded = false;

                        log.Error($"An company issued credit card PO cannot be created for claim #{expenseRecord.DocEntry} because {existingCreditCardPOCount} lines out of {ccSelectedLines.Count()} already have a PO number assigned.");
                    }
                    else
                    {
                        // For example, claim 42 gives "ExpenseClaim-42-CICC".
                        string transactionID = $"ExpenseClaim-{expenseRecord.DocEntry}-CICC";

                        string existingPOs = this.TestForExistingPOs(transactionID);

                        if (!string.IsNullOrEmpty(existingPOs))
                        {
                            poCreationSucceeded = false;

                            log.Error($"A company issued credit card PO cannot be created for claim #{expenseRecord.DocEntry} because the PO(s) '{existingPOs}' already have Transaction ID '{transactionID}'");
                        }
                        else
                        {
                            // Card lines are billed to the claim's card vendor code.
                            string expDocEntry = CreateEmployeePOs(expenseRecord, ccSelectedLines, allocations, expenseRecord.U_BRASANIX_CIVendorCode, expenseRecord.ApproverName, transactionID);

                            if (!string.IsNullOrEmpty(expDocEntry) && !expDocEntry.Equals("-1"))
                            {
                                string attachID = AddClaimAttachments(expenseRecord.ParentObject, expenseRecord.ParentObject.Attachments);

                                if (!string.IsNullOrWhiteSpace(attachID))
                                {
                                    // The same allocation filter as for employee lines keeps the
                                    // PO line numbers aligned with the PO built from these lines.
                                    UpdateClaimLines(expDocEntry, ccSelectedLines.Where(l => allocations.Exists(a => a.BaseLineGuid == l.LineGuid)).ToList());

                                    List<KeyValuePair<string, object>> linkParams = new List<KeyValuePair<string, object>>();

                                    linkParams.Add(new KeyValuePair<string, object>("AttachID", attachID));
                                    linkParams.Add(new KeyValuePair<string, object>("DocEntry", expDocEntry));

                                    uow.QueryAsDataset("Expense/LinkAttachmentToPO.aspx", linkParams.ToArray());

                                    log.Debug("Updated attachment/PO linkage (" + attachID + ")");

                                    log.Info(string.Format("Successfully uploaded attachments for company issued credit card PO with DocEntry of {0} for Expense Claim {1}", expDocEntry, expenseRecord.DocEntry));
                                }
                                else
                                {
                                    poCreationSucceeded = false;

                                    log.Error(string.Format("Failed to add attachments for company issued credit card PO on Expense Claim #{0}. Record flagged as failed.", expenseRecord.DocEntry));
                                }
                            }
                            else
                            {
                                poCreationSucceeded = false;

                                log.Error(string.Format("A company issued credit card PO cannot be created for claim #{0}. Record flagged as failed.", expenseRecord.DocEntry));
                            }
                        }
                    }
                }

                // C only when neither group hit a failure. A failure in one group still leaves the
                // other group's PO and line updates in place.
                expenseRecord.ParentObject.ReadyToPO = poCreationSucceeded ? "C" : "F";

                // One save stores both the PO numbers set by UpdateClaimLines and ReadyToPO. If
                // this update fails, the POs already exist in B1, and their transaction IDs block
                // a repeat on a later pass.
                B1Data updtRecord = this.uow.UpdateUdoObject<ExpenseClaim>(expenseRecord.ParentObject, expenseRecord.ParentObject.UdoName, expenseRecord.DocEntry.ToString());

                if (updtRecord.Status == B1Status.ERROR)
                {
                    log.Error("Failed to update Expense Claim + " + expenseRecord.DocEntry.ToString() + " with error " + updtRecord.ErrorXML);
                }
                else
                {
                    log.Debug(string.Format("Updated Expense Claim {0} as {1}", expenseRecord.DocEntry.ToString(), poCreationSucceeded ? "Complete" : "Failed"));
                }

                log.Debug("////////////END CLAIM # " + expenseRecord.ParentObject.DocEntry);
            }

            log.Debug("ProcessExpenseClaimsForPO() - Finish.");
        }

        /// <summary>
        /// Create PO for Expense Request
        /// </summary>
        /// <param name="expenseInfo"></param>
        /// <param name="selectedLine"></param>
        /// <param name="allocations"></param>
        /// <param name="transactionID"></param>
        /// <returns></returns>
        public string CreateVendorPOs<T>(ExpenseContainer<ExpenseRequest> expenseInfo, ExpenseRequestLine selectedLine, List<ExpenseRequestGLAllocation> allocations, string transactionID)
        {
            // Builds a one-line vendor PO from a single request line, dated now and tagged with
            // the transaction ID, and returns the created DocEntry text. A missing allocation, a
            // GL account that cannot be determined, or any exception returns "-1".
            try
            {
                // -- Create purchase order main object, core data comes from the selected request line.
                PurchaseOrder poExpense = new PurchaseOrder
                {
                    AccessType = B1ObjectActionType.FullRecord,
                    CardCode = selectedLine.VendorCode,
                    DocDate = DateTime.Now,
                    DocDueDate = DateTime.Now,
                    TransactionID = transactionID,
                    Series = expenseInfo.ParentObject.Series ?? "",
                    Branch = expenseInfo.ParentObject.Branch ?? ""
                };

                // -- Prepare the comment for this purchase order, which includes a comment about the approvers for this PO.
                string basePOComment = $"Based on Expense Request #{expenseInfo.DocEntry}: {expenseInfo.ParentObject.Purpose}";

                // Approver names come from the request's approval list.
                string approverNameString = LookupApprovalComment(expenseInfo.DocEntry, @"ZEDS_EXPREQUEST");

                string approverComment = $", approved by {approverNameString}";

                // Keeps the comment within 100 characters by shortening the base text and never
                // the approver part. For example, a 90-character base with a 25-character approver
                // part totals 115, so the base is cut to 75 characters and the result is exactly
                // 100.
                string finalComment = basePOComment.Length + approverComment.Length > 100 ? basePOComment.Substring(0, 100 - approverComment.Length) + approverComment : basePOComment + approverComment;

                // -- Assign the comment.
                poExpense.Comments = finalComment;

                // -- Add employee name and reference from the claims table.
                poExpense.NumAtCard = expenseInfo.EmployeeName + selectedLine.RefNum;
                poExpense.U_ZEDS_EmpComments = expenseInfo.ParentObject.EmpComments;
                poExpense.U_ZEDS_ManComments = expenseInfo.ParentObject.ManComments;

                // Reloads the type list for this PO. Replacing the collection first keeps the load
                // from appending duplicate codes.
                expenseTypes = new ExpenseTypeLineCollection();

                this.LoadExpenseTypesFromB1();

                ExpenseTypeLine expenseTypeLine = expenseTypes.Lines.FirstOrDefault(x => x.Code == selectedLine.TypeID);

                // An unknown type code gives an empty name, so the description then starts with "
                // - ".
                string expenseType = expenseTypeLine != null ? expenseTypeLine.Name : string.Empty;

                // The allocation is matched by the line's GUID. Without a match no PO is created.
                IExpenseGLAllocation allocation = allocations.Find(x => x.BaseLineGuid == selectedLine.LineGuid);

                if (allocation != null)
                {
                    // Dimensions 1 to 5 become costing codes 1 to 5 on the PO line, but only when
                    // they are not blank.
                    string costCenterOne = allocation.Dimension1;
                    string costCenterTwo = allocation.Dimension2;
                    string costCenterThree = allocation.Dimension3;
                    string costCenterFour = allocation.Dimension4;
                    string costCenterFive = allocation.Dimension5;
                    string accountNumber = allocation.GLAccountNumber;
                    // When the allocation already names a GL account, that account is used as is
                    // and the segment lookup below is skipped.
                    string naturalAccount = allocation.NaturalAccountNumber;

                    // -- If GL Account not specified on claim, determine account number get based on 
                    // -- the natural account number (Segment 0) and the costing code info. 
                    if (string.IsNullOrWhiteSpace(accountNumber))
                    {
                        // -- Get the costing codes from the allocations.
                        string segment1 = allocation.Segment1;
                        string segment2 = allocation.Segment2;
                        string segment3 = allocation.Segment3;
                        string segment4 = allocation.Segment4;
                        string segment5 = allocation.Segment5;
                        string segment6 = allocation.Segment6;
                        string segment7 = allocation.Segment7;
                        string segment8 = allocation.Segment8;
                        // The lookup below needs all ten values to be equal under ordinal string
                        // comparison, so null and empty text differ, and padded values do not
                        // match trimmed ones.
                        string segment9 = allocation.Segment9;

                        // -- Call the account find method to get account information per natural account, and segment 1 - 9.
                        ExpenseGLAccount account = this._gLAPI.AllAccounts.Find(x =>
                            x.Segment0 == naturalAccount && x.Segment1 == segment1 && x.Segment2 == segment2 &&
                                x.Segment3 == segment3 && x.Segment4 == segment4 && x.Segment5 == segment5 &&
                                    x.Segment6 == segment6 && x.Segment7 == segment7 && x.Segment8 == segment8 && x.Segment9 == segment9);

                        // -- Take account code result.
                        accountNumber = account != null ? account.AccountCode : "";

                        // -- Check if account is null, intform calling service.
                        if (string.IsNullOrWhiteSpace(accountNumber))
                        {
                            // Builds the account text from the natural account and each non-blank
                            // trimmed segment before returning "-1". For example, natural account
                            // 6100 with segment1 blank and segment2 " 20 " gives "6100-20".
                            string message = naturalAccount;

                            if (!string.IsNullOrWhiteSpace(segment1))
                            {
                                message += "-" + segment1.Trim();
                            }

                            if (!string.IsNullOrWhiteSpace(segment2))
                            {
                                message += "-" + segment2.Trim();
                            }

                            if (!string.IsNullOrWhiteSpace(segment3))
                            {
                                message += "-" + segment3.Trim();
                            }

                            if (!string.IsNullOrWhiteSpace(segment4))
                            {
                                message += "-" + segment4.Trim();
                            }

                            if (!string.IsNullOrWhiteSpace(segment5))
                            {
                                message += "-" + segment5.Trim();
                            }

                            if (!string.IsNullOrWhiteSpace(segment6))
                            {
                                message += "-" + segment6.Trim();
                            }

                            if (!string.IsNullOrWhiteSpace(segment7))
                            {
                                message += "-" + segment7.Trim();
                            }

                            if (!string.IsNullOrWhiteSpace(segment8))
                            {
                                message += "-" + segment8.Trim();
                            }

                            if (!string.IsNullOrWhiteSpace(segment9))
                            {
                                message += "-" + segment9.Trim();
                            }

                            // A GL account that cannot be determined stops the PO for this request
                            // line.
                            return "-1";
                        }
                    }

                    PurchaseOrder.Line poLineItem = new PurchaseOrder.Line();

                    // Null dates print as empty text. For example, type "Hotel" and vendor "V100"
                    // with no dates give "Hotel - V100 -  to . ".
                    System.Nullable<DateTime> startDate = null;
                    if (selectedLine.U_StartDate.HasValue) startDate = selectedLine.U_StartDate;

                    System.Nullable<DateTime> endDate = null;
                    if (selectedLine.U_EndDate.HasValue) endDate = selectedLine.U_EndDate;

                    // A DateTime? prints with the current culture's date and time format, which
                    // affects how soon the 100-character cut applies.
                    string itemDesc = expenseType + " - " + selectedLine.VendorCode + " - " + startDate.ToString() + " to " + endDate.ToString() + ". ";
                    
                    //-- if the PO description is too large, truncate it.
                    if(itemDesc.Length > 100)
                    {
                        // Cuts the description at 100 characters, which can fall in the middle of
                        // a date.
                        itemDesc = itemDesc.Substring(0, 100);
                    }
                    
                    //-- assign the PO description.
                    poLineItem.ItemDescription = itemDesc;

                    // Blank dimensions are left unset instead of being given empty text.
                    if (!string.IsNullOrWhiteSpace(costCenterOne))
                    {
                        poLineItem.CostingCode = costCenterOne;
                    }

                    if (!string.IsNullOrWhiteSpace(costCenterTwo))
                    {
                        poLineItem.CostingCode2 = costCenterTwo;
                    }

                    if (!string.IsNullOrWhiteSpace(costCenterThree))
                    {
                        poLineItem.CostingCode3 = costCenterThree;
                    }

                    if (!string.IsNullOrWhiteSpace(costCenterFour))
                    {
                        poLineItem.CostingCode4 = costCenterFour;
                    }

                    if (!string.IsNullOrWhiteSpace(costCenterFive))
                    {
                        poLineItem.CostingCode5 = costCenterFive;
                    }

                    // The line has quantity 1, and its price and line total both equal the line's
                    // Actual amount. For example, 125.50 gives one unit at 125.50.
                    poLineItem.AccountCode = accountNumber;
                    poLineItem.Price = selectedLine.Actual;
                    poLineItem.LineTotal = poLineItem.Price;
                    poLineItem.Quantity = 1;
                    // A missing POTaxCode setting makes ToString throw here. The catch below turns
                    // that into "-1", whereas CreateEmployeePOs logs the problem and uses an empty
                    // code.
                    poLineItem.TaxCode = ConfigurationManager.AppSettings["POTaxCode"].ToString();
                    log.Debug("Tax Code: " + poLineItem.TaxCode);

                    if (!string.IsNullOrWhiteSpace(selectedLine.ProjectCode))
                    {
                        poLineItem.ProjectCode = selectedLine.ProjectCode;
                    }

                    //-- Format the 'paid by' comments.
                    string paidBy = selectedLine.PaidBy;

                    // Replaces the paid-by code with its description from paidByDS column 1. When
                    // several rows match, the last one wins, and an unknown code stays as the raw
                    // code.
                    if (!string.IsNullOrWhiteSpace(selectedLine.PaidBy) && paidByDS != null)
                    {
                        foreach (DataRow dr in paidByDS.Tables[0].Rows)
                        {
                            if (dr.ItemArray[0].ToString() == selectedLine.PaidBy)
                            {
                                paidBy = dr.ItemArray[1].ToString();
                            }
                        }
                    }

                    //-- sanitize the incoming comment information so that it doesn't blow out. 
                    string commentSanitized = selectedLine.Comments;

                    // -- Maximum length allowed, is 200 characters.
                    if (commentSanitized != null && commentSanitized.Length > 200)
                    {
                        // Caps the line comment at 200 characters before " Paid By " and the
                        // paid-by text are added, so the stored value can be longer than 200. A
                        // null comment leaves only the paid-by part.
                        commentSanitized = commentSanitized.Substring(0, 200);
                    }

                    // -- assign with appropriate lengths.
                    poLineItem.U_ZEDS_Comments = commentSanitized + " Paid By " + paidBy;

                    // Bill-back is copied only when the line has a value.
                    if (selectedLine.U_BillBack != null)
                    {
                        poLineItem.U_ZEDS_BillBack = selectedLine.U_BillBack;
                    }

                    poExpense.Lines.Add(poLineItem);

                    log.Debug(string.Format("Creating Vendor PO for Expense Request {0}", expenseInfo.DocEntry));

                    // -- Create the PO.
                    string docEntry = CreateNewB1Object(poExpense);

                    // The parsed number only decides which message is logged. The raw docEntry
                    // text is returned either way.
                    int nextDocEntry = -1;

                    int.TryParse(docEntry, out nextDocEntry);

                    if (nextDocEntry > -1)
                    {
                        log.Info(string.Format("Created Vendor PO {0} for Expense Request {1}", nextDocEntry, expenseInfo.DocEntry));
                    }
                    else
                    {
                        log.Info(string.Format("Failed to create Vendor PO for Expense Request {0}", expenseInfo.DocEntry));
                    }

                    return docEntry;
                }
                else
                {
                    // A request line with no matching allocation is logged and reported as "-1".
                    log.Error(string.Format("GL Account Allocation invalid. Does not exist for line {0} on Expense Request {1}.  This line will not be added to the current PO.", selectedLine.LineId, expenseInfo.ParentObject.DocEntry));
                    return "-1";
                }
            }
            catch (Exception ex)
            {
                // Any exception while building or inserting the PO is logged with the request
                // number and reported as "-1".
                log.Error("Failed to Create Vendor PO for request " + expenseInfo.DocEntry, ex);
                return "-1";
            }
        }

        /// <summary>
        /// Create Employee reimbursement PO and CC for employees.
        /// </summary>
        /// <param name="expenseInfo"></param>
        /// <param name="selectedLines"></param>
        /// <param name="allocations"></param>
        /// <param name="vendorCode"></param>
        /// <param name="Employee"></param>
        /// <param name="transactionID"></param>
        /// <returns></returns>
        public string CreateEmployeePOs(ExpenseContainer<ExpenseClaim> expenseInfo, List<ExpenseClaimLine> selectedLines, List<ExpenseClaimGLAllocation> allocations, string vendorCode, string Employee, string transactionID)
        {
            // Builds one PO for a claim, with one line for each selected claim line that has a GL
            // allocation, numbered 0, 1 and so on in order. Lines without an allocation are
            // skipped, but a line whose GL account cannot be determined aborts the whole PO with
            // "-1". There is no try block here, so exceptions reach RunMessages' catch.
            PurchaseOrder poExpense = new PurchaseOrder();

            poExpense.AccessType = B1ObjectActionType.FullRecord;
            poExpense.CardCode = vendorCode;

            poExpense.DocDate = DateTime.Now;
            poExpense.DocDueDate = DateTime.Now;
            poExpense.Series = expenseInfo.ParentObject.Series ?? "";
            poExpense.Branch = expenseInfo.ParentObject.Branch ?? "";

            string approverNameString = LookupApprovalComment(expenseInfo.DocEntry, @"ZEDS_EXPCLAIM");

            // The approver list is formatted into a fixed sentence. An empty list leaves "approved
            // by ." in the comment.
            string comments = string.Format("Based on zed Expense Portal Claim # {0}, approved by {1}.", expenseInfo.DocEntry.ToString(), approverNameString);

            poExpense.Comments = comments;

            poExpense.TransactionID = transactionID;

            // The claim's purpose becomes the vendor reference, cut to 100 characters. A null
            // purpose stays null.
            string reference = expenseInfo.ParentObject.Purpose;

            if (expenseInfo.ParentObject.Purpose != null && expenseInfo.ParentObject.Purpose.Length > 100)
            {
                reference = expenseInfo.ParentObject.Purpose.Substring(0, 100);
            }

            poExpense.NumAtCard = reference;
            poExpense.U_ZEDS_EmpComments = expenseInfo.ParentObject.EmpComments;
            poExpense.U_ZEDS_ManComments = expenseInfo.ParentObject.ManComments;

            log.Debug("Num Lines: " + selectedLines.Count);

            int i = 0;

            foreach (ExpenseClaimLine currLine in selectedLines)
            {
                log.Debug("Processing next line: " + i);

                // Reloaded for every claim line, each time into a fresh collection, so the lookup
                // never holds duplicate codes.
                expenseTypes = new ExpenseTypeLineCollection();

                this.LoadExpenseTypesFromB1();

                ExpenseTypeLine expenseTypeLine = expenseTypes.Lines.FirstOrDefault(x => x.Code == currLine.TypeID);

                string expenseType = expenseTypeLine != null ? expenseTypeLine.Name : string.Empty;

                IExpenseGLAllocation allocation = allocations.Find(x => x.BaseLineGuid == currLine.LineGuid);

                // Logs the line id and GUID when no allocation matches, which is the case where
                // the line is skipped.
                log.Debug(allocation == null ? "GL Allocation is null for line id: " + currLine.LineId + ", Guid: " + currLine.LineGuid : "GL Allocation is not null.");

                if (allocation != null)
                {
                    string costCenterOne = allocation.Dimension1;
                    string costCenterTwo = allocation.Dimension2;
                    string costCenterThree = allocation.Dimension3;
                    string costCenterFour = allocation.Dimension4;
                    string costCenterFive = allocation.Dimension5;
                    string accountNumber = allocation.GLAccountNumber;
                    string naturalAccount = allocation.NaturalAccountNumber;

                    // -- If GL Account not specified on claim, determine account number get based on 
                    // -- the natural account number (Segment 0) and the costing code info. 
                    if (string.IsNullOrWhiteSpace(accountNumber))
                    {
                        // Split the pieces of the GL allocation up so we can use them in the following linq.
                        string segment1 = allocation.Segment1;
                        string segment2 = allocation.Segment2;
                        string segment3 = allocation.Segment3;
                        string segment4 = allocation.Segment4;
                        string segment5 = allocation.Segment5;
                        string segment6 = allocation.Segment6;
                        string segment7 = allocation.Segment7;
                        string segment8 = allocation.Segment8;
                        string segment9 = allocation.Segment9;

                        // -- Call the account find method to get account information per natural account, and segment 1 - 9.
                        ExpenseGLAccount account = this._gLAPI.AllAccounts.Find(x =>
                            x.Segment0 == naturalAccount && x.Segment1 == segment1 && x.Segment2 == segment2 &&
                                x.Segment3 == segment3 && x.Segment4 == segment4 && x.Segment5 == segment5 &&
                                    x.Segment6 == segment6 && x.Segment7 == segment7 && x.Segment8 == segment8 && x.Segment9 == segment9);

                        // -- Take account code result.
                        accountNumber = account != null ? account.AccountCode : "";

                        // -- Check if account is null, intform calling service.
                        if (string.IsNullOrWhiteSpace(accountNumber))
                        {
                            // Builds the same hyphen-joined account text as the request path and
                            // logs it at Info level before aborting the PO.
                            string message = naturalAccount;

                            if (!string.IsNullOrWhiteSpace(segment1))
                            {
                                message += "-" + segment1.Trim();
                            }

                            if (!string.IsNullOrWhiteSpace(segment2))
                            {
                                message += "-" + segment2.Trim();
                            }

                            if (!string.IsNullOrWhiteSpace(segment3))
                            {
                                message += "-" + segment3.Trim();
                            }

                            if (!string.IsNullOrWhiteSpace(segment4))
                            {
                                message += "-" + segment4.Trim();
                            }

                            if (!string.IsNullOrWhiteSpace(segment5))
                            {
                                message += "-" + segment5.Trim();
                            }

                            if (!string.IsNullOrWhiteSpace(segment6))
                            {
                                message += "-" + segment6.Trim();
                            }

                            if (!string.IsNullOrWhiteSpace(segment7))
                            {
                                message += "-" + segment7.Trim();
                            }

                            if (!string.IsNullOrWhiteSpace(segment8))
                            {
                                message += "-" + segment8.Trim();
                            }

                            if (!string.IsNullOrWhiteSpace(segment9))
                            {
                                message += "-" + segment9.Trim();
                            }

                            log.Info("GL Account Allocation invalid. (" + message + ") does not exist.");

                            // Returning here discards lines already built for this claim, so the
                            // whole group waits until its accounts can be determined.
                            return "-1";
                        }
                    }

                    PurchaseOrder.Line poLineItem = new PurchaseOrder.Line();

                    // Description parts are added only when present. For example, type "Meals",
                    // vendor "Cafe" and a start date only give "Meals - Cafe - <start>.".
                    StringBuilder sb = new StringBuilder();

                    System.Nullable<DateTime> startDate = null;

                    if (currLine.U_StartDate.HasValue) startDate = currLine.U_StartDate;

                    System.Nullable<DateTime> endDate = null;

                    if (currLine.U_EndDate.HasValue) endDate = currLine.U_EndDate;

                    sb.Append(expenseType);

                    if (!string.IsNullOrWhiteSpace(currLine.Vendor))
                    {
                        sb.Append(" - ").Append(currLine.Vendor);
                    }

                    if (startDate.HasValue)
                    {
                        // StringBuilder appends the nullable date through its ToString, so the
                        // current culture decides the format.
                        sb.Append(" - ").Append(startDate);
                    }

                    if (endDate.HasValue)
                    {
                        sb.Append(" to ").Append(endDate).Append(".");
                    }
                    else
                    {
                        sb.Append(".");
                    }

                    string itemDesc = sb.ToString();
                    // Cuts the description at 100 characters.
                    if (itemDesc.Length > 100)
                    {
                        itemDesc = itemDesc.Substring(0, 100);
                    }
                    log.Debug("Assigning item description");
                    poLineItem.ItemDescription = itemDesc;

                    if (!string.IsNullOrWhiteSpace(costCenterOne))
                    {
                        poLineItem.CostingCode = costCenterOne;
                    }

                    if (!string.IsNullOrWhiteSpace(costCenterTwo))
                    {
                        poLineItem.CostingCode2 = costCenterTwo;
                    }

                    if (!string.IsNullOrWhiteSpace(costCenterThree))
                    {
                        poLineItem.CostingCode3 = costCenterThree;
                    }

                    if (!string.IsNullOrWhiteSpace(costCenterFour))
                    {
                        poLineItem.CostingCode4 = costCenterFour;
                    }

                    if (!string.IsNullOrWhiteSpace(costCenterFive))
                    {
                        poLineItem.CostingCode5 = costCenterFive;
                    }
                    log.Debug("Assigning PO details");

                    poLineItem.AccountCode = accountNumber;
                    // The line has quantity 1, and its price and line total both equal the claim
                    // line Amount.
                    poLineItem.Price = currLine.Amount;
                    poLineItem.LineTotal = poLineItem.Price;
                    poLineItem.Quantity = 1;
                    if (!string.IsNullOrWhiteSpace(currLine.ProjectCode))
                    {
                        log.Debug("Project Code was set");
                        poLineItem.ProjectCode = currLine.ProjectCode;
                    }
                    else
                    {
                        log.Debug("Project Code was NOT set");
                    }

                    log.Debug("Setting PO comments");

                    string itemComments = string.Empty;

                    // The claim comment is capped at 100 characters and stored without a paid-by
                    // suffix. A null comment stores empty text.
                    if (currLine.Comments != null)
                    {
                        log.Debug("Comments are not null: \"" + currLine.Comments + "\"");
                        itemComments = currLine.Comments;

                        if (currLine.Comments.Length > 100)
                        {
                            log.Debug("Comments are too long. Truncating to 100 characters.");
                            itemComments = currLine.Comments.Substring(0, 100);
                        }
                    }
                    else
                    {
                        log.Debug("Comments are null");
                    }

                    poLineItem.U_ZEDS_Comments = itemComments;

                    if (currLine.U_BillBack != null)
                    {
                        poLineItem.U_ZEDS_BillBack = currLine.U_BillBack;
                    }

                    string taxCode = string.Empty;

                    // A missing or blank POTaxCode is logged as an error but does not stop the PO.
                    // The line then gets an empty tax code.
                    if (ConfigurationManager.AppSettings["POTaxCode"] == null || string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["POTaxCode"].ToString()))
                    {
                        log.Error("Service Configuration incomplete.  Please add the POTaxCode setting with a valid tax code.");
                    }
                    else
                    {
                        taxCode = ConfigurationManager.AppSettings["POTaxCode"].ToString();
                    }

                    poLineItem.TaxCode = taxCode;
                    log.Debug("Tax Code: " + poLineItem.TaxCode);

                    // LineNum counts only the lines actually added, so skipped lines leave no
                    // gaps. UpdateClaimLines relies on the same numbering.
                    poLineItem.LineNum = i;
                    i += 1;

                    poExpense.Lines.Add(poLineItem);
                }
                else
                {
                    // The claim line is left off the PO, and because UpdateClaimLines uses the
                    // same filter, it is not marked complete.
                    log.Error(string.Format("GL Account Allocation invalid. Does not exist for line {0} on Expense Claim {1}.  This line will not be added to the current PO.", currLine.LineId, expenseInfo.ParentObject.DocEntry));
                }
            }


            log.Debug(string.Format("Creating PO for Expense Claim {0}", expenseInfo.DocEntry));

            // When every line was skipped, the PO is still submitted with no lines, and the insert
            // result decides success.
            string docEntry = CreateNewB1Object(poExpense);

            int nextDocEntry = -1;
            int.TryParse(docEntry, out nextDocEntry);

            // Only the log message depends on this check. The caller decides success from the
            // returned text.
            if (nextDocEntry > -1)
            {
                log.Info(string.Format("Created PO {0} for Expense Claim {1}", nextDocEntry, expenseInfo.DocEntry));
                return docEntry;
            }
            else
            {
                log.Info(string.Format("Failed to create PO for Expense Claim {0}", expenseInfo.DocEntry));
                return docEntry;
            }
        }

        /// <summary>
        /// Marks each given claim line complete with the PO number and a PO line number counting
        /// from 0 in list order. For example, three lines get 0, 1 and 2. The changes stay in
        /// memory until the caller saves the claim.
        /// </summary>
        public void UpdateClaimLines(string poNum, List<ExpenseClaimLine> claimLines)
        {
            int poLineNum = 0;

            foreach (ExpenseClaimLine line in claimLines)
            {
                line.Complete = "Y";
                line.PONumber = poNum;
                line.POLineNumber = poLineNum.ToString();

                poLineNum++;
            }
        }

        /// <summary>
        /// Takes selected attachments, uploads them and adds them to a new Attachment object to be linked to a purchase order.
        /// </summary>
        /// <param name="header">ExpenseRequestHeader</param>
        /// <param name="selectedAttachments">List of ExpenseRequestAttachments</param>
        /// <returns>Attachment DocEntry</returns>
        private string AddRequestAttachments(ExpenseRequest header, List<ExpenseRequestAttachment> selectedAttachments)
        {
            // Returns an empty string when anything throws, and the caller treats that as a failed
            // upload.
            string docEntry = string.Empty;

            try
            {
                // -- This method creates an attachment collection. This only works for 
                // -- the creation of new attachments, not appending attachments to existing.
                Attachment attachment = new Attachment
                {
                    AccessType = B1ObjectActionType.FullRecord
                };

                // Each file is uploaded with its stored name and path, and the returned name minus
                // its extension becomes the line's FileName. For example, an upload returning
                // "receipt.pdf" with FileExt ".pdf" gives FileName "receipt" and FileExtension
                // "pdf".
                foreach (ExpenseRequestAttachment attachLine in selectedAttachments)
                {
                    // -- Create the main attachment object, include path, extension and the attachment itself.
                    Attachment.Line newAttachmentLine = new Attachment.Line
                    {
                        SourcePath = attachDir,
                        FileExtension = attachLine.FileExt.Replace(".", "")
                    };
                    // Replace removes every occurrence of the extension text, not just the suffix.
                    // A file whose upload returns empty text is left out of the attachment
                    // document.
                    log.Debug(string.Format("Attaching {0} from Claim {1}", attachLine.FilePath, header.DocEntry));

                    //-- Via the stream method, we can still use the filename from the linked record.
                    string newName = Utility.UploadAttachment(attachLine.Filename, attachLine.FilePath);

                    // -- Remove the extension, we no longer need it after upload.
                    newAttachmentLine.FileName = newName.Replace(attachLine.FileExt, "");

                    // -- If after upload the file is not empty (string.empty).
                    if (newName != string.Empty)
                    {
                        // -- Then add the new attachment to the Attachment object document.
                        attachment.Lines.Add(newAttachmentLine);
                    }
                }

                // -- Create the new attachment document, take the new Attachment object DocEntry result.
                docEntry = CreateNewB1Object(attachment);

                // An empty ID here means the insert failed, and the caller then marks the line F.
                log.Debug("Attachment document created with ID #" + docEntry);
            }
            catch (Exception ex)
            {
                log.Error("Unable to add attachment. Error:" + ex);
            }

            return docEntry;
        }

        /// <summary>
        /// Follows the same upload and attachment-document steps as AddRequestAttachments. A null
        /// or empty list returns an empty string without creating anything, and the claim flow
        /// treats that as a failed group.
        /// </summary>
        private string AddClaimAttachments(ExpenseClaim header, List<ExpenseClaimAttachment> selectedAttachments)
        {
            string docEntry = string.Empty;

            try
            {
                if (selectedAttachments != null && selectedAttachments.Count() > 0)
                {
                    Attachment attachment = new Attachment
                    {
                        AccessType = B1ObjectActionType.FullRecord
                    };

                    foreach (ExpenseClaimAttachment attachLine in selectedAttachments)
                    {
                        Attachment.Line newAttachmentLine = new Attachment.Line
                        {
                            SourcePath = attachDir,
                            FileExtension = attachLine.FileExt.Replace(".", "")
                        };

                        // Uploads the file under its stored name. The name returned by the upload
                        // is what the attachment line refers to.
                        string newName = Utility.UploadAttachment(attachLine.Filename, attachLine.FilePath);

                        // -- Remove the extension, we no longer need it after upload.
                        newAttachmentLine.FileName = newName.Replace(attachLine.FileExt, "");

                        // A file whose upload returns empty text is skipped. If every file is
                        // skipped, the attachment document is still submitted with no lines.
                        if (newName != string.Empty)
                        {
                            attachment.Lines.Add(newAttachmentLine);
                        }
                    }

                    // The returned DocEntry text is empty when the insert status is ERROR.
                    docEntry = CreateNewB1Object(attachment);

                    log.Debug("Attachment document created with ID #" + docEntry);
                }
            }
            catch (Exception ex)
            {
                log.Error("Unable to add attachment. Error:" + ex);
            }

            return docEntry;
        }

        /// <summary>
        /// Runs the service from a console. It calls OnStart, blocks on Console.Read until input
        /// arrives, and then calls OnStop, which clears the loop flag and joins the worker.
        /// </summary>
        public void RunConsole(string[] args)
        {
            OnStart(args);
            Console.WriteLine("Service running... Press any key to stop");
            Console.Read();
            OnStop();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container only on an explicit dispose, then lets ServiceBase
            // release its own resources.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the component container and sets the name the service reports to the service
        /// control manager.
        /// </summary>
        private void InitializeComponent()
        {
            // 
            // ExpensePortalService
            // 
            components = new System.ComponentModel.Container();

            ServiceName = "B1IntegrationService";
        }
    }
}
