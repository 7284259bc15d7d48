/*
 * Issues sequential keys for user-defined tables from one sequencer table that stores, per table
 * name, the last number issued. GetNextNo strips "@" from the name and creates the sequencer row
 * on first use, then calls itself again. It takes the stored value plus one and skips forward past
 * any number whose formatted key already exists in the target table. Finally it stores the result
 * and returns it, and GetNextKey formats that number as a key. Every lookup opens a fresh
 * RecordSetReader on dorneNoMenuOption.oThisCompany, and each private step wraps failures in an
 * exception with its own message.
 */
using SAPbobsCOM;
using System;
using System.Configuration;
using melriNex.Objects;

namespace melriNex.Helpers
{
    public class SequenceHelper
    {
        #region Members

        /// <summary>
        /// Sequencer column holding the last number issued for a table.
        /// </summary>
        private const string UDF_SEQ_NEXT_KEY = "U_zed_NextKeyVal";
        /// <summary>
        /// Sequencer column holding the table name, without "@", that identifies the row.
        /// </summary>
        private const string UDF_UDT_TABLENAME = "U_zed_UDTTableName";
        /// <summary>
        /// Resolved through UDTComplianceHelper on every access, so the sequencer table name is not
        /// cached.
        /// </summary>
        private static string UDT_Z_UDT_SEQUENCER { get { return UDTComplianceHelper.GetUDTPrefix("Z_UDT_SEQUENCER"); } }
        /// <summary>
        /// Read from the app settings on every use; a missing or empty setting means keys carry no
        /// prefix.
        /// </summary>
        private static string SequencePrefix { get { return ConfigurationManager.AppSettings["SequencePrefix"]; } }

        #endregion

        #region public methods

        /// <summary>
        /// Get the next sequential number for a given UDT table
        /// </summary>
        /// <param name="udtName">The UDT table name (for example Z_UDT_NAME).</param>
        /// <returns></returns>
        public static string GetNextKey(string udtName)
        {
            // A key is an 8-digit zero-padded number with the optional SequencePrefix setting in
            // front, e.g. 42 with prefix "SO" gives "SO00000042". When GetNextNo fails it returns
            // -1, and no key is issued; an exception is thrown instead.
            return GenerateNextKey(udtName);
        }

