/*
 * Per-line import outcomes; ImportResults counts only Ok and Fail.
 */
namespace B1ExpensePortal.BLL.CCImport
{
	public enum LineImportStatusEnum
	{
		Header,
		Ok,
		Fail,
		Skip
	}
}
