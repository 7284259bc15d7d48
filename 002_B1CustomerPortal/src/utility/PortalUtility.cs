using System;
using System.IO;
using System.Reflection;
using System.Web;
using B1CustomerPortal.objects;
using log4net;
using Portals.Shared.Email;
using Portals.Shared.Language;
using welnoTra.BLL.Objects;

namespace B1CustomerPortal.utility
{
    public class PortalUtility
    {
        private static readonly ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Public and writable. {0} takes the language suffix, so QueryCategory gives "CP" + suffix
        /// + "/".
        /// </summary>
        public static string QUERY_CATEGORY = "CP{0}/";

        public static string FormatCurrency(decimal value, Currency userCurrency)
        {
            return new LocaleExtensions().FormatCurrency(value, userCurrency, "");
        }

        public static string QueryCategory
        {
            get
            {
                return string.Format(QUERY_CATEGORY, LanguageHelper.QueryLanguageSuffix);
            }
        }

        public static void SendEmailViaServer(string bodyMessage, string subject, string emailAddress, string fromAddress, bool htmlEnabled)
        {
            EmailUtility.SendEmail(Global.CustomerPortalConfig, bodyMessage, subject, emailAddress, fromAddress, htmlEnabled);
        }


        /// <summary>
        /// Saves a serialized transaction to log
        /// </summary>
        /// <param name="transactionString">The serialized transaction</param>
        public static void SaveTransactionToLogFile(string transactionString)
        {
            // A fresh GUID names the file, so each call creates a separate file.
            SaveTransactionToLogFile(transactionString, Guid.NewGuid().ToString());
        }


        /// <summary>
        /// Saves a serialized transaction to log
        /// </summary>
        /// <param name="transactionString">The serialized transaction</param>
        public static void SaveTransactionToLogFile(string transactionString, string transactionId)
        {
            TextWriter tw = null;
            try
            {
                // transactionId becomes the file name. StreamWriter overwrites an existing file,
                // so a repeated id replaces the earlier record.
                string filename = Path.Combine(Global.CustomerPortalConfig.TransactionFolderPath, transactionId + ".txt");
                log.Debug("Start writing to filename " + filename);
                tw = new StreamWriter(filename);
                tw.WriteLine(transactionString);
                log.Debug("Finish writing to filename " + filename);
            }
            catch (Exception ex)
            {
                // Errors are only logged, never rethrown, so callers cannot tell whether the
                // record was saved.
                log.Error(ex);
            }
            finally
            {
                // tw stays null when building the path or opening the file failed. Close flushes
                // the written line to disk.
                if (tw != null)
                {
                    tw.Close();
                }
            }
        }

        /// <summary>
        /// Utility function to get the strategic partner name for active scripts
        /// </summary>
        /// <returns>The name of the strategic partner or empty string if not active</returns>
        public static string GetStrategicPartnerName()
        {
            // Only the Quadavia switch yields a partner name. The jalteTo theme alone returns an
            // empty string.
            if (UsingCustoms.Quadavia)
            {
                return "Quadavia";
            }
            // no strategic partner active
            return "";
        }
    }
}
