/*
 * SELECTEDINVOICES shares BillingStatement's underlying value, so the two compare equal.
 */
namespace Portals.Shared.Email.Models
{
    public enum DocumentEmailDocumentType
    {
        BillingStatement,
        SELECTEDINVOICES = BillingStatement,
    }
}
