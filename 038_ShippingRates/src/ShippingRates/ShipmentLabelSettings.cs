/*
 * Puts four shipment back-ends behind one set of properties selected by the integer mode:
 * shipmentBuilder for mode 0, shipmentWriter for 1, postageClient for 2 and shipmentRequest for 3.
 * Getters fall back to shipmentBuilder for modes they do not list, and setters skip those modes.
 * Flush copies AccountData into the credential object the active back-end expects and then starts
 * that back-end's work; in mode 3 it re-applies addresses first. Label image type codes are
 * translated through per-back-end From/To tables. ResolveField serves a fixed list of named fields
 * from a fixed back-end, whatever the mode.
 */
using System.Security.Cryptography;

namespace ShippingRates
{
	internal sealed class ShipmentLabelSettings : ITimeoutProvider
	{
		/// <summary>
		/// mode selects the back-end and is set to 0 by Initialize. account is what Flush copies
		/// into the credential objects.
		/// </summary>
		ShipmentRequestBuilder2 shipmentBuilder;ShipmentRequestWriter shipmentWriter;PostageLabelClient postageClient;ShipmentRequest2 shipmentRequest;AccountData account = new AccountData();int mode;int status;
		/// <summary>
		/// Null unless the owner is an IEzshipComponent; only then does ReportError forward
		/// anything.
		/// </summary>
		internal IEzshipComponent ErrorSink;
		/// <summary>
		/// All four back-ends are built before Initialize, because Initialize calls SetMode, which
		/// resets each of them. An EngineException from Initialize is caught, so the object is
		/// still built.
		/// </summary>
		public ShipmentLabelSettings(object owner, object config): base(config)
		{
			if(owner is IEzshipComponent) {  ErrorSink = (IEzshipComponent)owner; }
			shipmentBuilder = new ShipmentRequestBuilder2(owner, config);shipmentWriter = new ShipmentRequestWriter(owner, config);postageClient = new PostageLabelClient(owner, config);shipmentRequest = new ShipmentRequest2(owner, config);
			try 
			{
				Initialize();
			}
			catch (EngineException e)
			{
			}   
		}

		/// <summary>
		/// Returns the account field that Flush reads at call time.
		/// </summary>
		public AccountData GetState()
		{
			return account;
		}

		public void SetState(AccountData value)
		{
			account = value;
		}

		/// <summary>
		/// Mode 0 and any mode outside 1 to 3 read shipmentBuilder.
		/// </summary>
		public FirewallData GetRecord()
		{
			switch(mode)
			{
				case 1:
					return shipmentWriter.ha();
				case 2:
					return postageClient.ha();
				case 3:
					return shipmentRequest.ha();
			}
			return shipmentBuilder.ha();
		}

		public void SetRecord(FirewallData value)
		{
			switch(mode)
			{
				case 0:    
					shipmentBuilder.uG(value);
					break;
				case 1:    
					shipmentWriter.uG(value);
					break;
				case 2:    
					postageClient.uG(value);
					break;
				case 3:    
					shipmentRequest.uG(value);
					break;
			}
		}

		/// <summary>
		/// Each back-end has its own table into the shared codes, and unknown values give -1. For
		/// example, mode 2 with image type 1 returns 7, and mode 3 with label image type 2 returns
		/// 8. Mode 0 reads GetBrokerageId through FromPrimaryFormat.
		/// </summary>
		public int GetTypeCode()
		{
			switch(mode)
			{
				case 1:
					return FromUpsFormat(shipmentWriter.g());
				case 2:
					return FromPostageFormat(postageClient.GetImageType());
				case 3:
					return (FromCanadaFormat(shipmentRequest.GetLabelImageType()));
			}
			return FromPrimaryFormat(shipmentBuilder.GetBrokerageId());
		}

