/*
 * Declares one expense line: its LineId and LineGuid, expense type, flags for deletion, company
 * payment and booking, and its user-defined fields.
 */
using B1ServerEnabler.Utils.DTO;
using System.Collections.Generic;

namespace B1ExpensePortal.DOL.Interfaces
{
    public interface IExpenseLine 
    {
        string LineId
        { get; set; }

        string LineGuid
        { get; set; }

        string TypeID
        { get; set; }

        string Deleted
        { get; set; }

        string CompanyPaying
        { get; set; }

        string RequiresBooking
        { get; set; }

        /// <summary>
        /// User-defined values are held as EavAttribute entries; IncludedUDFs maps string keys to
        /// UDFMeta.
        /// </summary>
        List<B1WebClientAPI.DOL.EavAttribute> UserDefinedAttributes
        { get; set; }

        Dictionary<string, UDFMeta> IncludedUDFs
        { get; set; }

        string UdoName
        {
            get;
        }
    }
}
