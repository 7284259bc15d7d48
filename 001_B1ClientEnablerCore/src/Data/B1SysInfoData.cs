/*
 * Deserializes this data's payload XML text into a SysInfo object through BaseSerializable.
 */
using B1ServerEnabler.Utils;
using B1ServerEnabler.Utils.DTO;

namespace B1ClientEnabler.Core.Data
{
	public class B1SysInfoData : B1Data
	{
		#region Public methods
		public SysInfo ExtractSystemInfo(){
			return BaseSerializable<SysInfo>.LoadFromXMLString(base.PayloadXML, false);
		}
		#endregion
		
	}
}
