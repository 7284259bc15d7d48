/*
 * Sends a credit card CSV to the loader registered under its template name, then writes the import
 * header and its good lines to B1 in one UDT batch. Loaders must be assigned before any load call,
 * because each load first checks that the dictionary is non-null and non-empty. Parsing happens
 * inside the chosen loader, and saving needs only the ImportResults that the loader returns.
 */
using B1WebClientAPI.DAL;
using B1WebClientAPI.DOL;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace B1ExpensePortal.BLL.CCImport
{
    public class CreditCardImporter
    {
        private UnitOfWork uow;
        public Dictionary<string, ICreditCardLoader> _loaders;

        /// <summary>
        /// Returns the registered template names sorted by name, or null when no loader dictionary
        /// has been set.
        /// </summary>
        public string[] SupportedFileTemplates
        {
            get
            {
                if (_loaders == null)
                    return null;
                return _loaders.Keys.OrderBy(n => n).ToArray();
            }
        }

        public Dictionary<string, ICreditCardLoader> Loaders
        {
            get { return _loaders; }
            set { _loaders = value; }
        }

        public ImportResults LoadCSVFromString(string fileName, string fileTemplateName, int employeeId, bool isAdminImport, string csvContent)
        {
            CheckIfInitialized();

            // Wraps the string in a reader so that in-memory content takes the same path as a
            // stream.
            TextReader reader = new StringReader(csvContent);
            return LoadCSVFromReader(fileName, fileTemplateName, employeeId, isAdminImport, reader);
        }

        public ImportResults LoadCSVFromReader(string fileName, string fileTemplateName, int employeeId, bool isAdminImport, TextReader reader)
        {
            CheckIfInitialized();

            // An unknown template name throws CreditCardImportException instead of returning empty
            // results.
            if (!Loaders.ContainsKey(fileTemplateName))
                throw new CreditCardImportException(string.Format("A CreditCardLoader for file type {0} is not available.", fileTemplateName));
            return Loaders[fileTemplateName].Load(fileName, fileTemplateName, employeeId, isAdminImport, reader);
        }

        public int SaveResultLinesToB1(ImportResults results, bool useEmployeeIdMatchColumn = false)
        {
            // Each save builds its own UnitOfWork to send the batch.
            UnitOfWork uow = new UnitOfWork();

            UDTBatch batch = new UDTBatch();
            // The import header is registered before its lines, and only lines with status Ok join
            // it, so skipped and failed lines are never written.
            batch.RegisterInsert(results.CCImportData);
            foreach (LineResult ln in results.Lines.Where(n => n.Status == LineImportStatusEnum.Ok))
            {
                batch.RegisterInsert(ln.CCLineData);
            }
            uow.SendUDTBatch(batch);
            // Returns the count reported by the results object, not a count taken from the batch.
            return results.NumberOfLinesImportable;
        }

        private void CheckIfInitialized()
        {
            // Guards every load, so a missing or empty loader set fails with this message rather
            // than with a null reference on the lookup.
            if (Loaders == null || Loaders.Count == 0)
                throw new CreditCardImportException("You attempted to use a CreditCardImport object that doesn't have any CreditCardLoaders.  This CreditCardImport " +
                                                    "object may not have been properly initialized.");
        }
    }

    public class CreditCardImportException : Exception
    {
        public CreditCardImportException() 
            : base() { }

        public CreditCardImportException(string message) 
            : base(message) { }

        public CreditCardImportException(string message, Exception innerException) 
            : base(message, innerException) { }

        public CreditCardImportException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) 
            : base(info, context) { }
    }
}
