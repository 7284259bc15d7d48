namespace ZedData
{
	/// <summary>
	/// Enum for tracking placeholder status
	/// </summary>
	public enum LoadStatus
	{
		PENDING,
		/// <summary>
		/// The placeholder here never sets this state; only LOADED skips a load.
		/// </summary>
		LOADING,
		LOADED
	}

}
