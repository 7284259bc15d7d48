namespace ZedData
{

	/// <summary>
	/// Enum for IZedListPlaceholder.
	/// </summary>
	public enum RelationshipType
	{
		/// <summary>
		/// Stored in placeholders and read back through IZedListPlaceHolder.
		/// </summary>
		OneToOne,
		OneToMany,
		ManyToMany
	}
}
