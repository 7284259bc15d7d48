/*
 * An approval notification for expense claims and requests. It adds document and status details to
 * the base event and builds a display line and a relative link from them. Only the two base
 * document types checked below produce text; any other type yields empty strings.
 */
using System;

namespace Portals.Shared.PushClient.Approvals
{
    public class ApprovalEvent: BasePortalEvent
    {     
        public string DocEntry { get; set; }
        public string BaseDocEntry { get; set; }
        public string BaseDocumentType { get; set; }
        public string SubmittedBy { get; set; }
        public ApprovalStatus Status { get; set; }
        public string Comments { get; set; }
        public string[] Groups { get; set; }
        public string ApplicationPath { get; set; }

        /// <summary>
        /// Hides the base property but behaves the same way: every read returns a new GUID, so two
        /// reads never match.
        /// </summary>
        public new string AlertId
        {
            get
            {
                return Guid.NewGuid().ToString();
            }
        }

        // get alert summary line
        public string Summary
        {
            get
            {
                // The templates take the base document number and then the verb, e.g. BaseDocEntry
                // "42" with APPROVED on a request gives "Request 42 approved.".
                string requestTemplate = "Request {0} {1}.";
                string claimTemplate = "Claim {0} {1}.";
                string action = "";

                // A status outside the three enum values leaves action empty, giving a line like
                // "Claim 42 .".
                switch (Status)
                {
                    case ApprovalStatus.PENDING:
                        action = "submitted";
                        break;
                    case ApprovalStatus.APPROVED:
                        action = "approved";
                        break;
                    case ApprovalStatus.REJECTED:
                        action = "rejected";
                        break;
                }

                if (BaseDocumentType == "ZEDS_EXPCLAIM")
                {
                    return string.Format(claimTemplate, BaseDocEntry, action);
                }
                else if (BaseDocumentType == "ZEDS_EXPREQUEST")
                {
                    return string.Format(requestTemplate, BaseDocEntry, action);
                }

                return string.Empty;
            }
        }

        // get DocumentLink
        public string DocumentLink
        {
            get
            {
                if (BaseDocumentType == "ZEDS_EXPCLAIM")
                {
                    // A root ApplicationPath "/" becomes empty to avoid a double slash, e.g.
                    // "/app", BaseDocEntry 42, DocEntry 7 gives
                    // "/app/Expense/ViewClaim/42?approval=7".
                    return string.Format("{0}/Expense/{1}/{2}?approval={3}", ApplicationPath == "/" ? "" : ApplicationPath, "ViewClaim", BaseDocEntry, DocEntry);
                }
                else if (BaseDocumentType == "ZEDS_EXPREQUEST")
                {
                    return string.Format("{0}/Expense/{1}/{2}?approval={3}", ApplicationPath == "/" ? "" : ApplicationPath, "ViewRequest", BaseDocEntry, DocEntry);
                }

                return string.Empty;
            }
        }

        public override string ToString()
        {
            // The "Approved" label shows the Status enum name, so it can read PENDING or REJECTED
            // as well.
            return string.Format("Approval Event: Approval DocEntry = {0}, Base Document Type = {1}, Base DocEntry = {2}, Approved = {3}, Comments = {4}", DocEntry, BaseDocumentType, BaseDocEntry, Status, Comments);
        }
    }

    /// <summary>
    /// The numeric values are fixed explicitly, so reordering the members does not change what they
    /// are stored or compared as.
    /// </summary>
    public enum ApprovalStatus
    {
        PENDING = 0,
        APPROVED = 1,
        REJECTED = 2
    }
}
