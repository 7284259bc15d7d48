/*
 * Plain data holder pairing parent and child keys and a name with a DataRow and a flag.
 */
using System.Data;

namespace melriNex.Objects
{
    public class BulkUser
    {
        public string ParentKey { get; set; }
        public string ChildKey { get; set; }
        public string Name { get; set; }
        public DataRow GridViewRow { get; set; }
        public bool BPrecord { get; set; }
    }
}
