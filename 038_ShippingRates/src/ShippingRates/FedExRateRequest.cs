/*
 * Builds a FedEx Freight rate request as XML, sends it, and parses the reply into the inherited
 * rate collections. The constructor captures an optional event notifier and resets state. Callers
 * then set options and packages and call GetRates. GetRates runs GetProductVersionText to validate
 * the service mode and adjust packaging types, then writes the request, sends it, checks for a
 * fault, and parses notifications and rate replies. Packaging changes are reported through
 * OnNotification.
 */
using System;

namespace ShippingRates
{
#pragma warning disable CS1591

	internal sealed class FedExRateRequest : RateRequestContext
	{
		/// <summary>
		/// Set only when the owner implements IEventNotifier; otherwise OnNotification has nowhere
		/// to forward messages.
		/// </summary>
		internal IEventNotifier Notifier;

		private FreightGuaranteeInfo requestOptions = new FreightGuaranteeInfo();

		private ItemList rateContext = new ItemList();

		public FedExRateRequest(object owner, object settings) : base(owner, settings)
		{
			if (owner is IEventNotifier)
			{
				Notifier = (IEventNotifier)owner;
			}
			// An EngineException from Reset is swallowed, so construction completes; other
			// exception types still propagate.
			try
			{
				Reset();
			}
			catch (EngineException)
			{
			}
		}

		public FreightGuaranteeInfo GetPayor()
		{
			return requestOptions;
		}

		public FreightShipmentInfo GetRecipientAddress()
		{
			return shipmentDetail;
		}

		public ItemList GetRateContext()
		{
			return rateContext;
		}

		public void SetRequestOptions(FreightGuaranteeInfo options)
		{
			requestOptions = options;
		}

		public void SetServiceInfo(FreightShipmentInfo info)
		{
			shipmentDetail = info;
		}

		/// <summary>
		/// Throws 528 unless ServiceMode is one of the eight listed codes. For codes 28, 24 and 23,
		/// every package gets packaging type 31 when the first package's type differs. When the dry
		/// ice flag is set, only the first package is changed. Each change appends a message to
		/// notificationText and raises OnNotification.
		/// </summary>
		protected internal void GetProductVersionText()
		{
			Package package;
			bool validService = ServiceMode == 17 || ServiceMode == 18 || ServiceMode == 19 || ServiceMode == 28 || ServiceMode == 30 || ServiceMode == 31 || ServiceMode == 24 || ServiceMode == 23;
			if (validService == false)
			{
				throw new EngineException(528, "FedEx Freight service type is invalid.");
			}
			// When y returns zero for the shipper and recipient values, codes 24 and 23 are
			// rejected with the domestic-shipments error.
			if (y(RequestedShipment.P(), RecipientAddress.P()) == 0)
			{
				if (ServiceMode == 24 || ServiceMode == 23)
				{
					throw new EngineException(528, "The selected service type is not valid for domestic shipments.");
				}
			}
			package = (Package)packages.C(0);
			if ((ServiceMode == 28 || ServiceMode == 24 || ServiceMode == 23) && package.YQ() != 31)
			{
				for (int index = 0; index < packages.r(); index++)
				{
					((Package)packages.C(index)).aP(31);
				}
				notificationText.k("Packaging type was automatically changed to 'Your Packaging' type as the only option for selected service type. \r\r\n");
				OnNotification(notificationText.k());
			}
			if ((((FedExFreightRequest)this).specialServiceFlags & RequestBase.E) != 0L && package.YQ() != 31)
			{
				package.aP(31);
				notificationText.k("Packaging type was automatically changed to 'Your Packaging' type as the only option for Dry Ice shipment(s). \r\n");
				OnNotification(notificationText.k());
			}
		}

		public override void Reset()
		{
			base.Reset();
		}

