/*
 * Treats expense types with the same Code as equal and hashes that Code, so hashed collections
 * keep one entry per code.
 */
using B1ExpensePortal.DOL.Models;
using System.Collections;
using System.Collections.Generic;

namespace B1ExpensePortal.BLL.Utility {
    public class ExpenseTypeComparer : IEqualityComparer<ExpenseType>
    {

        public bool Equals(ExpenseType x, ExpenseType y)
        {
            return x.Code == y.Code;
        }

        public int GetHashCode(ExpenseType obj)
        {
            return obj.Code.GetHashCode();                        
        }
    }

}
