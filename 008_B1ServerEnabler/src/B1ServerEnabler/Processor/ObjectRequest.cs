using B1ServerEnabler.UOW;
using log4net;
using System;
using System.Reflection;

namespace B1ServerEnabler.Processor
{
	/// <summary>
	/// Process requests for B1 Objects as defined by <c>/{company}/object/*</c> base B1 objects.
	/// </summary>
	public class ObjectRequest : B1Request
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public const string OBJECT_EDIT_TOKEN = "edit";
		public const string OBJECT_DISPLAY_TOKEN = "display";
		public const string OBJECT_NEW_TOKEN = "new";

		/// <summary>
		/// Process the B1 Request, which must be a B1 Object.
		/// </summary>
		/// <returns>XML that represents the B1 Object.</returns>
		public override string ProcessRequest()
		{
			string xmlResult = null;
			// Tokens[0] is the resource segment; Tokens[1] is the mode (new, edit or display) and
			// is lower-cased, so "Edit" and "EDIT" both match.
			string requestType = Tokens[1].ToLower(); 
			string objectKey = Tokens[2];

			using (ObjectRunner runner = Runner.GetObjectRunner(Language))
			{
				if (requestType == OBJECT_NEW_TOKEN)
				{
					xmlResult = runner.GetB1ObjectXMLForNew(objectKey);
				}
				else
				{
					// Any mode other than "new" or "edit", including "display" or an unknown word,
					// is served read-only.
					bool isEditableRequest = requestType == OBJECT_EDIT_TOKEN ? true : false;
					// Only non-new requests carry a record key, so a display or edit URL with
					// fewer than four tokens throws IndexOutOfRangeException here.
					string actualKey = Tokens[3];

					xmlResult = runner.GetB1ObjectXML(objectKey, actualKey, isEditableRequest);
				}
			}

			return xmlResult;
		}

	}
}
