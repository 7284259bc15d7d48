namespace B1ServerEnabler.Processor
{
	/// <summary>
	/// Handles requests for the field metadata of a B1 object (B1ObjectFields).
	/// </summary>
	/// <remarks>
	/// Valid URL: [B1WebAPI]/{company}/fieldmeta/{b1ObjectType}.aspx
	/// </remarks>
	public class FieldMetaRequest : B1Request
	{
		public override string ProcessRequest()
		{
			if (Tokens.Length < 2)
			{
				throw new InvalidURLException("URLs beginning with /fieldmeta must name the object: [/fieldmeta/{objecttype}.aspx].  [" + RequestPath + "] is not valid.");
			}
			return Runner.GetQueryRunner(Language).GetFieldMetaForB1Object(Tokens[1]);
		}
	}
}
