/*
 * Builds shipment, void and pickup requests for a carrier's XML or SOAP interface and copies the
 * parsed responses back into fields. Callers fill the option fields, contacts, payor and item
 * lists through the setters or the string-keyed GetOptionValue. The Write* helpers then turn that
 * shared state into request fragments, and most of them choose element names by useSoap.
 * ConfirmShipment runs the main flow: the subclass's WriteShipmentRequest writes the body, the
 * text goes to PrepareTrackingRequest, ParseResponse is given an error path, and results are read
 * into charge fields, per-package data and files. VoidPackages, VoidShipment, CancelPickup and
 * SchedulePickup follow the same write, send and parse order, and Reset restores the defaults
 * between shipments.
 */
using System;

namespace ShippingRates
{
	/// <summary>
	/// Holds every shipment option as a field so that the request writers and the response readers
	/// share one state. The class writes no shipment body itself; WriteShipmentRequest is empty
	/// here and is overridden by subclasses.
	/// </summary>
	internal class ShipmentRequestBase : UpsRequest
	{
		/// <summary>
		/// When true, WriteReferenceNumbers adds BarCodeIndicator to the first ReferenceNumber it
		/// writes (read back through GetPackages).
		/// </summary>
		public bool barCodeReference;
		/// <summary>
		/// Selects the SurePost SubClassification: MA when true, IR when false. Reset sets it back
		/// to true.
		/// </summary>
		public bool machineable;
		/// <summary>
		/// Swaps height and width in LabelStockSize, but only for non-SOAP requests. Reset sets it
		/// to true, so non-SOAP labels default to the width-first sizes.
		/// </summary>
		public bool reverseLabelSize;
		/// <summary>
		/// The return-service flags. WriteReturnService checks them in a fixed order, and when any
		/// of them is set, WriteLabelSpecification is skipped and each package gets a Description.
		/// </summary>
		public bool returnPrintAndMail;
		public bool returnFirstAttempt;
		public bool returnThirdAttempt;
		/// <summary>
		/// Also makes WriteLabelDelivery emit the email delivery block.
		/// </summary>
		public bool electronicReturnLabel;
		public bool returnsFlexibleAccess;
		public bool pickupFlag;
		/// <summary>
		/// Together with useSoap, makes WritePackages add the freight commodity at the same index
		/// as each package.
		/// </summary>
		public bool returnFreightPrices;
		/// <summary>
		/// Gates the package-level DeliveryConfirmation element. Reset sets it to true.
		/// </summary>
		public bool requestDeliveryConfirmation;
		/// <summary>
		/// Passed to GetContainerName and GetDeliveryName for the label Instruction element, which
		/// is written only when the WH option flag is set.
		/// </summary>
		public int exchangeForwardCode;
		public int irregularIndicator;
		/// <summary>
		/// Kept in the range 0 to 4 by SetLabelImageFormat. Value 0 adds the user-agent element,
		/// adds the GIF format block for non-SOAP requests and drops the stock size.
		/// </summary>
		public int labelImageFormat;
		/// <summary>
		/// Value 0 gives a 6 by 4 label stock and value 1 gives 8 by 4 (reversed when
		/// reverseLabelSize applies). Any other value writes no LabelStockSize.
		/// </summary>
		public int labelSize;
		/// <summary>
		/// Mapped to 01, 02 or 03 by GetContainerCodeText for the pickup request.
		/// </summary>
		public int containerCode;
		/// <summary>
		/// Mapped by GetPaymentMethodCode for the pickup request.
		/// </summary>
		public int paymentMethod;
		public int requestOption;
		public int uspsEndorsement;
		public int frsPaymentType;
		/// <summary>
		/// A nonzero value is written as the raw integer DCISType in the shipment-level
		/// DeliveryConfirmation.
		/// </summary>
		public int shipmentSignatureType;
		protected internal TextBuffer accountAddress3 = new TextBuffer();
		protected internal TextBuffer accountTotalNetCharge = new TextBuffer();
		/// <summary>
		/// When not empty, this directory takes priority over labelHtmlDirectory for label files
		/// and is the only place where request and response logs and the high-value report are
		/// written.
		/// </summary>
		protected internal TextBuffer certifyDirectory = new TextBuffer();
		/// <summary>
		/// Receives the ControlLogReceipt image in ConfirmShipment; SetHighValueReport runs P on it
		/// after storing it.
		/// </summary>
		protected internal TextBuffer highValueReport = new TextBuffer();
		/// <summary>
		/// Used as the report file path when certifyDirectory is empty (read through
		/// GetProducerInfoCode).
		/// </summary>
		protected internal TextBuffer highValueReportFileName = new TextBuffer();
		protected internal TextBuffer shipmentIdentificationNumber = new TextBuffer();
		protected internal TextBuffer miCostCenter = new TextBuffer();
		protected internal TextBuffer miPackageId = new TextBuffer();
		protected internal TextBuffer readyTime = new TextBuffer();
		protected internal TextBuffer pickupFloorNumber = new TextBuffer();
		protected internal TextBuffer closeTime = new TextBuffer();
		protected internal TextBuffer pickupRequestNumber = new TextBuffer();
		protected internal TextBuffer pickupRoomNumber = new TextBuffer();
		protected internal TextBuffer receiptImage = new TextBuffer();
		protected internal TextBuffer recipientAddress3 = new TextBuffer();
		protected internal TextBuffer senderAddress3 = new TextBuffer();
		protected internal TextBuffer pickupDate = new TextBuffer();
		/// <summary>
		/// These four keep the separate confirm and accept exchanges of the non-SOAP two-step flow,
		/// so that each can be read or saved on its own.
		/// </summary>
		protected internal TextBuffer acceptRequestText = new TextBuffer();
		protected internal TextBuffer acceptResponseText = new TextBuffer();
		protected internal TextBuffer confirmRequestText = new TextBuffer();
		protected internal TextBuffer confirmResponseText = new TextBuffer();
		/// <summary>
		/// Read from the confirm response and sent as the only content of the accept request.
		/// </summary>
		protected internal TextBuffer shipmentDigest = new TextBuffer();
		/// <summary>
		/// A fallback directory for label files, used only when certifyDirectory is empty.
		/// </summary>
		protected internal TextBuffer labelHtmlDirectory = new TextBuffer();
		/// <summary>
		/// These three charge fields are filled by ConfirmShipment; SchedulePickup clears them and
		/// then sets totalCharges alone.
		/// </summary>
		protected internal TextBuffer transportationCharges = new TextBuffer();
		protected internal TextBuffer totalCharges = new TextBuffer();
		protected internal TextBuffer serviceOptionsCharges = new TextBuffer();
		protected internal TextBuffer chargeText = new TextBuffer();
		/// <summary>
		/// Set by VoidPackages and VoidShipment from the response status description.
		/// </summary>
		protected internal TextBuffer voidResult = new TextBuffer();
		/// <summary>
		/// When either field is not empty, WritePackages repeats the same VerbalConfirmation
		/// contact in every package.
		/// </summary>
		protected internal TextBuffer verbalConfirmationName = new TextBuffer();
		protected internal TextBuffer verbalConfirmationPhone = new TextBuffer();
		/// <summary>
		/// The FRS payment fields, written only by WriteFrsPaymentInformation.
		/// </summary>
		protected internal TextBuffer frsPaymentDescription = new TextBuffer();
		protected internal TextBuffer frsPaymentAccountNumber = new TextBuffer();
		protected internal TextBuffer frsPaymentPostalCode = new TextBuffer();
		protected internal TextBuffer frsPaymentCountryCode = new TextBuffer();
		/// <summary>
		/// May be recalculated from the commodities by WriteInvoiceLineTotal when calculate is
		/// true.
		/// </summary>
		protected internal TextBuffer invoiceLineTotal = new TextBuffer();
		protected internal TextBuffer auxiliaryText = new TextBuffer();
		protected internal TextBuffer subVersion = new TextBuffer();
		/// <summary>
		/// Cleared at the start of ReadPackageResults and then given one entry per package, in
		/// package order; read by index through the USPSPICNumber option.
		/// </summary>
		protected internal DelimitedParts uspsPicNumbers = new DelimitedParts();
		protected internal ContactInfo requesterContact = new ContactInfo();
		protected internal ContactInfo senderContact = new ContactInfo();
		protected internal ContactInfo recipientContact = new ContactInfo();
		protected internal PayorData payor = new PayorData();
		/// <summary>
		/// Summed by WriteInvoiceLineTotal to compute the invoice total.
		/// </summary>
		protected internal ItemList commodities = new ItemList();
		/// <summary>
		/// Sized through the FRSCommodityCount option and matched to packages by index in
		/// WritePackages.
		/// </summary>
		protected internal ItemList freightCommodities = new ItemList();
		/// <summary>
		/// Each item is cast to NotificationRecipient. WriteNotifications uses it for shipment
		/// notifications, and SchedulePickup uses it for pickup confirmation emails.
		/// </summary>
		protected internal ItemList notifications = new ItemList();

		public ShipmentRequestBase(object owner, object context) : base(owner, context)
		{
		}

		/// <summary>
		/// Returns the notifications list, the same one that WriteNotifications and SchedulePickup
		/// read.
		/// </summary>
		public ItemList GetExportDetails()
		{
			return notifications;
		}

		public ContactInfo GetRequesterContact()
		{
			return requesterContact;
		}

		public void SetRequesterContact(ContactInfo contact)
		{
			requesterContact = contact;
		}

		/// <summary>
		/// Returns the sender contact, whose i, E and y values feed the email and name of
		/// WriteLabelDelivery.
		/// </summary>
		public ContactInfo GetReferenceNumber()
		{
			return senderContact;
		}

		public void SetSenderContact(ContactInfo contact)
		{
			senderContact = contact;
		}

		/// <summary>
		/// Returns the recipient contact.
		/// </summary>
		public ContactInfo GetRequestBytes()
		{
			return recipientContact;
		}

		public void SetRecipientContact(ContactInfo contact)
		{
			recipientContact = contact;
		}

		/// <summary>
		/// Returns the payor data used for shipment charges.
		/// </summary>
		public PayorData GetShipToAddress()
		{
			return payor;
		}

		public void SetPayor(PayorData value)
		{
			payor = value;
		}

		/// <summary>
		/// Returns barCodeReference, which WriteReferenceNumbers checks before writing
		/// BarCodeIndicator.
		/// </summary>
		public bool GetPackages()
		{
			return barCodeReference;
		}

		public string GetCertify()
		{
			return highValueReport.k();
		}

