/*
 * Builds the XML request sections for a carrier's shipping, pickup, close, delete, document-upload
 * and version-capture web services, and reads the replies back into per-package charges, label
 * files and document files. ShipmentRequest keeps the whole request as fields and contact or
 * address objects, which setters, Reset and GetParameter fill. The protected Write* helpers append
 * sections to an XmlWriter, and most of them are gated on bits of specialServiceFlags or on a
 * package's special-service bits. Public operations build an envelope, call SendRequest, then run
 * ThrowOnFault and ParseNotifications before reading values by path. For shipments,
 * GetProcessReplyPath picks the reply root from useSoap and the pending-shipment flag, and
 * ReadPackageRatings is called once per package index to fill that package's results and save its
 * documents.
 */
using System;
using System.Drawing;
using System.IO;

namespace ShippingRates
{
  /// <summary>
  /// packages, specialServiceFlags, useSoap, shipDate, shipTime, hubId, errors, productVersion and
  /// the Read*, Lookup* and Write* helpers used below are not declared in this class and come from
  /// its base chain.
  /// </summary>
  internal class ShipmentRequest : FedExFreightRequest
  {
    protected internal bool BlockVisibility;

    protected internal bool CodRecipientResidential;

    /// <summary>
    /// Reset turns this on. While it is set, WriteLabelSpecification adds a MaskedData element for
    /// the shipper account number inside CustomerSpecifiedDetail.
    /// </summary>
    protected internal bool MaskAccountNumber;

    /// <summary>
    /// SetClearanceBrokerageType keeps this in 0 through 4. Reset puts it back to 0.
    /// </summary>
    protected internal int ClearanceBrokerageType;

    /// <summary>
    /// SetDropoffType keeps this in 0 through 4. Reset puts it back to 0.
    /// </summary>
    protected internal int DropoffType;

    /// <summary>
    /// WriteLabelSpecification passes this index to LookupHeightText for LabelFormatType. A
    /// non-empty CustomContent requires it to be 0, or an EngineException 528 is thrown.
    /// </summary>
    private int labelFormatType;

    /// <summary>
    /// Selects the label image kind. Values 2, 3 and 4 force a stock name starting with STOCK_ and
    /// emit DocTabContent. Values 0 and 1 force a stock name starting with PAPER_. SetBrokerageId
    /// and GetBrokerageId read and write this field.
    /// </summary>
    private int labelImageType;

    private int labelOrientation;

    /// <summary>
    /// WriteLabelSpecification can overwrite this, to 2 or to 0, when the stock name does not fit
    /// the image type. A value set before a label is written may therefore differ afterwards.
    /// </summary>
    private int labelStockType;

    /// <summary>
    /// SetRateType keeps this in 0 through 2, and the RateType parameter goes through that check.
    /// </summary>
    protected internal int RateType;

    /// <summary>
    /// WriteShippingDocuments reads this as a bit set: 1 certificate of origin, 2 commercial
    /// invoice, 4 NAFTA certificate of origin, 64 freight address label. Other bits are ignored.
    /// </summary>
    protected internal int ShippingDocumentTypes;

    /// <summary>
    /// Index for GetDocumentStockType. The constructor and Reset both set 7, which maps to
    /// PAPER_LETTER.
    /// </summary>
    private int shippingDocumentStockType;

    private int shippingDocumentImageType;

    /// <summary>
    /// WriteEtdDetail reads this as a bit set with the values 1, 2, 4, 128 and 1024.
    /// SetShippingDocumentTypes and GetShippingDocumentTypes read and write this field.
    /// </summary>
    protected internal int EtdDocumentTypes;

    protected internal int ShippersLoadAndCount;

    /// <summary>
    /// Used for CollectionType only on the shipment-level COD path of WriteCodDetail. The
    /// package-level path takes the package's own COD type.
    /// </summary>
    protected internal int CodCollectionType;

    /// <summary>
    /// Compared against raw codes in several places. 15, 16 and 29 send COD through the
    /// package-level path, 15 omits dangerous-goods Accessibility, 29 keeps dangerous goods only
    /// for ORM-D packages, and 23 or 24 adds ExpressFreightDetail.
    /// </summary>
    protected internal int ServiceType;

    protected internal int ExportComplianceType;

    /// <summary>
    /// Reset sets 1. Pickup requests map it to text with LookupServiceType, and the hub close
    /// writes FDXG as pickup carrier only when it is 2. RequestPickupAvailability overwrites it
    /// from the reply's carrier option.
    /// </summary>
    protected internal int CarrierCode;

    protected internal int FedExPackageLocationType;

    protected internal int CountryRelationshipType;

    /// <summary>
    /// The constructor and Reset set 1. WriteShippingDocuments writes it as Copies for the freight
    /// address label.
    /// </summary>
    protected internal int AddressLabelCopies;

    /// <summary>
    /// Index for GetStartingPosition. Values outside 0 through 3 produce BOTTOM_LEFT.
    /// </summary>
    protected internal int AddressLabelStartingPosition;

    /// <summary>
    /// When true, SaveShipmentDocuments keeps each document part as base64 text in
    /// ShippingDocumentData, with a matching name in ShippingDocumentNames, and writes no files.
    /// </summary>
    protected internal bool StoreShippingDocumentsData;

    protected internal bool PackingListEnclosed;

    protected internal bool IncludeDocuments;

    /// <summary>
    /// When true, WriteTransactionDetail leaves out the PickupLocation block and only sends
    /// UseAccountAddress true.
    /// </summary>
    protected internal bool UseAccountAddress;

    /// <summary>
    /// Turns on per-package rate detail collection in ReadPackageRatings. EnsurePackageRateDetails
    /// must size PackageRateDetails before that method indexes it by package.
    /// </summary>
    protected internal bool IncludeAllRates;

    protected internal TextBuffer SenderTinType = new TextBuffer();

    protected internal TextBuffer SenderTinNumber = new TextBuffer();

    protected internal TextBuffer RecipientTinType = new TextBuffer();

    protected internal TextBuffer RecipientTinNumber = new TextBuffer();

    /// <summary>
    /// Major API version as text; the constructor sets 15 and Reset leaves it alone.
    /// GetApiNamespace appends it to the ship namespace, and WriteEventNotifications parses it,
    /// choosing the EventNotifications layout at 19 or more.
    /// </summary>
    protected internal TextBuffer ApiVersion = new TextBuffer();

    /// <summary>
    /// When this is empty, requests write a fixed fallback id instead, and that fallback text
    /// differs per operation.
    /// </summary>
    public TextBuffer CustomerTransactionId = new TextBuffer();

    /// <summary>
    /// Scratch buffer that both ReadPackageRatings and GetShipmentRating clear and refill, so it
    /// holds whichever aggregate was read last.
    /// </summary>
    public TextBuffer ShipmentRatingAggregate = new TextBuffer();

    protected internal TextBuffer BookingNumber = new TextBuffer();

    /// <summary>
    /// The four close*Data buffers hold base64-decoded close output. Each setter decodes in place,
    /// and the close and reprint operations write one of them to CloseReport's description path,
    /// chosen by CloseReport's quantity.
    /// </summary>
    private TextBuffer closeReportData = new TextBuffer();

    private TextBuffer codTrackingNumber = new TextBuffer();

    /// <summary>
    /// Holds the decoded COD return label set by SetCodLabel. ProcessCodReturnLabel writes it to
    /// CodLabelFile, and GetPickupLocation returns its text.
    /// </summary>
    protected internal TextBuffer DispatchDate = new TextBuffer();

    /// <summary>
    /// Output path for the COD return label on the non-package path of ProcessCodReturnLabel.
    /// </summary>
    protected internal TextBuffer CodLabelFile = new TextBuffer();

    /// <summary>
    /// COD recipient fields. If both name and company are empty when WriteCodDetail runs, all of
    /// them are copied from Sender and SenderAddress, and the copies stay until Reset clears them.
    /// </summary>
    protected internal TextBuffer CodRecipientAddress1 = new TextBuffer();

    protected internal TextBuffer CodRecipientAddress2 = new TextBuffer();

    protected internal TextBuffer CodRecipientCity = new TextBuffer();

    protected internal TextBuffer CodRecipientCompany = new TextBuffer();

    protected internal TextBuffer CodRecipientCountryCode = new TextBuffer();

    protected internal TextBuffer CodRecipientName = new TextBuffer();

    protected internal TextBuffer CodRecipientPhone = new TextBuffer();

    protected internal TextBuffer CodRecipientState = new TextBuffer();

    protected internal TextBuffer CodRecipientZipCode = new TextBuffer();

    /// <summary>
    /// Shipment-level COD amount text. A CodCollectionAmount block is written only when it is
    /// non-empty and ParseAmount with 2 gives a non-zero value.
    /// </summary>
    protected internal TextBuffer CodAmount = new TextBuffer();

    /// <summary>
    /// Refreshed from the reply on every GetDeliveryDay call; it keeps no value between calls that
    /// the caller can rely on.
    /// </summary>
    private TextBuffer deliveryDay = new TextBuffer();

    private TextBuffer deliveryDate = new TextBuffer();

    protected internal TextBuffer DeliveryInstructions = new TextBuffer();

    private TextBuffer closeDocumentData = new TextBuffer();

    /// <summary>
    /// Phone number written in HoldAtLocationDetail. GetHoldAtLocationPhone and
    /// SetHoldAtLocationPhone read and write it.
    /// </summary>
    protected internal TextBuffer PickupPhoneNumber = new TextBuffer();

    protected internal TextBuffer DeclaredValue = new TextBuffer();

    protected internal TextBuffer EntryNumber = new TextBuffer();

    protected internal TextBuffer ForeignTradeZoneCode = new TextBuffer();

    protected internal TextBuffer LicenseNumber = new TextBuffer();

    protected internal TextBuffer LicenseExpirationDate = new TextBuffer();

    /// <summary>
    /// Stored as decimal text. SetLoadAndCount rewrites it and GetLoadAndCount parses it for
    /// ExpressFreightDetail. Reset sets 1. The LoadAndCount parameter stores raw text without
    /// parsing.
    /// </summary>
    protected internal TextBuffer LoadAndCount = new TextBuffer();

    private TextBuffer closeManifestData = new TextBuffer();

    private TextBuffer masterFormId = new TextBuffer();

    private TextBuffer masterTrackingIdType = new TextBuffer();

    /// <summary>
    /// ReadPackageRatings fills this from the reply only while it is empty, so in a multi-package
    /// run the first package's value stays. DeleteShipment overwrites it with its argument.
    /// </summary>
    private TextBuffer masterTrackingNumber = new TextBuffer();

    private TextBuffer closeSummaryData = new TextBuffer();

    protected internal TextBuffer ReturnRma = new TextBuffer();

    protected internal TextBuffer ReturnReason = new TextBuffer();

    /// <summary>
    /// Comma-separated TYPE=NUMBER pairs that ReadPackageRatings appends for every package while
    /// hubId is set. Only Reset clears it, so repeated calls keep adding.
    /// </summary>
    protected internal TextBuffer SmartPostTrackingNumbers = new TextBuffer();

    protected internal TextBuffer CustomsValueAmount = new TextBuffer();

    /// <summary>
    /// Set by SetPaymentDetail and sent as TrackingNumber by DeleteShipmentByTracking.
    /// </summary>
    private TextBuffer deleteTrackingNumber = new TextBuffer();

    private TextBuffer transitTime = new TextBuffer();

    protected internal TextBuffer OriginLocationId = new TextBuffer();

    protected internal TextBuffer VendorProductPlatform = new TextBuffer();

    protected internal TextBuffer DocTabContent = new TextBuffer();

    protected internal TextBuffer CustomContent = new TextBuffer();

    protected internal TextBuffer MerchantPhoneNumber = new TextBuffer();

    protected internal TextBuffer EmailLabelExpirationDate = new TextBuffer();

    /// <summary>
    /// Shared scratch for GetPathFor and GetApiNamespace. Each call to either method overwrites
    /// what the other built.
    /// </summary>
    private TextBuffer pathBuffer = new TextBuffer();

    /// <summary>
    /// Template path for shipment documents. SaveShipmentDocuments splits off the extension and
    /// inserts _TYPE, plus the part sequence, before it.
    /// </summary>
    private TextBuffer shippingDocumentFile = new TextBuffer();

    /// <summary>
    /// Base path for package documents. An empty value makes SavePackageDocuments return at once.
    /// </summary>
    private TextBuffer packageDocumentFile = new TextBuffer();

    protected internal TextBuffer InvoiceSpecialInstructions = new TextBuffer();

    protected internal TextBuffer PackageType = new TextBuffer();

    protected internal TextBuffer B13AFiling = new TextBuffer();

    protected internal TextBuffer ExportCompliance = new TextBuffer();

    protected internal TextBuffer PermitNumber = new TextBuffer();

    protected internal TextBuffer RegulatoryControlType = new TextBuffer();

    protected internal TextBuffer AccessTime = new TextBuffer();

    protected internal TextBuffer CompanyCloseTime = new TextBuffer();

    protected internal TextBuffer CutoffTime = new TextBuffer();

    protected internal TextBuffer PickupLocationId = new TextBuffer();

    protected internal TextBuffer Remarks = new TextBuffer();

    /// <summary>
    /// Index-aligned with ShippingDocumentData, so entry i names the image at entry i.
    /// SaveShipmentDocuments clears both lists at the start of each run while storing is on.
    /// </summary>
    protected internal DelimitedParts ShippingDocumentNames = new DelimitedParts();

    protected internal DelimitedParts ShippingDocumentData = new DelimitedParts();

    /// <summary>
    /// The DangerousGoods* lists are indexed by package position. WriteDangerousGoods reads the
    /// slot at the package index being written, and GetParameter resizes them or sets single slots.
    /// </summary>
    protected internal DelimitedParts DangerousGoodsOfferors = new DelimitedParts();

    protected internal DelimitedParts DangerousGoodsPackagingAggregates = new DelimitedParts();

    protected internal DelimitedParts DangerousGoodsContainersAggregates = new DelimitedParts();

    protected internal DelimitedParts DangerousGoodsSignatories = new DelimitedParts();

    protected internal DelimitedParts DangerousGoodsAdditionalHandlings = new DelimitedParts();

    protected internal DelimitedParts DangerousGoodsRadioactivityDetails = new DelimitedParts();

    protected internal DelimitedParts DangerousGoodsIsrContacts = new DelimitedParts();

    /// <summary>
    /// One list net charge per package, or N/A when none was found. ReadPackageRatings resizes it
    /// to the package count and fills the slot for the package it reads.
    /// </summary>
    protected internal DelimitedParts ShipmentRatingTotals = new DelimitedParts();

    protected internal ContactInfo Shipper = new ContactInfo();

    protected internal AddressData ShipperAddress = new AddressData();

    /// <summary>
    /// A CustomsItem used as close settings. GetSku is the close or report date, GetUnit the close
    /// time, GetQuantity the report kind 0 through 4, GetDescription the output file, and
    /// GetCountryCode the reprint tracking number.
    /// </summary>
    protected internal CustomsItem CloseReport = new CustomsItem();

    protected internal AddressData RecipientAddress = new AddressData();

    protected internal ContactInfo Recipient = new ContactInfo();

    protected internal ContactInfo Sender = new ContactInfo();

    protected internal AddressData SenderAddress = new AddressData();

    protected internal ContactInfo ShipperAddressContact = new ContactInfo();

    protected internal AddressData CodRecipientAddress = new AddressData();

    /// <summary>
    /// Exposed through GetPayorData and SetPayorData, and through GetParameter's PayorPhone. Reset
    /// calls its own Reset.
    /// </summary>
    protected internal PayorData PayorPhone = new PayorData();

    protected internal ContactInfo Payor = new ContactInfo();

    protected internal AddressData PayorAddress = new AddressData();

    protected internal ContactInfo LabelOriginContact = new ContactInfo();

    protected internal AddressData LabelOriginAddress = new AddressData();

    /// <summary>
    /// Besides the customs amount, this carries CIPONumber through GetHsCode/SetHsCode and
    /// CIReferenceNumber through GetNote/SetNote.
    /// </summary>
    protected internal PriceEntry CustomsValue = new PriceEntry();

    protected internal FreightGuaranteeInfo FreightGuarantee = new FreightGuaranteeInfo();

    protected internal NaftaCertificateInfo NaftaCertificate = new NaftaCertificateInfo();

    protected internal ItemList ShippingDocuments = new ItemList();

    protected internal ItemList Notifications = new ItemList();

    /// <summary>
    /// Holds one PackageRateDetail per package when IncludeAllRates is on. EnsurePackageRateDetails
    /// grows or truncates it to the package count.
    /// </summary>
    protected internal ItemList PackageRateDetails = new ItemList();

    /// <summary>
    /// Sets the same document and label-copy defaults that Reset sets, plus the API version 15,
    /// which Reset leaves unchanged.
    /// </summary>
    public ShipmentRequest(object owner, object settings)
      : base(owner, settings)
    {
      AddressLabelCopies = 1;

      shippingDocumentStockType = 7;

      shippingDocumentImageType = 0;

      StoreShippingDocumentsData = false;

      ApiVersion.Set("15");
    }

    /// <summary>
    /// Maps a short reference code to the CustomerReferenceType value, comparing with CompareText
    /// against each known code in turn. For example IN gives INVOICE_NUMBER and PO gives
    /// P_O_NUMBER.
    /// </summary>
    public string GetReferenceTypeName(string code)
    {
      TextBuffer buffer = new TextBuffer();

      buffer.Set(code);

      if (CompareText(buffer.Get(), "BL") == 0)
      {
        return "BILL_OF_LADING";
      }

      if (CompareText(buffer.Get(), "CR") == 0)
      {
        return "CUSTOMER_REFERENCE";
      }

      if (CompareText(buffer.Get(), "DN") == 0)
      {
        return "DEPARTMENT_NUMBER";
      }

      if (CompareText(buffer.Get(), "EPC") == 0)
      {
        return "ELECTRONIC_PRODUCT_CODE";
      }

      if (CompareText(buffer.Get(), "IR") == 0)
      {
        return "INTRACOUNTRY_REGULATORY_REFERENCE";
      }

      if (CompareText(buffer.Get(), "IN") == 0)
      {
        return "INVOICE_NUMBER";
      }

      if (CompareText(buffer.Get(), "PO") == 0)
      {
        return "P_O_NUMBER";
      }

      if (CompareText(buffer.Get(), "RMA") == 0)
      {
        return "RMA_ASSOCIATION";
      }

      if (CompareText(buffer.Get(), "SI") == 0)
      {
        return "SHIPMENT_INTEGRITY";
      }

      if (CompareText(buffer.Get(), "SN") == 0)
      {
        return "STORE_NUMBER";
      }

      // An unknown code gives an empty string, which WriteCustomerReferences then writes as the
      // reference type.
      return "";
    }

    /// <summary>
    /// 0, 1 and 2 map to the three names below. Any other value falls back to the name used for 0.
    /// </summary>
    private string GetTrackingIdType(int type)
    {
      switch (type)
      {
        case 0:
          return "EXPRESS";

        case 1:
          return "GROUND";

        case 2:
          return "USPS";

        default:
          return "EXPRESS";
      }
    }

    /// <summary>
    /// Codes 1 through 13 map to stock names. 0 and every out-of-range value give PAPER_LETTER, the
    /// same as 7.
    /// </summary>
    private string GetDocumentStockType(int type)
    {
      switch (type)
      {
        case 1:
          return "OP_900_LG";

        case 2:
          return "OP_900_LG_B";

        case 3:
          return "OP_900_LL";

        case 4:
          return "OP_900_LL_B";

        case 5:
          return "OP_950";

        case 6:
          return "PAPER_4X6";

        case 7:
          return "PAPER_LETTER";

        case 8:
          return "STOCK_4X6";

        case 9:
          return "STOCK_4X6.75_LEADING_DOC_TAB";

        case 10:
          return "STOCK_4X6.75_TRAILING_DOC_TAB";

        case 11:
          return "STOCK_4X8";

        case 12:
          return "STOCK_4X9_LEADING_DOC_TAB";

        case 13:
          return "STOCK_4X9_TRAILING_DOC_TAB";

        default:
          return "PAPER_LETTER";
      }
    }

    /// <summary>
    /// 0 through 3 map to the four corners. Any other value gives BOTTOM_LEFT, the same as 0.
    /// </summary>
    private string GetStartingPosition(int position)
    {
      switch (position)
      {
        case 0:
          return "BOTTOM_LEFT";

        case 1:
          return "BOTTOM_RIGHT";

        case 2:
          return "TOP_LEFT";

        case 3:
          return "TOP_RIGHT";

        default:
          return "BOTTOM_LEFT";
      }
    }

    public ItemList GetNotificationText()
    {
      return packages;
    }

    public ItemList GetAccountNumber()
    {
      return Notifications;
    }

    public ItemList GetDutiesPayment()
    {
      return ShippingDocuments;
    }

    public ContactInfo GetWeightUnit()
    {
      return Shipper;
    }

    public virtual void SetShipper(ContactInfo value)
    {
      Shipper = value;
    }

    public AddressData GetShipperAddress()
    {
      return ShipperAddress;
    }

    public virtual void SetShipperAddress(AddressData value)
    {
      ShipperAddress = value;
    }

    public ContactInfo GetServerUrl()
    {
      return ShipperAddressContact;
    }

    public virtual void SetShipperAddressContact(ContactInfo value)
    {
      ShipperAddressContact = value;
    }

    public ContactInfo GetCurrency()
    {
      return Sender;
    }

    public virtual void SetSender(ContactInfo value)
    {
      Sender = value;
    }

    public ContactInfo GetProductId()
    {
      return Payor;
    }

    public virtual void SetSubmitter(ContactInfo value)
    {
      Payor = value;
    }

    public ContactInfo GetLabelOriginContact()
    {
      return LabelOriginContact;
    }

    public virtual void SetLabelOriginContact(ContactInfo value)
    {
      LabelOriginContact = value;
    }

    public AddressData GetConnectionKey()
    {
      return CodRecipientAddress;
    }

    public virtual void SetCodRecipientAddress(AddressData value)
    {
      CodRecipientAddress = value;
    }

    public AddressData IsCertified()
    {
      return SenderAddress;
    }

    public virtual void SetSenderAddress(AddressData value)
    {
      SenderAddress = value;
    }

