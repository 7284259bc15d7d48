namespace B1ServerEnabler.Processor
{
	/// <summary>
	/// Handles choice lists of B1 objects (the b1Link:choices links).
	/// </summary>
	/// <remarks>
	/// Valid URL: [B1WebAPI]/{company}/choices/{b1ObjectType}.aspx[?format=dataset&amp;...filters]
	/// </remarks>
	public class ChoicesRequest : B1Request
	{
		public override string ProcessRequest()
		{
			if (Tokens.Length < 2)
			{
				throw new InvalidURLException("URLs beginning with /choices must name the object: [/choices/{objecttype}.aspx].  [" + RequestPath + "] is not valid.");
			}
			return Runner.GetQueryRunner(Language).GetB1ObjectChoices(Tokens[1], Parameters);
		}
	}
}
