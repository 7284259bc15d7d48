/*
 * Entity linking a B1Company and a type string to one InstalledModule, through InstalledModuleId
 * or the virtual navigation.
 */
using System;

namespace welnoTra.BLL
{
    public class ApplicationAssignment
    {
        public int Id { get; set; }
        public string Type { get; set; }
        public string B1Company { get; set; }
        public int InstalledModuleId { get; set; }
    
        public virtual InstalledModule InstalledModule { get; set; }
    }
}
