using System.Collections.Generic;
using System.Linq;

namespace Portals.Shared.Utility
{
    public class QueryMapper
    {
        /// <summary>
        /// The public properties of an object (usually anonymous) as stored query parameters, in
        /// the order they are declared: new { CardCode = "C1" } gives CardCode=C1.
        /// </summary>
        public static List<KeyValuePair<string, object>> MapToQueryParametersFrom(object parameters)
        {
            return parameters.GetType().GetProperties()
                .Select(p => new KeyValuePair<string, object>(p.Name, p.GetValue(parameters, null)))
                .ToList();
        }
    }
}
