/*
 * Presents four tracking back-ends behind one set of properties: defaultTracker (tt),
 * trackingSession, xmlTracker (Vr) and trackingRequest. The integer mode, 0 to 3, picks which one
 * is used. Each getter switches on mode and falls back to defaultTracker for any mode it does not
 * list, while each setter writes only for the modes it lists and otherwise does nothing. Account
 * values live in a separate AccountData and reach a back-end only when Commit builds that
 * back-end's credential object and sends the request. Because SetMode resets all four back-ends,
 * callers set the mode first, then the fields, then call Commit.
 */
using System.Security.Cryptography; 

namespace ShippingRates
{
	internal sealed class LabelSettingsProxy : ITimeoutProvider
	{
		/// <summary>
		/// mode picks the active back-end and is set to 0 by Initialize. ErrorSink stays null when
		/// the owner is not an IComponentHost2, and ReportError then drops errors.
		/// </summary>
		internal IComponentHost2 ErrorSink;		tt defaultTracker;		TrackingSession trackingSession;		Vr xmlTracker;		TrackingRequest trackingRequest;		AccountData account = new AccountData();int mode;int status;
		/// <summary>
		/// All four back-ends must exist before Initialize runs, because Initialize calls SetMode,
		/// which calls Reset on each of them. An EngineException thrown by Initialize is caught
		/// here, so construction still completes.
		/// </summary>
		public LabelSettingsProxy(object owner, object config): base(config)
		{
			if(owner is IComponentHost2) {  ErrorSink = (IComponentHost2)owner; }
			defaultTracker = new tt(owner, config);trackingSession = new TrackingSession(owner, config);xmlTracker = new Vr(owner, config);trackingRequest = new TrackingRequest(owner, config);
			try 
			{
				Initialize();
			}
			catch (EngineException e)
			{
			}   
		}

		/// <summary>
		/// Returns the account field itself; Commit reads its values only at the moment it runs.
		/// </summary>
		public AccountData GetState()
		{
			return account;
		}

		/// <summary>
		/// Replaces the account object that Commit reads from. Nothing is sent to a back-end until
		/// Commit is called.
		/// </summary>
		public void SetState(AccountData value)
		{
			account = value;
		}

		/// <summary>
		/// Used only for mode 3 items. Builds a new ItemList holding one new HttpRequestData per
		/// TrackingEvent, in the same order, placing each event value into a fixed slot (for
		/// example, event site into Path and event date into Method). An empty list gives an empty
		/// result, and edits to the result do not reach trackingRequest's events.
		/// </summary>
		private ItemList ConvertEvents( ItemList events )
		{
			ItemList result = new ItemList();
			for( int i = 0; i < events.r(); i++ )
			{
				TrackingEvent trackingEvent = (TrackingEvent)events.C(i);
				HttpRequestData entry = new HttpRequestData();
				entry.SetPath(trackingEvent.GetEventSite());
				entry.SetMethod(trackingEvent.GetEventDate());
				entry.SetCookie(trackingEvent.GetEventDescription());
				entry.SetReferer(trackingEvent.GetEventLocation());
				entry.SetQuery(trackingEvent.GetEventReference());
				entry.SetAccept(trackingEvent.GetSignatoryName());
				entry.SetUserAgent(trackingEvent.GetEventProvince());
				entry.SetAuthorization(trackingEvent.GetEventProvince());
				result.Add(entry);
			}
			return result;
		}


		public FirewallData GetRecord()
		{
			// Mode 0 and any value outside 1 to 3 read from defaultTracker, whereas SetRecord
			// below writes nothing for out-of-range modes.
			switch(mode)
			{
				case 1:
					return trackingSession.ha();
				case 2:
					return xmlTracker.ha();
				case 3:
					return trackingRequest.ha();
			}
			return defaultTracker.ha();
		}

