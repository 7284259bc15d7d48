/*
 * Holds a GL account's code, name and ten segment values, builds a hyphen-joined display string
 * from the segments, and orders accounts by comparing all twelve fields in turn. GlAcctDisplay is
 * rebuilt on every read, so it reflects the current segment values. AccountCode and AccountName
 * never appear in that display string.
 */
using System;
using System.Linq;
using System.Text;

namespace B1ExpensePortal.DOL.Models
{
    public class ExpenseGLAccount : IComparable<ExpenseGLAccount>
    {
        public string AccountCode
        {
            get; set;
        }

        public string AccountName
        {
            get; set;
        }

        public string Segment0
        {
            get; set;
        }

        public string Segment1
        {
            get; set;
        }

        public string Segment2
        {
            get; set;
        }

        public string Segment3
        {
            get; set;
        }

        public string Segment4
        {
            get; set;
        }

        public string Segment5
        {
            get; set;
        }

        public string Segment6
        {
            get; set;
        }

        public string Segment7
        {
            get; set;
        }

        public string Segment8
        {
            get; set;
        }

        public string Segment9
        {
            get; set;
        }

        /// <summary>
        /// Appends each non-blank segment in order 0 to 9, writing a '-' before every segment
        /// except Segment0. Null or whitespace segments are skipped entirely. Example: Segment0
        /// "4000", Segment1 " ", Segment2 "10" gives "4000-10". When Segment0 is blank, the result
        /// starts with '-', so only Segment3 "A" gives "-A". All segments blank gives an empty
        /// string.
        /// </summary>
        public string GlAcctDisplay
        {
            get
            {
                var s = new StringBuilder();

                if (!string.IsNullOrWhiteSpace(Segment0))
                {
                    s.Append(Segment0);
                }

                if (!string.IsNullOrWhiteSpace(Segment1))
                {
                    s.Append('-');
                    s.Append(Segment1);
                }

                if (!string.IsNullOrWhiteSpace(Segment2))
                {
                    s.Append('-');
                    s.Append(Segment2);
                }

                if (!string.IsNullOrWhiteSpace(Segment3))
                {
                    s.Append('-');
                    s.Append(Segment3);
                }

                if (!string.IsNullOrWhiteSpace(Segment4))
                {
                    s.Append('-');
                    s.Append(Segment4);
                }

                if (!string.IsNullOrWhiteSpace(Segment5))
                {
                    s.Append('-');
                    s.Append(Segment5);
                }

                if (!string.IsNullOrWhiteSpace(Segment6))
                {
                    s.Append('-');
                    s.Append(Segment6);
                }

                if (!string.IsNullOrWhiteSpace(Segment7))
                {
                    s.Append('-');
                    s.Append(Segment7);
                }

                if (!string.IsNullOrWhiteSpace(Segment8))
                {
                    s.Append('-');
                    s.Append(Segment8);
                }

                if (!string.IsNullOrWhiteSpace(Segment9))
                {
                    s.Append('-');
                    s.Append(Segment9);
                }

                return s.ToString();
            }
        }

        /// <summary>
        /// Returns 0 when all twelve fields are equal; otherwise orders by the first of them that
        /// differs, compared ordinally with null first.
        /// </summary>
        public int CompareTo(ExpenseGLAccount expenseAccount)
        {
            // This equality check must come first because First below throws
            // InvalidOperationException when no pair differs; it is also what makes equal accounts
            // return 0. String == is ordinal, matching CompareOrdinal. The argument must not be
            // null, because its fields are read directly.
            if (this.AccountCode == expenseAccount.AccountCode && 
                this.AccountName == expenseAccount.AccountName &&
                this.Segment0 == expenseAccount.Segment0 &&
                this.Segment1 == expenseAccount.Segment1 &&
                this.Segment2 == expenseAccount.Segment2 &&
                this.Segment3 == expenseAccount.Segment3 &&
                this.Segment4 == expenseAccount.Segment4 &&
                this.Segment5 == expenseAccount.Segment5 &&
                this.Segment6 == expenseAccount.Segment6 &&
                this.Segment7 == expenseAccount.Segment7 &&
                this.Segment8 == expenseAccount.Segment8 &&
                this.Segment9 == expenseAccount.Segment9)
            {
                return 0;
            }
            // Zip pairs the twelve fields by position and CompareOrdinal compares each pair; the
            // first nonzero result decides the order. Example: with equal AccountCode, AccountName
            // "Travel" against "Meals" gives a positive value, since 'T' sorts after 'M'.
            return new[] { AccountCode, AccountName, Segment0, Segment1, Segment2, Segment3, Segment4, Segment5, Segment6, Segment7, Segment8, Segment9 }
                .Zip(new[] { expenseAccount.AccountCode, expenseAccount.AccountName, expenseAccount.Segment0, expenseAccount.Segment1, expenseAccount.Segment2, expenseAccount.Segment3,
                    expenseAccount.Segment4, expenseAccount.Segment5, expenseAccount.Segment6, expenseAccount.Segment7, expenseAccount.Segment8, expenseAccount.Segment9 }, string.CompareOrdinal)
                .First(c => c != 0);
        }
    }
}
