/*
 * Injects a code block into the SBO_SP_PostTransactionNotice stored procedure while keeping
 * existing changes. The constructor loads the bundled reference text and the database definition
 * as lists of lines with whitespace-insensitive MD5 hashes. DoMerge finds the marker line and the
 * first line that differs from the reference, inserts the block produced by GenerateZedCode, and
 * hands the full text to InstallStoredProcedure. Subclasses supply the SQL dialect, the database
 * reading and the installation. Each instance is meant for one DoMerge call, because merging
 * inserts into NewLines.
 */
namespace welnoTra.ServerManager.TransactionMerger
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text.RegularExpressions;

    using log4net;

    public abstract class TransactionMerger
    {
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Lines of the bundled reference procedure.
        /// </summary>
        private List<Line> OldLines;

        /// <summary>
        /// Lines of the procedure read from the database; the generated block is inserted into this
        /// list.
        /// </summary>
        private List<Line> NewLines;

        private string StartingLine;

        private string OriginalProcedure;

        private string ProcedureFromDb;

        /// <summary>
        /// -1 means not yet computed. Because "no difference" is also -1, the value is recomputed
        /// on each read in that case.
        /// </summary>
        private int firstModification = -1;

        protected TransactionMerger(string originalProcedure, string connectionString, string startingLine)
        {
            this.OldLines = new List<Line>();
            this.NewLines = new List<Line>();
            this.OriginalProcedure = originalProcedure;
            // ConnectionString must be assigned before populateLists, because the subclasses'
            // GetProcedureFromDatabase reads it during construction.
            this.ConnectionString = connectionString;
            this.StartingLine = startingLine;
            this.populateLists();
        }

        protected string ConnectionString { get; private set; }

        private int FirstModification
        {
            get
            {
                if (this.firstModification == -1)
                {
                    this.firstModification = this.GetFirstModifiedLine();
                }

                return this.firstModification;
            }
        }

        protected abstract string GenerateZedCode();

        protected abstract string GetProcedureFromDatabase();

        protected abstract bool InstallStoredProcedure(string procedureString);

        /// <summary>
        /// Returns the index of the first database line equal to the argument ignoring case, or -1.
        /// Whitespace is not trimmed.
        /// </summary>
        private int indexOfLine(string line)
        {
            for (int i = 0; i < this.NewLines.Count; i++)
            {
                if (this.NewLines[i].Value.ToLower() == line.ToLower())
                {
                    return i;
                }
            }

            return -1;
        }

        private void populateLists()
        {
            StringReader reader = new StringReader(this.OriginalProcedure);
            this.PopulateLineList(reader, this.OldLines);

            try
            {
                this.ProcedureFromDb = this.GetProcedureFromDatabase();
                StringReader sqlReader = new StringReader(this.ProcedureFromDb);
                this.PopulateLineList(sqlReader, this.NewLines);
            }
            catch (TransactionMergerException ex)
            {
                log.Error("Procedure not found", ex);
                // Wrapped in a plain Exception, so a missing procedure surfaces from the
                // constructor and from the factory.
                throw new Exception("Procedure SBO_SP_PostTransactionNotice not found", ex);
            }
        }

        private void PopulateLineList(TextReader reader, List<Line> lineList)
        {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                // The hash is taken of the line with all whitespace removed, so re-indented lines
                // still compare equal.
                string md5Value = new Md5er { Input = Regex.Replace(line, @"\s+", "") }.ComputeMd5();
                Line current = new Line();
                current.Value = line;
                current.HashValue = md5Value;
                lineList.Add(current);
            }

            reader.Dispose();
            reader.Close();
        }

        public void DoMerge()
        {
            log.Debug("Transaction Merge Starting...");

            int mergePoint = this.indexOfLine(this.StartingLine);
            int firstModification = this.FirstModification;

            string mergedString = "";
            // A negative value means the database procedure matches the reference on every
            // compared line, so the block goes straight after the marker.
            if (firstModification < 0)
            {
                mergedString = this.GetMergedString(mergePoint, this.GenerateZedCode());
            }
            else
            {
                // An existing "--zed start" block stops the merge rather than adding a second
                // copy.
                if (this.HasZedCode())
                {
                    log.Warn("zedCode already exists in stored procedure sbo_sp_PostTransactionNotice");
                    throw new TransactionMergerException(@"The stored procedure SBO_SP_PostTransactionNotice already contains entries from welnoTra. Please manually update the procedure and apply your changes between the '--zed' comments blocks.");
                }

                // Merging is attempted only when the marker was found before the first changed
                // line. As a trace, with the marker at index 5 the unchanged case inserts at index
                // 6, while this branch passes 6 and inserts at index 7.
                if (mergePoint > 0 && mergePoint < firstModification)
                {
                    mergedString = this.GetMergedString(mergePoint + 1, this.GenerateZedCode());
                }
            }

            // An empty merged string means neither branch produced a merge. Both that case and a
            // failed install log the first differing line of each list and throw.
            if (string.IsNullOrEmpty(mergedString) || !this.InstallStoredProcedure(mergedString))
            {
                string oldValue = "n/a";
                string newValue = "n/a";
                if (firstModification >= 0 && this.OldLines.Count > firstModification)
                {
                    oldValue = this.OldLines[firstModification].Value;
                }
                if (firstModification >= 0 && this.NewLines.Count > firstModification)
                {
                    newValue = this.NewLines[firstModification].Value;
                }
                log.Error(string.Format("Unable to merge procedure, manual intervention required. First modification is at line {0} the old value is '{1}' and the new value is '{2}'.", firstModification, oldValue, newValue));
                throw new TransactionMergerException("Unable to merge zed code into Transaction, please review the procedure 'SBO_SP_PostTransactionNotice' and manually merge.");
            }

            log.Debug("Transaction Merge Finished");
        }

        /// <summary>
        /// Inserts the block as a single Line, with no hash, after index mergeAtLine, then joins
        /// all lines with "\n", including a trailing one.
        /// </summary>
        private string GetMergedString(int mergeAtLine, string stringToMerge)
        {
            Line zedLine = new Line();

            zedLine.Value = stringToMerge;
            if (this.NewLines.Count() > mergeAtLine + 1)
            {
                this.NewLines.Insert(mergeAtLine + 1, zedLine);
            }
            else if (this.NewLines.Count < mergeAtLine + 1)
            {
                this.NewLines.Add(zedLine);
            }

            string mergedString = "";
            this.NewLines.ForEach(x => mergedString = mergedString + x.Value + "\n");

            return mergedString;
        }

        /// <summary>
        /// Compares lines pairwise by hash, and index 0 is never reported.
        /// </summary>
        private int GetFirstModifiedLine()
        {
            int firstModiiedLine = -1;

            try
            {
                for (int i = 0; i < this.OldLines.Count(); i++)
                {
                    // If the database procedure has fewer lines than the reference, indexing
                    // NewLines throws and -1 is returned, the same as "no difference". Database
                    // lines beyond the reference length are not examined.
                    if (!this.OldLines[i].compareHashValue(this.NewLines[i]) && (i > 0))
                    {
                        firstModiiedLine = i;
                        break;
                    }
                }

                return firstModiiedLine;
            }
            catch (ArgumentOutOfRangeException)
            {
                return -1;
            }
        }

        /// <summary>
        /// A case-insensitive search for the start marker that GenerateZedCode writes, with its
        /// exact spacing.
        /// </summary>
        private bool HasZedCode()
        {
            foreach (Line current in this.NewLines)
            {
                if (current.Value.ToLower().Contains("--zed start"))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