		public void GetRates()
		{
			XmlWriter writer;
			Package firstPackage;
			TextBuffer nameSpace;
			int index;
			Package package;
			writer = new XmlWriter();
			// Checked before validation, so packages.C(0) in GetProductVersionText never runs on
			// an empty list.
			if (packages.r() == 0)
			{
				throw new EngineException(530, "Please add and specify at least one package before calling GetRates method.");
			}
			GetProductVersionText();
			// A non-empty hubId replaces the service mode with 26 after validation has already
			// run, so 26 is not checked against the allowed codes.
			if (hubId.Q() > 0)
			{
				ServiceMode = 26;
			}
			firstPackage = (Package)packages.C(0);
			nameSpace = new TextBuffer();
			nameSpace.k("http://fedex.com/ws/rate/v");
			nameSpace.k(ApiVersion.k());
			E(writer, "RateRequest", nameSpace.k());
			WriteAuthentication(writer);
			writer.k("TransactionDetail", true);
			// Falls back to the literal "test rates" when no customer transaction id has been set.
			writer.i("CustomerTransactionId", CustomerTransactionId.Q() > 0 ? GetCustomerTransactionId() : "test rates");
			writer.C("TransactionDetail");
			writer.k("Version", true);
			writer.i("ServiceId", "crs");
			writer.i("Major", ApiVersion.k());
			writer.i("Intermediate", "0");
			writer.i("Minor", "0");
			writer.C("Version");
			writer.i("ReturnTransitAndCommit", "true");
			writer.k("RequestedShipment", true);
			WriteShipDate(writer, "ShipTimestamp", false);
			writer.i("DropoffType", LookupDimensionUnit(GetRequestText()));
			writer.i("ServiceType", LookupAlternateState(ServiceMode));
			writer.i("PackagingType", LookupStateCode(firstPackage.YQ()));
			writer.k("TotalWeight", true);
			writer.e("Units", ((FedExFreightRequest)this).GetWeightUnit(), true);
			writer.e("Value", ((FedExFreightRequest)this).GetProductVersionText(), true);
			writer.C("TotalWeight");
			writer.R("TotalInsuredValue");
			writer.e("Currency", CurrencyCode.k(), true);
			writer.B("Amount", DryIceWeight, true);
			writer.C("TotalInsuredValue");
			writer.i("PreferredCurrency", CurrencyCode.k());
			writer.k("Shipper", true);
			y(writer, RequestedShipment, "Address");
			writer.C("Shipper");
			writer.k("Recipient", true);
			y(writer, RecipientAddress, "Address");
			writer.C("Recipient");
			WriteShippingChargesPayment(writer);
			writer.R("SpecialServicesRequested");
			WriteSpecialServiceTypes(writer);
			WriteCodDetail(writer);
			WriteDryIceDetail(writer);
			WriteFreightGuaranteeDetail(writer);
			writer.C("SpecialServicesRequested");
			d(writer, ServiceMode, rateContext);
			// The second argument is true when a returns 16 or more for the API version text.
			writer.i("RateRequestTypes", C(GetRateIndex(), (((IConfigurable)this).a(ApiVersion.k()) >= 16)));
			writer.N("PackageCount", packages.r(), true);
			for (index = 0; index < packages.r(); index++)
			{
				WriteRequestedPackageLineItem(writer, index);
			}
			writer.k("</RequestedShipment>");
			B(writer, "RateRequest");
			if (packages.r() == 0)
			{
				throw new EngineException(530, "Please add and specify at least one package before calling GetRates method.");
			}
			// For a non-zero service mode, each package from the second onward must have a weight
			// for which R returns non-zero. Otherwise 528 is thrown before anything is sent.
			if (ServiceMode != 0)
			{
				for (index = 1; index < packages.r(); index++)
				{
					package = (Package)packages.C(index);
					if (((IConfigurable)this).R(package.FX()) == 0)
					{
						throw new EngineException(528, "In a MPS request, package weight is required to be provided for each package contained in the shipment being rated.");
					}
				}
			}

			SendRequest(writer.k());
			// The fault path checked depends on whether the request was sent as SOAP.
			ThrowOnFault(useSoap ? "/Envelope/Body/Fault/" : "/soapenv:Fault/");

			if (ResponseReader.jK(GetRateReplyBasePath()))
			{
				ParseNotifications(GetRateReplyBasePath());
				ParseRateReplies();
			}

			// Reply errors raise 527 only when no rate reply was parsed. When any replies exist,
			// the errors are kept without throwing.
			if (RateReplies.r() == 0 && errors.Q() > 0)
			{
				throw new EngineException(527, errors.k());
			}
		}

		protected internal override string GetParameter(FieldReader field)
		{
			return base.GetParameter(field);
		}

		/// <summary>
		/// Messages are dropped when tp is set or when no notifier was captured in the constructor.
		/// </summary>
		public override void OnNotification(string message)
		{
			if (tp == null)
			{
				if (Notifier != null)
				{
					Notifier.FireNotification(message);
				}
			}
		}
	}

#pragma warning restore CS1591
}
