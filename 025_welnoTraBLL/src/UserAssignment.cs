/*
 * Entity assigning one user ID, type and B1Company to an InstalledModule, reachable by ID or by
 * the virtual navigation.
 */
using System;

namespace welnoTra.BLL
{
    public class UserAssignment
    {
        public int Id { get; set; }
        public int InstalledModuleId { get; set; }
        public string UserId { get; set; }
        public string Type { get; set; }
        public string B1Company { get; set; }
    
        public virtual InstalledModule InstalledModule { get; set; }
    }
}
