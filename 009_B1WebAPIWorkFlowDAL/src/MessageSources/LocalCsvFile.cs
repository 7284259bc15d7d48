/*
 * Marks local-folder input as CSV content and holds the B1ObjectKeyColumn number.
 */
namespace B1WebAPI.WorkFlow.DAL.MessageSources
{
	public class LocalCSVFile : LocalFileBase, ICsvInput
	{
		public int B1ObjectKeyColumn { get; set; }

		protected override ContentType Content
		{
			get { return ContentType.Csv; }
		}
	}
}