		/// <summary>
		/// Returns the high-value report file name, which ConfirmShipment uses as the report path
		/// when no certify directory is set.
		/// </summary>
		public string GetProducerInfoCode()
		{
			return highValueReportFileName.k();
		}

		public int GetLabelImageFormat()
		{
			return labelImageFormat;
		}

		/// <summary>
		/// Returns containerCode; ProducerInfoText is the matching setter.
		/// </summary>
		public int GetDutiesPayment()
		{
			return containerCode;
		}

		public string GetInvoice()
		{
			return readyTime.k();
		}

		public string GetShipperAddress()
		{
			return closeTime.k();
		}

		public int GetConsignee()
		{
			return paymentMethod;
		}

		/// <summary>
		/// The recipient contact's i value becomes the EMailAddress of the electronic return label.
		/// </summary>
		public string GetCurrencyCode2()
		{
			return recipientContact.i();
		}

		/// <summary>
		/// The sender contact's i value becomes the FromEMailAddress of the electronic return
		/// label.
		/// </summary>
		public string GetBlanketPeriod()
		{
			return senderContact.i();
		}

		/// <summary>
		/// The sender's E and y values are joined with a space to form the FromName of the label
		/// email.
		/// </summary>
		public string GetSenderFirstName()
		{
			return senderContact.E();
		}

		public string GetSenderLastName()
		{
			return senderContact.y();
		}

		public string GetPickupDate()
		{
			return pickupDate.k();
		}

		public string GetInvoiceLineTotal()
		{
			return invoiceLineTotal.k();
		}

		public string GetAuxiliaryText()
		{
			return auxiliaryText.k();
		}

		public string GetSubVersion()
		{
			return subVersion.k();
		}

		public void SetAuxiliaryText(string value)
		{
			auxiliaryText.V(value);
		}

		public void SetSubVersion(string value)
		{
			subVersion.V(value);
		}

		public void SetInvoiceLineTotal(string value)
		{
			invoiceLineTotal.V(value);
		}

		public void SetHighValueReport(string value)
		{
			// The stored report goes through P before ConfirmShipment writes it to disk with jp.
			highValueReport.V(value);
			highValueReport.P();
		}

		public void SetHighValueReportFileName(string value)
		{
			highValueReportFileName.V(value);
		}

		public void SetLabelImageFormat(int value)
		{
			// Accepts only 0 to 4, so 5 or -1 throws EngineException 528 and leaves the current
			// format unchanged.
			if (value < 0 || value >= 5)
			{
				throw new EngineException(528, "Label Image Format type is invalid.");
			}
			labelImageFormat = value;
		}

		public void SetShipmentIdentificationNumber(string value)
		{
			shipmentIdentificationNumber.V(value);
		}

		/// <summary>
		/// Sets containerCode, the value that GetDutiesPayment returns and SchedulePickup maps to a
		/// container code.
		/// </summary>
		public void ProducerInfoText(int value)
		{
			containerCode = value;
		}

		public void SetReadyTime(string value)
		{
			readyTime.V(value);
		}

		public void SetCloseTime(string value)
		{
			closeTime.V(value);
		}

		public void SetPaymentMethod(int value)
		{
			paymentMethod = value;
		}

		public void SetPickupDate(string value)
		{
			pickupDate.V(value);
		}

		public void SetShipmentDigest(string value)
		{
			shipmentDigest.V(value);
		}

		protected internal string GetShipmentResult(string path)
		{
			// Adds the ShipmentResults root that fits the protocol, so callers pass only the tail,
			// such as "/ShipmentIdentificationNumber", and the same call works for SOAP and
			// non-SOAP responses.
			return s(useSoap ? "/Envelope/Body/ShipmentResponse/ShipmentResults" : "/ShipmentAcceptResponse/ShipmentResults", path);
		}

		public string GetAccountTotalNetCharge()
		{
			return accountTotalNetCharge.k();
		}

		public string GetShipmentIdentificationNumber()
		{
			return shipmentIdentificationNumber.k();
		}

		public string GetVoidResult()
		{
			return voidResult.k();
		}

		public string GetTransportationCharges()
		{
			return transportationCharges.k();
		}

		public string GetTotalCharges()
		{
			return totalCharges.k();
		}

		public string GetServiceOptionsCharges()
		{
			return serviceOptionsCharges.k();
		}

		public string GetPickupRequestNumber()
		{
			return pickupRequestNumber.k();
		}

		public string GetRequestOptionText()
		{
			// Only 1 gives "nonvalidate"; 0 and every other value, such as 2, give "validate".
			switch (requestOption)
			{
			case 1:
				return "nonvalidate";
			case 0:
				return "validate";
			default:
				return "validate";
			}
		}

		protected internal void WriteSurePostShipment(XmlWriter writer)
		{
			// The same four packageTotal values decide here whether SurePost details are written
			// and in WritePackages whether flag bit 16 becomes NonMachineableIndicator.
			if (packageTotal == 62 || packageTotal == 63 || packageTotal == 64 || packageTotal == 65)
			{
				writer.R("SurePostShipment");
				// The endorsement text comes from GetPickupCodeText with its second argument set
				// to true.
				writer.i("USPSEndorsement", GetPickupCodeText(uspsEndorsement, true));
				writer.i("SubClassification", machineable ? "MA" : "IR");
				writer.C("SurePostShipment");
			}
		}

		protected internal void WriteReturnService(XmlWriter writer)
		{
			// The ReturnService element is written even when no branch matches, in which case it
			// has no Code. Callers decide whether to call this method at all.
			writer.k("<ReturnService>\r\n");
			// The first match wins: the WW option flag gives code 9 ahead of the flags, then
			// print-and-mail gives 2, first attempt 3, third attempt 5 and electronic label 8.
			if ((optionFlags & RequestBase.WW) != 0L)
			{
				writer.i("Code", "9");
			}
			else if (returnPrintAndMail)
			{
				writer.i("Code", "2");
			}
			else if (returnFirstAttempt)
			{
				writer.i("Code", "3");
			}
			else if (returnThirdAttempt)
			{
				writer.i("Code", "5");
			}
			else if (electronicReturnLabel)
			{
				writer.i("Code", "8");
			}
			writer.k("</ReturnService>\r\n");
		}

		protected internal void EnsurePickupDate()
		{
			// A pickup date is supplied only when R of the current date gives 0. It is today's
			// local date as eight digits, year, month and day, so a date that is already set is
			// kept.
			if (((IConfigurable)this).R(GetPickupDate()) == 0)
			{
				SetPickupDate(System.DateTime.Now.ToString("yyyyMMdd"));
			}
		}

		protected internal void WriteNotifications(XmlWriter writer)
		{
			// Goes through the recipients in list order; the index matters because SOAP requests
			// give a Memo only to the first recipient.
			for (int index = 0; index < notifications.r(); index++)
			{
				NotificationRecipient recipient = (NotificationRecipient)notifications.C(index);
				// When R of the recipient's a value is 0, a Notification block is built from the
				// code and email fields. Otherwise the a value is written into the request as it
				// stands, in place of that block.
				if (((IConfigurable)this).R(recipient.a()) == 0)
				{
					writer.k("<Notification>\r\n");
					writer.i("NotificationCode", GetAccountName(recipient.Z()));
					// SOAP wraps the address in EMail, and non-SOAP wraps it in EMailMessage with
					// a nested EMailMessage text element.
					writer.k(useSoap ? "<EMail>" : "<EMailMessage>\r\n");
					writer.e("EMailAddress", recipient.o(), true);
					if (!useSoap)
					{
						writer.e("EMailMessage", recipient.X(), true);
					}
					else if (index == 0)
					{
						writer.e("Memo", recipient.X(), true);
					}
					writer.k(useSoap ? "</EMail>\r\n" : "</EMailMessage>\r\n");
					writer.k("</Notification>\r\n");
				}
				else
				{
					writer.k(recipient.a());
				}
			}
		}

		protected internal void WriteInvoiceLineTotal(XmlWriter writer, bool calculate)
		{
			TextBuffer unitValue = new TextBuffer();
			int total = 0;
			bool hasLetter = false;
			// Finds any package whose packaging YQ() is 2, the same value that makes WritePackages
			// skip PackageWeight; if one exists, no invoice total is written.
			for (int index = 0; index < packages.r(); index++)
			{
				Package package = (Package)packages.C(index);
				if (package.YQ() == 2)
				{
					hasLetter = true;
				}
			}
			if (hasLetter)
			{
				return;
			}
			// By C# precedence this reads A || (B && C): it returns when the ship-from country
			// differs from US under y, or when the ship-to country differs from both CA and PR.
			if (y(shipFromAddress.P(), "US") != 0 || y(base.shipToAddress.P(), "CA") != 0 && y(base.shipToAddress.P(), "PR") != 0)
			{
				return;
			}
			// The total is recalculated only when calculate is set and the stored total fails
			// either test: R gives 0, or y against "0" gives 0.
			if (!(((IConfigurable)this).R(GetInvoiceLineTotal()) != 0 && y(GetInvoiceLineTotal(), "0") != 0))
			{
				if (calculate)
				{
					for (int index = 0; index < commodities.r(); index++)
					{
						Commodity commodity = (Commodity)commodities.C(index);
						unitValue.V(commodity.jV());
						// Each commodity adds N of its unit value times jc to an integer sum.
						total += N(unitValue) * commodity.jc();
					}
					// Integer division drops the remainder, so a sum of 12345 stores 123.
					invoiceLineTotal.l(total / 100);
				}
			}
			TextBuffer lineTotal = new TextBuffer();
			lineTotal.V(GetInvoiceLineTotal());
			// When R finds a "." past the first position of invoiceLineTotal, lineTotal is cut
			// with J from 0 to that position before it is written.
			if (invoiceLineTotal.R(".") > 0)
			{
				lineTotal.J(0, invoiceLineTotal.R("."));
			}
			// With calculate false, the element is written only when the cut total has a positive
			// Q.
			if (calculate || lineTotal.Q() > 0)
			{
				writer.k("<InvoiceLineTotal>\r\n");
				writer.e("CurrencyCode", GetCurrencyCode(), true);
				writer.e("MonetaryValue", lineTotal.k(), true);
				writer.k("</InvoiceLineTotal>\r\n");
			}
		}