    public AddressData ProcessAllPackages()
    {
      return PayorAddress;
    }

    public virtual void SetPayorAddress(AddressData value)
    {
      PayorAddress = value;
    }

    public AddressData GetProductVersion()
    {
      return LabelOriginAddress;
    }

    public virtual void SetLabelOriginAddress(AddressData value)
    {
      LabelOriginAddress = value;
    }

    public PayorData GetPayorData()
    {
      return PayorPhone;
    }

    public virtual void SetPayorData(PayorData value)
    {
      PayorPhone = value;
    }

    public AddressData GetRecipientAddress()
    {
      return RecipientAddress;
    }

    public virtual void SetRecipientAddress(AddressData value)
    {
      RecipientAddress = value;
    }

    public ContactInfo GetRecipientContact()
    {
      return Recipient;
    }

    /// <summary>
    /// Replaces the contact object itself, so the Recipient* getters and setters below act on the
    /// new instance afterwards.
    /// </summary>
    public virtual void SetRecipient(ContactInfo value)
    {
      Recipient = value;
    }

    public CustomsItem GetCloseReport()
    {
      return CloseReport;
    }

    public virtual void SetCloseReport(CustomsItem value)
    {
      CloseReport = value;
    }

    public PriceEntry GetCustomsValue()
    {
      return CustomsValue;
    }

    public virtual void SetShipmentInfo(PriceEntry value)
    {
      CustomsValue = value;
    }

    public FreightGuaranteeInfo GetFreightGuarantee()
    {
      return FreightGuarantee;
    }

    public virtual void SetFreightGuarantee(FreightGuaranteeInfo value)
    {
      FreightGuarantee = value;
    }

    public string GetPackageType()
    {
      return PackageType.Get();
    }

    public string GetB13AFiling()
    {
      return B13AFiling.Get();
    }

    public string GetCustomerTransactionId()
    {
      return CustomerTransactionId.Get();
    }

    public bool GetBlockVisibility()
    {
      return BlockVisibility;
    }

    public string GetBookingNumber()
    {
      return BookingNumber.Get();
    }

    public int GetClearanceBrokerageType()
    {
      return ClearanceBrokerageType;
    }

    public int GetCarrierCode()
    {
      return CarrierCode;
    }

    public string GetPickupLocation()
    {
      return DispatchDate.Get();
    }

    public string GetCompanyCloseTime()
    {
      return CodLabelFile.Get();
    }

    public string GetExportCompliance()
    {
      return CompanyCloseTime.Get();
    }

    public bool GetIncludeDocuments()
    {
      return IncludeDocuments;
    }

    public string GetDeliveryInstructions()
    {
      return DeliveryInstructions.Get();
    }

    public int GetDropoffType()
    {
      return DropoffType;
    }

    public string GetRemarks()
    {
      return ExportCompliance.Get();
    }

    public string GetRecipientAddressText()
    {
      return RecipientAddress.GetStreet1();
    }

    public string GetRecipientAddress2()
    {
      return RecipientAddress.GetStreet2();
    }

    public int GetRecipientAddressType()
    {
      return RecipientAddress.GetAddressType();
    }

    public string GetRecipientCity()
    {
      return RecipientAddress.GetCity();
    }

    public string GetRecipientCountryCode()
    {
      return RecipientAddress.GetCountryCode();
    }

    public string GetHoldAtLocationPhone()
    {
      return PickupPhoneNumber.Get();
    }

    public string GetRecipientState()
    {
      return RecipientAddress.GetState();
    }

    public string GetRecipientZipCode()
    {
      return RecipientAddress.GetZipCode();
    }

    public string GetRecipientCompany()
    {
      return Recipient.GetCompany();
    }

    public string GetRecipientEmail()
    {
      return Recipient.GetEmail();
    }

    public string GetRecipientFax()
    {
      return Recipient.GetFax();
    }

    public string GetRecipientFirstName()
    {
      return Recipient.GetFirstName();
    }

    public string GetRecipientLastName()
    {
      return Recipient.GetLastName();
    }

    public string GetRecipientPhone()
    {
      return Recipient.GetPhone();
    }

    public string GetRecipientMiddleInitial()
    {
      return Recipient.GetMiddleInitial();
    }

    public byte[] GetCloseDocumentBytes()
    {
      return closeDocumentData.GetBytes();
    }

    public string GetDeclaredValue()
    {
      return DeclaredValue.Get();
    }

    public int GetExportComplianceType()
    {
      return ExportComplianceType;
    }

    public string GetEntryNumber()
    {
      return EntryNumber.Get();
    }

    public string GetForeignTradeZoneCode()
    {
      return ForeignTradeZoneCode.Get();
    }

    public string GetLicenseExpirationDate()
    {
      return LicenseExpirationDate.Get();
    }

    public int GetBrokerageId()
    {
      return labelImageType;
    }

    public int GetLoadAndCount()
    {
      return LoadAndCount.ToInt();
    }

    public string GetPickupLocationId()
    {
      return PickupLocationId.Get();
    }

    public byte[] GetPackageDocumentBytes()
    {
      return closeManifestData.GetBytes();
    }

    public byte[] GetShippingDocumentBytes()
    {
      return closeSummaryData.GetBytes();
    }

    public int GetFedExPackageLocationType()
    {
      return FedExPackageLocationType;
    }

    public string GetPermitNumber()
    {
      return PermitNumber.Get();
    }

    public int GetRateType()
    {
      return RateType;
    }

    public string GetRegulatoryControlType()
    {
      return RegulatoryControlType.Get();
    }

    public string GetReturnRma()
    {
      return ReturnRma.Get();
    }

    public string GetReturnReason()
    {
      return ReturnReason.Get();
    }

    public string GetEmailLabelExpirationDate()
    {
      return EmailLabelExpirationDate.Get();
    }

    public string GetMerchantPhoneNumber()
    {
      return MerchantPhoneNumber.Get();
    }

    public string GetSenderTinType()
    {
      return SenderTinType.Get();
    }

    public string GetSenderTinNumber()
    {
      return SenderTinNumber.Get();
    }

    public int GetServiceType()
    {
      return ServiceType;
    }

    public string GetCustomsValueAmount()
    {
      return CustomsValueAmount.Get();
    }

    public int GetShippingDocumentTypes()
    {
      return EtdDocumentTypes;
    }

    public string GetCspOriginLocationId()
    {
      return OriginLocationId.Get();
    }

    public string GetCspProductPlatform()
    {
      return VendorProductPlatform.Get();
    }

    public string GetDocTabContent()
    {
      return DocTabContent.Get();
    }

    public string GetCustomContent()
    {
      return CustomContent.Get();
    }

    public void SetPackageType(string value)
    {
      PackageType.Set(value);
    }

    public void SetB13AFiling(string value)
    {
      B13AFiling.Set(value);
    }

    public void SetBookingNumber(string value)
    {
      BookingNumber.Set(value);
    }

    /// <summary>
    /// Accepts 0 through 4. Any other value throws EngineException 528 and leaves the field as it
    /// was.
    /// </summary>
    public void SetClearanceBrokerageType(int value)
    {
      if ((value < 0) || (value >= 5))
      {
        throw new EngineException(528, "Clearance Brokerage type is invalid.");
      }
      ClearanceBrokerageType = value;
    }

    public void SetCarrierCode(int value)
    {
      CarrierCode = value;
    }

    public void SetCustomerTransactionId(string value)
    {
      CustomerTransactionId.Set(value);
    }

    public void SetCodLabelFile(string value)
    {
      CodLabelFile.Set(value);
    }

    /// <summary>
    /// The buffer is base64-decoded in place, so it ends up holding raw label bytes, not the text
    /// passed in. ProcessCodReturnLabel writes those bytes to CodLabelFile.
    /// </summary>
    public void SetCodLabel(string value)
    {
      DispatchDate.Set(value);

      DispatchDate.DecodeBase64();
    }

    /// <summary>
    /// Decodes in place like the other close setters. Reset passes an empty string to clear it.
    /// </summary>
    public void SetCloseReportData(string value)
    {
      closeReportData.Set(value);

      closeReportData.DecodeBase64();
    }

    public void SetCodTrackingNumber(string value)
    {
      codTrackingNumber.Set(value);
    }

    public void SetCompanyCloseTime(string value)
    {
      CompanyCloseTime.Set(value);
    }

    public void SetDeliveryInstructions(string value)
    {
      DeliveryInstructions.Set(value);
    }

    /// <summary>
    /// Accepts 0 through 4. Other values throw EngineException 528 and the stored type stays
    /// unchanged.
    /// </summary>
    public void SetDropoffType(int value)
    {
      if ((value < 0) || (value >= 5))
      {
        throw new EngineException(528, "Dropoff type is invalid.");
      }
      DropoffType = value;
    }

    public void SetExportCompliance(string value)
    {
      ExportCompliance.Set(value);
    }

    public void SetRecipientAddress1(string value)
    {
      RecipientAddress.SetStreet1(value);
    }

    public void SetRecipientAddress2(string value)
    {
      RecipientAddress.SetStreet2(value);
    }

    public void SetRecipientAddressType(int value)
    {
      RecipientAddress.SetAddressType(value);
    }

    public void SetRecipientCity(string value)
    {
      RecipientAddress.SetCity(value);
    }

    public void SetRecipientCountryCode(string value)
    {
      RecipientAddress.SetCountryCode(value);
    }

    public void SetHoldAtLocationPhone(string value)
    {
      PickupPhoneNumber.Set(value);
    }

    public void SetRecipientState(string value)
    {
      RecipientAddress.SetState(value);
    }

    public void SetRecipientZipCode(string value)
    {
      RecipientAddress.SetZipCode(value);
    }

    public void SetRecipientCompany(string value)
    {
      Recipient.SetCompany(value);
    }

    public void SetRecipientPhone(string value)
    {
      Recipient.SetPhone(value);
    }

    public void SetRecipientLastName(string value)
    {
      Recipient.SetLastName(value);
    }

    public void SetRecipientFirstName(string value)
    {
      Recipient.SetFirstName(value);
    }

    public void SetRecipientName(string value)
    {
      Recipient.SetName(value);
    }

    public void SetRecipientMiddleInitial(string value)
    {
      Recipient.SetMiddleInitial(value);
    }

    public void SetRecipientFax(string value)
    {
      Recipient.SetFax(value);
    }

    public void SetCloseDocumentData(string value)
    {
      closeDocumentData.Set(value);

      closeDocumentData.DecodeBase64();
    }

    public void SetDeclaredValue(string value)
    {
      DeclaredValue.Set(value);
    }

    public void SetExportComplianceType(int value)
    {
      ExportComplianceType = value;
    }

    public void SetEntryNumber(string value)
    {
      EntryNumber.Set(value);
    }

    public void SetForeignTradeZoneCode(string value)
    {
      ForeignTradeZoneCode.Set(value);
    }

    public void SetLicenseExpirationDate(string value)
    {
      LicenseExpirationDate.Set(value);
    }

    public void SetBrokerageId(int value)
    {
      labelImageType = value;
    }

    /// <summary>
    /// Clear runs before AppendInt so the number replaces the old text. Without it, setting 3 after
    /// 1 would leave 13.
    /// </summary>
    public void SetLoadAndCount(int value)
    {
      LoadAndCount.Clear();

      LoadAndCount.AppendInt(value);
    }

    public void SetPickupLocationId(string value)
    {
      PickupLocationId.Set(value);
    }

    public void SetCloseManifestData(string value)
    {
      closeManifestData.Set(value);

      closeManifestData.DecodeBase64();
    }

    public void SetMasterFormId(string value)
    {
      masterFormId.Set(value);
    }

    public void SetMasterTrackingNumber(string value)
    {
      masterTrackingNumber.Set(value);
    }

    public void SetMasterTrackingIdType(string value)
    {
      masterTrackingIdType.Set(value);
    }

    public void SetCloseSummaryData(string value)
    {
      closeSummaryData.Set(value);

      closeSummaryData.DecodeBase64();
    }

    /// <summary>
    /// Accepts 0 through 3. Other values throw EngineException 528 before the field is touched.
    /// </summary>
    public void SetFedExPackageLocationType(int value)
    {
      if ((value < 0) || (value >= 4))
      {
        throw new EngineException(528, "FedEx package location type is invalid.");
      }
      FedExPackageLocationType = value;
    }

    public void SetPermitNumber(string value)
    {
      PermitNumber.Set(value);
    }

    /// <summary>
    /// Accepts 0 through 2, and the RateType parameter goes through this check. Other values throw
    /// EngineException 528.
    /// </summary>
    public void SetRateType(int value)
    {
      if ((value < 0) || (value >= 3))
      {
        throw new EngineException(528, "Rate Type is invalid.");
      }
      RateType = value;
    }

    public void SetRegulatoryControlType(string value)
    {
      RegulatoryControlType.Set(value);
    }

    public void SetEmailLabelExpirationDate(string value)
    {
      EmailLabelExpirationDate.Set(value);
    }

    public void SetSenderTinType(string value)
    {
      SenderTinType.Set(value);
    }

    public void SetSenderTinNumber(string value)
    {
      SenderTinNumber.Set(value);
    }

    /// <summary>
    /// Stores the number that DeleteShipmentByTracking then sends as TrackingNumber.
    /// </summary>
    public void SetPaymentDetail(string value)
    {
      deleteTrackingNumber.Set(value);
    }

    public void SetCspOriginLocationId(string value)
    {
      OriginLocationId.Set(value);
    }

    public void SetCspProductPlatform(string value)
    {
      VendorProductPlatform.Set(value);
    }

    public void SetDocTabContent(string value)
    {
      DocTabContent.Set(value);
    }

    public void SetCustomContent(string value)
    {
      CustomContent.Set(value);
    }

    public void SetShippingDocumentTypes(int value)
    {
      EtdDocumentTypes = value;
    }

    public void SetCustomsValueAmount(string value)
    {
      CustomsValueAmount.Set(value);
    }

    protected internal void WriteContact(XmlWriter writer, ContactInfo contact)
    {
      WriteContactSpecified(writer, contact, "Contact");
    }

    /// <summary>
    /// Writes name, company, phone and email inside elementName. WriteContact uses Contact, and the
    /// NAFTA detail uses SignatureContact.
    /// </summary>
    protected internal void WriteContactSpecified(XmlWriter writer, ContactInfo contact, string elementName)
    {
      writer.StartElement(elementName);

      writer.WriteElement("PersonName", contact.GetName());

      writer.WriteElement("CompanyName", contact.GetCompany());

      writer.WriteElement("PhoneNumber", contact.GetPhone());

      writer.WriteElement("EMailAddress", contact.GetEmail());

      writer.EndElement(elementName);
    }

    /// <summary>
    /// Writes COD detail either for one package or for the whole shipment. The package path needs
    /// index 0 or more, service type 15, 16 or 29, and package bit 32. The shipment path needs
    /// index below 0, another service type and the COD flag. Both paths leave CodDetail open, and
    /// the recipient block at the end closes it.
    /// </summary>
    protected internal void WriteCodDetail(XmlWriter writer, int index)
    {
      bool hasPackage = index >= 0;

      // These three service types pick the package-level COD path. With any other type, a package
      // index makes the method return without writing.
      bool isExpress = (ServiceType == 15) || (ServiceType == 16) || (ServiceType == 29);

      bool packageCod = false;

      if (hasPackage && isExpress)
      {
        Package package;

        package = (Package)packages.GetItem(index);

        // Bit 32 of the package's special services is its COD bit, the same bit
        // WritePackageLineItem checks before calling here.
        packageCod = (package.GetSpecialServices() & 32) != 0;

        if (packageCod == true)
        {
          writer.WriteRaw("<SpecialServiceTypes>COD</SpecialServiceTypes>\r\n");

          writer.WriteRaw("<CodDetail>\r\n");

          // A missing amount or one that ParseAmount with 2 reads as zero, such as 0.00, leaves
          // out the whole CodCollectionAmount block.
          if ((GetLength(package.GetCodAmount()) > 0) && (ParseAmount(package.GetCodAmount(), 2) != 0))
          {
            writer.WriteRaw("<CodCollectionAmount>\r\n");

            writer.WriteElement("Currency", base.GetCurrency());

            writer.WriteValue("Amount", package.GetCodAmount(), true);

            writer.WriteRaw("</CodCollectionAmount>\r\n");
          }

          writer.WriteElement("CollectionType", LookupPackagingType(package.GetCodType()));
        }
      }
      else
      {
        // Reached whenever the package path does not apply. Example: index 0 on service type 1
        // returns here, and so does index -1 when the shipment COD flag is clear.
        if ((hasPackage == true) || (isExpress == true) || ((specialServiceFlags & RequestBase.Cod) == 0))
        {
          return;
        }

        writer.WriteRaw("<SpecialServiceTypes>COD</SpecialServiceTypes>\r\n");

        writer.WriteRaw("<CodDetail>\r\n");

        if ((GetLength(CodAmount.Get()) > 0) && (ParseAmount(CodAmount.Get(), 2) != 0))
        {
          writer.WriteRaw("<CodCollectionAmount>\r\n");

          writer.WriteElement("Currency", base.GetCurrency());

          writer.WriteElement("Amount", CodAmount.Get());

          writer.WriteRaw("</CodCollectionAmount>\r\n");
        }

        writer.WriteElement("CollectionType", LookupPackagingType(CodCollectionType));
      }

      // Both opening branches reach here with CodDetail open. packageCod covers the package path
      // and the COD flag covers the shipment path, so the recipient block and the closing tag
      // follow.
      if (((specialServiceFlags & RequestBase.Cod) != 0) || (packageCod == true))
      {
        writer.WriteRaw("<CodRecipient>\r\n<Contact>\r\n");

        // The recipient is copied from the sender only when both name and company are empty. The
        // copied values are written back into the CodRecipient fields and stay there.
        if ((CodRecipientName.Length() == 0) && (CodRecipientCompany.Length() == 0))
        {
          CodRecipientName.Set(Sender.GetName());

          CodRecipientCompany.Set(Sender.GetCompany());

          CodRecipientPhone.Set(Sender.GetPhone());

          CodRecipientAddress1.Set(SenderAddress.GetStreet1());

          CodRecipientAddress2.Set(SenderAddress.GetStreet2());

          CodRecipientCity.Set(SenderAddress.GetCity());

          CodRecipientState.Set(SenderAddress.GetState());

          CodRecipientCountryCode.Set(SenderAddress.GetCountryCode());

          CodRecipientZipCode.Set(SenderAddress.GetZipCode());

          CodRecipientResidential = SenderAddress.IsResidential();
        }

        writer.WriteElement("PersonName", CodRecipientName.Get());

        writer.WriteElement("CompanyName", CodRecipientCompany.Get());

        writer.WriteElement("PhoneNumber", CodRecipientPhone.Get());

        writer.WriteRaw("</Contact>\r\n<Address>\r\n");

        writer.WriteElement("StreetLines", CodRecipientAddress1.Get());

        writer.WriteElement("StreetLines", CodRecipientAddress2.Get());

        writer.WriteElement("City", CodRecipientCity.Get());

        writer.WriteElement("StateOrProvinceCode", CodRecipientState.Get());

        writer.WriteElement("PostalCode", CodRecipientZipCode.Get());

        writer.WriteElement("CountryCode", CodRecipientCountryCode.Get());

        writer.WriteElement("Residential", CodRecipientResidential ? "true" : "false");

        writer.WriteRaw("</Address>\r\n</CodRecipient>\r\n");

        writer.WriteElement("ReferenceIndicator", GetIndiciaLabel(codReferenceIndicator));

        writer.WriteRaw("</CodDetail>\r\n");
      }
    }

    /// <summary>
    /// Writes nothing unless the HoldAtLocation flag is set. The location's contact and address
    /// come from Recipient and RecipientAddress, and the phone from PickupPhoneNumber.
    /// </summary>
    protected internal void WriteHoldAtLocation(XmlWriter writer)
    {
      if ((specialServiceFlags & RequestBase.HoldAtLocation) == 0)
      {
        return;
      }

      writer.WriteRaw("<HoldAtLocationDetail>\r\n");

      writer.WriteValue("PhoneNumber", PickupPhoneNumber.Get(), true);

      writer.WriteRaw("<LocationContactAndAddress>\r\n");

      WriteContact(writer, Recipient);

      WriteAddress(writer, RecipientAddress, "Address");

      writer.WriteRaw("</LocationContactAndAddress>\r\n");

      writer.WriteRaw("</HoldAtLocationDetail>\r\n");
    }

    /// <summary>
    /// Calls WritePayorDetail with includeThirdParty true, so a type 1 payor without an account
    /// number is still written.
    /// </summary>
    protected internal void WritePayor(PayorData payor, XmlWriter writer)
    {
      WritePayorDetail(payor, writer, true);
    }