		public void SetRecord(FirewallData value)
		{
			switch(mode)
			{
				case 0:    
					defaultTracker.uG(value);
					break;
				case 1:    
					trackingSession.uG(value);
					break;
				case 2:    
					xmlTracker.uG(value);
					break;
				case 3:    
					trackingRequest.uG(value);
					break;
			}
		}

		/// <summary>
		/// Returns a shared code. Modes 1 and 3 are translated from their own numbering; for
		/// example, trackingRequest mode 0 becomes 17. Modes 0 and 2 both read defaultTracker's
		/// volume unit through FromDefaultType, and unknown values come back as -1.
		/// </summary>
		public int GetTypeCode()
		{
			switch(mode)
			{
				case 1:
					return FromUpsType(trackingSession.GetIdentifierType());
				case 3:
					return FromCanadaType(trackingRequest.GetMode());
			}
			return FromDefaultType(defaultTracker.GetVolumeUnit());
		}

		/// <summary>
		/// Mode 2 has no case, so a type code set while in mode 2 is discarded. A code missing from
		/// the target table is passed on as -1; for example, 18 in mode 3.
		/// </summary>
		public void SetTypeCode(int value)
		{
			switch(mode)
			{
				case 0:    
					defaultTracker.LookupServiceType(ToDefaultType(value));
					break;
				case 3:
					trackingRequest.SetMode(ToCanadaType(value));
					break;
				case 1:    
					trackingSession.SetIdentifierType(ToUpsType(value));
					break;
			}
		}

		/// <summary>
		/// Only mode 1 has its own value here; every other mode, including 2 and 3, reads
		/// defaultTracker.
		/// </summary>
		public int GetLength()
		{
			switch(mode)
			{
				case 1:
					return trackingSession.GetPackageCount();
			}
			return defaultTracker.R();
		}

		public int GetWidth()
		{
			switch(mode)
			{
				case 1:
					return trackingSession.GetPackageIndex();
			}
			return defaultTracker.GetProductVersion();
		}

		/// <summary>
		/// Only modes 0 and 1 accept a value. In mode 1 the value is passed to SelectPackage.
		/// </summary>
		public void SetLength(int value)
		{
			switch(mode)
			{
				case 0:
					defaultTracker.F(value);
					break;
				case 1:    
					trackingSession.SelectPackage(value);
					break;
			}
		}

		public string GetName()
		{
			switch(mode)
			{
				case 1:
					return trackingSession.GetCertify();
			}
			return defaultTracker.yX();
		}

		public string GetText()
		{
			switch(mode)
			{
				case 1:
					return trackingSession.GetSignedForByName();
				case 2:
					return xmlTracker.o();
				case 3:
					return trackingRequest.GetSignatoryName();
			}
			return defaultTracker.yh();
		}

		public string GetLabelText()
		{
			switch(mode)
			{
				case 1:
					return trackingSession.GetTrackingNumber();
				case 3:
					return trackingRequest.GetPin();
			}
			return defaultTracker.ye();
		}

		public string GetComment()
		{
			switch(mode)
			{
				case 1:
					return trackingSession.GetPackageWeight();
			}
			return defaultTracker.yA();
		}

		public ProxyData GetOptions()
		{
			switch(mode)
			{
				case 1:
					return trackingSession.Vg();
				case 2:
					return xmlTracker.Vg();
				case 3:
					return trackingRequest.Vg();
			}
			return defaultTracker.Vg();
		}

		public void SetOptions(ProxyData value)
		{
			switch(mode)
			{
				case 0:    
					defaultTracker.aH(value);
					break;
				case 1:    
					trackingSession.aH(value);
					break;
				case 2:    
					xmlTracker.aH(value);
					break;
				case 3:    
					trackingRequest.aH(value);
					break;
			}
		}

		/// <summary>
		/// In mode 3 a fresh AddressData is built holding only the destination postal code, so
		/// changes made to the returned object do not reach trackingRequest. Mode 2 falls back to
		/// defaultTracker.
		/// </summary>
		public AddressData GetEntry()
		{
			switch(mode)
			{
				case 1:
					return ((UpsRequest)trackingSession).GetShipToAddress();
				case 3:
				{
					AddressData address = new AddressData();
					address.Kr(trackingRequest.GetDestinationPostalCode());
					return address;
				}
			}
			return defaultTracker.U();
		}

