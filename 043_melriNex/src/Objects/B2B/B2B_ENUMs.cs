/*
 * Holds five enums. Most number their members from 1, while OrderPadConfigType and
 * AdditionalExpenseRateType start at 0.
 */
namespace melriNex.Objects.B2B
{
	public enum PortalCollectionType
	{
		pct_Smart = 1,
		pct_Manual = 2,
		pct_Results = 3
	}

	public enum zed_WebItemType
	{
		zwit_Single = 1,
		zwit_Variant = 2
	}

	public enum OrderPadConfigType
	{
		CustomerPortal = 0,
		EmployeePortal = 1
	};

	public enum PortalCollectionSortOrder
	{
		pcso_Ascending = 1,
		pcso_Descending = 2
	}

	/// <summary>
	/// Values run from 0 to 4, so a default-initialized field of this type reads as Factor.
	/// </summary>
	public enum AdditionalExpenseRateType
	{
		Factor = 0,
		Tiered = 1,
		Realtime = 2,
		NoRate = 3,
		ConditionalFree = 4
	};
}