    /// <summary>
    /// Branches on payor type. Type 3 needs an account number or writes nothing. Type 0 uses Sender
    /// and SenderAddress. Type 1 uses the Payor contact and PayorAddress. Every other type uses the
    /// PayorData's own name, phone and address.
    /// </summary>
    protected internal void WritePayorDetail(PayorData payor, XmlWriter writer, bool includeThirdParty)
    {
      // With includeThirdParty false, a type 1 payor with an empty account number is skipped
      // entirely.
      if ((!includeThirdParty) && (payor.GetPayorType() == 1) && (GetLength(payor.GetAccountNumber()) == 0))
      {
        return;
      }

      // Type 3 is written as one complete block from the PayorData's own fields and returns, so
      // the shared Payor opening below is not used for it.
      if ((payor.GetPayorType() == 3))
      {
        if ((GetLength(payor.GetAccountNumber()) <= 0))
        {
          return;
        }

        writer.WriteRaw("<Payor>\r\n");

        writer.WriteRaw("<ResponsibleParty>\r\n");

        writer.WriteElement("AccountNumber", payor.GetAccountNumber());

        writer.WriteRaw("<Contact>\r\n");

        writer.WriteElement("PersonName", payor.GetName());

        writer.WriteElement("PhoneNumber", payor.GetPhone());

        writer.WriteRaw("</Contact>\r\n");

        writer.WriteRaw("<Address>");

        writer.WriteElement("StreetLines", payor.GetStreet1());

        writer.WriteElement("StreetLines", payor.GetStreet2());

        writer.WriteElement("City", payor.GetCity());

        writer.WriteElement("StateOrProvinceCode", payor.GetState());

        writer.WriteElement("PostalCode", payor.GetZipCode());

        writer.WriteElement("CountryCode", payor.GetCountryCode());

        writer.WriteRaw("</Address>");

        writer.WriteRaw("</ResponsibleParty>\r\n");

        writer.WriteRaw("</Payor>\r\n");

        return;
      }

      // From here on, the Payor and ResponsibleParty elements are opened for types other than 3
      // and closed after the branches below.
      writer.WriteRaw("<Payor>\r\n");

      writer.WriteRaw("<ResponsibleParty>\r\n");

      // For type 0, an empty account number is filled from the connection settings. The value is
      // stored back into payor, so later calls see it as set.
      if ((payor.GetPayorType() == 0))
      {
        if ((GetLength(payor.GetAccountNumber()) <= 0))
        {
          payor.SetAccountNumber(connectionSettings.GetAccountNumber());
        }

        writer.WriteElement("AccountNumber", payor.GetAccountNumber());

        writer.WriteRaw("<Contact>\r\n");

        writer.WriteElement("PersonName", Sender.GetName());

        writer.WriteElement("PhoneNumber", Sender.GetPhone());

        writer.WriteRaw("</Contact>\r\n");

        writer.WriteRaw("<Address>");

        writer.WriteElement("StreetLines", SenderAddress.GetStreet1());

        writer.WriteElement("StreetLines", SenderAddress.GetStreet2());

        writer.WriteElement("City", SenderAddress.GetCity());

        writer.WriteElement("StateOrProvinceCode", SenderAddress.GetState());

        writer.WriteElement("PostalCode", SenderAddress.GetZipCode());

        writer.WriteElement("CountryCode", SenderAddress.GetCountryCode());
        writer.WriteRaw("</Address>");
      }
      else
      {
        writer.WriteValue("AccountNumber", payor.GetAccountNumber(), true);

        // Type 1 takes its contact and address from the class-level Payor and PayorAddress
        // objects, not from the PayorData argument.
        if ((payor.GetPayorType() == 1))
        {
          writer.WriteRaw("<Contact>\r\n");

          writer.WriteElement("PersonName", Payor.GetName());

          writer.WriteElement("PhoneNumber", Payor.GetPhone());

          writer.WriteRaw("</Contact>\r\n");

          writer.WriteRaw("<Address>");

          writer.WriteElement("StreetLines", PayorAddress.GetStreet1());

          writer.WriteElement("StreetLines", PayorAddress.GetStreet2());

          writer.WriteElement("City", PayorAddress.GetCity());

          writer.WriteElement("StateOrProvinceCode", PayorAddress.GetState());

          writer.WriteElement("PostalCode", PayorAddress.GetZipCode());

          writer.WriteElement("CountryCode", PayorAddress.GetCountryCode());
          writer.WriteRaw("</Address>");
        }
        else
        {
          writer.WriteRaw("<Contact>\r\n");

          writer.WriteElement("PersonName", payor.GetName());

          writer.WriteElement("PhoneNumber", payor.GetPhone());

          writer.WriteRaw("</Contact>\r\n");

          writer.WriteRaw("<Address>");

          writer.WriteElement("StreetLines", payor.GetStreet1());

          writer.WriteElement("StreetLines", payor.GetStreet2());

          writer.WriteElement("City", payor.GetCity());

          writer.WriteElement("StateOrProvinceCode", payor.GetState());

          writer.WriteElement("PostalCode", payor.GetZipCode());

          writer.WriteElement("CountryCode", payor.GetCountryCode());

          writer.WriteRaw("</Address>");
        }
      }

      writer.WriteRaw("</ResponsibleParty>\r\n");

      writer.WriteRaw("</Payor>\r\n");
    }

    /// <summary>
    /// Writes the body of a pickup request: transaction id, version disp 5.0.0, OriginDetail, the
    /// freight hook, package count, total weight, carrier, remarks and country relationship.
    /// </summary>
    protected internal void WriteTransactionDetail(XmlWriter writer)
    {
      writer.StartElement("TransactionDetail");

      // An empty CustomerTransactionId is sent as the fixed text test pickup.
      writer.WriteElement("CustomerTransactionId", CustomerTransactionId.Length() > 0 ? GetCustomerTransactionId() : "test pickup");

      writer.EndElement("TransactionDetail");

      writer.StartElement("Version");

      writer.WriteElement("ServiceId", "disp");

      writer.WriteElement("Major", "5");

      writer.WriteElement("Intermediate", "0");

      writer.WriteElement("Minor", "0");

      writer.EndElement("Version");

      writer.StartElement("OriginDetail");

      writer.WriteValue("UseAccountAddress", UseAccountAddress ? "true" : "false", true);

      // The pickup location is written only when the account address is not used, and it takes
      // Sender and SenderAddress.
      if (!UseAccountAddress)
      {
        writer.StartElement("PickupLocation");

        WriteContact(writer, Sender);

        WriteAddress(writer, SenderAddress, "Address");

        writer.EndElement("PickupLocation");
      }

      // The package location index is turned into text with LookupCity.
      writer.WriteValue("PackageLocation", LookupCity(FedExPackageLocationType), true);

      WriteShipDate(writer, "ReadyTimestamp", false);

      writer.WriteValue("CompanyCloseTime", CompanyCloseTime.Get(), true);

      writer.EndElement("OriginDetail");

      // Calls the overridable hook, so any freight elements land between OriginDetail and
      // PackageCount.
      WriteFreightDetails(writer);

      writer.WriteCount("PackageCount", packages.GetCount(), true);

      writer.StartElement("TotalWeight");

      writer.WriteValue("Units", base.GetWeightUnit(), true);

      // The total weight value comes from productVersion, and its units from the base class's
      // GetWeightUnit.
      writer.WriteValue("Value", productVersion.Get(), true);

      writer.EndElement("TotalWeight");

      writer.WriteValue("CarrierCode", LookupServiceType(CarrierCode), true);

      writer.WriteElement("OversizePackageCount", "");

      writer.WriteElement("Remarks", Remarks.Get());

      writer.WriteElement("CommodityDescription", "");

      writer.WriteElement("CountryRelationship", LookupAlternateAccount(CountryRelationshipType));
    }

    /// <summary>
    /// Empty hook called from WriteTransactionDetail. A subclass can override it to add freight
    /// elements at that point in the pickup request.
    /// </summary>
    protected internal virtual void WriteFreightDetails(XmlWriter writer)
    {
    }

    /// <summary>
    /// Writes nothing unless the EmailNotification flag is set. Each recipient is written either
    /// from its raw XML or from its fields, in one of two layouts picked by ApiVersion.
    /// </summary>
    protected internal void WriteEventNotifications(XmlWriter writer)
    {
      if ((specialServiceFlags & RequestBase.EmailNotification) != 0)
      {
        writer.WriteRaw("<EventNotificationDetail>\r\n");

        for (int index = 0; index < Notifications.GetCount(); index++)
        {
          NotificationRecipient recipient;

          recipient = (NotificationRecipient)Notifications.GetItem(index);

          // A recipient with raw XML is copied verbatim in the else branch, and none of the
          // generated elements, PersonalMessage included, are written for it.
          if (GetLength(recipient.GetRawXml()) == 0)
          {
            // PersonalMessage is written once, from the first recipient, and only when that first
            // recipient has no raw XML.
            if (index == 0)
            {
              NotificationRecipient first;

              first = (NotificationRecipient)Notifications.GetItem(0);

              writer.WriteElement("PersonalMessage", first.GetMessage());
            }

            TextBuffer version = new TextBuffer();

            version.Set(ApiVersion.Get());

            int major;

            // ApiVersion is parsed again for every recipient. The constructor default 15 takes the
            // Recipients layout, and 19 or more takes EventNotifications.
            major = version.ToInt();

            if (major >= 19)
            {
              writer.StartElement("EventNotifications");

              writer.WriteElement("Role", LookupAlternateCity(recipient.GetRole()));

              writer.WriteElement("Events", recipient.OnShipment() ? "ON_SHIPMENT" : "");

              writer.WriteElement("Events", recipient.OnException() ? "ON_EXCEPTION" : "");

              writer.WriteElement("Events", recipient.OnDelivery() ? "ON_DELIVERY" : "");

              writer.WriteElement("Events", recipient.OnTender() ? "ON_TENDER" : "");

              writer.StartElement("NotificationDetail");

              writer.WriteElement("NotificationType", "EMAIL");

              writer.StartElement("EmailDetail");

              writer.WriteElement("EmailAddress", recipient.GetEmail());

              writer.EndElement("EmailDetail");

              writer.WriteRaw("<Localization>\r\n<LanguageCode>EN</LanguageCode>\r\n</Localization>\r\n");

              writer.EndElement("NotificationDetail");

              writer.StartElement("FormatSpecification");

              // Flag bit 32 of the recipient selects HTML, otherwise TEXT. The legacy layout uses
              // the same test for Format.
              writer.WriteElement("Type", (recipient.GetFlags() & 32) != 0 ? "HTML" : "TEXT");

              writer.EndElement("FormatSpecification");

              writer.EndElement("EventNotifications");
            }
            else
            {
              // Legacy layout: each event gets its own NotificationEventsRequested wrapper, and an
              // event that is off passes an empty string.
              writer.WriteRaw("<Recipients>\r\n");

              writer.WriteElement("EventNotificationRecipient", LookupAlternateCity(recipient.GetRole()));

              writer.WriteValue("EMailAddress", recipient.GetEmail(), true);

              writer.StartElement("NotificationEventsRequested");

              writer.WriteElement("NotificationEventType", recipient.OnShipment() ? "ON_SHIPMENT" : "");

              writer.EndElement("NotificationEventsRequested");

              writer.StartElement("NotificationEventsRequested");

              writer.WriteElement("NotificationEventType", recipient.OnException() ? "ON_EXCEPTION" : "");

              writer.EndElement("NotificationEventsRequested");

              writer.StartElement("NotificationEventsRequested");

              writer.WriteElement("NotificationEventType", recipient.OnDelivery() ? "ON_DELIVERY" : "");

              writer.EndElement("NotificationEventsRequested");

              writer.StartElement("NotificationEventsRequested");

              writer.WriteElement("NotificationEventType", recipient.OnTender() ? "ON_TENDER" : "");

              writer.EndElement("NotificationEventsRequested");

              writer.WriteElement("Format", (recipient.GetFlags() & 32) != 0 ? "HTML" : "TEXT");

              writer.WriteRaw("<Localization>\r\n<Language>EN</Language>\r\n</Localization>\r\n");

              writer.WriteRaw("</Recipients>\r\n");
            }
          }
          else
          {
            writer.WriteRaw(recipient.GetRawXml());
          }
        }

        writer.WriteRaw("</EventNotificationDetail>\r\n");
      }
    }

    /// <summary>
    /// Writes ReturnShipmentDetail for a return shipment or a pending shipment. Pending takes
    /// precedence, so ReturnType is PENDING whenever the pending flag is set.
    /// </summary>
    protected internal void WriteReturnShipment(XmlWriter writer)
    {
      bool skip;

      skip = (specialServiceFlags & RequestBase.ReturnShipment) == 0 && !IsPendingShipment();

      if (skip)
      {
        return;
      }

      string returnType;

      returnType = IsPendingShipment() ? "PENDING" : "PRINT_RETURN_LABEL";

      writer.WriteRaw("<ReturnShipmentDetail>\r\n");

      writer.WriteValue("ReturnType", returnType, true);

      // A non-empty ReturnRma opens the Rma block, but the Reason element inside it takes its text
      // from ReturnReason.
      if (ReturnRma.Length() > 0)
      {
        writer.WriteRaw("<Rma>\r\n");

        writer.WriteElement("Reason", GetReturnReason());

        writer.WriteRaw("</Rma>\r\n");
      }

      // Pending shipments also get ReturnEMailDetail carrying the merchant phone number.
      if (IsPendingShipment())
      {
        writer.WriteRaw("<ReturnEMailDetail>\r\n");

        writer.WriteValue("MerchantPhoneNumber", MerchantPhoneNumber.Get(), true);

        writer.WriteRaw("</ReturnEMailDetail>\r\n");
      }

      writer.WriteRaw("</ReturnShipmentDetail>\r\n");
    }

    protected internal void WriteFreightGuarantee(XmlWriter writer)
    {
      if ((specialServiceFlags & RequestBase.FreightGuarantee) == 0)
      {
        return;
      }

      writer.WriteRaw("<FreightGuaranteeDetail>\r\n");

      writer.WriteElement("Type", LookupRoleType(FreightGuarantee.GetGuaranteeType()));

      writer.WriteElement("Date", FreightGuarantee.GetDate());

      writer.WriteRaw("</FreightGuaranteeDetail>\r\n");
    }

    /// <summary>
    /// Writes PendingShipmentDetail only when the pending flag is set, with the notification
    /// address and message taken from the first notification recipient.
    /// </summary>
    protected internal void WritePendingShipment(XmlWriter writer)
    {
      if (!IsPendingShipment())
      {
        return;
      }

      string emailAddress;

      string message;

      emailAddress = "";

      message = "";

      // With no notification recipients, the address and message stay empty strings.
      if (Notifications.GetCount() > 0)
      {
        NotificationRecipient recipient;

        recipient = (NotificationRecipient)Notifications.GetItem(0);

        emailAddress = recipient.GetEmail();

        message = recipient.GetMessage();
      }

      writer.WriteRaw("<PendingShipmentDetail>\r\n");

      writer.WriteRaw("<Type>EMAIL</Type>\r\n");

      writer.WriteValue("ExpirationDate", EmailLabelExpirationDate.Get(), true);

      writer.WriteRaw("<EmailLabelDetail>");

      writer.WriteValue("NotificationEMailAddress", emailAddress, true);

      writer.WriteElement("NotificationMessage", message);

      writer.WriteRaw("</EmailLabelDetail>");

      writer.WriteRaw("</PendingShipmentDetail>\r\n");
    }

    /// <summary>
    /// Writes dangerous-goods detail for one package. Package flags fill Accessibility and Options,
    /// and the DangerousGoods* lists supply the per-package slot at index.
    /// </summary>
    protected internal void WriteDangerousGoods(XmlWriter writer, int index)
    {
      Package package = (Package)packages.GetItem(index);

      writer.WriteRaw("<DangerousGoodsDetail>\r\n");

      // Accessibility is left out for service type 15 and written for every other type.
      if ((ServiceType != 15))
      {
        writer.WriteElement("Accessibility", package.IsAccessible() ? "ACCESSIBLE" : "INACCESSIBLE");
      }

      // Options are written in a fixed order, with an empty string for each option the package
      // lacks.
      writer.WriteElement("Options", package.IsHazardousMaterials() ? "HAZARDOUS_MATERIALS" : "");

      writer.WriteElement("Options", package.IsLithiumBatteryException() ? "LITHIUM_BATTERY_EXCEPTION" : "");

      writer.WriteElement("Options", package.IsOrmD() ? "ORM_D" : "");

      writer.WriteElement("Options", package.IsReportableQuantities() ? "REPORTABLE_QUANTITIES" : "");

      writer.WriteElement("Options", package.IsSmallQuantityException() ? "SMALL_QUANTITY_EXCEPTION" : "");

      // The containers aggregate is inserted as raw XML only when the package's slot is non-empty.
      if ((DangerousGoodsContainersAggregates.LengthAt(index) > 0))
      {
        writer.WriteRaw(DangerousGoodsContainersAggregates.GetAt(index));

        writer.WriteRaw("\r\n");
      }

      // Skip-empty is turned off for Packaging and Signatory and back on afterwards. The same
      // toggle wraps the infectious-substance contact and the radioactivity detail, so these four
      // handle an empty slot differently from the rest.
      writer.SetSkipEmpty(false);

      writer.WriteElement("Packaging", DangerousGoodsPackagingAggregates.GetAt(index));

      writer.WriteElement("Signatory", DangerousGoodsSignatories.GetAt(index));

      writer.SetSkipEmpty(true);

      // The emergency contact number comes from the sender's phone, not from a per-package value.
      writer.WriteElement("EmergencyContactNumber", Sender.GetPhone());

      writer.WriteElement("Offeror", DangerousGoodsOfferors.GetAt(index));

      writer.SetSkipEmpty(false);

      writer.WriteElement("InfectiousSubstanceResponsibleContact", DangerousGoodsIsrContacts.GetAt(index));

      writer.SetSkipEmpty(true);

      writer.WriteElement("AdditionalHandling", DangerousGoodsAdditionalHandlings.GetAt(index));

      writer.SetSkipEmpty(false);

      writer.WriteElement("RadioactivityDetail", DangerousGoodsRadioactivityDetails.GetAt(index));

      writer.SetSkipEmpty(true);

      writer.WriteRaw("</DangerousGoodsDetail>\r\n");
    }

    /// <summary>
    /// Writes LabelSpecification for the package at index. It first fills an unset label origin
    /// from the sender, then checks the image type against the stock type, adds customer-specified
    /// content, and adds alcohol regulatory labels when the package requests them.
    /// </summary>
    protected internal void WriteLabelSpecification(XmlWriter writer, int index)
    {
      // The label origin counts as unset when street, city, state and ZIP are empty and the
      // country compares equal to US. Only then is SenderAddress used in its place.
      if ((GetLength(LabelOriginAddress.GetStreet1()) == 0) && (GetLength(LabelOriginAddress.GetCity()) == 0) && (GetLength(LabelOriginAddress.GetState()) == 0) && (CompareText(LabelOriginAddress.GetCountryCode(), "US") == 0) && (GetLength(LabelOriginAddress.GetZipCode()) == 0))
      {
        // The assignment replaces LabelOriginAddress for this and later calls, because the
        // comparison above no longer finds it unset.
        LabelOriginAddress = SenderAddress;

        if ((GetLength(LabelOriginContact.GetCompany()) == 0) && (GetLength(LabelOriginContact.GetFax()) == 0) && (GetLength(LabelOriginContact.GetPhone()) == 0) && (GetLength(LabelOriginContact.GetEmail()) == 0))
        {
          LabelOriginContact = Sender;
        }
      }

      writer.WriteRaw("<LabelSpecification>\r\n");

      writer.WriteElement("LabelFormatType", LookupHeightText(labelFormatType));

      writer.WriteElement("ImageType", LookupTotalHandlingText(labelImageType));

      string stockType;

      stockType = LookupCompanyName(labelStockType);

      // Image types 2, 3 and 4 need a STOCK_ stock name. A mismatch forces labelStockType to 2 and
      // the change persists in the field.
      if ((labelImageType == 2) || (labelImageType == 3) || (labelImageType == 4))
      {
        if ((ComparePrefix(stockType, "STOCK_", GetLength("STOCK_")) != 0))
        {
          labelStockType = 2;

          stockType = LookupCompanyName(labelStockType);
        }

        writer.WriteElement("LabelStockType", stockType);
      }
      else
      {
        // With hubId set and a non-STOCK image type, PAPER_4X6 is written regardless of
        // labelStockType.
        if (hubId.Length() > 0)
        {
          writer.WriteElement("LabelStockType", "PAPER_4X6");
        }
        else
        {
          // Image types 0 and 1 need a PAPER_ stock name and are forced to 0 otherwise. Any other
          // image type writes no LabelStockType element.
          if ((labelImageType == 0) || (labelImageType == 1))
          {
            if ((ComparePrefix(stockType, "PAPER_", GetLength("PAPER_")) != 0))
            {
              labelStockType = 0;

              stockType = LookupCompanyName(labelStockType);
            }

            writer.WriteElement("LabelStockType", stockType);
          }
        }
      }

      writer.WriteElement("LabelPrintingOrientation", LookupPersonName(labelOrientation));

      // PrintedLabelOrigin is written only for shipments without the ReturnShipment flag.
      if ((specialServiceFlags & RequestBase.ReturnShipment) == 0)
      {
        writer.WriteRaw("<PrintedLabelOrigin>\r\n");

        WriteContact(writer, LabelOriginContact);

        WriteAddress(writer, LabelOriginAddress, "Address");

        writer.WriteRaw("</PrintedLabelOrigin>\r\n");
      }

      writer.WriteRaw("<CustomerSpecifiedDetail>\r\n");

      // DocTabContent is inserted as raw XML for image types 2, 3 and 4 only.
      if ((labelImageType == 2) || (labelImageType == 3) || (labelImageType == 4))
      {
        writer.WriteRaw(GetDocTabContent());
      }

      // CustomContent is checked before it is written. The format type must be 0 and the stock
      // type must be 4 or 5, otherwise EngineException 528 is thrown.
      if (CustomContent.Length() > 0)
      {
        if (labelFormatType != 0)
        {
          throw new EngineException(528, "The label format type must be COMMON2D when using CustomeContent configuration.");
        }

        if (!((labelStockType == 4) || (labelStockType == 5)))
        {
          throw new EngineException(528, "The label stock type must be 'Stock 4x8' or 'Stock 4x9 Leading Doc Tab' when using CustomeContent configuration.");
        }

        writer.WriteRaw(GetCustomContent());
      }

      // The account-number mask is added when MaskAccountNumber is set, which Reset does by
      // default.
      if (MaskAccountNumber)
      {
        writer.WriteRaw("<MaskedData>SHIPPER_ACCOUNT_NUMBER</MaskedData>\r\n");
      }

      Package package;

      package = (Package)packages.GetItem(index);

      // Package bit 256 is the alcohol bit. It adds a RegulatoryLabels block with the package's
      // alcohol label options.
      if ((package.GetSpecialServices() & (256)) != 0)
      {
        writer.StartElement("RegulatoryLabels");

        writer.WriteElement("Type", "ALCOHOL_SHIPMENT_LABEL");

        writer.WriteElement("GeneralOptions", package.GetAlcoholLabelOptions());

        writer.EndElement("RegulatoryLabels");
      }

      writer.WriteRaw("</CustomerSpecifiedDetail>\r\n");

      writer.WriteRaw("</LabelSpecification>\r\n");
    }

