/*
 * Write contract that ZedManager leaves abstract; each operation comes with and without a remote
 * session.
 */
namespace ZedData
{
	public interface IZedManager
	{
		/// <summary>
		/// ZedManager's Register methods and SQL commands all go through this unit of work.
		/// </summary>
		ZedUnitOfWork UnitOfWork { get; set; }
		void Update(IZedDataObject obj);
		void Insert(IZedDataObject obj);
		void Delete(IZedDataObject obj);
		void Update(IZedDataObject obj, IZedRemoteServerSession session);
		void Insert(IZedDataObject obj, IZedRemoteServerSession session);
		void Delete(IZedDataObject obj, IZedRemoteServerSession session);

	}
}
