/*
 * Builds international shipment requests as XML and sends them one package at a time, on top of
 * the shared ShipmentRequest state (sender, payor, packages, special-service flags, customs
 * value). ProcessAllPackages or ProcessPackage first runs ValidatePackages, which may rewrite
 * packaging types or throw. WriteShipmentRequest then assembles the envelope, calling
 * WriteSpecialServices, WriteCustomsClearance and WriteCommodities in a fixed element order,
 * before SendRequest and ReadPackageRatings run. Writing also changes state: commodity weights,
 * unit prices, the customs amount and the remarks can be overwritten along the way. GetParameter
 * gets and sets this class's own fields by name and passes every other name to the base class, and
 * Reset restores the defaults.
 */
namespace ShippingRates
{
	/// <summary>
	/// Holds the data only international requests add: the commodity list, the duties payor, the
	/// return reason, the COD type text and the destination control text.
	/// </summary>
	internal sealed class ShipmentRequestBuilder3 : ShipmentRequest
	{
		/// <summary>
		/// Return reason code read by WriteCustomsOptions. Any value is accepted when set through
		/// GetParameter, but only 0 to 9 are accepted at write time and the rest throw; 0 is the
		/// default that Reset restores.
		/// </summary>
		private int returnReasonType = 0;
		/// <summary>
		/// Receives the notifications forwarded by OnNotification. It is set only when the owner
		/// passed to the constructor implements IShipComponent, so otherwise it stays null and
		/// notifications are dropped.
		/// </summary>
		internal IShipComponent notificationHost = null;
		/// <summary>
		/// Duties payor written under DutiesPayment in WriteCustomsClearance. IsCertified returns
		/// this same object and SetDutiesPayment replaces it, so whatever object is held here at
		/// write time is what gets sent.
		/// </summary>
		private PayorData dutiesPayment = new PayorData();
		/// <summary>
		/// Commodity list read by WriteCommodities and passed to WriteFreightLineItems.
		/// GetProductVersion hands out this list itself, so callers fill it in place.
		/// </summary>
		protected internal ItemList commodities = new ItemList();
		private TextBuffer returnDescription = new TextBuffer();
		/// <summary>
		/// Backing text for the CODType parameter; Reset sets it to "ANY".
		/// </summary>
		private TextBuffer codType = new TextBuffer();
		/// <summary>
		/// Destination control statement types. When non-empty they are written under ExportDetail,
		/// and Reset clears them.
		/// </summary>
		private TextBuffer destinationControlStatement = new TextBuffer();
		
		/// <summary>
		/// Reset runs here so this class's defaults are in place (service 21, return reason 0, COD
		/// type "ANY"). An EngineException from it is swallowed, so construction still succeeds.
		/// </summary>
		public ShipmentRequestBuilder3(object owner, object context) : base(owner, context)
		{
			if (owner is IShipComponent)
			{
				notificationHost = (IShipComponent)owner;
			}
			try
			{
				Reset();
			}
			catch (EngineException)
			{
			}
		}
		
		/// <summary>
		/// Maps a packaging code to the PackagingType text. Any code not listed, 0 included, falls
		/// to the envelope name instead of failing. ValidatePackages may already have forced the
		/// code to 31 before this is read.
		/// </summary>
		private static string GetPackagingTypeName(int packagingType)
		{
			switch (packagingType)
			{
				
				case 11: 
					return "FEDEX_PAK";
				
				case 12: 
					return "FEDEX_BOX";
				
				case 28: 
					return "FEDEX_TUBE";
				
				case 13: 
					return "FEDEX_10KG_BOX";
				
				case 14: 
					return "FEDEX_25KG_BOX";
				
				case 31: 
					return "YOUR_PACKAGING";
				
				default: 
					return "FEDEX_ENVELOPE";
				
			}
		}
		
		/// <summary>
		/// Maps a stored service code to its ServiceType text. Code 15 is absent because
		/// SetServiceType stores it as 29. Any unlisted code yields an empty string, and that empty
		/// string is still written as the ServiceType element.
		/// </summary>
		private static string GetServiceTypeName(int serviceType)
		{
			switch (serviceType)
			{
				
				case 20: 
					return "INTERNATIONAL_PRIORITY";
				
				case 21: 
					return "INTERNATIONAL_ECONOMY";
				
				case 22: 
					return "INTERNATIONAL_FIRST";
				
				case 29: 
					return "FEDEX_GROUND";
				
				case 23: 
					return "INTERNATIONAL_PRIORITY_FREIGHT";
				
				case 24: 
					return "INTERNATIONAL_ECONOMY_FREIGHT";
				
				case 25: 
					return "EUROPE_FIRST_INTERNATIONAL_PRIORITY";
				
				case 120:  {
					return "FEDEX_DISTANCE_DEFERRED";
				}
				
				case 121:  {
					return "FEDEX_NEXT_DAY_AFTERNOON";
				}
				
				case 122:  {
					return "FEDEX_NEXT_DAY_EARLY_MORNING";
				}
				
				case 123:  {
					return "FEDEX_NEXT_DAY_END_OF_DAY";
				}
				
				case 124:  {
					return "FEDEX_NEXT_DAY_FREIGHT";
				}
				
				case 125:  {
					return "FEDEX_NEXT_DAY_MID_MORNING";
				}
				
				default: 
					return "";
				
			}
		}
		
		/// <summary>
		/// Returns the commodities field itself, so commodities added or edited through it appear
		/// in the next request written.
		/// </summary>
		public ItemList GetProductVersion()
		{
			return commodities;
		}
		
		/// <summary>
		/// Returns the duties payor object itself, so edits made to it change what
		/// WriteCustomsClearance writes.
		/// </summary>
		public PayorData IsCertified()
		{
			return dutiesPayment;
		}
		
		public void SetDutiesPayment(PayorData payment)
		{
			dutiesPayment = payment;
		}
		
		/// <summary>
		/// Reads the shared CustomsValue entry. WriteCustomsClearance takes the insurance amount,
		/// freight charge, invoice references and terms of sale from it.
		/// </summary>
		public PriceEntry GetRequestText()
		{
			return CustomsValue;
		}
		
