/*
 * Describes one approval line as a child user-defined object of ZEDS_APPROVAL, mapped column by
 * column through attributes. ParentType and ParentCollectionName tie each line back to the header
 * type and to its Approvals list, and ZEDS_APPROVAL.IsAuthorized reads ApproverId from these
 * lines. Besides level, status, approver, role, rule and comments, it holds three parallel groups
 * of notification fields.
 */
using System;
using B1WebClientAPI.DOL;
using B1WebClientAPI.DOL.Attributes;

namespace Approvals.DOL
{
    [UdoObject(ElementName = "ZEDS_APPROVALS")]
    public class ZEDS_APPROVALS : UdoObject
    {
        /// <summary>
        /// Read-only like LineId, and typed int here although the header declares its DocEntry as a
        /// string.
        /// </summary>
        [B1ObjectColumn(IsReadOnly = true)]
        public int DocEntry { get; set; }

        /// <summary>
        /// LineId, not DocEntry, carries the key attribute on this line type.
        /// </summary>
        [B1ObjectColumn(IsReadOnly = true), B1ObjectKey]
        public int LineId { get; set; }

        [B1ObjectColumn(ElementName = "U_Level")]
        public int Level { get; set; }

        [B1ObjectColumn(ElementName = "U_Status")]
        public string Status { get; set; }

        [B1ObjectColumn(ElementName = "U_ApproverId")]
        public string ApproverId { get; set; }

        [B1ObjectColumn(ElementName = "U_ApproverRoleId")]
        public string ApproverRoleId { get; set; }

        [B1ObjectColumn(ElementName = "U_RuleId")]
        public string RuleId { get; set; }

        [B1ObjectColumn(ElementName = "U_Comments")]
        public string Comments { get; set; }

        [B1ObjectColumn(ElementName = "U_ModifedBy")]
        public string ModifedBy { get; set; }

        /// <summary>
        /// Each Notified group (Apprvr, Reject, Apprvd) repeats the same shape: a string field, a
        /// nullable date, and two Eml strings, one plain and one ending in D.
        /// </summary>
        [B1ObjectColumn(ElementName = "U_NotifiedApprvr")]
        public string NotifiedApprvr { get; set; }

        [B1ObjectColumn(ElementName = "U_NotifiedApprvrDate")]
        public DateTime? NotifiedApprvrDate { get; set; }

        [B1ObjectColumn(ElementName = "U_NotifiedApprvrEml")]
        public string NotifiedApprvrEml { get; set; }

        [B1ObjectColumn(ElementName = "U_NotifiedApprvrEmlD")]
        public string NotifiedApprvrEmlD { get; set; }

        [B1ObjectColumn(ElementName = "U_NotifiedReject")]
        public string NotifiedReject { get; set; }

        [B1ObjectColumn(ElementName = "U_NotifiedRejectDate")]
        public DateTime? NotifiedRejectDate { get; set; }

        [B1ObjectColumn(ElementName = "U_NotifiedRejectEml")]
        public string NotifiedRejectEml { get; set; }

        [B1ObjectColumn(ElementName = "U_NotifiedRejectEmlD")]
        public string NotifiedRejectEmlD { get; set; }

        [B1ObjectColumn(ElementName = "U_NotifiedApprvd")]
        public string NotifiedApprvd { get; set; }

        [B1ObjectColumn(ElementName = "U_NotifiedApprvdDate")]
        public DateTime? NotifiedApprvdDate { get; set; }

        [B1ObjectColumn(ElementName = "U_NotifiedApprvdEml")]
        public string NotifiedApprvdEml { get; set; }

        [B1ObjectColumn(ElementName = "U_NotifiedApprvdEmlD")]
        public string NotifiedApprvdEmlD { get; set; }

        public override Type ParentType
        {
            get { return typeof(ZEDS_APPROVAL); }
        }

        public override string ParentCollectionName
        {
            // Must match the header's property name Approvals, the List that holds these lines.
            get { return "Approvals"; }
        }

        public ZEDS_APPROVALS()
        {
        }

        /// <summary>
        /// Carries no column attribute, unlike every other data property on this type.
        /// </summary>
        public string CurrentUser { get; set; }
    }
}
