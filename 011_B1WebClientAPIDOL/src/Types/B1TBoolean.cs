/*
 * Wraps a bool as the text tokens "tYES" and "tNO": Parse reads them in any casing, and ToString
 * writes them in that fixed casing, so the two round-trip. The wrapper compares and tests equality
 * against both other wrappers and raw bool values.
 */
using System;

namespace B1WebClientAPI.DOL.Types
{
    [Serializable]
    public class B1TBoolean : IComparable, IComparable<B1TBoolean>, IEquatable<B1TBoolean>, IComparable<bool>, IEquatable<bool>
    {
        /// <summary>
        /// Private, so only Parse sets it; an instance built with new B1TBoolean() holds false and
        /// prints "tNO".
        /// </summary>
        private bool BaseValue { get; set; }

        public static B1TBoolean Parse(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException();
            }
            // The match is case-insensitive, so "TYES" and "tYes" both give true. Any other text,
            // including padded or empty strings, reaches the FormatException.
            if (value.ToLower() == "tyes")
            {
                return new B1TBoolean() { BaseValue = true };
            }
            else if (value.ToLower() == "tno")
            {
                return new B1TBoolean() { BaseValue = false };
            }
            throw new FormatException();
        }

        public override string ToString()
        {
            if (BaseValue == false)
            {
                return "tNO";
            }
            else
            {
                return "tYES";
            }
        }

        public Int32 CompareTo(object obj)
        {
            if (obj is B1TBoolean)
            {
                return BaseValue.CompareTo(((B1TBoolean)obj).BaseValue);
            }
            // Bool's own CompareTo(object) then handles the rest: null gives 1, a raw bool
            // compares normally, and any other type throws ArgumentException.
            return BaseValue.CompareTo(obj);
        }

        public Int32 CompareTo(B1TBoolean other)
        {
            // A null argument throws NullReferenceException rather than sorting first.
            return BaseValue.CompareTo(other.BaseValue);
        }

        public bool Equals(B1TBoolean other)
        {
            return BaseValue.Equals(other.BaseValue);
        }

        public Int32 CompareTo(bool other)
        {
            // False sorts before true, so wrapped false compared with true gives a negative
            // result.
            return BaseValue.CompareTo(other);
        }

        public bool Equals(bool other)
        {
            return BaseValue.Equals(other);
        }

        /// <summary>
        /// Raw bools also count as equal, so a wrapped true equals true. Null and other types give
        /// false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is bool)
            {
                return BaseValue.Equals((bool)obj);
            }
            else if (obj is B1TBoolean)
            {
                return BaseValue.Equals(((B1TBoolean)obj).BaseValue);
            }
            else
            {
                return false;
            }
        }

        public override int GetHashCode()
        {
            // Reuses the bool's hash, so any two wrappers that are equal also hash alike.
            return BaseValue.GetHashCode();
        }

        public static B1TBoolean ExtractBoolean(bool value)
        {
            if (value == true)
            {
                return B1TBoolean.Parse("tYES");
            }
            else
            {
                return B1TBoolean.Parse("tNO");
            }
        }
    }
}
