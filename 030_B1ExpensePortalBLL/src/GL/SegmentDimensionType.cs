/*
 * Declares four segment dimension kinds: user, expense type, prompt or fixed.
 */
namespace B1ExpensePortal.BLL.GL
{
	public enum SegmentDimensionType
	{
		User,
		ExpenseType,
		Prompt,
		Fixed		
	}
}
