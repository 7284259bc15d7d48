using System.Collections.Generic;
using System.Linq;

namespace Portals.Shared.Utility
{
    public class QueryMapper
    {
        /// <summary>
        /// The public properties of an object (usually anonymous) as stored query parameters named
        /// by their position, in the order they are declared, since callers of one query name them
        /// differently: new { A = "x", B = "y" } gives 0=x&amp;1=y, read as [%0] and [%1].
        /// </summary>
        public static List<KeyValuePair<string, object>> MapToQueryParametersFrom(object parameters)
        {
            return parameters.GetType().GetProperties()
                .Select((p, i) => new KeyValuePair<string, object>(i.ToString(), p.GetValue(parameters, null)))
                .ToList();
        }
    }
}
