/*
 * Entity storing a license file's content string and its install time.
 */
using System;

namespace welnoTra.BLL
{
    public class LicenseFiles
    {
        public int Id { get; set; }
        public string LicenseFile { get; set; }
        public System.DateTime InstallDate { get; set; }
    }
}
