/*
 * Hands out eight-digit keys for user-defined table rows from a sequencer table that keeps one
 * counter row per table name. GetNextKey takes the current counter and increments it in a single
 * statement. When no counter row matches, it inserts one and returns 1.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Reflection;
using B1ServerEnabler.Util;

namespace B1ServerEnabler.UOW
{
    public class UDTKeyGenerator
    {
        #region Fields

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Reads the stored next value and increments it in one UPDATE statement, so the returned value
        /// is the one before the increment.
        /// </summary>
        private const string GET_NEXT_UDT_ENTRY_KEY_SQL = @"DECLARE @prevKeyVal int;UPDATE [{0}] SET @prevKeyVal = [U_zed_NextKeyVal], [U_zed_NextKeyVal] = [U_zed_NextKeyVal] + 1 WHERE UPPER([U_zed_UDTTableName]) =  UPPER(@udtType);SELECT @prevKeyVal WHERE @prevKeyVal IS NOT NULL";
        /// <summary>
        /// Finds the next free Code among the numeric Codes. With Codes '1', '2' and 'abc' it
        /// returns 3, and with no numeric Code it returns 1.
        /// </summary>
        private const string GET_NEXT_UDT_SEQUENCER_KEY_SQL = @"SELECT ISNULL(max(cast(Code as int)),0) + 1 as 'NextKey' FROM [{0}] WHERE ISNUMERIC(Code) = 1";
        private const string ADD_UDT_ENTRY_KEY_SQL = @"INSERT INTO [{0}] (Code, Name, U_zed_NextKeyVal, U_zed_UDTTableName) VALUES (@code, @code, @key, @udtType)";
        private string connectionString;

        /// <summary>
        /// Used unless the constructor receives a non-empty table name.
        /// </summary>
        private string udtSequencerTableName = "@ZEDS_UDT_SEQUENCER";

        #endregion

        #region Constructors

        public UDTKeyGenerator(string connectionString, string udtSeqTableName = "")
        {
            this.connectionString = connectionString;
            if (!string.IsNullOrEmpty(udtSeqTableName))
            {
                this.udtSequencerTableName = udtSeqTableName;
            }
        }

        #endregion

        #region Methods

        public string GetNextKey(string udtType)
        {
            log.Debug("Starting UDTKeyGenerator.GetNextKey");
            NameValueCollection variables = new NameValueCollection();
            // The table name is matched without regard to case by the UPPER comparison in the SQL.
            variables.Add("udtType", udtType);

            SQLHelper sqlHelper = new SQLHelper(this.connectionString);

            object result = sqlHelper.RunUpdateScalar(String.Format(GET_NEXT_UDT_ENTRY_KEY_SQL, udtSequencerTableName), variables);

            if (result == null || result == string.Empty)
            {
                // No sequencer entry exists yet for this UDT, so one is created using the next free numeric Code
                // with the next key value set to 2.
                int maxKey = (int)sqlHelper.RunReadScalar(String.Format(GET_NEXT_UDT_SEQUENCER_KEY_SQL, udtSequencerTableName), null);

                NameValueCollection args = new NameValueCollection();
                args.Add("code", maxKey.ToString());
                args.Add("key", "2");
                args.Add("udtType", udtType);

                sqlHelper.RunUpdateScalar(String.Format(ADD_UDT_ENTRY_KEY_SQL, udtSequencerTableName), args);
            }

            // With no prior counter the key is 1 and the new row already holds 2, so the next call
            // returns 2. A returned value of 41 becomes '00000041'.
            int value = (result == null || result is System.DBNull || result == "") ? 1 : (int)result;
            string key = value.ToString("00000000");

            log.DebugFormat("Next UDT key = {0}", key);
            return key;
        }
        #endregion
    }
}