    /// <summary>
    /// Writes ShippingDocumentSpecification only under the ElectronicTradeDocuments flag. It first
    /// lists the requested document types, then writes one format block per type.
    /// </summary>
    protected internal void WriteShippingDocuments(XmlWriter writer)
    {
      bool skip;

      skip = (specialServiceFlags & RequestBase.ElectronicTradeDocuments) == 0;

      if (skip)
      {
        return;
      }

      writer.StartElement("ShippingDocumentSpecification");

      skip = (ShippingDocumentTypes & (1)) == 0;

      if (!skip)
      {
        writer.WriteElement("ShippingDocumentTypes", "CERTIFICATE_OF_ORIGIN");
      }

      skip = (ShippingDocumentTypes & (2)) == 0;

      if (!skip)
      {
        writer.WriteElement("ShippingDocumentTypes", "COMMERCIAL_INVOICE");
      }

      skip = (ShippingDocumentTypes & (4)) == 0;

      if (!skip)
      {
        writer.WriteElement("ShippingDocumentTypes", "NAFTA_CERTIFICATE_OF_ORIGIN");
      }

      skip = (ShippingDocumentTypes & (64)) == 0;

      if (!skip)
      {
        writer.WriteElement("ShippingDocumentTypes", "FREIGHT_ADDRESS_LABEL");
      }

      // The per-type blocks follow in the order certificate of origin, commercial invoice, freight
      // address label, then NAFTA detail. Each uses shippingDocumentImageType and
      // shippingDocumentStockType except NAFTA.
      skip = (ShippingDocumentTypes & (1)) == 0;

      if (!skip)
      {
        writer.StartElement("CertificateOfOrigin");

        writer.StartElement("DocumentFormat");

        writer.WriteElement("ImageType", LookupTotalHandlingText(shippingDocumentImageType));

        writer.WriteElement("StockType", GetDocumentStockType(shippingDocumentStockType));

        writer.EndElement("DocumentFormat");

        writer.EndElement("CertificateOfOrigin");
      }

      skip = (ShippingDocumentTypes & (2)) == 0;

      if (!skip)
      {
        writer.StartElement("CommercialInvoiceDetail");

        writer.StartElement("Format");

        writer.WriteElement("ImageType", LookupTotalHandlingText(shippingDocumentImageType));

        writer.WriteElement("StockType", GetDocumentStockType(shippingDocumentStockType));

        writer.EndElement("Format");

        writer.EndElement("CommercialInvoiceDetail");
      }

      skip = (ShippingDocumentTypes & (64)) == 0;

      if (!skip)
      {
        writer.StartElement("FreightAddressLabelDetail");

        writer.StartElement("Format");

        writer.WriteElement("ImageType", LookupTotalHandlingText(shippingDocumentImageType));

        writer.WriteElement("StockType", GetDocumentStockType(shippingDocumentStockType));

        writer.EndElement("Format");

        // Copies and StartingPosition appear only in the freight address label block.
        writer.WriteInteger("Copies", AddressLabelCopies);

        writer.WriteElement("StartingPosition", GetStartingPosition(AddressLabelStartingPosition));

        writer.EndElement("FreightAddressLabelDetail");
      }

      skip = (ShippingDocumentTypes & 4) == 0;

      if (!skip)
      {
        WriteNaftaDetail(writer);
      }

      writer.EndElement("ShippingDocumentSpecification");
    }

    /// <summary>
    /// Writes the NAFTA certificate detail with a fixed format: image type index 0 and stock 7,
    /// which GetDocumentStockType maps to PAPER_LETTER.
    /// </summary>
    private void WriteNaftaDetail(XmlWriter writer)
    {
      writer.StartElement("NaftaCertificateOfOriginDetail");

      writer.StartElement("Format");

      writer.WriteElement("ImageType", LookupTotalHandlingText(0));

      writer.WriteElement("StockType", GetDocumentStockType(7));

      writer.EndElement("Format");

      writer.StartElement("BlanketPeriod");

      writer.WriteElement("Begins", NaftaCertificate.GetBlanketBegin());

      writer.WriteElement("Ends", NaftaCertificate.GetBlanketEnd());

      writer.EndElement("BlanketPeriod");

      writer.WriteElement("ImporterSpecification", LookupStreetLine(NaftaCertificate.GetImporterSpecification()));

      // SignatureContact is written only when the signature contact has a name.
      if (GetLength(NaftaCertificate.GetSignatureContact().GetName()) > 0)
      {
        WriteContactSpecified(writer, NaftaCertificate.GetSignatureContact(), "SignatureContact");
      }

      writer.EndElement("NaftaCertificateOfOriginDetail");
    }

    /// <summary>
    /// Writes CloseReport's date and time as one timestamp in elementName, for example the date,
    /// then T, then 17:00:00 when no time is set.
    /// </summary>
    private void WriteCloseDate(XmlWriter writer, string elementName)
    {
      if (GetLength(CloseReport.GetSku()) == 0)
      {
        // An empty date becomes today's local date in yyyy-MM-dd form. It is stored back into
        // CloseReport, so later close calls reuse it.
        CloseReport.SetSku(System.DateTime.Now.ToString("yyyy-MM-dd"));
      }

      writer.StartElement(elementName);

      writer.WriteRaw(CloseReport.GetSku());

      writer.WriteRaw("T");

      // The time comes from CloseReport's unit field, and 17:00:00 is used when that field is
      // empty.
      if (GetLength(CloseReport.GetUnit()) != 0)
      {
        writer.WriteRaw(CloseReport.GetUnit());
      }
      else
      {
        writer.WriteRaw("17:00:00");
      }

      writer.EndElement(elementName);
    }

    /// <summary>
    /// Writes nothing unless the InternationalControlledExport flag is set. The type comes from
    /// LookupWeightUnit of ExportComplianceType.
    /// </summary>
    protected internal void WriteExportControl(XmlWriter writer)
    {
      if ((specialServiceFlags & RequestBase.InternationalControlledExport) == 0)
      {
        return;
      }

      writer.OpenElement("InternationalControlledExportDetail", true);

      writer.WriteElement("Type", LookupWeightUnit(ExportComplianceType));

      writer.WriteElement("ForeignTradeZoneCode", ForeignTradeZoneCode.Get());

      writer.WriteElement("EntryNumber", EntryNumber.Get());

      // The same LicenseNumber buffer also feeds the traffic-in-arms detail below.
      writer.WriteElement("LicenseOrPermitNumber", LicenseNumber.Get());

      writer.WriteElement("LicenseOrPermitExpirationDate", LicenseExpirationDate.Get());

      writer.EndElement("InternationalControlledExportDetail");
    }

    /// <summary>
    /// Writes nothing unless the InternationalTrafficInArms flag is set. Its only child is the
    /// license or exemption number.
    /// </summary>
    protected internal void WriteTrafficInArms(XmlWriter writer)
    {
      if ((specialServiceFlags & RequestBase.InternationalTrafficInArms) == 0)
      {
        return;
      }

      writer.OpenElement("InternationalTrafficInArmsRegulationsDetail", true);

      writer.WriteElement("LicenseOrExemptionNumber", LicenseNumber.Get());

      writer.EndElement("InternationalTrafficInArmsRegulationsDetail");
    }

    /// <summary>
    /// Writes one RequestedPackageLineItems block for the package at index. Inside it come the
    /// sequence number, insured value, weight, dimensions, description, references and special
    /// services.
    /// </summary>
    protected internal void WritePackageLineItem(XmlWriter writer, int index)
    {
      Package package = (Package)packages.GetItem(index);

      writer.OpenElement("RequestedPackageLineItems", true);

      // SequenceNumber is 1-based and appears only in multi-package shipments. For example, index
      // 0 of 3 writes 1.
      if ((packages.GetCount() > 1))
      {
        writer.WriteInteger("SequenceNumber", index + 1);
      }

      // Insured value is written only when it parses to a non-zero amount with two decimals.
      if ((GetLength(package.GetInsuredValue()) != 0) && (ParseAmount(package.GetInsuredValue(), 2) != 0))
      {
        writer.OpenElement("InsuredValue", true);

        writer.WriteElement("Currency", base.GetCurrency());

        writer.WriteElement("Amount", package.GetInsuredValue());

        writer.EndElement("InsuredValue");
      }

      writer.OpenElement("Weight", true);

      writer.WriteElement("Units", base.GetWeightUnit());

      // A single package with an empty or 0.0 weight takes the text from GetProductVersionText.
      // That value is stored into the package before it is written.
      if ((packages.GetCount() == 1) && ((GetLength(package.GetWeight()) == 0) || (CompareText(package.GetWeight(), "0.0") == 0)))
      {
        package.SetWeight(GetProductVersionText());
      }

      writer.WriteValue("Value", package.GetWeight(), true);

      writer.EndElement("Weight");

      // Dimensions are written only for packaging type 31, and WriteDimensions then also needs a
      // positive size.
      if (package.GetPackagingType() == 31)
      {
        WriteDimensions(writer, index);
      }

      if (GetLength(package.GetDescription()) > 0)
      {
        writer.WriteElement("ItemDescription", package.GetDescription());
      }

      // References are written only when the package has reference text, which
      // WriteCustomerReferences then splits into up to three entries.
      if ((GetLength(package.GetReference()) > 0))
      {
        WriteCustomerReferences(writer, index);
      }

      long services;

      services = package.GetSpecialServices();

      // A shipment-level DryIce flag sets package bit 4 only when there is exactly one package.
      // The bit is saved into the package.
      if ((specialServiceFlags & RequestBase.DryIce) != 0)
      {
        if ((packages.GetCount() == 1))
        {
          services |= 4;

          package.SetSpecialServices(services);
        }
      }

      // Any non-zero signature type adds bit 128 and saves it into the package. For example,
      // services 0 with signature type 2 become 128.
      if (package.GetSignatureType() != 0)
      {
        services |= 128;

        package.SetSpecialServices(services);
      }

      // A shipment COD flag alone opens SpecialServicesRequested, but the COD detail itself is
      // written only for packages with bit 32.
      if ((services != 0) || ((specialServiceFlags & RequestBase.Cod) != 0))
      {
        writer.OpenElement("SpecialServicesRequested", true);

        if ((services & 2) != 0)
        {
          // Service type 29 drops dangerous goods unless the package is ORM-D. The same test gates
          // WriteDangerousGoods below.
          if (!((ServiceType == 29) && (!package.IsOrmD())))
          {
            writer.WriteRaw("<SpecialServiceTypes>DANGEROUS_GOODS</SpecialServiceTypes>\r\n");
          }
        }

        if ((services & 256) != 0)
        {
          writer.WriteRaw("<SpecialServiceTypes>ALCOHOL</SpecialServiceTypes>\r\n");
        }

        if ((services & 4) != 0)
        {
          writer.WriteRaw("<SpecialServiceTypes>DRY_ICE</SpecialServiceTypes>\r\n");
        }

        if ((services & 16) != 0)
        {
          writer.WriteRaw("<SpecialServiceTypes>NON_STANDARD_CONTAINER</SpecialServiceTypes>\r\n");
        }

        if ((services & 128) != 0)
        {
          writer.WriteRaw("<SpecialServiceTypes>SIGNATURE_OPTION</SpecialServiceTypes>\r\n");
        }

        // Bit 32 hands over to WriteCodDetail with this package index, so the package-level COD
        // rules apply there.
        if ((services & 32) != 0)
        {
          WriteCodDetail(writer, index);
        }

        // Reads the package's stored bits, which include the dry-ice and signature bits saved
        // above.
        if ((package.GetSpecialServices() & 2) != 0)
        {
          if (!((ServiceType == 29) && (!package.IsOrmD())))
          {
            WriteDangerousGoods(writer, index);
          }
        }

        if ((package.GetSpecialServices() & 4) != 0)
        {
          WriteDryIce(writer, index);
        }

        // The alcohol recipient type is written only for packages carrying bit 256.
        if ((services & 256) != 0)
        {
          writer.StartElement("AlcoholDetail");

          writer.WriteElement("RecipientType", package.GetAlcoholRecipientType());

          writer.EndElement("AlcoholDetail");
        }

        if ((services & 128) != 0)
        {
          writer.OpenElement("SignatureOptionDetail", true);

          writer.WriteElement("OptionType", LookupPrintedBillOfLading(package.GetSignatureType()));

          writer.EndElement("SignatureOptionDetail");
        }

        writer.EndElement("SpecialServicesRequested");
      }

      writer.EndElement("RequestedPackageLineItems");
    }

    /// <summary>
    /// Writes package dimensions with the unit from GetSizeUnit, but only when at least one of
    /// length, width or height is above zero.
    /// </summary>
    protected internal void WriteDimensions(XmlWriter writer, int index)
    {
      Package package;

      package = (Package)packages.GetItem(index);

      if ((package.GetLength() > 0) || (package.GetWidth() > 0) || (package.GetHeight() > 0))
      {
        writer.WriteRaw("<Dimensions>\r\n");

        writer.WriteInteger("Length", package.GetLength());

        writer.WriteInteger("Width", package.GetWidth());

        writer.WriteInteger("Height", package.GetHeight());

        writer.WriteElement("Units", GetSizeUnit());

        writer.WriteRaw("</Dimensions>\r\n");
      }
    }

    /// <summary>
    /// Writes a single broker whose contact comes from Shipper and whose address, including the
    /// residential flag, comes from PayorAddress.
    /// </summary>
    protected internal void WriteBrokers(XmlWriter writer)
    {
      writer.OpenElement("Brokers", true);

      writer.OpenElement("Broker", true);

      writer.OpenElement("Contact", true);

      writer.WriteElement("PersonName", Shipper.GetName());

      writer.WriteElement("CompanyName", Shipper.GetCompany());

      writer.WriteElement("PhoneNumber", Shipper.GetPhone());

      writer.WriteElement("EMailAddress", Shipper.GetEmail());

      writer.EndElement("Contact");

      writer.OpenElement("Address", true);

      writer.WriteElement("StreetLines", PayorAddress.GetStreet1());

      writer.WriteElement("StreetLines", PayorAddress.GetStreet2());

      writer.WriteElement("City", PayorAddress.GetCity());

      writer.WriteElement("StateOrProvinceCode", PayorAddress.GetState());

      writer.WriteElement("PostalCode", PayorAddress.GetZipCode());

      writer.WriteElement("CountryCode", PayorAddress.GetCountryCode());

      writer.WriteElement("Residential", PayorAddress.IsResidential() ? "true" : "false");

      writer.EndElement("Address");

      writer.EndElement("Broker");

      writer.EndElement("Brokers");
    }

    /// <summary>
    /// Writes CustomsValue with the base currency. The amount starts as CustomsValueAmount and is
    /// replaced by each later candidate that is present and non-zero.
    /// </summary>
    protected internal void WriteCustomsValue(XmlWriter writer)
    {
      TextBuffer amount = new TextBuffer();

      writer.OpenElement("CustomsValue", true);

      writer.WriteElement("Currency", base.GetCurrency());

      amount.Set(GetCustomsValueAmount());

      int decimals;

      // decimals accumulates the GetDecimalPlaces count of each candidate taken, and RoundAmount
      // applies that total to the amount that is finally written.
      decimals = GetDecimalPlaces(amount);

      if ((GetLength(CustomsValue.GetAmount()) > 0) && (ParseAmount(CustomsValue.GetAmount(), 2) != 0))
      {
        amount.Set(CustomsValue.GetAmount());

        decimals += GetDecimalPlaces(amount);
      }

      if ((GetLength(CustomsValue.GetCurrency()) > 0) && (ParseAmount(CustomsValue.GetCurrency(), 2) != 0))
      {
        amount.Set(CustomsValue.GetCurrency());

        decimals += GetDecimalPlaces(amount);
      }

      RoundAmount(decimals, amount);

      writer.WriteValue("Amount", amount.Get(), true);

      writer.EndElement("CustomsValue");
    }

    /// <summary>
    /// Only service types 23 and 24 get ExpressFreightDetail, with the load-and-count number and
    /// the booking number.
    /// </summary>
    protected internal void WriteExpressFreight(XmlWriter writer)
    {
      if (GetServiceType() == 23 || GetServiceType() == 24)
      {
        writer.WriteRaw("<ExpressFreightDetail>\r\n");

        writer.WriteCount("ShippersLoadAndCount", GetLoadAndCount(), true);

        writer.WriteElement("BookingConfirmationNumber", GetBookingNumber());

        writer.WriteRaw("</ExpressFreightDetail>\r\n");
      }
    }

    /// <summary>
    /// Splits a package reference string into up to three Type:Value entries, separated by ';', and
    /// writes one CustomerReferences element for each. Example: PO:123; IN:45 writes P_O_NUMBER
    /// with 123, then INVOICE_NUMBER with 45.
    /// </summary>
    protected internal void WriteCustomerReferences(XmlWriter writer, int index)
    {
      TextBuffer buffer = new TextBuffer();

      TextBuffer parts = new TextBuffer();

      TextBuffer referenceType = new TextBuffer();

      TextBuffer referenceValue = new TextBuffer();

      Package package;

      package = (Package)packages.GetItem(index);

      string reference;

      reference = package.GetReference();

      buffer.Set(reference);

      // The string is normalized first, so spacing around ':' and ';' is predictable before the
      // offsets are computed.
      NormalizeReferences(buffer);

      reference = buffer.Get();

      parts.Set(reference);

      int firstStart;

      int secondStart;

      int thirdStart;

      // Start offsets of the three entries. When IndexOf finds no ';' it returns -1, so +1 gives
      // 0, which the loop reads as no entry. For PO:123; IN:45 secondStart is 7 and thirdStart is
      // 0.
      firstStart = 0;

      secondStart = parts.IndexOf(";", firstStart) + 1;

      thirdStart = parts.IndexOf(";", secondStart) + 1;

      for (int entry = 1; entry <= 3; entry++)
      {
        // parts is reset to the full reference on each pass, because Slice cuts the buffer down.
        parts.Set(reference);

        if (entry == 1)
        {
          int end;

          int separator;

          end = parts.IndexOf(";", firstStart);
          if (end < 0)
            end = GetLength(reference);

          separator = parts.IndexOf(":", firstStart);
          // An entry without a colon ends the whole method, so it and every later entry are
          // dropped.
          if (separator < 0)
            return;

          parts.Slice(firstStart, separator);

          referenceType.Set(parts.Get());

          parts.Set(reference);

          parts.Slice(separator + 1, end);

          referenceValue.Set(parts.Get());
        }
        else if (entry == 2 && secondStart > 0)
        {
          int end;

          int separator;

          end = parts.IndexOf(";", secondStart);
          if (end < 0)
            end = GetLength(reference);

          separator = parts.IndexOf(":", secondStart);
          if (separator < 0)
            return;

          parts.Slice(secondStart, separator);

          referenceType.Set(parts.Get());

          parts.Set(reference);

          parts.Slice(separator + 1, end);

          referenceValue.Set(parts.Get());
        }
        else if (entry == 3 && thirdStart > 0)
        {
          int end;

          int separator;

          end = parts.IndexOf(";", thirdStart);
          if (end < 0)
            end = GetLength(reference);

          separator = parts.IndexOf(":", thirdStart);
          if (separator < 0)
            return;

          parts.Slice(thirdStart, separator);

          referenceType.Set(parts.Get());

          parts.Set(reference);

          parts.Slice(separator + 1, end);

          referenceValue.Set(parts.Get());
        }
        else
        {
          // Reached when the second or third start offset is 0, which ends the loop once the
          // entries run out.
          return;
        }

        // Trimming removes the space that normalization leaves after each ';', along with tabs and
        // stray semicolons at the ends.
        referenceType.Trim();

        referenceType.TrimChar('\t');

        referenceType.TrimChar(';');

        referenceValue.Trim();

        referenceValue.TrimChar('\t');

        referenceValue.TrimChar(';');

        writer.WriteRaw("<CustomerReferences>\r\n");

        // The short code is mapped through GetReferenceTypeName. An unknown code gives an empty
        // type.
        writer.WriteValue("CustomerReferenceType", GetReferenceTypeName(referenceType.Get()), true);

        writer.WriteValue("Value", referenceValue.Get(), true);

        writer.WriteRaw("</CustomerReferences>\r\n");
      }
    }

    /// <summary>
    /// Rewrites reference text in place to a canonical form. The ends are trimmed, each ':' gets no
    /// surrounding space, and each ';' is followed by exactly one space. Example:  PO : 123 ;IN: 45
    /// becomes PO:123; IN:45.
    /// </summary>
    private void NormalizeReferences(TextBuffer text)
    {
      TextBuffer left = new TextBuffer();

      TextBuffer right = new TextBuffer();

      // The ends lose spaces, tabs and semicolons first, so a trailing ';' does not create an
      // empty entry.
      text.Trim();

      text.TrimChar('\t');

      text.TrimChar(';');

      int start = 0;

      // Colon pass: each iteration trims the text on both sides of one colon and rebuilds the
      // string as left:right.
      int position = text.IndexOf(':', start);

      while (position >= 0)
      {
        left.Set(text.Get());

        right.Set(text.Get());

        // left is cut to the text before the colon and right to the text after it. Only their
        // facing ends change, because Trim works on whole buffers.
        left.Slice(0, position);

        right.Skip(position + 1);

        left.Trim();

        left.TrimChar('\t');

        right.Trim();

        right.TrimChar('\t');

        text.Set(left.Get());

        text.Append(":");

        text.Append(right.Get());

        // The colon just written sits at left's new length, so searching from one past it handles
        // each colon once.
        position = text.IndexOf(':', left.Length() + 1);
      }

      start = 0;

      // Semicolon pass: the same rebuild as above, with "; " as the joiner.
      position = text.IndexOf(';', start);

      while (position >= 0)
      {
        left.Set(text.Get());

        right.Set(text.Get());

        left.Slice(0, position);

        right.Skip(position + 1);

        left.Trim();

        left.TrimChar('\t');

        right.Trim();

        right.TrimChar('\t');

        text.Set(left.Get());

        text.Append("; ");

        text.Append(right.Get());

        // "; " puts ';' at left's length and a space after it, so the next search starts two past
        // left's length.
        position = text.IndexOf(';', left.Length() + 2);
      }
    }

    /// <summary>
    /// Reply roots depend on useSoap. A SOAP reply nests the body under Envelope/Body.
    /// </summary>
    private string GetCreatePickupReplyPath()
    {
      return (useSoap) ? "/Envelope/Body/CreatePickupReply/" : "/CreatePickupReply/";
    }

    private string GetCancelPickupReplyPath()
    {
      return (useSoap) ? "/Envelope/Body/CancelPickupReply/" : "/CancelPickupReply/";
    }