		/// <summary>
		/// A shared code missing from the target table is passed on as -1. For example, 7 in mode 3
		/// becomes -1, since ToCanadaFormat knows only 0, 4 and 8.
		/// </summary>
		public void SetTypeCode(int value)
		{
			switch(mode)
			{
				case 0:    
					shipmentBuilder.fA(ToPrimaryFormat(value));
					break;
				case 1:    
					shipmentWriter.i(ToUpsFormat(value));
					break;
				case 2:
					postageClient.SetImageType(ToPostageFormat(value));
					break;
				case 3:
					shipmentRequest.SetLabelImageType(ToCanadaFormat(value));
					break;
			}
		}

		/// <summary>
		/// Mode 2 has no case, so it reads shipmentBuilder's master tracking number.
		/// </summary>
		public string GetText()
		{
			switch(mode)
			{
				case 1:
					return shipmentWriter.Hu();
				case 3:
					return shipmentRequest.GetShipmentId();
			}
			return shipmentBuilder.GetMasterTrackingNumber();
		}

		/// <summary>
		/// The casts require shipmentWriter to be a UpsRequest and shipmentBuilder to be a
		/// ShipmentRequest at run time; otherwise an InvalidCastException is thrown.
		/// </summary>
		public ItemList GetCollection()
		{
			switch(mode)
			{
				case 1:
					return ((UpsRequest)shipmentWriter).GetPackages();
				case 2:
					return postageClient.GetPackages();
				case 3:
					return shipmentRequest.GetShipments();
			}
			return ((ShipmentRequest)shipmentBuilder).GetNotificationText();
		}

		/// <summary>
		/// Only modes 0 and 1 have their own payor. Modes 2 and 3 read shipmentBuilder here, and
		/// SetBinding ignores them.
		/// </summary>
		public PayorData GetBinding()
		{
			switch(mode)
			{
				case 1:
					return shipmentWriter.a();
			}
			return shipmentBuilder.Z();
		}

		public void SetBinding(PayorData value)
		{
			switch(mode)
			{
				case 0:    
					shipmentBuilder.Z(value);
					break;
				case 1:    
					shipmentWriter.d(value);
					break;
			}
		}

		public ProxyData GetOptions()
		{
			switch(mode)
			{
				case 1:
					return shipmentWriter.Vg();
				case 2:
					return postageClient.Vg();
				case 3:
					return shipmentRequest.Vg();
			}
			return shipmentBuilder.Vg();
		}

		public void SetOptions(ProxyData value)
		{
			switch(mode)
			{
				case 0:    
					shipmentBuilder.aH(value);
					break;
				case 1:    
					shipmentWriter.aH(value);
					break;
				case 2:    
					postageClient.aH(value);
					break;
				case 3:    
					shipmentRequest.aH(value);
					break;
			}
		}

		/// <summary>
		/// Mode 3 returns the R() result of the sender address, after casting shipmentRequest to
		/// ShipmentRequest3.
		/// </summary>
		public AddressData GetEntry()
		{
			switch(mode)
			{
				case 1:
					return ((UpsRequest)shipmentWriter).GetShipToAddress();
				case 2:
					return postageClient.GetToAddress();
				case 3:
					return ((ShipmentRequest3)shipmentRequest).GetSenderAddress().R();
			}
			return ((ShipmentRequest)shipmentBuilder).ProcessAllPackages();
		}

		public void SetEntry(AddressData value)
		{
			switch(mode)
			{
				case 0:    
					shipmentBuilder.h(value);
					break;
				case 1:    
					shipmentWriter.SetShipToAddress(value);
					break;
				case 2:    
					postageClient.SetToAddress(value);
					break;
				case 3:
					// When value.LI() is false, KH("CA") is called on the caller's own object
					// before it is passed on, so the caller sees that change too.
					if( !value.LI() )
						value.KH( "CA" );
					shipmentRequest.SetSenderAddressFrom( value );
					break;
			}
		}

		public ContactInfo GetItem()
		{
			switch(mode)
			{
				case 1:
					return shipmentWriter.GetRequestBytes();
				case 2:
					return postageClient.GetToName();
				case 3:
					return shipmentRequest.GetSenderContact();
			}
			return ((ShipmentRequest)shipmentBuilder).GetProductId();
		}