		public void WriteReferenceNumbers(XmlWriter writer, string reference)
		{
			TextBuffer buffer = new TextBuffer();
			TextBuffer code = new TextBuffer();
			TextBuffer value = new TextBuffer();
			// Rejects a reference for which R gives 3 or less, because the parsing below reads
			// fixed offsets of the "type:value;" format.
			if (((IConfigurable)this).R(reference) <= 3)
			{
				throw new EngineException(528, "Invalid reference. Reference should be in the format \"type1:value1; type2:value2;\".");
			}
			buffer.V(reference);
			// The first pair's code comes from offsets 0 to 2 and its value from offset 3 up to
			// the first ';' that r finds at or after offset 3. This matches two-character types as
			// in the error text.
			buffer.J(0, 2);
			code.V(buffer.k());
			buffer.V(reference);
			int end = buffer.r(";", 3);
			// Without a ';' the end search fails, so one is appended and the search repeated; a
			// single pair without a final ';' is still accepted.
			if (end <= 0)
			{
				buffer.k(";");
				end = buffer.r(";", 3);
			}
			buffer.J(3, end);
			value.V(buffer.k());
			writer.k("<ReferenceNumber>\r\n");
			// BarCodeIndicator is written only inside the first ReferenceNumber.
			if (GetPackages())
			{
				writer.k("<BarCodeIndicator/>\r\n");
			}
			writer.i("Code", code.k());
			writer.i("Value", value.k());
			writer.k("</ReferenceNumber>\r\n");
			// A second pair is parsed only when the first ';' lies before the last position. At
			// most two ReferenceNumber elements are ever written.
			if (end > 0 && end < ((IConfigurable)this).R(reference) - 1)
			{
				// The second pair needs more than 3 positions after the "; " separator, or the
				// same EngineException 528 is thrown.
				if (((IConfigurable)this).R(reference) - (end + 2) <= 3)
				{
					throw new EngineException(528, "Invalid reference. Reference should be in the format \"type1:value1; type2:value2;\".");
				}
				buffer.V(reference);
				// For "PO:12345; IK:ABC;" the first ';' is at 8, so the second code uses offsets
				// 10 to 12 and its value runs from 13 to the ';' found at 16.
				buffer.J(end + 2, end + 4);
				code.V(buffer.k());
				buffer.V(reference);
				buffer.k(";");
				int next = buffer.r(";", end + 4);
				buffer.J(end + 5, next);
				value.V(buffer.k());
				writer.k("<ReferenceNumber>\r\n");
				writer.i("Code", code.k());
				writer.i("Value", value.k());
				writer.k("</ReferenceNumber>\r\n");
			}
		}

		protected internal void WritePackages(XmlWriter writer)
		{
			for (int index = 0; index < packages.r(); index++)
			{
				Package package = (Package)packages.C(index);
				writer.R("Package");
				// A package Description is written only for return shipments: any of the four
				// return flags or the WW option flag.
				if (returnPrintAndMail || returnFirstAttempt || returnThirdAttempt || electronicReturnLabel || (optionFlags & RequestBase.WW) != 0L)
				{
					writer.e("Description", package.T(), true);
				}
				writer.R(useSoap ? "Packaging" : "PackagingType");
				writer.e("Code", GetDestinationName(package.YQ()), true);
				writer.e("Description", GetCountryName(package.YQ()), true);
				writer.C(useSoap ? "Packaging" : "PackagingType");
				// Dimensions are written only when length, width and height are all nonzero, and a
				// single zero drops the whole block.
				if (package.Yw() != 0 && package.FU() != 0 && package.YF() != 0)
				{
					WriteDimensions(writer, index);
				}
				// Packaging type 2 carries no PackageWeight; WriteInvoiceLineTotal also treats
				// this value as its exit case.
				if (package.YQ() != 2)
				{
					writer.R("PackageWeight");
					writer.R("UnitOfMeasurement");
					writer.i("Code", GetPackageDescription());
					writer.C("UnitOfMeasurement");
					writer.e("Weight", package.FX(), true);
					writer.C("PackageWeight");
				}
				// Freight commodities are paired with packages by position, and a package past the
				// end of freightCommodities gets no Commodity element.
				if (useSoap && returnFreightPrices && index < freightCommodities.r())
				{
					Commodity commodity = (Commodity)freightCommodities.C(index);
					writer.R("Commodity");
					writer.i("FreightClass", commodity.w());
					// NMFC codes are written only when R of the prime code is above 0.
					if (((IConfigurable)this).R(commodity.q()) > 0)
					{
						writer.R("NMFC");
						writer.i("PrimeCode", commodity.q());
						writer.i("SubCode", commodity.F());
						writer.C("NMFC");
					}
					writer.C("Commodity");
				}
				// The flags are read once here for bits 16 and 64, and the HazMat checks below
				// read FF() again.
				long flags = package.FF();
				if ((flags & 16L) != 0L)
				{
					// Bit 16 means NonMachineableIndicator for packageTotal 62 to 65 and
					// LargePackageIndicator for any other service.
					if (packageTotal == 62 || packageTotal == 63 || packageTotal == 64 || packageTotal == 65)
					{
						writer.d("NonMachineableIndicator");
					}
					else
					{
						writer.d("LargePackageIndicator");
					}
				}
				// Package references use the same "type:value;" parser, so a badly formed package
				// reference throws while the package list is being written.
				if (((IConfigurable)this).R(package.YL()) > 0)
				{
					WriteReferenceNumbers(writer, package.YL());
				}
				if ((flags & 64L) != 0L)
				{
					writer.d(useSoap ? "AdditionalHandlingIndicator" : "AdditionalHandling");
				}
				writer.R("PackageServiceOptions");
				// Package delivery confirmation needs both a nonzero FO and
				// requestDeliveryConfirmation; FO equal to 4 also adds ShipperReleaseIndicator
				// further down.
				if (package.FO() != 0 && requestDeliveryConfirmation)
				{
					writer.R("DeliveryConfirmation");
					writer.i("DCISType", GetPaymentName(package.FO()));
					writer.C("DeliveryConfirmation");
				}
				// The value block is written only when the declared value text passes the R check
				// and N of it with 2 is not 0.0, so "0" and "0.00" write nothing. The element name
				// is DeclaredValue for SOAP and InsuredValue otherwise.
				if (((IConfigurable)this).R(package.YX()) > 0 && N(package.YX(), 2) != 0.0)
				{
					writer.R(useSoap ? "DeclaredValue" : "InsuredValue");
					writer.R("Type");
					writer.i("Code", GetPackagingName(package.N()));
					writer.i("Description", GetPickupName(package.N()));
					writer.C("Type");
					writer.i("CurrencyCode", GetCurrencyCode());
					writer.i("MonetaryValue", package.YX());
					writer.C(useSoap ? "DeclaredValue" : "InsuredValue");
				}
				// COD details follow the same rule on w(): text present and a numeric value other
				// than zero.
				if (((IConfigurable)this).R(package.w()) != 0 && N(package.w(), 2) != 0.0)
				{
					WriteCod(writer, index);
				}
				if (verbalConfirmationName.Q() > 0 || verbalConfirmationPhone.Q() > 0)
				{
					writer.R("VerbalConfirmation");
					writer.R("ContactInfo");
					writer.i("Name", verbalConfirmationName.k());
					if (useSoap)
					{
						writer.R("Phone");
						writer.i("Number", verbalConfirmationPhone.k());
						writer.C("Phone");
					}
					else
					{
						writer.i("PhoneNumber", verbalConfirmationPhone.k());
					}
					writer.C("ContactInfo");
					writer.C("VerbalConfirmation");
				}
				if (package.FO() == 4)
				{
					writer.d("ShipperReleaseIndicator");
				}
				if (returnsFlexibleAccess)
				{
					writer.d("ReturnsFlexibleAccessIndicator");
				}
				// Any package flag value other than the large package (16) and additional
				// handling (64) bits causes hazardous goods details to be written.
				if ((package.FF() & ~(16L | 64L)) != 0L)
				{
					WriteHazMat(writer, index);
				}
				if (((IConfigurable)this).R(package.Kd()) > 0)
				{
					writer.i("PackageIdentifier", package.Kd());
				}
				// HazMatPackageInformation is written after PackageServiceOptions is closed, so
				// the same HazMat test is repeated outside that element.
				writer.C("PackageServiceOptions");
				if ((package.FF() & ~(16L | 64L)) != 0L)
				{
					writer.R("HazMatPackageInformation");
					if (package.Ks()) writer.d("AllPackedInOneIndicator");
					if (package.KN()) writer.d("OverPackedIndicator");
					writer.i("QValue", package.KE());
					writer.C("HazMatPackageInformation");
				}
				writer.C("Package");
			}
		}

		protected internal void WriteHazMat(XmlWriter writer, int index)
		{
			// Writes the HazMat fields in a fixed order for the package at index. Only
			// PackagingTypeQuantity is written as an integer through E, and the rest go through i.
			Package package = (Package)packages.C(index);
			writer.R("HazMat");
			writer.E("PackagingTypeQuantity", package.FR());
			writer.i("SubRiskClass", package.FL());
			writer.i("aDRItemNumber", package.Fd());
			writer.i("aDRPackingGroupLetter", package.Fs());
			writer.i("TechnicalName", package.FN());
			writer.i("HazardLabelRequired", package.FE());
			writer.i("ClassDivisionNumber", package.Fa());
			writer.i("ReferenceNumber", package.FB());
			writer.i("Quantity", package.FP());
			writer.i("UOM", package.FH());
			writer.i("PackagingType", package.Fv());
			writer.i("IDNumber", package.FT());
			writer.i("ProperShippingName", package.Fm());
			writer.i("AdditionalDescription", package.Fz());
			writer.i("PackagingGroupType", package.KY());
			writer.i("PackagingInstructionCode", package.KF());
			writer.i("EmergencyPhone", package.Kg());
			writer.i("EmergencyContact", package.KC());
			writer.i("ReportableQuantity", package.KX());
			writer.i("RegulationSet", package.Kw());
			writer.i("TransportationMode", package.KU());
			writer.i("CommodityRegulatedLevelCode", package.KJ());
			writer.i("TransportCategory", package.KQ());
			writer.i("TunnelRestrictionCode", package.KR());
			writer.i("ChemicalRecordIdentifier", package.KL());
			writer.C("HazMat");
		}

		protected internal void WriteTotalWeight(XmlWriter writer)
		{
			bool overweight = false;
			int total = 0;
			TextBuffer weight = new TextBuffer();
			for (int index = 0; index < packages.r(); index++)
			{
				Package package = (Package)packages.C(index);
				weight.V(package.FX());
				// Each package's weight is taken as the integer J and added to total.
				total += weight.J();
				// A package is overweight above 70 when the unit matches LBS under y, or above 32
				// when it matches KGS. For example, two LBS packages of 50 and 75 give Weight 125
				// and OverweightIndicator Y.
				if ((weight.J() > 70 && y(packageDescription.k(), "LBS") == 0) || (weight.J() > 32 && y(packageDescription.k(), "KGS") == 0))
				{
					overweight = true;
				}
			}
			writer.R("TotalWeight");
			writer.E("Weight", total);
			writer.i("UnitOfMeasurement", packageDescription.k());
			writer.C("TotalWeight");
			// OverweightIndicator is left out when packageTotal is 61.
			if (packageTotal != 61)
			{
				writer.i("OverweightIndicator", overweight ? "Y" : "N");
			}
		}

