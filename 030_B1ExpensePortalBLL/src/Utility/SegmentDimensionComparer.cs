/*
 * Treats segment dimensions with the same Name as equal and hashes that Name, so hashed
 * collections keep one dimension per name.
 */
using B1ExpensePortal.BLL.GL;
using System.Collections;
using System.Collections.Generic;

namespace B1ExpensePortal.BLL.Utility {
    public class SegmentDimensionComparer : IEqualityComparer<SegmentDimension>
    {

        public bool Equals(SegmentDimension x, SegmentDimension y)
        {
            return x.Name == y.Name;
        }

        public int GetHashCode(SegmentDimension obj)
        {
            return obj.Name.GetHashCode();
        }
    }
}