		/// <summary>
		/// All four modes accept a contact here. Mode 0 routes it to SetSubmitter.
		/// </summary>
		public void SetItem(ContactInfo value)
		{
			switch(mode)
			{
				case 0:    
					shipmentBuilder.SetSubmitter(value);
					break;
				case 1:    
					shipmentWriter.E(value);
					break;
				case 2:    
					postageClient.SetToName(value);
					break;
				case 3:
					shipmentRequest.SetSenderContact( value );
					break;
			}
		}

		/// <summary>
		/// Mode 2 requires postageClient to be an IndiciumRequest at run time. Mode 3 returns R()
		/// of the manifest address.
		/// </summary>
		public AddressData GetDetail()
		{
			switch(mode)
			{
				case 1:
					return shipmentWriter.GetShipFromAddress();
				case 2:
					return ((IndiciumRequest)postageClient).GetResponseXml();
				case 3:
					return shipmentRequest.GetManifestAddress().R();
			}
			return shipmentBuilder.IsCertified();
		}

		public void SetDetail(AddressData value)
		{
			switch(mode)
			{
				case 0:    
					shipmentBuilder.P(value);
					break;
				case 1:    
					shipmentWriter.SetShipFromAddress(value);
					break;
				case 2:    
					postageClient.SetAlternateAddress(value);
					break;
				case 3:
					// Same "CA" step as in SetEntry, applied to the caller's object before
					// SetManifestAddressFrom.
					if( !value.LI() )
						value.KH( "CA" );
					shipmentRequest.SetManifestAddressFrom( value );
					break;
				}
		}

		public ContactInfo GetSegment()
		{
			switch(mode)
			{
				case 1:
					return shipmentWriter.GetReferenceNumber();
				case 2:
					return postageClient.HasRegisteredMailFlag();
				case 3:
					return shipmentRequest.GetManifestContact();
			}
			return shipmentBuilder.GetCurrency();
		}

		public void SetSegment(ContactInfo value)
		{
			switch(mode)
			{
				case 0:    
					shipmentBuilder.d(value);
					break;
				case 1:    
					shipmentWriter.h(value);
					break;
				case 2:    
					postageClient.SetAlternateName(value);
					break;
				case 3:
					shipmentRequest.SetManifestContact( value );
					break;
			}
		}

		/// <summary>
		/// In mode 3 this reads shipmentRequest.GetSenderAddress() as the int, while SetLength in
		/// mode 3 goes to SetServiceType.
		/// </summary>
		public int GetLength()
		{
			switch(mode)
			{
				case 1:
					return shipmentWriter.GetPackageTotal();
				case 2:
					return postageClient.GetServiceType();
				case 3:
					return shipmentRequest.GetSenderAddress();
			}
			return shipmentBuilder.GetServiceType();
		}

		public void SetLength(int value)
		{
			switch(mode)
			{
				case 0:    
					shipmentBuilder.LookupCollectTerms(value);
					break;
				case 1:    
					shipmentWriter.GetDeliveryName(value);
					break;
				case 2:    
					postageClient.SetServiceType(value);
					break;
				case 3:    
					shipmentRequest.SetServiceType(value);
					break;
			}
		}

		/// <summary>
		/// Mode 3 has no case here or in SetCode. Reads go to shipmentBuilder through a
		/// FedExFreightRequest cast, and writes are dropped.
		/// </summary>
		public string GetCode()
		{
			switch(mode)
			{
				case 1:
					return shipmentWriter.HN();
				case 2:
					return postageClient.GetShipDate();
			}
			return ((FedExFreightRequest)shipmentBuilder).GetServerUrl();
		}

		public void SetCode(string value)
		{
			switch(mode)
			{
				case 0:    
					shipmentBuilder.SetShipDate(value);
					break;
				case 1:    
					shipmentWriter.hh(value);
					break;
				case 2:    
					postageClient.GetValue(value);
					break;
			}
		}

