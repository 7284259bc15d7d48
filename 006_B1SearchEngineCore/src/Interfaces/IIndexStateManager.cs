/*
 * Stores the last synced source timestamp, reports the current and offline index subdirectories,
 * and activates the offline one.
 */
namespace B1SearchEngine.Core.Interfaces
{
    public interface IIndexStateManager
    {
        long GetLastB1UpdateTimeStamp();
        void UpdateLastB1UpdateTimeStamp(long lastUpdateB1TimeStamp);

        string GetCurrentIndexSubdir();
        string GetOfflineIndexSubdir();
        void ActivateOfflineIndex();
    }
}
