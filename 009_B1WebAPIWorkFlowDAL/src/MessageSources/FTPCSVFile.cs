/*
 * Marks an FTP message source as CSV; B1ObjectKeyColumn is the zero-based column
 * InputBase.HandleCsv reads by reflection as each line's key.
 */
namespace B1WebAPI.WorkFlow.DAL.MessageSources
{
    using System.Xml.Serialization;

    public class FTPCSVFile : FTPBase, ICsvInput
    {
        int _B1ObjectKeyColumn;
        public int B1ObjectKeyColumn
        {
            get { return _B1ObjectKeyColumn; }
            set { _B1ObjectKeyColumn = value; }
        }

        protected override ContentType Content
        {
            get { return ContentType.Csv; }
        }
    }
}
