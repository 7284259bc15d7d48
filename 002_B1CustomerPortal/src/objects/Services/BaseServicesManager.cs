/*
 * Works out, from the strategic partner name read at construction, where partner-specific types
 * and user controls live, and loads the partner's user control into a page. Subclasses supply only
 * the control's file name; LoadUserControl depends on the paths and flag the constructor sets.
 */
using System.Web;
using System.Web.UI;
using B1CustomerPortal.utility;

namespace B1CustomerPortal.objects.Services
{
    public abstract class BaseServicesManager
    {
        /// <summary>
        /// The .ascx file name, used both as the ID searched for on the page and as the file
        /// appended to ControlsPath.
        /// </summary>
        protected abstract string UserControlName { get; }
        protected const string DefaultObjectsPath = "B1CustomerPortal.objects";
        protected const string DefaultControlsPath = "~/controls";
        public bool UserControlEnabled { get; private set; }
        public UserControl CurrentUserControl { get; set; }

        public string ObjectsPath { get; protected set; }
        public string ControlsPath { get; protected set; }
        public string StrategicPartnerName { get; protected set; }
        public string DefaultUserControlPath { get; protected set; }
        
        public BaseServicesManager()
        {
            StrategicPartnerName = "";
            StrategicPartnerName = PortalUtility.GetStrategicPartnerName();
            
            // A partner name of "X" gives "B1CustomerPortal.objects.X" and "~/controls/x" (the
            // partner's controls folder is lower case); an empty name keeps the defaults.
            ObjectsPath = string.IsNullOrEmpty(StrategicPartnerName) ? DefaultObjectsPath : string.Format("{0}.{1}", DefaultObjectsPath, StrategicPartnerName);
            ControlsPath = string.IsNullOrEmpty(StrategicPartnerName) ? DefaultControlsPath : string.Format("{0}/{1}", DefaultControlsPath, StrategicPartnerName.ToLower());
            // Only a non-empty partner name enables the control; with no partner, LoadUserControl
            // never loads one.
            UserControlEnabled = !string.IsNullOrEmpty(StrategicPartnerName);
        }

        /// <summary>
        /// Loads ControlsPath/UserControlName only when a partner is set and the page has no
        /// control with that ID. Otherwise it returns the CurrentUserControl already held, which is
        /// null if nothing was loaded or assigned.
        /// </summary>
        public UserControl LoadUserControl(Page sourcePage)
        {
            if (UserControlEnabled && sourcePage.FindControl(UserControlName) == null)
            {
                CurrentUserControl = sourcePage.LoadControl(string.Format("{0}/{1}", ControlsPath, UserControlName)) as UserControl;
            }
            return CurrentUserControl;
        }
    }
}
