using Newtonsoft.Json;
using System.Xml.Serialization;

namespace Portals.Shared.Dashboard.BLL
{
    /// <summary>
    /// Utility class used to return Http errors
    /// </summary>
	public class Error
	{
        /// <summary>
        /// Error message of the Http action
        /// </summary>
		public string ErrorMessage { get; set; }
	}
}
