/*
 * Treats two GL accounts as equal when all ten segments, Segment0 through Segment9, match; usable
 * with Distinct, HashSet and similar. Both arguments must be non-null.
 */
using B1ExpensePortal.DOL;
using B1ExpensePortal.DOL.Models;
using System.Collections;
using System.Collections.Generic;

namespace B1ExpensePortal.BLL.Utility {
    public class ExpenseGLAccountComparer : IEqualityComparer<ExpenseGLAccount>
    {
        public bool Equals(ExpenseGLAccount x, ExpenseGLAccount y)
        {
           return x.Segment0 == y.Segment0
                  && x.Segment1 == y.Segment1
                  && x.Segment2 == y.Segment2
                  && x.Segment3 == y.Segment3
                  && x.Segment4 == y.Segment4
                  && x.Segment5 == y.Segment5
                  && x.Segment6 == y.Segment6
                  && x.Segment7 == y.Segment7
                  && x.Segment8 == y.Segment8
                  && x.Segment9 == y.Segment9;
        }

        /// <summary>
        /// Hashes Segment0 alone: equal accounts share it, so hashing agrees with Equals, but
        /// accounts that differ only in later segments land in the same bucket.
        /// </summary>
        public int GetHashCode(ExpenseGLAccount obj)
        {
            return obj.Segment0.GetHashCode();
        }
    }

}