    private string GetPickupAvailabilityReplyPath()
    {
      return (useSoap) ? "/Envelope/Body/PickupAvailabilityReply/" : "/PickupAvailabilityReply/";
    }

    /// <summary>
    /// Reads a create-pickup reply. It throws on a fault, parses notifications, raises any Message
    /// through OnNotification, stores the Location into PickupLocationId and returns the
    /// confirmation number through the ref argument.
    /// </summary>
    protected internal void ReadPickupFault(ref string confirmationNumber)
    {
      ThrowOnFault((useSoap) ? "/Envelope/Body/Fault/" : "/soapenv:Fault/");

      ParseNotifications(GetCreatePickupReplyPath());

      string message;

      message = ReadValue(GetCreatePickupReplyPath(), "Message");

      if (GetLength(message) > 0)
      {
        OnNotification(message);
      }

      PickupLocationId.Set(ReadValue(GetCreatePickupReplyPath(), "Location"));

      confirmationNumber = ReadValue(GetCreatePickupReplyPath(), "PickupConfirmationNumber");
    }

    /// <summary>
    /// Goes through every ShipmentDocuments entry in the process reply except OUTBOUND_LABEL. For
    /// each part it either stores the base64 image and a name in memory or decodes it to a file
    /// named from shippingDocumentFile.
    /// </summary>
    private void SaveShipmentDocuments()
    {
      TextBuffer baseName = new TextBuffer();

      TextBuffer extension = new TextBuffer();

      TextBuffer sequence = new TextBuffer();

      TextBuffer documentType = new TextBuffer();

      TextBuffer image = new TextBuffer();

      TextBuffer fileName = new TextBuffer();

      TextBuffer documentPath = new TextBuffer();

      // The stored lists are cleared before reading, so they describe only the latest reply, even
      // when that reply has no documents.
      if (StoreShippingDocumentsData)
      {
        ShippingDocumentData.Clear();

        ShippingDocumentNames.Clear();
      }

      baseName.Set(shippingDocumentFile.Get());

      // The extension keeps its dot. For docs.pdf the base is docs and the extension .pdf, and a
      // name without a dot gets an empty extension.
      int dot = baseName.LastIndexOf(".");

      if (dot != -1)
      {
        extension.Set(baseName.Get().Substring(dot));

        baseName.Truncate(dot);
      }

      // When the reply has no ShipmentDocuments, nothing is stored or written.
      int documentCount = CountElements(GetPathFor("CompletedShipmentDetail/"), "ShipmentDocuments");

      if (documentCount == 0)
      {
        return;
      }

      for (int document = 0; document < documentCount; document++)
      {
        documentType.Set(ReadIndexedValue(GetPathFor("CompletedShipmentDetail/ShipmentDocuments[%i]/Type"), document));

        // Outbound labels are skipped because ReadPackageRatings handles the label image
        // separately.
        if (CompareText(documentType.Get(), "OUTBOUND_LABEL") == 0)
        {
          continue;
        }

        // FormatPath receives the 1-based position document + 1, while ReadIndexedValue and
        // ReadDoubleIndexedValue are given the 0-based counters.
        documentPath.Set(RequestBase.FormatPath(GetPathFor("CompletedShipmentDetail/ShipmentDocuments[%i]/"), new int[] { document + 1 }));

        int partCount;

        partCount = CountElements(documentPath.Get(), "Parts");

        if (partCount == 0)
        {
          continue;
        }

        for (int part = 0; part < partCount; part++)
        {
          // The part sequence number is read only when a document has more than one part.
          if (partCount > 1)
          {
            sequence.Set(ReadDoubleIndexedValue(GetPathFor("CompletedShipmentDetail/ShipmentDocuments[%i]/Parts[%i]/DocumentPartSequenceNumber"), document, part));
          }

          image.Set(ReadDoubleIndexedValue(GetPathFor("CompletedShipmentDetail/ShipmentDocuments[%i]/Parts[%i]/Image"), document, part));

          // In memory mode the image stays base64 text, and its name is the document type followed
          // by the sequence when present, for example COMMERCIAL_INVOICE2.
          if (StoreShippingDocumentsData)
          {
            TextBuffer name;

            name = new TextBuffer();

            ShippingDocumentData.Add(image.Get());
            name.Append(documentType.Get());

            if (sequence.Length() > 0)
            {
              name.Append(sequence.Get());
            }

            ShippingDocumentNames.Add(name.Get());
          }
          else
          {
            // In file mode the image is decoded before being written, so the file holds raw
            // document bytes.
            image.DecodeBase64();

            // File name is base, underscore, type, optional sequence, extension. For docs.pdf and
            // a single-part COMMERCIAL_INVOICE that gives docs_COMMERCIAL_INVOICE.pdf.
            fileName.Set(baseName.Get());

            if (sequence.Length() > 0)
            {
              fileName.Append("_");

              fileName.Append(documentType.Get());

              fileName.Append(sequence.Get());
            }
            else
            {
              fileName.Append("_");

              fileName.Append(documentType.Get());
            }

            fileName.Append(extension.Get());

            WriteBufferFile(fileName.Get(), image);
          }
        }
      }
    }

    /// <summary>
    /// Writes every PackageDocuments entry of the completed package to text files, once per
    /// requested copy, with names built from packageDocumentFile.
    /// </summary>
    private void SavePackageDocuments()
    {
      TextBuffer fileBase = new TextBuffer();

      TextBuffer baseName = new TextBuffer();

      TextBuffer extension = new TextBuffer();

      TextBuffer documentPath = new TextBuffer();

      TextBuffer content = new TextBuffer();

      TextBuffer packagePath = new TextBuffer();

      TextBuffer documentType = new TextBuffer();

      TextBuffer copies = new TextBuffer();

      TextBuffer fileName = new TextBuffer();

      int documentCount = 0;

      int copyCount = 0;

      // An empty packageDocumentFile disables this step entirely.
      if (packageDocumentFile.Length() == 0)
      {
        return;
      }

      packagePath.Set(GetPathFor("CompletedShipmentDetail/CompletedPackageDetails"));

      documentPath.Set(packagePath.Get());

      documentPath.Append("/PackageDocuments[%i]");

      fileBase.Set(packageDocumentFile.Get());

      // SplitFileName fills baseName and extension from the configured path, and later names are
      // built from them.
      SplitFileName(fileBase, baseName, extension);

      documentCount = CountElements(packagePath.Get(), "PackageDocuments");

      for (int document = 0; document < documentCount; document++)
      {
        documentPath.Set(packagePath.Get());

        documentPath.Append("/PackageDocuments[%i]/Type");

        documentType.Set(ReadIndexedValue(documentPath.Get(), document));

        documentPath.Set(packagePath.Get());

        documentPath.Append("/PackageDocuments[%i]/CopiesToPrint");

        copies.Set(ReadIndexedValue(documentPath.Get(), document));

        fileBase.Set(baseName.Get());

        if (documentType.Length() > 0)
        {
          fileBase.Append("_");

          fileBase.Append(documentType.Get());
        }

        // An empty CopiesToPrint means one copy, otherwise the number is parsed.
        copyCount = copies.Length() > 0 ? copies.ToInt() : 1;

        documentPath.Set(packagePath.Get());

        documentPath.Append("/PackageDocuments[%i]/");

        // The document's parts are read once into content and reused for every copy.
        ReadDocumentParts(documentPath.Get(), document, content);

        // Copy numbers start at 1 and are appended directly. For base pkg.png, type X and two
        // copies the files are pkg_X1.png and pkg_X2.png.
        for (int copy = 1; copy <= copyCount; copy++)
        {
          fileName.Set(fileBase.Get());

          fileName.AppendInt(copy);

          fileName.Append(extension.Get());

          WriteTextFile(content.Get(), fileName.Get());
        }
      }
    }

    /// <summary>
    /// When IncludeAllRates is on, makes PackageRateDetails hold exactly one entry per package, so
    /// ReadPackageRatings can index it by package. When it is off, the list is left unchanged.
    /// </summary>
    protected internal void EnsurePackageRateDetails()
    {
      if (!IncludeAllRates)
      {
        return;
      }

      int count;

      count = packages.GetCount();

      // Excess entries are cut off to the package count. For example 5 entries with 3 packages
      // leaves 3.
      if (PackageRateDetails.GetCount() > count)
      {
        PackageRateDetails.Truncate(count);

        return;
      }

      // Missing entries are added as new empty details until the counts match.
      while (PackageRateDetails.GetCount() < count)
      {
        PackageRateDetail detail = new PackageRateDetail();
        PackageRateDetails.Add(detail);
      }
    }

    /// <summary>
    /// Reads the process reply for the package at index. It fills tracking number, signature type,
    /// charges, list net charge and optional rate details, sets master tracking once, collects hub
    /// tracking ids, then saves the label, shipment documents and package documents.
    /// </summary>
    protected internal void ReadPackageRatings(int index)
    {
      Package package;

      package = (Package)packages.GetItem(index);

      string listNetCharge;

      int rateIndex;

      int rateCount;

      int baseLength;

      bool shipmentLevel;

      TextBuffer ratePath;

      // In a multi-package shipment each package needs a weight other than empty or 0.0. Otherwise
      // EngineException 528 is thrown before the reply is touched.
      if ((packages.GetCount() > 1) && (GetLength(package.GetWeight()) == 0 || CompareText(package.GetWeight(), "0.0") == 0))
      {
        throw new EngineException(528, "Package weight missing. In a MPS request, package weight is required to be provided for each package contained in this shipment.");
      }

      // A fault element throws here. Notifications are parsed from the root that
      // GetProcessReplyPath picks.
      ThrowOnFault((useSoap) ? "/Envelope/Body/Fault/" : "/soapenv:Fault/");

      ParseNotifications(GetProcessReplyPath());

      package.SetTrackingNumber(ReadShipmentValue("CompletedShipmentDetail/CompletedPackageDetails/TrackingIds/TrackingNumber"));

      package.SetSignatureType(GetPrintedConsigneeIdIndex(ReadShipmentValue("CompletedShipmentDetail/CompletedPackageDetails/SignatureOption")));

      // The aggregate buffer is shared with GetShipmentRating, so it is cleared before this
      // package's rating is read.
      ShipmentRatingAggregate.Clear();

      // A missing PackageRating makes ReadAggregate throw EngineException. That is swallowed,
      // leaving the package with an empty or partial aggregate.
      try
      {
        ReadAggregate(GetPathFor("CompletedShipmentDetail/CompletedPackageDetails/PackageRating"), ShipmentRatingAggregate);
      }
      catch (EngineException)
      {
      }

      package.SetRatingAggregate(ShipmentRatingAggregate.Get());

      package.SetBaseCharge(ReadShipmentValue("CompletedShipmentDetail/CompletedPackageDetails/PackageRating/PackageRateDetails/BaseCharge/Amount"));

      // Each charge falls back from the package rate detail to the shipment rate total, then to
      // N/A. For example, a reply with only shipment totals gives every package the same
      // TotalBaseCharge.
      if (GetLength(package.GetBaseCharge()) == 0)
      {
        package.SetBaseCharge(ReadShipmentValue("CompletedShipmentDetail/ShipmentRating/ShipmentRateDetails/TotalBaseCharge/Amount"));

        if (GetLength(package.GetBaseCharge()) == 0)
        {
          package.SetBaseCharge("N/A");
        }
      }

      package.SetNetCharge(ReadShipmentValue("CompletedShipmentDetail/CompletedPackageDetails/PackageRating/PackageRateDetails/NetCharge/Amount"));

      if (GetLength(package.GetNetCharge()) == 0)
      {
        package.SetNetCharge(ReadShipmentValue("CompletedShipmentDetail/ShipmentRating/ShipmentRateDetails/TotalNetCharge/Amount"));

        if (GetLength(package.GetNetCharge()) == 0)
        {
          package.SetNetCharge("N/A");
        }
      }

      package.SetTotalSurcharges(ReadShipmentValue("CompletedShipmentDetail/CompletedPackageDetails/PackageRating/PackageRateDetails/TotalSurcharges/Amount"));

      if (GetLength(package.GetTotalSurcharges()) == 0)
      {
        package.SetTotalSurcharges(ReadShipmentValue("CompletedShipmentDetail/ShipmentRating/ShipmentRateDetails/TotalSurcharges/Amount"));

        if (GetLength(package.GetTotalSurcharges()) == 0)
        {
          package.SetTotalSurcharges("N/A");
        }
      }

      package.SetTotalDiscount(ReadShipmentValue("CompletedShipmentDetail/CompletedPackageDetails/PackageRating/PackageRateDetails/TotalFreightDiscounts/Amount"));

      if (GetLength(package.GetTotalDiscount()) == 0)
      {
        package.SetTotalDiscount(ReadShipmentValue("CompletedShipmentDetail/ShipmentRating/ShipmentRateDetails/TotalFreightDiscounts/Amount"));

        if (GetLength(package.GetTotalDiscount()) == 0)
        {
          package.SetTotalDiscount("N/A");
        }
      }

      // Searches PackageRateDetails[1], [2] and on for RateType PAYOR_LIST_PACKAGE and takes its
      // NetCharge. The search stops at the first missing index.
      listNetCharge = "";

      rateIndex = 1;

      ratePath = new TextBuffer();

      while (GetLength(listNetCharge) == 0)
      {
        ratePath.Clear();

        ratePath.Append(GetProcessReplyPath());

        ratePath.Append("CompletedShipmentDetail/CompletedPackageDetails/PackageRating/PackageRateDetails[");

        ratePath.AppendInt(rateIndex);

        ratePath.Append("]");

        if (ResponseReader.Exists(ratePath.Get()))
        {
          string rateType = ReadValue(ratePath.Get(), "/RateType");

          if (CompareValue(rateType, "PAYOR_LIST_PACKAGE") == 0)
          {
            listNetCharge = ReadValue(ratePath.Get(), "/NetCharge/Amount");

            break;
          }
          else
          {
            rateIndex++;
          }
        }
        else
        {
          break;
        }
      }

      // If the package-level search found nothing, the same rate type is searched among the
      // ShipmentRateDetails entries, taking TotalNetCharge.
      rateIndex = 1;

      while (GetLength(listNetCharge) == 0)
      {
        ratePath.Clear();

        ratePath.Append(GetProcessReplyPath());

        ratePath.Append("CompletedShipmentDetail/ShipmentRating/ShipmentRateDetails[");

        ratePath.AppendInt(rateIndex);

        ratePath.Append("]");

        if (ResponseReader.Exists(ratePath.Get()))
        {
          string rateType = ReadValue(ratePath.Get(), "/RateType");

          if (CompareValue(rateType, "PAYOR_LIST_PACKAGE") == 0)
          {
            listNetCharge = ReadValue(ratePath.Get(), "/TotalNetCharge/Amount");

            break;
          }
          else
          {
            rateIndex++;
          }
        }
        else
        {
          break;
        }
      }

      // Resizing to the package count before SetAt lets packages be read in any order.
      ShipmentRatingTotals.Resize(packages.GetCount());

      ShipmentRatingTotals.SetAt(index, ((GetLength(listNetCharge) == 0) ? "N/A" : listNetCharge));

      if (IncludeAllRates)
      {
        PackageRateDetail detail;

        // Requires EnsurePackageRateDetails to have run, so an entry exists at this package index.
        detail = (PackageRateDetail)PackageRateDetails.GetItem(index);

        rateCount = 0;

        rateIndex = 1;

        baseLength = 0;

        shipmentLevel = false;

        ratePath = new TextBuffer();

        ratePath.Set(GetProcessReplyPath());

        ratePath.Append("CompletedShipmentDetail/CompletedPackageDetails/PackageRating/PackageRateDetails");

        // Counts consecutive PackageRateDetails entries from [1]. If there are none, the count is
        // taken from ShipmentRateDetails instead, and shipmentLevel records which source was used.
        if (ResponseReader.Exists(ratePath.Get()))
        {
          baseLength = ratePath.Length();

          ratePath.Append("[1]");

          while (ResponseReader.Exists(ratePath.Get()))
          {
            rateCount++;

            rateIndex++;

            ratePath.Truncate(baseLength);

            ratePath.Append("[");

            ratePath.AppendInt(rateIndex);

            ratePath.Append("]");
          }
        }
        else
        {
          ratePath.Set(GetProcessReplyPath());

          ratePath.Append("CompletedShipmentDetail/ShipmentRating/ShipmentRateDetails");

          if (ResponseReader.Exists(ratePath.Get()))
          {
            shipmentLevel = true;

            baseLength = ratePath.Length();

            ratePath.Append("[1]");

            while (ResponseReader.Exists(ratePath.Get()))
            {
              rateCount++;

              rateIndex++;

              ratePath.Truncate(baseLength);

              ratePath.Append("[");

              ratePath.AppendInt(rateIndex);

              ratePath.Append("]");
            }
          }
        }

        // Each rate is read into the detail after SetIndex(rate), with shipment-level names for
        // the base and net charge when shipmentLevel is set. Empty values become N/A.
        if (rateCount > 0)
        {
          detail.SetCount(rateCount);

          ratePath.Set(GetProcessReplyPath());

          ratePath.Append(shipmentLevel ? "CompletedShipmentDetail/ShipmentRating/ShipmentRateDetails" : "CompletedShipmentDetail/CompletedPackageDetails/PackageRating/PackageRateDetails");

          baseLength = ratePath.Length();

          for (int rate = 0; rate < rateCount; rate++)
          {
            detail.SetIndex(rate);

            ratePath.Truncate(baseLength);

            ratePath.Append("[");

            ratePath.AppendInt(rate + 1);

            ratePath.Append("]/");

            detail.SetRateType(ReadValue(ratePath.Get(), "RateType"));

            detail.SetBaseCharge(ReadValue(ratePath.Get(), shipmentLevel ? "TotalBaseCharge/Amount" : "BaseCharge/Amount"));

            detail.SetNetCharge(ReadValue(ratePath.Get(), shipmentLevel ? "TotalNetCharge/Amount" : "NetCharge/Amount"));

            detail.SetTotalSurcharges(ReadValue(ratePath.Get(), "TotalSurcharges/Amount"));

            detail.SetTotalDiscount(ReadValue(ratePath.Get(), "TotalFreightDiscounts/Amount"));

            // Empty charges become N/A, but an empty RateType is left as it is.
            if (GetLength(detail.GetBaseCharge()) == 0)
            {
              detail.SetBaseCharge("N/A");
            }

            if (GetLength(detail.GetNetCharge()) == 0)
            {
              detail.SetNetCharge("N/A");
            }

            if (GetLength(detail.GetTotalDiscount()) == 0)
            {
              detail.SetTotalDiscount("N/A");
            }

            if (GetLength(detail.GetTotalSurcharges()) == 0)
            {
              detail.SetTotalSurcharges("N/A");
            }
          }

          // The index is put back to 0 after filling, so the first rate is the one selected.
          detail.SetIndex(0);
        }
        else
        {
          // With no rate entries at all, the detail is given a single slot filled with N/A charges
          // and an empty rate type.
          detail.SetCount(1);

          detail.SetIndex(0);

          detail.SetBaseCharge("N/A");

          detail.SetNetCharge("N/A");

          detail.SetTotalDiscount("N/A");

          detail.SetTotalSurcharges("N/A");

          detail.SetRateType("");
        }
      }

      // Master tracking values are taken only while the master number is empty, so the first
      // package processed sets them.
      if (GetLength(GetMasterTrackingNumber()) == 0)
      {
        SetMasterTrackingNumber(ReadShipmentValue("CompletedShipmentDetail/MasterTrackingId/TrackingNumber"));

        SetMasterFormId(ReadShipmentValue("CompletedShipmentDetail/MasterTrackingId/FormId"));

        SetMasterTrackingIdType(ReadShipmentValue("CompletedShipmentDetail/MasterTrackingId/TrackingIdType"));
      }

      // With hubId set, every TrackingIds entry of the package is appended as Type=Number,
      // separated by commas, onto the accumulated list.
      if ((hubId.Length() > 0))
      {
        int trackingCount = CountElements(GetPathFor("CompletedShipmentDetail/CompletedPackageDetails/"), "TrackingIds");

        for (int tracking = 0; tracking < trackingCount; tracking++)
        {
          if (SmartPostTrackingNumbers.Length() > 0)
          {
            SmartPostTrackingNumbers.Append(",");
          }

          SmartPostTrackingNumbers.Append(ReadIndexedValue(GetPathFor("CompletedShipmentDetail/CompletedPackageDetails/TrackingIds[%i]/TrackingIdType"), tracking));

          SmartPostTrackingNumbers.Append("=");

          SmartPostTrackingNumbers.Append(ReadIndexedValue(GetPathFor("CompletedShipmentDetail/CompletedPackageDetails/TrackingIds[%i]/TrackingNumber"), tracking));
        }
      }

      package.SetLabelImage(ReadShipmentValue("CompletedShipmentDetail/CompletedPackageDetails/Label/Parts/Image"));

      // If the package has no label image of its own, it takes the image of any OUTBOUND_LABEL
      // shipment document, and the last match wins.
      if (package.LabelImage.Length() == 0)
      {
        int documentCount = CountElements(GetPathFor("CompletedShipmentDetail"), "ShipmentDocuments");

        for (int document = 0; document <= documentCount; document++)
        {
          string documentType = ReadIndexedValue(GetPathFor("CompletedShipmentDetail/ShipmentDocuments[%i]/Type"), document);

          if (CompareText(documentType, "OUTBOUND_LABEL") == 0)
          {
            package.SetLabelImage(ReadIndexedValue(GetPathFor("CompletedShipmentDetail/ShipmentDocuments[%i]/Parts/Image"), document));
          }
        }
      }

      // A missing label together with collected error text throws EngineException 527 carrying
      // that text, before any files are written.
      if (package.LabelImage.Length() == 0 && errors.Length() > 0)
      {
        throw new EngineException(527, errors.Get());
      }

      // The label is written to the package's label file even when it is empty and no errors were
      // collected.
      WriteBufferFile(package.GetLabelFile(), package.LabelImage);

      // Shipment and package documents are saved on every call, so in a multi-package run they are
      // written again for each package.
      SaveShipmentDocuments();

      SavePackageDocuments();
    }

