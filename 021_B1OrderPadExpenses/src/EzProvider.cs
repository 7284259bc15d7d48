/*
 * Concrete RealtimeRate type that EzRateProvider deserializes carrier account settings into.
 */
using welnoTra.BLL.Objects.DOL.Expenses;

namespace B1OrderPad.Expenses
{
    public class EzProvider : RealtimeRate
    {
    }
}
