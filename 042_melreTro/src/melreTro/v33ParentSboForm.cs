/*
 * Provides an abstract base for add-on forms in the SBO client. InitializeObject binds an instance
 * to a parent add-on and then does one of two things: it creates or updates a form from XML, or it
 * attaches to a form that is already open. It then looks up the event types registered for the
 * form's TypeEx. Subclasses override the virtual HANDLE_* hooks and must implement the two
 * item-event handlers. Protected helpers read and write form controls, matrix and grid cells, load
 * business objects, run recordset queries and drive progress bars; most of them log a failure and
 * show a status-bar message instead of throwing. InitializeObject also fills static company and
 * application fields, which the static HandleException and GetNewRecordSet rely on.
 */
using System;
using System.Linq;
using System.Text;
using SAPbouiCOM;
using SAPbobsCOM;
using log4net;
using System.Reflection;
using System.Windows.Forms;
using System.Collections;
using System.Text.RegularExpressions;

namespace melreTro
{
    /// <summary>
    /// An instance is built with the parameterless constructor and becomes usable only after
    /// InitializeObject has set the parent add-on, the form and the UID. Most helpers dereference
    /// m_SboForm and m_ParentAddon without a null check, so calling them earlier throws.
    /// </summary>
    public abstract class v33ParentSboForm
    {
        #region Log4net Definition
        /// <summary>
        /// The logger is static and named after this base type, so messages logged here by any
        /// subclass instance appear under the same logger name.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

        #region Contants
        /// <summary>
        /// These public item and menu identifiers are for subclasses to compare against event item
        /// UIDs; no member of this class reads them.
        /// </summary>
        public const string SBO_OK_BUTTON = "1";
        public const string SBO_CANCEL_BUTTON = "2";
        public const string SBO_COPYFROM_BUTTON = "10000330";
        public const string SBO_COPYTO_BUTTON = "10000329";
        public const string SBO_ITEM_DOCTYPE = "I";
        public const string SBO_DOCCOMBO = "3";
        public const string SBO_DOC_MATRIX = "38";
        /// <summary>
        /// This user table is opened by LoadDefaultUserLanguage, which looks up a row keyed by the
        /// current company user name.
        /// </summary>
        private const string USER_PREFERENCES_TABLE = "ZEDS_USERPREFS";
        /// <summary>
        /// This is the user field read from the preferences row to obtain the language code.
        /// </summary>
        private const string USER_DEFAULT_LANGUAGE = "U_DEFAULTLANG";
        private const string INVALID_USERNAME_MESSAGE = "Username does not exist.";
        /// <summary>
        /// This row key is used as the fallback when GetByKey finds no row for the current user
        /// name.
        /// </summary>
        private const string MANAGER_OVERRIDE = "manager";
        #endregion

        #region Private Properties
        /// <summary>
        /// InitializeObject sets the UID from its argument. For a Standard form passed an empty
        /// UID, the value is replaced by the UID that SBO assigns to the newly created form.
        /// </summary>
        private string m_FormUID;
        /// <summary>
        /// The form stays null until InitializeObject assigns it. ShowForm, HideForm and CloseForm
        /// check for null; the other helpers do not.
        /// </summary>
        private SAPbouiCOM.Form m_SboForm;
        /// <summary>
        /// The form type selects the creation path in InitializeObject: build from XML, or attach
        /// to an open form by UID.
        /// </summary>
        private enSboFormTypes m_SboFormType;
        /// <summary>
        /// When this is non-empty, it is the name passed to CreateSBOForm; otherwise the instance's
        /// ToString text is used.
        /// </summary>
        private string formXMLFile = String.Empty;
        #endregion

        #region Protected Properties
        /// <summary>
        /// The parent add-on supplies the application, the company, the shared language setting and
        /// the table of registered forms.
        /// </summary>
        protected v33ParentSboAddOn m_ParentAddon;

        /// <summary>
        /// These two fields are static, so every form instance shares them. Each successful
        /// InitializeObject overwrites them with its own add-on's company and application, so the
        /// most recently initialized form decides what they hold.
        /// </summary>
        protected static SAPbobsCOM.Company ThisCompany;
        protected static SAPbouiCOM.Application ThisApplication;
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets and sets the FormXMLFile property (absolute path to XML form file)
        /// </summary>
        public string FormXMLFile
        {
            get
            {
                return (formXMLFile);
            }
            set
            {
                // Only a value set before InitializeObject has an effect, because the form name is
                // read once while the form is being created.
                formXMLFile = value;
            }
        }
        /// <summary>
        /// Returns a reference to the SBO-UI Form assigned to this instance
        /// </summary>
        public SAPbouiCOM.Form SboForm
        {
            //Return a reference to the SAP Business One UI form which is stored in the member attribute
            get
            {
                return (m_SboForm);
            }
        }

        /// <summary>
        /// Gets or sets the Selected Language based on user settings
        /// </summary>
        public string SelectedLanguage
        {
            get
            {
                // The language lives on the parent add-on, so all forms of that add-on share it.
                // The first read that finds it null or empty triggers the database lookup. If the
                // lookup fails, whatever is stored is returned and the next read tries again.
                if (String.IsNullOrEmpty(m_ParentAddon.SelectedLanguage))
                {
                    // LoadDefaultUserLanguage stores its result through this property's setter
                    // into m_ParentAddon.SelectedLanguage, so the return statement below sees the
                    // freshly loaded value.
                    LoadDefaultUserLanguage();
                }
                return (m_ParentAddon.SelectedLanguage);
            }
            set
            {
                this.m_ParentAddon.SelectedLanguage = value;
            }
        }

        /// <summary>
        /// Gets the SAP Application
        /// </summary>
        public SAPbouiCOM.Application SBO_Application
        {
            get
            {
                // This delegates to the parent add-on and throws NullReferenceException if read
                // before InitializeObject has set m_ParentAddon.
                return (this.m_ParentAddon.SboApplication);
            }
        }

        /// <summary>
        /// Gets the SAP Company
        /// </summary>
        public SAPbobsCOM.Company SBO_Company
        {
            get
            {
                // Like SBO_Application, this needs m_ParentAddon to be set first.
                return (this.m_ParentAddon.SboCompany);
            }
        }

        /// <summary>
        /// Returns the UID of the SBO form
        /// </summary>
        public string UniqueID
        {
            get
            {
                return m_FormUID;
            }
        }

        /// <summary>
        /// InitializeObject fills this from the registered-form entry whose key matches the form's
        /// TypeEx. It stays at its default null when no entry matches or initialization fails.
        /// </summary>
        public virtual System.Collections.ArrayList FormEventTypes
        {
            get;
            set;
        }
        #endregion

        #region Construcutors and Destructors
        /// <summary>
        /// Constructor
        /// </summary>
        public v33ParentSboForm()
        {

        }


        /// <summary>
        /// Destructor
        /// Releases the COM object
        /// </summary>
        ~v33ParentSboForm()
        {
            // The finalizer drops this object's references to the parent add-on and to the COM
            // form wrapper. It then waits for pending finalizers and requests a full garbage
            // collection.
            this.m_ParentAddon = null;
            this.m_SboForm = null;

            // Wait for pending finalizers
            System.GC.WaitForPendingFinalizers();

            // Call the garbage collector
            System.GC.Collect();
        }
        #endregion

        #region Virtual Methods
        /// <summary>
        /// Initializes the form object and assigns the UID supplied. The calling implementation should hlave setup
        /// the application-specific system form id in the SBO form's UID beforehand.
        /// </summary>
        public virtual void InitializeObject(v33ParentSboAddOn ParentAddon, string FormUID)
        {
        }

