/*
 * Records how one form is registered: its form type, form name, class name and assembly name, plus
 * a list of event types. The constructor fills that list with five default events. AddEventType,
 * RemoveEventType and HasEventTypeRegistered then adjust or query it, and ClearEventTypes empties
 * it. Callers share the same list through EventTypes.
 */
#region using

using System;
using System.Collections;
using System.Diagnostics;
using System.Reflection;

using log4net;

using SAPbouiCOM;

#endregion

namespace melreTro
{
    public class RegisteredForm
    {

        #region Log Stuff

        // Create a logger for use in this class
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        #region Properties

        private string formType;

        public string FormType
        {
            get { return formType; }
            set { formType = value; }
        }

        private string formName;

        public string FormName
        {
            set { formName = value; }
            get { return formName; }
        }

        private string assemblyName;

        public string AssemblyName
        {
            get { return assemblyName; }
            set { assemblyName = value; }
        }

        private string className;

        public string ClassName
        {
            get { return className; }
            set { className = value; }
        }

        /// <summary>
        /// Holds boxed BoEventTypes values. The getter returns this same list, so callers can
        /// change it directly and skip AddEventType's duplicate check.
        /// </summary>
        private ArrayList eventTypes;

        public ArrayList EventTypes
        {
            get { return eventTypes; }
        }

        #endregion


        #region Constructors

        /// <summary>
        /// formName must not be null, since Trim is called on it for the first log message before
        /// any field is set.
        /// </summary>
        public RegisteredForm(string formType, string formName, string className, string assemblyName) {

            log.Debug("Registering Form " + formName.Trim() + ".");

            // Created before ResetToDefaultEventTypes, which adds to it; without this that call
            // would hit a null list.
            eventTypes = new ArrayList();
            
            ResetToDefaultEventTypes();

            this.formType = formType;
            this.formName = formName;
            this.className = className;
            this.assemblyName = assemblyName;

            log.Debug("Form " + formName.Trim() + " registered.");
        }

        #endregion


        #region RegisteredForm EventTypes

        /// <summary>
        /// Appends the five defaults without clearing or checking for duplicates. Called on a list
        /// that already holds them, it leaves each type in twice; calling ClearEventTypes first
        /// gives exactly five entries.
        /// </summary>
        public void ResetToDefaultEventTypes() {
            eventTypes.Add(BoEventTypes.et_ITEM_PRESSED);
            eventTypes.Add(BoEventTypes.et_FORM_LOAD);
            eventTypes.Add(BoEventTypes.et_FORM_UNLOAD);
            eventTypes.Add(BoEventTypes.et_FORM_DATA_ADD);
            eventTypes.Add(BoEventTypes.et_FORM_DATA_UPDATE);
        }

        public void ClearEventTypes() {
            eventTypes.Clear();
        }

        /// <summary>
        /// Adds only when absent, so repeated calls keep one entry per type.
        /// </summary>
        public void AddEventType(BoEventTypes type) {
            if (!HasEventTypeRegistered(type)) {
                eventTypes.Add(type);
            }
        }

        /// <summary>
        /// ArrayList.Remove drops only the first matching entry, so a type that was added twice
        /// stays in the list once.
        /// </summary>
        public void RemoveEventType(BoEventTypes type) {
            if (HasEventTypeRegistered(type)) {
                eventTypes.Remove(type);
            }
        }

        /// <summary>
        /// Contains compares the boxed enum values with Equals, so matching is by value.
        /// </summary>
        public bool HasEventTypeRegistered(BoEventTypes type) {
            if (eventTypes.Contains(type)) {
                return true;
            } else {
                return false;
            }
        }
        #endregion

    }
}
