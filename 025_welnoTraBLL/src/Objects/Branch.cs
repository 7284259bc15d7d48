/*
 * Plain data holder for one branch: a main-branch flag plus strings for its ID, name, address,
 * warehouse, series and document, with no behavior.
 */
using System.Xml.Serialization;

namespace welnoTra.BLL.Objects
{
    public class Branch
    {
        public bool IsMainBranch { get; set; }
        public string BranchId { get; set; }
        public string BranchName { get; set; }
        public string Address { get; set; }
        public string Warehouse { get; set; }
        public string Series { get; set; }
        public string Document { get; set; }
        public string SeriesName { get; set; }
    }
}
