/*
 * Describes an approval header as a user-defined object whose properties map to B1 columns through
 * attributes, with DocEntry as the key and a child collection of approval lines. The constructor
 * seeds defaults and an empty line list, and IsAuthorized scans those lines to decide whether a
 * given user is one of the listed approvers.
 */
using System;
using System.Collections.Generic;
using B1WebClientAPI.DOL;
using B1WebClientAPI.DOL.Attributes;

namespace Approvals.DOL
{
    [UdoObject(ElementName = "ZEDS_APPROVAL")]
    public class ZEDS_APPROVAL : UdoObject
    {
        [B1ObjectColumn]
        public DateTime? CreateDate { get; set; }

        [B1ObjectColumn]
        public DateTime? UpdateDate { get; set; }

        [B1ObjectColumn]
        public string DocNum { get; set; }

        [B1ObjectColumn, B1ObjectKey]
        public string DocEntry { get; set; }

        [B1ObjectColumn]
        public string Series { get; set; }

        [B1ObjectColumn(ElementName = "Handwrtten")]
        public string Handwritten { get; set; }

        [B1ObjectColumn(ElementName = "U_LinkedEntry")]
        public string LinkedEntry { get; set; }

        [B1ObjectColumn(ElementName = "U_LinkedType")]
        public string LinkedType { get; set; }

        [B1ObjectColumn(ElementName = "U_ModifiedBy")]
        public string ModifiedBy { get; set; }

        [B1ObjectColumn(ElementName = "U_Status")]
        public string Status { get; set; }

        [B1ObjectColumn(ElementName = "U_ApprovalLevel")]
        public int ApprovalLevel { get; set; }

        /// <summary>
        /// Each ZEDS_APPROVALS line points back here through its ParentCollectionName, which
        /// returns this property's name, Approvals.
        /// </summary>
        [B1ObjectCollection(ElementName = "ZEDS_APPROVALSCollection")]
        public List<ZEDS_APPROVALS> Approvals { get; set; }

        public override string UdoName
        {
            get
            {
                return "ZEDS_APPROVAL";
            }
        }

        /// <summary>
        /// Every new instance starts with Series "-1" and Handwritten "N", and the list starts
        /// empty rather than null so lines can be added at once.
        /// </summary>
        public ZEDS_APPROVAL()
        {
            Series = "-1";
            Handwritten = "N";
            Approvals = new List<ZEDS_APPROVALS>();
        }

        /// <summary>
        /// Returns true only when the list is non-null, non-empty and some line's ApproverId equals
        /// userid by plain string equality; Status and Level are not consulted. Example: with lines
        /// whose ApproverId values are "5" and "7", userid "7" gives true and "9" gives false.
        /// </summary>
        public bool IsAuthorized(string userid)
        {
            if (Approvals != null && Approvals.Count > 0)
            {
                if (Approvals.Find(x => x.ApproverId == userid) != null)
                    return true;
                else return false;
            }
            else return false;
        }
    }
}
