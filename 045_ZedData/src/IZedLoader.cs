namespace ZedData
{
	/// <summary>
	/// Produces a value on demand.
	/// </summary>
	public interface IZedLoader<T>
	{
		/// <summary>
		/// Called each time a value is requested, not cached by itself.
		/// </summary>
		T Load();
	}

}
