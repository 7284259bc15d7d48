using System;
using System.IO;
using Newtonsoft.Json;
using B1SearchEngine.Models;

namespace B1SearchEngine.Core.Interfaces
{
    /// <summary>
    /// Keeps the IndexState in IndexState.json under the configured IndexFilesBasePath, beside the
    /// index folders; the live and offline indexes are its v1 and v2 subfolders.
    /// </summary>
    public class IndexStateManager : IIndexStateManager
    {
        private const string V1_SUBDIR = "v1";
        private const string V2_SUBDIR = "v2";
        private readonly IIndexConfigService _configService;
        private readonly object _stateLock = new object();

        public IndexStateManager(IIndexConfigService configService)
        {
            _configService = configService;
        }

        private string StateFile => Path.Combine(_configService.GetConfig().IndexFilesBasePath, "IndexState.json");

        private IndexState Load()
        {
            lock (_stateLock)
            {
                return File.Exists(StateFile) ? JsonConvert.DeserializeObject<IndexState>(File.ReadAllText(StateFile)) : new IndexState();
            }
        }

        private void Change(Action<IndexState> change)
        {
            lock (_stateLock)
            {
                var state = Load();
                change(state);
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(StateFile)));
                File.WriteAllText(StateFile, JsonConvert.SerializeObject(state));
            }
        }

        public long GetLastB1UpdateTimeStamp() => Load().LastB1UpdateTimeStamp;

        public void UpdateLastB1UpdateTimeStamp(long lastUpdateB1TimeStamp) => Change(state => state.LastB1UpdateTimeStamp = lastUpdateB1TimeStamp);

        public string GetCurrentIndexSubdir() => Load().IsV1SubDirActive ? V1_SUBDIR : V2_SUBDIR;

        public string GetOfflineIndexSubdir() => Load().IsV1SubDirActive ? V2_SUBDIR : V1_SUBDIR;

        public void ActivateOfflineIndex() => Change(state => state.IsV1SubDirActive = !state.IsV1SubDirActive);
    }
}
