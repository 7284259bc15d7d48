/*
 * Maps one row of a name/value user table onto two string properties. The UDT base class uses the
 * two overrides below to load, add, save and look up rows.
 */
using System.Collections.Generic;
using SAPbobsCOM;

namespace melreTro
{
    /// <summary>
    /// Configuration name/value pairs kept in the EVBERA_CONFIGRECS user table.
    /// </summary>
    public class EVBERA_CONFIGRECS : UDT
    {
        #region Public Const
        public const string TABLE_NAME = "EVBERA_CONFIGRECS";
        public const string FIELD_NAME = "U_NAME";
        public const string FIELD_VALUE = "U_VALUE";
        #endregion

        #region Properties
        public string NAME { get; set; }
        public string VALUE { get; set; }
        #endregion

        #region Constructors
        public EVBERA_CONFIGRECS(Company Company)
            : base(TABLE_NAME, Company)
        {
        }

        /// <summary>
        /// Loads the row with this Code and throws UDTException when no row has it; the Find
        /// methods call this constructor for each row they return.
        /// </summary>
        public EVBERA_CONFIGRECS(Company Company, string Code)
            : base(Code, TABLE_NAME, Company)
        {
        }
        #endregion

        protected override void LoadB1Attributes(Fields Fields)
        {
            // Each field value is converted with ToString, so both properties hold the string form
            // of whatever B1 returns.
            NAME = Fields.Item(FIELD_NAME).Value.ToString();
            VALUE = Fields.Item(FIELD_VALUE).Value.ToString();
        }

        /// <summary>
        /// Keys must be the B1 field names that SetB1Values writes to. A null NAME or VALUE is
        /// skipped there, leaving that field unchanged.
        /// </summary>
        protected override Dictionary<string, object> GetInMemoryAttributes()
        {
            return new Dictionary<string, object>() {
            { FIELD_NAME, this.NAME },
            { FIELD_VALUE,this.VALUE}
        };
        }
    }
}
