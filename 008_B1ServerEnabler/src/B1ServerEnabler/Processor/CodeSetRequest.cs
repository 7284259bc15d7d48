using B1ServerEnabler.Mappers;

namespace B1ServerEnabler.Processor
{
	/// <summary>
	/// Returns a code set ({CodeSetBasePath}{enum}.xml), the display texts of a B1 enum that the
	/// b1Link:codeSet links name.
	/// </summary>
	/// <remarks>
	/// Valid URL: [B1WebAPI]/{company}/codeSet/{enum}.aspx
	/// </remarks>
	public class CodeSetRequest : B1Request
	{
		public override string ProcessRequest()
		{
			if (Tokens.Length < 2)
			{
				throw new InvalidURLException("URLs beginning with /codeSet must name the enum: [/codeSet/{enum}.aspx].  [" + RequestPath + "] is not valid.");
			}
			return CodeSetManager.GetCodeSetXML(Tokens[1]).DocumentElement.OuterXml;
		}
	}
}
