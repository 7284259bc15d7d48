/*
 * Common fields for events pushed to portal clients; AlertId gives a new GUID on every read.
 */
using System;
using static B1ServerEnabler.Utils.Utility;

namespace Portals.Shared.PushClient
{
    public class BasePortalEvent
    {
        public string DocEntry { get; set; }
        public int ObjectType { get; set; }
        public SBOTransactionTypeEnum TransactionType { get; set; }
        public string Comments { get; set; }
        public string Group { get; set; }

        public string AlertId
        {
            get
            {
                return Guid.NewGuid().ToString();
            }
        }
    }
}
