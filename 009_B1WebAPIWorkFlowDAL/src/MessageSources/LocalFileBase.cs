/*
 * Collects message text from files on local disk. GetSourceMsgs reads every file in InputFolder as
 * UTF-8 text and then moves it into OutputFolder, adding a numbered suffix when the name is
 * already taken there. A file's text is kept only if its move succeeds. GetMessages passes the
 * batch id on to ProcessFileContents in the base class. ValidateMessageSource reports whether both
 * folders exist, and the two trace hooks do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using B1WebAPI.WorkFlow.DAL.Entity;
using System.IO;

namespace B1WebAPI.WorkFlow.DAL.MessageSources
{
    public abstract class LocalFileBase : InputBase
    {
        protected override List<string> GetSourceMsgs()
        {
            List<string> oInputs = new List<string>();

            // If either folder is missing, the result is an empty list and the message is logged
            // only at debug level, while ValidateMessageSource logs the same case as an error.
            if (!Directory.Exists(InputFolder))
            {
                log.Debug(string.Format("Input Location is not valid: {0}", InputFolder));
                return oInputs;
            }
            if (!Directory.Exists(OutputFolder))
            {
                log.Debug(string.Format("Output Location is not valid: {0}", OutputFolder));
                return oInputs;
            }

            log.Debug(string.Format("Processing Local Files from {0} to {1}", InputFolder, OutputFolder));
            // GetFiles lists only the files directly in the folder, not those in subfolders.
            List<FileInfo> inputs = new DirectoryInfo(InputFolder).GetFiles().ToList();

            inputs.ForEach(f =>
            {
                log.Debug(string.Format("Reading File {0}", f.FullName));
                byte[] data;
                using (FileStream fs = f.OpenRead())
                {
                    // The whole file is read into one buffer sized from its length and decoded as
                    // UTF-8, so each file gives exactly one list entry.
                    data = new byte[f.Length];
                    fs.Read(data, 0, data.Length);
                    oInputs.Add(Encoding.UTF8.GetString(data));
                }

                string newName = OutputFolder + "\\" + f.Name;
                int count = 1;
                string fileName = Path.GetFileNameWithoutExtension(f.FullName);

                // For example, if report.csv already exists in OutputFolder, the names "report
                // (1).csv", "report (2).csv" and so on are tried until one is free.
                while (File.Exists(newName))
                {
                    newName = string.Format("{0}\\{1} ({2}){3}", OutputFolder, fileName, count, f.Extension);
                    count++;
                }

                // The move happens after the content is added; if the move fails, that file's text
                // is taken back out of the list and the file stays in the input folder for the next pass.
                try
                {
                    f.MoveTo(newName);
                }
                catch (Exception ex)
                {
                    // The last entry is always this file's text, because each file adds exactly
                    // one entry just before its move.
                    oInputs.RemoveAt(oInputs.Count - 1);
                    log.Error(string.Format("Could not move File {0} to {1}: {2}", f.FullName, newName, ex.Message));
                }
            });

            return oInputs;
        }

        public override bool ValidateMessageSource()
        {
            bool isValid = true;

            // The starting true is overwritten here, and the output check still runs afterwards,
            // so a missing folder of either kind gets its own error line.
            isValid = Directory.Exists(InputFolder);
            if (!isValid) log.Error(string.Format("Input folder {0} does not exist. Cannot process {1}", InputFolder, Name));

            if (!(Directory.Exists(OutputFolder)))
            {
                log.Error(string.Format("Ouput folder {0} does not exist. Cannot process {1}", OutputFolder, Name));
                isValid = false;
            }

            return isValid;
        }

        public override WorkFlowResponse GetMessages(string workFlowBatchID)
        {
            log.Debug("Processing Local File");
            return ProcessFileContents(workFlowBatchID);
        }

        public override void DebugMessageSourceTrace(WorkFlowResponse message, string batchID)
        {
        }

        public override void ErrorMessageSourceTrace(WorkFlowResponse message, Exception traceEx, string batchID)
        {
        }
    }
}