		/// <summary>
		/// Mode 3 keeps only value.s(), as the destination postal code. Mode 2 is ignored.
		/// </summary>
		public void SetEntry(AddressData value)
		{
			switch(mode)
			{
				case 0:    
					defaultTracker.X(value);
					break;
				case 1:    
					trackingSession.SetShipToAddress(value);
					break;
				case 3:    
					trackingRequest.SetDestinationPostalCode(value.s());
					break;
			}
		}

		public AddressData GetDetail()
		{
			switch(mode)
			{
				case 1:
					return ((UpsRequest)trackingSession).GetShipFromAddress();
			}
			return defaultTracker.GetConnectionKey();
		}

		/// <summary>
		/// The casts require defaultTracker to be a FedExFreightRequest and trackingRequest to be
		/// an IShipDateProvider at run time; otherwise an InvalidCastException is thrown.
		/// </summary>
		public string GetReference()
		{
			switch(mode)
			{
				case 1:    
					return trackingSession.GetPickupDate();
				case 3:
					return ((IShipDateProvider)trackingRequest).h();
			}
			return ((FedExFreightRequest)defaultTracker).GetServerUrl();
		}

		public string GetRegion()
		{
			switch(mode)
			{
				case 3:
					return trackingRequest.GetMailingDateTo();
				case 1:
					return trackingSession.GetEndDate();
			}
			return defaultTracker.GetSizeUnit();
		}

		/// <summary>
		/// For modes 1 and 3 this writes the values GetRegion reads (end date and mailing date to),
		/// not the ones GetReference reads.
		/// </summary>
		public void SetReference(string value)
		{
			switch(mode)
			{
				case 3:
					trackingRequest.SetMailingDateTo(value);
					break;
				case 0:
					defaultTracker.s(value);
					break;
				case 1:    
					trackingSession.SetEndDate(value);
					break;
			}
		}

		public string GetCity()
		{
			switch(mode)
			{
				case 3:
					return trackingRequest.GetMailingDateFrom();
				case 1:
					return trackingSession.GetBeginDate();
			}
			return defaultTracker.GetNotificationText();
		}

		/// <summary>
		/// For modes 1 and 3 this writes the values GetCity reads: begin date and mailing date
		/// from.
		/// </summary>
		public void SetCity(string value)
		{
			switch(mode)
			{
				case 3:
					trackingRequest.SetMailingDateFrom(value);
					break;
				case 0:
					defaultTracker.C(value);
					break;
				case 1:    
					trackingSession.SetBeginDate(value);
					break;
			}
		}

		public string GetPostalCode()
		{
			switch(mode)
			{
				case 3:
					return trackingRequest.F();
				case 1:
					return trackingSession.GetShipperNumber();
			}
			return defaultTracker.GetProductId();
		}

		/// <summary>
		/// Mode 3 writes through SetCustomerNumber while GetPostalCode reads trackingRequest.F().
		/// Mode 1 pairs SetShipperNumber with GetShipperNumber.
		/// </summary>
		public void SetPostalCode(string value)
		{
			switch(mode)
			{
				case 3:
					trackingRequest.SetCustomerNumber(value);
					break;
				case 0:
					defaultTracker.d(value);
					break;
				case 1:    
					trackingSession.SetShipperNumber(value);
					break;
			}
		}

		/// <summary>
		/// Date, expiry and cutoff are forwarded to the same-named member of whichever back-end is
		/// active, in all four modes.
		/// </summary>
		public CertificateData GetDate()
		{
			switch(mode)
			{
				case 1:
					return trackingSession.hf();
				case 2:
					return xmlTracker.hf();
				case 3:
					return trackingRequest.hf();
			}
			return defaultTracker.hf();
		}

