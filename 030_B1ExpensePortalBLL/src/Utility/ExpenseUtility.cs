/*
 * Helpers that classify an expense GL allocation and that read or write a string property by name
 * through reflection.
 */
using B1ExpensePortal.DOL;
using B1ExpensePortal.DOL.Interfaces;
using B1ExpensePortal.DOL.Models;
using System;
using System.Reflection;

namespace B1ExpensePortal.BLL.Utility {
    public class ExpenseUtility
    {
        /// <summary>
        /// Determines if the GLAllocation is an Expense Request or an Expense Claim
        /// </summary>
        /// <param name="allocation"></param>
        /// <returns></returns>
        public static bool IsRequestAllocation(IExpenseGLAllocation allocation) {
            // Returns true for ExpenseRequestGLAllocation and its subclasses; null and any other
            // type return false.
            if (allocation is ExpenseRequestGLAllocation)
            {
                return true;
            }
            else { 
                return false;
            }
        }

        /// <summary>
        /// Returns null when an argument is missing, when no public property has that name, or when
        /// its value is not a string, so a null result does not mean the property is empty.
        /// </summary>
        public static string GetPropertyValue(Type type, Object instance, string propertyName)
        {
            if (type != null && instance != null && !string.IsNullOrWhiteSpace(propertyName))
            {
                PropertyInfo pi = type.GetProperty(propertyName);
                if (pi != null)
                {
                    return pi.GetValue(instance) as String;
                }
            }
            return null;
        }
        
        /// <summary>
        /// Does nothing when an argument is missing or the property name is unknown; SetValue
        /// throws if the property has no setter or cannot take a string.
        /// </summary>
        public static void SetPropertyValue(Type type, Object instance, string propertyName, String value)
        {
            if (type != null && instance != null && !string.IsNullOrWhiteSpace(propertyName))
            {
                PropertyInfo pi = type.GetProperty(propertyName);
                if (pi != null)
                {
                    pi.SetValue(instance, value);
                }
            }
        }

    }
}
