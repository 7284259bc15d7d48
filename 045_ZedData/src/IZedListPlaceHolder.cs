/*
 * Non-generic view of ZedListPlaceHolder: reset its originals and read its relationship kind.
 */
namespace ZedData
{
	public interface IZedListPlaceHolder 
	{
		void ResetOriginals();
		RelationshipType RelationshipType { get; }
	}
}