		/// <summary>
		/// Flags are carried as long. Mode 3 reads shipmentBuilder here, and SetAmount ignores mode
		/// 3.
		/// </summary>
		public long GetAmount()
		{
			switch(mode)
			{
				case 1:
					return shipmentWriter.GetOptionFlags();
				case 2:
					return ((StampsClient)postageClient).GetMatches();
			}
			return shipmentBuilder.GetSpecialServiceFlags();
		}

		public void SetAmount(long value)
		{
			switch(mode)
			{
				case 0:    
					shipmentBuilder.AddSpecialServiceFlag(value);
					break;
				case 1:    
					shipmentWriter.AddOptionFlag(value);
					break;
				// Requires postageClient to be a StampsClient at run time.
				case 2:    
					((StampsClient)postageClient).SetFeatureFlags(value);
					break;
			}
		}

		/// <summary>
		/// Date, expiry and cutoff are forwarded in all four modes to the same-named member of the
		/// active back-end.
		/// </summary>
		public CertificateData GetDate()
		{
			switch(mode)
			{
				case 1:
					return shipmentWriter.hf();
				case 2:
					return postageClient.hf();
				case 3:
					return shipmentRequest.hf();
			}
			return shipmentBuilder.hf();
		}

		public void SetDate(CertificateData value)
		{
			switch(mode)
			{
				case 0:    
					shipmentBuilder.uP(value);
					break;
				case 1:    
					shipmentWriter.uP(value);
					break;
				case 2:    
					postageClient.uP(value);
					break;
				case 3:    
					shipmentRequest.uP(value);
					break;
			}
		}

		public CertificateData GetExpiry()
		{
			switch(mode)
			{
				case 1:
					return shipmentWriter.OW();
				case 2:
					return postageClient.OW();
				case 3:
					return shipmentRequest.OW();
			}
			return shipmentBuilder.OW();
		}

		public void SetExpiry(CertificateData value)
		{
			switch(mode)
			{
				case 0:    
					shipmentBuilder.OW(value);
					break;
				case 1:    
					shipmentWriter.OW(value);
					break;
				case 2:    
					postageClient.OW(value);
					break;
				case 3:    
					shipmentRequest.OW(value);
					break;
			}
		}

		public CertificateData GetCutoff()
		{
			switch(mode)
			{
				case 1:
					return shipmentWriter.hY();
				case 2:
					return postageClient.hY();
				case 3:
					return shipmentRequest.hY();
			}
			return shipmentBuilder.hY();
		}

		/// <summary>
		/// Only mode 1 has its own value; every other mode reads shipmentBuilder's net charge.
		/// </summary>
		public string GetNote()
		{
			switch(mode)
			{
				case 1:
					return shipmentWriter.HR();
			}
			return shipmentBuilder.GetShipmentNetCharge();
		}

		public int GetMode()
		{
			return mode;
		}

