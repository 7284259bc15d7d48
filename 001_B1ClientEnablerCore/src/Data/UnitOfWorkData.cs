/*
 * Exposes the transaction ID, action and status of a unit of work. Each is read on every access
 * through an absolute XPath under the payload's uow root.
 */
using B1ServerEnabler.Utils;

namespace B1ClientEnabler.Core.Data
{
    public class UnitOfWorkData : B1Data
    {
        public string TransactionId
        {
            get
            {
                return Utility.GetXPathStringValue(this.Payload, "/uow/transactionId");
            }
        }

        public string UowAction 
        {
            get
            {
                return Utility.GetXPathStringValue(this.Payload, "/uow/action");
            }
        }

        public string UowStatus
        {
            get
            {
                return Utility.GetXPathStringValue(this.Payload, "/uow/status");
            }
        }


    }
}