		protected internal void WriteContact(XmlWriter writer, ContactInfo contact)
		{
			// The short form treats the contact as a non-shipper.
			WriteContact(writer, contact, false);
		}

		protected internal void WriteContact(XmlWriter writer, ContactInfo contact, bool isShipper)
		{
			// Uses Name for the shipper or any SOAP request and CompanyName for other non-SOAP
			// contacts.
			if (isShipper || useSoap)
			{
				writer.i("Name", contact.k());
			}
			else
			{
				writer.i("CompanyName", contact.k());
			}
			writer.i("AttentionName", contact.o());
			WritePhoneDefault(contact.P(), writer);
			// Only the shipper block carries ShipperNumber, taken from the credentials account.
			if (isShipper)
			{
				writer.e("ShipperNumber", credentials.E(), true);
			}
			// A fax number is written only when R of it is above 0; the email element is written
			// through i either way.
			if (((IConfigurable)this).R(contact.l()) > 0)
			{
				writer.i("FaxNumber", contact.l());
			}
			writer.i("EMailAddress", contact.i());
		}

		protected internal void WriteAddress(XmlWriter writer, AddressData address, string extraLine)
		{
			// The short form never writes the residential indicator.
			WriteAddress(writer, address, false, extraLine);
		}

		protected internal void WriteAddress(XmlWriter writer, AddressData address, bool includeResidential, string extraLine)
		{
			writer.k("<Address>\r\n");
			// SOAP repeats AddressLine for all three lines, while non-SOAP numbers them and writes
			// AddressLine3 only when R of extraLine is above 0.
			if (useSoap)
			{
				writer.e("AddressLine", address.k(), true);
				writer.i("AddressLine", address.v());
				writer.i("AddressLine", extraLine);
			}
			else
			{
				writer.e("AddressLine1", address.k(), true);
				writer.i("AddressLine2", address.v());
				if (((IConfigurable)this).R(extraLine) > 0)
				{
					writer.i("AddressLine3", extraLine);
				}
			}
			writer.e("City", address.J(), true);
			writer.i("StateProvinceCode", address.R());
			writer.i("PostalCode", address.s());
			writer.e("CountryCode", address.P(), true);
			// The residential indicator needs both the caller's includeResidential and the
			// address's LL().
			if (includeResidential && address.LL())
			{
				writer.k("<ResidentialAddressIndicator/>\r\n");
			}
			writer.k("</Address>\r\n");
		}

		public void WriteShipmentCharge(XmlWriter writer, PayorData chargePayor, string chargeType)
		{
			// For SOAP the charge is wrapped in ShipmentCharge with the given Type. For non-SOAP,
			// each payor case has its own wrapper, which becomes "" under SOAP.
			if (useSoap)
			{
				writer.k("<ShipmentCharge>\r\n");
				writer.i("Type", chargeType);
			}
			// Payor type 0 bills the shipper's own credential account and also writes that account
			// into the payor through k.
			if (chargePayor.J() == 0)
			{
				chargePayor.k(credentials.E());
				writer.k(useSoap ? "" : "<Prepaid>\r\n");
				writer.k("<BillShipper>\r\n");
				writer.i("AccountNumber", credentials.E());
				writer.k("</BillShipper>\r\n");
				writer.k(useSoap ? "" : "</Prepaid>\r\n");
			}
			else if (chargePayor.J() == 1)
			{
				writer.k(useSoap ? "" : "<FreightCollect>\r\n");
				writer.k("<BillReceiver>\r\n");
				writer.e("AccountNumber", chargePayor.y(), true);
				if (((IConfigurable)this).R(chargePayor.T()) != 0)
				{
					writer.k("<Address>\r\n");
					writer.i("PostalCode", chargePayor.T());
					writer.k("</Address>\r\n");
				}
				writer.k("</BillReceiver>\r\n");
				writer.k(useSoap ? "" : "</FreightCollect>\r\n");
			}
			else if (chargePayor.J() == 2)
			{
				writer.k("<BillThirdParty>\r\n");
				writer.k(useSoap ? "" : "<BillThirdPartyShipper>\r\n");
				writer.e("AccountNumber", chargePayor.y(), true);
				writer.k(useSoap ? "" : "<ThirdParty>\r\n");
				writer.k("<Address>\r\n");
				writer.i("PostalCode", chargePayor.T());
				writer.e("CountryCode", chargePayor.F(), true);
				writer.k("</Address>\r\n");
				writer.k(useSoap ? "" : "</ThirdParty>\r\n");
				writer.k(useSoap ? "" : "</BillThirdPartyShipper>\r\n");
				writer.k("</BillThirdParty>\r\n");
			}
			else if (chargePayor.J() == 4)
			{
				writer.k(useSoap ? "<ConsigneeBilledIndicator/>\r\n" : "<ConsigneeBilled/>\r\n");
			}
			writer.k(useSoap ? "</ShipmentCharge>\r\n" : "");
		}

		public void WriteService(XmlWriter writer)
		{
			// The service code is derived from packageTotal and both country codes, so the same
			// service setting can produce different codes for different routes.
			writer.e("Code", UpsRequest.MapServiceCode(GetPackageTotal(), shipFromAddress.P(), base.shipToAddress.P(), false), true);
			writer.i("Description", UpsRequest.GetServiceName(GetPackageTotal()));
		}

		public void WriteFrsPaymentInformation(XmlWriter writer)
		{
			writer.R("FRSPaymentInformation");
			writer.R("Type");
			writer.i("Code", GetFrsPaymentTypeCode(frsPaymentType));
			// Description is the only element here written through e with false as its last
			// argument.
			writer.e("Description", frsPaymentDescription.k(), false);
			writer.C("Type");
			writer.i("AccountNumber", frsPaymentAccountNumber.k());
			writer.R("Address");
			writer.i("PostalCode", frsPaymentPostalCode.k());
			writer.i("CountryCode", frsPaymentCountryCode.k());
			writer.C("Address");
			writer.C("FRSPaymentInformation");
		}

		protected internal void WriteLabelSpecification(XmlWriter writer)
		{
			// The whole label specification is omitted when any of the four return flags is set;
			// the WW option flag alone does not omit it.
			if (!returnPrintAndMail && !returnFirstAttempt && !returnThirdAttempt && !electronicReturnLabel)
			{
				writer.k("<LabelSpecification>\r\n");
				writer.k(useSoap ? "<LabelImageFormat>\r\n" : "<LabelPrintMethod>\r\n");
				// The label format code comes from GetRegionName(labelImageFormat). The wrapper is
				// LabelImageFormat under SOAP and LabelPrintMethod otherwise.
				writer.i("Code", GetRegionName(labelImageFormat));
				writer.k(useSoap ? "</LabelImageFormat>\r\n" : "</LabelPrintMethod>\r\n");
				if (labelImageFormat == 0)
				{
					writer.k("<HTTPUserAgent>Mozilla/4.5</HTTPUserAgent>\r\n");
				}
				if (labelImageFormat != 0)
				{
					// Reversal applies only to non-SOAP requests. For example, format 1, labelSize
					// 1 and reverseLabelSize true give Height 4 and Width 8 for non-SOAP, and 8
					// and 4 for SOAP.
					bool reversed = reverseLabelSize && !useSoap;
					if (labelSize == 0 && !reversed)
					{
						writer.k("<LabelStockSize>\r\n");
						writer.i("Height", "6");
						writer.i("Width", "4");
						writer.k("</LabelStockSize>\r\n");
					}
					else if (labelSize == 0)
					{
						writer.k("<LabelStockSize>\r\n");
						writer.i("Height", "4");
						writer.i("Width", "6");
						writer.k("</LabelStockSize>\r\n");
					}
					else if (labelSize == 1 && !reversed)
					{
						writer.k("<LabelStockSize>\r\n");
						writer.i("Height", "8");
						writer.i("Width", "4");
						writer.k("</LabelStockSize>\r\n");
					}
					else if (labelSize == 1)
					{
						writer.k("<LabelStockSize>\r\n");
						writer.i("Height", "4");
						writer.i("Width", "8");
						writer.k("</LabelStockSize>\r\n");
					}
				}
				// With format 0, non-SOAP requests also state GIF as the image format.
				if (labelImageFormat == 0 && !useSoap)
				{
					writer.k("<LabelImageFormat>\r\n");
					writer.i("Code", "GIF");
					writer.k("</LabelImageFormat>\r\n");
				}
				// The Instruction block depends on the WH option flag, not on exchangeForwardCode
				// being nonzero.
				if ((optionFlags & RequestBase.WH) != 0L)
				{
					writer.k("<Instruction>\r\n");
					writer.i("Code", GetContainerName(exchangeForwardCode));
					writer.i("Description", GetDeliveryName(exchangeForwardCode));
					writer.k("</Instruction>\r\n");
				}
				writer.k("</LabelSpecification>\r\n");
			}
		}

		protected internal void WriteLabelDelivery(XmlWriter writer)
		{
			// Only the electronic return label is delivered by email: to the recipient's address,
			// from the sender's address and name, with a fixed subject.
			if (electronicReturnLabel)
			{
				TextBuffer fromName = new TextBuffer();
				writer.k("<LabelDelivery>\r\n");
				writer.k("<EMailMessage>\r\n");
				writer.i("EMailAddress", GetCurrencyCode2());
				writer.i("FromEMailAddress", GetBlanketPeriod());
				fromName.k(GetSenderFirstName());
				fromName.k(" ");
				fromName.k(GetSenderLastName());
				writer.i("FromName", fromName.k());
				writer.i("Subject", "Electronic Return Label");
				writer.k("</EMailMessage>\r\n");
				writer.k("</LabelDelivery>\r\n");
			}
		}

		protected internal void WriteShipmentSignature(XmlWriter writer)
		{
			// A signature type of 0 writes nothing.
			if (shipmentSignatureType != 0)
			{
				writer.R("DeliveryConfirmation");
				writer.E("DCISType", shipmentSignatureType);
				writer.C("DeliveryConfirmation");
			}
		}