		public override void SetShipmentInfo(PriceEntry value)
		{
			CustomsValue = value;
		}
		
		/// <summary>
		/// Returns the CODType text set through SetCarrierService or the CODType parameter.
		/// </summary>
		public string GetVolumeUnit()
		{
			return codType.GetValue();
		}
		
		/// <summary>
		/// Returns the destination control statement text; when it is empty, WriteCustomsClearance
		/// omits DestinationControlDetail.
		/// </summary>
		public string GetSettings()
		{
			return destinationControlStatement.GetValue();
		}
		
		public void SetCarrierService(string value)
		{
			codType.SetValue(value);
		}
		
		/// <summary>
		/// Accepts only the listed codes and throws EngineException 528 for any other. It sets
		/// packageIndex to 2 for codes 15 and 29 and to 1 for the rest. Example: 15 passes
		/// validation, sets packageIndex to 2, and is then stored as 29, so GetServiceTypeName
		/// later sees 29. Reset assigns ServiceType directly and leaves packageIndex unchanged.
		/// </summary>
		public void SetServiceType(int serviceType)
		{
			if (!(serviceType == 21 || serviceType == 20 || serviceType == 22 || serviceType == 24 || serviceType == 23 || serviceType == 25 || serviceType == 29 || serviceType == 15 || serviceType == 120 || serviceType == 121 || serviceType == 122 || serviceType == 123 || serviceType == 124 || serviceType == 125))
			{
				throw new EngineException(528, "FedEx International service type is invalid.");
			}
			if (serviceType == 15 || serviceType == 29)
			{
				packageIndex = 2;
			}
			else
			{
				packageIndex = 1;
			}
			if (serviceType == 15)
			{
				serviceType = 29;
			}
			ServiceType = serviceType;
		}
		
		/// <summary>
		/// Writes nothing when no special-service flag is set. Otherwise one
		/// SpecialServicesRequested element holds the type list first, then the COD detail (only
		/// when the COD flag is set), then the remaining detail writers in a fixed order.
		/// </summary>
		private void WriteSpecialServices(XmlWriter writer)
		{
			if (specialServiceFlags != 0L)
			{
				writer.WriteRaw("<SpecialServicesRequested>\r\n");
				WriteSpecialServiceTypes(writer);
				if ((specialServiceFlags & RequestBase.Cod) != 0L)
				{
					this.WriteCodDetail(writer, (-1));
				}
				WriteHoldAtLocation(writer);
				WriteEventNotifications(writer);
				WriteReturnShipment(writer);
				WritePendingShipment(writer);
				WriteExportControl(writer);
				this.WriteTrafficInArms(writer);
				WriteDryIceDetail(writer);
				this.WriteFreightGuarantee(writer);
				this.WriteEtdDetail(writer);
				writer.WriteRaw("</SpecialServicesRequested>\r\n");
			}
		}
		
