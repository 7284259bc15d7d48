/*
 * Reads workflow messages that are already stored in a database folder, not in files.
 * InitializeMessageSource looks up the folder named by SourceFolder through
 * WorkFlow.Master.Service, and it has to run before ValidateMessageSource and GetMessages because
 * both of them use that folder. GetMessages queries the folder's messages, optionally filtered by
 * B1ObjectType, cuts the list to BatchSize and parses each MessageXML into MessageContainer. It
 * returns them in the instance's single response object, with status OK, or Error if any step
 * throws.
 */
using System;
using System.Collections.Generic;
using B1WebAPI.WorkFlow.DAL.Entity;
using System.Xml.Serialization;
using System.Xml.Linq;
using System.Linq;

namespace B1WebAPI.WorkFlow.DAL.MessageSources
{
    public class Message : MessageSource
    {
        /// <summary>
        /// Set only by InitializeMessageSource; it is null before that call or when no folder has
        /// that name.
        /// </summary>
        protected WorkFlowFolder sourceFolder;
        [XmlAttribute]
        public string B1ObjectType { get; set; }
        [XmlAttribute]
        public string SourceFolder { get; set; }
        private List<WorkFlowMessage> messages;
        /// <summary>
        /// Created once per instance and returned by every GetMessages call, so Status is
        /// overwritten each time, while each failure appends another Error and StackTrace element.
        /// </summary>
        private WorkFlowResponse workResponse = new WorkFlowResponse();


        public override WorkFlowResponse GetMessages(string workFlowBatchID)
        {
            try
            {
                //Get messages in specified source folder
                if (!String.IsNullOrWhiteSpace(B1ObjectType))
                {
                    // A blank or whitespace B1ObjectType takes every message in the folder;
                    // otherwise both the folder id and the type must match.
                    messages = WorkFlow.Master.Service.FindWorkFlowMessages(x => x.WorkFlowFolder.Id == sourceFolder.Id && x.B1ObjectType == B1ObjectType).ToList();
                }
                else
                {
                    messages = WorkFlow.Master.Service.FindWorkFlowMessages(x => x.WorkFlowFolder.Id == sourceFolder.Id).ToList();
                }

                // A BatchSize of zero or less means no limit; for example, BatchSize 10 with 25
                // matching messages keeps the first 10.
                if (BatchSize > 0)
                {
                    log.Debug("Batchsize of " + BatchSize + " limit used.");
                    messages = messages.Take(BatchSize).ToList();
                }

                foreach (WorkFlowMessage message in messages)
                {
                    // Messages with empty XML keep their MessageContainer unchanged; malformed XML
                    // throws, and the whole call ends with Error status.
                    if (!string.IsNullOrWhiteSpace(message.MessageXML))
                        message.MessageContainer = XElement.Parse(message.MessageXML);
                }

                workResponse.SourceMessages = messages;
                workResponse.ResponseStatus = WorkFlowResponseStatus.OK;

                log.Debug(workResponse.ToString());
            }
            catch (Exception ex)
            {
                // Exceptions do not propagate: the caller sees them only through Status, Error and
                // StackTrace in the returned response.
                workResponse.ResponseStatus = WorkFlowResponseStatus.Error;
                workResponse.ErrorMessage = ex.Message;
                workResponse.StackTrace = ex.StackTrace;
            }

            return workResponse;
        }

        public override void InitializeMessageSource()
        {
            sourceFolder = WorkFlow.Master.Service.FindWorkFlowFolderByName(SourceFolder);
            base.InitializeMessageSource();
        }

        public override bool ValidateMessageSource()
        {
            //Returns true if source folder, success folder and failure folders are not null (meaning they were found on the database)
            //Otherwise an error is logged for each folder that was not found. 
            bool isValid = true;

            // All three checks run, so each missing folder is logged separately before false is
            // returned.
            if (sourceFolder == null)
            {
                isValid = false;
                log.Error("Source Folder " + SourceFolder + " not found! Processing cannot continue.");
            }
            if (SuccessfulFolder == null)
            {
                isValid = false;
                log.Error("Success Folder " + SuccessFolder + " not found! Processing cannot continue.");
            }
            if (FailureFolder == null)
            {
                isValid = false;
                log.Error("Default Fail Folder " + DefaultFailFolder + " not found! Processing cannot continue.");
            }

            return isValid;
        }

        public override void DebugMessageSourceTrace(WorkFlowResponse resp, string batchID)
        {
            // Logs this instance's stored response, not the resp argument passed in.
            log.Debug("Base Message Source - Response: " + workResponse.ToString());
            log.Debug("Base Message Source - batch ID: " + batchID);
        }

        public override void ErrorMessageSourceTrace(WorkFlowResponse resp, Exception traceEx, string batchID)
        {
            log.Error(traceEx);
            log.Debug("Base Message Source - batch ID: " + batchID);
        }
    }
}
