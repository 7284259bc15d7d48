/*
 * Describes an expense type: its code, name, category, GL account fields, availability, help text
 * and the segment and dimension entries used to display its GL account. The constructor fills
 * placeholder defaults but leaves SegmentDimensions null. SegmentDimensions must therefore be
 * assigned before GLAccountSegmentDisplay is called.
 */
using B1ExpensePortal.DOL.Constants;
using B1ExpensePortal.DOL.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace B1ExpensePortal.DOL.Models
{
    public class ExpenseType
    {
        #region constructors

        /// <summary>
        /// AvailableFor defaults to Both ("B"), InfoReqd to "F", and Name, Type and GLAcct to "0".
        /// </summary>
        public ExpenseType(): base()
        {
            InfoReqd = "F";
            Name = "0";
            Type = "0";
            GLAcct = "0";
            AvailableFor = B1ExpensePortal.DOL.Constants.AvailableFor.Both;
        }

        #endregion

        public string Code { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string InfoReqd { get; set; }
        public string NaturalAccount { get; set; }
        public string GLAcct { get; set; }
        public string GLAcctDisplay { get; set; }
        public string AvailableFor { get; set; }
        public bool Active { get; set; }
        public string Help { get; set; }
        public string CatName { get; set; }
        public string CatCode { get; set; }

        public int SortOrder { get; set; }

        public List<ISegmentDimension> SegmentDimensions { get; set; }

        /// <summary>
        /// Starts with NaturalAccount and appends "-" plus Value for each entry whose IsSegment is
        /// true, in list order. The foreach casts each entry to ExpenseTypeSegmentDimension, so a
        /// UserSegmentDimension in the list throws InvalidCastException. Example: "6100" with
        /// segments "20" and "300" and one dimension gives "6100-20-300".
        /// </summary>
        public String GLAccountSegmentDisplay()
        {
            var res = new StringBuilder();

            res.Append(NaturalAccount);

            foreach (ExpenseTypeSegmentDimension segmentDimension in SegmentDimensions)
            {
                if (segmentDimension.IsSegment)
                {
                    res.Append("-");
                    res.Append(segmentDimension.Value);
                }
            }

            if (res.ToString() == string.Empty)
            {
                return string.Empty;
            }
            else
            {
                return res.ToString();
            }
        }
    }
}
