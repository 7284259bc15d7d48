/*
 * Names two settings for meta-file reads: attempt count and wait.
 */
namespace welnoTra.ServerManager
{
    internal enum SettingOptions
    {
        MetaFileReadAttempts,
        MetaFileReadWait
    }
}
