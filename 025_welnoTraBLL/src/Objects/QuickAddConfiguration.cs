/*
 * Holds a parameter count and a list of query-backed parameters. Neither class has a constructor,
 * so Params starts null, and NumberOfParams is not tied to the list's length.
 */
using System.Collections.Generic;

namespace welnoTra.BLL.Objects
{
    public class QuickAddConfiguration
    {
        public int NumberOfParams { get; set; }

        public List<QuickAddParameter> Params { get; set; }        
    }

    public class QuickAddParameter
    {
        public bool ParamEnabled { get; set; }
        
        public string ParamName { get; set; }
        
        public string ParamQueryCat { get; set; }
        
        public string ParamQuery { get; set; }
    }
}
