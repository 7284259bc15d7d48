/*
 * Holds a user's GL settings: the employee id, whether the user has the override role, and the
 * user's own segment and dimension entries.
 */
using B1ExpensePortal.DOL.Interfaces;
using System.Collections.Generic;

namespace B1ExpensePortal.DOL.Models
{
    public class UserGLConfig
    {
        public UserGLConfig()
        {
        }

        public string EmpId { get; set; }
        public bool HasOverrideRole { get; set; }
        
        public List<ISegmentDimension> SegmentDimensions { get; set; }
    }
}