		public void WriteDimensions(XmlWriter writer, int index)
		{
			writer.k("<Dimensions>\r\n");
			writer.k("<UnitOfMeasurement>\r\n");
			string unit = "";
			// Inches are used when the weight unit matches LBS or OZS under y, and centimetres for
			// every other unit.
			if (y(GetPackageDescription(), "LBS") == 0 || y(GetPackageDescription(), "OZS") == 0)
			{
				unit = "IN";
			}
			else
			{
				unit = "CM";
			}
			Package package = (Package)packages.C(index);
			writer.i("Code", unit);
			writer.k("</UnitOfMeasurement>\r\n");
			writer.E("Length", package.Yw());
			writer.E("Width", package.FU());
			writer.E("Height", package.YF());
			writer.k("</Dimensions>\r\n");
		}

		protected internal string GetContainerCodeText(int value)
		{
			// 0, 1 and 2 map to 01, 02 and 03. Any other value falls back to 01, the same as 0.
			switch (value)
			{
			case 0:
				return "01";
			case 1:
				return "02";
			case 2:
				return "03";
			default:
				return "01";
			}
		}

		protected internal string GetPaymentMethodCode(int value)
		{
			// 2 and 3 map to 04 and 05, while any unknown value gives 01, the same as 1 and not as
			// 0.
			switch (value)
			{
			case 0:
				return "00";
			case 1:
				return "01";
			case 2:
				return "04";
			case 3:
				return "05";
			default:
				return "01";
			}
		}

		protected internal string GetFrsPaymentTypeCode(int value)
		{
			// Same mapping as the container code: 0 to 2 give 01 to 03, and anything else gives
			// 01.
			switch (value)
			{
			case 0:
				return "01";
			case 1:
				return "02";
			case 2:
				return "03";
			default:
				return "01";
			}
		}

		/// <summary>
		/// Copies each package's tracking number, charges, label images and USPS PIC number from
		/// consecutive PackageResults entries, then writes the label, HTML and optional receipt
		/// files. It is called only after ParseResponse in ConfirmShipment.
		/// </summary>
		private void ReadPackageResults()
		{
			TextBuffer labelPath = new TextBuffer();
			TextBuffer htmlPath = new TextBuffer();
			TextBuffer resultsPath = new TextBuffer();
			resultsPath.V(useSoap ? "/Envelope/Body/ShipmentResponse/ShipmentResults/" : "/ShipmentAcceptResponse/ShipmentResults/");
			// The starting entry index is one less than L's result for PackageResults, and it
			// rises by one per package. Package order must therefore match the response's
			// PackageResults order.
			int resultIndex = L(resultsPath.k(), "PackageResults", 1) - 1;
			ResponseReader.jt("/");
			uspsPicNumbers.h();
			for (int index = 0; index < packages.r(); index++)
			{
				Package package = (Package)packages.C(index);
				package.az(y(resultsPath.k(), resultIndex, "/TrackingNumber"));
				package.aB(y(resultsPath.k(), resultIndex, "/ServiceOptionsCharges/MonetaryValue"));
				package.ac(y(resultsPath.k(), resultIndex, useSoap ? "/ShippingLabel/GraphicImage" : "/LabelImage/GraphicImage"));
				package.aX(y(resultsPath.k(), resultIndex, useSoap ? "/ShippingLabel/HTMLImage" : "/LabelImage/HTMLImage"));
				uspsPicNumbers.d(y(resultsPath.k(), resultIndex, "/USPSPICNumber"));
				// certifyDirectory wins over labelHtmlDirectory. Without either, the paths already
				// stored on the package through Ym and Yz are used.
				if (certifyDirectory.Q() > 0 || labelHtmlDirectory.Q() > 0)
				{
					if (certifyDirectory.Q() > 0)
					{
						labelPath.V(certifyDirectory.k());
						htmlPath.V(certifyDirectory.k());
					}
					else
					{
						labelPath.V(labelHtmlDirectory.k());
						htmlPath.V(labelHtmlDirectory.k());
					}
					// An HTML file name already set on the package is kept under the directory.
					// Otherwise a name of "label", FC and ".html" is built and stored back on the
					// package with aL.
					if (((IConfigurable)this).R(package.Yz()) > 0)
					{
						htmlPath.k("\\");
						htmlPath.k(package.Yz());
					}
					else
					{
						htmlPath.k("\\label");
						htmlPath.k(package.FC());
						htmlPath.k(".html");
						package.aL(htmlPath.k());
					}
					// The image file is always named "label", FC and ".gif" under the chosen
					// directory and stored on the package with at.
					labelPath.k("\\label");
					labelPath.k(package.FC());
					labelPath.k(".gif");
					package.at(labelPath.k());
				}
				else
				{
					labelPath.V(package.Ym());
					htmlPath.V(package.Yz());
				}
				jp(labelPath.k(), package.e);
				jp(htmlPath.k(), package.Y);
				// Only with the WW option flag is a receipt image read for each package, copied
				// into receiptImage and written to the package's Ys path.
				if ((optionFlags & RequestBase.WW) != 0L)
				{
					package.aY(y(resultsPath.k(), resultIndex, useSoap ? "/ShippingReceipt/GraphicImage" : "/Receipt/Image/GraphicImage"));
					receiptImage.ik(package.K);
					jp(package.Ys(), receiptImage);
				}
				resultIndex++;
			}
		}

		public void ConfirmShipment()
		{
			TextBuffer requestLog = new TextBuffer();
			TextBuffer responseLog = new TextBuffer();
			XmlWriter writer = new XmlWriter();
			// WriteShipmentRequest must fill the writer before anything is sent; here it writes
			// nothing, so a subclass supplies the body.
			WriteShipmentRequest(writer);
			PrepareTrackingRequest(writer.k());
			// SOAP needs one request, while non-SOAP needs a confirm request followed by an accept
			// request that carries the returned digest.
			if (useSoap)
			{
				ParseResponse("/Envelope/Body/Fault/detail/Errors/");
				// The shipment ID is read before the files are written because it forms part of
				// every log file name.
				shipmentIdentificationNumber.V(GetShipmentResult("/ShipmentIdentificationNumber"));
				accountTotalNetCharge.V(GetShipmentResult("/NegotiatedRateCharges/TotalCharge/MonetaryValue"));
				transportationCharges.V(GetShipmentResult("/ShipmentCharges/TransportationCharges/MonetaryValue"));
				totalCharges.V(GetShipmentResult("/ShipmentCharges/TotalCharges/MonetaryValue"));
				serviceOptionsCharges.V(GetShipmentResult("/ShipmentCharges/ServiceOptionsCharges/MonetaryValue"));
				ReadPackageResults();
				SetHighValueReport(GetShipmentResult("/ControlLogReceipt/GraphicImage"));
				TextBuffer path = new TextBuffer();
				TextBuffer reportPath = new TextBuffer();
				if (certifyDirectory.Q() > 0)
				{
					path.V(certifyDirectory.k());
					path.k("\\ShipmentRequest_label");
					path.k(shipmentIdentificationNumber.k());
					path.k(".xml");
					// In the certify directory, the request and response texts are saved under
					// names that include the shipment ID.
					jp(path.k(), requestXmlText);
					path.l();
					path.V(certifyDirectory.k());
					path.k("\\ShipmentResponse_label");
					path.k(shipmentIdentificationNumber.k());
					path.k(".xml");
					jp(path.k(), weightUnitText);
					reportPath.V(certifyDirectory.k());
					reportPath.k("\\HighValueReport.html");
				}
				else
				{
					// Without a certify directory, the high-value report goes to the path from
					// highValueReportFileName.
					reportPath.V(GetProducerInfoCode());
				}
				jp(reportPath.k(), highValueReport);
				// The COD turn-in page image is stored in requestBytes, run through P and written
				// to the path held in referenceNumber.
				requestBytes.V(GetShipmentResult("/CODTurnInPage/Image/GraphicImage"));
				requestBytes.P();
				jp(referenceNumber.k(), requestBytes);
			}
			else
			{
				ParseResponse("/ShipmentConfirmResponse/Response/");
				// The confirm exchange is saved on its own, and it also starts the running logs,
				// which are followed by a separator line.
				confirmRequestText.V(requestXmlText.k());
				requestLog.V(requestXmlText.k());
				requestLog.k("\r\n\r\n===========================================================\r\n\r\n");
				confirmResponseText.V(weightUnitText.k());
				responseLog.V(weightUnitText.k());
				responseLog.k("\r\n\r\n===========================================================\r\n\r\n");
				// The digest from the confirm response is the only link between the confirm and
				// accept steps.
				SetShipmentDigest(base.U("/ShipmentConfirmResponse/ShipmentDigest"));
				TextBuffer path = new TextBuffer();
				path.V(credentials.T());
				// The accept address is made by keeping the text before "ShipConfirm" and
				// appending "ShipAccept"; two fixed confirm addresses are also mapped directly.
				int index = path.R("ShipConfirm");
				path.J(0, index);
				path.k("ShipAccept");
				credentials.g(path.k());
				if (y(credentials.T(), "https://wwwcie.ups.com/ups.app/xml/ShipConfirm") == 0)
				{
					credentials.g("https://wwwcie.ups.com/ups.app/xml/ShipAccept");
				}
				else if (y(credentials.T(), "https://www.ups.com/ups.app/xml/ShipConfirm") == 0)
				{
					credentials.g("https://www.ups.com/ups.app/xml/ShipAccept");
				}
				// The writer is reused after l(). The accept message is an access block and the
				// accept request written as two XML documents one after the other.
				writer.l();
				writer.k("<?xml version=\"1.0\"?>\r\n<AccessRequest xml:lang=\"en-US\">\r\n");
				writer.i("AccessLicenseNumber", credentials.g());
				writer.i("UserId", credentials.i());
				writer.i("Password", credentials.B());
				writer.k("</AccessRequest>\r\n");
				writer.k("<?xml version=\"1.0\"?>\r\n<ShipmentAcceptRequest xml:lang=\"en-US\">\r\n");
				writer.k("<Request>\r\n<RequestAction>ShipAccept</RequestAction>\r\n");
				writer.k("<TransactionReference>\r\n<CustomerContext>Ship Accept Request</CustomerContext>\r\n");
				writer.k("<XpciVersion>1.0001</XpciVersion>\r\n</TransactionReference>\r\n</Request>\r\n");
				writer.i("ShipmentDigest", shipmentDigest.k());
				writer.k("</ShipmentAcceptRequest>");
				PrepareTrackingRequest(writer.k());
				// After the accept call, the accept texts are added to the logs and also kept
				// separately.
				requestLog.k(requestXmlText.k());
				responseLog.k(weightUnitText.k());
				acceptRequestText.V(requestXmlText.k());
				acceptResponseText.V(weightUnitText.k());
				ParseResponse("/ShipmentAcceptResponse/Response/");
				shipmentIdentificationNumber.V(GetShipmentResult("/ShipmentIdentificationNumber"));
				// The shared request and response texts are replaced with the combined logs, so
				// they show both steps and not only the accept.
				requestXmlText.V(requestLog.k());
				weightUnitText.V(responseLog.k());
				ReadPackageResults();
				SetHighValueReport(GetShipmentResult("/ControlLogReceipt/GraphicImage"));
				TextBuffer reportPath = new TextBuffer();
				if (certifyDirectory.Q() > 0)
				{
					path.V(certifyDirectory.k());
					path.k("\\ShipmentConfirmRequest_label");
					path.k(shipmentIdentificationNumber.k());
					path.k(".xml");
					// All four exchanges are saved in the certify directory under names that
					// include the shipment ID.
					jp(path.k(), confirmRequestText);
					path.l();
					path.V(certifyDirectory.k());
					path.k("\\ShipmentConfirmResponse_label");
					path.k(shipmentIdentificationNumber.k());
					path.k(".xml");
					jp(path.k(), confirmResponseText);
					path.l();
					path.V(certifyDirectory.k());
					path.k("\\ShipmentAcceptRequest_label");
					path.k(shipmentIdentificationNumber.k());
					path.k(".xml");
					jp(path.k(), acceptRequestText);
					path.l();
					path.V(certifyDirectory.k());
					path.k("\\ShipmentAcceptResponse_label");
					path.k(shipmentIdentificationNumber.k());
					path.k(".xml");
					jp(path.k(), acceptResponseText);
					reportPath.V(certifyDirectory.k());
					reportPath.k("\\HighValueReport.html");
				}
				else
				{
					reportPath.V(GetProducerInfoCode());
				}
				jp(reportPath.k(), highValueReport);
				requestBytes.V(GetShipmentResult("/CODTurnInPage/Image/GraphicImage"));
				requestBytes.P();
				jp(referenceNumber.k(), requestBytes);
				requestXmlText.V(requestLog.k());
				weightUnitText.V(responseLog.k());
				// The non-SOAP net charge is read from NegotiatedRates GrandTotal, while SOAP
				// reads NegotiatedRateCharges TotalCharge. The charges are read only at the end of
				// this flow.
				accountTotalNetCharge.V(GetShipmentResult("/NegotiatedRates/NetSummaryCharges/GrandTotal/MonetaryValue"));
				transportationCharges.V(GetShipmentResult("/ShipmentCharges/TransportationCharges/MonetaryValue"));
				totalCharges.V(GetShipmentResult("/ShipmentCharges/TotalCharges/MonetaryValue"));
				serviceOptionsCharges.V(GetShipmentResult("/ShipmentCharges/ServiceOptionsCharges/MonetaryValue"));
			}
		}