        /// <summary>
        /// Initializes the form object and assigns the UID supplied. The calling implementation should have setup
        /// the application-specific system form id in the SBO form's UID beforehand.
        /// </summary>
        public virtual void InitializeObject(v33ParentSboAddOn ParentAddon, enSboFormTypes SboFormType, string FormUID)
        {
            // Every failure inside the try is logged and reported by a message box rather than
            // thrown, so the caller gets back an instance that may be only partly initialized.
            try
            {
                // The fields are assigned before anything else because SBO_Application and the
                // parent add-on calls below read them.
                this.m_FormUID = FormUID;
                this.m_ParentAddon = ParentAddon;
                this.m_SboFormType = SboFormType;

                // A form type other than the two cases below leaves m_SboForm unassigned.
                switch (this.m_SboFormType)
                {
                    case (enSboFormTypes.Standard):
                        {
                            // An empty UID means no form exists yet, so one is created and its UID
                            // is read back from SBO afterwards.
                            if (this.m_FormUID.Length == 0)
                            {
                                // With FormXMLFile empty and ToString not overridden, the name is
                                // the full type name, for example melreTro.SomeForm; a non-empty
                                // FormXMLFile takes precedence.
                                string formname = this.formXMLFile.Length > 0 ? this.formXMLFile : this.ToString();
                                this.m_SboForm = m_ParentAddon.CreateSBOForm(formname);

                                if (this.m_SboForm == null)
                                {
                                    this.m_ParentAddon.SboApplication.MessageBox("There was a problem loading the XML forms into SBO. Please restart Business One client.");
                                }
                                else
                                {
                                    // The SBO-assigned UID replaces the empty one, so UniqueID and
                                    // later lookups refer to the created form.
                                    this.m_FormUID = this.m_SboForm.UniqueID;
                                }
                            }
                            else
                            {
                                string formname = this.formXMLFile.Length > 0 ? this.formXMLFile : this.ToString();
                                // A supplied UID is passed to the parent add-on's UpdateSBOForm
                                // together with the type name from ToString, and the form it
                                // returns becomes this instance's form.
                                this.m_SboForm = m_ParentAddon.UpdateSBOForm(this.ToString(), this.m_FormUID);
                            }
                            break;
                        }
                    case (enSboFormTypes.SystemFormLogicOnly):
                        {
                            // Nothing is loaded from XML here; the instance attaches to the form
                            // already open under the given UID, and its logic works on that form.
                            this.m_SboForm = SBO_Application.Forms.Item(this.UniqueID);
                            break;
                        }
                }
                // RegisteredForms is a non-generic collection enumerated as DictionaryEntry items.
                // Its entries are kept when the key begins with the form's TypeEx, and the first
                // match in enumeration order wins. For example, TypeEx "139" matches both the key
                // "139" and the key "1390".
                var system_form = m_ParentAddon.RegisteredForms.Cast<DictionaryEntry>()
                    .ToDictionary(d => d.Key, d => d.Value).Where(pv =>
                    {
                        return pv.Key.ToString().StartsWith(this.m_SboForm.TypeEx.ToString());
                    }).Select(pv =>
                    {
                        return pv.Value;
                    }).FirstOrDefault();

                if (system_form != null)
                {
                    // The entry's value is cast to RegisteredForm; a value of any other type
                    // throws InvalidCastException, which is handled by the catch below.
                    var current_form_properties = (RegisteredForm)system_form;
                    FormEventTypes = current_form_properties.EventTypes;
                }
                // The shared statics are set last, so they change only when every step above
                // succeeded.
                ThisCompany = SBO_Company;
                ThisApplication = SBO_Application;
            }
            catch (Exception ex)
            {
                // string.Concat calls the exception's ToString, so the log line carries the
                // message, the inner exceptions and the stack trace.
                log.Error(
                    string.Concat("CreateOrUpdateSBOForm(): Error[Error Mess=", ex, "]"));

                this.m_ParentAddon.SboApplication.MessageBox("There was a problem loading the XML forms into SBO.");
            }
        }

        /// <summary>
        /// This is the event handler responsible for handling the FormLoad events
        /// </summary>
        public virtual void HANDLE_FORMLOAD_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref Boolean BubbleEvent)
        {
        }