		public void SetDate(CertificateData value)
		{
			switch(mode)
			{
				case 0:    
					defaultTracker.uP(value);
					break;
				case 1:    
					trackingSession.uP(value);
					break;
				case 2:    
					xmlTracker.uP(value);
					break;
				case 3:    
					trackingRequest.uP(value);
					break;
			}
		}

		public CertificateData GetExpiry()
		{
			switch(mode)
			{
				case 1:
					return trackingSession.OW();
				case 2:
					return xmlTracker.OW();
				case 3:
					return trackingRequest.OW();
			}
			return defaultTracker.OW();
		}

		public void SetExpiry(CertificateData value)
		{
			switch(mode)
			{
				case 0:    
					defaultTracker.OW(value);
					break;
				case 1:    
					trackingSession.OW(value);
					break;
				case 2:    
					xmlTracker.OW(value);
					break;
				case 3:    
					trackingRequest.OW(value);
					break;
			}
		}

		public CertificateData GetCutoff()
		{
			switch(mode)
			{
				case 1:
					return trackingSession.hY();
				case 2:
					return xmlTracker.hY();
				case 3:
					return trackingRequest.hY();
			}
			return defaultTracker.hY();
		}

		public string GetNote()
		{
			switch(mode)
			{
				case 1:
					return trackingSession.GetShipmentWeight();
			}
			return defaultTracker.GetProductVersionText();
		}

		/// <summary>
		/// Mode 3 returns a new converted list built by ConvertEvents on every call.
		/// </summary>
		public ItemList GetItems()
		{
			switch(mode)
			{
				case 1:
					return trackingSession.GetPackages();
				case 2:
					return xmlTracker.w();
				case 3:
					return ConvertEvents( trackingRequest.GetEvents() );
			}
			return defaultTracker.GetWeightUnit();
		}

		public int GetMode()
		{
			return mode;
		}

		/// <summary>
		/// Every back-end is reset, even when value equals the current mode. The value is stored
		/// without a range check, so a mode above 3 leaves all setters and Commit inert and sends
		/// every getter to defaultTracker.
		/// </summary>
		public void SetMode(int value)
		{
			defaultTracker.Reset();trackingSession.Reset();xmlTracker.Reset();trackingRequest.Reset();mode = value;

		}

		/// <summary>
		/// Runs account.y() and then forces mode 0, so a new instance targets defaultTracker with
		/// all four back-ends reset.
		/// </summary>
		public void Initialize()
		{
			account.y();status = 0;SetMode(0);
		}

		/// <summary>
		/// All four credential objects are created on each call, but only the one for the current
		/// mode is filled and used. A mode outside 0 to 3 sends nothing.
		/// </summary>
		public void Commit(string value)
		{
			LabelRequestFields fields = new LabelRequestFields();HttpCookie cookie = new HttpCookie();TextFieldSet textFields = new TextFieldSet();AccountSettings settings = new AccountSettings();
			switch (mode)
			{
				// Mode 0 copies five account values into LabelRequestFields and calls SetSettings
				// before defaultTracker.y(value), so the settings are in place when the request
				// goes out.
				case 0:
					fields.SetRecipientName(account.v());
					fields.SetRecipientCompany(account.w());
					fields.SetRecipientPhone(account.J());
					fields.SetSenderName(account.P());
					fields.SetSenderCompany(account.R());
					defaultTracker.SetSettings(fields);
					defaultTracker.y(value);
					break;
				// Mode 1 copies five account values into an HttpCookie before SendTrackRequest.
				// Here account.v() becomes the cookie value, while in mode 0 it becomes the
				// recipient name.
				case 1:
					cookie.SetName(account.k());
					cookie.SetValue(account.v());
					cookie.SetComment(account.P());
					cookie.SetDomain(account.R());
					cookie.SetPath(account.s());
					trackingSession.SetCredentials(cookie);
					trackingSession.SendTrackRequest(value);
					break;
				// Modes 2 and 3 use only account.P(), R() and s(), copied in that order into three
				// slots.
				case 2:
					textFields.SetSecondaryText(account.P());
					textFields.SetTertiaryText(account.R());
					textFields.SetQuaternaryText(account.s());
					xmlTracker.d(textFields);
					xmlTracker.N(value);
					break;
				case 3:
					settings.N(account.P());
					settings.C(account.R());
					settings.a(account.s());
					trackingRequest.y(settings);
					trackingRequest.RequestTracking(value);
					break;
			}
		}
		/// <summary>
		/// Maps 0 to 16 onto themselves, so the default back-end uses the lower part of the shared
		/// numbering. Any other input, such as 17, becomes -1. ToDefaultType below uses the same
		/// table.
		/// </summary>
		private int FromDefaultType(int value)
		{
			switch(value)
			{
				case 0:
					return 0;
				case 1:
					return 1;
				case 2:
					return 2;
				case 3:
					return 3;
				case 4:
					return 4;
				case 5:
					return 5;
				case 6:
					return 6;
				case 7:
					return 7;
				case 8:
					return 8;
				case 9:
					return 9;
				case 10:
					return 10;
				case 11:
					return 11;
				case 12:
					return 12;
				case 13:
					return 13;
				case 14:
					return 14;
				case 15:
					return 15;
				case 16:
					return 16;
				default:
					return -1;
			}
		}

