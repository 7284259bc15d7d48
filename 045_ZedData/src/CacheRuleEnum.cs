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
		ForceReload,
		/// <summary>
		/// The names the B1IntegrationDAL managers pass: each stores in the cache as On does.
		/// </summary>
		None = On, Default = On, CacheOnly = On, CacheAndUpdate = On, IgnoreAndUpdate = On,
		LookInCache = On, LoadAndOverwriteIfFoundInCache = On, ObjAndReference = On, ObjAndClonedReference = On
	}

}