        /// <summary>
        /// This is the event handler responsible for handling the FormLoad events
        /// </summary>
        public virtual void HANDLE_FORMLOAD_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref Boolean BubbleEvent)
        {
        }

        /// <summary>
        /// This is the event handler responsible for handling the FormUnload events
        /// </summary>
        public virtual void HANDLE_FORMUNLOAD_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref Boolean BubbleEvent)
        {
        }

        /// <summary>
        /// This is the event handler responsible for handling the FormUnload events
        /// </summary>
        public virtual void HANDLE_FORMUNLOAD_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref Boolean BubbleEvent)
        {
        }

        /// <summary>
        /// This is the event handler responsible for handling the RightClick events.
        /// </summary>
        public virtual void HANDLE_RIGHT_CLICK_EVENT_BEFORE(ref ContextMenuInfo eventInfo, ref Boolean BubbleEvent)
        {
        }

        /// <summary>
        /// This is the event handler responsible for handling the RightClick events.
        /// </summary>
        public virtual void HANDLE_RIGHT_CLICK_EVENT_AFTER(ref ContextMenuInfo eventInfo, ref Boolean BubbleEvent)
        {
        }

        /// <summary>
        /// This is the event handler responsible for handling the DataAddBefore events.
        /// </summary>
        public virtual void HANDLE_FORMDATA_ADD_EVENT_BEFORE(ref BusinessObjectInfo BusinessObjectInfo, ref Boolean BubbleEvent)
        {
        }

        /// <summary>
        /// This is the event handler responsible for handling the DataAddAfter events.
        /// </summary>
        public virtual void HANDLE_FORMDATA_ADD_EVENT_AFTER(ref BusinessObjectInfo BusinessObjectInfo, ref Boolean BubbleEvent)
        {
        }

        /// <summary>
        /// This is the event handler responsible for handling the DataUpdateBefore events.
        /// </summary>
        public virtual void HANDLE_FORMDATA_UPDATE_EVENT_BEFORE(ref BusinessObjectInfo BusinessObjectInfo, ref Boolean BubbleEvent)
        {
        }

        /// <summary>
        /// This is the event handler responsible for handling the DataUpdateAfter events.
        /// </summary>
        public virtual void HANDLE_FORMDATA_UPDATE_EVENT_AFTER(ref BusinessObjectInfo BusinessObjectInfo, ref Boolean BubbleEvent)
        {
        }

        /// <summary>
        /// This is the event handler responsible for handling the DataLoadBefore events.
        /// </summary>
        public virtual void HANDLE_FORMDATA_LOAD_EVENT_BEFORE(ref BusinessObjectInfo BusinessObjectInfo, ref Boolean BubbleEvent)
        {
        }

        /// <summary>
        /// This is the event handler responsible for handling the DataLoadAfter events.
        /// </summary>
        public virtual void HANDLE_FORMDATA_LOAD_EVENT_AFTER(ref BusinessObjectInfo BusinessObjectInfo, ref Boolean BubbleEvent)
        {
        }

        /// <summary>
        /// This is the event handler responsible for handling the MenuClickEvent events.
        /// </summary>
        public virtual void HANDLE_MENU_EVENT_BEFORE(ref SAPbouiCOM.MenuEvent pVal, ref Boolean BubbleEvent)
        {
        }

        /// <summary>
        /// This is the event handler responsible for handling the MenuClickEvents events.
        /// </summary>
        public virtual void HANDLE_MENU_EVENT_AFTER(ref SAPbouiCOM.MenuEvent pVal, ref Boolean BubbleEvent)
        {
        }

        /// <summary>
        /// This is the event handler responsible for handling the ProgressBarEvents events.
        /// </summary>
        public virtual void HANDLE_PROGRESSBAR_EVENT_BEFORE(ref SAPbouiCOM.ProgressBarEvent pVal, ref Boolean BubbleEvent)
        {
        }

        /// <summary>
        /// This is the event handler responsible for handling the ProgressBarEvents events.
        /// </summary>
        public virtual void HANDLE_PROGRESSBAR_EVENT_AFTER(ref SAPbouiCOM.ProgressBarEvent pVal, ref Boolean BubbleEvent)
        {
        }
        #endregion

        /// <summary>
        /// Every subclass must implement both item-event handlers. In SBO event handling, setting
        /// BubbleEvent to false in a before handler stops the client from going on with the action.
        /// </summary>
        public abstract void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref Boolean BubbleEvent);
        public abstract void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref SAPbouiCOM.ItemEvent pVal, ref Boolean BubbleEvent);

        #region Parent Methods
        /// <summary>
        /// HandleException reports through the static ThisApplication, so it needs a form to have
        /// been initialized already. It logs the exception, then builds the text to show.
        /// </summary>
        public static void HandleException(string Message, Exception ex)
        {
            log.Error(ex);
            StringBuilder sb = new StringBuilder();
            sb.Append(Message);
            // The separator is added only when there is an exception to describe, so a null ex
            // shows just the message.
            if (ex != null)
                sb.Append(": ");

            // This walks the InnerException chain by reassigning the parameter. For example,
            // message "Load failed" with an outer exception "A" whose inner exception is "B" gives
            // "Load failed: A; B; ".
            while (ex != null)
            {
                sb.Append(ex.Message);
                sb.Append("; ");
                ex = ex.InnerException;
            };

            // The same text goes both to the short status-bar message and to a modal message box
            // that the user must dismiss.
            ThisApplication.StatusBar.SetText(sb.ToString(), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            ThisApplication.MessageBox(sb.ToString());
        }
        #endregion

        #region Additional Methods
        /// <summary>
        /// GetNewRecordSet uses the static ThisCompany, so it works only after some form has
        /// finished InitializeObject. The caller owns the returned recordset.
        /// </summary>
        public static SAPbobsCOM.Recordset GetNewRecordSet()
        {
            return (SAPbobsCOM.Recordset)ThisCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
        }
        /// <summary>
        /// Determines if a string value is a valid double value
        /// </summary>
        /// <param name="fieldVal">String encapsulation of a double value</param>
        /// <returns>True or False</returns>
        public bool IsValidDouble(string fieldVal)
        {
            // IsValidDouble parses with the current culture, so whether "1,5" is accepted depends
            // on the thread's number format. A null string makes Parse throw, and that exception
            // is caught and returns false.
            bool isDouble = false;

            try
            {
                Double dblVal = Double.Parse(fieldVal);
                isDouble = true;
            }
            catch
            {
                isDouble = false;
            }

            return isDouble;
        }

        /// <summary>
        /// Cleans a query string of any re-served charaters
        /// </summary>
        protected string CleanStringForSQL(string origQuery)
        {
            // Each single quote is doubled so the text can sit inside a single-quoted SQL literal;
            // for example, O'Brien becomes O''Brien.
            return origQuery.Replace("'", "''");
        }

        /// <summary>
        /// Remove special chars from string - Ensures no rounding issues
        /// </summary>
        protected string RemoveNonCharValues(string strChar)
        {
            // Every character except digits and dots is removed. "$1,234.50" becomes "1234.50",
            // while "-5" becomes "5" because the sign is dropped, and "1.2.3" keeps both dots.
            return Regex.Replace(strChar, "[^\\d\\.]", "");
        }
        #endregion

        #region Generic Methods
        /// <summary>
        /// Displays this instance
        /// </summary>
        public void ShowForm()
        {
            // ShowForm does nothing when no form has been assigned yet.
            if (this.m_SboForm != null)
            {
                this.m_SboForm.Visible = true;
            }
        }

        /// <summary>
        /// Hides this instance
        /// </summary>
        public void HideForm()
        {
            if (this.m_SboForm != null)
            {
                this.m_SboForm.Visible = false;
            }
        }

        /// <summary>
        /// Closes this instance
        /// </summary>
        public void CloseForm()
        {
            // A failed Close is logged only at debug level, and no message is shown to the user.
            if (this.m_SboForm != null)
            {
                try
                {
                    this.m_SboForm.Close();
                    // The debug line is written only after Close has returned without throwing.
                    log.Debug(string.Format("Closing the form {0}, {1}", this.UniqueID, this.GetType().ToString()));
                }
                catch (Exception ex)
                {
                    log.Debug(string.Format("Error closing the form {0}, {1}", this.UniqueID, this.GetType().ToString()), ex);
                }
            }
        }
        #endregion

        #region Load Methods

        /// <summary>
        /// Load SAP Master Item into SBO Items Object
        /// </summary>
        protected SAPbobsCOM.Items LoadSAPMasterItem(string itemCode)
        {
            // The result of GetByKey is not checked, so the Items object is returned even when no
            // item has that code; null is returned only when an exception occurs.
            try
            {
                SAPbobsCOM.Items sboItem = (SAPbobsCOM.Items)this.SBO_Company.GetBusinessObject(BoObjectTypes.oItems);
                sboItem.GetByKey(itemCode);
                return sboItem;
            }
            catch (Exception ex)
            {
                log.Error(string.Concat("LoadSAPMasterItem(): Error[Error Mess=", ex, "]"));
                log.Debug("LoadSAPMasterItem() ItemMaster Code - " + itemCode);
                // On failure the user sees a short status-bar error and the caller receives null.
                this.m_ParentAddon.SboApplication.StatusBar.SetText("Value could not be loaded from SAP database.", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                return null;
            }
        }
        /// <summary>
        /// Load SAP Business partner into SBO boBusinessPartners Object
        /// </summary>
        protected SAPbobsCOM.BusinessPartners LoadSAPBusinessPartner(string cardCode)
        {
            try
            {
                // As with items, GetByKey's result is not checked; null is returned only after an
                // exception.
                SAPbobsCOM.BusinessPartners BP = (SAPbobsCOM.BusinessPartners)this.SBO_Company.GetBusinessObject(BoObjectTypes.oBusinessPartners);
                BP.GetByKey(cardCode);
                return BP;
            }
            catch (Exception ex)
            {
                log.Error(string.Concat("LoadSAPBusinessPartner(): Error[Error Mess=", ex, "]"));
                log.Debug("LoadSAPBusinessPartner() ItemMaster Code - " + cardCode);
                this.m_ParentAddon.SboApplication.StatusBar.SetText("Value could not be loaded from SAP database.", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                return null;
            }
        }
        /// <summary>
        /// Load SAP Document into SBO Document Object
        /// </summary>
        protected SAPbobsCOM.Documents LoadSAPDocument(int docEntry, SAPbobsCOM.BoObjectTypes type)
        {
            try
            {
                // The cast to Documents requires type to be a document object type. A different
                // business object type fails the cast and ends in the catch, which returns null.
                SAPbobsCOM.Documents doc = (SAPbobsCOM.Documents)this.SBO_Company.GetBusinessObject(type);
                doc.GetByKey(docEntry);
                return doc;
            }
            catch (Exception ex)
            {
                log.Error(string.Concat("LoadSAPDocument(): Error[Error Mess=", ex, "]"));
                log.Debug("LoadSAPDocument() Document Code - " + docEntry);
                this.m_ParentAddon.SboApplication.StatusBar.SetText("Value could not be loaded from SAP database.", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                return null;
            }
        }
        #endregion

        #region Query Methods
        /// <summary>
        /// Retrieve the Item Master Code from SBO using the Query
        /// </summary>
        protected string FindItemMasterCodeFromSBOByQuery(string query)
        {
            // The recordset is created before the try so that the finally block can release it on
            // both the success path and the error path.
            SAPbobsCOM.Recordset dbSAPRecordSet = (SAPbobsCOM.Recordset)this.SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
            String itemCode = string.Empty;

            try
            {
                if (dbSAPRecordSet != null)
                {
                    dbSAPRecordSet.DoQuery(query);
                }

                dbSAPRecordSet.MoveFirst();

                // The loop visits every row and keeps overwriting itemCode, so the last row's
                // ItemCode is returned. For example, rows A100 then A200 give "A200", no rows give
                // an empty string and an exception gives null.
                while (dbSAPRecordSet.EoF == false)
                {
                    itemCode = dbSAPRecordSet.Fields.Item("ItemCode").Value.ToString();
                    dbSAPRecordSet.MoveNext();
                }

                return itemCode;
            }
            catch (Exception ex)
            {
                this.m_ParentAddon.SboApplication.StatusBar.SetText("An error was encountered while getting the master item by query.", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                log.Error("Exception handling FindItemMasterCodeByQuery - v33SboForm[]", ex);
                log.Debug("FindItemMasterCodeByQuery() Query String - " + query);
                return null;
            }
            finally
            {
                // The COM recordset is released here whether the query succeeded or failed.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dbSAPRecordSet);
            }
        }
        /// <summary>
        /// Query the UDT Table to find the value of certain field
        /// </summary>
        protected string FindUDTValueByQueryAndColumnName(string query, string columnName)
        {
            // The same pattern applies as in FindItemMasterCodeFromSBOByQuery, but with a
            // caller-chosen column name.
            SAPbobsCOM.Recordset dbSAPRecordSet = (SAPbobsCOM.Recordset)this.SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset);
            String udtValue = string.Empty;

            try
            {
                if (dbSAPRecordSet != null)
                {
                    dbSAPRecordSet.DoQuery(query);
                }

                dbSAPRecordSet.MoveFirst();

                // As above, the value from the last row wins. An empty result gives an empty
                // string, and an error gives null.
                while (!dbSAPRecordSet.EoF)
                {
                    udtValue = dbSAPRecordSet.Fields.Item(columnName).Value.ToString();
                    dbSAPRecordSet.MoveNext();
                }

                return udtValue;
            }
            catch (Exception ex)
            {
                this.m_ParentAddon.SboApplication.StatusBar.SetText("An error was encountered while getting the user item by query.", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                log.Error("Exception handling FindUDTValueByQueryAndColumnName - v33SboForm[]", ex);
                log.Debug("FindUDTValueByQueryAndColumnName() Query String - " + query + ", Col Name- " + columnName);
                return null;
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(dbSAPRecordSet);
            }
        }
        #endregion

        #region Currency Methods

        /// <summary>
        /// Return the system currency from SBO
        /// </summary>
        protected string RetreiveSystemCurrency()
        {
            // The system currency is read from the company administration table for the row whose
            // company name matches the connected company. The result is an empty string when no
            // row matches.
            String systemCurrency = string.Empty;

            SAPbobsCOM.Recordset oRecordSet = (SAPbobsCOM.Recordset)(SBO_Company.GetBusinessObject(BoObjectTypes.BoRecordset));
            // The company name goes through CleanStringForSQL so that a quote in the name does not
            // end the literal early.
            string currencyQuery = "SELECT [SysCurrncy] FROM [OADM] WHERE [CompnyName] = '" + CleanStringForSQL(SBO_Company.CompanyName) + "'";
            oRecordSet.DoQuery(currencyQuery);

            if (oRecordSet.RecordCount > 0)
            {
                // Only the first column of the first row is read, with surrounding whitespace
                // trimmed.
                systemCurrency = oRecordSet.Fields.Item(0).Value.ToString().Trim();
            }

            // The recordset is dropped by nulling the local variable; it is not released through
            // Marshal as the query helpers release theirs.
            oRecordSet = null;

            return systemCurrency;
        }

        /// <summary>
        /// Retrieve the price from the UDF form column binding
        /// </summary>
        protected double RetreiveSystemPriceValue(String formItem, String userDS, String systemCurrency)
        {
            //Bind the data to UserDataSource
            String userDSValue = ((SAPbouiCOM.Matrix)this.m_SboForm.Items.Item(formItem).Specific).Columns.Item(userDS).DataBind.Alias;
            // The matrix column's DataBind.Alias names the user data source, and that source's
            // ValueEx holds the combined amount and currency text.
            String totalValue = this.m_SboForm.DataSources.UserDataSources.Item(userDSValue).ValueEx;
            // Split always returns at least one element, so the blank-text test is what really
            // separates empty input. For example, "   " returns 0.00.
            String[] currVals = totalValue.Split(' ');

            if (totalValue.Trim().Length > 0 && (currVals.Length > 0))
            {
                // The user-data-source value is split on spaces. When the text after the first
                // space equals the system currency, the text before it is taken as the amount, for
                // example "12.50 USD" gives 12.5. Otherwise the text before the first space is
                // still taken as the amount; a value without a space is converted whole.
                if (currVals.Length > 1 && systemCurrency == currVals[1].Trim())
                {
                    return Convert.ToDouble(currVals[0]);
                }
                else
                {
                    return Convert.ToDouble(currVals[0]);
                }
            }
            else
            {
                // A blank user-data-source value yields zero instead of an error.
                return 0.00;
            }
        }
        #endregion

        #region Progress Bar - User Interface Elements

        /// <summary>
        /// Stop the progress bar
        /// </summary>
        protected void StopProgressBar(SAPbouiCOM.ProgressBar progBar)
        {
            try
            {
                // Stop is called before the COM object is released, so a caller must not use the
                // bar after this method returns.
                if (progBar != null)
                {
                    progBar.Stop();
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(progBar);
                }
                // This clears only the local parameter; the caller's variable still points at the
                // released bar.
                progBar = null;
            }
            catch (Exception ex)
            {
                progBar = null;
                log.Error(string.Concat("StopProgressBar(): Error[Error Mess=", ex, "]"));
            }
        }

        /// <summary>
        /// Set the maximum value of the progress bar
        /// </summary>
        protected void SetProgressBarMaximum(SAPbouiCOM.ProgressBar progBar, int maxValue)
        {
            try
            {
                if (progBar != null)
                {
                    // A null bar is skipped silently. An exception while setting the maximum stops
                    // and releases the bar.
                    progBar.Maximum = maxValue;
                }
            }
            catch (Exception ex)
            {
                StopProgressBar(progBar);
                log.Error(string.Concat("SetProgressBarMaximum(): Error[Error Mess=", ex, "]"));
            }
        }
        /// <summary>
        /// Set the Progress bar to increment by the updateVal
        /// </summary>
        protected void IncrementProgressBar(SAPbouiCOM.ProgressBar progBar, int updateVal)
        {
            try
            {
                // The bar advances only while the new value does not exceed Maximum. For example,
                // Value 8 with Maximum 10 and updateVal 3 gives 11, so the bar stays at 8, while
                // updateVal 2 gives 10 and is applied.
                int currentValue = (progBar.Value + updateVal);
                if (progBar.Maximum >= currentValue)
                {
                    progBar.Value = progBar.Value + updateVal;
                }
            }
            catch (Exception ex)
            {
                // A null bar causes a NullReferenceException on the first line, which lands here;
                // StopProgressBar then does nothing because the bar is null.
                StopProgressBar(progBar);
                log.Error(string.Concat("IncrementProgressBar(): Error[Error Mess=", ex, "]"));
            }
        }
        #endregion

        #region Matrix and Grid Methods
        /// <summary>
        /// Check Matrix Row at least one exists
        /// </summary>
        protected bool CheckMatrixRowExists(string formItem)
        {
            SAPbouiCOM.Item item;
            SAPbouiCOM.Matrix matrix;
            // The item lookup and the cast sit outside the try, so an unknown item UID or a
            // non-matrix item throws to the caller instead of returning false.
            item = this.m_SboForm.Items.Item(formItem);

            matrix = (SAPbouiCOM.Matrix)item.Specific;
            try
            {
                // True when the matrix holds at least one row; an error while reading RowCount
                // returns false and shows a status message.
                return matrix.RowCount > 0;
            }
            catch (Exception ex)
            {
                log.Error(string.Concat("CheckMatrixRowExists(): Error[Error Mess=", ex, "]"));
                log.Debug("CheckMatrixRowExists() FormItem - " + formItem);
                this.m_ParentAddon.SboApplication.StatusBar.SetText("Row could not be found in the form matrix.", BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                return false;
            }
            finally
            {
                item = null;
                matrix = null;
            }
        }

        /// <summary>
        /// Check Grid Row at least one exists
        /// </summary>
        protected bool CheckGridRowExists(string formItem)
        {
            SAPbouiCOM.Item item;
            SAPbouiCOM.Grid grid;

            // As in the matrix check, the lookup and the Grid cast throw to the caller when they
            // fail.
            item = this.m_SboForm.Items.Item(formItem);
            grid = (SAPbouiCOM.Grid)item.Specific;

            try
            {
                return grid.Rows.Count > 0;
            }
            catch (Exception ex)
            {
                log.Error(string.Concat("CheckGridRowExists(): Error[Error Mess=", ex, "]"));
                log.Debug("CheckGridRowExists() FormItem - " + formItem);
                this.m_ParentAddon.SboApplication.StatusBar.SetText("Row could not be found in the form grid.", BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                return false;
            }
            finally
            {
                item = null;
                grid = null;
            }
        }

        /// <summary>
        /// Gets the value from an SAP EditText
        /// </summary>
        protected string GetSAPEditTextValue(string formItem)
        {
            SAPbouiCOM.Item item = null;
            SAPbouiCOM.EditText editText = null;

            try
            {
                // IndexOf limited to the first two characters makes this true only for UIDs that
                // start with "U_". Those items are looked up on the form whose type is the negated
                // type, found by Type minus twice Type (139 gives -139), with the same TypeCount;
                // the messages call it the User Defined Field form.
                if (formItem.Length >= 2 && formItem.IndexOf("U_", 0, 2) >= 0)
                {
                    item = this.SBO_Application.Forms.GetFormByTypeAndCount(this.m_SboForm.Type - (this.m_SboForm.Type * 2), this.m_SboForm.TypeCount).Items.Item(formItem);
                }
                else
                {
                    item = this.m_SboForm.Items.Item(formItem);
                }
                // The item must be an EditText, otherwise the cast throws and the catch below
                // handles it.
                editText = (SAPbouiCOM.EditText)item.Specific;

                return editText.Value;
            }
            catch (Exception ex)
            {
                log.Error(string.Concat("GetSAPEditTextValue(): Error[Error Mess=", ex, "]"));
                log.Debug("GetSAPEditTextValue() FormItem - " + formItem);
                this.m_ParentAddon.SboApplication.StatusBar.SetText("Value could not be retrieved from form. Ensure User Defined Field form is visible.", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                // On failure an empty string is returned, which callers cannot tell apart from a
                // field that is actually empty.
                return "";
            }
            finally
            {
                item = null;
            }
        }

        /// <summary>
        /// Gets the value from an SAP CheckBox
        /// </summary>
        protected bool GetSAPCheckBoxValue(string formItem)
        {
            bool val;
            try
            {
                SAPbouiCOM.CheckBox check;
                SAPbouiCOM.Item item;

                // Check boxes are looked up only on this form, with no "U_" routing.
                item = this.m_SboForm.Items.Item(formItem);
                check = (SAPbouiCOM.CheckBox)item.Specific;

                // The result mirrors Checked, and any failure reads as unchecked.
                if (check.Checked)
                { val = true; }
                else
                { val = false; }

                return val;
            }
            catch (Exception ex)
            {
                log.Error(string.Concat("GetSAPCheckBoxValue(): Error[Error Mess=", ex, "]"));
                log.Debug("GetSAPCheckBoxValue() FormItem - " + formItem);
                this.m_ParentAddon.SboApplication.StatusBar.SetText("Value could not be retrieved from form.", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                return false;
            }
        }

        /// <summary>
        /// Gets the value from an SAP Option Button
        /// </summary>
        protected bool GetSAPOptionButtonValue(string formItem)
        {
            bool val;
            try
            {
                SAPbouiCOM.OptionBtn optionButton;
                SAPbouiCOM.Item item;

                // Option buttons are looked up only on this form, and any failure reads as not
                // selected.
                item = this.m_SboForm.Items.Item(formItem);
                optionButton = (SAPbouiCOM.OptionBtn)item.Specific;

                if (optionButton.Selected)
                { val = true; }
                else
                { val = false; }

                return val;
            }
            catch (Exception ex)
            {
                log.Error(string.Concat("GetSAPOptionButtonValue(): Error[Error Mess=", ex, "]"));
                log.Debug("GetSAPOptionButtonValue() FormItem - " + formItem);
                this.m_ParentAddon.SboApplication.StatusBar.SetText("Value could not be retrieved from form.", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                return false;
            }
        }

        /// <summary>
        /// Sets the value of an option button
        /// </summary>
        protected void SetSAPOptionButtonValue(string formItem, bool select)
        {
            try
            {
                SAPbouiCOM.OptionBtn optionButton;
                SAPbouiCOM.Item item;

                item = this.m_SboForm.Items.Item(formItem);
                optionButton = (SAPbouiCOM.OptionBtn)item.Specific;

                // The flag is written to Selected, with no check of the button's current state.
                if (select)
                { optionButton.Selected = true; }
                else
                { optionButton.Selected = false; }
            }
            catch (Exception ex)
            {
                log.Error(string.Concat("SetSAPOptionButtonValue(): Error[Error Mess=", ex, "]"));
                log.Debug("SetSAPOptionButtonValue() FormItem - " + formItem);
                this.m_ParentAddon.SboApplication.StatusBar.SetText("Value could not be set on form.", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        /// <summary>
        /// Sets the value of an SAP EditText
        /// </summary>
        protected void SetSAPEditTextValue(string formItem, string val)
        {
            SAPbouiCOM.Item item = null;

            try
            {
                // The same "U_" prefix routing to the negated-type form applies here as in
                // GetSAPEditTextValue.
                if (formItem.Length >= 2 && formItem.IndexOf("U_", 0, 2) >= 0)
                {
                    item = this.SBO_Application.Forms.GetFormByTypeAndCount(this.m_SboForm.Type - (this.m_SboForm.Type * 2), this.m_SboForm.TypeCount).Items.Item(formItem);
                }
                else
                {
                    item = this.m_SboForm.Items.Item(formItem);
                }

                ((EditText)item.Specific).Value = val;
            }
            catch (Exception ex)
            {
                log.Error(string.Concat("SetSAPEditTextValue(): Error[Error Mess=", ex, "]"));
                log.Debug("SetSAPEditTextValue() FormItem - " + formItem + ", Value-" + val);
                // Exceptions whose message contains "General Failure" are logged but produce no
                // status-bar message; all others also show one to the user.
                if (!ex.Message.Contains("General Failure"))
                {
                    this.m_ParentAddon.SboApplication.StatusBar.SetText("Value could not be set on form. Ensure User Defined Field form is visible.", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
            finally
            {
                item = null;
            }
        }

        /// <summary>
        /// Sets the value of an SAP CheckBox
        /// </summary>
        protected void SetSAPCheckBoxValue(string formItem, bool check)
        {
            try
            {
                SAPbouiCOM.CheckBox checkBox;
                SAPbouiCOM.Item item;

                // This needs a CheckBox item on this form; a failure shows a medium-length status
                // message.
                item = this.m_SboForm.Items.Item(formItem);
                checkBox = (SAPbouiCOM.CheckBox)item.Specific;

                if (check)
                    checkBox.Checked = true;
                else
                    checkBox.Checked = false;
            }
            catch (Exception ex)
            {
                log.Error(string.Concat("SetSAPCheckBoxValue(): Error[Error Mess=", ex, "]"));
                log.Debug("SetSAPCheckBoxValue() FormItem - " + formItem);
                this.m_ParentAddon.SboApplication.StatusBar.SetText("Value could not be set on form.", BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
            }
        }

        /// <summary>
        /// Sets the enabled value of an SAP Form Item
        /// </summary>
        protected void EnableSAPFormItem(string formItem, bool enable)
        {
            SAPbouiCOM.Item item = null;

            try
            {
                // Enabling follows the "U_" routing as well, so fields on the negated-type form
                // can be switched too.
                if (formItem.Length >= 2 && formItem.IndexOf("U_", 0, 2) >= 0)
                {
                    item = this.SBO_Application.Forms.GetFormByTypeAndCount(this.m_SboForm.Type - (this.m_SboForm.Type * 2), this.m_SboForm.TypeCount).Items.Item(formItem);
                }
                else
                {
                    item = this.m_SboForm.Items.Item(formItem);
                }
                item.Enabled = enable;
            }
            catch (Exception ex)
            {
                log.Error(string.Concat("EnableSAPFormItem(): Error[Error Mess=", ex, "]"));
                log.Debug("EnableSAPFormItem() FormItem - " + formItem);
                this.m_ParentAddon.SboApplication.StatusBar.SetText("Value could not be disabled on form.", BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
            }
            finally
            {
                item = null;
            }
        }

        /// <summary>
        /// Generates a click on an SAP form item
        /// </summary>
        protected void GenerateClickOnSAPFormItem(string formItem, SAPbouiCOM.BoCellClickType clickType)
        {
            try
            {
                // This simulates a user click of the given kind on the item, so the client raises
                // the matching item events.
                this.m_SboForm.Items.Item(formItem).Click(clickType);
            }
            catch (Exception ex)
            {
                log.Error(string.Concat("GenerateClickOnSAPFormItem(): Error[Error Mess=", ex, "]"));
                log.Debug("GenerateClickOnSAPFormItem() FormItem - " + formItem);
                this.m_ParentAddon.SboApplication.StatusBar.SetText("Value could not receive click event.", BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
            }
        }

        /// <summary>
        /// Generates a button click on an SAP matrix column on forms
        /// </summary>
        protected void GenerateClickOnSAPMatrixFormColumn(string formItem, string colName, int cellNumber, SAPbouiCOM.BoCellClickType clickType)
        {
            SAPbouiCOM.Item item;
            SAPbouiCOM.Matrix matrix;
            SAPbouiCOM.Columns colls;

            // The matrix lookup is outside the try, so only the column and cell access are covered
            // by the catch.
            item = this.m_SboForm.Items.Item(formItem);
            matrix = (SAPbouiCOM.Matrix)item.Specific;
            colls = matrix.Columns;

            try
            {
                (colls.Item(colName)).Cells.Item(cellNumber).Click(clickType);
            }
            catch (Exception ex)
            {
                log.Error(string.Concat("GenerateClickOnSAPMatrixFormColumn(): Error[Error Mess=", ex, "]"));
                log.Debug("GenerateClickOnSAPMatrixFormColumn() FormItem - " + formItem);
                this.m_ParentAddon.SboApplication.StatusBar.SetText("Value could not receive click event.", BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
            }
        }

        /// <summary>
        /// Sets the value of an SAP ComboBox
        /// </summary>
        protected void SetSAPComboBoxValue(string formItem, string val)
        {
            SAPbouiCOM.Item item = null;

            try
            {
                // The combo box follows the same "U_" routing as the edit-text helpers.
                if (formItem.Length >= 2 && formItem.IndexOf("U_", 0, 2) >= 0)
                {
                    item = this.SBO_Application.Forms.GetFormByTypeAndCount(this.m_SboForm.Type - (this.m_SboForm.Type * 2), this.m_SboForm.TypeCount).Items.Item(formItem);
                }
                else
                {
                    item = this.m_SboForm.Items.Item(formItem);
                }

                ((SAPbouiCOM.ComboBox)item.Specific).Select(val, BoSearchKey.psk_ByValue);
            }
            catch (Exception ex)
            {
                log.Error(string.Concat("SetSAPComboBoxValue(): Error[Error Mess=", ex, "]"));
                log.Debug("SetSAPComboBoxValue() FormItem - " + formItem + ", Value-" + val);
                this.m_ParentAddon.SboApplication.StatusBar.SetText("Value could not be set on form. Ensure User Defined Field form is visible.", BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
            }
            finally
            {
                item = null;
            }
        }

        /// <summary>
        /// Gets the value of an SAP ComboBox
        /// </summary>
        protected string GetSAPComboBoxValue(string formItem)
        {
            SAPbouiCOM.Item item = null;
            SAPbouiCOM.ComboBox comboBox = null;
            try
            {
                if (formItem.Length >= 2 && formItem.IndexOf("U_", 0, 2) >= 0)
                {
                    item = this.SBO_Application.Forms.GetFormByTypeAndCount(this.m_SboForm.Type - (this.m_SboForm.Type * 2), this.m_SboForm.TypeCount).Items.Item(formItem);
                }
                else
                {
                    item = this.m_SboForm.Items.Item(formItem);
                }

                comboBox = ((SAPbouiCOM.ComboBox)item.Specific);
                string results = String.Empty;
                // An empty string is returned when no entry is selected; otherwise the selected
                // entry's value (not its description) is returned.
                if (comboBox.Selected != null)
                {
                    results = comboBox.Selected.Value;
                }
                return results;
            }
            catch (Exception ex)
            {
                log.Error(string.Concat("GetSAPComboBoxValue(): Error[Error Mess=", ex, "]"));
                log.Debug("GetSAPComboBoxValue() FormItem - " + formItem);
                this.m_ParentAddon.SboApplication.StatusBar.SetText("Value could not be retrieved from form. Ensure User Defined Field form is visible.", BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                return "";
            }
            finally
            {
                item = null;
                comboBox = null;
            }
        }

        /// <summary>
        /// Sets the value of an SAP StaticText
        /// </summary>
        protected void SetSAPStaticTextValue(string formItem, string val)
        {
            try
            {
                // Static text is set through Caption, because the item has no Value.
                SAPbouiCOM.Item item = this.m_SboForm.Items.Item(formItem);
                ((StaticText)item.Specific).Caption = val;
            }
            catch (Exception ex)
            {
                log.Error(string.Concat("SetSAPStaticTextValue(): Error[Error Mess=", ex, "]"));
                log.Debug("SetSAPStaticTextValue() FormItem - " + formItem + ", Value-" + val);
                this.m_ParentAddon.SboApplication.StatusBar.SetText("Value could not be set on form.", BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
            }
        }

        /// <summary>
        /// Sets the value of an SAP EditText Matrix
        /// </summary>
        protected void SetSAPMatrixEditTextValue(string formItem, string val, string colName, int cellNumber)
        {
            SAPbouiCOM.Column column = null;
            SAPbouiCOM.Columns colls;

            // The item and matrix lookups throw to the caller; only the column and cell work is
            // inside the try.
            SAPbouiCOM.Item item = this.m_SboForm.Items.Item(formItem);
            SAPbouiCOM.Matrix matrix = (SAPbouiCOM.Matrix)item.Specific;
            colls = matrix.Columns;

            try
            {
                column = colls.Item(colName);

                // The column's original Editable state is remembered so the column can be made
                // writable for this one assignment and then restored.
                var editableProp = column.Editable;

                if (!editableProp)
                {
                    column.Editable = true;
                }

                ((EditText)column.Cells.Item(cellNumber).Specific).Value = val;

                // Editable is turned back off only when it was off to begin with, so columns that
                // were already editable are left as they were.
                if (!editableProp)
                {
                    column.Editable = false;
                }
            }
            catch (Exception ex)
            {
                log.Error(string.Concat("SetSAPMatrixEditTextValue(): Error[Error Mess=", ex, "]"));
                log.Debug("SetSAPMatrixEditTextValue() FormItem - " + formItem + ", Value-" + val);
                this.m_ParentAddon.SboApplication.StatusBar.SetText("Value could not be set on form matrix.", BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
            }
            finally
            {
                item = null;
            }
        }

        /// <summary>
        /// Sets the value of an SAP ComboBox Matrix
        /// </summary>
        protected void SetSAPMatrixComboBoxValue(string formItem, string val, string colName, int cellNumber)
        {
            SAPbouiCOM.Column column = null;
            SAPbouiCOM.Columns colls;

            SAPbouiCOM.Item item = this.m_SboForm.Items.Item(formItem);
            SAPbouiCOM.Matrix matrix = (SAPbouiCOM.Matrix)item.Specific;
            colls = matrix.Columns;

            try
            {
                // The cell's ComboBox is chosen by value; a value that is not in its list makes
                // Select throw, which is reported by the catch.
                column = colls.Item(colName);

                ((SAPbouiCOM.ComboBox)column.Cells.Item(cellNumber).Specific).Select(val, BoSearchKey.psk_ByValue);
            }
            catch (Exception ex)
            {
                log.Error(string.Concat("SetSAPMatrixComboBoxValue(): Error[Error Mess=", ex, "]"));
                log.Debug("SetSAPMatrixComboBoxValue() FormItem - " + formItem + ", Value-" + val);
                this.m_ParentAddon.SboApplication.StatusBar.SetText("Value could not be set on form matrix.", BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
            }
            finally
            {
                item = null;
            }
        }

        /// <summary>
        /// Gets the value of an SAP ComboBox Matrix
        /// </summary>
        protected string GetSAPMatrixComboBoxValue(string formItem, string colName, int cellNumber)
        {
            SAPbouiCOM.Column column = null;
            SAPbouiCOM.Columns colls;

            SAPbouiCOM.Item item = this.m_SboForm.Items.Item(formItem);
            SAPbouiCOM.Matrix matrix = (SAPbouiCOM.Matrix)item.Specific;
            colls = matrix.Columns;

            try
            {
                string results = string.Empty;
                column = colls.Item(colName);
                // An empty column returns an empty string without touching the cell index, as does
                // a cell with nothing selected.
                if (column.Cells.Count > 0)
                {
                    SAPbouiCOM.ComboBox cbox = (SAPbouiCOM.ComboBox)column.Cells.Item(cellNumber).Specific;
                    if (cbox.Selected != null)
                    {
                        results = cbox.Selected.Value;
                    }
                }
                return results;
            }
            catch (Exception ex)
            {
                log.Error(string.Concat("GetSAPMatrixComboBoxValue(): Error[Error Mess=", ex, "]"));
                log.Debug("GetSAPMatrixComboBoxValue() FormItem - " + formItem);
                this.m_ParentAddon.SboApplication.StatusBar.SetText("Value could not be retrived from matrix.", BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                return String.Empty;
            }
            finally
            {
                item = null;
            }
        }

        /// <summary>
        /// Gets the value of an SAP EditText Matrix
        /// </summary>
        protected string GetSAPMatrixEditTextValue(string formItem, string colName, int cellNumber, string dataSourceName)
        {
            // The lookups run before the try, so an unknown matrix UID throws to the caller. The
            // value is read from the cell's EditText control.
            SAPbouiCOM.Item item = this.m_SboForm.Items.Item(formItem);
            SAPbouiCOM.Matrix matrix = (SAPbouiCOM.Matrix)item.Specific;
            SAPbouiCOM.Column column = null;
            SAPbouiCOM.Columns colls = matrix.Columns;

            try
            {
                column = colls.Item(colName);

                return ((EditText)column.Cells.Item(cellNumber).Specific).Value;
            }
            catch (Exception ex)
            {
                log.Error(string.Concat("GetSAPMatrixEditTextValue(): Error[Error Mess=", ex, "]"));
                log.Debug("GetSAPMatrixEditTextValue() FormItem - " + formItem);
                this.m_ParentAddon.SboApplication.StatusBar.SetText("Value could not be retrieved on form matrix.", BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                return String.Empty;
            }
            finally
            {
                item = null;
            }
        }

        /// <summary>
        /// Gets the value of an SAP Checkbox Matrix
        /// </summary>
        protected bool GetSAPMatrixCheckBoxValue(string formItem, string colName, int cellNumber)
        {
            SAPbouiCOM.Item item = this.m_SboForm.Items.Item(formItem);
            SAPbouiCOM.Matrix matrix = (SAPbouiCOM.Matrix)item.Specific;
            SAPbouiCOM.Column column = null;
            SAPbouiCOM.Columns colls = matrix.Columns;

            try
            {
                column = colls.Item(colName);

                // The cell must hold a CheckBox; otherwise the failed cast is reported and false
                // is returned.
                return ((SAPbouiCOM.CheckBox)column.Cells.Item(cellNumber).Specific).Checked;
            }
            catch (Exception ex)
            {
                log.Error(string.Concat("GetSAPMatrixCheckBoxValue(): Error[Error Mess=", ex, "]"));
                log.Debug("GetSAPMatrixCheckBoxValue() FormItem - " + formItem);
                this.m_ParentAddon.SboApplication.StatusBar.SetText("Value could not be retrieved on form matrix.", BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                return false;
            }
            finally
            {
                item = null;
            }
        }

        /// <summary>
        /// Adds a row or multiple rows to SAP Matrix
        /// </summary>
        protected bool AddRowsToSAPMatrix(string formItem, int numOfRows)
        {
            SAPbouiCOM.Item item;
            SAPbouiCOM.Matrix matrix;

            item = this.m_SboForm.Items.Item(formItem);
            matrix = (SAPbouiCOM.Matrix)item.Specific;
            try
            {
                // New rows go at position RowCount + 1, after the last existing row. For example,
                // 3 existing rows and numOfRows 2 add rows 4 and 5.
                matrix.AddRow(numOfRows, matrix.RowCount + 1);
                return true;
            }
            catch (Exception ex)
            {
                log.Error(string.Concat("AddRowsToSAPMatrix(): Error[Error Mess=", ex, "]"));
                log.Debug("AddRowsToSAPMatrix() FormItem - " + formItem);
                this.m_ParentAddon.SboApplication.StatusBar.SetText("A new row could not be added to the form matrix.", BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                return false;
            }
            finally
            {
                item = null;
                matrix = null;
            }
        }

        /// <summary>
        /// Remove the currently selected row from Matrix
        /// </summary>
        protected bool RemoveRowFromSAPMatrix(string formItem)
        {
            SAPbouiCOM.Item item;
            SAPbouiCOM.Matrix matrix;

            item = this.m_SboForm.Items.Item(formItem);
            matrix = (SAPbouiCOM.Matrix)item.Specific;
            int selectedRow = 0;

            try
            {
                // GetNextSelectedRow from 0 in row order returns the first selected row, or -1
                // when no row is selected, in which case nothing is deleted and false is returned.
                selectedRow = matrix.GetNextSelectedRow(0, BoOrderType.ot_RowOrder);
                if (selectedRow > -1)
                {
                    matrix.DeleteRow(selectedRow);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                log.Error(string.Concat("RemoveRowFromSAPMatrix(): Error[Error Mess=", ex, "]"));
                log.Debug("RemoveRowFromSAPMatrix() FormItem - " + formItem);
                this.m_ParentAddon.SboApplication.StatusBar.SetText("The row could not be removed from the form matrix.", BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                return false;
            }
            finally
            {
                item = null;
                matrix = null;
            }
        }

        /// <summary>
        /// Remove all rows from Matrix
        /// </summary>
        protected void DeleteAllRowsFromSAPMatrix(string formItem)
        {
            SAPbouiCOM.Item item;
            SAPbouiCOM.Matrix matrix;

            item = this.m_SboForm.Items.Item(formItem);
            matrix = (SAPbouiCOM.Matrix)item.Specific;
            try
            {
                // Clear empties the whole matrix in one call. Any failure is reported on the
                // status bar, but the caller is not told.
                matrix.Clear();
            }
            catch (Exception ex)
            {
                log.Error(string.Concat("DeleteAllRowsFromSAPMatrix(): Error[Error Mess=", ex, "]"));
                log.Debug("DeleteAllRowsFromSAPMatrix() FormItem - " + formItem);
                this.m_ParentAddon.SboApplication.StatusBar.SetText("The rows could not be removed from the form matrix.", BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
            }
            finally
            {
                item = null;
                matrix = null;
            }
        }
        #endregion

        #region Grid Methods

        /// <summary>
        /// Gets the value of an SAP EditText Grid
        /// </summary>
        protected string GetSAPGridEditTextValue(string formItem, string colName, int cellNumber)
        {
            SAPbouiCOM.Item item = this.m_SboForm.Items.Item(formItem);
            SAPbouiCOM.Grid grid = (SAPbouiCOM.Grid)item.Specific;
            SAPbouiCOM.Column column = null;
            SAPbouiCOM.GridColumns colls = grid.Columns;

            try
            {
                // The column must be an EditTextColumn, and cellNumber is the grid row passed to
                // GetText. A failed cast returns an empty string.
                return ((EditTextColumn)grid.Columns.Item(colName)).GetText(cellNumber);
            }
            catch (Exception ex)
            {
                log.Error(string.Concat("GetSAPGridEditTextValue(): Error[Error Mess=", ex, "]"));
                log.Debug("GetSAPGridEditTextValue() FormItem - " + formItem);
                this.m_ParentAddon.SboApplication.StatusBar.SetText("Value could not be retrieved on form grid.", BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                return String.Empty;
            }
        }

        /// <summary>
        /// Sets the value of an SAP SetEditText Grid
        /// </summary>
        protected void SetSAPGridEditTextValue(string formItem, string val, string colName, int cellNumber)
        {
            SAPbouiCOM.Item item = this.m_SboForm.Items.Item(formItem);
            SAPbouiCOM.Grid grid = (SAPbouiCOM.Grid)item.Specific;
            SAPbouiCOM.GridColumns colls = grid.Columns;

            try
            {
                ((SAPbouiCOM.EditTextColumn)grid.Columns.Item(colName)).SetText(cellNumber, val);
            }
            catch (Exception ex)
            {
                log.Error(string.Concat("SetSAPGridEditTextValue(): Error[Error Mess=", ex, "]"));
                log.Debug("SetSAPGridEditTextValue() FormItem - " + formItem);
                this.m_ParentAddon.SboApplication.StatusBar.SetText("Value could not be set on form grid.", BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
            }
        }
        #endregion

        #region Language

        /// <summary>
        /// LoadDefaultUserLanguage reads the current user's default language from the preferences
        /// user table and stores it as the add-on-wide selected language. The table is opened
        /// before the try, so a failure there escapes to the caller.
        /// </summary>
        protected void LoadDefaultUserLanguage()
        {
            ///Custom User Table
            SAPbobsCOM.UserTable oUserTable = this.SBO_Company.UserTables.Item(USER_PREFERENCES_TABLE);

            try
            {
                // The form is frozen while the lookup runs, and the finally block unfreezes it
                // even when an error occurs.
                this.SboForm.Freeze(true);
                //Getkey
                if (!oUserTable.GetByKey(this.SBO_Company.UserName))
                {
                    // When the user name has no row, the manager row supplies the default instead.
                    oUserTable.GetByKey(MANAGER_OVERRIDE);
                }

                // Assigning through the setter writes to the parent add-on without calling the
                // getter, so the getter's lazy load cannot recurse back into this method.
                this.SelectedLanguage = oUserTable.UserFields.Fields.Item(USER_DEFAULT_LANGUAGE).Value.ToString();
            }
            catch (Exception ex)
            {
                // Errors are shown to the user through HandleException, which needs the static
                // application field from an earlier InitializeObject.
                HandleException(ex.Message.ToString(), ex);
            }
            finally
            {
                if (oUserTable != null)
                {
                    // The user table COM object is released in the finally block, so it is freed
                    // on both success and error.
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oUserTable);
                    oUserTable = null;
                }
                this.SboForm.Freeze(false);
            }
        }
        #endregion

        #region Screen Helper Methods

        /// <summary>
        /// VerifyUDFSystemForm returns true when the negated-type form can be found. Otherwise it
        /// activates menu "6913" and brings back the positive-type form, returning true if that
        /// works; when both attempts fail it warns the user and returns false.
        /// </summary>
        protected bool VerifyUDFSystemForm(int formType, int formCount)
        {
            try
            {
                //Check that this is available
                log.Debug(System.DateTime.Now.ToString().Trim() + ":" + System.DateTime.Now.Millisecond.ToString().Trim() + " Calling User Defined Field screen.");
                // The result is discarded; only whether the lookup throws matters. formType * -1
                // gives the same negated type as the Type minus twice Type used in the field
                // helpers.
                this.m_ParentAddon.SboApplication.Forms.GetFormByTypeAndCount(formType * -1, formCount);
                log.Debug(System.DateTime.Now.ToString().Trim() + ":" + System.DateTime.Now.Millisecond.ToString().Trim() + " User Defined Field screen displayed.");
                return true;
            }
            catch
            {
                log.Error(System.DateTime.Now.ToString().Trim() + ":" + System.DateTime.Now.Millisecond.ToString().Trim() + " User defined fields form not visible.");
                try
                {
                    this.m_ParentAddon.SboApplication.Menus.Item("6913").Activate();
                    // After the menu activation, the form with the positive type and the same
                    // count is selected so that it becomes the active form again.
                    this.m_ParentAddon.SboApplication.Forms.GetFormByTypeAndCount(formType, formCount).Select();
                    return true;
                }
                catch
                {
                    // Both a modal message box and a status-bar error are shown before false is
                    // returned.
                    this.m_ParentAddon.SboApplication.MessageBox("UDF Form is currently not visible.", 0, "OK");
                    this.m_ParentAddon.SboApplication.StatusBar.SetText("UDF Form is currently not visible.", BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                    return false;
                }
            }
        }

        #endregion
    }
}
