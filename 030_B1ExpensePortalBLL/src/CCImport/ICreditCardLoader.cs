/*
 * Contract for an import source; the factory keys each loader by its Name.
 */
namespace B1ExpensePortal.BLL.CCImport
{
	public interface ICreditCardLoader
	{
		string Name {get;set;}
		string Description {get;set;}
		ImportResults Load(string fileName, string templateName, int employeeId, bool isAdminImport, System.IO.TextReader reader);
	}

}
