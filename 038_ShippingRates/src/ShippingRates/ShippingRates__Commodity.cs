/*
 * Holds the data that describes shipment items, contacts, packages and account credentials, and
 * routes address and rate operations to one of several backend clients picked by an integer
 * provider value. The holder classes keep each text field in a TextBuffer behind Get and Set pairs
 * and copy themselves with MemberwiseClone. Each dispatcher builds all of its backends in its
 * constructor, then Reset empties the held AccountData and selects provider 0. SetProvider resets
 * every backend before switching, so firewall, proxy, certificate, address and option settings
 * belong to the provider chosen last and must be applied after it. ValidateAddress and GetRates
 * read the held AccountData only when called, copying its fields into a provider-specific
 * credential object just before starting the request.
 */
using System;

namespace ShippingRates
{
    /// <summary>
    /// Holds one commodity line item as text buffers plus integer codes; getters and setters read
    /// and write single fields without checks, so any range rules for the integer codes are left to
    /// the code that reads them.
    /// </summary>
    internal sealed class Commodity : System.ICloneable
    {
        /// <summary>
        /// Integer fields hold numeric codes whose meaning is set by the consumers of this class;
        /// constructors start them at 0 except quantity and numberOfPieces, which start at 1, and
        /// unitOfMeasure, which starts at -1 so GetUnitOfMeasureCode yields an empty code until a
        /// unit is chosen.
        /// </summary>
        int weightUnit, preferenceCriterion, numberOfPieces, quantity, commodityType, licenseType, returnType, dutyType, exportType, netCostMethod, unitOfMeasure;
        bool isRestricted, isProducer;
        /// <summary>
        /// Every text field gets its own TextBuffer here, so getters never work on a null buffer,
        /// even for fields no constructor sets, such as manufacturer and marksAndNumbers.
        /// </summary>
        TextBuffer description=new TextBuffer();
        TextBuffer partNumber=new TextBuffer();
        TextBuffer exportLicenseExpiration=new TextBuffer();
        TextBuffer exportLicenseNumber=new TextBuffer();
        TextBuffer harmonizedCode=new TextBuffer();
        TextBuffer countryOfManufacture=new TextBuffer();
        TextBuffer scheduleBNumber=new TextBuffer();
        TextBuffer producerName=new TextBuffer();
        TextBuffer producerId=new TextBuffer();
        TextBuffer reference=new TextBuffer();
        TextBuffer sku=new TextBuffer();
        TextBuffer quantityUnit=new TextBuffer();
        TextBuffer unitPrice=new TextBuffer();
        TextBuffer purpose=new TextBuffer();
        TextBuffer weight=new TextBuffer();
        TextBuffer manufacturer=new TextBuffer();
        TextBuffer marksAndNumbers=new TextBuffer();
        TextBuffer value=new TextBuffer();
        TextBuffer note=new TextBuffer();
        /// <summary>
        /// Default commodity: country "US", value "0.00", one item of unit "EA" weighing "1.00" in
        /// weight unit 0, one piece, and every other code at its zero default; description,
        /// harmonizedCode, unitPrice, reference, manufacturer and marksAndNumbers are left as
        /// freshly created buffers.
        /// </summary>
        public Commodity()
        {
            countryOfManufacture.Set("US");
            value.Set("0.00");
            quantity=1;
            this.quantityUnit.Set("EA");
            weight.Set("1.00");
            this.numberOfPieces=1;
            weightUnit=0;
            commodityType=0;
            licenseType=0;
            returnType=0;
            isProducer=false;
            producerName.Clear();
            producerId.Clear();
            netCostMethod=0;
            dutyType=0;
            exportType=0;
            unitOfMeasure=-1;
            scheduleBNumber.Clear();
            partNumber.Clear();
            exportLicenseNumber.Clear();
            exportLicenseExpiration.Clear();
            preferenceCriterion=0;
            isRestricted=false;
            sku.Clear();
            purpose.Clear();
            note.Clear();
        }
        /// <summary>
        /// Shortest form, for a commodity known only by description, origin country and value;
        /// harmonized code and unit price become empty, and quantity 1 "EA", weight "1.00", one
        /// piece and weight unit 0 are filled in before reaching the full constructor.
        /// </summary>
        public Commodity(string description, string countryOfManufacture, string value) : this(description, countryOfManufacture, "", "", value, 1, "EA", "1.00", 1, 0)
        {
        }
        /// <summary>
        /// Form without price or value: unit price becomes empty, value becomes "0.00", and one
        /// piece with weight unit 0 is assumed.
        /// </summary>
        public Commodity(string description, string countryOfManufacture, string harmonizedCode, int quantity, string quantityUnit, string weight) : this(description, countryOfManufacture, harmonizedCode, "", "0.00", quantity, quantityUnit, weight, 1, 0)
        {
        }
        /// <summary>
        /// Like the previous form but with a unit price; value still becomes "0.00" and is not
        /// derived from price and quantity.
        /// </summary>
        public Commodity(string description, string countryOfManufacture, string harmonizedCode, string unitPrice, int quantity, string quantityUnit, string weight) : this(description, countryOfManufacture, harmonizedCode, unitPrice, "0.00", quantity, quantityUnit, weight, 1, 0)
        {
        }
        /// <summary>
        /// Adds an explicit value and fixes pieces to 1 and weight unit to 0.
        /// </summary>
        public Commodity(string description, string countryOfManufacture, string harmonizedCode, string unitPrice, string value, int quantity, string quantityUnit, string weight) : this(description, countryOfManufacture, harmonizedCode, unitPrice, value, quantity, quantityUnit, weight, 1, 0)
        {
        }
        /// <summary>
        /// Adds the piece count; only weight unit is still defaulted to 0.
        /// </summary>
        public Commodity(string description, string countryOfManufacture, string harmonizedCode, string unitPrice, string value, int quantity, string quantityUnit, string weight, int numberOfPieces) : this(description, countryOfManufacture, harmonizedCode, unitPrice, value, quantity, quantityUnit, weight, numberOfPieces, 0)
        {
        }
        /// <summary>
        /// Every other parameterized constructor ends here. Arguments are stored as given, and the
        /// remaining codes, flags and text fields get the same defaults as the parameterless
        /// constructor, with reference also cleared; manufacturer and marksAndNumbers are not
        /// touched.
        /// </summary>
        public Commodity(string description, string countryOfManufacture, string harmonizedCode, string unitPrice, string value, int quantity, string quantityUnit, string weight, int numberOfPieces, int weightUnit)
        {
            this.description.Set(description);
            this.countryOfManufacture.Set(countryOfManufacture);
            this.harmonizedCode.Set(harmonizedCode);
            this.unitPrice.Set(unitPrice);
            this.value.Set(value);
            this.quantity=quantity;
            this.quantityUnit.Set(quantityUnit);
            this.weight.Set(weight);
            this.numberOfPieces=numberOfPieces;
            this.weightUnit=weightUnit;
            commodityType=0;
            licenseType=0;
            returnType=0;
            isProducer=false;
            producerName.Clear();
            producerId.Clear();
            netCostMethod=0;
            dutyType=0;
            exportType=0;
            unitOfMeasure=-1;
            scheduleBNumber.Clear();
            partNumber.Clear();
            exportLicenseNumber.Clear();
            exportLicenseExpiration.Clear();
            preferenceCriterion=0;
            isRestricted=false;
            sku.Clear();
            reference.Clear();
            purpose.Clear();
            note.Clear();
        }
        public string GetDescription()
        {
            return this.description.GetText();
        }
        public int GetWeightUnit()
        {
            return weightUnit;
        }
        public string GetPartNumber()
        {
            return partNumber.GetText();
        }
        public bool GetIsRestricted()
        {
            return isRestricted;
        }
        public string GetExportLicenseNumber()
        {
            return exportLicenseNumber.GetText();
        }
        public string GetExportLicenseExpiration()
        {
            return exportLicenseExpiration.GetText();
        }
        public int GetPreferenceCriterion()
        {
            return preferenceCriterion;
        }
        /// <summary>
        /// Converts the stored value text through TextBuffer.ToInt, so the result depends on how
        /// that method treats decimal text such as the default "0.00".
        /// </summary>
        public int GetValueAsInt()
        {
            return value.ToInt();
        }
        public string GetHarmonizedCode()
        {
            return harmonizedCode.GetText();
        }
        public string GetCountryOfManufacture()
        {
            return countryOfManufacture.GetText();
        }
        public bool GetIsProducer()
        {
            return isProducer;
        }
        public string GetProducerName()
        {
            return producerName.GetText();
        }
        public string GetProducerId()
        {
            return producerId.GetText();
        }
        public int GetNetCostMethod()
        {
            return netCostMethod;
        }
        public int GetDutyType()
        {
            return dutyType;
        }
        public int GetExportType()
        {
            return exportType;
        }
        public string GetScheduleBNumber()
        {
            return scheduleBNumber.GetText();
        }
        public int GetNumberOfPieces()
        {
            return this.numberOfPieces;
        }
        public string GetSku()
        {
            return sku.GetText();
        }
        public int GetQuantity()
        {
            return quantity;
        }
        public string GetQuantityUnit()
        {
            return this.quantityUnit.GetText();
        }
        public string GetUnitPrice()
        {
            return unitPrice.GetText();
        }
        public string GetWeight()
        {
            return weight.GetText();
        }
        public string GetManufacturer()
        {
            return manufacturer.GetText();
        }
        public string GetValue()
        {
            return value.GetText();
        }
        public int GetCommodityType()
        {
            return commodityType;
        }
        public int GetLicenseType()
        {
            return licenseType;
        }
        public int GetReturnType()
        {
            return returnType;
        }
        public string GetMarksAndNumbers()
        {
            return marksAndNumbers.GetText();
        }
        public string GetReference()
        {
            return reference.GetText();
        }
        public string GetPurpose()
        {
            return purpose.GetText();
        }
        public int GetUnitOfMeasure()
        {
            return unitOfMeasure;
        }
        /// <summary>
        /// Translates the unitOfMeasure index into a three-letter unit code; indexes 0 to 19 each
        /// map to one code, for example 13 gives "KGM" and 7 gives "BOX", while -1 (the constructor
        /// default) and any value outside 0 to 19 give an empty string, so an unset or out-of-range
        /// index never throws here.
        /// </summary>
        public string GetUnitOfMeasureCode()
        {
            switch (unitOfMeasure)
            {
                case -1:
                    return "";
                case 0:
                    return "PCE";
                case 1:
                    return "NMB";
                case 2:
                    return "PAR";
                case 3:
                    return "PKG";
                case 4:
                    return "ENV";
                case 5:
                    return "LTR";
                case 6:
                    return "MLT";
                case 7:
                    return "BOX";
                case 8:
                    return "BAG";
                case 9:
                    return "MTR";
                case 10:
                    return "MMT";
                case 11:
                    return "DZN";
                case 12:
                    return "GRM";
                case 13:
                    return "KGM";
                case 14:
                    return "CTN";
                case 15:
                    return "BIN";
                case 16:
                    return "SET";
                case 17:
                    return "BOT";
                case 18:
                    return "TBE";
                case 19:
                    return "KIT";
                default:
                    return "";
            }
        }
        public string GetNote()
        {
            return note.GetText();
        }
        public void SetDescription(string text)
        {
            this.description.Set(text);
        }
        public void SetWeightUnit(int unit)
        {
            weightUnit=unit;
        }
        public void SetPartNumber(string text)
        {
            partNumber.Set(text);
        }
        public void SetIsRestricted(bool flag)
        {
            isRestricted=flag;
        }
        public void SetExportLicenseNumber(string text)
        {
            exportLicenseNumber.Set(text);
        }
        public void SetExportLicenseExpiration(string text)
        {
            exportLicenseExpiration.Set(text);
        }
        public void SetPreferenceCriterion(int criterion)
        {
            preferenceCriterion=criterion;
        }
        public void SetHarmonizedCode(string text)
        {
            harmonizedCode.Set(text);
        }
        public void SetCountryOfManufacture(string text)
        {
            countryOfManufacture.Set(text);
        }
        public void SetIsProducer(bool flag)
        {
            isProducer=flag;
        }
        public void SetProducerName(string text)
        {
            producerName.Set(text);
        }
        public void SetProducerId(string text)
        {
            producerId.Set(text);
        }
        public void SetNetCostMethod(int method)
        {
            netCostMethod=method;
        }
        public void SetDutyType(int type)
        {
            dutyType=type;
        }
        public void SetExportType(int type)
        {
            exportType=type;
        }
        public void SetScheduleBNumber(string text)
        {
            scheduleBNumber.Set(text);
        }
        public void SetNumberOfPieces(int count)
        {
            this.numberOfPieces=count;
        }
        public void SetSku(string text)
        {
            sku.Set(text);
        }
        public void SetQuantity(int count)
        {
            quantity=count;
        }
        public void SetQuantityUnit(string text)
        {
            this.quantityUnit.Set(text);
        }
        public void SetUnitPrice(string text)
        {
            unitPrice.Set(text);
        }
        public void SetWeight(string text)
        {
            weight.Set(text);
        }
        public void SetManufacturer(string text)
        {
            manufacturer.Set(text);
        }
        public void SetValue(string text)
        {
            value.Set(text);
        }
        public void SetCommodityType(int type)
        {
            commodityType=type;
        }
        public void SetLicenseType(int type)
        {
            licenseType=type;
        }
        public void SetReturnType(int type)
        {
            returnType=type;
        }
        public void SetMarksAndNumbers(string text)
        {
            marksAndNumbers.Set(text);
        }
        public void SetReference(string text)
        {
            reference.Set(text);
        }
        public void SetPurpose(string text)
        {
            purpose.Set(text);
        }
        public void SetUnitOfMeasure(int unit)
        {
            unitOfMeasure=unit;
        }
        public void SetNote(string text)
        {
            note.Set(text);
        }
        /// <summary>
        /// Returns a shallow field-by-field copy made by MemberwiseClone; no buffer is re-created
        /// for the clone.
        /// </summary>
        public Object Clone()
        {
            return MemberwiseClone();
        }
    }
    /// <summary>
    /// Contact details as text buffers; GetFullName is the one member that combines fields, and fax
    /// and middle initial can be filled only through their setters.
    /// </summary>
    internal sealed class ContactInfo : System.ICloneable
    {
        TextBuffer company=new TextBuffer();
        TextBuffer email=new TextBuffer();
        TextBuffer fax=new TextBuffer();
        TextBuffer firstName=new TextBuffer();
        TextBuffer lastName=new TextBuffer();
        TextBuffer middleInitial=new TextBuffer();
        TextBuffer fullName=new TextBuffer();
        TextBuffer phone=new TextBuffer();
        /// <summary>
        /// Leaves every buffer as newly created.
        /// </summary>
        public ContactInfo()
        {
        }
        /// <summary>
        /// Email and company become empty strings.
        /// </summary>
        public ContactInfo(string firstName, string lastName, string phone) : this(firstName, lastName, phone, "", "")
        {
        }
        /// <summary>
        /// Company becomes an empty string.
        /// </summary>
        public ContactInfo(string firstName, string lastName, string phone, string email) : this(firstName, lastName, phone, email, "")
        {
        }
        /// <summary>
        /// Fax and middle initial are not parameters here and stay as newly created buffers.
        /// </summary>
        public ContactInfo(string firstName, string lastName, string phone, string email, string company)
        {
            this.firstName.Set(firstName);
            this.lastName.Set(lastName);
            this.phone.Set(phone);
            this.email.Set(email);
            this.company.Set(company);
        }
        public string GetCompany()
        {
            return company.GetText();
        }
        public string GetEmail()
        {
            return email.GetText();
        }
        public string GetFax()
        {
            return fax.GetText();
        }
        public string GetFirstName()
        {
            return firstName.GetText();
        }
        public string GetLastName()
        {
            return lastName.GetText();
        }
        public string GetMiddleInitial()
        {
            return this.middleInitial.GetText();
        }
        public string GetPhone()
        {
            return phone.GetText();
        }
        /// <summary>
        /// Builds the full name in the fullName buffer on every call, starting with Set on the
        /// first name, then adding a space and the middle initial if it has any length, then a
        /// space and the last name if it has any length. For first "X", middle "Y", last "Z" it
        /// returns "X Y Z"; with an empty middle initial it returns "X Z"; with an empty first name
        /// and last "Z" it returns " Z" with a leading space.
        /// </summary>
        public string GetFullName()
        {
            fullName.Set(firstName.GetText());
            bool isEmpty=this.middleInitial.GetLength()<=0;
            if (isEmpty==false)
            {
                fullName.Append(" ");
                fullName.Append(this.middleInitial.GetText());
            }
            isEmpty=lastName.GetLength()<=0;
            if (isEmpty==false)
            {
                fullName.Append(" ");
                fullName.Append(lastName.GetText());
            }
            return fullName.GetText();
        }
        public void SetCompany(string text)
        {
            company.Set(text);
        }
        public void SetEmail(string text)
        {
            email.Set(text);
        }
        public void SetFax(string text)
        {
            fax.Set(text);
        }
        public void SetFirstName(string text)
        {
            firstName.Set(text);
        }
        public void SetLastName(string text)
        {
            lastName.Set(text);
        }
        public void SetMiddleInitial(string text)
        {
            this.middleInitial.Set(text);
        }
        public void SetPhone(string text)
        {
            phone.Set(text);
        }
        /// <summary>
        /// Clears every input field but not fullName; GetFullName rebuilds that buffer from the
        /// cleared fields on its next call.
        /// </summary>
        public void Clear()
        {
            company.Clear();
            email.Clear();
            fax.Clear();
            firstName.Clear();
            lastName.Clear();
            this.middleInitial.Clear();
            phone.Clear();
        }
        public Object Clone()
        {
            return MemberwiseClone();
        }
    }
    /// <summary>
    /// Per-package settings and results: packaging and signature type codes, id and count, tracking
    /// number and raw label bytes.
    /// </summary>
    internal sealed class PackageInfo : System.ICloneable
    {
        /// <summary>
        /// packageId and packageCount start at 0 by language default; packagingType and
        /// signatureType are also set to 0 in the constructor.
        /// </summary>
        int packageId, packageCount, packagingType, signatureType;
        TextBuffer labelData=new TextBuffer();
        TextBuffer trackingNumber=new TextBuffer();
        public PackageInfo()
        {
            signatureType=0;
            packagingType=0;
        }
        /// <summary>
        /// Label data is kept in a TextBuffer but handed back as bytes through GetBytes, not as
        /// text.
        /// </summary>
        public byte[] GetLabelData()
        {
            return labelData.GetBytes();
        }
        public string GetTrackingNumber()
        {
            return trackingNumber.GetText();
        }
        public int GetPackageId()
        {
            return packageId;
        }
        public int GetPackageCount()
        {
            return packageCount;
        }
        public int GetPackagingType()
        {
            return packagingType;
        }
        public int GetSignatureType()
        {
            return signatureType;
        }
        /// <summary>
        /// Passes back the integer TextBuffer.SetBytes returns, so callers that care about the
        /// outcome of storing the label must check that value.
        /// </summary>
        public int SetLabelData(byte[] data)
        {
            return labelData.SetBytes(data);
        }
        public void SetTrackingNumber(string text)
        {
            trackingNumber.Set(text);
        }
        public void SetPackageId(int id)
        {
            packageId=id;
        }
        public void SetPackageCount(int count)
        {
            packageCount=count;
        }
        public void SetPackagingType(int type)
        {
            packagingType=type;
        }
        public void SetSignatureType(int type)
        {
            signatureType=type;
        }
        /// <summary>
        /// Returns null for every package, whatever its state.
        /// </summary>
        public string GetDescription()
        {
            return null;
        }
        /// <summary>
        /// Packaging type 0 is the constructor's starting value.
        /// </summary>
        public bool IsDefaultPackaging()
        {
            return packagingType==0;
        }
        /// <summary>
        /// Type 4 has no case of its own in GetPackagingCode and maps to the fallback code "30"
        /// there.
        /// </summary>
        public bool IsTubePackaging()
        {
            return packagingType==4;
        }
        /// <summary>
        /// Maps packagingType to a two-character code: 1 gives "10", 2 gives "20", 3 gives "21",
        /// and 0, 4 or any other value gives "30", so the default packaging and unknown types
        /// produce the same code.
        /// </summary>
        public string GetPackagingCode()
        {
            switch (packagingType)
            {
                case 1:
                    return "10";
                case 2:
                    return "20";
                case 3:
                    return "21";
                case 0:
                    return "30";
                default:
                    return "30";
            }
        }
        /// <summary>
        /// Maps signatureType to a one-character code: 0 gives "1", 1 gives "2", and 2 or any other
        /// value gives "4".
        /// </summary>
        public string GetSignatureCode()
        {
            switch (signatureType)
            {
                case 0:
                    return "1";
                case 1:
                    return "2";
                case 2:
                    return "4";
                default:
                    return "4";
            }
        }
        public Object Clone()
        {
            return MemberwiseClone();
        }
    }
    /// <summary>
    /// Credential holder used by both dispatchers; each provider reads a different subset of these
    /// fields when its request is built.
    /// </summary>
    internal sealed class AccountData : System.ICloneable
    {
        TextBuffer accessKey=new TextBuffer();
        TextBuffer accountNumber=new TextBuffer();
        TextBuffer key=new TextBuffer();
        TextBuffer meterNumber=new TextBuffer();
        TextBuffer userId=new TextBuffer();
        TextBuffer password=new TextBuffer();
        TextBuffer server=new TextBuffer();
        public AccountData()
        {
        }
        public string GetAccessKey()
        {
            return accessKey.GetText();
        }
        public string GetAccountNumber()
        {
            return accountNumber.GetText();
        }
        public string GetKey()
        {
            return key.GetText();
        }
        public string GetMeterNumber()
        {
            return this.meterNumber.GetText();
        }
        public string GetUserId()
        {
            return this.userId.GetText();
        }
        public string GetPassword()
        {
            return password.GetText();
        }
        public string GetServer()
        {
            return server.GetText();
        }
        public void SetAccessKey(string text)
        {
            accessKey.Set(text);
        }
        public void SetAccountNumber(string text)
        {
            accountNumber.Set(text);
        }
        public void SetKey(string text)
        {
            key.Set(text);
        }
        public void SetMeterNumber(string text)
        {
            this.meterNumber.Set(text);
        }
        public void SetUserId(string text)
        {
            this.userId.Set(text);
        }
        public void SetPassword(string text)
        {
            password.Set(text);
        }
        public void SetServer(string text)
        {
            server.Set(text);
        }
        /// <summary>
        /// Clears every credential field; dispatcher Reset calls this on whichever instance it
        /// currently holds.
        /// </summary>
        public void Clear()
        {
            accessKey.Clear();
            accountNumber.Clear();
            key.Clear();
            this.meterNumber.Clear();
            this.userId.Clear();
            password.Clear();
            server.Clear();
        }
        /// <summary>
        /// Shallow copy via MemberwiseClone, with no buffers re-created.
        /// </summary>
        public Object Clone()
        {
            return MemberwiseClone();
        }
    }
    /// <summary>
    /// Puts three address backends behind one interface; the integer provider picks which backend
    /// each call reaches, and the ITimeoutProvider base is built from the same settings object.
    /// </summary>
    internal sealed class AddressValidationDispatcher : ITimeoutProvider
    {
        LocationSearchClient locationSearch;
        AddressValidationClient addressClient;
        AddressValidator addressValidator;
        int provider;
        int state;
        /// <summary>
        /// Set only when the owner is an AddressComponent; otherwise it stays null and OnError has
        /// nowhere to send errors.
        /// </summary>
        internal AddressComponent component;
        /// <summary>
        /// Starts as a fresh AccountData, so GetAccount returns a usable object until SetAccount
        /// replaces it.
        /// </summary>
        AccountData account=new AccountData();
        /// <summary>
        /// All three backends are created up front with the same owner and settings, so switching
        /// provider needs no construction. Reset runs inside a try block that swallows
        /// EngineException, so a failure while resetting the backends does not stop construction.
        /// </summary>
        public AddressValidationDispatcher(object owner, object settings) : base(settings)
        {
            if (owner is AddressComponent)
            {
                component=(AddressComponent)owner;
            }
            locationSearch=new LocationSearchClient(owner, settings);
            addressClient=new AddressValidationClient(owner, settings);
            addressValidator=new AddressValidator(owner, settings);
            try
            {
                Reset();
            }
            catch (EngineException)
            {
            }
        }
        /// <summary>
        /// Providers 1 and 2 read from their own backend; 0 and any other value, including 3, fall
        /// to locationSearch through its GetWeightUnit member.
        /// </summary>
        public AddressData GetAddress()
        {
            switch (provider)
            {
                case 1:
                    return addressClient.GetAddress();
                case 2:
                    return addressValidator.GetAddress();
                default:
                    return locationSearch.GetWeightUnit();
            }
        }
        /// <summary>
        /// Setters handle only providers 0, 1 and 2; for any other value the address is dropped
        /// without error, while the getters fall back to locationSearch.
        /// </summary>
        public void SetAddress(AddressData address)
        {
            switch (provider)
            {
                case 0:
                    locationSearch.SetAddress(address);
                    break;
                case 1:
                    addressClient.SetAddress(address);
                    break;
                case 2:
                    addressValidator.SetAddress(address);
                    break;
            }
        }
        /// <summary>
        /// Same routing as GetAddress: providers 1 and 2 have their own backend, every other value
        /// reads from locationSearch.
        /// </summary>
        public FirewallData GetFirewall()
        {
            switch (provider)
            {
                case 1:
                    return addressClient.GetFirewall();
                case 2:
                    return addressValidator.GetFirewall();
                default:
                    return locationSearch.GetFirewall();
            }
        }
        /// <summary>
        /// The firewall goes only to the current backend; because SetProvider resets all backends,
        /// it must be set again after any provider change.
        /// </summary>
        public void SetFirewall(FirewallData firewall)
        {
            switch (provider)
            {
                case 0:
                    locationSearch.SetFirewall(firewall);
                    break;
                case 1:
                    addressClient.SetFirewall(firewall);
                    break;
                case 2:
                    addressValidator.SetFirewall(firewall);
                    break;
            }
        }
        /// <summary>
        /// For provider 0 and any unhandled value the matches come from
        /// locationSearch.GetNotificationText.
        /// </summary>
        public ItemList GetMatches()
        {
            switch (provider)
            {
                case 1:
                    return addressClient.GetMatches();
                case 2:
                    return addressValidator.GetMatches();
                default:
                    return locationSearch.GetNotificationText();
            }
        }
        public ProxyData GetProxy()
        {
            switch (provider)
            {
                case 1:
                    return addressClient.GetProxy();
                case 2:
                    return addressValidator.GetProxy();
                default:
                    return locationSearch.GetProxy();
            }
        }
        /// <summary>
        /// Only providers 0 to 2 store the proxy; other values ignore it.
        /// </summary>
        public void SetProxy(ProxyData proxy)
        {
            switch (provider)
            {
                case 0:
                    locationSearch.SetProxy(proxy);
                    break;
                case 1:
                    addressClient.SetProxy(proxy);
                    break;
                case 2:
                    addressValidator.SetProxy(proxy);
                    break;
            }
        }
        public CertificateData GetSslCert()
        {
            switch (provider)
            {
                case 1:
                    return addressClient.GetSslCert();
                case 2:
                    return addressValidator.GetSslCert();
                default:
                    return locationSearch.GetSslCert();
            }
        }
        public void SetSslCert(CertificateData certificate)
        {
            switch (provider)
            {
                case 0:
                    locationSearch.SetSslCert(certificate);
                    break;
                case 1:
                    addressClient.SetSslCert(certificate);
                    break;
                case 2:
                    addressValidator.SetSslCert(certificate);
                    break;
            }
        }
        public CertificateData GetSslAcceptServerCert()
        {
            switch (provider)
            {
                case 1:
                    return addressClient.GetSslAcceptServerCert();
                case 2:
                    return addressValidator.GetSslAcceptServerCert();
                default:
                    return locationSearch.GetSslAcceptServerCert();
            }
        }
        public void SetSslAcceptServerCert(CertificateData certificate)
        {
            switch (provider)
            {
                case 0:
                    locationSearch.SetSslAcceptServerCert(certificate);
                    break;
                case 1:
                    addressClient.SetSslAcceptServerCert(certificate);
                    break;
                case 2:
                    addressValidator.SetSslAcceptServerCert(certificate);
                    break;
            }
        }
        /// <summary>
        /// There is no setter for the server certificate; it is only read from the current backend.
        /// </summary>
        public CertificateData GetSslServerCert()
        {
            switch (provider)
            {
                case 1:
                    return addressClient.GetSslServerCert();
                case 2:
                    return addressValidator.GetSslServerCert();
                default:
                    return locationSearch.GetSslServerCert();
            }
        }
        /// <summary>
        /// Returns the held instance, not a copy, so setters called on the result change the
        /// credentials the next request uses.
        /// </summary>
        public AccountData GetAccount()
        {
            return account;
        }
        /// <summary>
        /// Replaces the held instance; a later Reset calls Clear on this same object, so a caller
        /// keeping a reference to it sees its fields emptied.
        /// </summary>
        public void SetAccount(AccountData value)
        {
            account=value;
        }
        public int GetProvider()
        {
            return provider;
        }
        /// <summary>
        /// Resets all three backends before storing the new value, even when the value is
        /// unchanged, discarding address, firewall, proxy and certificate settings made earlier.
        /// The value is not range-checked: unknown values reach the default branches of the getters
        /// and are ignored by the setters.
        /// </summary>
        public void SetProvider(int value)
        {
            locationSearch.Reset();
            addressClient.Reset();
            addressValidator.Reset();
            provider=value;
        }
        /// <summary>
        /// Also the constructor's first call; clearing here empties whatever AccountData instance
        /// is currently held, then SetProvider(0) resets the backends.
        /// </summary>
        public void Reset()
        {
            account.Clear();
            state=0;
            SetProvider(0);
        }
        /// <summary>
        /// Copies the held account into the current provider's credential carrier just before the
        /// request. Provider 0 puts account number, key, meter number, user id and password into
        /// the recipient name, recipient company, recipient phone, sender name and sender company
        /// of a LabelRequestFields; provider 1 puts access key, account number, user id, password
        /// and server into the name, value, comment, domain and path of an HttpCookie; provider 2
        /// puts user id, password and server into a TextFieldSet.
        /// </summary>
        public void ValidateAddress()
        {
            LabelRequestFields fields=new LabelRequestFields();
            HttpCookie credentials=new HttpCookie();
            TextFieldSet connection=new TextFieldSet();
            switch (provider)
            {
                case 0:
                    fields.SetRecipientName(account.GetAccountNumber());
                    fields.SetRecipientCompany(account.GetKey());
                    fields.SetRecipientPhone(account.GetMeterNumber());
                    fields.SetSenderName(account.GetUserId());
                    fields.SetSenderCompany(account.GetPassword());
                    locationSearch.SetSettings(fields);
                    locationSearch.ValidateAddresses();
                    break;
                case 1:
                    credentials.SetName(account.GetAccessKey());
                    credentials.SetValue(account.GetAccountNumber());
                    credentials.SetComment(account.GetUserId());
                    credentials.SetDomain(account.GetPassword());
                    credentials.SetPath(account.GetServer());
                    addressClient.SetCredentials(credentials);
                    // For provider 1 the request runs through GetShipToAddress once the
                    // credentials are set; its return value is not used.
                    addressClient.GetShipToAddress();
                    break;
                case 2:
                    connection.SetSecondaryText(account.GetUserId());
                    connection.SetTertiaryText(account.GetPassword());
                    connection.SetQuaternaryText(account.GetServer());
                    addressValidator.SetConnection(connection);
                    // For provider 2 the request runs through HasCertifiedMailFlag, whose result
                    // is also not used.
                    addressValidator.HasCertifiedMailFlag();
                    break;
                // Provider 3, named Canada Post in the message, fails with error code 593; any
                // other unknown provider value does nothing and returns normally.
                case 3:
                    throw new EngineException(593, "ValidateAddress is not available for Canada Post.");
            }
        }
        /// <summary>
        /// Forwards errors to the owning component's FireError when the constructor recorded one;
        /// without a component the error ends here.
        /// </summary>
        public override void OnError(int code, string message)
        {
            if (this.component!=null)
            {
                this.component.FireError(code, message);
            }
        }
        /// <summary>
        /// Backend options go to the current backend: 0 through GetParameter, 1 through
        /// GetOptionValue, 2 through GetRequestValue, and provider 3 or any other value through the
        /// base ITimeoutProvider handling.
        /// </summary>
        protected internal override string GetOptionValue(FieldReader field)
        {
            switch (provider)
            {
                case 0:
                    return locationSearch.GetParameter(field);
                case 1:
                    return addressClient.GetOptionValue(field);
                case 2:
                    return addressValidator.GetRequestValue(field);
                default:
                    return base.GetOptionValue(field);
            }
        }
    }
    /// <summary>
    /// Rate counterpart of the address dispatcher, with four backends; unlike address validation,
    /// provider 3 has a working path here.
    /// </summary>
    internal sealed class RateDispatcher : ITimeoutProvider
    {
        RatesEngine ratesEngine;
        ShippingQuote quote;
        PostageRateService postageService;
        RateRequest rateRequest;
        int provider;
        int state;
        /// <summary>
        /// Set only when the owner is a RatesComponent; when null, OnError drops errors.
        /// </summary>
        internal RatesComponent component;
        /// <summary>
        /// Starts as a fresh AccountData; GetRates reads from whatever instance is held when it
        /// runs.
        /// </summary>
        AccountData account=new AccountData();
        /// <summary>
        /// Same pattern as the address dispatcher: four backends built with the same owner and
        /// settings, and any EngineException from the initial Reset swallowed so construction
        /// completes.
        /// </summary>
        public RateDispatcher(object owner, object settings) : base(settings)
        {
            if (owner is RatesComponent)
            {
                component=(RatesComponent)owner;
            }
            ratesEngine=new RatesEngine(owner, settings);
            this.quote=new ShippingQuote(owner, settings);
            postageService=new PostageRateService(owner, settings);
            rateRequest=new RateRequest(owner, settings);
            try
            {
                Reset();
            }
            catch (EngineException)
            {
            }
        }
        /// <summary>
        /// Getters cover providers 1 to 3 explicitly and send 0 and any other value to ratesEngine;
        /// the matching setters act only for 0 to 3.
        /// </summary>
        public FirewallData GetFirewall()
        {
            switch (provider)
            {
                case 1:
                    return this.quote.GetFirewall();
                case 2:
                    return postageService.GetFirewall();
                case 3:
                    return rateRequest.GetFirewall();
                default:
                    return ratesEngine.GetFirewall();
            }
        }
        public void SetFirewall(FirewallData firewall)
        {
            switch (provider)
            {
                case 0:
                    ratesEngine.SetFirewall(firewall);
                    break;
                case 1:
                    this.quote.SetFirewall(firewall);
                    break;
                case 2:
                    postageService.SetFirewall(firewall);
                    break;
                case 3:
                    rateRequest.SetFirewall(firewall);
                    break;
            }
        }
        public ProxyData GetProxy()
        {
            switch (provider)
            {
                case 1:
                    return this.quote.GetProxy();
                case 2:
                    return postageService.GetProxy();
                case 3:
                    return rateRequest.GetProxy();
                default:
                    return ratesEngine.GetProxy();
            }
        }
        /// <summary>
        /// Only providers 0 to 3 store the proxy; any other value ignores it.
        /// </summary>
        public void SetProxy(ProxyData proxy)
        {
            switch (provider)
            {
                case 0:
                    ratesEngine.SetProxy(proxy);
                    break;
                case 1:
                    this.quote.SetProxy(proxy);
                    break;
                case 2:
                    postageService.SetProxy(proxy);
                    break;
                case 3:
                    rateRequest.SetProxy(proxy);
                    break;
            }
        }
        /// <summary>
        /// Provider 2 reads the destination through postageService.HasCertifiedMailFlag, and
        /// provider 3 unwraps the recipient holder returned by rateRequest with GetAddress.
        /// </summary>
        public AddressData GetShipToAddress()
        {
            switch (provider)
            {
                case 1:
                    return ((UpsRequest)this.quote).GetShipToAddress();
                case 2:
                    return postageService.HasCertifiedMailFlag();
                case 3:
                    return rateRequest.GetRecipientAddress().GetAddress();
                default:
                    return ratesEngine.GetRecipientAddress();
            }
        }
        /// <summary>
        /// For provider 3 an address with no country is given "CA" before being passed on; other
        /// providers receive the address as given.
        /// </summary>
        public void SetShipToAddress(AddressData address)
        {
            switch (provider)
            {
                case 0:
                    ratesEngine.SetRecipientAddress(address);
                    break;
                case 1:
                    this.quote.SetShipToAddress(address);
                    break;
                case 2:
                    postageService.SetDestination(address);
                    break;
                case 3:
                    if (!address.HasCountry()) address.SetCountry("CA");
                    rateRequest.SetRecipientDetails(address);
                    break;
            }
        }
        /// <summary>
        /// Provider 1 reads through quote.ServiceType; 0 and any value above 3 read ratesEngine.
        /// </summary>
        public int GetServiceType()
        {
            switch (provider)
            {
                case 1:
                    return this.quote.ServiceType();
                case 2:
                    return postageService.GetServiceType();
                case 3:
                    return rateRequest.GetServiceType();
                default:
                    return ratesEngine.GetServiceType();
            }
        }
        /// <summary>
        /// Provider 1 stores the service type through quote.GetDestinationName(serviceType); any
        /// provider above 3 ignores the value.
        /// </summary>
        public void SetServiceType(int serviceType)
        {
            switch (provider)
            {
                case 0:
                    ratesEngine.SetServiceType(serviceType);
                    break;
                case 1:
                    this.quote.GetDestinationName(serviceType);
                    break;
                case 2:
                    postageService.SetServiceType(serviceType);
                    break;
                case 3:
                    rateRequest.SetServiceType(serviceType);
                    break;
            }
        }
        /// <summary>
        /// Flags come back as a long; provider 2 reads them through the StampsClient view of
        /// postageService and provider 3 through the IShipDateProvider view of rateRequest.
        /// </summary>
        public long GetSpecialServices()
        {
            switch (provider)
            {
                case 1:
                    return this.quote.GetOptionFlags();
                case 2:
                    return ((StampsClient)postageService).GetMatches();
                case 3:
                    return ((IShipDateProvider)rateRequest).GetServiceFlags();
                default:
                    return ratesEngine.GetSpecialServiceFlags();
            }
        }
        /// <summary>
        /// Providers 0, 1 and 3 pass the flags to Add-named members, while provider 2 passes them
        /// to SetFeatureFlags; how repeated calls combine depends on those backends.
        /// </summary>
        public void AddSpecialService(long flags)
        {
            switch (provider)
            {
                case 0:
                    ratesEngine.AddSpecialServiceFlag(flags);
                    break;
                case 1:
                    this.quote.AddOptionFlag(flags);
                    break;
                case 2:
                    postageService.SetFeatureFlags(flags);
                    break;
                case 3:
                    rateRequest.AddServiceFlag(flags);
                    break;
            }
        }
        /// <summary>
        /// Provider 2 reads the origin through postageService.HasDeclaredValueFlag and provider 0,
        /// like any unhandled value, through ratesEngine.GetWeightUnit.
        /// </summary>
        public AddressData GetShipFromAddress()
        {
            switch (provider)
            {
                case 1:
                    return ((UpsRequest)this.quote).GetShipFromAddress();
                case 2:
                    return postageService.HasDeclaredValueFlag();
                case 3:
                    return rateRequest.GetSenderAddress().GetAddress();
                default:
                    return ratesEngine.GetWeightUnit();
            }
        }
        /// <summary>
        /// Same "CA" default as the ship-to setter, applied only for provider 3.
        /// </summary>
        public void SetShipFromAddress(AddressData address)
        {
            switch (provider)
            {
                case 0:
                    ratesEngine.SetSenderAddress(address);
                    break;
                case 1:
                    this.quote.SetShipFromAddress(address);
                    break;
                case 2:
                    postageService.SetOrigin(address);
                    break;
                case 3:
                    if (!address.HasCountry()) address.SetCountry("CA");
                    rateRequest.SetSenderDetails(address);
                    break;
            }
        }
        /// <summary>
        /// Certificate getters and setters follow the same routing as firewall and proxy.
        /// </summary>
        public CertificateData GetSslCert()
        {
            switch (provider)
            {
                case 1:
                    return this.quote.GetSslCert();
                case 2:
                    return postageService.GetSslCert();
                case 3:
                    return rateRequest.GetSslCert();
                default:
                    return ratesEngine.GetSslCert();
            }
        }
        public void SetSslCert(CertificateData certificate)
        {
            switch (provider)
            {
                case 0:
                    ratesEngine.SetSslCert(certificate);
                    break;
                case 1:
                    this.quote.SetSslCert(certificate);
                    break;
                case 2:
                    postageService.SetSslCert(certificate);
                    break;
                case 3:
                    rateRequest.SetSslCert(certificate);
                    break;
            }
        }
        public CertificateData GetSslAcceptServerCert()
        {
            switch (provider)
            {
                case 1:
                    return this.quote.GetSslAcceptServerCert();
                case 2:
                    return postageService.GetSslAcceptServerCert();
                case 3:
                    return rateRequest.GetSslAcceptServerCert();
                default:
                    return ratesEngine.GetSslAcceptServerCert();
            }
        }
        public void SetSslAcceptServerCert(CertificateData certificate)
        {
            switch (provider)
            {
                case 0:
                    ratesEngine.SetSslAcceptServerCert(certificate);
                    break;
                case 1:
                    this.quote.SetSslAcceptServerCert(certificate);
                    break;
                case 2:
                    postageService.SetSslAcceptServerCert(certificate);
                    break;
                case 3:
                    rateRequest.SetSslAcceptServerCert(certificate);
                    break;
            }
        }
        /// <summary>
        /// There is no setter for the server certificate; it is only read from the current backend.
        /// </summary>
        public CertificateData GetSslServerCert()
        {
            switch (provider)
            {
                case 1:
                    return this.quote.GetSslServerCert();
                case 2:
                    return postageService.GetSslServerCert();
                case 3:
                    return rateRequest.GetSslServerCert();
                default:
                    return ratesEngine.GetSslServerCert();
            }
        }
        /// <summary>
        /// Only provider 1 has its own shipment weight; every other provider, including 2 and 3,
        /// reads ratesEngine through its FedExFreightRequest view and GetProductVersionText.
        /// </summary>
        public string GetShipmentWeight()
        {
            if (provider==1)
            {
                return this.quote.ShipmentWeight();
            }
            return ((FedExFreightRequest)ratesEngine).GetProductVersionText();
        }
        /// <summary>
        /// Only providers 0 and 1 store the weight; for 2, 3 or any other value it is ignored,
        /// while the getter for those providers still returns the ratesEngine value.
        /// </summary>
        public void SetShipmentWeight(string weight)
        {
            switch (provider)
            {
                case 0:
                    ratesEngine.SetProductVersionText(weight);
                    break;
                case 1:
                    this.quote.SetShipmentWeight(weight);
                    break;
            }
        }
        /// <summary>
        /// Provider 3 returns rateRequest.GetQuotes as the package list.
        /// </summary>
        public ItemList GetPackages()
        {
            switch (provider)
            {
                case 1:
                    return this.quote.GetPackages();
                case 2:
                    return postageService.GetPackages();
                case 3:
                    return rateRequest.GetQuotes();
                default:
                    return ratesEngine.GetPackages();
            }
        }
        /// <summary>
        /// Each backend gives its service list under a different member: quote.GetReferenceNumber,
        /// postageService.GetCurrentPostages, rateRequest.GetPriceQuotes and
        /// ratesEngine.GetVolumeUnit.
        /// </summary>
        public ItemList GetServices()
        {
            switch (provider)
            {
                case 1:
                    return this.quote.GetReferenceNumber();
                case 2:
                    return postageService.GetCurrentPostages();
                case 3:
                    return rateRequest.GetPriceQuotes();
                default:
                    return ratesEngine.GetVolumeUnit();
            }
        }
        /// <summary>
        /// Returns the held instance itself, so changes made through it are what GetRates reads
        /// next.
        /// </summary>
        public AccountData GetAccount()
        {
            return account;
        }
        public void SetAccount(AccountData value)
        {
            account=value;
        }
        public int GetProvider()
        {
            return provider;
        }
        /// <summary>
        /// All four backends are reset before the switch, so anything set through the dispatcher
        /// for the previous provider is cleared and must be set again.
        /// </summary>
        public void SetProvider(int value)
        {
            ratesEngine.Reset();
            this.quote.Reset();
            postageService.Reset();
            rateRequest.Reset();
            provider=value;
        }
        /// <summary>
        /// Empties the held account, sets state to 0 and returns to provider 0 with all backends
        /// reset.
        /// </summary>
        public void Reset()
        {
            account.Clear();
            state=0;
            SetProvider(0);
        }
        /// <summary>
        /// Copies the held account into the current provider's credential carrier and then issues
        /// the rate request, so credentials must be complete before this call. Providers 0 and 1
        /// use the same slot mapping as address validation, provider 2 also puts the account number
        /// into the primary text, and provider 3 fills an AccountSettings with user id, password,
        /// server and account number. A provider value above 3 does nothing.
        /// </summary>
        public void GetRates()
        {
            LabelRequestFields fields=new LabelRequestFields();
            HttpCookie credentials=new HttpCookie();
            TextFieldSet connection=new TextFieldSet();
            AccountSettings settings=new AccountSettings();
            switch (provider)
            {
                case 0:
                    fields.SetRecipientName(account.GetAccountNumber());
                    fields.SetRecipientCompany(account.GetKey());
                    fields.SetRecipientPhone(account.GetMeterNumber());
                    fields.SetSenderName(account.GetUserId());
                    fields.SetSenderCompany(account.GetPassword());
                    ratesEngine.SetSettings(fields);
                    // For provider 0 the request is sent by GetResponseText, whose return value is
                    // not used.
                    ratesEngine.GetResponseText();
                    break;
                case 1:
                    credentials.SetName(account.GetAccessKey());
                    credentials.SetValue(account.GetAccountNumber());
                    credentials.SetComment(account.GetUserId());
                    credentials.SetDomain(account.GetPassword());
                    credentials.SetPath(account.GetServer());
                    this.quote.SetCredentials(credentials);
                    this.quote.SubmitRateRequest();
                    break;
                case 2:
                    connection.SetSecondaryText(account.GetUserId());
                    connection.SetTertiaryText(account.GetPassword());
                    connection.SetQuaternaryText(account.GetServer());
                    connection.SetPrimaryText(account.GetAccountNumber());
                    postageService.SetConnection(connection);
                    postageService.SubmitRateRequest();
                    break;
                case 3:
                    settings.SetUserId(account.GetUserId());
                    settings.SetPassword(account.GetPassword());
                    settings.SetServer(account.GetServer());
                    settings.SetAccountNumber(account.GetAccountNumber());
                    // Provider 3 passes rateRequest's own held sender and recipient back through
                    // the detail setters before sending; this path does not apply the "CA" default
                    // that the dispatcher's address setters add.
                    rateRequest.SetSenderDetails(rateRequest.GetSenderAddress().GetAddress());
                    rateRequest.SetRecipientDetails(rateRequest.GetRecipientAddress().GetAddress());
                    rateRequest.SetAccountSettings(settings);
                    rateRequest.RequestRates();
                    break;
            }
        }
        /// <summary>
        /// Same forwarding as the address dispatcher, to the RatesComponent's FireError.
        /// </summary>
        public override void OnError(int code, string message)
        {
            if (component!=null)
            {
                component.FireError(code, message);
            }
        }
        /// <summary>
        /// Handles a few option names across providers before handing the rest to the current
        /// backend. "PostageProvider" always talks to postageService, "CODType" always to
        /// ratesEngine, and "ContractId" or "CanadaContractId" always to rateRequest, whatever the
        /// provider. "CODTotalAmount" is read or written only for providers 0 and 3. Every set, and
        /// every get that matches no branch, ends by returning an empty string.
        /// </summary>
        protected internal override string GetOptionValue(FieldReader field)
        {
            bool notMatch=!field.Is("PostageProvider");
            if (!notMatch)
            {
                notMatch=!field.IsGet();
                if (!notMatch)
                {
                    // The "" + concatenation turns the value from the StampsClient view into its
                    // string form.
                    return "" + ((StampsClient)postageService).GetCurrentPostages();
                }
                // A set stores the integer even when postageService is not the current backend.
                postageService.SetPostageProvider(field.GetIntValue());
            }
            else
            {
                notMatch=!field.Is("CODTotalAmount");
                if (!notMatch)
                {
                    notMatch=!field.IsGet();
                    if (!notMatch)
                    {
                        notMatch=!(provider==0);
                        if (!notMatch)
                        {
                            // Provider 0 reads the COD total through ratesEngine.GetSizeUnit.
                            return ratesEngine.GetSizeUnit();
                        }
                        // When provider is neither 0 nor 3 this get falls through and returns "",
                        // for example with provider 1 or 2.
                        notMatch=!(provider==3);
                        if (!notMatch)
                        {
                            return rateRequest.GetCodAmount();
                        }
                    }
                    else
                    {
                        notMatch=!(provider==0);
                        if (!notMatch)
                        {
                            // Provider 0 stores the string form; provider 3 below stores GetValue;
                            // other providers drop the value.
                            ratesEngine.SetCodTotalAmount(field.GetStringValue());
                        }
                        else
                        {
                            notMatch=!(provider==3);
                            if (!notMatch)
                            {
                                rateRequest.SetCodAmount(field.GetValue());
                            }
                        }
                    }
                }
                else
                {
                    notMatch=!field.Is("CODType");
                    if (!notMatch)
                    {
                        notMatch=!field.IsGet();
                        if (!notMatch)
                        {
                            // Reads the COD type as a string from ratesEngine.GetConnectionKey,
                            // whatever the current provider.
                            return "" + ratesEngine.GetConnectionKey();
                        }
                        ratesEngine.SetCodType(field.GetIntValue());
                    }
                    else
                    {
                        // Both names reach the same contract id on rateRequest.
                        notMatch=!field.Is("ContractId") && !field.Is("CanadaContractId");
                        if (!notMatch)
                        {
                            notMatch=!field.IsGet();
                            if (!notMatch)
                            {
                                return ((IShipDateProvider)rateRequest).GetContractId();
                            }
                            rateRequest.SetContractId(field.GetValue());
                        }
                        else
                        {
                            // Names not handled above go to the current backend: provider 3
                            // through GetTaxLine, 0 and any other value through
                            // ratesEngine.GetParameter.
                            switch (provider)
                            {
                                case 1:
                                    return this.quote.GetOptionValue(field);
                                case 2:
                                    return postageService.GetRequestValue(field);
                                case 3:
                                    return rateRequest.GetTaxLine(field);
                                default:
                                    return ratesEngine.GetParameter(field);
                            }
                        }
                    }
                }
            }
            // Reached by every handled set and by a CODTotalAmount get for providers other than 0
            // and 3.
            return "";
        }
    }
}
