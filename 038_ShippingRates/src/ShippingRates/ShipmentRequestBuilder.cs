/*
 * Builds the XML body of a shipment request for international shipments, in either the SOAP or the
 * non-SOAP element layout chosen by useSoap, and adds the international forms, duties payment and
 * CN22 data to the base request. Callers fill the builder through the setters and through
 * GetOptionValue, which reads and writes named settings. GetCodAmount then runs CheckOptions,
 * ValidateRequest and PrepareRequest in that order and stores the form image read from the
 * response. CheckOptions turns the FormTypeFlags bitmask into the five form booleans, and every
 * Write method reads those booleans to decide which elements to emit. Reset puts all of this state
 * back to its defaults.
 */
namespace ShippingRates {
	internal sealed class ShipmentRequestBuilder : ShipmentRequestBase {
		/// <summary>
		/// Set only through GetOptionValue. When true, WriteInternationalForms emits an empty
		/// AdditionalDocumentIndicator element.
		/// </summary>
		private bool additionalDocumentIndicator;
		/// <summary>
		/// Must match Cn22FormFlag, or CheckOptions throws. When true on a package whose code
		/// MailExpressPackage accepts, an MILabelCN22Indicator element is also written.
		/// </summary>
		private bool miLabelCn22;
		private bool overridePaperless;
		/// <summary>
		/// Defaults to true in Reset. It is one of the two conditions that lead
		/// WriteShipmentRequest to consider writing the duties charge apart from the shipment
		/// charge.
		/// </summary>
		private bool sendDutiesPayor;
		/// <summary>
		/// Bitmask of requested forms: 0x01 invoice, 0x02 SED, 0x04 export, 0x08 blanket, 0x10
		/// CN22. CheckOptions expands it into the booleans below, and WriteInternationalForms
		/// writes nothing while it is zero or negative.
		/// </summary>
		protected internal int FormTypeFlags;
		/// <summary>
		/// Index passed to ProducerInfoText, whose text becomes the ProducerInfo element of each
		/// blanket-form product.
		/// </summary>
		protected internal int ProducerInfoCode;
		/// <summary>
		/// A value of zero is written as CN22 type 4 by WriteCN22Form.
		/// </summary>
		protected internal int Cn22Type;
		protected internal int Cn22Quantity;
		/// <summary>
		/// Assigned in the constructor only when the owner implements IShipComponent2, and stays
		/// null otherwise.
		/// </summary>
		internal IShipComponent2 RequestContext;
		/// <summary>
		/// These five flags are recomputed from FormTypeFlags by CheckOptions. They keep their
		/// earlier values until CheckOptions runs again.
		/// </summary>
		protected internal bool InvoiceFormFlag;
		protected internal bool SedFormFlag;
		protected internal bool BlanketFormFlag;
		protected internal bool ExportFormFlag;
		protected internal bool Cn22FormFlag;
		/// <summary>
		/// Several PriceEntry members hold invoice data here: GetOrigin gives the invoice number,
		/// GetDescription the invoice date, GetHsCode the purchase order number, GetUnitIndex the
		/// terms code, GetQuantity the reason code, GetCode the comments, GetAmount the freight and
		/// GetCurrency the insurance, as WriteInvoice uses them.
		/// </summary>
		private PriceEntry invoice = new PriceEntry();
		private PayorData dutiesPayment = new PayorData();
		private ContactInfo ultimateConsignee = new ContactInfo();
		private AddressData consigneeAddress = new AddressData();
		protected internal ExportInfo ExportDetails = new ExportInfo();
		/// <summary>
		/// Holds the export date. GetReferenceNumber reads it, and WriteInternationalForms fills it
		/// with the current date when it is empty.
		/// </summary>
		private TextBuffer exportDate = new TextBuffer();
		private TextBuffer exportingCarrier = new TextBuffer();
		private TextBuffer currencyCode2 = new TextBuffer();
		/// <summary>
		/// Expected to hold two parts split by the first "-". WriteInternationalForms and
		/// WriteNAFTA both cut it there into a begin and an end value.
		/// </summary>
		private TextBuffer blanketPeriod = new TextBuffer();
		private TextBuffer preferenceCriteria = new TextBuffer();
		private TextBuffer referenceCode = new TextBuffer();
		/// <summary>
		/// Filled by SetGraphicImage, which stores the text and then decodes it. GetShipToAddress
		/// returns the decoded bytes.
		/// </summary>
		protected internal TextBuffer GraphicImage = new TextBuffer();
		private TextBuffer declarationStatement = new TextBuffer();
		private TextBuffer invoiceDiscount = new TextBuffer();
		private TextBuffer otherCharges = new TextBuffer();
		private TextBuffer otherChargesDescription = new TextBuffer();
		private TextBuffer accountTaxId = new TextBuffer();
		private TextBuffer senderTaxId = new TextBuffer();
		private TextBuffer recipientTaxId = new TextBuffer();
		private TextBuffer soldToTaxId = new TextBuffer();
		private TextBuffer cn22OtherDescription = new TextBuffer();
		private TextBuffer cn22FoldHereText = new TextBuffer();
		private TextBuffer cn22CountryOfOrigin = new TextBuffer();
		private TextBuffer cn22TariffNumber = new TextBuffer();
		private TextBuffer reasonForExportDescription = new TextBuffer();