		/// <summary>
		/// Emits one SpecialServiceTypes element per set flag, in the fixed order below, whatever
		/// order the flags were set in. Example: the call-before-delivery and Saturday-delivery
		/// flags give two elements, CALL_BEFORE_DELIVERY ahead of SATURDAY_DELIVERY.
		/// </summary>
		private void WriteSpecialServiceTypes(XmlWriter writer)
		{
			if ((specialServiceFlags & RequestBase.BrokerSelectOption) != 0L)
			{
				writer.WriteRaw("<SpecialServiceTypes>BROKER_SELECT_OPTION</SpecialServiceTypes>\r\n");
			}
			if ((specialServiceFlags & RequestBase.CallBeforeDelivery) != 0L)
			{
				writer.WriteRaw("<SpecialServiceTypes>CALL_BEFORE_DELIVERY</SpecialServiceTypes>\r\n");
			}
			if ((specialServiceFlags & RequestBase.DangerousGoods) != 0L)
			{
				writer.WriteRaw("<SpecialServiceTypes>DANGEROUS_GOODS</SpecialServiceTypes>\r\n");
			}
			if ((specialServiceFlags & RequestBase.DoNotBreakDownPallets) != 0L)
			{
				writer.WriteRaw("<SpecialServiceTypes>DO_NOT_BREAK_DOWN_PALLETS</SpecialServiceTypes>\r\n");
			}
			if ((specialServiceFlags & RequestBase.DoNotStackPallets) != 0L)
			{
				writer.WriteRaw("<SpecialServiceTypes>DO_NOT_STACK_PALLETS</SpecialServiceTypes>\r\n");
			}
			// DRY_ICE is listed whenever the dry ice flag is set, alongside the WriteDryIceDetail
			// output.
			if ((specialServiceFlags & RequestBase.DryIce) != 0L)
			{
				writer.WriteRaw("<SpecialServiceTypes>DRY_ICE</SpecialServiceTypes>\r\n");
			}
			if ((specialServiceFlags & RequestBase.EastCoastSpecial) != 0L)
			{
				writer.WriteRaw("<SpecialServiceTypes>EAST_COAST_SPECIAL</SpecialServiceTypes>\r\n");
			}
			// The flag alone is not enough here: the element is written only when some shipping
			// document type is also selected.
			if ((specialServiceFlags & RequestBase.ElectronicTradeDocuments) != 0L)
			{
				if (GetShippingDocumentTypes() != 0)
				{
					writer.WriteRaw("<SpecialServiceTypes>ELECTRONIC_TRADE_DOCUMENTS</SpecialServiceTypes>\r\n");
				}
			}
			if ((specialServiceFlags & RequestBase.EventNotification) != 0L)
			{
				writer.WriteRaw("<SpecialServiceTypes>EVENT_NOTIFICATION</SpecialServiceTypes>\r\n");
			}
			if ((specialServiceFlags & RequestBase.Food) != 0L)
			{
				writer.WriteRaw("<SpecialServiceTypes>FOOD</SpecialServiceTypes>\r\n");
			}
			if ((specialServiceFlags & RequestBase.FreightGuarantee) != 0L)
			{
				writer.WriteRaw("<SpecialServiceTypes>FREIGHT_GUARANTEE</SpecialServiceTypes>\r\n");
			}
			if ((specialServiceFlags & RequestBase.FutureDayShipment) != 0L)
			{
				writer.WriteRaw("<SpecialServiceTypes>FUTURE_DAY_SHIPMENT</SpecialServiceTypes>\r\n");
			}
			if ((specialServiceFlags & RequestBase.HoldAtLocation) != 0L)
			{
				writer.WriteRaw("<SpecialServiceTypes>HOLD_AT_LOCATION</SpecialServiceTypes>\r\n");
			}
			if ((specialServiceFlags & RequestBase.HomeDeliveryPremium) != 0L)
			{
				writer.WriteRaw("<SpecialServiceTypes>HOME_DELIVERY_PREMIUM</SpecialServiceTypes>\r\n");
			}
			if ((specialServiceFlags & RequestBase.InsideDelivery) != 0L)
			{
				writer.WriteRaw("<SpecialServiceTypes>INSIDE_DELIVERY</SpecialServiceTypes>\r\n");
			}
			if ((specialServiceFlags & RequestBase.InsidePickup) != 0L)
			{
				writer.WriteRaw("<SpecialServiceTypes>INSIDE_PICKUP</SpecialServiceTypes>\r\n");
			}
			if ((specialServiceFlags & RequestBase.InternationalTrafficInArmsRegulations) != 0L)
			{
				writer.WriteRaw("<SpecialServiceTypes>INTERNATIONAL_TRAFFIC_IN_ARMS_REGULATIONS</SpecialServiceTypes>\r\n");
			}
			if ((specialServiceFlags & RequestBase.InternationalControlledExportService) != 0L)
			{
				writer.WriteRaw("<SpecialServiceTypes>INTERNATIONAL_CONTROLLED_EXPORT_SERVICE</SpecialServiceTypes>\r\n");
			}
			if ((specialServiceFlags & RequestBase.LiftgateDelivery) != 0L)
			{
				writer.WriteRaw("<SpecialServiceTypes>LIFTGATE_DELIVERY</SpecialServiceTypes>\r\n");
			}
			if ((specialServiceFlags & RequestBase.LiftgatePickup) != 0L)
			{
				writer.WriteRaw("<SpecialServiceTypes>LIFTGATE_PICKUP</SpecialServiceTypes>\r\n");
			}
			if ((specialServiceFlags & RequestBase.LimitedAccessDelivery) != 0L)
			{
				writer.WriteRaw("<SpecialServiceTypes>LIMITED_ACCESS_DELIVERY</SpecialServiceTypes>\r\n");
			}
			if ((specialServiceFlags & RequestBase.LimitedAccessPickup) != 0L)
			{
				writer.WriteRaw("<SpecialServiceTypes>LIMITED_ACCESS_PICKUP</SpecialServiceTypes>\r\n");
			}
			if ((specialServiceFlags & RequestBase.Poison) != 0L)
			{
				writer.WriteRaw("<SpecialServiceTypes>POISON</SpecialServiceTypes>\r\n");
			}
			if ((specialServiceFlags & RequestBase.ProtectionFromFreezing) != 0L)
			{
				writer.WriteRaw("<SpecialServiceTypes>PROTECTION_FROM_FREEZING</SpecialServiceTypes>\r\n");
			}
			if ((specialServiceFlags & RequestBase.ReturnShipment) != 0L)
			{
				writer.WriteRaw("<SpecialServiceTypes>RETURN_SHIPMENT</SpecialServiceTypes>\r\n");
			}
			if ((specialServiceFlags & RequestBase.SaturdayDelivery) != 0L)
			{
				writer.WriteRaw("<SpecialServiceTypes>SATURDAY_DELIVERY</SpecialServiceTypes>\r\n");
			}
			if ((specialServiceFlags & RequestBase.SaturdayPickup) != 0L)
			{
				writer.WriteRaw("<SpecialServiceTypes>SATURDAY_PICKUP</SpecialServiceTypes>\r\n");
			}
			if ((specialServiceFlags & RequestBase.TopLoad) != 0L)
			{
				writer.WriteRaw("<SpecialServiceTypes>TOP_LOAD</SpecialServiceTypes>\r\n");
			}
		}
		
