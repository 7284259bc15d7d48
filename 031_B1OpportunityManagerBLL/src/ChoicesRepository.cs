namespace B1OpportunityManager.BLL
{
    using System;
    using System.Collections.Generic;
    using System.Data;

    /// <summary>
    /// Provides localized listings used to populate the UI controls on the FastTab and Line Details.
    /// </summary>
    public class ChoicesRepository : BaseRepository
    {
        /// <summary>
        /// Gets B1 Choice List by B1 Choice Enum Name
        /// </summary>
        /// <param name="choiceType">Choice Enum Name</param>
        /// <returns>Dataset</returns>
        public DataSet SelectChoices(string choiceType)
        {
            // The choice list name is built from the enum name, so "oCountries" becomes
            // "oCountries.aspx". An empty argument array sends the query with no parameters.
            return this.UnitOfWork.ChoiceListAsDataset(choiceType + ".aspx", this.CacheConfig, new KeyValuePair<string, object>[0]);
        }

        /// <summary>
        /// Gets Activity Subjects by Type
        /// </summary>
        /// <param name="Type">Subject Type</param>
        /// <returns>Dataset</returns>
        public DataSet SelectActivitySubjects(string Type)
        {
            // The parameter key "TYPE" has to match the parameter name that the oActivitySubjects
            // choice list expects.
            var args = new KeyValuePair<string, object>[]
            {
                new KeyValuePair<string, object>("TYPE", Type),
            };
            return this.UnitOfWork.ChoiceListAsDataset("oActivitySubjects.aspx", this.CacheConfig, args);
        }

        /// <summary>
        /// Gets Contact People by BP
        /// </summary>
        /// <param name="cardCode">BP</param>
        /// <returns>Dataset</returns>
        public DataSet SelectContacts(string cardCode)
        {
            // The parameter key "CARDCODE" is upper case here, while QueryRepository uses
            // "cardCode". Each key must match the query it is sent to.
            var args = new KeyValuePair<string, object>[]
            {
                new KeyValuePair<string, object>("CARDCODE", cardCode),
            };
            return this.UnitOfWork.ChoiceListAsDataset("oContactEmployees.aspx", this.CacheConfig, args);
        }

        /// <summary>
        /// Gets States by Country
        /// </summary>
        /// <param name="countryCode">Country code, new for 9.0.</param>
        /// <returns>Dataset</returns>
        public DataSet SelectStates(string countryCode)
        {
            // The key "CountryCode" is case-sensitive in the same way as the other parameter keys.
            var args = new KeyValuePair<string, object>[]
            {
                new KeyValuePair<string, object>("CountryCode", countryCode),
            };
            return this.UnitOfWork.ChoiceListAsDataset("oStates.aspx", this.CacheConfig, args);
        }

        /// <summary>
        /// Replaces oShippingTypes.aspx choice list.
        /// </summary>
        public object[] SelectShippingOptions()
        {
            // This builds the list locally and makes no server call. Each entry pairs a resource
            // key with the value the UI stores. The array is created again on every call, so
            // callers may change it.
            return new object[2]{ 
                new KeyValuePair<string, object>("bo_BillTo", "BillTo"),
                new KeyValuePair<string, object>("bo_ShipTo", "ShipTo")
                };
        }
    }
}
