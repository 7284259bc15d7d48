/*
 * Runs one unit-of-work task against a user-defined object through the SAPbobsCOM company service.
 * The task's raw XML, with its UDO wrapper removed, is loaded into a GeneralData and then either
 * updated or added. An insert first asks the transaction context's query runner for the object's
 * kind, which decides whether the new key is read as the Code string or the DocEntry number. Both
 * paths record failure on the runner before rethrowing, release every COM object they obtained,
 * and mark success only after finishing. The new key is stored on the task so GetResult can report
 * it.
 */
using System;
using System.Collections.Specialized;
using System.Reflection;
using System.Runtime.InteropServices;
using B1ServerEnabler.Utils;
using B1ServerEnabler.Utils.DTO.UOW;
using SAPbobsCOM;

using log4net;

namespace B1ServerEnabler.UOW
{
    internal class UDOTaskRunner : UOWTaskRunner
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private const string SQL_LOOKUP_UDO_TYPE = "SELECT [TYPE] FROM [OUDO] WHERE Code = @UdoName";
        private const string PARAM_UDONAME = "UdoName";

        public UDOTaskRunner(UOWTask task)
        {
            Task = task;
        }

        /// <summary>
        /// Removes every literal &lt;UDO&gt; and &lt;/UDO&gt; tag from the raw XML so
        /// GetDataInterfaceFromXMLString gets the bare object element; for example
        /// "&lt;UDO&gt;&lt;Item/&gt;&lt;/UDO&gt;" becomes "&lt;Item/&gt;". Only those exact tag
        /// spellings are removed, and a null or empty Rawxml yields an empty string rather than
        /// null.
        /// </summary>
        public string UDOXml
        {
            get
            {
                if (!string.IsNullOrEmpty(Task.Rawxml))
                {
                    return Task.Rawxml.Replace("<UDO>", string.Empty).Replace("</UDO>", string.Empty);
                }
                return string.Empty;
            }
        }
        public override void PerformUpdate(TransactionContext transMan)
        {
            log.Debug("Starting UDOTaskRunner.PerformUpdate");
            GeneralService GeneralService = null;
            GeneralData GeneralData = null;
            CompanyService _mainCompanyService = null;

            try
            {
                // Each call gets fresh COM wrappers from the context's company, and all of them
                // are released in the finally block whatever the outcome.
                _mainCompanyService = transMan.B1Company.GetCompanyService();
                log.DebugFormat("Getting General Service for {0} UDO type.", Task.B1ObjectTypeName);
                // B1ObjectTypeName chooses which object's general service is used; the same name
                // also feeds the logging and GetResult's TaskClass.
                GeneralService = _mainCompanyService.GetGeneralService(Task.B1ObjectTypeName);

                log.Debug("Loading UDOXml into Service");
                GeneralData = GeneralService.GetDataInterfaceFromXMLString(UDOXml);

                log.Debug("Performing update on Service");
                GeneralService.Update(GeneralData);
            }
            catch (Exception pEx)
            {
                // Failure is recorded on the runner before the rethrow, so a caller that catches
                // the exception can still read Status and TaskException.
                log.Error("Failed to Update UDO due to an exception", pEx);
                Status = UOWStatusEnum.Failed;
                TaskException = pEx;
                throw pEx;
            }
            finally
            {
                // Each wrapper is released only if it was obtained, because an exception can
                // happen before any of them is assigned; nulling the locals keeps the released
                // objects from being used again.
                if (GeneralService != null) Marshal.ReleaseComObject(GeneralService);
                GeneralService = null;
                if (GeneralData != null) Marshal.ReleaseComObject(GeneralData);
                GeneralData = null;
                if (_mainCompanyService != null) Marshal.ReleaseComObject(_mainCompanyService);
                _mainCompanyService = null;

            }

            // Reached only when no exception was thrown, because the catch always rethrows.
            Status = UOWStatusEnum.Successful;
            log.Debug("UDO update successful");
        }