    /// <summary>
    /// Writes EtdDetail only under the ElectronicTradeDocuments flag and when EtdDocumentTypes is
    /// non-zero. Each set bit adds one RequestedDocumentCopies entry, followed by the document
    /// references.
    /// </summary>
    protected internal void WriteEtdDetail(XmlWriter writer)
    {
      bool skip;

      skip = (specialServiceFlags & RequestBase.ElectronicTradeDocuments) == 0;

      if (skip)
      {
        return;
      }

      skip = EtdDocumentTypes == 0;

      if (skip)
      {
        return;
      }

      // The copies are listed in bit order 1, 2, 4, 1024, 128, each as raw XML without line
      // breaks.
      writer.StartElement("EtdDetail");

      skip = (EtdDocumentTypes & (1)) == 0;

      if (!skip)
      {
        writer.WriteRaw("<RequestedDocumentCopies>CERTIFICATE_OF_ORIGIN</RequestedDocumentCopies>");
      }

      skip = (EtdDocumentTypes & (2)) == 0;

      if (!skip)
      {
        writer.WriteRaw("<RequestedDocumentCopies>COMMERCIAL_INVOICE</RequestedDocumentCopies>");
      }

      skip = (EtdDocumentTypes & (4)) == 0;

      if (!skip)
      {
        writer.WriteRaw("<RequestedDocumentCopies>NAFTA_CERTIFICATE_OF_ORIGIN</RequestedDocumentCopies>");
      }

      skip = (EtdDocumentTypes & (1024)) == 0;

      if (!skip)
      {
        writer.WriteRaw("<RequestedDocumentCopies>PRO_FORMA_INVOICE</RequestedDocumentCopies>");
      }

      skip = (EtdDocumentTypes & (128)) == 0;

      if (!skip)
      {
        writer.WriteRaw("<RequestedDocumentCopies>GENERAL_AGENCY_AGREEMENT</RequestedDocumentCopies>");
      }

      WriteDocumentReferences(writer);

      writer.EndElement("EtdDetail");
    }

    /// <summary>
    /// Adds a DocumentReferences element for each ShippingDocuments entry whose GetKeepAlive is
    /// true. LineNumber comes from GetStatusCode, CustomerReference from GetRealm, and DocumentType
    /// from LookupDocumentType of GetErrorCode.
    /// </summary>
    private void WriteDocumentReferences(XmlWriter writer)
    {
      for (int index = 0; index < ShippingDocuments.GetCount(); index++)
      {
        HttpResponseState document;

        document = (HttpResponseState)ShippingDocuments.GetItem(index);

        TextBuffer buffer = new TextBuffer();

        if (document.GetKeepAlive())
        {
          writer.WriteRaw("<DocumentReferences>\r\n");
          writer.WriteInteger("LineNumber", document.GetStatusCode());
          writer.WriteElement("CustomerReference", document.GetRealm());
          writer.WriteElement("DocumentType", LookupDocumentType(document.GetErrorCode()));
          writer.WriteRaw("</DocumentReferences>\r\n");
        }
      }
    }

    /// <summary>
    /// A single flag test, used by the reply path choice, the return detail and the pending detail.
    /// </summary>
    protected internal bool IsPendingShipment()
    {
      return (specialServiceFlags & RequestBase.PendingShipment) != 0;
    }

    protected internal string GetUploadDocumentsReplyPath()
    {
      return (useSoap) ? "/Envelope/Body/UploadDocumentsReply/" : "/UploadDocumentsReply/";
    }

    private string GetVersionCaptureReplyPath()
    {
      return (useSoap) ? "/Envelope/Body/VersionCaptureReply/" : "/VersionCaptureReply/";
    }

    private string GetGroundCloseReplyPath()
    {
      return (useSoap) ? "/Envelope/Body/GroundCloseReply/" : "/GroundCloseReply/";
    }

    private string GetCloseWithDocumentsReplyPath()
    {
      return (useSoap) ? "/Envelope/Body/CloseWithDocumentsReply/" : "/CloseWithDocumentsReply/";
    }

    private string GetSmartPostCloseReplyPath()
    {
      return (useSoap) ? "/Envelope/Body/SmartPostCloseReply/" : "/SmartPostCloseReply/";
    }

    private string GetReprintReplyPath()
    {
      return (useSoap) ? "/Envelope/Body/GroundCloseReportsReprintReply/" : "/GroundCloseReportsReprintReply/";
    }

    private string GetShipmentReplyPath()
    {
      return (useSoap) ? "/Envelope/Body/ShipmentReply/" : "/ShipmentReply/";
    }

    /// <summary>
    /// Shipment replies come back under CreatePendingShipmentReply when the pending flag is set and
    /// under ProcessShipmentReply otherwise, with the SOAP envelope prefix when useSoap is set.
    /// </summary>
    private string GetProcessReplyPath()
    {
      if (useSoap)
      {
        return (IsPendingShipment()) ? "/Envelope/Body/CreatePendingShipmentReply/" : "/Envelope/Body/ProcessShipmentReply/";
      }
      else
      {
        return (IsPendingShipment()) ? "/CreatePendingShipmentReply/" : "/ProcessShipmentReply/";
      }
    }

    /// <summary>
    /// Reads a value relative to the current process reply root, so the pending flag must match the
    /// request that produced the reply.
    /// </summary>
    private string ReadShipmentValue(string path)
    {
      return ReadValue(GetProcessReplyPath(), path);
    }

    /// <summary>
    /// Returns the process reply root followed by path, built in the shared pathBuffer.
    /// </summary>
    protected internal string GetPathFor(string path)
    {
      pathBuffer.Set(GetProcessReplyPath());

      pathBuffer.Append(path);

      return pathBuffer.Get();
    }

    /// <summary>
    /// Builds the ship namespace with ApiVersion appended. It reuses pathBuffer, so it overwrites
    /// any path GetPathFor just built.
    /// </summary>
    protected internal string GetApiNamespace()
    {
      pathBuffer.Set("http://fedex.com/ws/ship/v");

      pathBuffer.Append(ApiVersion.Get());

      return pathBuffer.Get();
    }

    /// <summary>
    /// Clears request and reply state back to defaults after base.Reset. Carrier code 1, account
    /// masking on, declared and customs values 0.00, load and count 1, package type PKG, B13A
    /// filing NOT_REQUIRED and document stock 7. ApiVersion is not reset.
    /// </summary>
    public override void Reset()
    {
      // The base reset runs first, so the defaults set below take precedence over anything it sets
      // on shared fields.
      base.Reset();

      CarrierCode = 1;

      CustomerTransactionId.Clear();

      CompanyCloseTime.Clear();

      MaskAccountNumber = true;

      shipDate.Clear();

      shipTime.Clear();

      DropoffType = 0;

      RateType = 0;

      AddressLabelCopies = 1;

      AddressLabelStartingPosition = 0;

      DeclaredValue.Set("0.00");

      PickupLocationId.Clear();

      FedExPackageLocationType = 0;

      CountryRelationshipType = 0;

      OriginLocationId.Clear();

      VendorProductPlatform.Clear();

      DocTabContent.Clear();

      Remarks.Clear();

      SenderAddress.Clear();

      PayorAddress.Clear();

      Sender.Clear();

      Payor.Clear();

      PayorPhone.Reset();

      LabelOriginAddress.Clear();

      LabelOriginContact.Clear();

      SetLoadAndCount(1);

      BookingNumber.Clear();

      DeliveryInstructions.Clear();

      BlockVisibility = false;

      UseAccountAddress = false;

      RecipientAddress.Clear();

      PickupPhoneNumber.Clear();

      Recipient.Clear();

      // All four label settings go back to 0, which puts the image type and stock type back on the
      // PAPER_ path in WriteLabelSpecification.
      labelFormatType = labelImageType = labelOrientation = labelStockType = 0;

      Notifications.Clear();

      deleteTrackingNumber.Clear();

      masterTrackingNumber.Clear();

      masterTrackingIdType.Clear();

      masterFormId.Clear();

      SmartPostTrackingNumbers.Clear();

      CloseReport.ClearItem();

      codTrackingNumber.Clear();

      // The close buffers are cleared through their setters, so each gets an empty base64 decode
      // rather than a plain Clear.
      SetCloseManifestData("");

      SetCloseSummaryData("");

      SetCloseReportData("");

      SetCloseDocumentData("");

      ShippersLoadAndCount = 0;

      ShippingDocumentTypes = 0;

      shippingDocumentStockType = 7;

      shippingDocumentImageType = 0;

      EtdDocumentTypes = 0;

      shippingDocumentFile.Clear();

      packageDocumentFile.Clear();

      InvoiceSpecialInstructions.Clear();

      CodRecipientCompany.Clear();

      CodRecipientName.Clear();

      CodRecipientPhone.Clear();

      CodRecipientAddress1.Clear();

      CodRecipientAddress2.Clear();

      CodRecipientCity.Clear();

      CodRecipientState.Clear();

      CodRecipientZipCode.Clear();

      CodRecipientCountryCode.Clear();

      CodRecipientResidential = false;

      ClearanceBrokerageType = 0;

      Shipper.Clear();

      ShipperAddress.Clear();

      CustomsValue.Reset();

      ExportComplianceType = 0;

      EntryNumber.Clear();

      ForeignTradeZoneCode.Clear();

      LicenseNumber.Clear();

      LicenseExpirationDate.Clear();

      CustomsValueAmount.Set("0.00");

      ExportCompliance.Clear();

      PermitNumber.Clear();

      RegulatoryControlType.Clear();

      // The admissibility package type defaults to PKG and B13A filing to NOT_REQUIRED, not to
      // empty strings.
      PackageType.Set("PKG");

      B13AFiling.Set("NOT_REQUIRED");

      IncludeDocuments = false;

      SenderTinType.Clear();

      SenderTinNumber.Clear();

      RecipientTinType.Clear();

      RecipientTinNumber.Clear();

      ShippingDocumentNames.Clear();

      ShippingDocumentData.Clear();

      DangerousGoodsOfferors.Clear();

      DangerousGoodsPackagingAggregates.Clear();

      DangerousGoodsContainersAggregates.Clear();

      DangerousGoodsSignatories.Clear();

      DangerousGoodsAdditionalHandlings.Clear();

      DangerousGoodsRadioactivityDetails.Clear();

      DangerousGoodsIsrContacts.Clear();

      IncludeAllRates = false;

      PackageRateDetails.Clear();

      ShipmentRatingTotals.Clear();
    }

    public string GetCodTrackingNumber()
    {
      return codTrackingNumber.Get();
    }

    /// <summary>
    /// Reads DeliveryDay from the reply. When it is absent and TransitTime is present,
    /// ComputeDeliveryDay derives it from shipDate and the transit time.
    /// </summary>
    public string GetDeliveryDay()
    {
      deliveryDay.Set(ReadShipmentValue("CompletedShipmentDetail/OperationalDetail/DeliveryDay"));

      transitTime.Set(ReadShipmentValue("CompletedShipmentDetail/OperationalDetail/TransitTime"));

      if ((deliveryDay.Length() == 0) && (transitTime.Length() > 0))
      {
        ComputeDeliveryDay(deliveryDay, shipDate, transitTime);
      }

      return deliveryDay.Get();
    }

    /// <summary>
    /// Reads DeliveryDate from the reply. When it is absent and TransitTime is present, FormatDate
    /// derives it from shipDate and the transit time.
    /// </summary>
    public string GetDeliveryDate()
    {
      deliveryDate.Set(ReadShipmentValue("CompletedShipmentDetail/OperationalDetail/DeliveryDate"));

      transitTime.Set(ReadShipmentValue("CompletedShipmentDetail/OperationalDetail/TransitTime"));

      if ((deliveryDate.Length() == 0) && (transitTime.Length() > 0))
      {
        FormatDate(deliveryDate, shipDate, transitTime);
      }

      return deliveryDate.Get();
    }

    public string GetMasterFormId()
    {
      return ReadShipmentValue("CompletedShipmentDetail/MasterTrackingId/FormId");
    }

    public string GetMasterTrackingNumber()
    {
      return masterTrackingNumber.Get();
    }

    public string GetNaftaDate()
    {
      return masterTrackingIdType.Get();
    }

    /// <summary>
    /// Returns the shipment-level rating aggregate. A read failure is swallowed, leaving an empty
    /// or partial result, and the shared aggregate buffer is overwritten.
    /// </summary>
    public string GetShipmentRating()
    {
      ShipmentRatingAggregate.Clear();

      try
      {
        ReadAggregate(GetPathFor("CompletedShipmentDetail/ShipmentRating"), ShipmentRatingAggregate);
      }
      catch (EngineException)
      {
      }

      return ShipmentRatingAggregate.Get();
    }

    public string GetShipmentNetCharge()
    {
      return ReadShipmentValue("CompletedShipmentDetail/ShipmentRating/ShipmentRateDetails/TotalNetCharge/Amount");
    }

    /// <summary>
    /// The inverse of GetDeliveryDate. With no TransitTime in the reply, ComputeDaysBetween derives
    /// it from shipDate and DeliveryDate.
    /// </summary>
    public string GetTransitTime()
    {
      transitTime.Set(ReadShipmentValue("CompletedShipmentDetail/OperationalDetail/TransitTime"));

      deliveryDate.Set(ReadShipmentValue("CompletedShipmentDetail/OperationalDetail/DeliveryDate"));

      if ((transitTime.Length() == 0) && (deliveryDate.Length() > 0))
      {
        ComputeDaysBetween(transitTime, shipDate, deliveryDate);
      }

      return transitTime.Get();
    }

    /// <summary>
    /// Shared reply check for the delete operations. It throws on a fault, parses notifications
    /// under ShipmentReply or, if that node is absent, from the document root, and then runs
    /// CheckErrors.
    /// </summary>
    public void ApplyFaultPath()
    {
      ThrowOnFault((useSoap) ? "/Envelope/Body/Fault/" : "/soapenv:Fault/");

      if (ResponseReader.Exists(GetShipmentReplyPath()))
      {
        ParseNotifications(GetShipmentReplyPath());
      }
      else
      {
        ParseNotifications("/");
      }

      CheckErrors();
    }

    /// <summary>
    /// Saves the COD return label for the package at index, if either the shipment COD flag or the
    /// package's COD bit 32 is set.
    /// </summary>
    public void ProcessCodReturnLabel(int index)
    {
      Package package;

      int position, count;

      string documentType;

      package = (Package)packages.GetItem(index);

      if ((specialServiceFlags & RequestBase.Cod) == 0 && (package.GetSpecialServices() & 32) == 0)
      {
        return;
      }

      position = 0;

      // For service types 15, 16 and 29 the label comes from the package's CodReturnDetail and
      // goes to the package's COD label file.
      if ((ServiceType == 15) || (ServiceType == 16) || (ServiceType == 29))
      {
        package.SetCodLabel(ReadPathValue(GetPathFor("CompletedShipmentDetail/CompletedPackageDetails/CodReturnDetail/Label/Parts/Image")));

        WriteBufferFile(package.GetCodLabelFile(), package.CodLabel);
      }
      else
      {
        // Other service types look through AssociatedShipments for a COD return type. If none
        // matches, position keeps the last value examined, or 0 when there are none.
        count = CountElements(GetPathFor("CompletedShipmentDetail"), "AssociatedShipments");

        for (int shipment = 0; shipment < count; shipment++)
        {
          position = GetElementPosition(GetPathFor("CompletedShipmentDetail"), "AssociatedShipments", shipment + 1) - 1;

          documentType = ReadIndexedValue(GetPathFor("CompletedShipmentDetail/[%i]/Type"), position);

          if (CompareText(documentType, "COD_RETURN") == 0 || CompareText(documentType, "COD_AND_DELIVERY_ON_INVOICE_ACCEPTANCE_RETURN") == 0)
          {
            break;
          }
        }

        // The tracking number and label are read at the chosen position. The label is decoded
        // through SetCodLabel and written to CodLabelFile.
        SetCodTrackingNumber(ReadIndexedValue(GetPathFor("CompletedShipmentDetail/[%i]/TrackingId/TrackingNumber"), position));

        SetCodLabel(ReadIndexedValue(GetPathFor("CompletedShipmentDetail/[%i]/Label/Parts/Image"), position));

        WriteBufferFile(CodLabelFile.Get(), DispatchDate);
      }
    }

    /// <summary>
    /// Deletes one package by tracking number. The number is stored with SetPaymentDetail, which
    /// feeds the TrackingNumber element, and the request uses the fixed ship version 15.
    /// </summary>
    public void DeleteShipmentByTracking(string trackingNumber, int trackingType)
    {
      XmlWriter writer;

      writer = new XmlWriter();

      SetPaymentDetail(trackingNumber);

      // The namespace and version are fixed at 15 here and do not follow ApiVersion.
      WriteEnvelopeStart(writer, "DeleteShipmentRequest", "http://fedex.com/ws/ship/v15");

      WriteAuthentication(writer);

      writer.WriteRaw("<TransactionDetail>\r\n");

      writer.WriteElement("CustomerTransactionId", "test delete shipment");

      writer.WriteRaw("</TransactionDetail>\r\n");

      writer.WriteRaw("<Version><ServiceId>ship</ServiceId><Major>15</Major><Intermediate>0</Intermediate><Minor>0</Minor></Version>");

      WriteShipDate(writer, "ShipTimestamp", false);

      writer.WriteRaw("<TrackingId>\r\n");

      writer.WriteElement("TrackingIdType", GetTrackingIdType(trackingType));

      writer.WriteElement("TrackingNumber", deleteTrackingNumber.Get());

      writer.WriteRaw("</TrackingId>\r\n");

      // DELETE_ONE_PACKAGE is the only difference in body content from DeleteShipment, apart from
      // which field holds the number.
      writer.WriteElement("DeletionControl", "DELETE_ONE_PACKAGE");

      WriteEnvelopeEnd(writer, "DeleteShipmentRequest");

      SendRequest(writer.GetXml());

      ApplyFaultPath();
    }

    /// <summary>
    /// Deletes a whole shipment. The argument overwrites masterTrackingNumber, which is then sent,
    /// and DeletionControl asks for all packages.
    /// </summary>
    public void DeleteShipment(string trackingNumber, int trackingType)
    {
      XmlWriter writer;

      writer = new XmlWriter();

      SetMasterTrackingNumber(trackingNumber);

      WriteEnvelopeStart(writer, "DeleteShipmentRequest", "http://fedex.com/ws/ship/v15");

      WriteAuthentication(writer);

      writer.WriteRaw("<TransactionDetail>\r\n");

      writer.WriteElement("CustomerTransactionId", "test delete shipment");

      writer.WriteRaw("</TransactionDetail>\r\n");

      writer.WriteRaw("<Version><ServiceId>ship</ServiceId><Major>15</Major><Intermediate>0</Intermediate><Minor>0</Minor></Version>");

      WriteShipDate(writer, "ShipTimestamp", false);

      writer.WriteRaw("<TrackingId>\r\n");

      writer.WriteElement("TrackingIdType", GetTrackingIdType(trackingType));

      writer.WriteElement("TrackingNumber", masterTrackingNumber.Get());

      writer.WriteRaw("</TrackingId>\r\n");

      writer.WriteElement("DeletionControl", "DELETE_ALL_PACKAGES");

      WriteEnvelopeEnd(writer, "DeleteShipmentRequest");

      SendRequest(writer.GetXml());

      ApplyFaultPath();
    }

    /// <summary>
    /// Requests a reprint of ground close reports for CloseReport's date, tracking number and
    /// report kind, then saves the returned file to CloseReport's description path.
    /// </summary>
    public void ReprintGroundCloseDocuments()
    {
      XmlWriter writer;

      string requestName;

      writer = new XmlWriter();

      requestName = "GroundCloseReportsReprintRequest";

      WriteEnvelopeStart(writer, requestName, "http://fedex.com/ws/close/v2");

      WriteAuthentication(writer);

      writer.WriteRaw("<TransactionDetail>\r\n");

      writer.WriteElement("CustomerTransactionId", "test reprint documents operation");

      writer.WriteRaw("</TransactionDetail>\r\n");

      writer.WriteRaw("<Version>\r\n");

      writer.WriteRaw("<ServiceId>clos</ServiceId>\r\n");

      writer.WriteRaw("<Major>2</Major>\r\n");

      writer.WriteRaw("<Intermediate>1</Intermediate>\r\n");

      writer.WriteRaw("<Minor>0</Minor>\r\n");

      writer.WriteRaw("</Version>\r\n");

      writer.WriteElement("ReportDate", CloseReport.GetSku());

      writer.WriteElement("TrackingNumber", CloseReport.GetCountryCode());

      writer.WriteElement("CloseReportType", GetOptionalLookup(CloseReport.GetQuantity(), false));

      WriteEnvelopeEnd(writer, requestName);

      SendRequest(writer.GetXml());

      // A fault throws at once. Otherwise notifications come from the reprint reply or the
      // document root, and CheckErrors runs before any file is read.
      ThrowOnFault((useSoap) ? "/Envelope/Body/Fault/" : "/soapenv:Fault/");

      string filePath;

      if (ResponseReader.Exists(GetReprintReplyPath()))
      {
        ParseNotifications(GetReprintReplyPath());
      }
      else
      {
        ParseNotifications("/");
      }

      CheckErrors();

      filePath = "Manifests/File";

      // Kinds 0 and 1 save into the manifest buffer, 2 the report, 3 the document and 4 the
      // summary. Any other kind saves nothing.
      if ((CloseReport.GetQuantity() == 0) || (CloseReport.GetQuantity() == 1))
      {
        SetCloseManifestData(ReadValue(GetReprintReplyPath(), filePath));

        WriteBufferFile(CloseReport.GetDescription(), closeManifestData);
      }
      else if (CloseReport.GetQuantity() == 2)
      {
        SetCloseReportData(ReadValue(GetReprintReplyPath(), filePath));

        WriteBufferFile(CloseReport.GetDescription(), closeReportData);
      }
      else if (CloseReport.GetQuantity() == 3)
      {
        SetCloseDocumentData(ReadValue(GetReprintReplyPath(), filePath));

        WriteBufferFile(CloseReport.GetDescription(), closeDocumentData);
      }
      else if (CloseReport.GetQuantity() == 4)
      {
        SetCloseSummaryData(ReadValue(GetReprintReplyPath(), filePath));

        WriteBufferFile(CloseReport.GetDescription(), closeSummaryData);
      }
    }