		/// <summary>
		/// Resets all four back-ends even when the mode is unchanged, and stores value without a
		/// check. A mode above 3 makes every setter and Flush do nothing.
		/// </summary>
		public void SetMode(int value)
		{
			shipmentBuilder.Reset();shipmentWriter.Reset();postageClient.Reset();shipmentRequest.Reset();mode = value;

		}
		/// <summary>
		/// account.y() runs before SetMode(0), so a new instance starts in mode 0 with all
		/// back-ends reset.
		/// </summary>
		public void Initialize()
		{
			account.y();status=0;SetMode(0);
		}
		/// <summary>
		/// Takes no argument. Each case fills one credential object from account and then starts
		/// the back-end's work. A mode outside 0 to 3 does nothing, and the three unused credential
		/// objects are discarded.
		/// </summary>
		public void Flush()
		{
			LabelRequestFields fields = new LabelRequestFields();HttpCookie cookie = new HttpCookie();TextFieldSet textFields = new TextFieldSet();AccountSettings settings = new AccountSettings();
			switch (mode)
			{
				case 0:
					fields.SetRecipientName(account.v());
					fields.SetRecipientCompany(account.w());
					fields.SetRecipientPhone(account.J());
					fields.SetSenderName(account.P());
					fields.SetSenderCompany(account.R());
					shipmentBuilder.SetSettings(fields);
					shipmentBuilder.J();
					break;
				case 1:
					cookie.SetName(account.k());
					cookie.SetValue(account.v());
					cookie.SetComment(account.P());
					cookie.SetDomain(account.R());
					cookie.SetPath(account.s());
					shipmentWriter.SetCredentials(cookie);
					shipmentWriter.GetExportDetails();
					break;
				// Mode 2 copies four account values, including account.v() as the primary text,
				// before ProcessAllPackages.
				case 2:
					textFields.SetSecondaryText(account.P());
					textFields.SetTertiaryText(account.R());
					textFields.SetQuaternaryText(account.s());
					textFields.SetPrimaryText(account.v());
					postageClient.SetConnection(textFields);
					postageClient.ProcessAllPackages();
					break;
				// The manifest and sender addresses are read and written back through their From
				// setters before the credentials are set and Create(0) runs, so the request is
				// built from those re-applied addresses.
				case 3:
					settings.N(account.P());
					settings.C(account.R());
					settings.a(account.s());
					settings.m(account.v());
					shipmentRequest.SetManifestAddressFrom(shipmentRequest.GetManifestAddress().R());
					shipmentRequest.SetSenderAddressFrom(((ShipmentRequest3)shipmentRequest).GetSenderAddress().R());
					shipmentRequest.y(settings);
					shipmentRequest.Create(0);
					break;
			}
		}
		/// <summary>
		/// Maps shipmentBuilder codes 0 to 4 onto shared codes 4, 5, 10, 12 and 11. ToPrimaryFormat
		/// is the inverse, so 12 goes back to 3, and any other input becomes -1.
		/// </summary>
		private int FromPrimaryFormat(int value)
		{
			switch(value)
			{
				case 0:
					return 4;
				case 1:
					return 5;
				case 2:
					return 10;
				case 3:
					return 12;
				case 4:
					return 11;
				default:
					return -1;
			}
		}


		private int ToPrimaryFormat(int value)
		{
			switch(value)
			{
				case 4:
					return 0;
				case 5:
					return 1;
				case 10:
					return 2;
				case 12:
					return 3;
				case 11:
					return 4;
				default:
					return -1;
			}
		}


		/// <summary>
		/// Maps shipmentWriter codes 0 to 4 onto 2, 1, 6, 8 and 9. ToUpsFormat inverts it, so 6
		/// goes back to 2.
		/// </summary>
		private int FromUpsFormat(int value)
		{
			switch(value)
			{
				case 0:
					return 2;
				case 1:
					return 1;
				case 2:
					return 6;
				case 3:
					return 8;
				case 4:
					return 9;
				default:
					return -1;
			}
		}


		private int ToUpsFormat(int value)
		{
			switch(value)
			{
				case 2:
					return 0;
				case 1:
					return 1;
				case 6:
					return 2;
				case 8:
					return 3;
				case 9:
					return 4;
				default:
					return -1;
			}
		}


		/// <summary>
		/// Maps postageClient's eight types 0 to 7 one-to-one onto 0, 7, 3, 4, 2, 1, 5 and 8.
		/// Shared code 6 has no postage equivalent, so ToPostageFormat returns -1 for it.
		/// </summary>
		private int FromPostageFormat(int value)
		{
			switch(value)
			{
				case 0:
					return 0;
				case 1:
					return 7;
				case 2:
					return 3;
				case 3:
					return 4;
				case 4:
					return 2;
				case 5:
					return 1;
				case 6:
					return 5;
				case 7:
					return 8;
				default:
					return -1;
			}
		}