		/// <summary>
		/// Writes CustomsClearanceDetail in this order: brokers (only with the broker select flag),
		/// clearance brokerage, customs options (only with the return shipment flag), duties
		/// payment, document content, customs value, insurance, commercial invoice, commodities,
		/// export detail and regulatory controls.
		/// </summary>
		private void WriteCustomsClearance(XmlWriter writer)
		{
			writer.WriteRaw("<CustomsClearanceDetail>\r\n");
			if ((specialServiceFlags & RequestBase.BrokerSelectOption) != 0L)
			{
				WriteBrokers(writer);
			}
			writer.WriteElement("ClearanceBrokerage", LookupCarrierName(GetClearanceBrokerageType()));
			if ((specialServiceFlags & RequestBase.ReturnShipment) != 0L)
			{
				this.WriteCustomsOptions(writer);
			}
			writer.WriteRaw("<DutiesPayment>\r\n");
			writer.WriteElement("PaymentType", LookupPostalCode(dutiesPayment.GetPaymentType()));
			this.WritePaymentDetail(dutiesPayment, writer, false);
			writer.WriteRaw("</DutiesPayment>\r\n");
			// DocumentContent follows GetIncludeDocuments, the same flag that decides below
			// whether a CommercialInvoice is written and how the B13A rule applies.
			writer.WriteElement("DocumentContent", GetIncludeDocuments() ? "DOCUMENTS_ONLY" : "NON_DOCUMENTS");
			this.WriteCustomsValue(writer);
			// && binds tighter than ||, so InsuranceCharges appear when the amount text is
			// non-empty and not zero, or whenever the unit index is 4 or 5, whatever the amount.
			if (GetLength(CustomsValue.GetCurrency()) > 0 && ParseDecimal(CustomsValue.GetCurrency(), 2) != 0.0 || CustomsValue.GetUnitIndex() == 4 || CustomsValue.GetUnitIndex() == 5)
			{
				writer.WriteRaw("<InsuranceCharges>\r\n");
				writer.WriteElement("Currency", ((FedExFreightRequest)this).GetCurrency());
				writer.WriteValue("Amount", CustomsValue.GetCurrency(), true);
				writer.WriteRaw("</InsuranceCharges>\r\n");
			}
			// Documents-only shipments skip the whole CommercialInvoice block, including the
			// FreightCharge and every customer reference.
			if (!GetIncludeDocuments())
			{
				writer.WriteRaw("<CommercialInvoice>\r\n");
				writer.WriteElement("Comments", CustomsValue.GetCode());
				// The freight charge is written even at a zero amount when the unit index is 3, 4,
				// 5 or 6.
				if (ParseDecimal(CustomsValue.GetAmount(), 2) != 0.0 || CustomsValue.GetUnitIndex() == 3 || CustomsValue.GetUnitIndex() == 6 || CustomsValue.GetUnitIndex() == 4 || CustomsValue.GetUnitIndex() == 5)
				{
					writer.WriteRaw("<FreightCharge>\r\n");
					writer.WriteElement("Currency", ((FedExFreightRequest)this).GetCurrency());
					writer.WriteValue("Amount", CustomsValue.GetAmount(), true);
					writer.WriteRaw("</FreightCharge>\r\n");
				}
				writer.WriteElement("SpecialInstructions", InvoiceSpecialInstructions.GetValue());
				writer.WriteElement("Purpose", LookupAlternateCompanyName(CustomsValue.GetQuantity()));
				writer.WriteRaw("<CustomerReferences>\r\n");
				// The invoice number reference is written for every invoice, while the PO and
				// customer references below appear only when their text is non-empty.
				writer.WriteValue("CustomerReferenceType", "INVOICE_NUMBER", true);
				writer.WriteValue("Value", CustomsValue.GetOrigin(), true);
				writer.WriteRaw("</CustomerReferences>\r\n");
				if (GetLength(CustomsValue.GetHsCode()) > 0)
				{
					writer.OpenElement("CustomerReferences", true);
					writer.WriteValue("CustomerReferenceType", "P_O_NUMBER", true);
					writer.WriteValue("Value", CustomsValue.GetHsCode(), true);
					writer.EndElement("CustomerReferences");
				}
				if (GetLength(CustomsValue.GetNote()) > 0)
				{
					writer.OpenElement("CustomerReferences", true);
					writer.WriteValue("CustomerReferenceType", "CUSTOMER_REFERENCE", true);
					writer.WriteValue("Value", CustomsValue.GetNote(), true);
					writer.EndElement("CustomerReferences");
				}
				writer.WriteElement("TermsOfSale", LookupPrintedShipperId(CustomsValue.GetUnitIndex()));
				writer.WriteRaw("</CommercialInvoice>\r\n");
			}
			// WriteCommodities runs before the customs amount is read below, so any zeroing it
			// does for no-commercial-value commodities feeds into the B13A check.
			WriteCommodities(writer);
			TextBuffer customsAmount = new TextBuffer();
			customsAmount.SetValue(GetCustomsValueAmount());
			writer.WriteRaw("<ExportDetail>\r\n");
			// This simplifies to: write B13AFilingOption when the shipment is not documents-only,
			// or when it is documents-only, ParseCents of the customs amount divided by 100
			// (integer division) is at least 2000, the sender is in CA, and the payor country is
			// none of CA, US, PR or VI. Example: if ParseCents yields 250000, 250000/100 = 2500
			// passes, so a CA-to-GB documents-only shipment writes it while a CA-to-US one does
			// not.
			if (!(GetIncludeDocuments() && (!(GetIncludeDocuments() && ParseCents(customsAmount) / 100 >= 2000 && this.CompareText(SenderAddress.GetCountryCode(), "CA") == 0 && this.CompareText(PayorAddress.GetCountryCode(), "CA") != 0 && this.CompareText(PayorAddress.GetCountryCode(), "US") != 0 && this.CompareText(PayorAddress.GetCountryCode(), "PR") != 0) || this.CompareText(PayorAddress.GetCountryCode(), "VI") == 0)))
			{
				writer.WriteElement("B13AFilingOption", GetB13AFiling());
			}
			// Clearing the remarks changes object state: ExportComplianceStatement is written
			// empty now, and the remarks stay empty for later requests until set again.
			if (this.CompareText(GetB13AFiling(), "MANUALLY_ATTACHED") == 0)
			{
				SetRemarks("");
			}
			writer.WriteElement("ExportComplianceStatement", this.GetRemarks());
			// PermitNumber is written only for non-document shipments whose sender country is CA.
			if (!GetIncludeDocuments() && this.CompareText(SenderAddress.GetCountryCode(), "CA") == 0)
			{
				writer.WriteElement("PermitNumber", GetPermitNumber());
			}
			if (GetLength(this.GetSettings()) != 0)
			{
				writer.WriteRaw("<DestinationControlDetail>\r\n");
				writer.WriteElement("StatementTypes", this.GetSettings());
				writer.WriteRaw("</DestinationControlDetail>\r\n");
			}
			writer.WriteRaw("</ExportDetail>\r\n");
			writer.WriteElement("RegulatoryControls", GetRegulatoryControlType());
			writer.WriteRaw("</CustomsClearanceDetail>\r\n");
		}
		