		private int ToDefaultType(int value)
		{
			switch(value)
			{
				case 0:
					return 0;
				case 1:
					return 1;
				case 2:
					return 2;
				case 3:
					return 3;
				case 4:
					return 4;
				case 5:
					return 5;
				case 6:
					return 6;
				case 7:
					return 7;
				case 8:
					return 8;
				case 9:
					return 9;
				case 10:
					return 10;
				case 11:
					return 11;
				case 12:
					return 12;
				case 13:
					return 13;
				case 14:
					return 14;
				case 15:
					return 15;
				case 16:
					return 16;
				default:
					return -1;
			}
		}

		/// <summary>
		/// Maps the mode 3 back-end's types 0, 1 and 2 onto shared codes 17, 20 and 19.
		/// ToCanadaType is the exact inverse and turns 18 into -1.
		/// </summary>
		private int FromCanadaType(int value)
		{
			switch(value)
			{
				case 1:
					return 20;
				case 0:
					return 17;
				case 2:
					return 19;
				default:
					return -1;
			}
		}

		private int ToCanadaType(int value)
		{
			switch(value)
			{
				case 20:
					return 1;
				case 17:
					return 0;
				case 19:
					return 2;
				default:
					return -1;
			}
		}

		/// <summary>
		/// Maps the mode 1 types 0, 1 and 2 onto 17, 18 and 19. ToUpsType inverts it, so 18 goes to
		/// 1 and back to 18.
		/// </summary>
		private int FromUpsType(int value)
		{
			switch(value)
			{
				case 0:
					return 17;
				case 1:
					return 18;
				case 2:
					return 19;
				default:
					return -1;
			}
		}

		private int ToUpsType(int value)
		{
			switch(value)
			{
				case 17:
					return 0;
				case 18:
					return 1;
				case 19:
					return 2;
				default:
					return -1;
			}
		}

		/// <summary>
		/// Errors are dropped when the owner did not supply an IComponentHost2.
		/// </summary>
		public override void ReportError( int code, string description )
		{
			if( ErrorSink != null )
			{
				ErrorSink.FireError( code, description );
			}
		}

		/// <summary>
		/// Hands a named field to the active back-end. Modes outside 1 to 3 go to
		/// defaultTracker.GetParameter.
		/// </summary>
		protected internal override string ResolveField( FieldReader field )
		{
			switch(mode)
			{
				case 1:
					return trackingSession.GetOptionValue(field);
				case 2:
					return xmlTracker.t(field);
				case 3:
					return trackingRequest.ProcessField(field);
			}
			return defaultTracker.GetParameter(field);
		}
	}
}