		/// <summary>
		/// Reset runs during construction so every buffer and flag starts at its default. An
		/// EngineException it raises is caught and ignored, so construction still completes.
		/// </summary>
		public ShipmentRequestBuilder(object owner, object settings) : base(owner, settings)
		{
			if (owner is IShipComponent2)
			{
				RequestContext = (IShipComponent2) owner;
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
		/// These six helpers each look up the text for a numeric code in FreightCodeTables. The
		/// write methods call them when they need the text form of a stored code.
		/// </summary>
		public string ExceptionCodeText(int code)
		{
			return FreightCodeTables.GetExemptionCode(code);
		}

		public string ExportTypeName(int code)
		{
			return FreightCodeTables.GetModeCode(code);
		}

		public string InBondCodeText(int code)
		{
			return FreightCodeTables.GetDocumentCode(code);
		}

		public string ProducerInfoText(int code)
		{
			return FreightCodeTables.GetYesNoText(code);
		}

		public string ReasonForExportText(int code)
		{
			return FreightCodeTables.GetShipmentPurpose(code);
		}

		public string TermsOfShipmentText(int code)
		{
			return FreightCodeTables.GetIncotermCode(code);
		}

		/// <summary>
		/// Returns the commodities list that WriteProduct walks, one Product element per entry.
		/// </summary>
		public ItemList GetCertify()
		{
			return commodities;
		}

		public ContactInfo GetConsignee()
		{
			return ultimateConsignee;
		}

		public void SetUltimateConsignee(ContactInfo value)
		{
			ultimateConsignee = value;
		}

		/// <summary>
		/// Returns the consignee address that WriteConsigneeAddress writes.
		/// </summary>
		public AddressData GetPackages()
		{
			return consigneeAddress;
		}

		public void SetAddress(AddressData value)
		{
			consigneeAddress = value;
		}

		public PayorData GetDutiesPayment()
		{
			return dutiesPayment;
		}

		public void SetDutiesPayment(PayorData value)
		{
			dutiesPayment = value;
		}

		public PriceEntry GetInvoice()
		{
			return invoice;
		}

		public void SetInvoice(PriceEntry value)
		{
			invoice = value;
		}

		public ExportInfo GetExportDetails()
		{
			return ExportDetails;
		}

		public void SetExportDetails(ExportInfo value)
		{
			ExportDetails = value;
		}

		/// <summary>
		/// Returns the export date buffer, the same value SetExportDate writes.
		/// </summary>
		public string GetReferenceNumber()
		{
			return exportDate.GetValue();
		}

		/// <summary>
		/// Returns the exporting carrier text that WriteInternationalForms writes as
		/// ExportingCarrier.
		/// </summary>
		public string GetRequestBytes()
		{
			return exportingCarrier.GetValue();
		}

		public int GetFormTypeFlags()
		{
			return FormTypeFlags;
		}

		/// <summary>
		/// Returns the bytes decoded from the last value given to SetGraphicImage.
		/// </summary>
		public byte[] GetShipToAddress()
		{
			return GraphicImage.GetBytes();
		}

		public string GetCurrencyCode2()
		{
			return currencyCode2.GetValue();
		}

		public string GetBlanketPeriod()
		{
			return blanketPeriod.GetValue();
		}

		/// <summary>
		/// Returns the preference criteria text that SetPreferenceCriteria stores.
		/// </summary>
		public string GetShipFromAddress()
		{
			return preferenceCriteria.GetValue();
		}

		public int GetProducerInfoCode()
		{
			return ProducerInfoCode;
		}

		/// <summary>
		/// Returns the reference code. WriteShipmentRequest writes it through WriteReferenceCode
		/// only when it is not empty.
		/// </summary>
		public string GetShipperAddress()
		{
			return referenceCode.GetValue();
		}

		public void SetExportDate(string value)
		{
			exportDate.SetValue(value);
		}

		public void SetExportingCarrier(string value)
		{
			exportingCarrier.SetValue(value);
		}

		public void SetFormTypeFlags(int value)
		{
			FormTypeFlags = value;
		}

		/// <summary>
		/// Decode runs right after SetValue, so GraphicImage.GetBytes reflects the new text.
		/// GetCodAmount uses this to store the image read from the response.
		/// </summary>
		public void SetGraphicImage(string value)
		{
			GraphicImage.SetValue(value);
			GraphicImage.Decode();
		}

		public void SetCurrencyCode2(string value)
		{
			currencyCode2.SetValue(value);
		}

		public void SetBlanketPeriod(string value)
		{
			blanketPeriod.SetValue(value);
		}

		public void SetPreferenceCriteria(string value)
		{
			preferenceCriteria.SetValue(value);
		}

		public void SetProducerInfoCode(int value)
		{
			ProducerInfoCode = value;
		}

		/// <summary>
		/// Only the codes listed here are accepted. Any other value throws EngineException 528 and
		/// leaves packageTotal unchanged, for example 49 or 61. An accepted code is stored in
		/// packageTotal, which MailExpressPackage and WriteShipmentRequest later test.
		/// </summary>
		public void SetServiceType(int value) 
		{
			if (value != 40 &&
				value != 41 &&
				value != 42 &&
				value != 43 &&
				value != 44 &&
				value != 45 &&
				value != 46 &&
				value != 47 &&
				value != 48 &&
				value != 50 &&
				value != 51 &&
				value != 52 &&
				value != 53 &&
				value != 54 &&
				value != 55 &&
				value != 56 &&
				value != 57 &&
				value != 58 &&
				value != 59 &&
				value != 60 &&
				value != 38 &&
				value != 39 &&
				value != 37 &&
				value != 63 &&
				value != 64 &&
				value != 62 &&
				value != 65)
				throw new EngineException(528, "UPS International service type is invalid.");		
			packageTotal = value;
		}

		public void SetReferenceCode(string value)
		{
			referenceCode.SetValue(value);
		}

		/// <summary>
		/// Used for the Shipper element only when the SED form is requested. A tax id in
		/// ExportDetails overwrites accountTaxId before it is written, so it takes priority over
		/// the AccountTaxId setting.
		/// </summary>
		private void WriteShipperContact(XmlWriter encode)
		{
			if (((IConfigurable) this).GetLength(ExportDetails.GetTaxId()) != 0)
				accountTaxId.SetValue(ExportDetails.GetTaxId());

			encode.AppendDataElement("Name", shipperContact.GetName());
			encode.AppendDataElement("AttentionName", shipperContact.GetAttention());
			// The shipper number comes from the credentials account, not from any contact.
			encode.AppendDataElement("ShipperNumber", credentials.GetAccountNumber(), true);
			WritePhoneDefault(shipperContact.GetPhone(), encode);
			encode.AppendDataElement("EMailAddress", shipperContact.GetEmail());
			encode.AppendDataElement("TaxIdentificationNumber", accountTaxId.GetValue(), true);
		}

		/// <summary>
		/// ShipFrom counterpart of WriteShipperContact, used only for SED forms. The ExportDetails
		/// tax id overwrites senderTaxId here. The name element is Name under SOAP and CompanyName
		/// otherwise.
		/// </summary>
		private void WriteShipFromContact(XmlWriter encode)
		{
			if (((IConfigurable) this).GetLength(ExportDetails.GetTaxId()) != 0)
				senderTaxId.SetValue(ExportDetails.GetTaxId());

			encode.AppendDataElement(useSoap ? "Name" : "CompanyName", shipperContact.GetName());
			encode.AppendDataElement("AttentionName", shipperContact.GetAttention());
			WritePhoneDefault(shipperContact.GetPhone(), encode);
			encode.AppendDataElement("EMailAddress", shipperContact.GetEmail());
			encode.AppendDataElement("TaxIdentificationNumber", senderTaxId.GetValue(), true);
		}

		/// <summary>
		/// Writes the SoldTo contact. It falls back to the ship-to contact when the ultimate
		/// consignee has no name, attention, phone or email, and to the recipient tax id when no
		/// sold-to tax id is set.
		/// </summary>
		private void WriteSoldToContact(XmlWriter encode)
		{
			// True when any of name, attention or phone is set, or when email is set. For example,
			// a consignee with only an email keeps its own data.
			bool hasConsignee = !(((IConfigurable) this).GetLength(ultimateConsignee.GetName()) == 0 &&
									((IConfigurable) this).GetLength(ultimateConsignee.GetAttention()) == 0 &&
									((IConfigurable) this).GetLength(ultimateConsignee.GetPhone()) == 0) ||
									((IConfigurable) this).GetLength(ultimateConsignee.GetEmail()) != 0;
			if (!hasConsignee)
			{
				ultimateConsignee = shipToContact;
			}		
			if (((IConfigurable) this).GetLength(soldToTaxId.GetValue()) == 0)
			{
				soldToTaxId = recipientTaxId;
			}

			encode.AppendDataElement(useSoap ? "Name" : "CompanyName", ultimateConsignee.GetName(), true);
			encode.AppendDataElement("AttentionName", ultimateConsignee.GetAttention(), !useSoap);
			WritePhoneDefault(ultimateConsignee.GetPhone(), encode);
			encode.AppendDataElement("EMailAddress", ultimateConsignee.GetEmail());
			encode.AppendDataElement("TaxIdentificationNumber", soldToTaxId.GetValue());
		}

		private void WriteConsigneeAddress(XmlWriter encode)
		{
			if (((IConfigurable) this).GetLength(consigneeAddress.GetLine1()) == 0 &&
				((IConfigurable) this).GetLength(consigneeAddress.GetCity()) == 0 &&
				((IConfigurable) this).GetLength(consigneeAddress.GetState()) == 0 &&
				((IConfigurable) this).GetLength(consigneeAddress.GetPostalCode()) == 0)
				consigneeAddress = shipToAddress;

			encode.AppendRaw("<Address>\r\n");
			encode.AppendDataElement(useSoap ? "AddressLine" : "AddressLine1", 
										consigneeAddress.GetLine1(), true);
			encode.AppendDataElement(useSoap ? "AddressLine" : "AddressLine2", 
										consigneeAddress.GetLine2());
			encode.AppendDataElement("City",
										consigneeAddress.GetCity(), true);
			encode.AppendDataElement("StateProvinceCode", 
										consigneeAddress.GetState());
			encode.AppendDataElement("PostalCode", 
										consigneeAddress.GetPostalCode());
			encode.AppendDataElement("CountryCode", 
										consigneeAddress.GetCountryCode(), true);
			encode.AppendRaw("</Address>\r\n");
		}

		/// <summary>
		/// Writes one ShipmentCharge in the non-SOAP layout. The payer block depends on route's
		/// payor type: 0 bills the shipper, 1 the receiver, 2 a third party and 4 the consignee.
		/// Any other type writes only the charge Type.
		/// </summary>
		private void WriteShipmentCharge(XmlWriter encode, PayorData route, 
		string shipmentcharge)
		{
			encode.AppendRaw("<ShipmentCharge>\r\n");
			encode.AppendDataElement("Type", shipmentcharge);

			if (route.GetPayorType() == 0)
			{
				// For shipper billing the credentials account is also copied into route, so that
				// PayorData carries the account after the request is written.
				route.SetAccountNumber(credentials.GetAccountNumber());

				encode.AppendRaw("<BillShipper>\r\n");
				encode.AppendDataElement("AccountNumber", 
											credentials.GetAccountNumber());
				encode.AppendRaw("</BillShipper>\r\n");
			}
			else if (route.GetPayorType() == 1)
			{
				encode.AppendRaw("<BillReceiver>\r\n");
				encode.AppendDataElement("AccountNumber", 
											route.GetAccountNumber(), true);

				// The receiver Address block is written only when a postal code is set.
				// Third-party billing always writes its address.
				if (((IConfigurable) this).GetLength(route.GetPostalCode()) != 0)
				{
					encode.AppendRaw("<Address>\r\n");
					encode.AppendDataElement("PostalCode", 
												route.GetPostalCode());
					encode.AppendRaw("</Address>\r\n");
				}
					
				encode.AppendRaw("</BillReceiver>\r\n");
			}
			else if (route.GetPayorType() == 2)
			{
				encode.AppendRaw("<BillThirdParty>\r\n"
									+ "<BillThirdPartyShipper>\r\n");
				encode.AppendDataElement("AccountNumber",
											route.GetAccountNumber(), true);
				encode.AppendRaw("<ThirdParty>\r\n"
									+ "<Address>\r\n");
				encode.AppendDataElement("PostalCode",
											route.GetPostalCode());
				encode.AppendDataElement("CountryCode",
											route.GetCountryCode(), true);
				encode.AppendRaw("</Address>\r\n"
									+ "</ThirdParty>\r\n");
				encode.AppendRaw("</BillThirdPartyShipper>\r\n"
									+ "</BillThirdParty>\r\n");

			}
			else if (route.GetPayorType() == 4)
			{
				encode.AppendRaw(useSoap ? 
									"<ConsigneeBilledIndicator/>\r\n" : "<ConsigneeBilled/>\r\n");
			}
			encode.AppendRaw("</ShipmentCharge>\r\n");
		}

		/// <summary>
		/// The order of these calls is the order of the child elements inside
		/// ShipmentServiceOptions. International forms come after the label image and before
		/// tracking information.
		/// </summary>
		private void WriteShipmentServiceOptions(XmlWriter encode)
		{
			WriteOptions(encode);
			WriteCod(encode, -1);
			WriteShipmentType(encode);
			WriteLabelImage(encode);
			WriteInternationalForms(encode);
			WriteTrackInformation(encode);
		}

		/// <summary>
		/// Writes the InternationalForms block whenever FormTypeFlags is positive, using the form
		/// booleans set by CheckOptions. Under SOAP each child element carries the IF namespace
		/// attribute held in att.
		/// </summary>
		protected internal void WriteInternationalForms(XmlWriter encode)
		{
			if (FormTypeFlags > 0) 
			{
				string att;
				if (useSoap)
					att = " xmlns=\"http://www.ups.com/XMLSchema/XOLTWS/IF/v1.0\"";
				else
					att = "";

				encode.AppendRaw("<InternationalForms>\r\n");

				// When the invoice form is requested on any kind of return shipment, only FormType
				// 05 is written, and the other form types below are skipped. CheckOptions already
				// rejects SED, export and blanket forms on returns.
				if (InvoiceFormFlag
					&& (returnService || printReturnLabel || emailReturnLabel || returnToOrigin || (optionFlags & RequestBase.ReturnServiceFlag) != 0L))
				{
					encode.AppendRaw("<FormType" + att + ">05</FormType>\r\n");
				}
				else
				{
					if (InvoiceFormFlag)
					{
						encode.AppendRaw("<FormType" + att + ">01</FormType>\r\n");
					}

					if (SedFormFlag)
					{
						encode.AppendRaw("<FormType" + att + ">02</FormType>\r\n");
					}

					if (ExportFormFlag)
					{
						encode.AppendRaw("<FormType" + att + ">03</FormType>\r\n");
					}

					if (BlanketFormFlag)
					{
						encode.AppendRaw("<FormType" + att + ">04</FormType>\r\n");
					}

					if (Cn22FormFlag)
					{
						encode.AppendRaw("<FormType" + att + ">09</FormType>\r\n");
					}
				}
				
				if (additionalDocumentIndicator)
				{
					encode.AppendRaw("<AdditionalDocumentIndicator" + att + "/>\r\n");
				}

				// The SED filing option is 02 when ExportDetails reports paperless and 01
				// otherwise.
				if (SedFormFlag)
				{
					if (ExportDetails.IsPaperless())
						encode.AppendRaw("<SEDFilingOption" + att + ">02</SEDFilingOption>\r\n");
					else
						encode.AppendRaw("<SEDFilingOption" + att + ">01</SEDFilingOption>\r\n");
				}

				if (Cn22FormFlag)
				{
					WriteCN22Form(encode, att);
				}

				// Contacts and products come after the form types and before the invoice fields.
				// Contacts are always written once forms are present, even though their content
				// depends on the flags.
				WriteContacts(encode, att);
				WriteProduct(encode, att);

				if (InvoiceFormFlag)
				{
					WriteInvoice(encode, att);
				}
				
				if (BlanketFormFlag)
				{
					// The blanket period is cut at the first "-". For example, "X-Y" gives Find =
					// 1, so BeginDate is "X" and EndDate is "Y".
					TextBuffer blanketperiodlist = new TextBuffer();
					TextBuffer blanketperiod2list = new TextBuffer();

					int space = blanketPeriod.Find("-");
					blanketperiodlist.Copy(blanketPeriod);
					blanketperiodlist.Substring(0, space);
					blanketperiod2list.Copy(blanketPeriod);
					blanketperiod2list.Start(space + 1);
					encode.AppendRaw("<BlanketPeriod" + att + ">\r\n");
					encode.AppendDataElement("BeginDate", blanketperiodlist.GetValue(), true);
					encode.AppendDataElement("EndDate", blanketperiod2list.GetValue(), true);
					encode.AppendRaw("</BlanketPeriod>\r\n");
				}

				if (SedFormFlag || ExportFormFlag)
				{
					// An empty export date is replaced with CurrentDate and stored through
					// SetExportDate, so later reads return the same date.
					if (((IConfigurable) this).GetLength(GetReferenceNumber()) == 0)
					{
						SetExportDate(CurrentDate());
					}

					encode.AppendRaw("<ExportDate" + att + ">");
					encode.AppendRaw(XmlText(GetReferenceNumber()));
					encode.AppendRaw("</ExportDate>\r\n");
					encode.AppendRaw("<ExportingCarrier" + att + ">");
					encode.AppendRaw(XmlText(GetRequestBytes()));
					encode.AppendRaw("</ExportingCarrier>\r\n");

					// In-bond, origin, transport and license data are written only for SED forms,
					// not for export-only forms.
					if (SedFormFlag)
						ProcessInBondMovement(encode, att);
				}

				if (overridePaperless)
				{
					encode.AppendRaw("<OverridePaperlessIndicator" + att + "/>\r\n");
				}

				encode.AppendRaw("</InternationalForms>\r\n");
			}
		}

		/// <summary>
		/// Writes one Product element per commodity. Which parts appear depends on the form flags:
		/// unit data for invoice or CN22, origin country for invoice, export or blanket, NAFTA data
		/// for blanket, weight for export or SED, and Schedule B with the SED total for SED.
		/// </summary>
		private void WriteProduct(XmlWriter encode, string att)
		{
			Commodity a;

			for (int i = 0; i < commodities.GetCount(); ++i)
			{
				a = (Commodity) commodities.GetItem(i);

				encode.AppendRaw("<Product" + att + ">\r\n");
				encode.AppendDataElement("Description", 
											a.GetDescription(), true);
				if (InvoiceFormFlag || Cn22FormFlag)
				{
					encode.AppendRaw("<Unit>\r\n");
					encode.AppendDataElement("Number", 
												a.GetUnitQuantity(), InvoiceFormFlag);
					encode.AppendRaw("<UnitOfMeasurement>\r\n");
					encode.AppendDataElement("Code", 
												a.GetUnitCode(), true);
					encode.AppendRaw("</UnitOfMeasurement>\r\n");
					encode.AppendDataElement("Value", 
												a.GetUnitPrice(), InvoiceFormFlag);
					encode.AppendRaw("</Unit>\r\n");
				}
				encode.AppendDataElement("CommodityCode", 
											a.GetCommodityCode(), BlanketFormFlag || InvoiceFormFlag);
				if (InvoiceFormFlag || ExportFormFlag || BlanketFormFlag)
				{
					encode.AppendDataElement("OriginCountryCode", 
												a.GetOriginCountry(), true);
				}

				if (BlanketFormFlag)
				{
					WriteNAFTA(encode, att);

					encode.AppendDataElement("PreferenceCriteria", 
												preferenceCriteria.GetValue());
					encode.AppendDataElement("ProducerInfo", 
												ProducerInfoText(ProducerInfoCode));
				}

				if (ExportFormFlag)
				{
					encode.AppendDataElement("NumberOfPackagesPerCommodity", 
												a.GetPackageCount(), ExportFormFlag);
				}

				if (ExportFormFlag || SedFormFlag)
				{
					encode.AppendRaw("<ProductWeight>\r\n");
					
					encode.AppendRaw("<UnitOfMeasurement>\r\n");
					// Both the weight unit code and its description use GetPackageDescription.
					// WriteShipmentRequest may have set it to OZS for the duration of the request.
					encode.AppendDataElement("Code", 
												 GetPackageDescription(), true);
					encode.AppendDataElement("Description", 
											     GetPackageDescription(), true);
					
					encode.AppendRaw("</UnitOfMeasurement>\r\n");
					
					encode.AppendDataElement("Weight", 
											 a.GetWeight(), true);

					encode.AppendRaw("</ProductWeight>\r\n");
				}

				if (SedFormFlag)
				{
					encode.AppendRaw("<ScheduleB>\r\n");
					encode.AppendDataElement("Number", 
												a.GetScheduleBNumber(), true);
					encode.AppendRaw("<UnitOfMeasurement>\r\n");
					encode.AppendDataElement("Code", "X");
					encode.AppendDataElement("Description", "No quantity required");
					encode.AppendRaw("</UnitOfMeasurement>\r\n");
					encode.AppendRaw("</ScheduleB>\r\n");
					encode.AppendDataElement("ExportType", 
												ExportTypeName(a.GetExportType()), true);

					// SEDTotalValue is the unit price parsed as an integer times the unit
					// quantity, then formatted by FormatAmount. For example, price "12" and
					// quantity 3 give 36 before formatting.
					TextBuffer sedvalue = new TextBuffer();

					sedvalue.SetValue(a.GetUnitPrice());

					int sedlineitem = ParseInteger(sedvalue) * a.GetUnitQuantity();

					FormatAmount(sedlineitem, sedvalue);

					encode.AppendDataElement("SEDTotalValue", 
												sedvalue.GetValue(), true);
				}

				// Excluded commodities are marked for exclusion from FormType 04, the type written
				// when BlanketFormFlag is set.
				if (a.IsExcluded())
				{
					encode.AppendRaw(
					"<ExcludeFromForm>\r\n<FormType>04</FormType>\r\n</ExcludeFromForm>\r\n");
				}

				// Every product gets a packaging list entry with its package number and the
				// package count used as ProductAmount.
				encode.AppendRaw("<PackagingListInfo>\r\n");
				encode.AppendRaw("<PackageAssociated>\r\n");
				encode.AppendDataElement("PackageNumber", 
											 a.GetPackageNumber());
				encode.AppendDataElement("ProductAmount", 
											 a.GetPackageCount());
				encode.AppendRaw("</PackageAssociated>\r\n");
				encode.AppendRaw("</PackagingListInfo>\r\n");

				encode.AppendRaw("</Product>\r\n");

			}
		}

		/// <summary>
		/// Writes the invoice fields in a fixed order. Optional parts are skipped when their text
		/// is empty: invoice number, purchase order, comments, declaration, freight, insurance,
		/// other charges and discount.
		/// </summary>
		private void WriteInvoice(XmlWriter encode, string att)
		{
			if (((IConfigurable) this).GetLength(invoice.GetOrigin()) > 0)
			{
				encode.AppendRaw("<InvoiceNumber" + att + ">" +
					XmlText(invoice.GetOrigin()) + "</InvoiceNumber>\r\n");
			}

			// A missing invoice date is set to CurrentDate and stored back in invoice, so the
			// written date stays the same if the request is built again.
			if (((IConfigurable) this).GetLength(invoice.GetDescription()) == 0)
			{
				invoice.SetDescription(CurrentDate());
			}

			encode.AppendRaw("<InvoiceDate" + att + ">");
			encode.AppendRaw(XmlText(invoice.GetDescription()));
			encode.AppendRaw("</InvoiceDate>\r\n");

			if (((IConfigurable) this).GetLength(invoice.GetHsCode()) > 0)
			{
				encode.AppendRaw("<PurchaseOrderNumber" + att + ">" +
					XmlText(invoice.GetHsCode()) + "</PurchaseOrderNumber>\r\n");
			}

			encode.AppendRaw("<TermsOfShipment" + att + ">");
			encode.AppendRaw(TermsOfShipmentText(invoice.GetUnitIndex()));
			encode.AppendRaw("</TermsOfShipment>\r\n");
			encode.AppendRaw("<ReasonForExport" + att + ">");
			// A free-text reason set through ReasonForExportDescription replaces the coded reason
			// looked up from invoice.GetQuantity.
			if (reasonForExportDescription.Length() > 0) {
				encode.AppendRaw(XmlText(reasonForExportDescription.GetValue()));
			} else {
				encode.AppendRaw(ReasonForExportText(invoice.GetQuantity()));
			}
			encode.AppendRaw("</ReasonForExport>\r\n");

			if (((IConfigurable) this).GetLength(invoice.GetCode()) > 0)
			{
				encode.AppendRaw("<Comments" + att + ">" + 					
									XmlText(invoice.GetCode()) + "</Comments>\r\n");
			}

			if (((IConfigurable) this).GetLength(declarationStatement.GetValue()) > 0)
			{
				encode.AppendRaw("<DeclarationStatement" + att + ">" + 		
					XmlText(declarationStatement.GetValue()) + 
					"</DeclarationStatement>\r\n");
			}

			// Freight charges are written only when the amount is set and does not compare equal
			// to "0.00".
			if (CompareText(invoice.GetAmount(), "0.00") != 0 &&
						((IConfigurable) this).GetLength(invoice.GetAmount()) > 0)
			{
				encode.AppendRaw("<FreightCharges" + att + ">\r\n");
				encode.AppendDataElement("MonetaryValue", 
											invoice.GetAmount(), true);
				encode.AppendRaw("</FreightCharges>\r\n");
			}

			// Insurance is written only when the text is set and parses, with two decimals, to a
			// nonzero value.
			if (((IConfigurable) this).GetLength(invoice.GetCurrency()) > 0 &&
				ParseDecimal(invoice.GetCurrency(), 2) != 0d)
			{
					encode.AppendRaw("<InsuranceCharges" + att + ">\r\n"); 		
					encode.AppendDataElement("MonetaryValue", 
											invoice.GetCurrency(), true);
					encode.AppendRaw("</InsuranceCharges>\r\n");

			}

			// OtherCharges is driven by the amount alone. Its description is written with it even
			// when the description is empty.
			if (((IConfigurable) this).GetLength(otherCharges.GetValue()) != 0)
			{
				encode.AppendRaw("<OtherCharges" + att + ">\r\n");
				encode.AppendDataElement("MonetaryValue", 
											otherCharges.GetValue(), true);
				encode.AppendDataElement("Description", 
											otherChargesDescription.GetValue(), true);
				encode.AppendRaw("</OtherCharges>\r\n");
			}

			if (((IConfigurable) this).GetLength(invoiceDiscount.GetValue()) != 0)
			{
				encode.AppendRaw("<Discount" + att + ">\r\n");					
				encode.AppendDataElement("MonetaryValue", 
				invoiceDiscount.GetValue(), true);
				encode.AppendRaw("</Discount>\r\n");
			}

			encode.AppendRaw("<CurrencyCode" + att + ">");
			encode.AppendRaw(XmlText(GetCurrencyCode()));
			encode.AppendRaw("</CurrencyCode>\r\n");
		}

		/// <summary>
		/// Escapes XML special characters with SecurityElement.Escape and passes null through
		/// unchanged. AppendRaw calls use it for user text, while code-table text is appended
		/// unescaped.
		/// </summary>
		private static string XmlText(string value)
		{
			return value == null ? null : System.Security.SecurityElement.Escape(value);
		}

		/// <summary>
		/// Writes the NAFTA net cost data for one blanket-form product, with net cost code NC and a
		/// date range cut from blanketPeriod at the first "-", the same way WriteInternationalForms
		/// cuts it.
		/// </summary>
		private void WriteNAFTA(XmlWriter encode, string att)
		{
			TextBuffer caftablanketperiod1 = new TextBuffer();
			TextBuffer caftablanketperiod2 = new TextBuffer();

			int space = blanketPeriod.Find("-");
			caftablanketperiod1.Copy(blanketPeriod);
			caftablanketperiod1.Substring(0, space);
			caftablanketperiod2.Copy(blanketPeriod);
			caftablanketperiod2.Start(space + 1);	

			encode.AppendDataElement("NetCostCode", "NC");

			encode.AppendRaw("<NetCostDateRange" + att + ">\r\n");
			encode.AppendDataElement("BeginDate", caftablanketperiod1.GetValue(), true);
			encode.AppendDataElement("EndDate", caftablanketperiod2.GetValue(), true);
			encode.AppendRaw("</NetCostDateRange>\r\n");
		}

		/// <summary>
		/// Writes the SED movement and license data. EntryNumber appears only for a nonzero in-bond
		/// code. License holds either a number and date, when the exception code is 0, or the
		/// exception code text.
		/// </summary>
		private void ProcessInBondMovement(XmlWriter encode, string att)
		{
			encode.AppendRaw("<InBondCode" + att + ">\r\n");
			encode.AppendRaw(InBondCodeText(ExportDetails.GetInBondCode()));
			encode.AppendRaw("</InBondCode>\r\n");

			if (ExportDetails.GetInBondCode() != 0)
			{
				encode.AppendRaw("<EntryNumber" + att + ">\r\n");
				encode.AppendRaw(XmlText(ExportDetails.GetEntryNumber()));
				encode.AppendRaw("</EntryNumber>\r\n");
			}

			encode.AppendRaw("<PointOfOrigin" + att + ">\r\n");
			encode.AppendRaw(XmlText(ExportDetails.GetPointOfOrigin()));
			encode.AppendRaw("</PointOfOrigin>\r\n");
			encode.AppendRaw("<ModeOfTransport" + att + ">\r\n");
			encode.AppendRaw(XmlText(ExportDetails.GetTransportMode()));
			encode.AppendRaw("</ModeOfTransport>\r\n");
			encode.AppendRaw("<PartiesToTransaction" + att + ">\r\n");
			encode.AppendRaw("N");
			encode.AppendRaw("</PartiesToTransaction>\r\n");

			encode.AppendRaw("<License" + att + ">\r\n");
			if (ExportDetails.GetExceptionCode() == 0)
			{
				encode.AppendRaw("<Number" + att + ">\r\n");
				encode.AppendRaw(XmlText(ExportDetails.GetLicenseNumber()));
				encode.AppendRaw("</Number>\r\n");
				encode.AppendRaw("<Date" + att + ">\r\n");
				encode.AppendRaw(XmlText(ExportDetails.GetLicenseDate()));
				encode.AppendRaw("</Date>\r\n");
			}
			else
			{
				encode.AppendRaw("<ExceptionCode" + att + ">");
				encode.AppendRaw(ExceptionCodeText(ExportDetails.GetExceptionCode()));
				encode.AppendRaw("</ExceptionCode>\r\n");
				// Only these exception codes also carry the ECCN number. Other nonzero codes write
				// the exception code alone.
				if (ExportDetails.GetExceptionCode() == 6 ||
					ExportDetails.GetExceptionCode() == 7 ||
					ExportDetails.GetExceptionCode() == 8 ||
					ExportDetails.GetExceptionCode() == 12 ||
					ExportDetails.GetExceptionCode() == 13)
				{
					encode.AppendRaw("<ECCNNumber" + att + ">\r\n");
					encode.AppendRaw(XmlText(ExportDetails.GetEccn()));
					encode.AppendRaw("</ECCNNumber>\r\n");
				}
			}
			encode.AppendRaw("</License>\r\n");
		}

		/// <summary>
		/// Builds the CN22 form from the first package in packages and the CN22 settings, so at
		/// least one package must exist when Cn22FormFlag is set.
		/// </summary>
		private void WriteCN22Form(XmlWriter encode, string att)
		{
			Package gift = (Package) packages.GetItem(0);
			int form = (Cn22Type == 0 ? 4 : Cn22Type);

			TextBuffer totalvalue = new TextBuffer();
			totalvalue.SetValue(GetDeclaredValue());

			// The total value keeps only the part before the first "." found in declaredValue. For
			// example, "25.50" gives "25".
			if (declaredValue.Find(".") > 0)
				 totalvalue.Substring(0, declaredValue.Find("."));

			encode.AppendRaw("<CN22Form" + att + ">\r\n");

			// Label size 0 writes "6" and 2 writes "1". Any other labelSize omits the LabelSize
			// element.
			if (labelSize == 0)
				encode.AppendDataElement("LabelSize", "6");
			else if (labelSize == 2)
				encode.AppendDataElement("LabelSize", "1");

			encode.AppendDataElement("PrintsPerPage", "1");
			encode.AppendDataElement("LabelPrintType", GetRegionName(labelStock));
			encode.AppendDataElement("CN22Type", form);
			// The other-description element is written only for type 4, which is also what a
			// Cn22Type of 0 becomes.
			if (form == 4)
				encode.AppendDataElement("CN22OtherDescription", 
											cn22OtherDescription.GetValue());
			if (cn22FoldHereText.Length() > 0)
				encode.AppendDataElement("CN22FoldHereText", 
											cn22FoldHereText.GetValue());
			encode.OpenElement("CN22Content");
			encode.AppendDataElement("CN22ContentQuantity", Cn22Quantity);
			encode.AppendDataElement("CN22ContentDescription", 
										gift.GetContentDescription());
			encode.OpenElement("CN22ContentWeight");
			encode.OpenElement("UnitOfMeasurement");
			encode.AppendDataElement("Code", GetPackageDescription());
			encode.CloseElement("UnitOfMeasurement");
			encode.AppendDataElement("Weight", gift.GetWeight(), true);
			encode.CloseElement("CN22ContentWeight");
			encode.AppendDataElement("CN22ContentTotalValue", 
										totalvalue.GetValue());
			encode.AppendDataElement("CN22ContentCurrencyCode", 
										GetCurrencyCode());
			if (cn22CountryOfOrigin.Length() > 0)
				encode.AppendDataElement("CN22ContentCountryOfOrigin",
					cn22CountryOfOrigin.GetValue());
			if (cn22TariffNumber.Length() > 0)
				encode.AppendDataElement("CN22ContentTariffNumber", 
											cn22TariffNumber.GetValue());
			encode.CloseElement("CN22Content");
			encode.CloseElement("CN22Form");
		}

		/// <summary>
		/// Writes the Contacts block. UltimateConsignee is written only for SED and Producer only
		/// for blanket forms. Under SOAP, SoldTo is placed here; the non-SOAP layout writes it
		/// directly under Shipment instead.
		/// </summary>
		private void WriteContacts(XmlWriter encode, string att)
		{
			encode.AppendRaw("<Contacts" + att + ">\r\n");
			if (SedFormFlag)
			{
				encode.AppendRaw("<UltimateConsignee>\r\n");
				// The consignee name falls back first to the ship-to name and then to the ship-to
				// attention. The chosen name is stored into ultimateConsignee itself.
				if (((IConfigurable) this).GetLength(ultimateConsignee.GetName()) == 0)
				{
					ultimateConsignee.SetName(shipToContact.GetName());
				}

				if (((IConfigurable) this).GetLength(ultimateConsignee.GetName()) == 0)
				{
					ultimateConsignee.SetName(shipToContact.GetAttention());
				}

				encode.AppendDataElement("CompanyName", 
											ultimateConsignee.GetName(), true);
				WriteConsigneeAddress(encode);
				encode.AppendRaw("</UltimateConsignee>\r\n");
			}

			if (BlanketFormFlag)
			{
				encode.AppendRaw("<Producer>\r\n");
				encode.AppendDataElement("Option", "01");
				encode.AppendRaw("</Producer>\r\n");
			}
			
			if (useSoap)
			{
				encode.AppendRaw("<SoldTo>\r\n");
				WriteSoldToContact(encode);
				WriteConsigneeAddress(encode);
				encode.AppendRaw("</SoldTo>\r\n");
			}		

			encode.AppendRaw("</Contacts>\r\n");
		}

		/// <summary>
		/// Recomputes the form booleans from FormTypeFlags, for example 0x03 sets invoice and SED,
		/// and then validates the combination. It throws EngineException 528 on the first rule
		/// broken and must run before the request is written.
		/// </summary>
		private void CheckOptions() 
		{
			InvoiceFormFlag = false;
			SedFormFlag = false;
			BlanketFormFlag = false;
			ExportFormFlag = false;
			Cn22FormFlag = false;
			
			if ((FormTypeFlags & 0x01) != 0) 
			{
				InvoiceFormFlag = true;
			}

			if ((FormTypeFlags & 0x02) != 0) 
			{
				SedFormFlag = true;
			}

			if ((FormTypeFlags & 0x04) != 0) 
			{
				ExportFormFlag = true;
			}

			if ((FormTypeFlags & 0x08) != 0) 
			{
				BlanketFormFlag = true;
			}

			if ((FormTypeFlags & 0x10) != 0) 
			{
				Cn22FormFlag = true;
			}

			// Return shipments accept only invoice and CN22 forms. Any SED, blanket or export flag
			// on a return throws.
			if ((returnService || printReturnLabel || emailReturnLabel || returnToOrigin || (optionFlags & RequestBase.ReturnServiceFlag) != 0L) && 
				(SedFormFlag || BlanketFormFlag || ExportFormFlag))
			{
				throw new EngineException(528, "The selected international form type(s) are not valid for return shipments.");
			}

			// Payor types 1 and 2 use an account other than the shipper's, so an empty account
			// number for either the shipment payor or the duties payor is rejected.
			if ((shipmentPayment.GetPayorType() == 1 || shipmentPayment.GetPayorType() == 2) &&
				((IConfigurable) this).GetLength(shipmentPayment.GetAccountNumber()) == 0) 
			{
				throw new EngineException(528, "UPS Account Number is missing for the selected Payor type.");
			}

			if ((dutiesPayment.GetPayorType() == 1 || dutiesPayment.GetPayorType() == 2) &&
				((IConfigurable) this).GetLength(dutiesPayment.GetAccountNumber()) == 0) 
			{
				throw new EngineException(528, "UPS Account Number is missing for the selected Duties Payor type.");
			}

			if (miLabelCn22 != Cn22FormFlag)
			{
				throw new EngineException(528, "Using CN22 data, both FormType and MILabelCN22 config should be set.");
			}
		}

		/// <summary>
		/// Restores every field this class adds to its default after the base reset. DeclaredValue
		/// becomes "1" and sendDutiesPayor becomes true, while the other flags, codes and text
		/// buffers are cleared or zeroed.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			FormTypeFlags = 0;
			referenceCode.Clear();
			exportDate.Clear();
			exportingCarrier.Clear();
			ultimateConsignee.Reset();
			consigneeAddress.Reset();
			dutiesPayment.Reset();
			currencyCode2.Clear();
			GraphicImage.Clear();
			invoice.Reset();
			ExportDetails.Reset();
			miLabelCn22 = false;
			blanketPeriod.Clear();
			preferenceCriteria.Clear();
			ProducerInfoCode = 0;
			declaredValue.SetValue("1");
			commodities.Clear();
			declarationStatement.Clear();
			additionalDocumentIndicator = false;
			overridePaperless = false;
			sendDutiesPayor = true;
			invoiceDiscount.Clear();
			otherCharges.Clear();
			otherChargesDescription.Clear();
			accountTaxId.Clear();
			soldToTaxId.Clear();
			recipientTaxId.Clear();
			senderTaxId.Clear();
			cn22OtherDescription.Clear();
			cn22FoldHereText.Clear();
			cn22CountryOfOrigin.Clear();
			cn22TariffNumber.Clear();
			Cn22Type = 0;
			Cn22Quantity = 0;
			reasonForExportDescription.Clear();
		}

		/// <summary>
		/// Runs the full sequence in its needed order: option checks, validation and request
		/// preparation. It then decodes the GraphicImage text from the response into GraphicImage
		/// and passes it to SaveImage with the value held in currencyCode2.
		/// </summary>
		public void GetCodAmount() 
		{
			CheckOptions();
			ValidateRequest();
			PrepareRequest();
			SetGraphicImage(GetResponseValue("/Form/Image/GraphicImage"));
			SaveImage(GetCurrencyCode2(), GraphicImage);
		}

		/// <summary>
		/// Writes the whole shipment request. Any temporary change to packageDescription is undone
		/// at the end, and the element order follows the request layout: request header, shipment
		/// parties, payment, rating options, reference, service, packages, mail options, service
		/// options and label specification.
		/// </summary>
		protected internal override void WriteShipmentRequest(XmlWriter encode)
		{
			TextBuffer savedDescription = new TextBuffer();

			// For service code 62 the package description is switched to OZS while the request is
			// written. It is restored from savedDescription at the end of this method.
			savedDescription.SetValue(packageDescription.GetValue());
			if (packageTotal == 62)
				packageDescription.SetValue("OZS");
			
			WriteRequestStart(encode, useSoap ? "ShipmentRequest" : "ShipmentConfirmRequest", 
						"http://www.ups.com/XMLSchema/XOLTWS/Ship/v1.0");
			encode.AppendDataElement("RequestAction", "ShipConfirm");
			encode.AppendDataElement("RequestOption", RequestOption());
			encode.AppendDataElement("SubVersion", SubVersion(), false);

			encode.OpenElement("TransactionReference");
			encode.AppendDataElement("CustomerContext",
						useSoap ? "Shipment Request" : "Ship Confirm Request");
			encode.CloseElement("TransactionReference");

			encode.CloseElement("Request");

			encode.OpenElement("Shipment", true);

			// The shipment Description element is written only when the ship-from and ship-to
			// country codes differ.
			if (CompareText(shipFromAddress.GetCountryCode(), shipToAddress.GetCountryCode()) != 0)
				encode.AppendDataElement("Description", ShipmentDescription());
			if (returnService || printReturnLabel || emailReturnLabel || returnToOrigin || (optionFlags & RequestBase.ReturnServiceFlag) != 0L)
				WriteReturnService(encode);
			if (GetPickupSet())
				encode.AppendEmptyElement(useSoap ? "DocumentsOnlyIndicator" : "DocumentsOnly");
			
			encode.OpenElement("Shipper");

			// An empty shipper contact (no name, attention, phone or email) or an empty shipper
			// address is replaced by the ship-from data before the Shipper element is written.
			if (((IConfigurable) this).GetLength(shipperContact.GetName()) == 0 &&
				((IConfigurable) this).GetLength(shipperContact.GetAttention()) == 0 &&
				((IConfigurable) this).GetLength(shipperContact.GetPhone()) == 0 &&
				((IConfigurable) this).GetLength(shipperContact.GetEmail()) == 0)
				shipperContact = shipFromContact;
			if (((IConfigurable) this).GetLength(shipperAddress.GetLine1()) == 0 &&
				((IConfigurable) this).GetLength(shipperAddress.GetCity()) == 0 &&
				((IConfigurable) this).GetLength(shipperAddress.GetState()) == 0 &&
				((IConfigurable) this).GetLength(shipperAddress.GetPostalCode()) == 0)
				shipperAddress = shipFromAddress;
			
			// Without an account tax id, the sender tax id is used for the shipper.
			if (((IConfigurable) this).GetLength(accountTaxId.GetValue()) == 0)
				accountTaxId = senderTaxId;

			if (SedFormFlag)
			{
				WriteShipperContact(encode);
			}
			else
			{
				WriteShipperType(encode, shipperContact, true); 

				encode.AppendDataElement("TaxIdentificationNumber", accountTaxId.GetValue());
			}

			WriteAddress(encode, shipperAddress, shipperPhone.GetValue());

			encode.CloseElement("Shipper");
			encode.OpenElement("ShipTo");

			WriteShipToType(encode, shipToContact);
			encode.AppendDataElement("TaxIdentificationNumber", recipientTaxId.GetValue());

			WriteShipToAddress(encode, shipToAddress, true, paymentType.GetValue());
			// These four service codes add PoBoxIndicator to ShipTo.
			if (packageTotal == 63 || packageTotal == 65 ||
				packageTotal == 62 || packageTotal == 64)
			{
				encode.AppendEmptyElement("PoBoxIndicator");
			}			

			encode.CloseElement("ShipTo");
			encode.OpenElement("ShipFrom");

			if (SedFormFlag)
			{
				WriteShipFromContact(encode);
			}
			else
			{
				WriteShipToType(encode, shipFromContact);
				encode.AppendDataElement("TaxIdentificationNumber", senderTaxId.GetValue());
			}
			WriteAddress(encode, shipFromAddress, shipFromPhone.GetValue());
			encode.CloseElement("ShipFrom");

			// In the non-SOAP layout SoldTo sits directly under Shipment and is written only for
			// invoice or blanket forms.
			if (!useSoap && (InvoiceFormFlag || BlanketFormFlag))
			{
				encode.OpenElement("SoldTo");
				WriteSoldToContact(encode);
				WriteConsigneeAddress(encode);
				encode.CloseElement("SoldTo");
			}

			if (useSoap && frsShipment)
			{
				WriteShipmentChargeType(encode);
			}
			else
			{
				// domesticOutsideUs is true for a shipment within one country other than US, and
				// for US to PR or PR to US. For example, CA to CA is true and US to CA is false.
				bool sameCountry = CompareText(shipFromAddress.GetCountryCode(), shipToAddress.GetCountryCode()) == 0;
				bool domesticOutsideUs = (sameCountry && CompareText(shipFromAddress.GetCountryCode(), "US") != 0) ||
					(CompareText(shipFromAddress.GetCountryCode(), "US") == 0 && CompareText(shipToAddress.GetCountryCode(), "PR") == 0) ||
					(CompareText(shipFromAddress.GetCountryCode(), "PR") == 0 && CompareText(shipToAddress.GetCountryCode(), "US") == 0);
				// Duties are considered apart from the shipment charge only when the package code
				// is not one MailExpressPackage accepts, and either SendDutiesPayor is set or the
				// shipment counts as domesticOutsideUs.
				bool separateDuties = !MailExpressPackage() && (sendDutiesPayor || domesticOutsideUs);

				if (!separateDuties)
				{
					if (useSoap)
					{
						encode.OpenElement("PaymentInformation");
						WriteCharge(encode, shipmentPayment, "01");
						encode.AppendRaw(splitDutyVat ? 
											"<SplitDutyVATIndicator/>\r\n" : "");
						encode.CloseElement("PaymentInformation");
					}
					else
					{
						encode.OpenElement("ItemizedPaymentInformation");
						WriteShipmentCharge(encode, shipmentPayment, "01");
						encode.AppendRaw(splitDutyVat ? 
											"<SplitDutyVATIndicator/>\r\n" : "");
						encode.CloseElement("ItemizedPaymentInformation");
					}
				}	
				else
				{
					// Both charges 01 and 02 are written unless both payors are type 1 or the
					// shipment counts as domesticOutsideUs. For example, a US to CA shipment with
					// payor types 0 and 1 writes both.
					if (!(shipmentPayment.GetPayorType() == dutiesPayment.GetPayorType() &&
						dutiesPayment.GetPayorType() == 1) &&
						!domesticOutsideUs)
					{
						if (useSoap)
						{
							encode.OpenElement("PaymentInformation");
							WriteCharge(encode, shipmentPayment, "01");
							WriteCharge(encode, dutiesPayment, "02");
							encode.AppendRaw(splitDutyVat ? 
												"<SplitDutyVATIndicator/>\r\n" : "");
							encode.CloseElement("PaymentInformation");
						}
						else
						{
							encode.OpenElement("ItemizedPaymentInformation");
							WriteShipmentCharge(encode, shipmentPayment, "01");
							WriteShipmentCharge(encode, dutiesPayment, "02");
							encode.AppendRaw(splitDutyVat ? 
												"<SplitDutyVATIndicator/>\r\n" : "");
							encode.CloseElement("ItemizedPaymentInformation");
						}
					}
					else
					{
						// This branch always uses PaymentInformation with only the shipment
						// charge, in both layouts. The split duty VAT indicator appears here only
						// under SOAP.
						encode.OpenElement("PaymentInformation");
						WriteCharge(encode, shipmentPayment, "01");
						encode.AppendRaw(useSoap && splitDutyVat ? 
											"<SplitDutyVATIndicator/>\r\n" : "");
						encode.CloseElement("PaymentInformation");
					}
				}
			}

			// Rating options are written for negotiated rates, or for an FRS shipment under SOAP.
			// The wrapper is ShipmentRatingOptions under SOAP and RateInformation otherwise.
			if (includeNegotiatedRates || (useSoap && frsShipment))
			{
				encode.OpenElement(useSoap ? "ShipmentRatingOptions" : "RateInformation");
				if (includeNegotiatedRates)
				{
					encode.AppendEmptyElement("NegotiatedRatesIndicator");
				}

				if (useSoap && frsShipment)
				{
					encode.AppendEmptyElement("FRSShipmentIndicator");
				}
				encode.CloseElement(useSoap ? "ShipmentRatingOptions" : "RateInformation");
			}

			if (((IConfigurable) this).GetLength(GetShipperAddress()) > 0)
				WriteReferenceCode(encode, GetShipperAddress());

			encode.OpenElement("Service");
			WriteServiceCode(encode);
			encode.CloseElement("Service");

			WritePackages(encode, true);

			encode.AppendDataElement("NumPiecesInShipment", packages.GetCount());

			// Extra mail data is written only for the service codes that MailExpressPackage
			// accepts. IrregularIndicator is added only when machinable is false.
			if (MailExpressPackage())
			{
				encode.AppendDataElement("USPSEndorsement", 
											GetPickupCodeText(endorsementType, false)); 
				if (miLabelCn22)
					encode.AppendEmptyElement("MILabelCN22Indicator");

				encode.AppendDataElement("SubClassification", 
											machinable ? "MA" : "IR");
				encode.AppendDataElement("CostCenter", costCenter.GetValue());
				encode.AppendDataElement("PackageID", base.certify.GetValue());
				if (!machinable)
					encode.AppendDataElement("IrregularIndicator",
											GetCustomsName(irregularType));
			}

			encode.OpenElement("ShipmentServiceOptions");
			WriteShipmentServiceOptions(encode);
			encode.CloseElement("ShipmentServiceOptions");
			WriteShipmentResults(encode);
			WriteShipmentIndicationType(encode);

			encode.CloseElement("Shipment");
			WriteLabelSpecification(encode);
			WriteRequestEnd(encode, useSoap ? "ShipmentRequest" : "ShipmentConfirmRequest");
			packageDescription.SetValue(savedDescription.GetValue());
		}

		/// <summary>
		/// True only for service codes 37, 38 and 39. WriteShipmentRequest uses it both to add the
		/// mail elements and to keep the duties charge from being written apart.
		/// </summary>
		private bool MailExpressPackage() 
		{
			return (packageTotal == 38 || packageTotal == 39 || packageTotal == 37);
		}

		/// <summary>
		/// Handles the named settings specific to this builder. When data.Open() is true it returns
		/// the current value as text; otherwise it stores the value from data and returns an empty
		/// string. Names it does not know are passed to the base class.
		/// </summary>
		protected internal override string GetOptionValue(FieldReader data)
		{
			Commodity a;
			if (data.EqualsElementPath("Documents"))
			{
				if (data.Open())
				{
					return pickupSet ? "True" : "False";
				}
				else
				{
					pickupSet = data.GetBool();
				}
			}
			else if (data.EqualsElementPath("ExportDate"))
			{
				if (data.Open()) 
				{
					return GetReferenceNumber();
				}
				else 
				{
					SetExportDate(data.GetValue());
				}
			}
			else if (data.EqualsElementPath("ExportingCarrier"))
			{
				if (data.Open())
				{
					return GetRequestBytes();
				}
				else 
				{
					SetExportingCarrier(data.GetValue());
				}
			}
			else if (data.EqualsElementPath("CurrencyCode")) 
			{
				if (data.Open())
				{
					return GetCurrencyCode();
				}
				else
				{
					SetCurrencyCode(data.GetValue());
				}
			}
			else if (data.EqualsElementPath("DeclarationStatement")) 
			{
				if (data.Open())
				{
					return declarationStatement.GetValue();
				}
				else
				{
					declarationStatement.SetValue(data.GetValue());
				}
			}
			else if (data.EqualsElementPath("NAFTAExcludeFromForm")) 
			{
				// The commodity is picked by data's index before the read or write. The index must
				// refer to an existing entry in commodities.
				a = (Commodity) commodities.GetItem(data.GetIndex());
				if (data.Open())
				{
					return a.IsExcluded() ? "True" : "False";
				}
				else
				{
					a.SetExcluded(data.GetBool());
				}
			}
			else if (data.EqualsElementPath("AdditionalDocumentIndicator"))
			{
				if (data.Open())
				{
					return additionalDocumentIndicator ? "True" : "False";

				}
				else 
				{
					additionalDocumentIndicator = data.GetBool();
				}
			}
			else if (data.EqualsElementPath("OverridePaperlessIndicator")) 
			{
				if (data.Open())
				{
					return overridePaperless ? "True" : "False";
				}
				else 
				{
					overridePaperless = data.GetBool();
				}
			}
			else if (data.EqualsElementPath("SplitDutyVATIndicator")) 
			{
				if (data.Open())
				{
					return splitDutyVat ? "True" : "False";
				}
				else 
				{
					splitDutyVat = data.GetBool();
				}
			}
			else if (data.EqualsElementPath("SendDutiesPayor")) 
			{
				if (data.Open())
				{
					return sendDutiesPayor ? "True" : "False";

				}
				else
				{
					sendDutiesPayor = data.GetBool();
				}
			}
			else if (data.EqualsElementPath("InvoiceDiscount")) 
			{
				if (data.Open())
				{
					return invoiceDiscount.GetValue();
				}
				else
				{
					invoiceDiscount.SetValue(data.GetValue());
				}
			}
			else if (data.EqualsElementPath("OtherCharges")) 
			{
				if (data.Open())
				{
					return otherCharges.GetValue();
				}
				else
				{
					otherCharges.SetValue(data.GetValue());
				}
			}
			else if (data.EqualsElementPath("OtherChargesDescription")) 
			{
				if (data.Open())
				{
					return otherChargesDescription.GetValue();
				}
				else
				{
					otherChargesDescription.SetValue(data.GetValue());
				}
			}
			else if (data.EqualsElementPath("AccountTaxId")) 
			{
				if (data.Open())
				{
					return accountTaxId.GetValue();
				}
				else
				{
					accountTaxId.SetValue(data.GetValue());
				}
			}
			else if (data.EqualsElementPath("SenderTaxId")) 
			{
				if (data.Open())
				{
					return senderTaxId.GetValue();
				}
				else
				{
					senderTaxId.SetValue(data.GetValue());
				}
			}
			else if (data.EqualsElementPath("RecipientTaxId")) 
			{
				if (data.Open())
				{
					return recipientTaxId.GetValue();
				}
				else
				{
					recipientTaxId.SetValue(data.GetValue());
				}
			}
			else if (data.EqualsElementPath("SoldToTaxId")) 
			{
				if (data.Open())
				{
					return soldToTaxId.GetValue();
				}
				else
				{
					soldToTaxId.SetValue(data.GetValue());
				}
			}
			else if (data.EqualsElementPath("MILabelCN22")) 
			{
				if (data.Open())
				{
					return miLabelCn22 ? "True" : "False";
				}
				else
				{
					miLabelCn22 = data.GetBool();
				}
			}
			else if (data.EqualsElementPath("CN22Type")) 
			{
				if (data.Open())
				{
					// Integer settings are returned as decimal text, for example a Cn22Type of 4
					// gives "4".
					return "" + Cn22Type;
				}
				else
				{
					Cn22Type = data.GetInt();
				}
			}
			else if (data.EqualsElementPath("CN22OtherDescription")) 
			{
				if (data.Open())
				{
					return cn22OtherDescription.GetValue();
				}
				else
				{
					cn22OtherDescription.SetValue(data.GetValue());
				}
			}
			else if (data.EqualsElementPath("CN22FoldHereText")) 
			{
				if (data.Open())
				{
					return cn22FoldHereText.GetValue();
				}
				else
				{
					cn22FoldHereText.SetValue(data.GetValue());
				}
			}
			else if (data.EqualsElementPath("CN22CountryOfOrigin")) 
			{
				if (data.Open())
				{
					return cn22CountryOfOrigin.GetValue();
				}
				else
				{
					cn22CountryOfOrigin.SetValue(data.GetValue());
				}
			}
			else if (data.EqualsElementPath("CN22TariffNumber")) 
			{
				if (data.Open())
				{
					return cn22TariffNumber.GetValue();
				}
				else
				{
					cn22TariffNumber.SetValue(data.GetValue());
				}
			}
			else if (data.EqualsElementPath("CN22Quantity")) 
			{
				if (data.Open())
				{
					return "" + Cn22Quantity;
				}
				else
				{
					Cn22Quantity = data.GetInt();
				}
			}
			else if (data.EqualsElementPath("CIPONumber")) 
			{
				// CIPONumber is stored in invoice's HsCode, which WriteInvoice emits as
				// PurchaseOrderNumber.
				if (data.Open())
				{
					return "" + invoice.GetHsCode();
				}
				else
				{
					invoice.SetHsCode(data.GetValue());
				}
			}
			else if (data.EqualsElementPath("ReasonForExportDescription"))
			{
				if (data.Open())
				{
					return reasonForExportDescription.GetValue();
				}
				else
				{
					reasonForExportDescription.SetValue(data.GetValue());
				}
			}
			else
			{
				return base.GetOptionValue(data); 
			}

			// Reached after every successful set, so setters report an empty string back to the
			// caller.
			return "";
		}
	}
}