		/// <summary>
		/// Writes one Commodities element per list entry, in list order; an empty list writes none.
		/// </summary>
		private void WriteCommodities(XmlWriter writer)
		{
			int index = 0;
			for (; index < commodities.GetCount(); index++)
			{
				Commodity commodity = (Commodity)commodities.GetItem(index);
				writer.StartElement("Commodities");
				writer.WriteIntElement("NumberOfPieces", commodity.GetNumberOfPieces());
				writer.WriteElement("Description", commodity.GetDescription());
				writer.WriteElement("CountryOfManufacture", commodity.GetCountryOfManufacture());
				// HarmonizedCode is left out when IncludeDocuments is true.
				if (!IncludeDocuments)
				{
					writer.WriteElement("HarmonizedCode", commodity.GetHarmonizedCode());
				}
				// With exactly one commodity, one package and one piece, the commodity weight is
				// overwritten with the shipment total weight text that is also written as
				// TotalWeight. The change stays on the commodity after writing.
				if (commodities.GetCount() == 1 && packages.GetCount() == 1 && commodity.GetNumberOfPieces() == 1)
				{
					commodity.SetWeight(this.GetProductVersionText());
				}
				writer.StartElement("Weight");
				writer.WriteElement("Units", ((FedExFreightRequest)this).GetWeightUnit());
				writer.WriteElement("Value", commodity.GetWeight());
				writer.EndElement("Weight");
				writer.WriteIntElement("Quantity", commodity.GetQuantity());
				writer.WriteElement("QuantityUnits", commodity.GetQuantityUnit());
				// A commodity with exactly this description, compared through CompareText, has its
				// unit price and the shipment customs amount set to 0.00 before writing, and gets
				// no CustomsValue element below.
				if (this.CompareText(commodity.GetDescription(), "Correspondence/No Commercial Value") == 0)
				{
					this.SetCustomsValueAmount("0.00");
					commodity.SetUnitPrice("0.00");
				}
				writer.StartElement("UnitPrice");
				writer.WriteElement("Currency", ((FedExFreightRequest)this).GetCurrency());
				writer.WriteElement("Amount", commodity.GetUnitPrice());
				writer.EndElement("UnitPrice");
				if (this.CompareText(commodity.GetDescription(), "Correspondence/No Commercial Value") != 0)
				{
					writer.StartElement("CustomsValue");
					writer.WriteElement("Currency", ((FedExFreightRequest)this).GetCurrency());
					writer.StartElement("Amount");
					TextBuffer value = new TextBuffer();
					// The single-commodity, single-package, single-piece case uses the shipment
					// customs amount; every other case uses unit price times quantity. Example: if
					// ParseCents reads 1250 from a unit price of 12.50 and the quantity is 4, then
					// 5000 is passed to FormatCents.
					if (commodities.GetCount() == 1 && packages.GetCount() == 1 && commodity.GetNumberOfPieces() == 1)
					{
						value.SetValue(GetCustomsValueAmount());
					}
					else
					{
						value.SetValue(commodity.GetUnitPrice());
						int cents = ParseCents(value) * commodity.GetQuantity();
						value.Clear();
						FormatCents(cents, value);
					}
					writer.WriteText(value.GetValue());
					writer.EndElement("Amount");
					writer.EndElement("CustomsValue");
				}
				// When bit value 4 of ShippingDocumentTypes is set, every commodity gets a
				// NaftaDetail block, with the criterion, determination and net cost method codes
				// translated by lookups.
				if ((ShippingDocumentTypes & 4) != 0)
				{
					writer.StartElement("NaftaDetail");
					writer.WriteElement("PreferenceCriterion", LookupStreetLine1(commodity.GetNaftaPreferenceCriterion()));
					writer.WriteElement("ProducerDetermination", this.LookupStreetLine2(commodity.GetNaftaProducerDetermination()));
					writer.WriteElement("ProducerId", commodity.GetNaftaProducerId());
					writer.WriteElement("NetCostMethod", LookupEmailAddress(commodity.GetNaftaNetCostMethod()));
					writer.StartElement("NetCostDateRange");
					writer.WriteElement("Begins", commodity.GetNaftaNetCostBeginDate());
					writer.WriteElement("Ends", commodity.GetNaftaNetCostEndDate());
					writer.EndElement("NetCostDateRange");
					writer.EndElement("NaftaDetail");
				}
				writer.EndElement("Commodities");
			}
		}
		
		/// <summary>
		/// Reads the first package, so at least one package must exist. Only the first package's
		/// type is checked: if it is not 31 and the service is 29, 24 or 23, or the dry ice flag is
		/// set, every package is set to 31 and a notification is sent. The COD check runs last, so
		/// packaging changes made above remain even when it throws.
		/// </summary>
		private void ValidatePackages()
		{
			Package firstPackage = (Package)packages.GetItem(0);
			int index;
			if ((ServiceType == 29 || ServiceType == 24 || ServiceType == 23) && firstPackage.GetPackagingType() != 31)
			{
				for (index = 0; index < packages.GetCount(); index++)
				{
					((Package)packages.GetItem(index)).SetPackagingType(31);
				}
				notificationText.WriteRaw("Packaging type was automatically changed to 'Your Packaging' type as the only option for selected service type. \r\r\n");
				OnNotification(notificationText.GetText());
			}
			if ((specialServiceFlags & RequestBase.DryIce) != 0L && firstPackage.GetPackagingType() != 31)
			{
				for (index = 0; index < packages.GetCount(); index++)
				{
					((Package)packages.GetItem(index)).SetPackagingType(31);
				}
				notificationText.WriteRaw("Packaging type was automatically changed to 'Your Packaging' type as the only option for Dry Ice shipment(s). \r\r\n");
				OnNotification(notificationText.GetText());
			}
			if ((specialServiceFlags & RequestBase.Cod) != 0L && GetServiceType() != 29)
			{
				throw new EngineException(528, "In international shipments, COD special service is available for FedEx Ground only.");
			}
		}
		
		/// <summary>
		/// Called only from WriteCustomsClearance when the return shipment flag is set. Codes 0 to
		/// 9 map to the Type names below; any other code throws EngineException 432 after the
		/// CustomsOptions start tag has already been written.
		/// </summary>
		public void WriteCustomsOptions(XmlWriter writer)
		{
			writer.StartElement("CustomsOptions");
			switch (this.returnReasonType)
			{
				
				case 7: 
					writer.WriteElement("Type", "COURTESY_RETURN_LABEL");
					break;
				
				case 0: 
					writer.WriteElement("Type", "EXHIBITION_TRADE_SHOW");
					break;
				
				case 1: 
					writer.WriteElement("Type", "FAULTY_ITEM");
					break;
				
				case 8: 
					writer.WriteElement("Type", "FOLLOWING_REPAIR");
					break;
				
				case 2: 
					writer.WriteElement("Type", "FOR_REPAIR");
					break;
				
				case 3: 
					writer.WriteElement("Type", "ITEM_FOR_LOAN");
					break;
				
				case 4: 
					writer.WriteElement("Type", "OTHER");
					break;
				
				case 5: 
					writer.WriteElement("Type", "REJECTED");
					break;
				
				case 9: 
					writer.WriteElement("Type", "REPLACEMENT");
					break;
				
				case 6: 
					writer.WriteElement("Type", "TRIAL");
					break;
				
				default: 
					throw new EngineException(432, "Unknown return reason type.");
				
			}
			// Code 4 (OTHER) requires a non-empty description set through ReturnDescription, or
			// else EngineException 530 is thrown; other codes write no Description.
			if (this.returnReasonType == 4)
			{
				if (returnDescription.GetLength() == 0)
				{
					throw new EngineException(530, "Description for return reason is required");
				}
				writer.WriteBufferElement("Description", returnDescription);
			}
			writer.EndElement("CustomsOptions");
		}
		
