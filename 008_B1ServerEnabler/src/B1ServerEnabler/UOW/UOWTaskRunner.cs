/*
 * Base for runners that apply one unit-of-work task inside a TransactionContext. Subclasses
 * implement insert, update and result reporting, while the base holds the task, its status and any
 * captured exception. Placeholders in a task's raw XML can be replaced with key values from a
 * supplied map.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using System.Reflection;
using System.Text.RegularExpressions;
using B1ServerEnabler.Utils;
using B1ServerEnabler.Utils.DTO.UOW;
using log4net;
using SAPbobsCOM;

namespace B1ServerEnabler.UOW {
    internal abstract class UOWTaskRunner {

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static Dictionary<Type, UOWTaskRunner> runnerMap = new Dictionary<Type, UOWTaskRunner>();

        private UOWStatusEnum _status;

        public UOWTask Task { get; set; }

        /// <summary>
        /// Action is read straight from the task, so it always matches Task.Action.
        /// </summary>
        public UOWTaskActionEnum Action
        {
            get { return Task.Action; }
        }

        public Exception TaskException { get; set; }

        public UOWStatusEnum Status
        {
            get { return _status; }
            set { _status = value; }
        }

        public abstract void PerformUpdate(TransactionContext transMan);
        public abstract string PerformInsert(TransactionContext transMan);

        public abstract UOWTaskResult GetResult();

        /// <summary>
        /// Rewrites the task's XML in place; call it before PerformInsert or PerformUpdate so they
        /// read the substituted text.
        /// </summary>
        internal void ReplaceKeyPlaceholdersWithNewKeyValues(Dictionary<string, string> newKeyMap) {
            Task.Rawxml = ReplaceKeyPlaceholdersWithNewKeyValues(Task.Rawxml, newKeyMap);
        }

        private static string ReplaceKeyPlaceholdersWithNewKeyValues(string xml, Dictionary<string, string> newKeyMap) {

            log.Debug("Processing Key Placeholders");
            // An empty map returns the XML unchanged without any regex work.
            if (newKeyMap.Count == 0) return xml;

            foreach (KeyValuePair<string, string> keyPair in newKeyMap) {
                // The braces are escaped so the pattern matches the literal text {key}, and every
                // occurrence is replaced; for example, the pair NEW1 to 42 turns
                // "<Ref>{NEW1}</Ref>" into "<Ref>42</Ref>".
                var KeyPlaceHolder = "\\{" + keyPair.Key + "\\}";
                var KeyReplacemnet = keyPair.Value;

                xml = Regex.Replace(xml, KeyPlaceHolder, KeyReplacemnet);
            }

            return xml;
        }
    }
}
