namespace B1ServerEnabler.Processor
{
	/// <summary>
	/// Handles the B1 messages of the company through the DI API messages service (MessageRunner).
	/// </summary>
	/// <remarks>
	/// Valid URLs: GET [B1WebAPI]/{company}/message/{inbox|outbox|sent|schema|messageId}.aspx,
	/// POST [B1WebAPI]/{company}/message/send.aspx with the message XML.
	/// </remarks>
	public class MessageRequest : B1Request
	{
		public const string SEND_TOKEN = "send";

		public override string ProcessRequest()
		{
			if (Tokens.Length < 2)
			{
				throw new InvalidURLException("URLs beginning with /message must be [/message/{inbox|outbox|sent|schema|send|messageid}.aspx].  [" + RequestPath + "] is not valid.");
			}

			using (MessageRunner runner = Runner.GetMessageRunner(Language))
			{
				switch (Tokens[1])
				{
					case SEND_TOKEN:
						return runner.SendMessage(DataXML);
					case "inbox":
						return runner.GetInBoxXML();
					case "outbox":
						return runner.GetOutBoxXML();
					case "sent":
						return runner.GetSentXML();
					case "schema":
						return runner.GetMessageSchema();
					default:
						return runner.getMessageById(Tokens[1]);
				}
			}
		}
	}
}