		/// <summary>
		/// Writes the shipment request body for ConfirmShipment; it is empty here, and subclasses
		/// override it with the actual request.
		/// </summary>
		protected internal virtual void WriteShipmentRequest(XmlWriter writer)
		{
		}

		/// <summary>
		/// Voids specific packages: the shipment ID is stored first, the tracking numbers go
		/// through B into a single TrackingNumber element, and the result text ends up in
		/// voidResult.
		/// </summary>
		public void VoidPackages(string shipmentId, string trackingNumbers)
		{
			XmlWriter writer = new XmlWriter();
			TextBuffer buffer = new TextBuffer();
			string resultPath = useSoap ? "/Envelope/Body/VoidShipmentResponse/" : "/VoidShipmentResponse/";
			string description = "";
			SetShipmentIdentificationNumber(shipmentId);
			WriteRequestStart(writer, "VoidShipmentRequest", "http://www.ups.com/XMLSchema/XOLTWS/Void/v1.1");
			writer.k("<RequestAction>1</RequestAction>\r\n");
			writer.k("<TransactionReference>\r\n");
			writer.k("<CustomerContext>Void Packages Request</CustomerContext>\r\n");
			writer.k("</TransactionReference>\r\n");
			writer.k("</Request>\r\n");
			// The wrapper is VoidShipment under SOAP and ExpandedVoidShipment otherwise.
			writer.k(useSoap ? "<VoidShipment>\r\n" : "<ExpandedVoidShipment>\r\n");
			writer.i("ShipmentIdentificationNumber", shipmentIdentificationNumber.k());
			B(buffer, trackingNumbers);
			writer.e("TrackingNumber", buffer.k(), true);
			writer.k(useSoap ? "</VoidShipment>\r\n" : "</ExpandedVoidShipment>\r\n");
			WriteRequestEnd(writer, "VoidShipmentRequest");
			PrepareTrackingRequest(writer.k());
			ParseResponse(useSoap ? "/Envelope/Body/Fault/detail/Errors/" : "/VoidShipmentResponse/Response/");
			buffer.V(resultPath);
			buffer.k(useSoap ? "PackageLevelResult/Description" : "PackageLevelResults/Description");
			description = base.U(buffer.k());
			// A package-level Description is preferred when R of it is above 0. Otherwise the
			// status description of the PackageLevelResult entry that L locates is used.
			if (((IConfigurable)this).R(description) > 0)
			{
				voidResult.V(description);
			}
			else
			{
				int resultIndex = L(resultPath, useSoap ? "PackageLevelResult" : "PackageLevelResults", 1) - 1;
				voidResult.V(y(resultPath, resultIndex, useSoap ? "/Status/Description" : "/StatusCode/Description"));
			}
		}

		/// <summary>
		/// Voids the whole shipment with the same request frame as VoidPackages but with no
		/// tracking numbers. Non-SOAP requests have no wrapper element.
		/// </summary>
		public void VoidShipment(string shipmentId)
		{
			XmlWriter writer = new XmlWriter();
			string resultPath = useSoap ? "/Envelope/Body/VoidShipmentResponse/" : "/VoidShipmentResponse/";
			SetShipmentIdentificationNumber(shipmentId);
			WriteRequestStart(writer, "VoidShipmentRequest", "http://www.ups.com/XMLSchema/XOLTWS/Void/v1.1");
			writer.k("<RequestAction>1</RequestAction>\r\n");
			writer.k("<TransactionReference>\r\n");
			writer.k("<CustomerContext>Void Packages Request</CustomerContext>\r\n");
			writer.k("</TransactionReference>\r\n");
			writer.k("</Request>\r\n");
			writer.k(useSoap ? "<VoidShipment>\r\n" : "");
			writer.i("ShipmentIdentificationNumber", shipmentIdentificationNumber.k());
			writer.k(useSoap ? "</VoidShipment>\r\n" : "");
			WriteRequestEnd(writer, "VoidShipmentRequest");
			PrepareTrackingRequest(writer.k());
			ParseResponse(useSoap ? "/Envelope/Body/Fault/detail/Errors/" : "/VoidShipmentResponse/Response/");
			// The result is the summary status under SOAP and the StatusCode description
			// otherwise.
			voidResult.V(s(resultPath, useSoap ? "SummaryResult/Status/Description" : "Status/StatusCode/Description"));
		}

		/// <summary>
		/// Cancels a pickup by its request number, with CancelBy fixed at "02". The error path for
		/// non-SOAP requests is the ShipmentConfirmResponse one.
		/// </summary>
		public void CancelPickup(string pickupNumber)
		{
			XmlWriter writer = new XmlWriter();
			WriteRequestStart(writer, "PickupCancelRequest", "http://www.ups.com/XMLSchema/XOLTWS/Pickup/v1.1");
			writer.k("<TransactionReference>\r\n<CustomerContext>");
			writer.k("Cancel Pickup Request");
			writer.k("</CustomerContext>\r\n</TransactionReference>\r\n");
			writer.k("</Request>\r\n");
			writer.i("CancelBy", "02");
			writer.i("PRN", pickupNumber);
			WriteRequestEnd(writer, "PickupCancelRequest");
			PrepareTrackingRequest(writer.k());
			ParseResponse(useSoap ? "/Envelope/Body/Fault/detail/Errors/" : "/ShipmentConfirmResponse/Response/");
		}