		private int ToPostageFormat(int value)
		{
			switch(value)
			{
				case 0:
					return 0;
				case 7:
					return 1;
				case 3:
					return 2;
				case 4:
					return 3;
				case 2:
					return 4;
				case 1:
					return 5;
				case 5:
					return 6;
				case 8:
					return 7;
				default:
					return -1;
			}
		}


		/// <summary>
		/// Maps 0, 4 and 8 to 0, 1 and 2. Any other value leaves the switch and reaches the final
		/// return of -1.
		/// </summary>
		private int ToCanadaFormat(int value)
		{
			switch(value)
			{
				case 0:
					return 0;
				case 4:
					return 1;
				case 8:
					return 2;
			}
			return -1;
		}

		/// <summary>
		/// Inverse of ToCanadaFormat: 1 becomes 4, 2 becomes 8, and anything other than 0 becomes
		/// -1.
		/// </summary>
		private int FromCanadaFormat(int value)
		{
			switch(value)
			{
				case 0:
					return 0;
				case 1:
					return 4;
				case 2:
					return 8;
				default:
					return -1;
			}
		}

		/// <summary>
		/// Errors are dropped when no IEzshipComponent owner was given.
		/// </summary>
		public override void ReportError( int code, string description )
		{
			if( ErrorSink != null )
			{
				ErrorSink.FireError( code, description );
			}
		}

