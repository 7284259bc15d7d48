/*
 * Declares the value kinds an edit form field can hold, plus two label kinds.
 */
using System.Windows.Forms;

namespace melriNex.Forms
{
    public enum EditFormValueType
    {
        LongNumber,
        ShortNumber,
        Quantity,
        Price,
        Rate,
        Measure,
        Percent,
        /// <summary>
        /// The explicit 8 skips 7, so ShortText is 9, Date 10 and Combo 11.
        /// </summary>
        LongText = 8,
        ShortText,
        Date,
        Combo,
    }

    public enum LabelType
    {
        SystemLabel,
        UserLabel,
    }
}