        private static bool SequenceKeyIsUnique(string udtName, string key, string seqCode)
        {
            try
            {
                using (RecordSetReader recordset = new RecordSetReader(dorneNoMenuOption.oThisCompany))
                {
                    // The "@" removed by GetNextNo is added back here so the query runs against
                    // the user table itself. Both the key and the bare number are passed, and any
                    // returned row means the candidate is taken.
                    Recordset rs = recordset.GetRecordSet(string.Format(QueryHelper.GetGenericResourceQuery("SequenceHelper_ValidateSequenceUnique"), $"@{udtName}", key.ReplaceSingleQuotesForQuery(), seqCode));
                    return rs.RecordCount == 0;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error updating table record", ex);
            }
        }

        private static string GenerateNextKey(string udtName)
        {
            // -1 is GetNextNo's failure value, and GetNextNo has already reported the error by
            // then.
            int nextNo = GetNextNo(udtName);
            if (nextNo == -1)
                throw new InvalidOperationException("Unable to retrieve next key for table " + udtName);
            string val = nextNo.ToString();

            // PadLeft only pads, so a number longer than 8 digits is kept whole; for example,
            // 123456789 stays 9 digits.
            val = val.PadLeft(8, '0');
            val = string.IsNullOrEmpty(SequencePrefix) ? val : SequencePrefix + val;



            return val;
        }

        public static int GetNextNo(string udtName)
        {
            try
            {
                // Every step below works with the bare name, so "@Z_UDT_X" and "Z_UDT_X" share one
                // sequencer row.
                udtName = udtName.Replace("@", string.Empty);

                if (!TableRecordExists(udtName))
                {
                    // The recursive call then finds the new row and continues along the normal
                    // path.
                    CreateTableRecord(udtName);

                    // Now that the record exists, try again
                    return GetNextNo(udtName);
                }

                // Get the next sequence, increment it in the relevant sequence for the udt, return it.
                int newSequence = GetUniqueSequenceNumber(udtName);
                UpdateTableRecord(udtName, newSequence);
                return newSequence;
            }
            catch (Exception ex)
            {
                // Any exception from the steps above is reported here and turned into -1, so
                // callers of this public method must check for it.
                dorneNoMenuOption.HandleException("Unable to retrieve next key from sequencer table [@Z_UDT_SEQUENCER]", ex);
                return -1;
            }
        }

        private static int GetUniqueSequenceNumber(string UDTName)
        {
            // Starts one past the stored value and tests each candidate key against the target
            // table. Example: stored 41 with no prefix gives "00000042"; if that is taken,
            // "00000043" is tried, and so on. Once 101 single steps have all hit taken keys, the
            // next step adds 1001 and the counter restarts.
            int safetyCount = 0;
            int currSeq = GetCurrentSequence(UDTName) + 1;
            string currKey = currSeq.ToString().PadLeft(8, '0');
            // Keys are built the same way as in GenerateNextKey, so the check tests exactly the
            // key that will be issued.
            currKey = string.IsNullOrEmpty(SequencePrefix) ? currKey : SequencePrefix + currKey;

            while (!SequenceKeyIsUnique(UDTName, currKey, currSeq.ToString()))
            {
                if (safetyCount > 100)
                {
                    currSeq += 1000; // incrementing by a big number
                    safetyCount = 0;
                }

                currSeq += 1;
                currKey = currSeq.ToString().PadLeft(8, '0');
                currKey = string.IsNullOrEmpty(SequencePrefix) ? currKey : SequencePrefix + currKey;
                safetyCount += 1;
            }

            return currSeq;
        }

        private static int GetCurrentSequence(string udtName)
        {
            try
            {
                using (RecordSetReader recordset = new RecordSetReader(dorneNoMenuOption.oThisCompany))
                {
                    Recordset rs = recordset.GetRecordSet(string.Format(QueryHelper.GetGenericResourceQuery("SequenceHelper_GetCurrentSequence"), UDF_SEQ_NEXT_KEY, UDT_Z_UDT_SEQUENCER, UDF_UDT_TABLENAME, udtName.ReplaceSingleQuotesForQuery()));
                    // A missing sequencer row reads as 0; otherwise the stored value is cast to
                    // int.
                    return rs.EoF ? 0 : (int)rs.Fields.Item(UDF_SEQ_NEXT_KEY).Value;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error retrieving current sequence", ex);
            }
        }

        private static void UpdateTableRecord(string udtName, int seqCode)
        {
            try
            {
                using (RecordSetReader recordset = new RecordSetReader(dorneNoMenuOption.oThisCompany))
                {
                    // Stores the number being returned, and GetUniqueSequenceNumber adds one to it
                    // on the next call.
                    recordset.ExecuteQuery(string.Format(QueryHelper.GetGenericResourceQuery("SequenceHelper_UpdateTableRecord"), UDT_Z_UDT_SEQUENCER, UDF_SEQ_NEXT_KEY, seqCode, UDF_UDT_TABLENAME, udtName.ReplaceSingleQuotesForQuery()));
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error updating table record", ex);
            }
        }

        private static void CreateTableRecord(string udtName)
        {
            try
            {
                // Get the next sequencer code
                int nextSequencerCode = GetNextSequencerCode();

                using (RecordSetReader recordset = new RecordSetReader(dorneNoMenuOption.oThisCompany))
                {
                    // The code from GetNextSequencerCode is passed twice to the insert query,
                    // followed by the escaped table name.
                    recordset.ExecuteQuery(string.Format(QueryHelper.GetGenericResourceQuery("SequenceHelper_InsertTableRecord"), UDT_Z_UDT_SEQUENCER, UDF_SEQ_NEXT_KEY, UDF_UDT_TABLENAME, nextSequencerCode.ToString().Trim(), nextSequencerCode.ToString().Trim(), udtName.ReplaceSingleQuotesForQuery()));
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error creating new table record", ex);
            }
        }

        private static bool TableRecordExists(string udtName)
        {
            try
            {
                using (RecordSetReader recordset = new RecordSetReader(dorneNoMenuOption.oThisCompany))
                {
                    Recordset rs = recordset.GetRecordSet(string.Format(QueryHelper.GetGenericResourceQuery("SequenceHelper_TableExists"), UDF_SEQ_NEXT_KEY, UDT_Z_UDT_SEQUENCER, UDF_UDT_TABLENAME, udtName.ReplaceSingleQuotesForQuery()));
                    return !rs.EoF;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error checking if table record exists", ex);
            }
        }

        /// <summary>
        /// Gets the next code for the sequence table from the "Code" column of the query result, or 0 if the result has no columns
        /// </summary>
        /// <returns></returns>
        private static int GetNextSequencerCode()
        {
            try
            {
                using (RecordSetReader recordset = new RecordSetReader(dorneNoMenuOption.oThisCompany))
                {
                    // The query text depends on the database type: the HANA variant when the
                    // company runs on HANA, the other one otherwise.
                    Recordset rs = recordset.GetRecordSet(string.Format(QueryHelper.GetResourceQuery("SequenceHelper_GetNextSequencerCode", dorneNoMenuOption.oThisCompany.DbServerType == BoDataServerTypes.dst_HANADB), UDT_Z_UDT_SEQUENCER));
                    // int.Parse throws on a non-numeric Code, and the catch rewraps that with this
                    // method's message.
                    return rs.Fields.Count > 0 ? int.Parse(rs.Fields.Item("Code").Value.ToString()) : 0;
                }
            }
            catch(Exception ex)
            {
                throw new Exception("Error retrieving next sequencer code",ex);
            }
            
        }

        #endregion
    }
}
