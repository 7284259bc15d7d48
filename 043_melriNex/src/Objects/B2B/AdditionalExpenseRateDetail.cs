/*
 * Holds one localized line of an additional-expense rate: display name, extra info and locale,
 * plus constants naming the B1 table and columns these values map to.
 */
namespace melriNex.Objects.B2B
{
    public class AdditionalExpenseRateDetail
    {
        public const string B1TABLENAME = "ZEDS_ADDEXPRATEDTL";
        public const string B1FIELD_LINEID = "LineId";
        public const string B1FIELD_WEBDISPLAYNAME = "U_WebDispName";
        public const string B1FIELD_ADDITIONALINFO = "U_AdditionalInfo";
        public const string B1FIELD_LOCALE = "U_Locale";

        public string WebDisplayName { get; set; }
        public string AdditionalInfo { get; set; }
        public string Locale { get; set; }
        public int LineId { get; set; }
    }
}
