using System;
using System.Runtime.InteropServices;

namespace SAPbouiCOM
{
    /// <summary>
    /// Application event types
    /// </summary>
    [Guid("DB2EA180-B300-4B72-9587-DCDF8B4AE66B")]
    [TypeIdentifier("6048236a-956d-498d-a6f1-9c81c13ab6e8", "SAPbouiCOM.BoAppEventTypes")]
    public enum BoAppEventTypes
    {
        /// <summary>
        /// Exit or logout
        /// </summary>
        aet_ShutDown = 64,

        /// <summary>
        /// Company changed - after connection or change of connection to another company
        /// </summary>
        aet_CompanyChanged = 65,

        /// <summary>
        /// Language changed - after connection or change of connection to another language
        /// </summary>
        aet_LanguageChanged = 66,

        /// <summary>
        /// "SAP Business One Server" service stopped
        /// </summary>
        aet_ServerTerminition = 67,

        /// <summary>
        /// Font parameters have been changed
        /// Note: only two members of the event structure have valid values: EventType and FontMode.
        /// </summary>
        aet_FontChanged = 129,
    }
}
