/*
 * Loader found by reflection; Initialize runs right after parameterless construction.
 */
namespace B1ExpensePortal.BLL.CCImport
{
	internal interface ICustomCreditCardLoader : ICreditCardLoader
	{
		void Initialize();
	}
}
