/*
 * Models an expense request as a user-defined object. Both the UdoObjectAttribute and UdoName give
 * it the name ZEDS_EXPREQUEST. Column attributes map each header property to an element name, and
 * collection attributes map the four child lists: lines, header attachments, line attachments and
 * GL allocations. The constructor sets defaults and creates empty child lists so callers can add
 * to them at once. Total is derived from the line estimates whenever lines exist, and
 * HideFromDashboard falls back to No when unset.
 */
using B1ExpensePortal.DOL.Constants;
using B1ExpensePortal.DOL.Interfaces;
using B1WebClientAPI.DOL;
using B1WebClientAPI.DOL.Attributes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Script.Serialization;

namespace B1ExpensePortal.DOL
{
    [UdoObjectAttribute(ElementName = "ZEDS_EXPREQUEST")]
    public class ExpenseRequest : UdoObject, IExpense
    {
        #region fields

        decimal _total;
        string _hideFromDashboard;
        #endregion fields

        #region constructors

        /// <summary>
        /// Series starts as "-1". Handwritten and HideFromDashboard start as "N". All four child
        /// lists are created non-null so the Total getter and callers can enumerate them without
        /// null checks.
        /// </summary>
        public ExpenseRequest(): base()
        {
           Series = "-1";
           Handwritten = YesNo.No;
           HideFromDashboard = YesNo.No;
           Lines = new List<ExpenseRequestLine>();
           Attachments = new List<ExpenseRequestAttachment>();
           LinesAttachments = new List<ExpenseRequestLineAttachment>();
           GLAllocations = new List<ExpenseRequestGLAllocation>();
        }

        #endregion constructors


        #region system properties

        #region IExpense members

        [B1ObjectColumnAttribute]
        public DateTime? CreateDate { get; set; }

        [B1ObjectColumnAttribute]
        public DateTime? UpdateDate { get; set; }

        [B1ObjectColumnAttribute]
        public string DocNum { get; set; }

        /// <summary>
        /// DocEntry is the only property here marked with B1ObjectKeyAttribute.
        /// </summary>
        [B1ObjectColumnAttribute]
        [B1ObjectKeyAttribute]
        public string DocEntry { get; set; }

        [B1ObjectColumnAttribute]
        public string Series { get; set; }

        [B1ObjectColumnAttribute(ElementName = "U_Branch")]
        public string Branch { get; set; }

        [B1ObjectColumnAttribute(ElementName = "Handwrtten")]
        public string Handwritten { get; set; }

        [B1ObjectColumnAttribute(ElementName = "U_OwnerBP")]
        public string OwnerBP { get; set; }

        [B1ObjectColumnAttribute(ElementName = "U_Status")]
        public string Status { get; set; }

        [B1ObjectColumnAttribute(ElementName = "U_Submitted")]
        public DateTime? Submitted { get; set; }

        [B1ObjectColumnAttribute(ElementName = "U_Purpose")]
        public string Purpose { get; set; }

        [B1ObjectColumnAttribute(ElementName = "U_EmpComments")]
        public string EmpComments { get; set; }

        [B1ObjectColumnAttribute(ElementName = "U_ManComments")]
        public string ManComments { get; set; }

        [B1ObjectColumnAttribute(ElementName = "U_From")]
        public DateTime? From { get; set; }

        [B1ObjectColumnAttribute(ElementName = "U_To")]
        public DateTime? To { get; set; }

        [B1ObjectColumnAttribute(ElementName = "U_FormKey")]
        public string ClaimId { get; set; }

        /// <summary>
        /// The getter replaces a null, empty or whitespace value with "N" and stores it, so reads
        /// never return blank. The setter accepts any value, including null.
        /// </summary>
        [B1ObjectColumnAttribute(ElementName = "U_HideFromDashboard")]
        public string HideFromDashboard {
            get {
                if (string.IsNullOrWhiteSpace(_hideFromDashboard))
                    _hideFromDashboard = YesNo.No;
                return _hideFromDashboard;
            }
            set {
                _hideFromDashboard = value;
            }
        }

        [B1ObjectColumnAttribute(ElementName = "U_ProjectCode")]
        public string ProjectCode { get; set; }
        /// <summary>
        /// ExpenseCategory, OwnerDetails and ReadyToPO carry no column attribute, unlike the header
        /// properties around them.
        /// </summary>
        public String ExpenseCategory { get; set; }


        #endregion

        public DocOwnerDetails OwnerDetails {
            get;
            set;
        }

        #endregion system properties

        #region business proerties

        /// <summary>
        /// Total is excluded from both JavaScriptSerializer and Json.NET output. With at least one
        /// line, the getter sums every line's Estimate, counting a null estimate as zero, and
        /// caches the sum in _total. With no lines, it returns whatever was last set or cached.
        /// Example: estimates 120.50, null and 30 give 150.50. Lines must not be null, or the
        /// getter throws.
        /// </summary>
        [ScriptIgnore]
        [JsonIgnore]
        public decimal Total {
            get {
                if (Lines.Count > 0) {
                    _total = 0;
                    foreach (ExpenseRequestLine l in Lines) {
                        _total += l.Estimate.HasValue ? l.Estimate.Value : Decimal.Zero;
                    }
                    return _total;
                } else { return _total; }
            }
            set {
                try {
                    _total = value;
                } catch (Exception) {
                    _total = 0;
                }
            }
        }

        /// <summary>
        /// Element names of the child collections; each list starts empty from the constructor.
        /// </summary>
        [B1ObjectCollectionAttribute(ElementName = "ZEDS_EXPREQLINESCollection")]
        public List<ExpenseRequestLine> Lines {
            get;
            set;
        }

        [B1ObjectCollectionAttribute(ElementName = "ZEDS_EXPREQATTCollection")]
        public List<ExpenseRequestAttachment> Attachments {
            get;
            set;
        }

        [B1ObjectCollectionAttribute(ElementName = "ZEDS_EXPREQATTLINECollection")]
        public List<ExpenseRequestLineAttachment> LinesAttachments {
            get;
            set;
        }

        [B1ObjectCollectionAttribute(ElementName = "ZEDS_EXPREQGLALLOCCollection")]
        public List<ExpenseRequestGLAllocation> GLAllocations {
            get;
            set;
        }

        #endregion business properties

        #region methods

        /// <summary>
        /// Returns the same name as the UdoObjectAttribute on the class, so the two must be kept
        /// equal.
        /// </summary>
        public override string UdoName {
            get {
                return "ZEDS_EXPREQUEST";
            }
        }

        public string ReadyToPO { get; set; }

        #endregion

    }
}