		/// <summary>
		/// Named fields are matched first with field.C, each tied to one back-end whatever the
		/// mode; for example, HoldAtLocation fields always use shipmentBuilder and PostageProvider
		/// always uses postageClient. When field.r() is true the current value is returned, with
		/// numbers turned into text by "" +. Otherwise the field's value is stored, and execution
		/// falls through to the final return of "". Only names not on the list are dispatched by
		/// mode.
		/// </summary>
		protected internal override string ResolveField( FieldReader field )
		{
			if( field.C( "PostageProvider" ) )
			{
				// The casts require postageClient to be a StampsClient, or an IndiciumRequest in
				// the next two branches, at run time.
				if( field.r() )
					return "" + ((StampsClient)postageClient).GetCurrentPostages();
				postageClient.k( field.e() );
			}
			else if( field.C( "CustomerId" ) )
			{
				if( field.r() )
					return "" + ((IndiciumRequest)postageClient).HasCertifiedMailFlag();
				postageClient.SetReference( field.d() );
			}
			else if( field.C( "LabelOption" ) )
			{
				if( field.r() )
					return "" + ((IndiciumRequest)postageClient).GetMatches();
				postageClient.SetServiceName( field.d() );
			}
			else if( field.C( "TransactionId" ) )
			{
				if( field.r() )
					return "" + postageClient.GetSenderCompany();
				postageClient.SetSenderCompany( field.d() );
			}
			else if( field.C( "CODTotalAmount" ) )
			{
				if( field.r() )
					return shipmentBuilder.U();
				shipmentBuilder.l( field.d() );
			}
			else if( field.C( "CODType" ) )
			{
				if( field.r() )
					return "" + shipmentBuilder.ProcessAllPackages();
				shipmentBuilder.F( field.e() );
			}
			else if( field.C( "CODLabelFile" ) )
			{
				if( field.r() )
					return  shipmentBuilder.GetCompanyCloseTime();
				shipmentBuilder.YU( field.w() );
			}
			else if( field.C( "CODLabel" ) )
			{
				// CODLabel can only be read; the write path stores nothing and returns "".
				if( field.r() )	
					return  shipmentBuilder.GetPickupLocation();
				return "";
			}
			else if( field.C( "ContractId" ) || field.C( "CanadaContractId" ) )
			{
				// Both the plain name and the Canada-prefixed name reach the same shipmentRequest
				// member.
				if( field.r() )
					return shipmentRequest.U();
				shipmentRequest.w( field.w() );
			}
			else if( field.C( "GroupId" ) || field.C( "CanadaGroupId" ) )
			{
				if( field.r() )
					return shipmentRequest.GetGroupIds();
				shipmentRequest.SetGroupIds( field.w() );
			}
			else if( field.C( "OriginPostalCode" ) )
			{
				if( field.r() )
					return shipmentRequest.GetRequestedShippingPoint();
				shipmentRequest.SetRequestedShippingPoint( field.w() );
			}
			else if( field.C( "PaymentMethod" ) || field.C( "CanadaPaymentMethod" ) )
			{
				if( field.r() )
					return "" + shipmentRequest.GetPaymentType();
				shipmentRequest.SetPaymentType( field.e() );
			}
			else if( field.C( "HoldAtLocationPhone" ) )
			{
				if( field.r() )
					return shipmentBuilder.sy();
				shipmentBuilder.Yn( field.w() );                
			}
			else if( field.C( "HoldAtLocationAddress1" ) )
			{
				if( field.r() )
					return shipmentBuilder.GetRecipientAddressText();
				shipmentBuilder.Yc( field.w() );                
			}
			else if( field.C( "HoldAtLocationAddress2" ) )
			{
				if( field.r() )
					return shipmentBuilder.sA();
				shipmentBuilder.YM( field.w() );                
			}
			else if( field.C( "HoldAtLocationAddressFlags" ) )
			{
				if( field.r() )
					return "" + shipmentBuilder.sH();
				shipmentBuilder.YP( field.e() );                
			}
			else if( field.C( "HoldAtLocationCity" ) )
			{
				if( field.r() )
					return shipmentBuilder.sc();
				shipmentBuilder.YL( field.w() );                
			}
			else if( field.C( "HoldAtLocationCountryCode" ) )
			{
				if( field.r() )
					return shipmentBuilder.sR();
				shipmentBuilder.Yh( field.w() );                
			}
			else if( field.C( "HoldAtLocationState" ) )
			{
				if( field.r() )
					return shipmentBuilder.sJ();
				shipmentBuilder.YE( field.w() );                
			}
			else if( field.C( "HoldAtLocationZipCode" ) )
			{
				if( field.r() )
					return shipmentBuilder.sX();
				shipmentBuilder.YZ( field.w() );                
			}
			else if( field.C( "HoldAtLocationContactCompany" ) )
			{
				if( field.r() )
					return shipmentBuilder.sp();
				shipmentBuilder.fV( field.w() );                
			}
			else if( field.C( "HoldAtLocationContactEmail" ) )
			{
				if( field.r() )
					return shipmentBuilder.sl();
				shipmentBuilder.fY( field.w() );                
			}
			else if( field.C( "HoldAtLocationContactFirstName" ) )
			{
				if( field.r() )
					return shipmentBuilder.sV();
				shipmentBuilder.ff( field.w() );                
			}
			else if( field.C( "HoldAtLocationContactLastName" ) )
			{
				if( field.r() )
					return shipmentBuilder.sF();
				shipmentBuilder.fq( field.w() );                
			}
			else if( field.C( "HoldAtLocationContactFax" ) )
			{
				if( field.r() )
					return shipmentBuilder.su();
				shipmentBuilder.fo( field.w() );                
			}
			else if( field.C( "HoldAtLocationContactPhone" ) )
			{
				if( field.r() )
					return shipmentBuilder.sG();
				shipmentBuilder.fB( field.w() );                
			}
			else if( field.C( "HoldAtLocationContactMiddleInitial" ) )
			{
				if( field.r() )
					return shipmentBuilder.sN();
				shipmentBuilder.fs( field.w() );                
			}
			else
			{
				// Mode 0 and any mode outside 1 to 3 go to shipmentBuilder.GetParameter.
				switch(mode)
				{
					case 1:
						return shipmentWriter.GetOptionValue(field);
					case 2:
						return postageClient.GetRequestValue(field);
					case 3:
						return shipmentRequest.ResolveField(field);
				}
				return shipmentBuilder.GetParameter(field);
			}
			// Every write branch for a named field ends here, so a write always returns "".
			return "";
		}
	}
}
