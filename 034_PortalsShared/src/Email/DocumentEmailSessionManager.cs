/*
 * Keeps rendered document HTML in the ASP.NET session, so a document shown on a page can be
 * fetched later for emailing and removed afterwards. All documents live in one string dictionary
 * stored under DOCUMENTS_SESSION_KEY and keyed by generated GUID strings. The B1Xml overload
 * renders the control to HTML, stores it, and writes the key into the EmailDocument control; the
 * string overloads return the key to the caller. Every member goes through
 * HttpContext.Current.Session, so each call needs a current request with session state. The
 * dictionary is removed from session once its last document is removed.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.UI;
using B1ClientEnabler.Core.UI;
using Portal.Shared.Controls;
using Portals.Shared.Utility;

namespace Portals.Shared.Email
{
    /// <summary>
    /// This class has no instance state; every member is static and works on the current request's
    /// session.
    /// </summary>
    public class DocumentEmailSessionManager
    {
        #region Statics

        public const string DOCUMENTS_SESSION_KEY = "DocumentEmailDocuments";
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Generate a new unique session document key.
        /// </summary>
        public static string GenerateSessionDocumentKey()
        {
            // Each call yields a new GUID in its standard hyphenated form, so keys do not repeat
            // across documents in one session.
            return Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Set the document content to be emailed. Generate a session key for file removal later if not provided.
        /// </summary>
        /// <param name="b1XmlControl"></param>
        /// <param name="emailDocumentControl"></param>
        public static void AddSessionDocument(B1Xml b1XmlControl, EmailDocument emailDocumentControl)
        {
            using (var sw = new StringWriter())
            {
                using (var tw = new HtmlTextWriter(sw))
                {
                    _log.Debug("Extracting HTML from B1Xml control");
                    // The control renders into the HtmlTextWriter, which writes into the
                    // StringWriter; the HTML is read from the StringWriter after rendering.
                    b1XmlControl.RenderControl(tw);
                    var htmlString = sw.ToString();

                    // A fresh key is generated on every call, so rendering the same control twice
                    // stores two separate entries.
                    emailDocumentControl.DocumentSessionKey = AddSessionDocument(htmlString);
                }
            }
        }

        /// <summary>
        /// Generate a session key and set the returned key.
        /// </summary>
        /// <param name="documentContent"></param>
        /// <returns>DocumentSessionKey</returns>
        public static string AddSessionDocument(string documentContent)
        {
            var sessionKey = GenerateSessionDocumentKey();

            return AddSessionDocument(documentContent, sessionKey);
        }

        /// <summary>
        /// Add document content to session and set key
        /// </summary>
        /// <param name="documentContent"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string AddSessionDocument(string documentContent, string key)
        {
            _log.Debug("Retrieving session document collection");
            // The as cast gives null both when nothing is stored yet and when the value stored is
            // not a string dictionary; in either case a new empty dictionary is used.
            var sessionDocuments = HttpContext.Current.Session[DOCUMENTS_SESSION_KEY] as Dictionary<string, string>;
            if (sessionDocuments == null)
            {
                _log.Debug("Session document collection is null. Creating new session document collection.");
                sessionDocuments = new Dictionary<string, string>();
            }

            // A blank key is replaced with a new GUID, so callers must use the returned key rather
            // than the one they passed in.
            if (string.IsNullOrWhiteSpace(key))
            {
                key = GenerateSessionDocumentKey();
            }

            _log.DebugFormat("Adding document content to session with key: {0}", key);

            // Adding under an existing key replaces that document's content instead of throwing.
            if (!sessionDocuments.ContainsKey(key))
            {
                sessionDocuments.Add(key, documentContent);
            }
            else
            {
                sessionDocuments[key] = documentContent;
            }

            // Writing the dictionary back is needed when it was just created; for an existing
            // dictionary it stores the same reference again.
            HttpContext.Current.Session[DOCUMENTS_SESSION_KEY] = sessionDocuments;

            return key;
        }

        /// <summary>
        /// Remove document content from session. Removes session key if document collection is empty.
        /// </summary>
        /// <param name="key"></param>
        public static void RemoveSessionDocument(string key)
        {
            _log.Debug("Retrieving session document collection");
            var sessionDocuments = HttpContext.Current.Session[DOCUMENTS_SESSION_KEY] as Dictionary<string, string>;
            if (sessionDocuments != null)
            {
                // A blank or unknown key only logs an error; the count check below still runs.
                if (!string.IsNullOrWhiteSpace(key) && sessionDocuments.ContainsKey(key))
                {
                    _log.DebugFormat("Removing document content with key {0} from session", key);
                    sessionDocuments.Remove(key);
                }
                else
                {
                    _log.ErrorFormat("Error removing document content from session. No document content was found for key: {0}.", key);
                }

                // Update session variable with removed content
                if (sessionDocuments.Count > 0)
                {
                    // Writing back keeps the stored collection; when it is empty, the branch below
                    // removes the session entry instead.
                    HttpContext.Current.Session[DOCUMENTS_SESSION_KEY] = sessionDocuments;
                }
                else
                {
                    _log.Debug("No documents remaining in session document collection. Removing from session.");
                    HttpContext.Current.Session.Remove(DOCUMENTS_SESSION_KEY);
                }
            }
        }

        /// <summary>
        /// Get document content from session
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetSessionDocument(string key)
        {
            // A missing document gives an empty string rather than null, which callers cannot tell
            // apart from stored empty content.
            var result = string.Empty;

            _log.Debug("Retrieving session document collection");
            var sessionDocuments = HttpContext.Current.Session[DOCUMENTS_SESSION_KEY] as Dictionary<string, string>;
            if (sessionDocuments != null && !string.IsNullOrWhiteSpace(key) && sessionDocuments.ContainsKey(key))
            {
                _log.DebugFormat("Retrieving document content with key {0} from session", key);
                result = sessionDocuments[key];
            }
            else
            {
                _log.ErrorFormat("Error retrieving document content from session. No document content was found for key: {0}.", key);
            }

            return result;
        }

        #endregion
    }
}