    /// <summary>
    /// Kind 0 sends a ground close with a cutoff timestamp, and any other kind is handed to
    /// CloseWithDocuments.
    /// </summary>
    public void CloseGroundShipments()
    {
      XmlWriter writer;

      string requestName, filePath;

      // Only kind 0 reaches this branch, so of the file choices below only the manifest one runs
      // here.
      if ((CloseReport.GetQuantity() == 0))
      {
        writer = new XmlWriter();

        requestName = "GroundCloseRequest";

        WriteEnvelopeStart(writer, requestName, "http://fedex.com/ws/close/v2");

        WriteAuthentication(writer);

        writer.WriteRaw("<TransactionDetail>\r\n");

        writer.WriteElement("CustomerTransactionId", "Close Ground shipments");

        writer.WriteRaw("</TransactionDetail>\r\n");

        writer.WriteRaw("<Version>\r\n");

        writer.WriteRaw("<ServiceId>clos</ServiceId>\r\n");

        writer.WriteRaw("<Major>2</Major>\r\n");

        writer.WriteRaw("<Intermediate>1</Intermediate>\r\n");

        writer.WriteRaw("<Minor>0</Minor>\r\n");

        writer.WriteRaw("</Version>");

        WriteCloseDate(writer, "TimeUpToWhichShipmentsAreToBeClosed");

        WriteEnvelopeEnd(writer, requestName);

        SendRequest(writer.GetXml());

        ThrowOnFault((useSoap) ? "/Envelope/Body/Fault/" : "/soapenv:Fault/");

        if (ResponseReader.Exists(GetGroundCloseReplyPath()))
        {
          ParseNotifications(GetGroundCloseReplyPath());
        }
        else
        {
          ParseNotifications("/");
        }

        CheckErrors();

        filePath = "Manifest/File";

        if (CloseReport.GetQuantity() == 0 || CloseReport.GetQuantity() == 1)
        {
          SetCloseManifestData(ReadValue(GetGroundCloseReplyPath(), filePath));

          WriteBufferFile(CloseReport.GetDescription(), closeManifestData);
        }
        else if (CloseReport.GetQuantity() == 2)
        {
          SetCloseReportData(ReadValue(GetGroundCloseReplyPath(), filePath));

          WriteBufferFile(CloseReport.GetDescription(), closeReportData);
        }
        else if (CloseReport.GetQuantity() == 3)
        {
          SetCloseDocumentData(ReadValue(GetGroundCloseReplyPath(), filePath));

          WriteBufferFile(CloseReport.GetDescription(), closeDocumentData);
        }
        else if (CloseReport.GetQuantity() == 4)
        {
          SetCloseSummaryData(ReadValue(GetGroundCloseReplyPath(), filePath));

          WriteBufferFile(CloseReport.GetDescription(), closeSummaryData);
        }
      }
      else
      {
        // Every non-zero kind goes through CloseWithDocuments, including kinds outside 1 through
        // 4.
        CloseWithDocuments();
      }
    }

    /// <summary>
    /// Sends a close request, version 5, that asks for the close document type picked by
    /// CloseReport's kind. The returned document image is saved to CloseReport's description path.
    /// </summary>
    public void CloseWithDocuments()
    {
      XmlWriter writer;

      string requestName, filePath;

      writer = new XmlWriter();

      requestName = "CloseWithDocumentsRequest";

      WriteEnvelopeStart(writer, requestName, "http://fedex.com/ws/close/v5");

      WriteAuthentication(writer);

      writer.WriteRaw("<TransactionDetail>\r\n");

      writer.WriteElement("CustomerTransactionId", "CloseWithDocumentsRequest");

      writer.WriteRaw("</TransactionDetail>\r\n");

      writer.WriteRaw("<Version>\r\n");

      writer.WriteRaw("<ServiceId>clos</ServiceId>\r\n");

      writer.WriteRaw("<Major>5</Major>\r\n");

      writer.WriteRaw("<Intermediate>0</Intermediate>\r\n");

      writer.WriteRaw("<Minor>0</Minor>\r\n");

      writer.WriteRaw("</Version>");

      writer.WriteElement("ActionType", "CLOSE");

      // Reuses WriteCloseDate, so an empty date is set to today and stored in CloseReport.
      WriteCloseDate(writer, "ReprintCloseDate");

      writer.StartElement("CloseDocumentSpecification");

      // GetOptionalLookup with true gives the close document type name for the current kind.
      writer.WriteElement("CloseDocumentTypes", GetOptionalLookup(CloseReport.GetQuantity(), true));

      writer.EndElement("CloseDocumentSpecification");

      WriteEnvelopeEnd(writer, requestName);

      SendRequest(writer.GetXml());

      ThrowOnFault((useSoap) ? "/Envelope/Body/Fault/" : "/soapenv:Fault/");

      if (ResponseReader.Exists(GetCloseWithDocumentsReplyPath()))
      {
        ParseNotifications(GetCloseWithDocumentsReplyPath());
      }
      else
      {
        ParseNotifications("/");
      }

      CheckErrors();

      // The document image path differs from the manifest path used by the ground close and the
      // reprint.
      filePath = "Documents/Parts/Image/";

      if (CloseReport.GetQuantity() == 0 || CloseReport.GetQuantity() == 1)
      {
        SetCloseManifestData(ReadValue(GetCloseWithDocumentsReplyPath(), filePath));

        WriteBufferFile(CloseReport.GetDescription(), closeManifestData);
      }
      else if (CloseReport.GetQuantity() == 2)
      {
        SetCloseReportData(ReadValue(GetCloseWithDocumentsReplyPath(), filePath));

        WriteBufferFile(CloseReport.GetDescription(), closeReportData);
      }
      else if (CloseReport.GetQuantity() == 3)
      {
        SetCloseDocumentData(ReadValue(GetCloseWithDocumentsReplyPath(), filePath));

        WriteBufferFile(CloseReport.GetDescription(), closeDocumentData);
      }
      else if (CloseReport.GetQuantity() == 4)
      {
        SetCloseSummaryData(ReadValue(GetCloseWithDocumentsReplyPath(), filePath));

        WriteBufferFile(CloseReport.GetDescription(), closeSummaryData);
      }
    }

    /// <summary>
    /// Sends a hub close with hubId and customerManifestId for destination US and checks the reply
    /// for faults and errors. Nothing is saved from the reply.
    /// </summary>
    public void CloseSmartPostShipments()
    {
      XmlWriter writer;

      string requestName;

      writer = new XmlWriter();

      requestName = "SmartPostCloseRequest";

      WriteEnvelopeStart(writer, requestName, "http://fedex.com/ws/close/v2");

      WriteAuthentication(writer);

      writer.WriteRaw("<TransactionDetail>\r\n");

      writer.WriteElement("CustomerTransactionId", "Smart_Post_close_Basic_POS");

      writer.WriteRaw("</TransactionDetail>\r\n");

      writer.WriteRaw("<Version>\r\n");

      writer.WriteRaw("<ServiceId>clos</ServiceId>\r\n");

      writer.WriteRaw("<Major>2</Major>\r\n");

      writer.WriteRaw("<Intermediate>0</Intermediate>\r\n");

      writer.WriteRaw("<Minor>0</Minor>\r\n");

      writer.WriteRaw("</Version>");

      writer.WriteValue("HubId", hubId.Get(), true);

      writer.WriteElement("CustomerManifestId", customerManifestId.Get());

      writer.WriteElement("DestinationCountryCode", "US");

      // Carrier code 2 sends FDXG, and every other value sends FXSP.
      if (CarrierCode == 2)
      {
        writer.WriteElement("PickUpCarrier", "FDXG");
      }
      else
      {
        writer.WriteElement("PickUpCarrier", "FXSP");
      }

      WriteEnvelopeEnd(writer, requestName);

      SendRequest(writer.GetXml());

      ThrowOnFault((useSoap) ? "/Envelope/Body/Fault/" : "/soapenv:Fault/");

      if (ResponseReader.Exists(GetSmartPostCloseReplyPath()))
      {
        ParseNotifications(GetSmartPostCloseReplyPath());
      }
      else
      {
        ParseNotifications("/");
      }

      // CheckErrors decides whether the close is treated as failed.
      CheckErrors();
    }

    /// <summary>
    /// Registers the origin location id and product platform with the registration service. It
    /// throws EngineException 527 if notifications left error text.
    /// </summary>
    public void CaptureVersion()
    {
      XmlWriter writer = new XmlWriter();

      WriteEnvelopeStart(writer, "VersionCaptureRequest", "http://fedex.com/ws/registration/v2");

      WriteAuthentication(writer);

      writer.WriteRaw("<TransactionDetail>\r\n");

      writer.WriteElement("CustomerTransactionId", "Version Capture Request");

      writer.WriteRaw("</TransactionDetail>\r\n");

      writer.WriteRaw("<Version>\r\n<ServiceId>fcas</ServiceId>\r\n<Major>2</Major>\r\n<Intermediate>1</Intermediate>\r\n<Minor>0</Minor>\r\n</Version>\r\n");

      writer.WriteValue("OriginLocationId", OriginLocationId.Get(), true);

      writer.WriteValue("VendorProductPlatform", VendorProductPlatform.Get(), true);

      WriteEnvelopeEnd(writer, "VersionCaptureRequest");

      SendRequest(writer.GetXml());

      ThrowOnFault(useSoap ? "/Envelope/Body/Fault/" : "/soapenv:Fault/");

      if (ResponseReader.Exists(GetVersionCaptureReplyPath()))
      {
        ParseNotifications(GetVersionCaptureReplyPath());
      }

      // The error text comes from ParseNotifications. When the reply root is missing, nothing is
      // parsed and no error is raised.
      if (errors.Length() > 0)
      {
        throw new EngineException(527, errors.Get());
      }
    }

    /// <summary>
    /// Uploads each ShippingDocuments entry with its line number, reference, type, file name and
    /// content, then reads the per-document statuses. With no documents it sends nothing.
    /// </summary>
    public void UploadDocuments()
    {
      XmlWriter writer = null;

      HttpResponseState document;

      TextBuffer content;

      // An empty list returns before any request is built.
      if (ShippingDocuments.GetCount() == 0)
      {
        return;
      }

      writer = new XmlWriter();

      WriteEnvelopeStart(writer, "UploadDocumentsRequest", "http://fedex.com/ws/uploaddocument/v1");

      WriteAuthentication(writer);

      writer.WriteRaw("<TransactionDetail>\r\n");

      writer.WriteElement("CustomerTransactionId", CustomerTransactionId.Length() > 0 ? GetCustomerTransactionId() : "test ship");

      writer.WriteRaw("</TransactionDetail>\r\n");

      writer.WriteRaw("<Version>\r\n<ServiceId>cdus</ServiceId>\r\n<Major>1</Major>\r\n<Intermediate>2</Intermediate>\r\n<Minor>0</Minor>\r\n</Version>\r\n");

      // Origin country comes from SenderAddress and destination country from PayorAddress.
      writer.WriteElement("OriginCountryCode", SenderAddress.GetCountryCode());

      writer.WriteElement("DestinationCountryCode", PayorAddress.GetCountryCode());

      for (int index = 0; index < ShippingDocuments.GetCount(); index++)
      {
        document = (HttpResponseState)ShippingDocuments.GetItem(index);

        content = new TextBuffer();

        writer.WriteRaw("<Documents>\r\n");

        // A line number is written only when the stored value is above 0.
        if (document.GetStatusCode() > 0)
        {
          writer.WriteInteger("LineNumber", document.GetStatusCode());
        }

        writer.WriteElement("CustomerReference", document.GetRealm());

        writer.WriteElement("DocumentType", LookupDocumentType(document.GetErrorCode()));

        writer.WriteElement("FileName", document.GetFilename());

        // A non-empty GetHost value is loaded as a file and its bytes are sent base64-encoded.
        // Otherwise GetScheme supplies the content text directly.
        if (GetLength(document.GetHost()) != 0)
        {
          LoadFile(document.GetHost(), content);

          writer.WriteRaw("<DocumentContent>");

          writer.WriteBase64(content.GetBytes(), content.Length());

          writer.WriteRaw("</DocumentContent>");
        }
        else
        {
          writer.WriteElement("DocumentContent", document.GetScheme());
        }

        writer.WriteRaw("</Documents>\r\n");
      }

      WriteEnvelopeEnd(writer, "UploadDocumentsRequest");

      SendRequest(writer.GetXml());

      ThrowOnFault((useSoap) ? "/Envelope/Body/Fault/" : "/soapenv:Fault/");

      ParseNotifications(GetUploadDocumentsReplyPath());

      // Upload failures are reported by ReadDocumentStatuses, which throws after checking every
      // status.
      ReadDocumentStatuses(GetUploadDocumentsReplyPath());
    }

    /// <summary>
    /// Reads each DocumentStatuses entry into a new HttpResponseState. It collects a message for
    /// every entry marked ERROR or FAILURE and throws EngineException 531 with all of them at the
    /// end.
    /// </summary>
    private void ReadDocumentStatuses(string path)
    {
      int count = CountElements(path, "DocumentStatuses");

      bool failed = false;

      TextBuffer message;

      message = new TextBuffer();

      for (int index = 0; index < count; index++)
      {
        HttpResponseState status;

        status = new HttpResponseState();

        int position;

        // GetElementPosition gives a 1-based position, and -1 turns it into the 0-based index that
        // ReadIndexedField takes.
        position = GetElementPosition(path, "DocumentStatuses", index + 1) - 1;

        string result;

        result = ReadIndexedField(path, position, "/Success");

        // Only the exact results ERROR and FAILURE count as failed, and any other text counts as
        // success.
        if (CompareText(result, "ERROR") == 0 || CompareText(result, "FAILURE") == 0)
        {
          status.SetSecure(false);
        }
        else
        {
          status.SetSecure(true);
        }

        status.SetFilename(ReadIndexedField(path, position, "/FileName"));

        status.SetTimeout(ParseStatusCode(ReadIndexedField(path, position, "/StatusInfo")));

        status.SetContentEncoding(ReadIndexedField(path, position, "/Message"));

        // Each failure adds a line like: The file a.pdf was not uploaded successfully. followed by
        // the reply message and a blank line.
        if (!status.IsSecure())
        {
          failed = true;

          message.Append("The file ");

          message.Append(status.GetFilename());

          message.Append(" was not uploaded successfully. ");

          message.Append(status.GetContentEncoding());

          message.Append("\r\n\r\n");
        }
      }

      // All statuses are read before throwing, so one exception reports every failed file.
      if (failed)
      {
        throw new EngineException(531, message.Get());
      }
    }

    /// <summary>
    /// Cancels a scheduled pickup by confirmation number and reason, using the stored ship date,
    /// location id, remarks and sender contact. It returns the reply's Message text.
    /// </summary>
    public string CancelPickup(string confirmationNumber, string reason)
    {
      string result = "";

      XmlWriter writer;

      writer = new XmlWriter();

      WriteEnvelopeStart(writer, "CancelPickupRequest", "http://fedex.com/ws/pickup/v5");

      WriteAuthentication(writer);

      writer.StartElement("TransactionDetail");

      writer.WriteElement("CustomerTransactionId", CustomerTransactionId.Length() > 0 ? GetCustomerTransactionId() : "test ship");

      writer.EndElement("TransactionDetail");

      writer.StartElement("Version");

      writer.WriteElement("ServiceId", "disp");

      writer.WriteElement("Major", "5");

      writer.WriteElement("Intermediate", "0");

      writer.WriteElement("Minor", "0");

      writer.EndElement("Version");

      // The carrier code is written through LookupServiceType, as in the other pickup requests.
      writer.WriteValue("CarrierCode", LookupServiceType(CarrierCode), true);

      writer.WriteValue("PickupConfirmationNumber", confirmationNumber, true);

      writer.WriteValue("ScheduledDate", shipDate.Get(), true);

      writer.WriteValue("Location", PickupLocationId.Get(), true);

      writer.WriteElement("Remarks", Remarks.Get());

      writer.WriteElement("Reason", reason);

      writer.WriteElement("ContactName", Sender.GetName());

      writer.WriteElement("PhoneNumber", Sender.GetPhone());

      WriteEnvelopeEnd(writer, "CancelPickupRequest");

      SendRequest(writer.GetXml());

      ThrowOnFault(useSoap ? "/Envelope/Body/Fault/" : "/soapenv:Fault/");

      ParseNotifications(GetCancelPickupReplyPath());

      // Only Message is returned. Any error text from notifications is not turned into an
      // exception here.
      result = ReadValue(GetCancelPickupReplyPath(), "Message");

      return result;
    }

    /// <summary>
    /// Asks for pickup availability at the sender address. It sends the ship date, ready time,
    /// close time, carrier and first package's size, then updates the ship date, time, carrier and
    /// cutoff and access times from the reply.
    /// </summary>
    public void RequestPickupAvailability()
    {
      XmlWriter writer;

      writer = new XmlWriter();

      WriteEnvelopeStart(writer, "PickupAvailabilityRequest", "http://fedex.com/ws/pickup/v5");

      WriteAuthentication(writer);

      writer.StartElement("TransactionDetail");

      writer.WriteElement("CustomerTransactionId", CustomerTransactionId.Length() > 0 ? GetCustomerTransactionId() : "test disp");

      writer.EndElement("TransactionDetail");

      writer.StartElement("Version");

      writer.WriteElement("ServiceId", "disp");

      writer.WriteElement("Major", "5");

      writer.WriteElement("Intermediate", "0");

      writer.WriteElement("Minor", "0");

      writer.EndElement("Version");

      // The pickup address is SenderAddress, written under the PickupAddress element name.
      WriteAddress(writer, SenderAddress, "PickupAddress");

      string today;

      today = System.DateTime.Now.ToString("yyyy-MM-dd");

      // An empty ship date, or one matching today, is sent as SAME_DAY and the stored date is set
      // to today. Any other date is sent as FUTURE_DAY unchanged.
      if (!(shipDate.Length() != 0 && !shipDate.Matches(today)))
      {
        writer.WriteElement("PickupRequestType", "SAME_DAY");
        shipDate.Set(today);
      }
      else
      {
        writer.WriteElement("PickupRequestType", "FUTURE_DAY");
      }

      writer.WriteElement("DispatchDate", shipDate.Get());

      writer.WriteElement("PackageReadyTime", shipTime.Get());

      writer.WriteElement("CustomerCloseTime", CompanyCloseTime.Get());

      writer.WriteElement("Carriers", LookupServiceType(CarrierCode));

      writer.WriteRaw("<ShipmentAttributes>\r\n");

      // Dimensions come only from the first package, and only when at least one package exists.
      if (packages.GetCount() > 0)
      {
        Package package;

        package = (Package)packages.GetItem(0);

        writer.WriteRaw("<Dimensions>\r\n");

        writer.WriteInteger("Length", package.GetLength());

        writer.WriteInteger("Width", package.GetWidth());

        writer.WriteInteger("Height", package.GetHeight());

        writer.WriteElement("Units", GetSizeUnit());

        writer.WriteRaw("</Dimensions>\r\n");
      }

      // Weight is sent only when productVersion holds text.
      if (productVersion.Length() > 0)
      {
        writer.WriteRaw("<Weight>\r\n");

        writer.WriteValue("Units", base.GetWeightUnit(), true);

        writer.WriteValue("Value", productVersion.Get(), true);

        writer.WriteRaw("</Weight>\r\n");
      }

      writer.WriteRaw("</ShipmentAttributes>\r\n");

      WriteEnvelopeEnd(writer, "PickupAvailabilityRequest");

      SendRequest(writer.GetXml());

      ThrowOnFault(useSoap ? "/Envelope/Body/Fault/" : "/soapenv:Fault/");

      ParseNotifications(GetPickupAvailabilityReplyPath());

      // RequestTimestamp is split at T. shipDate keeps the part before it, and shipTime is cut
      // from T onward.
      shipDate.Set(ReadValue(GetPickupAvailabilityReplyPath(), "RequestTimestamp"));

      shipTime.Set(shipDate.Get());

      shipDate.Slice(0, shipDate.IndexOf('T'));

      shipTime.Skip(shipTime.IndexOf('T'));

      // The carrier code in the reply replaces CarrierCode, so later pickup requests use the
      // carrier that was offered.
      CarrierCode = LookupCodeFromName(ReadValue(GetPickupAvailabilityReplyPath(), "Options/Carrier"));

      CutoffTime.Set(ReadValue(GetPickupAvailabilityReplyPath(), "Options/CutOffTime"));

      AccessTime.Set(ReadValue(GetPickupAvailabilityReplyPath(), "Options/AccessTime"));
    }