		public string SchedulePickup()
		{
			XmlWriter writer = new XmlWriter();
			// Pickup scheduling is supported only over SOAP; otherwise EngineException 528 is
			// thrown before anything is written.
			if (!useSoap) throw new EngineException(528, "Please make sure the config 'UseSOAP' is enabled.");
			// When R gives 0 for all four requester contact fields, the requester is set to the
			// sender contact.
			if (((IConfigurable)this).R(requesterContact.k()) == 0 && ((IConfigurable)this).R(requesterContact.o()) == 0 && ((IConfigurable)this).R(requesterContact.P()) == 0 && ((IConfigurable)this).R(requesterContact.i()) == 0)
			{
				requesterContact = senderContact;
			}
			// When R gives 0 for all four shipper address fields, the shipper address is set to
			// the ship-from address. This also makes the alternate address check below report N.
			if (((IConfigurable)this).R(base.shipperAddress.k()) == 0 && ((IConfigurable)this).R(base.shipperAddress.J()) == 0 && ((IConfigurable)this).R(base.shipperAddress.R()) == 0 && ((IConfigurable)this).R(base.shipperAddress.s()) == 0)
			{
				base.shipperAddress = shipFromAddress;
			}
			WriteRequestStart(writer, "PickupCreationRequest", "http://www.ups.com/XMLSchema/XOLTWS/Pickup/v1.1");
			writer.k("<TransactionReference>\r\n<CustomerContext>");
			writer.k("Create Pickup Request");
			writer.k("</CustomerContext>\r\n</TransactionReference>\r\n");
			writer.k("</Request>\r\n");
			writer.i("RatePickupIndicator", "Y");
			writer.k("<Shipper>\r\n");
			writer.k("<Account>\r\n");
			writer.e("AccountNumber", credentials.E(), true);
			writer.e("AccountCountryCode", base.shipperAddress.P(), true);
			writer.k("</Account>\r\n");
			writer.k("</Shipper>\r\n");
			writer.k("<PickupDateInfo>\r\n");
			writer.e("CloseTime", closeTime.k(), true);
			writer.e("ReadyTime", readyTime.k(), true);
			writer.e("PickupDate", pickupDate.k(), true);
			writer.k("</PickupDateInfo>\r\n");
			writer.k("<PickupAddress>\r\n");
			writer.i("CompanyName", senderContact.k());
			writer.i("ContactName", senderContact.o());
			writer.e("AddressLine", shipFromAddress.k(), true);
			writer.i("Room", pickupRoomNumber.k());
			writer.i("Floor", pickupFloorNumber.k());
			writer.e("City", shipFromAddress.J(), true);
			writer.i("StateProvinceCode", shipFromAddress.R());
			writer.i("PostalCode", shipFromAddress.s());
			writer.e("CountryCode", shipFromAddress.P(), true);
			writer.i("ResidentialIndicator", shipFromAddress.LL() ? "Y" : "N");
			WriteContact(writer, senderContact);
			WritePhone(senderContact.P(), writer, true, true);
			writer.k("</PickupAddress>\r\n");
			// AlternateAddressIndicator is N only when y matches all four parts of the shipper and
			// ship-from addresses, and Y when any part differs.
			if (y(base.shipperAddress.k(), shipFromAddress.k()) == 0 && y(base.shipperAddress.J(), shipFromAddress.J()) == 0 && y(base.shipperAddress.R(), shipFromAddress.R()) == 0 && y(base.shipperAddress.s(), shipFromAddress.s()) == 0)
			{
				writer.i("AlternateAddressIndicator", "N");
			}
			else
			{
				writer.i("AlternateAddressIndicator", "Y");
			}
			writer.k("<PickupPiece>\r\n");
			writer.i("ServiceCode", UpsRequest.MapServiceCode(packageTotal, shipFromAddress.P(), base.shipToAddress.P(), false));
			// The pickup quantity is the number of packages in the list, and the same packages
			// supply the total weight below.
			writer.E("Quantity", packages.r());
			writer.e("DestinationCountryCode", base.shipToAddress.P(), true);
			writer.i("ContainerCode", GetContainerCodeText(containerCode));
			writer.k("</PickupPiece>\r\n");
			WriteTotalWeight(writer);
			writer.i("PaymentMethod", GetPaymentMethodCode(paymentMethod));
			writer.k("<Notification>\r\n");
			// Each recipient adds one ConfirmationEmailAddress inside a single Notification. An
			// empty list still writes an empty Notification element.
			for (int index = 0; index < notifications.r(); index++)
			{
				NotificationRecipient recipient = (NotificationRecipient)notifications.C(index);
				writer.i("ConfirmationEmailAddress", recipient.o());
			}
			writer.k("</Notification>\r\n");
			WriteRequestEnd(writer, "PickupCreationRequest");
			PrepareTrackingRequest(writer.k());
			// The charge fields are cleared before parsing, so charges from an earlier shipment
			// are not returned with this pickup; only totalCharges is set again.
			accountTotalNetCharge.l();
			serviceOptionsCharges.l();
			totalCharges.l();
			transportationCharges.l();
			ParseResponse("/Envelope/Body/Fault/detail/Errors/");
			totalCharges.V(base.U("/Envelope/Body/PickupCreationResponse/RateResult/GrandTotalOfAllCharge"));
			pickupRequestNumber.V(base.U("/Envelope/Body/PickupCreationResponse/PRN"));
			// Returns the pickup request number, which is also kept for the PickupRequestNumber
			// option.
			return pickupRequestNumber.k();
		}

		/// <summary>
		/// Runs the base reset first and then restores this class's defaults. Most values go to
		/// empty or zero, but machineable, reverseLabelSize and requestDeliveryConfirmation become
		/// true and packageTotal becomes 40.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			accountAddress3.l();
			requesterContact.g();
			accountTotalNetCharge.l();
			barCodeReference = returnPrintAndMail = returnFirstAttempt = returnThirdAttempt = electronicReturnLabel = returnFreightPrices = false;
			certifyDirectory.l();
			referenceNumber.l();
			exchangeForwardCode = 0;
			highValueReport.l();
			highValueReportFileName.l();
			labelImageFormat = 0;
			requestOption = 0;
			labelSize = 0;
			machineable = true;
			shipmentIdentificationNumber.l();
			miCostCenter.l();
			miPackageId.l();
			// The notification and package lists are emptied, so any package index used before
			// Reset no longer points to a package.
			notifications.Clear();
			packages.Clear();
			payor.Z();
			containerCode = 0;
			readyTime.l();
			closeTime.l();
			paymentMethod = 0;
			receiptImage.l();
			recipientAddress3.l();
			recipientContact.g();
			reverseLabelSize = true;
			senderAddress3.l();
			senderContact.g();
			packageTotal = 40;
			pickupFlag = false;
			pickupDate.l();
			auxiliaryText.l();
			subVersion.l();
			acceptRequestText.l();
			acceptResponseText.l();
			confirmRequestText.l();
			confirmResponseText.l();
			optionFlags = 0L;
			voidResult.l();
			transportationCharges.l();
			totalCharges.l();
			serviceOptionsCharges.l();
			returnsFlexibleAccess = false;
			verbalConfirmationName.l();
			verbalConfirmationPhone.l();
			uspsPicNumbers.h();
			uspsEndorsement = 0;
			frsPaymentType = 0;
			frsPaymentDescription.l();
			frsPaymentAccountNumber.l();
			frsPaymentPostalCode.l();
			frsPaymentCountryCode.l();
			freightCommodities.Clear();
			requestDeliveryConfirmation = true;
			shipmentSignatureType = 0;
		}

