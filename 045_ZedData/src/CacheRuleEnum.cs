namespace ZedData
{
	/// <summary>
	/// Cache rule passed to item loading methods.
	/// </summary>
	public enum CacheRuleEnum
	{
		/// <summary>
		/// Passed unchanged to the loader delegate, which decides its meaning.
		/// </summary>
		On,
		Off,
		Temp,
		ForceReload
	}

}
