/*
 * Holds the last seen timestamp and a flag naming the active subdirectory.
 */
namespace B1SearchEngine.Models
{
    public class IndexState
    {
        private bool _isV1SubDirActive;

        public long LastB1UpdateTimeStamp { get; set; }

        public bool IsV1SubDirActive { get { return _isV1SubDirActive; } set { _isV1SubDirActive = value; } }
    }
}
