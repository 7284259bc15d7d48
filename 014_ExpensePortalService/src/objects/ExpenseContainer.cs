/*
 * Holds one expense document's identifiers, UDO name, user, employee, approver and vendor codes,
 * together with a parent object of any type, and selects the attachments linked to a chosen
 * request line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using B1ExpensePortal.DOL;

namespace ExpensePortalService.objects
{
    public class ExpenseContainer<T>
    {
        public int LineID { get; set; }
        public int DocEntry { get; set; }
        public string UdoName { get; set; }
        public T ParentObject { get; set; }
        public string UserName { get; set; }
        public string EmployeeName { get; set; }
        public string ApproverName { get; set; }
        public string U_BRASANIX_VendorCode { get; set; }
        public string U_BRASANIX_CIVendorCode { get; set; }

        public List<ExpenseRequestAttachment> ExtractLinkedAttachments(ExpenseRequest request, ExpenseRequestLine selectedLine)
        {
            List<ExpenseRequestAttachment> att = new List<ExpenseRequestAttachment>();

            // A line-attachment record counts only if its BaseLineId equals the selected line's id
            // as text and its Linked value is "Y".
            var linkedLines = request.LinesAttachments.FindAll(x => x.BaseLineId == selectedLine.LineId.ToString() && x.Linked == "Y");
            var linkIds = linkedLines.Select(y => y.BaseAttachId);
            // An attachment is returned when its LineId matches a BaseAttachId from those records;
            // with no matching records the list is empty.
            return request.Attachments.Where(x => linkIds.Contains(x.LineId)).ToList();
        }
    }
   
}
