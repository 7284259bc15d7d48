/*
 * Upload connection settings. The constructor selects SFTP over FTP and empties every string. The
 * two flags are independent bools, so nothing here stops both being true.
 */
namespace welnoTra.BLL.Objects
{
    public class UploadConfig
    {
        public bool SFTP { get; set; }

        public bool FTP { get; set; }
         
        public string HostName { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }
        
        public string SshHostKeyFingerprint { get; set; }

        public UploadConfig()
        {
            SFTP = true;
            FTP = false;
            HostName = string.Empty;
            UserName = string.Empty;
            Password = string.Empty;
            SshHostKeyFingerprint = string.Empty;
        }
    }
}
