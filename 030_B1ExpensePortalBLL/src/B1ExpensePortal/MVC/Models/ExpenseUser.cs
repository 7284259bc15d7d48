/*
 * Code and name pair for one expense user, as loaded by CreditCardImport.
 */
using System;

namespace B1ExpensePortal.MVC.Models
{
    public class ExpenseUser {
        public String Code { get; set; }

        public String Name { get; set; }
    }
}
