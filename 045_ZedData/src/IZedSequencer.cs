namespace ZedData
{
	/// <summary>
	/// Implemement this interface in order to use the ID generation features
	/// Recommended use is to keep a private HashMap that contains a Sequence
	/// object that is mapped to each object that you want to generate Ids for.
	/// </summary>
	public interface IZedSequencer
	{
		/// <summary>
		/// Gives the object its next Id, presumably before it is inserted.
		/// </summary>
		void SetNextId(IZedDataObject obj);
	}
}
