/*
 * Holds nine independent text values for a label request, each in its own TextBuffer: recipient
 * name, company and phone, sender name, company and phone, reference, note and service code. Every
 * getter and setter forwards to its own buffer only. Clear resets all nine, and Clone gives a
 * shallow copy. Both settings classes below fill five of these values from AccountData and pass
 * the object to their mode 0 back-end.
 */
using System;

namespace ShippingRates
{
	internal sealed class LabelRequestFields : ICloneable
	{
		TextBuffer recipientName = new TextBuffer();
		TextBuffer recipientCompany = new TextBuffer();
		TextBuffer recipientPhone = new TextBuffer();
		TextBuffer senderName = new TextBuffer();
		TextBuffer senderCompany = new TextBuffer();
		TextBuffer senderPhone = new TextBuffer();
		TextBuffer reference = new TextBuffer();
		TextBuffer note = new TextBuffer();
		TextBuffer serviceCode = new TextBuffer();
		public LabelRequestFields()
		{
			
		}

		public string GetRecipientName()
		{
			return recipientName.k();
		}

		public string GetRecipientCompany()
		{
			return recipientCompany.k();
		}

		public string GetRecipientPhone()
		{
			return recipientPhone.k();
		}

		public string GetSenderName()
		{
			return senderName.k();
		}

		public string GetSenderCompany()
		{
			return senderCompany.k();
		}

		public string GetSenderPhone()
		{
			return senderPhone.k();
		}

		public string GetReference()
		{
			return reference.k();
		}

		public string GetNote()
		{
			return note.k();
		}

		public string GetServiceCode()
		{
			return serviceCode.k();
		}

		public void SetRecipientName( string value )
		{
			recipientName.V( value );
		}

		public void SetRecipientCompany( string value )
		{
			recipientCompany.V( value );
		}

		public void SetRecipientPhone( string value )
		{
			recipientPhone.V( value );
		}

		public void SetSenderName( string value )
		{
			senderName.V( value );
		}

		public void SetSenderCompany( string value )
		{
			senderCompany.V( value );
		}

		public void SetSenderPhone( string value )
		{
			senderPhone.V( value );
		}

		public void SetReference( string value )
		{
			reference.V( value );
		}

		public void SetNote( string value )
		{
			note.V( value );
		}

		public void SetServiceCode( string value )
		{
			serviceCode.V( value );
		}

		public void Clear()
		{
			// Calls l() on all nine buffers in declaration order. A buffer added to the class must
			// also be added here, or its value survives Clear.
			recipientName.l();recipientCompany.l();recipientPhone.l();senderName.l();senderCompany.l();senderPhone.l();reference.l();note.l();serviceCode.l();
		}

		/// <summary>
		/// MemberwiseClone copies the field references, not the buffers. The clone and the original
		/// therefore share all nine TextBuffer objects, and a setter called on either one changes
		/// both.
		/// </summary>
		public object Clone()
		{
			return MemberwiseClone();
		}

	}
}
