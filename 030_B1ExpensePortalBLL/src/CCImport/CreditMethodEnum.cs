/*
 * Declares four credit methods: identifying column, positive amount, negative amount or separate
 * columns.
 */
namespace B1ExpensePortal.BLL.CCImport
{
	public enum CreditMethodEnum
	{
		IdentifyingColumn,
		PositiveAmount,
		NegativeAmount,
		SeparateColumns
	}
}