        public override string PerformInsert(TransactionContext transMan)
        {
            log.Debug("Starting UDOTaskRunner.PerformInsert");

            // The UDO kind is resolved before any COM object is created; below, it decides which
            // property of the returned parameters holds the new key.
            var UdoType = GetUDOType(transMan);

            string ResultKey = null;
            GeneralService GeneralService = null;
            GeneralData GeneralData = null;
            CompanyService _mainCompanyService = null;
            GeneralDataParams GeneralDataParams = null;

            try
            {
                _mainCompanyService = transMan.B1Company.GetCompanyService();
                log.DebugFormat("Getting General Service for {0} UDO type.", Task.B1ObjectTypeName);
                GeneralService = _mainCompanyService.GetGeneralService(Task.B1ObjectTypeName);

                log.Debug("Loading UDOXml into Service");
                GeneralData = GeneralService.GetDataInterfaceFromXMLString(UDOXml);

                log.Debug("Performing Add on Service");
                // Add returns a GeneralDataParams holding the generated key fields; it is also a
                // COM object and is released in the finally block.
                GeneralDataParams = GeneralService.Add(GeneralData);

                // GetUDOType returns only these two values, so one case always runs: master data
                // yields its Code string unchanged, and a document yields its integer DocEntry as
                // text, e.g. 42 becomes "42".
                switch (UdoType)
                {
                    case UDOTypeEnum.User_Object_MD:
                        ResultKey = (string)GeneralDataParams.GetProperty("Code");
                        log.DebugFormat("Saved new MasterData UDO with a key of {0}", ResultKey);
                        break;
                    case UDOTypeEnum.User_Object_Doc:
                        ResultKey = ((int)GeneralDataParams.GetProperty("DocEntry")).ToString();
                        log.DebugFormat("Saved new Document UDO with a key of {0}", ResultKey);
                        break;
                }

            }
            catch (Exception pEx)
            {
                log.Error("Failed to Add UDO due to an exception", pEx);
                Status = UOWStatusEnum.Failed;
                TaskException = pEx;
                throw pEx;
            }
            finally
            {
                if (GeneralService != null) Marshal.ReleaseComObject(GeneralService);
                GeneralService = null;
                if (GeneralData != null) Marshal.ReleaseComObject(GeneralData);
                GeneralData = null;
                if (_mainCompanyService != null) Marshal.ReleaseComObject(_mainCompanyService);
                _mainCompanyService = null;
                if (GeneralDataParams != null) Marshal.ReleaseComObject(GeneralDataParams);
                GeneralDataParams = null;
            }

            // Storing the key on the task is what lets GetResult report it.
            Task.Key = ResultKey;
            Status = UOWStatusEnum.Successful;
            log.DebugFormat("UDO update of type {0} was successful with key of {1}", Task.B1ObjectTypeName, ResultKey);
            return ResultKey;
        }

        /// <summary>
        /// Builds the report from the task and the runner's current Status; TaskType is always
        /// UserObject here.
        /// </summary>
        public override UOWTaskResult GetResult()
        {
            return new UOWTaskResult()
            {
                Action = Action,
                TaskClass = Task.B1ObjectTypeName,
                TaskType = UOWTaskTypeEnum.UserObject,
                Key = Task.Key,
                Status = Status
            };
        }

        /// <summary>
        /// Passes the object name to the query runner under the UdoName key and maps the returned
        /// value onto the two UDO kinds.
        /// </summary>
        private UDOTypeEnum GetUDOType(TransactionContext transMan) {
            log.Debug("Determining UDO Type");
            UDOTypeEnum RetVal;
            var Params = new NameValueCollection();
            Params.Add(PARAM_UDONAME, Task.B1ObjectTypeName);

            var LookupResult = transMan.QueryRunner.GetUdoType(Params);

            // Only a result equal to the string "3" selects the document kind; any other value,
            // including null, falls back to master data.
            RetVal = ("3".Equals(LookupResult)) ? UDOTypeEnum.User_Object_Doc : UDOTypeEnum.User_Object_MD;

            log.DebugFormat("Determine the UDO Type as {0}", RetVal);
            return RetVal;
        }

    }
}