    /// <summary>
    /// Named property access. Each branch returns the value for a get, or applies the value for a
    /// set and falls through to return an empty string. Unknown names go to the base class.
    /// </summary>
    protected internal override string GetParameter(FieldReader field)
    {
      int count, index, rateIndex;

      PackageRateDetail rateDetail;

      // Every branch follows the same order: return when IsGet, otherwise apply the value. A
      // read-only branch does nothing on a set.
      if (field.Is("Overwrite"))
      {
        if (field.IsGet())
        {
          return overwrite ? "True" : "False";
        }
        overwrite = field.GetBool();
      }
      else if (field.Is("ShipTime"))
      {
        if (field.IsGet())
        {
          return GetShipTime();
        }
        SetShipTime(field.GetValue());
      }
      else if (field.Is("BookingNumber"))
      {
        if (field.IsGet())
        {
          return GetBookingNumber();
        }
        SetBookingNumber(field.GetValue());
      }
      else if (field.Is("DeliveryInstructions"))
      {
        if (field.IsGet())
        {
          return GetDeliveryInstructions();
        }
        SetDeliveryInstructions(field.GetValue());
      }
      else if (field.Is("BlockVisibility"))
      {
        if (field.IsGet())
        {
          return BlockVisibility ? "True" : "False";
        }
        BlockVisibility = field.GetBool();
      }
      else if (field.Is("DryIceCount"))
      {
        // DryIceCount is stored in the base's packageCount buffer as raw text.
        if (field.IsGet())
        {
          return packageCount.Get();
        }
        packageCount.Set(field.GetValue());
      }
      else if (field.Is("DryIceWeight"))
      {
        if (field.IsGet())
        {
          return GetDryIceWeightText();
        }
        SetDryIceWeightText(field.GetValue());
      }
      else if (field.Is("ShipmentRatingAggregate"))
      {
        if (field.IsGet())
        {
          // A get rereads the shipment rating from the reply each time and overwrites the shared
          // aggregate buffer.
          return GetShipmentRating();
        }
      }
      else if (field.Is("PackageRatingAggregate"))
      {
        if (field.IsGet())
        {
          // The field's index picks which package's stored rating aggregate to return.
          return ((Package)packages.GetItem(field.GetIndex())).GetRatingAggregate();
        }
      }
      else if (field.Is("MaskAccountNumber"))
      {
        if (field.IsGet())
        {
          return MaskAccountNumber ? "True" : "False";
        }
        MaskAccountNumber = field.GetBool();
      }
      else if (field.Is("LabelFormatType"))
      {
        if (field.IsGet())
        {
          return "" + labelFormatType.ToString();
        }
        // Label settings are stored as raw integers with no range check. WriteLabelSpecification
        // may later correct the stock type.
        labelFormatType = field.GetInt();
      }
      else if (field.Is("LabelOrientationType"))
      {
        if (field.IsGet())
        {
          return "" + labelOrientation.ToString();
        }
        labelOrientation = field.GetInt();
      }
      else if (field.Is("LabelStockType"))
      {
        if (field.IsGet())
        {
          return "" + labelStockType.ToString();
        }
        labelStockType = field.GetInt();
      }
      else if (field.Is("DeliveryDay"))
      {
        if (field.IsGet())
        {
          return GetDeliveryDay();
        }
      }
      else if (field.Is("SmartPostTrackingNumbers"))
      {
        if (field.IsGet())
        {
          return SmartPostTrackingNumbers.Get();
        }
      }
      else if (field.Is("CustomerTransactionId"))
      {
        if (field.IsGet())
        {
          return GetCustomerTransactionId();
        }
        // Text parameters here use GetDecodedValue, while plain fields such as the COD recipient
        // ones use GetValue.
        SetCustomerTransactionId(field.GetDecodedValue());
      }
      else if (field.Is("CSPOriginLocationId"))
      {
        if (field.IsGet())
        {
          return GetCspOriginLocationId();
        }
        SetCspOriginLocationId(field.GetDecodedValue());
      }
      else if (field.Is("CSPProductPlatform"))
      {
        if (field.IsGet())
        {
          return GetCspProductPlatform();
        }
        SetCspProductPlatform(field.GetDecodedValue());
      }
      else if (field.Is("DocTabContent"))
      {
        if (field.IsGet())
        {
          return GetDocTabContent();
        }
        SetDocTabContent(field.GetDecodedValue());
      }
      else if (field.Is("CustomContent"))
      {
        if (field.IsGet())
        {
          return GetCustomContent();
        }
        SetCustomContent(field.GetDecodedValue());
      }
      else if (field.Is("CODTrackingNumber"))
      {
        if (field.IsGet())
        {
          return GetCodTrackingNumber();
        }
      }
      else if (field.Is("PackageCount"))
      {
        if (field.IsGet())
        {
          return "" + packages.GetCount().ToString();
        }

        // Setting a larger count appends new empty Package objects and a smaller count truncates.
        // For example going from 2 to 4 adds two packages.
        count = field.GetInt();

        if (count > packages.GetCount())
        {
          while (count != packages.GetCount())
          {
            packages.Add(new Package());
          }
        }
        else if (count < packages.GetCount())
        {
          packages.Truncate(count);
        }
      }
      else if (field.Is("ShippingDocumentTypes"))
      {
        if (field.IsGet())
        {
          return "" + ShippingDocumentTypes.ToString();
        }
        ShippingDocumentTypes = field.GetInt();
      }
      else if (field.Is("ShippingDocumentStockType"))
      {
        if (field.IsGet())
        {
          return "" + shippingDocumentStockType.ToString();
        }
        shippingDocumentStockType = field.GetInt();
      }
      else if (field.Is("ShippingDocumentImageType"))
      {
        if (field.IsGet())
        {
          return "" + shippingDocumentImageType.ToString();
        }
        shippingDocumentImageType = field.GetInt();
      }
      else if (field.Is("ShippingDocumentFile"))
      {
        if (field.IsGet())
        {
          return shippingDocumentFile.Get();
        }
        shippingDocumentFile.Set(field.GetDecodedValue());
      }
      else if (field.Is("StoreShippingDocumentsData"))
      {
        if (field.IsGet())
        {
          return "" + StoreShippingDocumentsData.ToString();
        }
        // StoreShippingDocumentsData must be set before the reply is processed, because
        // SaveShipmentDocuments checks it while reading.
        StoreShippingDocumentsData = field.GetBool();
      }
      else if (field.Is("ShippingDocumentsCount"))
      {
        if (field.IsGet())
        {
          // The count comes from the stored names, which are filled only in in-memory mode.
          return "" + ShippingDocumentNames.Count().ToString();
        }
      }
      else if (field.Is("ShippingDocumentsName"))
      {
        // An index outside the stored names returns an empty string before the get or set check.
        index = field.GetIndex();

        if (index < 0 || index >= ShippingDocumentNames.Count())
          return "";

        if (field.IsGet())
        {
          return ShippingDocumentNames.GetAt(index);
        }
      }
      else if (field.Is("ShippingDocumentsData"))
      {
        index = field.GetIndex();

        if (index < 0 || index >= ShippingDocumentData.Count())
          return "";

        if (field.IsGet())
        {
          return ShippingDocumentData.GetAt(index);
        }
      }
      else if (field.Is("PackageDocumentFile"))
      {
        if (field.IsGet())
        {
          return packageDocumentFile.Get();
        }
        // An empty path disables package document files.
        packageDocumentFile.Set(field.GetDecodedValue());
      }
      else if (field.Is("InvoiceSpecialInstructions"))
      {
        if (field.IsGet())
        {
          return InvoiceSpecialInstructions.Get();
        }
        InvoiceSpecialInstructions.Set(field.GetDecodedValue());
      }
      else if (field.Is("PackingListEnclosed"))
      {
        if (field.IsGet())
        {
          return IConfigurable.FormatBool(PackingListEnclosed);
        }
        PackingListEnclosed = field.GetBool();
      }
      else if (field.Is("ShippersLoadAndCount"))
      {
        if (field.IsGet())
        {
          return IConfigurable.FormatInt(ShippersLoadAndCount);
        }
        ShippersLoadAndCount = field.GetInt();
      }
      else if (field.Is("CODRecipientAddress1"))
      {
        if (field.IsGet())
        {
          return CodRecipientAddress1.Get();
        }
        CodRecipientAddress1.Set(field.GetValue());
      }
      else if (field.Is("CODRecipientAddress2"))
      {
        if (field.IsGet())
        {
          return CodRecipientAddress2.Get();
        }
        CodRecipientAddress2.Set(field.GetValue());
      }
      else if (field.Is("CODRecipientCity"))
      {
        if (field.IsGet())
        {
          return CodRecipientCity.Get();
        }
        CodRecipientCity.Set(field.GetValue());
      }
      else if (field.Is("CODRecipientCompany"))
      {
        if (field.IsGet())
        {
          return CodRecipientCompany.Get();
        }
        CodRecipientCompany.Set(field.GetValue());
      }
      else if (field.Is("CODRecipientCountryCode"))
      {
        if (field.IsGet())
        {
          return CodRecipientCountryCode.Get();
        }
        CodRecipientCountryCode.Set(field.GetValue());
      }
      else if (field.Is("CODRecipientName"))
      {
        if (field.IsGet())
        {
          return CodRecipientName.Get();
        }
        CodRecipientName.Set(field.GetValue());
      }
      else if (field.Is("CODRecipientPhone"))
      {
        if (field.IsGet())
        {
          return CodRecipientPhone.Get();
        }
        CodRecipientPhone.Set(field.GetValue());
      }
      else if (field.Is("CODRecipientState"))
      {
        if (field.IsGet())
        {
          return CodRecipientState.Get();
        }
        CodRecipientState.Set(field.GetValue());
      }
      else if (field.Is("CODRecipientZipCode"))
      {
        if (field.IsGet())
        {
          return CodRecipientZipCode.Get();
        }
        CodRecipientZipCode.Set(field.GetValue());
      }
      else if (field.Is("CODRecipientResidential"))
      {
        if (field.IsGet())
        {
          return CodRecipientResidential ? "True" : "False";
        }
        CodRecipientResidential = field.GetBool();
      }
      else if (field.Is("EmailLabelExpirationDate"))
      {
        if (field.IsGet())
        {
          return GetEmailLabelExpirationDate();
        }
        SetEmailLabelExpirationDate(field.GetDecodedValue());
      }
      else if (field.Is("SenderTinType"))
      {
        if (field.IsGet())
        {
          return GetSenderTinType();
        }
        SetSenderTinType(field.GetValue());
      }
      else if (field.Is("SenderTinNumber"))
      {
        if (field.IsGet())
        {
          return GetSenderTinNumber();
        }
        SetSenderTinNumber(field.GetValue());
      }
      else if (field.Is("RecipientTinType"))
      {
        if (field.IsGet())
        {
          return RecipientTinType.Get();
        }
        RecipientTinType.Set(field.GetValue());
      }
      else if (field.Is("RecipientTinNumber"))
      {
        if (field.IsGet())
        {
          return RecipientTinNumber.Get();
        }
        RecipientTinNumber.Set(field.GetValue());
      }
      else if (field.Is("LoadAndCount"))
      {
        if (field.IsGet())
        {
          return LoadAndCount.Get();
        }
        // This stores raw text, unlike SetLoadAndCount, so GetLoadAndCount parses whatever was
        // given.
        LoadAndCount.Set(field.GetValue());
      }
      else if (field.Is("AdmissibilityPackageType"))
      {
        if (field.IsGet())
        {
          return GetPackageType();
        }
        SetPackageType(field.GetValue());
      }
      else if (field.Is("RegulatoryControlType"))
      {
        if (field.IsGet())
        {
          return GetRegulatoryControlType();
        }
        SetRegulatoryControlType(field.GetValue());
      }
      else if (field.Is("Documents"))
      {
        if (field.IsGet())
        {
          return IncludeDocuments ? "True" : "False";
        }
        IncludeDocuments = field.GetBool();
      }
      else if (field.Is("ExportCompliance"))
      {
        if (field.IsGet())
        {
          // ExportCompliance reads and writes the same buffer, through GetRemarks and
          // SetExportCompliance.
          return GetRemarks();
        }
        SetExportCompliance(field.GetValue());
      }
      else if (field.Is("B13AFiling"))
      {
        if (field.IsGet())
        {
          return GetB13AFiling();
        }
        SetB13AFiling(field.GetValue());
      }
      else if (field.Is("PermitNumber"))
      {
        if (field.IsGet())
        {
          return GetPermitNumber();
        }
        SetPermitNumber(field.GetValue());
      }
      else if (field.Is("CurrencyCode"))
      {
        if (field.IsGet())
        {
          return base.GetCurrency();
        }
        // The currency is kept in the base class, and amounts written in this file take it from
        // base.GetCurrency.
        SetCurrency(field.GetValue());
      }
      else if (field.Is("UseAccountAddress"))
      {
        if (field.IsGet())
        {
          return "" + UseAccountAddress.ToString();
        }
        UseAccountAddress = field.GetBool();
      }
      else if (field.Is("CutoffTime"))
      {
        if (field.IsGet())
        {
          return CutoffTime.Get();
        }
      }
      else if (field.Is("AccessTime"))
      {
        if (field.IsGet())
        {
          return AccessTime.Get();
        }
      }
      else if (field.Is("SpecialInstructions") || field.Is("PickupCourierRemarks"))
      {
        // Two parameter names share the Remarks buffer, which feeds the pickup request and the
        // pickup cancel.
        if (field.IsGet())
        {
          return Remarks.Get();
        }
        Remarks.Set(field.GetDecodedValue());
      }
      else if (field.Is("PayorPhone"))
      {
        if (field.IsGet())
        {
          return PayorPhone.GetPhone();
        }
        // Only the phone of the PayorPhone object is exposed here.
        PayorPhone.SetPhone(field.GetValue());
      }
      else if (field.Is("AddressLabelCopies"))
      {
        if (field.IsGet())
        {
          return "" + AddressLabelCopies.ToString();
        }
        // No range check. The value goes straight into the freight address label's Copies element.
        AddressLabelCopies = field.GetInt();
      }
      else if (field.Is("AddressLabelStartingPosition"))
      {
        if (field.IsGet())
        {
          return "" + AddressLabelStartingPosition.ToString();
        }
        AddressLabelStartingPosition = field.GetInt();
      }
      else if (field.Is("CIPONumber"))
      {
        if (field.IsGet())
        {
          // CIPONumber is kept in the CustomsValue object's HS code field.
          return "" + CustomsValue.GetHsCode();
        }
        CustomsValue.SetHsCode(field.GetValue());
      }
      else if (field.Is("CIReferenceNumber"))
      {
        if (field.IsGet())
        {
          return CustomsValue.GetNote();
        }
        CustomsValue.SetNote(field.GetValue());
      }
      else if (field.Is("DangerousGoodsOfferorCount"))
      {
        if (field.IsGet())
        {
          return "" + DangerousGoodsOfferors.Count().ToString();
        }
        // The count parameters resize the per-package list. Slots are then filled through the
        // matching indexed parameter.
        DangerousGoodsOfferors.Resize(field.GetInt());
      }
      else if (field.Is("DangerousGoodsOfferor"))
      {
        index = field.GetIndex();

        if (index < 0 || index > DangerousGoodsOfferors.Count())
          return "";

        if (field.IsGet())
        {
          return DangerousGoodsOfferors.GetAt(index);
        }
        DangerousGoodsOfferors.SetAt(index, field.GetValue());
      }
      else if (field.Is("DangerousGoodsPackagingAggregateCount"))
      {
        if (field.IsGet())
        {
          return "" + DangerousGoodsPackagingAggregates.Count().ToString();
        }
        DangerousGoodsPackagingAggregates.Resize(field.GetInt());
      }
      else if (field.Is("DangerousGoodsPackagingAggregate"))
      {
        index = field.GetIndex();

        if (index < 0 || index > DangerousGoodsPackagingAggregates.Count())
          return "";

        if (field.IsGet())
        {
          return DangerousGoodsPackagingAggregates.GetAt(index);
        }
        DangerousGoodsPackagingAggregates.SetAt(index, field.GetValue());
      }
      else if (field.Is("DangerousGoodsAdditionalHandlingCount"))
      {
        if (field.IsGet())
        {
          return "" + DangerousGoodsAdditionalHandlings.Count().ToString();
        }
        DangerousGoodsAdditionalHandlings.Resize(field.GetInt());
      }
      else if (field.Is("DangerousGoodsAdditionalHandling"))
      {
        index = field.GetIndex();

        if (index < 0 || index > DangerousGoodsAdditionalHandlings.Count())
          return "";

        if (field.IsGet())
        {
          return DangerousGoodsAdditionalHandlings.GetAt(index);
        }
        DangerousGoodsAdditionalHandlings.SetAt(index, field.GetValue());
      }
      else if (field.Is("DangerousGoodsContainersAggregateCount"))
      {
        if (field.IsGet())
        {
          return "" + DangerousGoodsContainersAggregates.Count().ToString();
        }
        DangerousGoodsContainersAggregates.Resize(field.GetInt());
      }
      else if (field.Is("DangerousGoodsContainersAggregate"))
      {
        index = field.GetIndex();

        if (index < 0 || index > DangerousGoodsContainersAggregates.Count())
          return "";

        if (field.IsGet())
        {
          return DangerousGoodsContainersAggregates.GetAt(index);
        }
        DangerousGoodsContainersAggregates.SetAt(index, field.GetValue());
      }
      else if (field.Is("DangerousGoodsSignatoryAggregateCount"))
      {
        if (field.IsGet())
        {
          return "" + DangerousGoodsSignatories.Count().ToString();
        }
        DangerousGoodsSignatories.Resize(field.GetInt());
      }
      else if (field.Is("DangerousGoodsSignatoryAggregate"))
      {
        index = field.GetIndex();

        if (index < 0 || index > DangerousGoodsSignatories.Count())
          return "";

        if (field.IsGet())
        {
          return DangerousGoodsSignatories.GetAt(index);
        }
        DangerousGoodsSignatories.SetAt(index, field.GetValue());
      }
      else if (field.Is("DangerousGoodsRadioactivityDetailAggregateCount"))
      {
        if (field.IsGet())
        {
          return "" + DangerousGoodsRadioactivityDetails.Count().ToString();
        }
        DangerousGoodsRadioactivityDetails.Resize(field.GetInt());
      }
      else if (field.Is("DangerousGoodsRadioactivityDetailAggregate"))
      {
        index = field.GetIndex();

        if (index < 0 || index > DangerousGoodsRadioactivityDetails.Count())
          return "";

        if (field.IsGet())
        {
          return DangerousGoodsRadioactivityDetails.GetAt(index);
        }
        DangerousGoodsRadioactivityDetails.SetAt(index, field.GetValue());
      }
      else if (field.Is("DangerousGoodsISRContactAggregateCount"))
      {
        if (field.IsGet())
        {
          return "" + DangerousGoodsIsrContacts.Count().ToString();
        }
        DangerousGoodsIsrContacts.Resize(field.GetInt());
      }
      else if (field.Is("DangerousGoodsISRContactAggregate"))
      {
        index = field.GetIndex();

        if (index < 0 || index > DangerousGoodsIsrContacts.Count())
          return "";

        if (field.IsGet())
        {
          return DangerousGoodsIsrContacts.GetAt(index);
        }
        DangerousGoodsIsrContacts.SetAt(index, field.GetValue());
      }
      else if (field.Is("RateType"))
      {
        if (field.IsGet())
        {
          return "" + GetRateType().ToString();
        }

        // Goes through SetRateType, so a value outside 0 through 2 throws EngineException 528.
        SetRateType(field.GetInt());

        return "";
      }
      else if (field.Is("IncludeAllRates"))
      {
        if (field.IsGet())
        {
          return "" + IncludeAllRates.ToString();
        }

        // Turn this on before EnsurePackageRateDetails and ReadPackageRatings run, or no rate
        // details are collected.
        IncludeAllRates = field.GetBool();

        return "";
      }
      else if (field.Is("PackageRateDetails.Count"))
      {
        // The PackageRateDetails.* names take the package index. Only Index can be set, which
        // selects the rate slot that the charge getters then report.
        rateIndex = field.GetIndex();

        if (rateIndex < 0 || rateIndex >= PackageRateDetails.GetCount())
          return "";

        rateDetail = (PackageRateDetail)PackageRateDetails.GetItem(rateIndex);

        if (field.IsGet())
          return "" + rateDetail.GetCount().ToString();

        return "";
      }
      else if (field.Is("PackageRateDetails.Index"))
      {
        rateIndex = field.GetIndex();

        if (rateIndex < 0 || rateIndex >= PackageRateDetails.GetCount())
          return "";

        rateDetail = (PackageRateDetail)PackageRateDetails.GetItem(rateIndex);

        if (field.IsGet())
          return "" + rateDetail.GetIndex().ToString();

        // Selecting a rate slot changes what BaseCharge, NetCharge, TotalSurcharges, TotalDiscount
        // and RateType return for that package.
        rateDetail.SetIndex(field.GetInt());

        return "";
      }
      else if (field.Is("PackageRateDetails.BaseCharge"))
      {
        rateIndex = field.GetIndex();

        if (rateIndex < 0 || rateIndex >= PackageRateDetails.GetCount())
          return "";

        rateDetail = (PackageRateDetail)PackageRateDetails.GetItem(rateIndex);

        if (field.IsGet())
          return rateDetail.GetBaseCharge();

        return "";
      }
      else if (field.Is("PackageRateDetails.NetCharge"))
      {
        rateIndex = field.GetIndex();

        if (rateIndex < 0 || rateIndex >= PackageRateDetails.GetCount())
          return "";

        rateDetail = (PackageRateDetail)PackageRateDetails.GetItem(rateIndex);

        if (field.IsGet())
          return rateDetail.GetNetCharge();

        return "";
      }
      else if (field.Is("PackageRateDetails.TotalSurcharges"))
      {
        rateIndex = field.GetIndex();

        if (rateIndex < 0 || rateIndex >= PackageRateDetails.GetCount())
          return "";

        rateDetail = (PackageRateDetail)PackageRateDetails.GetItem(rateIndex);

        if (field.IsGet())
          return rateDetail.GetTotalSurcharges();

        return "";
      }
      else if (field.Is("PackageRateDetails.TotalDiscount"))
      {
        rateIndex = field.GetIndex();

        if (rateIndex < 0 || rateIndex >= PackageRateDetails.GetCount())
          return "";

        rateDetail = (PackageRateDetail)PackageRateDetails.GetItem(rateIndex);

        if (field.IsGet())
          return rateDetail.GetTotalDiscount();

        return "";
      }
      else if (field.Is("PackageRateDetails.RateType"))
      {
        rateIndex = field.GetIndex();

        if (rateIndex < 0 || rateIndex >= PackageRateDetails.GetCount())
          return "";

        rateDetail = (PackageRateDetail)PackageRateDetails.GetItem(rateIndex);

        if (field.IsGet())
          return "" + rateDetail.GetRateType().ToString();

        return "";
      }
      else if (field.Is("ListTotalNetCharge"))
      {
        // Returns the list net charge stored for the package index, or N/A when none was found in
        // the reply.
        index = field.GetIndex();

        if (field.IsGet())
          return ShipmentRatingTotals.GetAt(index);

        return "";
      }
      else if (field.Is("CloseSmartPostShipments"))
      {
        // Reading this parameter performs the hub close request itself and returns an empty
        // string.
        if (field.IsGet())
        {
          CloseSmartPostShipments();

          return "";
        }

        return "";
      }
      else if (field.Is("APIVersion"))
      {
        if (field.IsGet())
          return ApiVersion.Get();

        // Changes the namespace suffix and the notification layout. Reset leaves this value as it
        // is.
        ApiVersion.Set(field.GetValue());

        return "";
      }
      else
      {
        // Names not handled here go to the base class, which supplies its own result.
        return base.GetParameter(field);
      }

      // Every set that did not return earlier ends here with an empty string.
      return "";
    }
  }
}