		/// <summary>
		/// The base state resets first, then this class's defaults are applied: no commodities,
		/// visibility block off, COD type "ANY", empty export and destination text, a reset duties
		/// payor, return reason 0 with no description, and service 21.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			commodities.Clear();
			BlockVisibility = false;
			codType.SetValue("ANY");
			exportDetailText.Clear();
			destinationControlStatement.Clear();
			dutiesPayment.Reset();
			this.returnReasonType = 0;
			returnDescription.Clear();
			ServiceType = 21;
		}
		
		/// <summary>
		/// Validation and rate-detail setup run once for all packages; then each package gets its
		/// own writer and request, sent and rated in index order. If one package fails the loop
		/// stops, and the earlier packages stay sent and rated.
		/// </summary>
		public void ProcessAllPackages()
		{
			this.ValidatePackages();
			EnsurePackageRateDetails();
			for (int index = 0; index < packages.GetCount(); index++)
			{
				XmlWriter writer = new XmlWriter();
				WriteShipmentRequest(writer, index);
				SendRequest(writer.GetText());
				this.ReadPackageRatings(index);
				ProcessCodReturnLabel(index);
			}
		}
		
		/// <summary>
		/// Rejects an index outside 0 to count-1 before any validation or writing, then runs the
		/// same steps as ProcessAllPackages for that one package.
		/// </summary>
		public void ProcessPackage(int index)
		{
			if (!(index >= 0 && index < packages.GetCount()))
			{
				throw new EngineException(432, "No packages exists for the specified index.");
			}
			XmlWriter writer = new XmlWriter();
			this.ValidatePackages();
			EnsurePackageRateDetails();
			WriteShipmentRequest(writer, index);
			SendRequest(writer.GetText());
			this.ReadPackageRatings(index);
			ProcessCodReturnLabel(index);
		}
		
		/// <summary>
		/// Builds one request for packageNumber. The shipment-level parts (packaging type from the
		/// first package, total weight, parties, customs) are the same for every package, while the
		/// package specification and the line item follow packageNumber.
		/// </summary>
		private void WriteShipmentRequest(XmlWriter writer, int packageNumber)
		{
			Package firstPackage = (Package)packages.GetItem(0);
			// The envelope opened here is closed by WriteEnvelopeEnd at the end under the same
			// element name, so everything between belongs to one ProcessShipmentRequest.
			this.WriteEnvelopeStart(writer, "ProcessShipmentRequest", GetApiNamespace());
			WriteAuthentication(writer);
			writer.WriteRaw("<TransactionDetail>\r\n");
			// An empty customer transaction id is sent as "test ship".
			writer.WriteElement("CustomerTransactionId", CustomerTransactionId.GetLength() > 0 ? GetCustomerTransactionId() : "test ship");
			writer.WriteRaw("</TransactionDetail>\r\n");
			writer.WriteRaw("<Version>\r\n<ServiceId>ship</ServiceId>\r\n<Major>");
			writer.WriteRaw(ApiVersion.GetValue());
			writer.WriteRaw("</Major>\r\n<Intermediate>0</Intermediate>\r\n<Minor>0</Minor>\r\n</Version>\r\n");
			writer.WriteRaw("<RequestedShipment>\r\n");
			this.WriteShipDate(writer, "ShipTimestamp", false);
			writer.WriteElement("DropoffType", LookupDimensionUnit(GetDropoffType()));
			writer.WriteElement("ServiceType", GetServiceTypeName(GetServiceType()));
			writer.WriteElement("PackagingType", GetPackagingTypeName(firstPackage.GetPackagingType()));
			writer.WriteRaw("<TotalWeight>\r\n");
			writer.WriteElement("Units", ((FedExFreightRequest)this).GetWeightUnit());
			writer.WriteElement("Value", this.GetProductVersionText());
			writer.WriteRaw("</TotalWeight>\r\n");
			// TotalInsuredValue is written only when the insured value text is non-empty and not
			// zero.
			if (GetLength(this.GetInsuredValue()) > 0 && ParseDecimal(this.GetInsuredValue(), 2) != 0.0)
			{
				writer.WriteRaw("<TotalInsuredValue>\r\n");
				writer.WriteElement("Currency", ((FedExFreightRequest)this).GetCurrency());
				writer.WriteElement("Amount", this.GetInsuredValue());
				writer.WriteRaw("\n</TotalInsuredValue>\r\n");
			}
			writer.WriteElement("PreferredCurrency", ((FedExFreightRequest)this).GetCurrency());
			writer.WriteRaw("<Shipper>\r\n");
			if (SenderTinType.GetLength() > 0)
			{
				writer.WriteRaw("<Tins>\r\n");
				writer.WriteElement("TinType", GetSenderTinType());
				writer.WriteElement("Number", GetSenderTinNumber());
				writer.WriteRaw("</Tins>\r\n");
			}
			WriteContact(writer, base.Sender);
			this.WriteAddress(writer, SenderAddress, "Address");
			writer.WriteRaw("</Shipper>\r\n");
			writer.WriteRaw("<Recipient>\r\n");
			if (RecipientTinType.GetLength() > 0)
			{
				writer.WriteRaw("<Tins>\r\n");
				writer.WriteElement("TinType", RecipientTinType.GetValue());
				writer.WriteElement("Number", RecipientTinNumber.GetValue());
				writer.WriteRaw("</Tins>\r\n");
			}
			WriteContact(writer, Payor);
			this.WriteAddress(writer, PayorAddress, "Address");
			writer.WriteRaw("</Recipient>\r\n");
			// Origin is written only when the street, city, state and postal code of
			// CodRecipientAddress are all non-empty; a single blank part leaves it out entirely.
			if (GetLength(CodRecipientAddress.GetStreetLine()) != 0 && GetLength(CodRecipientAddress.GetCity()) != 0 && GetLength(CodRecipientAddress.GetState()) != 0 && GetLength(CodRecipientAddress.GetPostalCode()) != 0)
			{
				writer.WriteRaw("<Origin>\r\n");
				WriteContact(writer, ShipperAddressContact);
				this.WriteAddress(writer, CodRecipientAddress, "Address");
				writer.WriteRaw("</Origin>\r\n");
			}
			writer.WriteRaw("<ShippingChargesPayment>\r\n");
			writer.WriteElement("PaymentType", LookupPostalCode(PayorPhone.GetPaymentType()));
			this.WritePayment(PayorPhone, writer);
			writer.WriteRaw("</ShippingChargesPayment>\r\n");
			WriteSpecialServices(writer);
			this.WriteExpressFreight(writer);
			WriteFreightLineItems(writer, ServiceType, commodities);
			writer.WriteElement("DeliveryInstructions", this.GetDeliveryInstructions());
			WriteCustomsClearance(writer);
			if (GetBlockVisibility())
			{
				writer.WriteElement("BlockInsightVisibility", "1");
			}
			this.WritePackageSpecification(writer, packageNumber);
			this.WriteShippingDocuments(writer);
			writer.WriteElement("RateRequestTypes", LookupAlternateStreetLine(GetRateType()));
			// MasterTrackingId is written only for multi-package shipments once a master tracking
			// number is set.
			if (packages.GetCount() > 1 && GetLength(this.GetMasterTrackingNumber()) != 0)
			{
				writer.WriteRaw("<MasterTrackingId>\r\n");
				writer.WriteElement("TrackingIdType", this.GetNaftaDate());
				writer.WriteElement("FormId", this.GetMasterFormId());
				writer.WriteElement("TrackingNumber", this.GetMasterTrackingNumber());
				writer.WriteRaw("</MasterTrackingId>\r\n");
			}
			// PackageCount carries the full package count, while each request holds the line item
			// for packageNumber alone.
			writer.WriteIntElement("PackageCount", packages.GetCount());
			WritePackageLineItem(writer, packageNumber);
			writer.WriteRaw("</RequestedShipment>\r\n");
			WriteEnvelopeEnd(writer, "ProcessShipmentRequest");
		}
		
