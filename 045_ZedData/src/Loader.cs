using System.Data.SqlClient;

namespace ZedData
{
	/// <summary>
	/// A delegate type for methods that load an object from a data reader,
	/// as passed to FindOne and FindMany.
	/// </summary>
	public delegate T Loader<T>(SqlDataReader reader, CacheRuleEnum cacheRule) where T : IZedDataObject;

}