		/// <summary>
		/// Each option name is matched with field.C. When field.r() holds, the current value is
		/// returned; otherwise the value from field.w, h, e or d is stored and "" is returned.
		/// Names not matched here go to the base class.
		/// </summary>
		protected internal override string GetOptionValue(FieldReader field)
		{
			if (field.C("Overwrite"))
			{
				// Booleans are returned as "True" or "False". The forms that use "" plus a bool
				// give the same text, because C# formats bool that way.
				if (field.r()) return axo ? "True" : "False";
				axo = field.h();
			}
			else if (field.C("WeightUnit"))
			{
				if (field.r()) return GetPackageDescription();
				SetWeightUnit(field.w());
			}
			else if (field.C("BarCodeReference"))
			{
				if (field.r()) return barCodeReference ? "True" : "False";
				barCodeReference = field.h();
			}
			else if (field.C("HighValueReport"))
			{
				// HighValueReport, the confirm and accept texts, AccountTotalNetCharge and
				// PickupRequestNumber can only be read, and a write to them has no effect.
				if (field.r()) return GetCertify();
			}
			else if (field.C("HighValueReportFileName"))
			{
				if (field.r()) return GetProducerInfoCode();
				SetHighValueReportFileName(field.w());
			}
			else if (field.C("ReturnPrintAndMail"))
			{
				if (field.r()) return "" + returnPrintAndMail;
				returnPrintAndMail = field.h();
			}
			else if (field.C("ReturnServiceFirstAttempt"))
			{
				if (field.r()) return "" + returnFirstAttempt;
				returnFirstAttempt = field.h();
			}
			else if (field.C("ReturnServiceThirdAttempt"))
			{
				if (field.r()) return "" + returnThirdAttempt;
				returnThirdAttempt = field.h();
			}
			else if (field.C("ElectronicReturnLabel"))
			{
				if (field.r()) return electronicReturnLabel ? "True" : "False";
				electronicReturnLabel = field.h();
			}
			else if (field.C("ShipmentConfirmRequest"))
			{
				if (field.r()) return confirmRequestText.k();
			}
			else if (field.C("ShipmentConfirmResponse"))
			{
				if (field.r()) return confirmResponseText.k();
			}
			else if (field.C("ShipmentAcceptRequest"))
			{
				if (field.r()) return acceptRequestText.k();
			}
			else if (field.C("ShipmentAcceptResponse"))
			{
				if (field.r()) return acceptResponseText.k();
			}
			else if (field.C("PackageShippingLabelHTML"))
			{
				// Package options index packages with field.t(). Only HazMatPackagingTypeQuantity
				// checks the range and returns "" for an index outside it.
				if (field.r()) return ((Package)packages.C(field.t())).YT();
			}
			else if (field.C("PackageShippingLabelFileHTML"))
			{
				if (field.r()) return ((Package)packages.C(field.t())).Yz();
				((Package)packages.C(field.t())).aL(field.w());
			}
			else if (field.C("CertifyDirectory"))
			{
				if (field.r()) return certifyDirectory.k();
				certifyDirectory.V(field.w());
			}
			else if (field.C("ShippingLabelHTMLDirectory"))
			{
				if (field.r()) return labelHtmlDirectory.k();
				labelHtmlDirectory.V(field.w());
			}
			else if (field.C("AccountTotalNetCharge"))
			{
				if (field.r()) return GetAccountTotalNetCharge();
			}
			else if (field.C("AccountAddress3"))
			{
				if (field.r()) return accountAddress3.k();
				accountAddress3.V(field.w());
			}
			else if (field.C("SubVersion"))
			{
				if (field.r()) return GetSubVersion();
				SetSubVersion(field.w());
			}
			else if (field.C("HazMatPackagingTypeQuantity"))
			{
				int index = field.t();
				if (index < 0 || index >= packages.r()) return "";
				Package package = (Package)packages.C(index);
				if (field.r()) return "" + package.FR();
				package.WS(field.e());
				return "";
			}
			else if (field.C("HazMatSubRiskClass"))
			{
				if (field.r()) return ((Package)packages.C(field.t())).FL();
				((Package)packages.C(field.t())).Wn(field.d());
			}
			else if (field.C("HazMataDRItemNumber"))
			{
				if (field.r()) return ((Package)packages.C(field.t())).Fd();
				((Package)packages.C(field.t())).WP(field.d());
			}
			else if (field.C("HazMataDRPackingGroupLetter"))
			{
				if (field.r()) return ((Package)packages.C(field.t())).Fs();
				((Package)packages.C(field.t())).WF(field.d());
			}
			else if (field.C("HazMatTechnicalName"))
			{
				if (field.r()) return ((Package)packages.C(field.t())).FN();
				((Package)packages.C(field.t())).Wi(field.d());
			}
			else if (field.C("HazMatHazardLabelRequired"))
			{
				if (field.r()) return ((Package)packages.C(field.t())).FE();
				((Package)packages.C(field.t())).WY(field.d());
			}
			else if (field.C("HazMatClassDivisionNumber"))
			{
				if (field.r()) return ((Package)packages.C(field.t())).Fa();
				((Package)packages.C(field.t())).WH(field.d());
			}
			else if (field.C("HazMatReferenceNumber"))
			{
				if (field.r()) return ((Package)packages.C(field.t())).FB();
				((Package)packages.C(field.t())).WQ(field.d());
			}
			else if (field.C("HazMatQuantity"))
			{
				if (field.r()) return ((Package)packages.C(field.t())).FP();
				((Package)packages.C(field.t())).Wc(field.d());
			}
			else if (field.C("HazMatUOM"))
			{
				if (field.r()) return ((Package)packages.C(field.t())).FH();
				((Package)packages.C(field.t())).WJ(field.d());
			}
			else if (field.C("HazMatPackagingType"))
			{
				if (field.r()) return ((Package)packages.C(field.t())).Fv();
				((Package)packages.C(field.t())).WR(field.d());
			}
			else if (field.C("HazMatIDNumber"))
			{
				if (field.r()) return ((Package)packages.C(field.t())).FT();
				((Package)packages.C(field.t())).WX(field.d());
			}
			else if (field.C("HazMatProperShippingName"))
			{
				if (field.r()) return ((Package)packages.C(field.t())).Fm();
				((Package)packages.C(field.t())).WO(field.d());
			}
			else if (field.C("HazMatAdditionalDescription"))
			{
				if (field.r()) return ((Package)packages.C(field.t())).Fz();
				((Package)packages.C(field.t())).Wt(field.d());
			}
			else if (field.C("HazMatPackagingGroupType"))
			{
				if (field.r()) return ((Package)packages.C(field.t())).KY();
				((Package)packages.C(field.t())).WL(field.d());
			}
			else if (field.C("HazMatPackagingInstructionCode"))
			{
				if (field.r()) return ((Package)packages.C(field.t())).KF();
				((Package)packages.C(field.t())).WV(field.d());
			}
			else if (field.C("HazMatEmergencyPhone"))
			{
				if (field.r()) return ((Package)packages.C(field.t())).Kg();
				((Package)packages.C(field.t())).WU(field.d());
			}
			else if (field.C("HazMatEmergencyContact"))
			{
				if (field.r()) return ((Package)packages.C(field.t())).KC();
				((Package)packages.C(field.t())).WE(field.d());
			}
			else if (field.C("HazMatReportableQuantity"))
			{
				if (field.r()) return ((Package)packages.C(field.t())).KX();
				((Package)packages.C(field.t())).Wg(field.d());
			}
			else if (field.C("HazMatRegulationSet"))
			{
				if (field.r()) return ((Package)packages.C(field.t())).Kw();
				((Package)packages.C(field.t())).WB(field.d());
			}
			else if (field.C("HazMatTransportationMode"))
			{
				if (field.r()) return ((Package)packages.C(field.t())).KU();
				((Package)packages.C(field.t())).Wz(field.d());
			}
			else if (field.C("HazMatCommodityRegulatedLevelCode"))
			{
				if (field.r()) return ((Package)packages.C(field.t())).KJ();
				((Package)packages.C(field.t())).mk(field.d());
			}
			else if (field.C("HazMatTransportCategory"))
			{
				if (field.r()) return ((Package)packages.C(field.t())).KQ();
				((Package)packages.C(field.t())).ma(field.d());
			}
			else if (field.C("HazMatTunnelRestrictionCode"))
			{
				if (field.r()) return ((Package)packages.C(field.t())).KR();
				((Package)packages.C(field.t())).mW(field.d());
			}
			else if (field.C("HazMatChemicalRecordIdentifier"))
			{
				if (field.r()) return ((Package)packages.C(field.t())).KL();
				((Package)packages.C(field.t())).mm(field.d());
			}
			else if (field.C("HazMatPackageIdentifier"))
			{
				if (field.r()) return ((Package)packages.C(field.t())).Kd();
				((Package)packages.C(field.t())).md(field.d());
			}
			else if (field.C("HazMatAllPackedInOneIndicator"))
			{
				if (field.r()) return ((Package)packages.C(field.t())).Ks() ? "True" : "False";
				((Package)packages.C(field.t())).mS(field.h());
			}
			else if (field.C("HazMatOverPackedIndicator"))
			{
				if (field.r()) return ((Package)packages.C(field.t())).KN() ? "True" : "False";
				((Package)packages.C(field.t())).mn(field.h());
			}
			else if (field.C("HazMatQValue"))
			{
				if (field.r()) return ((Package)packages.C(field.t())).KE();
				((Package)packages.C(field.t())).mP(field.d());
			}
			else if (field.C("RecipientAddress3"))
			{
				if (field.r()) return recipientAddress3.k();
				recipientAddress3.V(field.w());
			}
			else if (field.C("SenderAddress3"))
			{
				if (field.r()) return senderAddress3.k();
				senderAddress3.V(field.w());
			}
			else if (field.C("PickupRequestNumber"))
			{
				if (field.r()) return GetPickupRequestNumber();
			}
			else if (field.C("RequestOption"))
			{
				if (field.r()) return "" + requestOption;
				requestOption = field.e();
			}
			else if (field.C("ReturnsFlexibleAccessIndicator"))
			{
				if (field.r()) return returnsFlexibleAccess ? "True" : "False";
				returnsFlexibleAccess = field.h();
			}
			else if (field.C("VerbalConfirmationName"))
			{
				if (field.r()) return verbalConfirmationName.k();
				verbalConfirmationName.V(field.w());
			}
			else if (field.C("VerbalConfirmationPhone"))
			{
				if (field.r()) return verbalConfirmationPhone.k();
				verbalConfirmationPhone.V(field.w());
			}
			else if (field.C("ExchangeForwardCode"))
			{
				// The exchange forward code is returned through IConfigurable.P, not as plain
				// decimal text like the other integer options.
				if (field.r()) return IConfigurable.P(exchangeForwardCode);
				exchangeForwardCode = field.e();
			}
			else if (field.C("PickupRoomNumber"))
			{
				if (field.r()) return pickupRoomNumber.k();
				pickupRoomNumber.V(field.w());
			}
			else if (field.C("PickupFloorNumber"))
			{
				if (field.r()) return pickupFloorNumber.k();
				pickupFloorNumber.V(field.w());
			}
			else if (field.C("LabelSize"))
			{
				if (field.r()) return "" + labelSize;
				labelSize = field.e();
			}
			else if (field.C("ReverseLabelSize"))
			{
				if (field.r()) return "" + reverseLabelSize;
				reverseLabelSize = field.h();
				// Writing ReverseLabelSize returns "" directly, the same result as the shared
				// ending.
				return "";
			}
			else if (field.C("PackageDeclaredValueType"))
			{
				// The package is looked up before the read or write is chosen, so both need a
				// valid index.
				Package package = (Package)packages.C(field.t());
				if (field.r()) return "" + package.N();
				package.U(field.e());
			}
			else if (field.C("USPSEndorsement"))
			{
				if (field.r()) return "" + uspsEndorsement;
				uspsEndorsement = field.e();
			}
			else if (field.C("Machineable"))
			{
				if (field.r()) return machineable ? "True" : "False";
				machineable = field.h();
			}
			else if (field.C("MICostCenter"))
			{
				if (field.r()) return miCostCenter.k();
				miCostCenter.V(field.w());
			}
			else if (field.C("MIPackageID"))
			{
				if (field.r()) return miPackageId.k();
				miPackageId.V(field.w());
			}
			else if (field.C("IrregularIndicator"))
			{
				if (field.r()) return "" + irregularIndicator;
				irregularIndicator = field.e();
			}
			else if (field.C("ShipmentSignatureType"))
			{
				if (field.r()) return "" + shipmentSignatureType;
				shipmentSignatureType = field.e();
			}
			else if (field.C("USPSPICNumber"))
			{
				if (field.r())
				{
					int index = field.t();
					// Read-only access by index: an index outside the PIC list returns "" instead
					// of failing.
					if (index < 0 || index >= uspsPicNumbers.C()) return "";
					return uspsPicNumbers.o(index);
				}
			}
			else if (field.C("ReturnFreightPrices"))
			{
				if (field.r()) return "" + returnFreightPrices;
				returnFreightPrices = field.h();
			}
			else if (field.C("FRSPaymentType"))
			{
				if (field.r()) return "" + frsPaymentType;
				frsPaymentType = field.e();
			}
			else if (field.C("FRSPaymentDescription"))
			{
				if (field.r()) return frsPaymentDescription.k();
				frsPaymentDescription.V(field.w());
			}
			else if (field.C("FRSPaymentAccountNumber"))
			{
				if (field.r()) return frsPaymentAccountNumber.k();
				frsPaymentAccountNumber.V(field.w());
			}
			else if (field.C("FRSPaymentPostalCode"))
			{
				if (field.r()) return frsPaymentPostalCode.k();
				frsPaymentPostalCode.V(field.w());
			}
			else if (field.C("FRSPaymentCountryCode"))
			{
				if (field.r()) return frsPaymentCountryCode.k();
				frsPaymentCountryCode.V(field.w());
			}
			else if (field.C("FRSCommodityCount"))
			{
				if (field.r()) return "" + freightCommodities.r();
				// A count of 0 or less clears the list, a smaller count cuts it with E, and a
				// larger one adds new commodities. For example, going from 2 to 5 adds three.
				int count = field.e();
				if (count <= 0)
				{
					freightCommodities.Clear();
				}
				else if (count < freightCommodities.r())
				{
					freightCommodities.E(count);
				}
				else
				{
					while (count > freightCommodities.r())
					{
						freightCommodities.Add(new Commodity());
					}
				}
			}
			else if (field.C("FRSCommodityFreightClass"))
			{
				int index = field.t();
				// The freight commodity options check the index and return "" for an index outside
				// the list, for both reading and writing.
				if (index < 0 || index >= freightCommodities.r()) return "";
				Commodity commodity = (Commodity)freightCommodities.C(index);
				if (field.r()) return commodity.w();
				commodity.w(field.w());
			}
			else if (field.C("FRSCommodityFreightNMFC"))
			{
				int index = field.t();
				if (index < 0 || index >= freightCommodities.r()) return "";
				Commodity commodity = (Commodity)freightCommodities.C(index);
				if (field.r()) return commodity.q();
				commodity.P(field.w());
			}
			else if (field.C("FRSCommodityFreightNMFCSub"))
			{
				int index = field.t();
				if (index < 0 || index >= freightCommodities.r()) return "";
				Commodity commodity = (Commodity)freightCommodities.C(index);
				if (field.r()) return commodity.F();
				commodity.R(field.w());
			}
			else if (field.C("RequestDeliveryConfirmation"))
			{
				if (field.r()) return requestDeliveryConfirmation ? "True" : "False";
				requestDeliveryConfirmation = field.h();
			}
			else
			{
				// Any option this class does not handle is passed to the base class.
				return base.GetOptionValue(field);
			}
			return "";
		}
	}
}