		/// <summary>
		/// Dispatches on the field name. A get returns the value; a set stores it and falls through
		/// to the final empty return. Names not matched here go to base.GetParameter, whose result
		/// is returned unchanged. Integer fields are turned into text by concatenating with "".
		/// </summary>
		protected internal override string GetParameter(FieldReader field)
		{
			int difference;
			int added;
			if (field.Is("CODType"))
			{
				if (field.IsGet())
				{
					return GetVolumeUnit();
				}
				this.SetCarrierService(field.GetValue());
			}
			else
			{
				if (field.Is("PackageCODAmount"))
				{
					if (field.IsGet())
					{
						return ((Package)packages.GetItem(field.GetIndex())).GetCodAmount();
					}
					((Package)packages.GetItem(field.GetIndex())).SetCodAmount(field.GetValue());
				}
				else
				{
					if (field.Is("CIMarksAndNumbers"))
					{
						if (field.IsGet())
						{
							return ((Commodity)commodities.GetItem(field.GetIndex())).GetMarksAndNumbers();
						}
						((Commodity)commodities.GetItem(field.GetIndex())).SetMarksAndNumbers(field.GetValue());
					}
					else
					{
						if (field.Is("CommodityNaftaPreferenceCriterion"))
						{
							if (field.IsGet())
							{
								return "" + ((Commodity)commodities.GetItem(field.GetIndex())).GetNaftaPreferenceCriterion();
							}
							((Commodity)commodities.GetItem(field.GetIndex())).SetNaftaPreferenceCriterion(field.GetIntValue());
						}
						else
						{
							if (field.Is("CommodityNaftaProducerDetermination"))
							{
								if (field.IsGet())
								{
									return "" + ((Commodity)commodities.GetItem(field.GetIndex())).GetNaftaProducerDetermination();
								}
								((Commodity)commodities.GetItem(field.GetIndex())).SetNaftaProducerDetermination(field.GetIntValue());
							}
							else
							{
								if (field.Is("CommodityNaftaProducerId"))
								{
									if (field.IsGet())
									{
										return ((Commodity)commodities.GetItem(field.GetIndex())).GetNaftaProducerId();
									}
									((Commodity)commodities.GetItem(field.GetIndex())).SetNaftaProducerId(field.GetValue());
								}
								else
								{
									if (field.Is("CommodityNaftaNetCostMethod"))
									{
										if (field.IsGet())
										{
											return "" + ((Commodity)commodities.GetItem(field.GetIndex())).GetNaftaNetCostMethod();
										}
										((Commodity)commodities.GetItem(field.GetIndex())).SetNaftaNetCostMethod(field.GetIntValue());
									}
									else
									{
										if (field.Is("CommodityNaftaNetCostBeginDate"))
										{
											if (field.IsGet())
											{
												return ((Commodity)commodities.GetItem(field.GetIndex())).GetNaftaNetCostBeginDate();
											}
											((Commodity)commodities.GetItem(field.GetIndex())).SetNaftaNetCostBeginDate(field.GetValue());
										}
										else
										{
											if (field.Is("CommodityNaftaNetCostEndDate"))
											{
												if (field.IsGet())
												{
													return ((Commodity)commodities.GetItem(field.GetIndex())).GetNaftaNetCostEndDate();
												}
												((Commodity)commodities.GetItem(field.GetIndex())).SetNaftaNetCostEndDate(field.GetValue());
											}
											else
											{
												if (field.Is("NaftaAuthorizedSignatureName"))
												{
													if (field.IsGet())
													{
														return NaftaCertificate.GetAuthorizedSigner().GetName();
													}
													NaftaCertificate.GetAuthorizedSigner().SetName(field.GetValue());
												}
												else
												{
													if (field.Is("NaftaAuthorizedSignatureCompany"))
													{
														if (field.IsGet())
														{
															return NaftaCertificate.GetAuthorizedSigner().GetCompany();
														}
														NaftaCertificate.GetAuthorizedSigner().SetCompany(field.GetValue());
													}
													else
													{
														if (field.Is("NaftaAuthorizedSignaturePhone"))
														{
															if (field.IsGet())
															{
																return NaftaCertificate.GetAuthorizedSigner().GetPhone();
															}
															NaftaCertificate.GetAuthorizedSigner().SetPhone(field.GetValue());
														}
														else
														{
															if (field.Is("NaftaBlanketPeriodBeginDate"))
															{
																if (field.IsGet())
																{
																	return NaftaCertificate.GetBlanketPeriodBegin();
																}
																NaftaCertificate.SetBlanketPeriodBegin(field.GetValue());
															}
															else
															{
																if (field.Is("NaftaBlanketPeriodEndDate"))
																{
																	if (field.IsGet())
																	{
																		return NaftaCertificate.GetBlanketPeriodEnd();
																	}
																	NaftaCertificate.SetBlanketPeriodEnd(field.GetValue());
																}
																else
																{
																	if (field.Is("NaftaImporterSpecification"))
																	{
																		if (field.IsGet())
																		{
																			return "" + NaftaCertificate.GetImporterSpecification();
																		}
																		NaftaCertificate.SetImporterSpecification(field.GetIntValue());
																	}
																	else
																	{
																		// NotifyCount resizes the notification list rather
																		// than storing a number.
																		if (field.Is("NotifyCount"))
																		{
																			if (field.IsGet())
																			{
																				return "" + Notifications.GetCount();
																			}
																			// Example: with 3 recipients, setting 5 gives a
																			// difference of 2 and adds two empty recipients;
																			// setting 1 truncates the list to one; setting 3
																			// changes nothing.
																			difference = field.GetIntValue() - Notifications.GetCount();
																			if (difference < 0)
																			{
																				Notifications.Truncate(field.GetIntValue());
																			}
																			else
																			{
																				added = 0;
																				while (added < difference)
																				{
																					Notifications.Add(new NotificationRecipient());
																					added++;
																				}
																			}
																		}
																		else
																		{
																			if (field.Is("NotifyAggregate"))
																			{
																				if (field.IsGet())
																				{
																					return ((NotificationRecipient)Notifications.GetItem(field.GetIndex())).GetAggregate();
																				}
																				((NotificationRecipient)Notifications.GetItem(field.GetIndex())).SetAggregate(field.GetValue());
																			}
																			else
																			{
																				if (field.Is("NotifyEmail"))
																				{
																					if (field.IsGet())
																					{
																						return ((NotificationRecipient)Notifications.GetItem(field.GetIndex())).GetEmail();
																					}
																					((NotificationRecipient)Notifications.GetItem(field.GetIndex())).SetEmail(field.GetValue());
																				}
																				else
																				{
																					if (field.Is("NotifyFax"))
																					{
																						if (field.IsGet())
																						{
																							return ((NotificationRecipient)Notifications.GetItem(field.GetIndex())).GetFax();
																						}
																						((NotificationRecipient)Notifications.GetItem(field.GetIndex())).SetFax(field.GetValue());
																					}
																					else
																					{
																						if (field.Is("NotifyMessage"))
																						{
																							if (field.IsGet())
																							{
																								return ((NotificationRecipient)Notifications.GetItem(field.GetIndex())).GetMessage();
																							}
																							((NotificationRecipient)Notifications.GetItem(field.GetIndex())).SetMessage(field.GetValue());
																						}
																						else
																						{
																							if (field.Is("NotifyName"))
																							{
																								if (field.IsGet())
																								{
																									return ((NotificationRecipient)Notifications.GetItem(field.GetIndex())).GetName();
																								}
																								((NotificationRecipient)Notifications.GetItem(field.GetIndex())).SetName(field.GetValue());
																							}
																							else
																							{
																								if (field.Is("NotifyNotificationFlags"))
																								{
																									if (field.IsGet())
																									{
																										return "" + ((NotificationRecipient)Notifications.GetItem(field.GetIndex())).GetFlags();
																									}
																									((NotificationRecipient)Notifications.GetItem(field.GetIndex())).SetFlags(field.GetIntValue());
																								}
																								else
																								{
																									if (field.Is("NotifyRecipientType"))
																									{
																										if (field.IsGet())
																										{
																											return "" + ((NotificationRecipient)Notifications.GetItem(field.GetIndex())).GetRecipientType();
																										}
																										((NotificationRecipient)Notifications.GetItem(field.GetIndex())).SetRecipientType(field.GetIntValue());
																									}
																									else
																									{
																										if (field.Is("ReturnType"))
																										{
																											if (field.IsGet())
																											{
																												return returnReasonType + "";
																											}
																											// Stored without a range check; an unsupported code
																											// fails only later, when WriteCustomsOptions runs.
																											this.returnReasonType = field.GetIntValue();
																										}
																										else
																										{
																											if (field.Is("ReturnDescription"))
																											{
																												if (field.IsGet())
																												{
																													return returnDescription.GetValue();
																												}
																												returnDescription.SetValue(field.GetValue());
																											}
																											else
																											{
																												return base.GetParameter(field);
																											}
																										}
																									}
																								}
																							}
																						}
																					}
																				}
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// Reached after every set handled in this method.
			return "";
		}
		
		/// <summary>
		/// Forwards the message only when this request has no parentRequest and a host was
		/// captured; otherwise the message is dropped. ValidatePackages is one caller.
		/// </summary>
		public override void OnNotification(string message)
		{
			if (!(parentRequest != null || notificationHost == null))
			{
				notificationHost.FireNotification(message);
			}
		}
	}
}
