using B1ServerEnabler.UOW;
using log4net;
using System.Reflection;

namespace B1ServerEnabler.Processor
{
	/// <summary>
	/// Handles requests for the schema of B1 Objects.
	/// </summary>
	/// <remarks>
	/// Valid Url Format:
	/// [B1WebAPI]/*company*/schema/{name}.aspx
	/// </remarks>
	public class SchemaRequest : B1Request
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public override string ProcessRequest()
		{
			string xmlResult = null;
			string objectName = Tokens[1];

			// No language is passed here, unlike the other handlers, so the schema comes from the
			// runner's default.
			using (ObjectRunner runner = Runner.GetObjectRunner())
			{
				xmlResult = runner.GetB1ObjectSchema(objectName);
			}

			return xmlResult;
		}

	}
}
