/*
 * Builds postage rate requests for one or more packages and turns the replies into per-package
 * lists of rates. SubmitRateRequest picks the request builder. It looks at PostageProvider first,
 * and for the default provider it also checks whether the destination counts as domestic or
 * international. Per-package inputs are kept in DelimitedParts lists indexed by packageIndex. The
 * getters, setters and send loops all read and write those lists through that one index, and every
 * rate path leaves packageIndex at 0 when it finishes. Replies fill ServiceGroups with one
 * SettingsHolder of AddOnInfo rates per package, and RestrictionLists with one AccountHolder per
 * package. GetRequestValue exposes most of this state by property name, and Reset, which the
 * constructor calls, restores the defaults.
 */
using System;

namespace ShippingRates
{
	internal sealed class PostageRateService : StampsClient
	{
		/// <summary>
		/// Set through the SortType property. GetSortTypeName turns 1 to 8 into names and any other
		/// value into an empty string. It is sent only in single-service requests built by
		/// SendEndiciaRates.
		/// </summary>
		private int sortType;

		/// <summary>
		/// Set through the EntryFacility property. GetEntryFacilityName turns 1 to 5 into names and
		/// any other value into an empty string. Like sortType, it is sent only in single-service
		/// SendEndiciaRates requests.
		/// </summary>
		private int entryFacility;

		/// <summary>
		/// Chooses which package every per-package getter, setter and EnsureCapacity call works on.
		/// It is set through ServicePackageIndex, overwritten by the send and parse loops as they
		/// walk Packages, and left at 0 by each of them.
		/// </summary>
		private int packageIndex;

		/// <summary>
		/// Chooses a rate inside the current package's service group. It is used only by
		/// ReadServiceAddOn for the AddOn* properties.
		/// </summary>
		private int serviceIndex;

		/// <summary>
		/// Sent as AutomationRate only in single-service SendEndiciaRates requests.
		/// </summary>
		private bool automationRate;

		/// <summary>
		/// When true, GetBillableOunces and GetBillableWeight use GetDimensionalWeight whenever it
		/// is larger than the stated weight.
		/// </summary>
		private bool useDimensionalWeight;

		/// <summary>
		/// False means single-package mode: zips and country come from origin and destination, and
		/// only Packages entry 0 is sent. True means every Packages entry is sent, with zips and
		/// country taken from the per-package lists.
		/// </summary>
		private bool multipleRates;

		/// <summary>
		/// The send loops cast Packages.C(index) to Package. In multi-package mode they walk
		/// Packages.r() entries, so the package list and the per-package lists must line up by
		/// index.
		/// </summary>
		protected internal ItemList Packages = new ItemList();

		/// <summary>
		/// Holds one SettingsHolder per package, in request order, filled by the parse paths. Reset
		/// seeds one empty group, so GetCurrentPostages and SendEndiciaRates can reach index 0
		/// before any reply has been parsed.
		/// </summary>
		protected internal ItemList ServiceGroups = new ItemList();

		/// <summary>
		/// Holds one AccountHolder of restriction texts per package. RestrictionsCount and
		/// Restrictions return "0" or "" when packageIndex is not below RestrictionLists.r().
		/// </summary>
		protected internal ItemList RestrictionLists = new ItemList();

		/// <summary>
		/// In single-package mode this address supplies the recipient zip and country, and
		/// SubmitRateRequest reads its country through P(). SendEndiciaRates and SendStampsRates
		/// use it in either mode.
		/// </summary>
		private AddressData destination = new AddressData();

		/// <summary>
		/// In single-package mode this supplies the sender zip. ProcessServiceRequest overwrites
		/// its zip with the value from the reply.
		/// </summary>
		private AddressData origin = new AddressData();

		/// <summary>
		/// Written only by ProcessServiceRequest from its reply and read back by GetCommitmentDate.
		/// </summary>
		private TextBuffer commitment = new TextBuffer();

		/// <summary>
		/// Set and read through the RateType property and sent as Pricing in single-service
		/// SendEndiciaRates requests.
		/// </summary>
		private TextBuffer rateType = new TextBuffer();

		/// <summary>
		/// Set and read through the ShipDate property and handed to WriteShipmentDetails for each
		/// package in SendStampsRates.
		/// </summary>
		private TextBuffer shipDate = new TextBuffer();

		/// <summary>
		/// Holds the service type per package. SetServiceType only accepts 0 or 70 through 84. The
		/// class maps and tests these same codes in GetServiceClassName and in the response
		/// mappers.
		/// </summary>
		private DelimitedParts serviceTypes = new DelimitedParts();

		/// <summary>
		/// Holds a bit mask per package, set through RatesSpecialServices. WriteSpecialServices,
		/// WriteExtraServices and SendEndiciaRates each turn the same bits into their own codes or
		/// attributes.
		/// </summary>
		private DelimitedParts specialServices = new DelimitedParts();

		/// <summary>
		/// Used in place of origin's zip only when multipleRates is true.
		/// </summary>
		private DelimitedParts senderZips = new DelimitedParts();

		/// <summary>
		/// Used in place of destination's zip only when multipleRates is true.
		/// </summary>
		private DelimitedParts recipientZips = new DelimitedParts();

		/// <summary>
		/// Reset puts "US" in entry 0. SubmitRateRequest looks only at entry 0 when it decides
		/// domestic or international in multi-package mode.
		/// </summary>
		private DelimitedParts recipientCountries = new DelimitedParts();

		/// <summary>
		/// Holds the machinable flag as the text "True" or "False". Reset seeds "True", and
		/// GetMatches tests the text against "true" with S.
		/// </summary>
		private DelimitedParts machinable = new DelimitedParts();

		/// <summary>
		/// Holds the zone per package, filled from rate replies and returned by GetFirmName.
		/// </summary>
		private DelimitedParts zones = new DelimitedParts();

		private DelimitedParts restrictions = new DelimitedParts();

		/// <summary>
		/// Filled by the international and SendStampsRates parses and returned by HasExpressFlag.
		/// </summary>
		private DelimitedParts prohibitions = new DelimitedParts();

		private DelimitedParts observations = new DelimitedParts();

		private DelimitedParts customsForms = new DelimitedParts();

		/// <summary>
		/// Filled from the international reply's ExpressMail element and returned by
		/// GetPendingPackages.
		/// </summary>
		private DelimitedParts expressMail = new DelimitedParts();

		private DelimitedParts areasServed = new DelimitedParts();

		/// <summary>
		/// Written by GetCountryName(string) and read by GetValue. It is sent as ValueOfContents in
		/// international requests and, from entry 0, as Value in single-service SendEndiciaRates
		/// requests.
		/// </summary>
		private DelimitedParts contentValues = new DelimitedParts();

		/// <summary>
		/// The three intl* lists are set through their Intl* properties. SendInternationalRates
		/// reads them directly by loop index.
		/// </summary>
		private DelimitedParts intlOriginZips = new DelimitedParts();

		private DelimitedParts intlDestinationPostalCodes = new DelimitedParts();

		private DelimitedParts intlAcceptanceDateTimes = new DelimitedParts();

		/// <summary>
		/// Reset sets up every default. An EngineException from it is caught and ignored, so
		/// construction still completes.
		/// </summary>
		public PostageRateService(object owner, object parent) : base(owner, parent)
		{
			try
			{
				Reset();
			}
			catch (EngineException)
			{
			}
		}

		public ItemList GetPackages()
		{
			return Packages;
		}

		/// <summary>
		/// Casts the ServiceGroups entry at packageIndex. After Reset only index 0 exists, so any
		/// other packageIndex needs a parsed reply first.
		/// </summary>
		public ItemList GetCurrentPostages()
		{
			return ((SettingsHolder)ServiceGroups.C(packageIndex)).GetSettings();
		}

		public AddressData GetDestination()
		{
			return destination;
		}

		/// <summary>
		/// Returns origin, the same address SetOrigin stores.
		/// </summary>
		public AddressData HasDeclaredValueFlag()
		{
			return origin;
		}

		public void SetDestination(AddressData address)
		{
			destination = address;
		}

		public void SetOrigin(AddressData address)
		{
			origin = address;
		}

		public string GetAreasServed()
		{
			return areasServed.o(packageIndex);
		}

		public string GetCustomsForms()
		{
			return customsForms.o(packageIndex);
		}

		public string GetCommitmentDate()
		{
			return commitment.k();
		}

		public string GetPendingPackages()
		{
			return expressMail.o(packageIndex);
		}

		public bool GetMatches()
		{
			return S(machinable.o(packageIndex), "true") == 0;
		}

		public string GetObservations()
		{
			return observations.o(packageIndex);
		}

		/// <summary>
		/// Returns the zone stored for the current package.
		/// </summary>
		public string GetFirmName()
		{
			return zones.o(packageIndex);
		}

		/// <summary>
		/// Returns the prohibitions text stored for the current package.
		/// </summary>
		public string HasExpressFlag()
		{
			return prohibitions.o(packageIndex);
		}

		/// <summary>
		/// The same mode switch is used by GetToZip and GetFromZip. With multipleRates the value
		/// comes from the per-package list at packageIndex, and otherwise from the single address.
		/// </summary>
		public string GetToCountry()
		{
			return multipleRates ? recipientCountries.o(packageIndex) : destination.P();
		}

		public string GetToZip()
		{
			return multipleRates ? recipientZips.o(packageIndex) : destination.s();
		}

		/// <summary>
		/// Returns the value serviceTypes.C gives at packageIndex. GetServiceClassName,
		/// WriteSpecialServices and the send paths all depend on packageIndex pointing at the
		/// intended package when this is called.
		/// </summary>
		public int GetServiceType()
		{
			return serviceTypes.C(packageIndex);
		}

		public string GetRestrictions()
		{
			return restrictions.o(packageIndex);
		}

		public string GetFromZip()
		{
			return multipleRates ? senderZips.o(packageIndex) : origin.s();
		}

		public string GetValue()
		{
			return contentValues.o(packageIndex);
		}

		/// <summary>
		/// EnsureCapacity runs before the write so that, in multi-package mode, the list can take
		/// an entry at packageIndex.
		/// </summary>
		public void SetMachinable(bool value)
		{
			EnsureCapacity(machinable);
			machinable.s(packageIndex, value ? "True" : "False");
		}

		/// <summary>
		/// ParseDomesticResponse also calls this to store the zip that came back in the reply. In
		/// single mode that reply value replaces destination's zip.
		/// </summary>
		public void SetRecipientZip(string zip)
		{
			if (multipleRates)
			{
				EnsureCapacity(recipientZips);
				recipientZips.s(packageIndex, zip);
			}
			else
			{
				destination.Kr(zip);
			}
		}

		/// <summary>
		/// The test passes 0 and every value from 70 through 84. For example, 72 is stored while 69
		/// or 85 throws error 528 before anything changes.
		/// </summary>
		public void SetServiceType(int serviceType)
		{
			if (!(serviceType == 0 ? true : serviceType >= 70 && !(serviceType > 84)))
			{
				throw new EngineException(528, "Invalid Service Type.");
			}
			EnsureCapacity(serviceTypes);
			serviceTypes.d(packageIndex, serviceType);
		}

		public void SetFromZip(string zip)
		{
			if (multipleRates)
			{
				EnsureCapacity(senderZips);
				senderZips.s(packageIndex, zip);
			}
			else
			{
				origin.Kr(zip);
			}
		}

		/// <summary>
		/// Stores the declared contents value for the current package. GetValue reads it back.
		/// </summary>
		public void GetCountryName(string value)
		{
			EnsureCapacity(contentValues);
			contentValues.s(packageIndex, value);
		}

		/// <summary>
		/// Does nothing in single-package mode, or when packageIndex is already below list.C().
		/// Otherwise it calls list.h with the larger of Packages.r() and packageIndex + 1. For
		/// example, 3 packages with packageIndex 4 pass 5, and 3 packages with packageIndex 1 pass
		/// 3.
		/// </summary>
		private void EnsureCapacity(DelimitedParts list)
		{
			bool skip = !multipleRates;
			if (!skip)
			{
				skip = packageIndex < list.C();
				if (!skip)
				{
					list.h(Packages.r() > packageIndex + 1 ? Packages.r() : packageIndex + 1);
				}
			}
		}

		/// <summary>
		/// Reset and each parse path run every per-package text list through this pair of calls
		/// before they store fresh values at index 0 and up.
		/// </summary>
		private void ResetList(DelimitedParts list)
		{
			list.h();
			list.h(1);
		}

		/// <summary>
		/// Turns the specialServices bits into SpecialService codes inside a single SpecialServices
		/// element for the RateV4 request. Codes are emitted in the order of the checks below, not
		/// in bit order. For example, services 33 (bits 1 and 32) emits 105 and then 102.
		/// </summary>
		private void WriteSpecialServices(int services, XmlWriter writer)
		{
			writer.k("<SpecialServices>\r\n");
			bool skip = (services & 1) == 0;
			if (!skip)
			{
				writer.k("<SpecialService>105</SpecialService>\r\n");
			}
			// Bits 4 and 16 are read together. Both set gives 5, 16 alone gives 109, and 4 alone
			// gives 101 for service type 70 or 125 for any other type. For example, 20 gives 5.
			skip = (services & 4) == 0;
			if (!skip)
			{
				skip = (services & 16) == 0;
				if (!skip)
				{
					writer.k("<SpecialService>5</SpecialService>\r\n");
				}
				else
				{
					// Reads the service type of the package at packageIndex, which
					// SendDomesticRates has already moved to the package being written.
					skip = !(this.GetServiceType() == 70);
					if (!skip)
					{
						writer.k("<SpecialService>101</SpecialService>\r\n");
					}
					else
					{
						writer.k("<SpecialService>125</SpecialService>\r\n");
					}
				}
			}
			else
			{
				skip = (services & 16) == 0;
				if (!skip)
				{
					writer.k("<SpecialService>109</SpecialService>\r\n");
				}
			}
			skip = (services & 8) == 0;
			if (!skip)
			{
				writer.k("<SpecialService>3</SpecialService>\r\n");
			}
			skip = (services & 2) == 0;
			if (!skip)
			{
				writer.k("<SpecialService>103</SpecialService>\r\n");
			}
			skip = (services & 64) == 0;
			if (!skip)
			{
				writer.k("<SpecialService>107</SpecialService>\r\n");
			}
			skip = (services & 32) == 0;
			if (!skip)
			{
				writer.k("<SpecialService>102</SpecialService>\r\n");
			}
			skip = (services & 256) == 0;
			if (!skip)
			{
				writer.k("<SpecialService>104</SpecialService>\r\n");
			}
			skip = (services & 1024) == 0;
			if (!skip)
			{
				writer.k("<SpecialService>13</SpecialService>\r\n");
			}
			skip = (services & 2048) == 0;
			if (!skip)
			{
				writer.k("<SpecialService>156</SpecialService>\r\n");
			}
			skip = (services & 128) == 0;
			if (!skip)
			{
				writer.k("<SpecialService>110</SpecialService>\r\n");
			}
			skip = (services & 4096) == 0;
			if (!skip)
			{
				writer.k("<SpecialService>119</SpecialService>\r\n");
			}
			skip = (services & 8192) == 0;
			if (!skip)
			{
				writer.k("<SpecialService>120</SpecialService>\r\n");
			}
			skip = (services & 16384) == 0;
			if (!skip)
			{
				writer.k("<SpecialService>161</SpecialService>\r\n");
			}
			writer.k("</SpecialServices>\r\n");
		}

		/// <summary>
		/// Turns the bits into ExtraService codes for the IntlRateV2 request: 16→0, 4→1, 32→2, 8→3,
		/// 512→5 and 256→6. Other bits such as 1 or 1024 add nothing here. For example, 20 emits 0
		/// and then 1.
		/// </summary>
		private void WriteExtraServices(int services, XmlWriter writer)
		{
			writer.k("<ExtraServices>\r\n");
			bool skip = (services & 16) == 0;
			if (!skip)
			{
				writer.k("<ExtraService>0</ExtraService>\r\n");
			}
			skip = (services & 4) == 0;
			if (!skip)
			{
				writer.k("<ExtraService>1</ExtraService>\r\n");
			}
			skip = (services & 32) == 0;
			if (!skip)
			{
				writer.k("<ExtraService>2</ExtraService>\r\n");
			}
			skip = (services & 8) == 0;
			if (!skip)
			{
				writer.k("<ExtraService>3</ExtraService>\r\n");
			}
			skip = (services & 512) == 0;
			if (!skip)
			{
				writer.k("<ExtraService>5</ExtraService>\r\n");
			}
			skip = (services & 256) == 0;
			if (!skip)
			{
				writer.k("<ExtraService>6</ExtraService>\r\n");
			}
			writer.k("</ExtraServices>\r\n");
		}

		/// <summary>
		/// PostageProvider 2 goes to SendStampsRates and 1 goes to SendEndiciaRates. Any other
		/// value goes to the USPS-style RateV4 or IntlRateV2 paths, chosen by the destination test
		/// below.
		/// </summary>
		public void SubmitRateRequest()
		{
			bool flag = !(PostageProvider == 2);
			if (!flag)
			{
				SendStampsRates();
			}
			else
			{
				flag = !(PostageProvider == 1);
				if (!flag)
				{
					this.SendEndiciaRates();
				}
				else
				{
					// The request is international in two cases. In single mode, it is
					// international when R of destination.P() is above 0 and S does not give 0
					// against "US". In multi mode, it is international when recipientCountries has
					// an entry 0 whose B value is above 0 and S does not give 0 for that entry
					// against "US". Only entry 0 is checked, so a whole batch goes to one service
					// based on its first package.
					flag = (multipleRates || ((IConfigurable)this).R(destination.P()) <= 0 || S(destination.P(), "US") == 0) && (!(multipleRates && recipientCountries.C() > 0 && recipientCountries.B(0) > 0) || S(recipientCountries.o(0), "US") == 0);
					if (!flag)
					{
						this.SendInternationalRates();
					}
					else
					{
						SendDomesticRates();
					}
				}
			}
		}

		/// <summary>
		/// Validates the inputs, builds one RateV4Request with a Package element per package, sends
		/// it, and then calls ParseDomesticResponse. Any failed check throws error 593 before
		/// anything is sent.
		/// </summary>
		public void SendDomesticRates()
		{
			bool flag = !(((IConfigurable)this).R(Connection.d()) == 0);
			if (!flag)
			{
				throw new EngineException(593, "UserId is a required property.");
			}
			// Service types 82, 83 and 84 are refused here. The check runs once, for the package
			// at packageIndex when the method is called.
			flag = this.GetServiceType() != 82 && this.GetServiceType() != 84 && !(this.GetServiceType() == 83);
			if (!flag)
			{
				throw new EngineException(593, "The requested service type is not available for domestic rates.");
			}
			XmlWriter writer = new XmlWriter();
			writer.k("<RateV4Request USERID=\"");
			writer.k(Connection.d());
			writer.k("\"");
			// The PASSWORD attribute is added only when R of Vq() is above 0. USERID is always
			// present.
			flag = ((IConfigurable)this).R(this.Vq()) <= 0;
			if (!flag)
			{
				writer.k(" PASSWORD=\"");
				writer.k(this.Vq());
				writer.k("\"");
			}
			writer.k(">\r\n");
			writer.i("Revision", "2");
			// Single mode sends exactly one Package element built from Packages entry 0. Multi
			// mode sends one for each Packages entry.
			int count = multipleRates ? Packages.r() : 1;
			int index = 0;
			while (index < count)
			{
				// Moving packageIndex makes GetFromZip, GetToZip, GetMatches and GetServiceType
				// return this package's values. It stays on the last package until
				// ParseDomesticResponse sets it back to 0.
				packageIndex = index;
				Package pkg = (Package)Packages.C(index);
				TextBuffer weight = new TextBuffer();
				string fromZip = this.GetFromZip();
				string toZip = GetToZip();
				bool isMachinable = GetMatches();
				int serviceType = this.GetServiceType();
				int services = specialServices.C(packageIndex);
				// weight receives the billable ounces, which is the dimensional value when
				// useDimensionalWeight is on and that value is larger.
				GetBillableOunces(pkg, weight);
				flag = !(((IConfigurable)this).R(fromZip) == 0);
				if (!flag)
				{
					throw new EngineException(593, "Sender ZipCode is a required property.");
				}
				flag = !(((IConfigurable)this).R(toZip) == 0);
				if (!flag)
				{
					throw new EngineException(593, "Recipient ZipCode is a required property.");
				}
				// A package is rejected only when GetWeightPounds and GetWeightOunces both give 0
				// for its weight text.
				flag = GetWeightPounds(weight.k()) != 0 || GetWeightOunces(weight.k()) != 0;
				if (!flag)
				{
					throw new EngineException(593, "You must specify a weight for this package in format \"N lbs N oz\".");
				}
				writer.k("<Package ID=\"");
				// The Package ID is the 0-based loop index. The reply is read back by that same
				// position.
				writer.l(index);
				writer.k("\">\r\n");
				writer.e("Service", this.GetServiceClassName(serviceType), true);
				// FirstClassMailType is sent only for service type 71, and it is derived from the
				// package's container code.
				flag = !(serviceType == 71);
				if (!flag)
				{
					writer.e("FirstClassMailType", GetFirstClassMailType(pkg.YQ()), true);
				}
				writer.e("ZipOrigination", fromZip, true);
				writer.e("ZipDestination", toZip, true);
				writer.N("Pounds", GetWeightPounds(weight.k()), true);
				writer.N("Ounces", GetWeightOunces(weight.k()), true);
				writer.e("Container", this.GetContainerName(pkg.YQ()), true);
				writer.e("Size", GetSizeCode(pkg.FY()), true);
				TextBuffer length = new TextBuffer();
				TextBuffer width = new TextBuffer();
				TextBuffer height = new TextBuffer();
				TextBuffer girth = new TextBuffer();
				length.V(pkg.YI());
				width.V(pkg.FJ());
				height.V(pkg.Yg());
				girth.V(pkg.YY());
				// Dimensions are sent when any of the four buffers gives Q() above 0, and Girth is
				// added only when its own Q() is above 0. When none do, service 72 with a size
				// code of 1 or more throws 593.
				flag = length.Q() <= 0 && width.Q() <= 0 && height.Q() <= 0 && !(girth.Q() > 0);
				if (!flag)
				{
					writer.l("Width", width);
					writer.l("Length", length);
					writer.l("Height", height);
					flag = girth.Q() <= 0;
					if (!flag)
					{
						writer.l("Girth", girth);
					}
				}
				else
				{
					flag = serviceType != 72 || pkg.FY() < 1;
					if (!flag)
					{
						throw new EngineException(593, "Dimensions are required for large and oversized Priority Mail packages.");
					}
				}
				// The SpecialServices block is left out when the mask is 0 or negative.
				flag = services <= 0;
				if (!flag)
				{
					WriteSpecialServices(services, writer);
				}
				writer.i("Machinable", isMachinable ? "TRUE" : "FALSE");
				writer.k("</Package>\r\n");
				index++;
			}
			writer.k("</RateV4Request>");
			// The reply stays in base.Response, which ParseDomesticResponse reads next, so the two
			// calls must run back to back.
			SendApiRequest(writer.k(), "RateV4");
			this.ParseDomesticResponse();
		}

		/// <summary>
		/// Rebuilds ServiceGroups, RestrictionLists, zones and restrictions, with one entry per
		/// package in request order. It also writes the reply's zips, weight, dimensions,
		/// machinable flag, size and container back onto the inputs and the Package objects. Each
		/// Postage element becomes one AddOnInfo in that package's group.
		/// </summary>
		public void ParseDomesticResponse()
		{
			ServiceGroups.Clear();
			ResetList(zones);
			ResetList(restrictions);
			RestrictionLists.Clear();
			int count = multipleRates ? Packages.r() : 1;
			int index = 0;
			while (index < count)
			{
				packageIndex = index;
				Package pkg = (Package)Packages.C(index);
				TextBuffer weight = new TextBuffer();
				// The package's Error element is read through ReadErrorForIndex before any of its
				// fields are copied.
				ReadErrorForIndex("/RateV4Response/Package[%i]/Error", index, base.Response);
				this.SetRecipientZip(GetStringIndexedFrom("/RateV4Response/Package[%i]/ZipDestination", index, base.Response));
				SetFromZip(GetStringIndexedFrom("/RateV4Response/Package[%i]/ZipOrigination", index, base.Response));
				// The weight text is rebuilt in the "N lbs N oz" form that SendDomesticRates
				// checks. For example, Pounds 2 and Ounces 5 give "2 lbs 5 oz".
				weight.l(GetIntValue("/RateV4Response/Package[%i]/Pounds", index, base.Response));
				weight.k(" lbs ");
				weight.l(GetIntValue("/RateV4Response/Package[%i]/Ounces", index, base.Response));
				weight.k(" oz");
				pkg.Wk(weight.k());
				pkg.WW(GetIntValue("/RateV4Response/Package[%i]/Width", index, base.Response));
				pkg.ad(GetIntValue("/RateV4Response/Package[%i]/Length", index, base.Response));
				pkg.ak(GetIntValue("/RateV4Response/Package[%i]/Height", index, base.Response));
				pkg.g(GetIntValue("/RateV4Response/Package[%i]/Girth", index, base.Response));
				bool isMachinable = S(GetStringIndexedFrom("/RateV4Response/Package[%i]/Machinable", index, base.Response), "TRUE") == 0;
				this.SetMachinable(isMachinable);
				bool skip;
				TextBuffer value = new TextBuffer();
				value.V(GetStringIndexedFrom("/RateV4Response/Package[%i]/Size", index, base.Response));
				// Size codes 0 to 3 and container codes 0 to 46 are each tried against the reply
				// text with value.g. Every code that passes is stored, so the last passing code
				// wins.
				for (int size = 0; size < 4; size++)
				{
					skip = !value.g(GetSizeCode(size));
					if (!skip)
					{
						pkg.aU(size);
					}
				}
				value.V(GetStringIndexedFrom("/RateV4Response/Package[%i]/Container", index, base.Response));
				for (int container = 0; container < 47; container++)
				{
					skip = !value.g(this.GetContainerName(container));
					if (!skip)
					{
						pkg.aP(container);
					}
				}
				// A non-empty FirstClassMailType replaces the container found above.
				// ParseFirstClassMailType maps LETTER to 2, PARCEL to 31, FLAT to 3 and anything
				// else to 0.
				value.V(GetStringIndexedFrom("/RateV4Response/Package[%i]/FirstClassMailType", index, base.Response));
				skip = value.Q() <= 0;
				if (!skip)
				{
					pkg.aP(ParseFirstClassMailType(value.k()));
				}
				// EnsureCapacity must come before the writes at packageIndex, because the lists
				// were just reset.
				EnsureCapacity(zones);
				EnsureCapacity(restrictions);
				zones.s(packageIndex, GetStringIndexedFrom("/RateV4Response/Package[%i]/Zone", index, base.Response));
				restrictions.s(packageIndex, GetStringIndexedFrom("/RateV4Response/Package[%i]/Restriction/Restrictions", index, base.Response));
				TextBuffer path = new TextBuffer();
				AccountHolder restrictionList = new AccountHolder();
				// When the package has restriction text, Restrictions[1], [2] and so on are
				// collected until jK rejects the next path. The built paths use index + 1, while
				// the %i templates above receive index.
				skip = restrictions.B(packageIndex) <= 0;
				if (!skip)
				{
					int restrictionIndex = 0;
					path.V("/RateV4Response/Package[");
					path.l(index + 1);
					path.k("]/Restriction/Restrictions[");
					path.l(restrictionIndex + 1);
					path.k("]");
					while (base.Response.jK(path.k()))
					{
						base.Response.jt(path.k());
						restrictionList.GetAccount().d(base.Response.wn());
						restrictionIndex++;
						path.V("/RateV4Response/Package[");
						path.l(index + 1);
						path.k("]/Restriction/Restrictions[");
						path.l(restrictionIndex + 1);
						path.k("]");
					}
				}
				// An AccountHolder is added even when it is empty, so RestrictionLists stays
				// aligned with package positions.
				RestrictionLists.Add((object)restrictionList);
				int postageIndex = 0;
				TextBuffer mailService = new TextBuffer();
				SettingsHolder group = new SettingsHolder();
				ItemList postages = group.GetSettings();
				path.V("/RateV4Response/Package[");
				path.l(index + 1);
				path.k("]/Postage[");
				path.l(postageIndex + 1);
				path.k("]");
				while (base.Response.jK(path.k()))
				{
					AddOnInfo rate = new AddOnInfo();
					mailService.l();
					mailService.@in(GetFormattedValue("/RateV4Response/Package[%i]/Postage[%i]/MailService", index, postageIndex, base.Response));
					// When the service name holds a <sup> tag, two spans are cut out of a copy.
					// One runs from "<sup>" to 6 characters past the start of "</sup>", the length
					// of "</sup>". The other is the text between them, starting 5 characters past
					// "<sup>", the length of "<sup>". Both spans are then passed to M on the name.
					skip = mailService.R("<sup>") < 0;
					if (!skip)
					{
						TextBuffer markup = new TextBuffer();
						value.V(mailService.k());
						value.J(value.R("<sup>"), value.R("</sup>") + 6);
						markup.V(value.k());
						value.J(value.R("<sup>") + 5, value.R("</sup>"));
						mailService.M(markup.k(), value.k());
					}
					rate.Xy(mailService.k());
					rate.Xn(GetFormattedValue("/RateV4Response/Package[%i]/Postage[%i]/Rate", index, postageIndex, base.Response));
					// CommercialRate is optional. When it is absent, or when R of its value is not
					// above 0, the rate stores "0.00".
					value.V(path.k());
					value.k("/CommercialRate");
					skip = !base.Response.jK(value.k());
					if (!skip)
					{
						string commercialRate = GetStringValue(value.k(), base.Response);
						rate.Xz(((IConfigurable)this).R(commercialRate) > 0 ? commercialRate : "0.00");
					}
					else
					{
						rate.Xz("0.00");
					}
					// When the first attribute of the Postage element is CLASSID, its value is
					// mapped through MapClassIdToServiceType. Any other attribute, a null
					// attribute, or any exception leaves the service type at 0.
					try
					{
						base.Response.jt(path.k());
						string attribute = base.Response.B(0);
						skip = !(attribute == null);
						if (!skip)
						{
							rate.Xq(0);
						}
						skip = !(this.y(attribute, "CLASSID") == 0);
						if (!skip)
						{
							rate.m(((IConfigurable)this).a(base.Response.o(0)));
							rate.Xq(this.MapClassIdToServiceType(rate.P()));
						}
						else
						{
							rate.Xq(0);
						}
					}
					catch (Exception)
					{
						rate.Xq(0);
					}
					postages.Add((object)rate);
					postageIndex++;
					path.V("/RateV4Response/Package[");
					path.l(index + 1);
					path.k("]/Postage[");
					path.l(postageIndex + 1);
					path.k("]");
				}
				ServiceGroups.Add((object)group);
				index++;
			}
			// Every reader of per-package state starts from the first package once the parse is
			// done.
			packageIndex = 0;
		}

		/// <summary>
		/// Builds, sends and parses an IntlRateV2 request in one method. Unlike SendDomesticRates,
		/// it does not validate the user id, zips or weight before sending.
		/// </summary>
		public void SendInternationalRates()
		{
			XmlWriter writer = new XmlWriter();
			writer.k("<");
			writer.k("IntlRateV2Request");
			writer.k(" USERID=\"");
			writer.k(Connection.d());
			writer.k("\"");
			// The PASSWORD attribute is added only when R of Vq() is above 0. Its value comes from
			// Connection.h().
			bool skip = ((IConfigurable)this).R(this.Vq()) <= 0;
			if (!skip)
			{
				writer.k(" PASSWORD=\"");
				writer.k(Connection.h());
				writer.k("\"");
			}
			writer.k(">\r\n");
			writer.i("Revision", "2");
			int count = multipleRates ? Packages.r() : 1;
			int index = 0;
			while (index < count)
			{
				packageIndex = index;
				Package pkg = (Package)Packages.C(index);
				TextBuffer weight = new TextBuffer();
				bool isMachinable = GetMatches();
				string contentValue = GetValue();
				string country = GetToCountry();
				// These three lists and specialServices are read by loop index without
				// EnsureCapacity, unlike the getter-based values above.
				string originZip = intlOriginZips.o(index);
				string destinationPostalCode = intlDestinationPostalCodes.o(index);
				string acceptanceDateTime = intlAcceptanceDateTimes.o(index);
				int services = specialServices.C(index);
				GetBillableOunces(pkg, weight);
				writer.k("<Package ID=\"");
				writer.l(index);
				writer.k("\">\r\n");
				writer.N("Pounds", GetWeightPounds(weight.k()), true);
				writer.N("Ounces", GetWeightOunces(weight.k()), true);
				writer.i("Machinable", isMachinable ? "TRUE" : "FALSE");
				writer.e("MailType", GetIntlMailType(pkg.YQ()), true);
				writer.e("ValueOfContents", contentValue, true);
				// The country code is sent after it passes through base.GetCountryName.
				writer.e("Country", base.GetCountryName(country), true);
				writer.e("Container", GetIntlContainer(pkg.YQ(), pkg.FY()), true);
				writer.e("Size", GetSizeCode(pkg.FY()), true);
				writer.e("Width", pkg.FJ(), true);
				writer.e("Length", pkg.YI(), true);
				writer.e("Height", pkg.Yg(), true);
				writer.e("Girth", pkg.YY(), true);
				writer.i("OriginZip", originZip);
				// CommercialFlag "Y" is added only when HasHazardousFlag is true. The same flag
				// picks the COMMERCIAL names in GetServiceClassName.
				skip = !this.HasHazardousFlag();
				if (!skip)
				{
					writer.i("CommercialFlag", "Y");
				}
				skip = services <= 0;
				if (!skip)
				{
					WriteExtraServices(services, writer);
				}
				writer.i("AcceptanceDateTime", acceptanceDateTime);
				writer.i("DestinationPostalCode", destinationPostalCode);
				writer.k("</Package>\r\n");
				index++;
			}
			writer.k("</IntlRateV2Request>\r\n");
			SendApiRequest(writer.k(), "IntlRateV2");
			// From here the method parses the reply. It clears the groups and six text lists, then
			// refills them per package in request order.
			ServiceGroups.Clear();
			ResetList(restrictions);
			ResetList(prohibitions);
			ResetList(observations);
			ResetList(customsForms);
			ResetList(expressMail);
			ResetList(areasServed);
			int responseIndex = 0;
			while (responseIndex < count)
			{
				packageIndex = responseIndex;
				// Each package's Error element is checked before its texts and services are
				// copied.
				ReadErrorForIndex("/IntlRateV2Response/Package[%i]/Error", responseIndex, base.Response);
				EnsureCapacity(restrictions);
				EnsureCapacity(prohibitions);
				EnsureCapacity(observations);
				EnsureCapacity(customsForms);
				EnsureCapacity(expressMail);
				EnsureCapacity(areasServed);
				restrictions.s(responseIndex, GetStringIndexedFrom("/IntlRateV2Response/Package[%i]/Restrictions", responseIndex, base.Response));
				prohibitions.s(responseIndex, GetStringIndexedFrom("/IntlRateV2Response/Package[%i]/Prohibitions", responseIndex, base.Response));
				observations.s(responseIndex, GetStringIndexedFrom("/IntlRateV2Response/Package[%i]/Observations", responseIndex, base.Response));
				customsForms.s(responseIndex, GetStringIndexedFrom("/IntlRateV2Response/Package[%i]/CustomsForms", responseIndex, base.Response));
				expressMail.s(responseIndex, GetStringIndexedFrom("/IntlRateV2Response/Package[%i]/ExpressMail", responseIndex, base.Response));
				areasServed.s(responseIndex, GetStringIndexedFrom("/IntlRateV2Response/Package[%i]/AreasServed", responseIndex, base.Response));
				int serviceNumber = 0;
				TextBuffer path = new TextBuffer();
				path.V("/IntlRateV2Response/Package[");
				path.l(responseIndex + 1);
				path.k("]/Service[");
				path.l(serviceNumber + 1);
				path.k("]");
				SettingsHolder group = new SettingsHolder();
				ItemList postages = group.GetSettings();
				TextBuffer valuePath = new TextBuffer();
				// Walks Service[1], Service[2] and so on until jK rejects the next path. Each
				// Service element becomes one AddOnInfo with postage, commitments, description,
				// limits and insurance text.
				while (base.Response.jK(path.k()))
				{
					AddOnInfo rate = new AddOnInfo();
					rate.Xn(GetFormattedValue("/IntlRateV2Response/Package[%i]/Service[%i]/Postage", responseIndex, serviceNumber, base.Response));
					rate.q(GetFormattedValue("/IntlRateV2Response/Package[%i]/Service[%i]/SvcCommitments", responseIndex, serviceNumber, base.Response));
					rate.Xy(GetFormattedValue("/IntlRateV2Response/Package[%i]/Service[%i]/SvcDescription", responseIndex, serviceNumber, base.Response));
					rate.XV(GetFormattedValue("/IntlRateV2Response/Package[%i]/Service[%i]/MaxDimensions", responseIndex, serviceNumber, base.Response));
					rate.Xh(GetFormattedValue("/IntlRateV2Response/Package[%i]/Service[%i]/MaxWeight", responseIndex, serviceNumber, base.Response));
					rate.XT(GetFormattedValue("/IntlRateV2Response/Package[%i]/Service[%i]/MailType", responseIndex, serviceNumber, base.Response));
					rate.Xs(GetFormattedValue("/IntlRateV2Response/Package[%i]/Service[%i]/Insurance", responseIndex, serviceNumber, base.Response));
					rate.XC(GetFormattedValue("/IntlRateV2Response/Package[%i]/Service[%i]/InsComment", responseIndex, serviceNumber, base.Response));
					rate.XF(GetFormattedValue("/IntlRateV2Response/Package[%i]/Service[%i]/ParcelIndemnityCoverage", responseIndex, serviceNumber, base.Response));
					valuePath.V(path.k());
					valuePath.k("/CommercialPostage");
					// CommercialPostage works like CommercialRate in the domestic parse. It falls
					// back to "0.00" when absent or when R of its value is not above 0.
					skip = !base.Response.jK(valuePath.k());
					if (!skip)
					{
						string commercialPostage = GetStringValue(valuePath.k(), base.Response);
						rate.Xz(((IConfigurable)this).R(commercialPostage) > 0 ? commercialPostage : "0.00");
					}
					else
					{
						rate.Xz("0.00");
					}
					try
					{
						valuePath.V(path.k());
						base.Response.jt(valuePath.k());
						string attribute = base.Response.B(0);
						skip = !(attribute == null);
						if (!skip)
						{
							rate.Xq(0);
						}
						// An ID attribute is mapped through MapIntlServiceId. Anything else, or an
						// exception, leaves service type 0.
						skip = !(this.y(attribute, "ID") == 0);
						if (!skip)
						{
							rate.Xq(this.MapIntlServiceId(((IConfigurable)this).a(base.Response.o(0))));
						}
						else
						{
							rate.Xq(0);
						}
					}
					catch (Exception)
					{
						rate.Xq(0);
					}
					postages.Add((object)rate);
					serviceNumber++;
					path.V("/IntlRateV2Response/Package[");
					path.l(responseIndex + 1);
					path.k("]/Service[");
					path.l(serviceNumber + 1);
					path.k("]");
				}
				ServiceGroups.Add((object)group);
				responseIndex++;
			}
			packageIndex = 0;
		}

		/// <summary>
		/// Prices only Packages entry 0, whatever multipleRates says, and refills only
		/// ServiceGroups entry 0. Service type 0 switches to the all-rates request form
		/// (PostageRatesRequest). In that form MailClass is "International" or "Domestic" from
		/// destination's country, and Pricing, AutomationRate, SortType, EntryFacility and Value
		/// are left out.
		/// </summary>
		private void SendEndiciaRates()
		{
			packageIndex = 0;
			int serviceType = this.GetServiceType();
			bool isMachinable = GetMatches();
			int services = specialServices.C(0);
			TextBuffer mailClass = new TextBuffer();
			bool allRates = false;
			bool flag = !(serviceType == 0);
			if (!flag)
			{
				// The class is "International" when R of destination.P() is above 0 and S does not
				// give 0 against "US". This is the same test as the single-mode check in
				// SubmitRateRequest.
				mailClass.V(!(((IConfigurable)this).R(destination.P()) <= 0 || S(destination.P(), "US") == 0) ? "International" : "Domestic");
				allRates = true;
			}
			XmlWriter writer = new XmlWriter();
			// The writer's P receives EscapeEndiciaXml, which Reset sets to true.
			writer.P(EscapeEndiciaXml);
			Package pkg = (Package)Packages.C(0);
			TextBuffer weight = new TextBuffer();
			GetBillableOunces(pkg, weight);
			writer.V(allRates ? "<PostageRatesRequest>\r\n" : "<PostageRateRequest>\r\n");
			// RequesterID comes from Connection.d() when R of it is not 0, and otherwise from
			// RequesterId.
			flag = ((IConfigurable)this).R(Connection.d()) == 0;
			if (!flag)
			{
				writer.i("RequesterID", Connection.d());
			}
			else
			{
				writer.i("RequesterID", RequesterId.k());
			}
			writer.k("<CertifiedIntermediary>\r\n");
			writer.i("AccountID", Connection.C());
			writer.i("PassPhrase", Connection.h());
			writer.k("</CertifiedIntermediary>\r\n");
			writer.i("MailClass", allRates ? mailClass.k() : this.GetServiceClassName(serviceType));
			flag = allRates;
			if (!flag)
			{
				writer.i("Pricing", rateType.k());
			}
			writer.i("WeightOz", weight.k());
			this.WriteMailpieceShape(writer, pkg);
			TextBuffer length = new TextBuffer();
			TextBuffer width = new TextBuffer();
			TextBuffer height = new TextBuffer();
			length.V(pkg.YI());
			width.V(pkg.FJ());
			height.V(pkg.Yg());
			flag = length.Q() <= 0 && width.Q() <= 0 && !(height.Q() > 0);
			if (!flag)
			{
				writer.k("<MailpieceDimensions>\r\n");
				writer.l("Length", length);
				writer.l("Width", width);
				writer.l("Height", height);
				writer.k("</MailpieceDimensions>\r\n");
			}
			flag = allRates;
			if (!flag) writer.i("AutomationRate", automationRate ? "TRUE" : "FALSE");
			writer.i("Machinable", isMachinable ? "TRUE" : "FALSE");
			flag = allRates;
			if (!flag)
			{
				// For service types 81 and 79, SortType and EntryFacility go through e with the
				// flag true. All other types use i.
				flag = serviceType != 81 && !(serviceType == 79);
				if (!flag)
				{
					writer.e("SortType", GetSortTypeName(sortType), true);
					writer.e("EntryFacility", GetEntryFacilityName(entryFacility), true);
				}
				else
				{
					writer.i("SortType", GetSortTypeName(sortType));
					writer.i("EntryFacility", GetEntryFacilityName(entryFacility));
				}
			}
			// Each service attribute comes from a specialServices bit, and most are written
			// explicitly as ON or OFF. Bit 1 sets CertifiedMail, bit 1024 DeliveryConfirmation,
			// bit 128 ElectronicReturnReceipt and bit 32 ReturnReceipt.
			writer.k("<Services");
			flag = (services & 1) == 0;
			if (!flag)
			{
				writer.k(" CertifiedMail=\"ON\"");
			}
			else
			{
				writer.k(" CertifiedMail=\"OFF\"");
			}
			// COD is ON when bit 2 is set, or when R of the package's pkg.w() value is above 0,
			// even if bit 2 is clear.
			flag = (services & 2) == 0 && !(((IConfigurable)this).R(pkg.w()) > 0);
			if (!flag)
			{
				writer.k(" COD=\"ON\"");
			}
			else
			{
				writer.k(" COD=\"OFF\"");
			}
			// When EndiciaInsuredMail is set, R of pkg.YX() is above 0 and EndiciaInsuranceType is
			// still 0, the type is changed to 2. The change is stored in the inherited field, so
			// it carries over to later calls.
			flag = !(EndiciaInsuredMail && ((IConfigurable)this).R(pkg.YX()) > 0) || EndiciaInsuranceType != 0;
			if (!flag) EndiciaInsuranceType = 2;
			// Bit 4 forces InsuredMail="UspsOnline". Otherwise the attribute value is
			// GetPostageProviderName of EndiciaInsuranceType.
			flag = (services & 4) == 0;
			if (!flag)
			{
				writer.k(" InsuredMail=\"UspsOnline\"");
			}
			else
			{
				writer.k(" InsuredMail=\"");
				writer.k(GetPostageProviderName(EndiciaInsuranceType));
				writer.k("\"");
			}
			flag = (services & 1024) == 0;
			if (!flag)
			{
				writer.k(" DeliveryConfirmation=\"ON\"");
			}
			else
			{
				writer.k(" DeliveryConfirmation=\"OFF\"");
			}
			flag = (services & 128) == 0;
			if (!flag)
			{
				writer.k(" ElectronicReturnReceipt=\"ON\"");
			}
			else
			{
				writer.k(" ElectronicReturnReceipt=\"OFF\"");
			}
			// Bits 8 and 8192 control the restricted-delivery pair. With either bit set, FO() of 1
			// or bit 8192 gives AdultSignatureRestrictedDelivery ON, and anything else gives
			// RestrictedDelivery ON. With neither bit set, both are OFF.
			flag = (services & 8) == 0 && (services & 8192) == 0;
			if (!flag)
			{
				flag = pkg.FO() != 1 && (services & 8192) == 0;
				if (!flag)
				{
					writer.k(" AdultSignatureRestrictedDelivery=\"ON\"");
				}
				else
				{
					writer.k(" RestrictedDelivery=\"ON\"");
				}
			}
			else
			{
				writer.k(" RestrictedDelivery=\"OFF\"");
				writer.k(" AdultSignatureRestrictedDelivery=\"OFF\"");
			}
			flag = (services & 32) == 0;
			if (!flag)
			{
				writer.k(" ReturnReceipt=\"ON\"");
			}
			else
			{
				writer.k(" ReturnReceipt=\"OFF\"");
			}
			// SignatureConfirmation is ON when bit 2048 is set, or when FO() is anything other
			// than 0, 1 or 4. For example, FO() 2 turns it ON with bit 2048 clear.
			flag = (services & 2048) == 0 && (!(pkg.FO() != 1 && pkg.FO() != 0) || pkg.FO() == 4);
			if (!flag)
			{
				writer.k(" SignatureConfirmation=\"ON\"");
			}
			else
			{
				writer.k(" SignatureConfirmation=\"OFF\"");
			}
			// AdultSignature is ON when FO() is 1 or bit 4096 is set.
			flag = pkg.FO() != 1 && (services & 4096) == 0;
			if (!flag)
			{
				writer.k(" AdultSignature=\"ON\"");
			}
			else
			{
				writer.k(" AdultSignature=\"OFF\"");
			}
			// AMDelivery is written only when bit 16384 is set. No OFF form is ever emitted.
			flag = (services & 16384) == 0;
			if (!flag)
			{
				writer.k(" AMDelivery=\"ON\"");
			}
			writer.k("/>\r\n");
			flag = allRates;
			if (!flag)
			{
				writer.i("Value", contentValues.o(0));
			}
			writer.i("CODAmount", pkg.w());
			writer.i("InsuredValue", pkg.YX());
			writer.i("FromPostalCode", origin.y());
			writer.i("ToPostalCode", destination.y());
			writer.i("ToCountryCode", destination.P());
			writer.k(allRates ? "</PostageRatesRequest>\r\n" : "</PostageRateRequest>\r\n");
			flag = !allRates;
			// The all-rates and single-rate forms differ in form field name and operation, but
			// both use /Status and /ErrorMessage for the reply status.
			if (!flag)
			{
				PostFormRequest("postageRatesRequestXML", writer.k(), "CalculatePostageRatesXML", false, "/Status", "/ErrorMessage");
			}
			else
			{
				PostFormRequest("postageRateRequestXML", writer.k(), "CalculatePostageRateXML", false, "/Status", "/ErrorMessage");
			}
			// This depends on ServiceGroups already holding entry 0, either seeded by Reset or
			// left by an earlier parse. That group is cleared and refilled in place.
			ItemList postages = ((SettingsHolder)ServiceGroups.C(packageIndex)).GetSettings();
			postages.Clear();
			flag = !allRates;
			if (!flag)
			{
				string root = "/PostageRatesResponse";
				flag = !base.Response.jK(root);
				if (!flag)
				{
					base.Response.jt(root);
					// Only children named PostagePrice that contain a Postage element become
					// rates. zones entry 0 is overwritten for each one, so the last rate's zone
					// remains.
					int childCount = base.Response.wc();
					for (int child = 0; child < childCount; child++)
					{
						TextBuffer path = new TextBuffer();
						TextBuffer name = new TextBuffer();
						path.V(root);
						path.k("/[");
						path.l(child + 1);
						path.k("]");
						base.Response.jt(path.k());
						name.V(base.Response.wv());
						flag = !name.o("PostagePrice");
						if (!flag)
						{
							path.k("/Postage");
							flag = !base.Response.jK(path.k());
							if (!flag)
							{
								AddOnInfo rate = new AddOnInfo();
								zones.s(0, this.GetValueOrDefault(path.k(), "/Zone"));
								rate.Xy(this.GetValueOrDefault(path.k(), "/MailService"));
								rate.Xq(ParseMailService(this.GetValueOrDefault(path.k(), "/MailService")));
								base.Response.jt(path.k());
								rate.Xn(base.Response.U("TotalAmount"));
								postages.Add((object)rate);
							}
						}
					}
				}
			}
			else
			{
				// The single-rate reply yields exactly one AddOnInfo. Its service type is parsed
				// from the MailService text, and its amount comes from Rate.
				AddOnInfo singleRate = new AddOnInfo();
				zones.s(0, this.GetValueOrDefault("/PostageRateResponse", "/Zone"));
				singleRate.Xy(GetValue("/PostageRateResponse/Postage/MailService"));
				singleRate.Xq(ParseMailService(GetValue("/PostageRateResponse/Postage/MailService")));
				singleRate.Xn(GetValue("/PostageRateResponse/Postage/Rate"));
				postages.Add((object)singleRate);
			}
		}

		/// <summary>
		/// Sends one GetRates SOAP call per Packages entry, in either mode, and parses each reply
		/// straight away. Zips and country come from origin and destination, not from the
		/// per-package lists.
		/// </summary>
		private void SendStampsRates()
		{
			XmlWriter writer = new XmlWriter();
			TextBuffer weight = new TextBuffer();
			TextBuffer serviceCode = new TextBuffer();
			RestrictionLists.Clear();
			ServiceGroups.Clear();
			ResetList(restrictions);
			ResetList(zones);
			ResetList(prohibitions);
			ResetList(observations);
			// The service code is read once, from the package at packageIndex before the loop
			// resets it to 0, and is reused for every package.
			serviceCode.V(GetServiceCode(this.GetServiceType()));
			packageIndex = 0;
			while (packageIndex < Packages.r())
			{
				Package pkg = (Package)Packages.C(packageIndex);
				writer.l();
				writer.R("Rate");
				GetBillableWeight(pkg, weight);
				writer.e("FromZIPCode", origin.s(), false);
				// Uses the same single-mode domestic test as SubmitRateRequest. A domestic package
				// sends ToZIPCode, and any other sends ToCountry.
				bool domestic = ((IConfigurable)this).R(destination.P()) <= 0 || S(destination.P(), "US") == 0;
				if (!domestic)
				{
					writer.e("ToCountry", GetToCountry(), false);
				}
				else
				{
					writer.e("ToZIPCode", destination.s(), false);
				}
				WriteShipmentDetails(writer, shipDate, pkg, serviceCode, weight, GetMatches(), "");
				writer.C("Rate");
				SendSoapRequest("GetRates", writer.k(), writer.Q());
				// Parsing must follow each send, because base.Response holds only the latest
				// reply. A reply without a Rates element adds no group for its package, so later
				// groups shift down one position.
				ParseStampsRates();
				packageIndex++;
			}
			packageIndex = 0;
		}

		/// <summary>
		/// Turns every child of the Rates element into an AddOnInfo, then appends one group and one
		/// restriction list for the current package. Zone, restrictions, prohibitions,
		/// observations, dimensions, mailpiece and weight are overwritten for each rate, so the
		/// last rate's values remain on the package.
		/// </summary>
		private void ParseStampsRates()
		{
			string root = "/Envelope/Body/GetRatesResponse/Rates";
			bool skip = !base.Response.jK(root);
			if (!skip)
			{
				SettingsHolder group = new SettingsHolder();
				ItemList postages = group.GetSettings();
				Package pkg = (Package)Packages.C(packageIndex);
				TextBuffer addOnPath = new TextBuffer();
				TextBuffer ratePath = new TextBuffer();
				base.Response.jt(root);
				int rateCount = base.Response.wc();
				AccountHolder restrictionList = new AccountHolder();
				EnsureCapacity(zones);
				EnsureCapacity(restrictions);
				EnsureCapacity(prohibitions);
				EnsureCapacity(observations);
				for (int rateIndex = 0; rateIndex < rateCount; rateIndex++)
				{
					AddOnInfo rate = new AddOnInfo();
					TextBuffer weight = new TextBuffer();
					ratePath.V(root);
					ratePath.k("/[");
					ratePath.l(rateIndex + 1);
					ratePath.k("]");
					base.Response.jt(ratePath.k());
					// The rate's service type comes from ParseServiceCode, and its display name is
					// then derived from that type with GetServiceName, so the two stay consistent.
					rate.Xq(ParseServiceCode(this.GetValueOrDefault(ratePath.k(), "/ServiceType")));
					rate.Xy(GetServiceName(rate.iW()));
					rate.XT(this.GetValueOrDefault(ratePath.k(), "/PackageType"));
					rate.Xu(this.GetValueOrDefault(ratePath.k(), "/DeliverDate"));
					rate.Xm(this.GetValueOrDefault(ratePath.k(), "/Zone"));
					rate.XV(this.GetValueOrDefault(ratePath.k(), "/MaxDimensions"));
					rate.Xh(this.GetValueOrDefault(ratePath.k(), "/MaxWeighting"));
					rate.XW(this.GetValueOrDefault(ratePath.k(), "/ShipDate"));
					rate.XX(this.GetValueOrDefault(ratePath.k(), "/DeliverDays"));
					rate.Xn(this.GetValueOrDefault(ratePath.k(), "/Amount"));
					restrictionList.GetAccount().d(this.GetValueOrDefault(ratePath.k(), "/Restrictions"));
					zones.s(packageIndex, rate.ig());
					restrictions.s(packageIndex, this.GetValueOrDefault(ratePath.k(), "/Restrictions"));
					prohibitions.s(packageIndex, this.GetValueOrDefault(ratePath.k(), "/Prohibitions"));
					observations.s(packageIndex, this.GetValueOrDefault(ratePath.k(), "/Observations"));
					pkg.ad(((IConfigurable)this).a(this.GetValueOrDefault(ratePath.k(), "/Length")));
					pkg.WW(((IConfigurable)this).a(this.GetValueOrDefault(ratePath.k(), "/Width")));
					pkg.ak(((IConfigurable)this).a(this.GetValueOrDefault(ratePath.k(), "/Height")));
					this.ParseMailpieceName(this.GetValueOrDefault(ratePath.k(), "/PackageType"), pkg);
					weight.l(((IConfigurable)this).a(this.GetValueOrDefault(ratePath.k(), "/WeightLb")));
					weight.k(" lbs");
					weight.l(((IConfigurable)this).a(this.GetValueOrDefault(ratePath.k(), "/WeightOz")));
					weight.k(" oz");
					pkg.Wk(weight.k());
					addOnPath.V(ratePath.k());
					addOnPath.k("/AddOns");
					// When the rate has an AddOns element, each child is read in turn with
					// ReadAddOn into the same rate.
					skip = !base.Response.jK(addOnPath.k());
					if (!skip)
					{
						base.Response.jt(addOnPath.k());
						int addOnCount = base.Response.wc();
						for (int addOnIndex = 0; addOnIndex < addOnCount; addOnIndex++)
						{
							addOnPath.V(ratePath.k());
							addOnPath.k("/AddOns");
							addOnPath.k("/[");
							addOnPath.l(addOnIndex + 1);
							addOnPath.k("]");
							base.Response.jt(addOnPath.k());
							this.ReadAddOn(addOnPath, rate);
						}
					}
					postages.Add((object)rate);
				}
				RestrictionLists.Add((object)restrictionList);
				ServiceGroups.Add((object)group);
			}
		}

		/// <summary>
		/// Only the default provider supports this: provider 1 or 2 throws 528. The request form
		/// depends on the service type. Type 72 uses PriorityMail, 70 uses ExpressMailCommitment,
		/// and every other type uses StandardB. The reply's zips replace origin's and
		/// destination's, and the result lands in commitment.
		/// </summary>
		public void ProcessServiceRequest()
		{
			bool skip = !(PostageProvider == 1);
			if (!skip)
			{
				throw new EngineException(528, "Endicia does not support this functionality.");
			}
			skip = !(PostageProvider == 2);
			if (!skip)
			{
				throw new EngineException(528, "Stamps.com does not support this functionality.");
			}
			XmlWriter writer = new XmlWriter();
			string requestName = "";
			skip = !(this.GetServiceType() == 72);
			if (!skip)
			{
				requestName = "PriorityMailRequest";
			}
			else
			{
				skip = !(this.GetServiceType() == 70);
				if (!skip)
				{
					requestName = "ExpressMailCommitmentRequest";
				}
				else
				{
					requestName = "StandardBRequest";
				}
			}
			writer.k("<");
			writer.k(requestName);
			writer.k(" USERID=\"");
			writer.k(Connection.d());
			writer.k("\" PASSWORD=\"");
			writer.k(Connection.h());
			writer.k("\">");
			// Type 70 spells the zip elements OriginZIP and DestinationZIP and adds an empty Date
			// element. The other forms use OriginZip and DestinationZip.
			skip = !(this.GetServiceType() == 70);
			if (!skip)
			{
				writer.i("OriginZIP", origin.s());
				writer.i("DestinationZIP", destination.s());
				writer.k("<Date></Date>");
			}
			else
			{
				writer.i("OriginZip", origin.s());
				writer.i("DestinationZip", destination.s());
			}
			writer.C(requestName);
			skip = !(this.GetServiceType() == 72);
			if (!skip)
			{
				SendApiRequest(writer.k(), "PriorityMail");
			}
			else
			{
				skip = !(this.GetServiceType() == 70);
				if (!skip)
				{
					SendApiRequest(writer.k(), "ExpressMailCommitment");
				}
				else
				{
					SendApiRequest(writer.k(), "StandardB");
				}
			}
			// The reply is read with the same spelling the request used. Type 70 takes commitment
			// from CommitmentSequence and then calls J(2, 3) on it. Other types take it from Days.
			skip = !(this.GetServiceType() == 70);
			if (!skip)
			{
				origin.Kr(this.GetValueOrDefault("", "/OriginZIP"));
				destination.Kr(this.GetValueOrDefault("", "/DestinationZIP"));
				commitment.V(this.GetValueOrDefault("", "/Commitment/CommitmentSequence"));
				commitment.J(2, 3);
			}
			else
			{
				origin.Kr(this.GetValueOrDefault("", "/OriginZip"));
				destination.Kr(this.GetValueOrDefault("", "/DestinationZip"));
				commitment.V(this.GetValueOrDefault("", "/Days"));
			}
		}

		/// <summary>
		/// Restores single-package mode with one package slot: "True" machinable, service type 0,
		/// an empty special-services mask, a "US" recipient country in entry 0, and one empty
		/// service group. Packages and RestrictionLists are cleared.
		/// </summary>
		public override void Reset()
		{
			ResetList(areasServed);
			automationRate = false;
			useDimensionalWeight = false;
			multipleRates = false;
			ResetList(customsForms);
			commitment.l();
			shipDate.l();
			ResetList(expressMail);
			packageIndex = 0;
			machinable.h();
			machinable.d("True");
			ResetList(observations);
			Packages.Clear();
			ServiceGroups.Clear();
			ResetList(zones);
			ResetList(prohibitions);
			specialServices.h();
			specialServices.w(0);
			destination.Lk();
			serviceTypes.h();
			serviceTypes.w(0);
			ResetList(restrictions);
			origin.Lk();
			sortType = 0;
			serviceIndex = 0;
			ResetList(contentValues);
			ResetList(senderZips);
			ResetList(recipientZips);
			ResetList(recipientCountries);
			recipientCountries.s(0, "US");
			ResetList(intlOriginZips);
			ResetList(intlDestinationPostalCodes);
			ResetList(intlAcceptanceDateTimes);
			SettingsHolder group = new SettingsHolder();
			ServiceGroups.Add((object)group);
			RestrictionLists.Clear();
			// EscapeEndiciaXml is assigned after base.Reset(), so it is true once Reset returns.
			base.Reset();
			EscapeEndiciaXml = true;
		}

		/// <summary>
		/// Provider 1 gets mixed-case class names, such as "Priority". Other providers get
		/// upper-case RateV4 names, and some types return an empty string for one provider or the
		/// other. Type 74 and unknown types give an empty string.
		/// </summary>
		private string GetServiceClassName(int serviceType)
		{
			bool skip;
			switch (serviceType)
			{
			case 70:
				skip = !(PostageProvider == 1);
				if (!skip)
				{
					return "Express";
				}
				// For type 70 the checks run in order. HasCodFlag with HasHazardousFlag comes
				// first, then HasExpressFlag with HasHazardousFlag, then HasHazardousFlag alone,
				// then each flag alone. For example, HasCodFlag and HasExpressFlag both true
				// without hazardous gives "EXPRESS SH".
				skip = !HasCodFlag() || !HasHazardousFlag();
				if (!skip)
				{
					return "EXPRESS SH COMMERCIAL";
				}
				skip = !base.HasExpressFlag() || !HasHazardousFlag();
				if (!skip)
				{
					return "EXPRESS HFP COMMERCIAL";
				}
				skip = !HasHazardousFlag();
				if (!skip)
				{
					return "EXPRESS COMMERCIAL";
				}
				skip = !HasCodFlag();
				if (!skip)
				{
					return "EXPRESS SH";
				}
				skip = !base.HasExpressFlag();
				if (!skip)
				{
					return "EXPRESS HFP";
				}
				return "EXPRESS";
			case 72:
				skip = !(PostageProvider == 1);
				if (!skip)
				{
					return "Priority";
				}
				skip = !HasHazardousFlag();
				if (!skip)
				{
					return base.HasExpressFlag() ? "PRIORITY HFP COMMERCIAL" : "PRIORITY COMMERCIAL";
				}
				return "PRIORITY";
			case 71:
				skip = !(PostageProvider == 1);
				if (!skip)
				{
					return "First";
				}
				skip = !HasHazardousFlag();
				if (!skip)
				{
					return base.HasExpressFlag() ? "FIRST CLASS HFP COMMERCIAL" : "FIRST CLASS COMMERCIAL";
				}
				return "FIRST CLASS";
			case 73:
				// Provider 1 gets "ParcelPost". Other providers get "STANDARD POST" or "PARCEL",
				// depending on UseStandardPost.
				return (PostageProvider == 1 ? "ParcelPost" : (UseStandardPost ? "STANDARD POST" : "PARCEL"));
			case 75:
				return (PostageProvider == 1 ? "MediaMail" : "MEDIA");
			case 76:
				return (PostageProvider == 1 ? "LibraryMail" : "LIBRARY");
			case 0:
				return (PostageProvider == 1 ? "" : "ALL");
			case 77:
				return (PostageProvider == 1 ? "" : "ONLINE");
			case 79:
				return (PostageProvider == 1 ? "ParcelSelect" : "");
			case 80:
				return (PostageProvider == 1 ? "CriticalMail" : "");
			case 81:
				return (PostageProvider == 1 ? "StandardMail" : "");
			case 82:
				return (PostageProvider == 1 ? "ExpressMailInternational" : "");
			case 84:
				return (PostageProvider == 1 ? "PriorityMailInternational" : "");
			case 83:
				return (PostageProvider == 1 ? "FirstClassMailInternational" : "");
			case 78:
				return (PostageProvider == 1 ? "GXG" : "");
			case 74:
				break;
			}
			return "";
		}

		/// <summary>
		/// Maps a reply's service description to a service type. Domestic names are tested with o
		/// and international ones with h. The first test that passes decides, so the order of
		/// checks matters, and text that passes none gives 0.
		/// </summary>
		private int ParseMailService(string mailService)
		{
			TextBuffer text = new TextBuffer();
			text.V(mailService);
			bool skip = !text.o("Priority Mail");
			if (!skip)
			{
				return 72;
			}
			else
			{
				skip = !text.o("First-Class Mail");
				if (!skip)
				{
					return 71;
				}
				else
				{
					skip = !text.o("Parcel Post");
					if (!skip)
					{
						return 73;
					}
					else
					{
						skip = !text.o("Media Mail");
						if (!skip)
						{
							return 75;
						}
						else
						{
							skip = !text.o("Library Mail");
							if (!skip)
							{
								return 76;
							}
							else
							{
								skip = !text.o("Express Mail") && !text.o("Priority Mail Express");
								if (!skip)
								{
									return 70;
								}
								else
								{
									skip = !text.h("Express Mail International") && !text.h("Priority Mail Express International");
									if (!skip)
									{
										return 82;
									}
									else
									{
										skip = !text.h("Priority Mail International");
										if (!skip)
										{
											return 84;
										}
										else
										{
											skip = !text.h("First Class Mail International") && !text.h("First Class Package International");
											if (!skip)
											{
												return 83;
											}
											else
											{
												return 0;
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

		/// <summary>
		/// Turns a RateV4 CLASSID into one of the service types 70, 71, 72, 73, 75 or 76. Ids not
		/// listed, such as 5 or 60, give 0.
		/// </summary>
		private int MapClassIdToServiceType(int classId)
		{
			switch (classId)
			{
			case 0:
				return 71;
			case 1:
				return 72;
			case 2:
				return 70;
			case 3:
				return 70;
			case 4:
				return 73;
			case 6:
				return 75;
			case 7:
				return 76;
			case 12:
				return 71;
			case 13:
				return 70;
			case 16:
				return 72;
			case 17:
				return 72;
			case 18:
				return 72;
			case 19:
				return 71;
			case 22:
				return 72;
			case 23:
				return 70;
			case 25:
				return 70;
			case 27:
				return 70;
			case 28:
				return 72;
			case 29:
				return 72;
			case 30:
				return 72;
			case 31:
				return 72;
			case 32:
				return 72;
			case 33:
				return 72;
			case 34:
				return 72;
			case 35:
				return 72;
			case 36:
				return 72;
			case 37:
				return 72;
			case 38:
				return 72;
			case 39:
				return 72;
			case 40:
				return 72;
			case 41:
				return 72;
			case 42:
				return 72;
			case 43:
				return 72;
			case 44:
				return 72;
			case 45:
				return 72;
			case 46:
				return 72;
			case 47:
				return 72;
			case 48:
				return 72;
			case 49:
				return 72;
			case 50:
				return 72;
			case 53:
				return 71;
			case 55:
				return 70;
			case 56:
				return 70;
			case 57:
				return 70;
			case 58:
				return 72;
			case 59:
				return 72;
			case 61:
				return 71;
			case 62:
				return 70;
			case 63:
				return 70;
			case 64:
				return 70;
			}
			return 0;
		}

		/// <summary>
		/// Turns an IntlRateV2 service ID into 78, 82, 83 or 84. Ids not listed, such as 3, give 0.
		/// </summary>
		private int MapIntlServiceId(int serviceId)
		{
			switch (serviceId)
			{
			case 1:
				return 82;
			case 2:
				return 84;
			case 4:
				return 78;
			case 5:
				return 78;
			case 6:
				return 78;
			case 7:
				return 78;
			case 8:
				return 84;
			case 9:
				return 84;
			case 10:
				return 82;
			case 11:
				return 84;
			case 12:
				return 78;
			case 13:
				return 83;
			case 14:
				return 83;
			case 15:
				return 83;
			case 16:
				return 84;
			case 17:
				return 82;
			case 18:
				return 84;
			case 19:
				return 84;
			case 20:
				return 84;
			case 21:
				return 83;
			case 22:
				return 84;
			case 23:
				return 84;
			case 24:
				return 84;
			case 25:
				return 84;
			case 26:
				return 82;
			case 27:
				return 82;
			}
			return 0;
		}

		/// <summary>
		/// Used both to build the Container element and, tried for each code from 0 to 46, to
		/// recognise one in a reply. Codes 0, the listed empty cases and any unknown code all give
		/// an empty string.
		/// </summary>
		private string GetContainerName(int container)
		{
			switch (container)
			{
			case 0:
				return "";
			case 31:
				return "VARIABLE";
			case 4:
				return "FLAT RATE ENVELOPE";
			case 5:
				return "LEGAL FLAT RATE ENVELOPE";
			case 6:
				return "PADDED FLAT RATE ENVELOPE";
			case 7:
				return "GIFT CARD FLAT RATE ENVELOPE";
			case 10:
				return "SM FLAT RATE ENVELOPE";
			case 8:
				return "WINDOW FLAT RATE ENVELOPE";
			case 18:
				return "FLAT RATE BOX";
			case 19:
				return "SM FLAT RATE BOX";
			case 20:
				return "MD FLAT RATE BOX";
			case 21:
				return "LG FLAT RATE BOX";
			case 24:
				return "REGIONALRATEBOXA";
			case 25:
				return "REGIONALRATEBOXB";
			case 45:
				return "REGIONALRATEBOXC";
			case 26:
				return "RECTANGULAR";
			case 27:
				return "NONRECTANGULAR";
			case 1:
				break;
			case 2:
				break;
			case 3:
				break;
			case 9:
				break;
			case 11:
				break;
			case 12:
				break;
			case 13:
				break;
			case 14:
				break;
			case 15:
				break;
			case 16:
				break;
			case 17:
				break;
			case 22:
				break;
			case 23:
				break;
			default:
				break;
			}
			return "";
		}

		/// <summary>
		/// A size code of "REGULAR" gives an empty Container. Any other size gives "RECTANGULAR"
		/// for container 26 and "NONRECTANGULAR" for all others.
		/// </summary>
		private string GetIntlContainer(int container, int size)
		{
			if (S(GetSizeCode(size), "REGULAR") == 0)
				return "";
			else
				return container == 26 ? "RECTANGULAR" : "NONRECTANGULAR";
		}

		/// <summary>
		/// The reverse of ParseFirstClassMailType for codes 2, 31 and 3. Every other container
		/// gives an empty string.
		/// </summary>
		private string GetFirstClassMailType(int container)
		{
			switch (container)
			{
			case 2:
				return "LETTER";
			case 31:
				return "PARCEL";
			case 3:
				return "FLAT";
			}
			return "";
		}

		private int ParseFirstClassMailType(string mailType)
		{
			bool skip = !(S(mailType, "LETTER") == 0);
			if (!skip)
			{
				return 2;
			}
			else
			{
				skip = !(S(mailType, "PARCEL") == 0);
				if (!skip)
				{
					return 31;
				}
				else
				{
					skip = !(S(mailType, "FLAT") == 0);
					if (!skip)
					{
						return 3;
					}
					else
					{
						return 0;
					}
				}
			}
		}

		/// <summary>
		/// Flat-rate box codes 18 to 21 share "FlatRate". Code 2 and any code not listed fall back
		/// to "All".
		/// </summary>
		private string GetIntlMailType(int container)
		{
			switch (container)
			{
			case 31:
				return "Package";
			case 1:
				return "Postcards or aerogrammes";
			case 3:
				return "LargeEnvelope";
			case 4:
				return "Envelope";
			case 18:
			case 19:
			case 20:
			case 21:
				return "FlatRate";
			case 2:
				break;
			}
			return "All";
		}

		private string GetSortTypeName(int value)
		{
			switch (value)
			{
			case 1:
				return "BMC";
			case 2:
				return "FiveDigit";
			case 3:
				return "MixedBMC";
			case 4:
				return "Nonpresorted";
			case 5:
				return "Presorted";
			case 6:
				return "SCF";
			case 7:
				return "SinglePiece";
			case 8:
				return "ThreeDigit";
			default:
				break;
			}
			return "";
		}

		private string GetEntryFacilityName(int value)
		{
			switch (value)
			{
			case 1:
				return "DBMC";
			case 2:
				return "DDU";
			case 3:
				return "DSCF";
			case 4:
				return "OBMC";
			case 5:
				return "Other";
			default:
				break;
			}
			return "";
		}

		/// <summary>
		/// Reads a field of one add-on from the rate at serviceIndex in the current package's
		/// group. An out-of-range index throws error 432. WriteAddOnField fills result.
		/// </summary>
		private void ReadServiceAddOn(TextBuffer result, string field, int addOnIndex)
		{
			ItemList postages = ((SettingsHolder)ServiceGroups.C(packageIndex)).GetSettings();
			AddOnInfo rate;
			bool valid = serviceIndex <= postages.r();
			if (!valid) throw new EngineException(432, "Invalid ServiceIndex (out of bounds).");
			rate = (AddOnInfo)postages.C(serviceIndex);
			valid = addOnIndex <= rate.lQ();
			if (!valid) throw new EngineException(432, "Invalid AddOnIndex (out of bounds).");
			WriteAddOnField(result, field, addOnIndex, rate);
		}

		/// <summary>
		/// Multiplies the three values SendDomesticRates sends as Length, Width and Height, divides
		/// by 194, rounds any fraction up to whole pounds, and returns ounces. For example,
		/// 12×12×12 = 1728, 1728/194 ≈ 8.91, which becomes 9 and returns 144. An exact 1×1×194
		/// gives 1 and returns 16.
		/// </summary>
		private int GetDimensionalWeight(Package pkg)
		{
			float pounds = (float)(this.ParseDouble(pkg.YI()) * this.ParseDouble(pkg.FJ()) * this.ParseDouble(pkg.Yg())) / 194f;
			int wholePounds = (int)pounds;
			if (pounds - wholePounds > 0f)
			{
				wholePounds++;
			}
			return wholePounds * 16;
		}

		/// <summary>
		/// result gets GetTotalOunces of the package weight. With useDimensionalWeight on, a larger
		/// dimensional value replaces it. For example, 80 stated ounces against 144 dimensional
		/// gives 144.
		/// </summary>
		private void GetBillableOunces(Package pkg, TextBuffer result)
		{
			result.l();
			int ounces = GetTotalOunces(pkg.FX());
			int dimensional;
			bool skip = !useDimensionalWeight;
			if (!skip)
			{
				dimensional = GetDimensionalWeight(pkg);
				skip = dimensional <= ounces;
				if (!skip)
				{
					ounces = dimensional;
				}
			}
			result.l(ounces);
		}

		/// <summary>
		/// Keeps the package's weight text unchanged unless useDimensionalWeight is on and its
		/// pounds × 16 + ounces is below the dimensional value. In that case result becomes that
		/// number of ounces. For example, "5 lbs 0 oz" is 80, which is below 144, so the result is
		/// 144.
		/// </summary>
		private void GetBillableWeight(Package pkg, TextBuffer result)
		{
			result.l();
			string weight = pkg.FX();
			result.V(weight);
			bool skip = !useDimensionalWeight;
			if (!skip)
			{
				TextBuffer part = new TextBuffer();
				GetWeightPoundsInto(weight, part);
				double total = ParseDouble(part.k());
				GetWeightOuncesInto(weight, part);
				total = total * 16 + ParseDouble(part.k());
				int dimensional = GetDimensionalWeight(pkg);
				skip = !(total < dimensional);
				if (!skip)
				{
					result.l();
					result.l(dimensional);
				}
			}
		}

		/// <summary>
		/// Dispatches named properties. Each branch returns the current value when request.r() is
		/// true, and otherwise stores a value taken from the request. Per-package properties use
		/// packageIndex, while the Package* properties use request.t() as the package position.
		/// Names not matched here go to base.GetRequestValue.
		/// </summary>
		protected internal override string GetRequestValue(FieldReader request)
		{
			bool flag = !request.C("CommercialRate");
			if (!flag)
			{
				flag = !request.r();
				if (!flag)
				{
					int rateIndex = request.t();
					ItemList postages = ((SettingsHolder)ServiceGroups.C(packageIndex)).GetSettings();
					AddOnInfo rate;
					// A rate index outside the current group gives "0.00" instead of an error.
					flag = rateIndex >= 0 && rateIndex < postages.r();
					if (!flag) return "0.00"; else rate = (AddOnInfo)postages.C(rateIndex);
					return rate.iT();
				}
			}
			else
			{
				flag = !request.C("RateType");
				if (!flag)
				{
					flag = !request.r();
					if (!flag)
					{
						return rateType.k();
					}
					rateType.V(request.d());
				}
				else
				{
					flag = !request.C("SortType");
					if (!flag)
					{
						flag = !request.r();
						if (!flag)
						{
							return "" + sortType;
						}
						sortType = request.e();
					}
					else
					{
						flag = !request.C("EntryFacility");
						if (!flag)
						{
							flag = !request.r();
							if (!flag)
							{
								return "" + entryFacility;
							}
							entryFacility = request.e();
						}
						else
						{
							flag = !request.C("RatesSpecialServices");
							if (!flag)
							{
								flag = !request.r();
								if (!flag)
								{
									return IConfigurable.P(specialServices.C(packageIndex));
								}
								else
								{
									// EnsureCapacity runs only on the store side here. The read
									// uses specialServices.C(packageIndex) directly.
									EnsureCapacity(specialServices);
									specialServices.d(packageIndex, request.e());
								}
							}
							else
							{
								flag = !request.C("ServiceClassId");
								if (!flag)
								{
									flag = !request.r();
									if (!flag)
									{
										ItemList classPostages = ((SettingsHolder)ServiceGroups.C(packageIndex)).GetSettings();
										return "" + ((AddOnInfo)classPostages.C(request.t())).P();
									}
								}
								else
								{
									flag = !request.C("DimensionalWeight");
									if (!flag)
									{
										flag = !request.r();
										if (!flag)
										{
											int weightIndex = request.t();
											flag = weightIndex >= 0 && weightIndex <= Packages.r();
											if (!flag) return ""; else
											{
												Package pkg = (Package)Packages.C(weightIndex);
												return GetDimensionalWeight(pkg) + "";
											}
										}
									}
									else
									{
										flag = !request.C("UseDimensionalWeight");
										if (!flag)
										{
											flag = !request.r();
											if (!flag)
											{
												return useDimensionalWeight ? "True" : "False";
											}
											useDimensionalWeight = request.h();
										}
										else
										{
											flag = !request.C("MultipleRates");
											if (!flag)
											{
												flag = !request.r();
												if (!flag)
												{
													return multipleRates ? "True" : "False";
												}
												multipleRates = request.h();
											}
											else
											{
												flag = !request.C("ServicePackageIndex");
												if (!flag)
												{
													flag = !request.r();
													if (!flag)
													{
														return "" + packageIndex;
													}
													packageIndex = request.e();
												}
												else
												{
													flag = !request.C("SenderZipCode");
													if (!flag)
													{
														// For the zip and country properties, EnsureCapacity
														// runs before both the read and the store. In
														// multi-package mode, even reading a position past
														// the end can grow the list first.
														EnsureCapacity(senderZips);
														flag = !request.r();
														if (!flag)
														{
															return senderZips.o(packageIndex);
														}
														senderZips.s(packageIndex, request.w());
													}
													else
													{
														flag = !request.C("RecipientZipCode");
														if (!flag)
														{
															EnsureCapacity(recipientZips);
															flag = !request.r();
															if (!flag)
															{
																return recipientZips.o(packageIndex);
															}
															recipientZips.s(packageIndex, request.w());
														}
														else
														{
															flag = !request.C("RecipientCountryCode");
															if (!flag)
															{
																EnsureCapacity(recipientCountries);
																flag = !request.r();
																if (!flag)
																{
																	return recipientCountries.o(packageIndex);
																}
																recipientCountries.s(packageIndex, request.w());
															}
															else
															{
																flag = !request.C("RestrictionsCount");
																if (!flag)
																{
																	flag = !request.r();
																	if (!flag)
																	{
																		// Returns "0" when no restriction list exists yet
																		// for packageIndex, for example before any reply has
																		// been parsed.
																		flag = packageIndex < RestrictionLists.r();
																		if (!flag) return "0"; else
																		{
																			AccountHolder restrictionList = (AccountHolder)RestrictionLists.C(packageIndex);
																			return "" + restrictionList.GetAccount().C();
																		}
																	}
																}
																else
																{
																	flag = !request.C("Restrictions");
																	if (!flag)
																	{
																		flag = !request.r();
																		if (!flag)
																		{
																			flag = packageIndex < RestrictionLists.r();
																			if (!flag) return "";
																			DelimitedParts list = ((AccountHolder)RestrictionLists.C(packageIndex)).GetAccount();
																			int restrictionIndex = request.t();
																			// A restriction index that is not below the list's
																			// C() gives an empty string.
																			flag = restrictionIndex < list.C();
																			if (!flag) return "";
																			return list.o(restrictionIndex);
																		}
																	}
																	else
																	{
																		flag = !request.C("IntlDestinationPostalCode");
																		if (!flag)
																		{
																			EnsureCapacity(intlDestinationPostalCodes);
																			flag = !request.r();
																			if (!flag)
																			{
																				return intlDestinationPostalCodes.o(packageIndex);
																			}
																			intlDestinationPostalCodes.s(packageIndex, request.w());
																		}
																		else
																		{
																			flag = !request.C("IntlAcceptanceDateTime");
																			if (!flag)
																			{
																				EnsureCapacity(intlAcceptanceDateTimes);
																				flag = !request.r();
																				if (!flag)
																				{
																					return intlAcceptanceDateTimes.o(packageIndex);
																				}
																				intlAcceptanceDateTimes.s(packageIndex, request.w());
																			}
																			else
																			{
																				flag = !request.C("IntlOriginZip");
																				if (!flag)
																				{
																					EnsureCapacity(intlOriginZips);
																					flag = !request.r();
																					if (!flag)
																					{
																						return intlOriginZips.o(packageIndex);
																					}
																					intlOriginZips.s(packageIndex, request.w());
																				}
																				else
																				{
																					flag = !request.C("ShipDate");
																					if (!flag)
																					{
																						flag = !request.r();
																						if (!flag)
																						{
																							return shipDate.k();
																						}
																						shipDate.V(request.w());
																					}
																					else
																					{
																						flag = !request.C("ServiceIndex");
																						if (!flag)
																						{
																							flag = !request.r();
																							if (!flag)
																							{
																								return "" + serviceIndex;
																							}
																							serviceIndex = request.e();
																						}
																						else
																						{
																							flag = !request.C("AddOnCount");
																							if (!flag)
																							{
																								flag = !request.r();
																								if (!flag)
																								{
																									TextBuffer result = new TextBuffer();
																									// AddOnCount passes add-on index 0, which is always
																									// within ReadServiceAddOn's add-on check. The other
																									// AddOn* properties pass request.t().
																									ReadServiceAddOn(result, "AddOnCount", 0);
																									return result.k();
																								}
																							}
																							else
																							{
																								flag = !request.C("AddOnType");
																								if (!flag)
																								{
																									flag = !request.r();
																									if (!flag)
																									{
																										TextBuffer result = new TextBuffer();
																										ReadServiceAddOn(result, "AddOnType", request.t());
																										return result.k();
																									}
																								}
																								else
																								{
																									flag = !request.C("AddOnAmount");
																									if (!flag)
																									{
																										flag = !request.r();
																										if (!flag)
																										{
																											TextBuffer result = new TextBuffer();
																											ReadServiceAddOn(result, "AddOnAmount", request.t());
																											return result.k();
																										}
																									}
																									else
																									{
																										flag = !request.C("AddOnTypeDescription");
																										if (!flag)
																										{
																											flag = !request.r();
																											if (!flag)
																											{
																												TextBuffer result = new TextBuffer();
																												ReadServiceAddOn(result, "AddOnTypeDescription", request.t());
																												return result.k();
																											}
																										}
																										else
																										{
																											flag = !request.C("AddOnAggregate");
																											if (!flag)
																											{
																												flag = !request.r();
																												if (!flag)
																												{
																													TextBuffer result = new TextBuffer();
																													ReadServiceAddOn(result, "AddOnAggregate", request.t());
																													return result.k();
																												}
																											}
																											else
																											{
																												// Reads go through FI, YK, YU and YO, and stores go
																												// through Wm, aa, aS and B. Each branch returns as
																												// soon as it has handled the property.
																												flag = !request.C("PackageWidth");
																												if (!flag)
																												{
																													flag = !request.r();
																													if (!flag)
																													{
																														return ((Package)Packages.C(request.t())).FI();
																													}
																													((Package)Packages.C(request.t())).Wm(request.w());
																													return "";
																												}
																												flag = !request.C("PackageHeight");
																												if (!flag)
																												{
																													flag = !request.r();
																													if (!flag)
																													{
																														return ((Package)Packages.C(request.t())).YK();
																													}
																													((Package)Packages.C(request.t())).aa(request.w());
																													return "";
																												}
																												flag = !request.C("PackageLength");
																												if (!flag)
																												{
																													flag = !request.r();
																													if (!flag)
																													{
																														return ((Package)Packages.C(request.t())).YU();
																													}
																													((Package)Packages.C(request.t())).aS(request.w());
																													return "";
																												}
																												flag = !request.C("PackageGirth");
																												if (!flag)
																												{
																													flag = !request.r();
																													if (!flag)
																													{
																														return ((Package)Packages.C(request.t())).YO();
																													}
																													((Package)Packages.C(request.t())).B(request.w());
																													return "";
																												}
																												return base.GetRequestValue(request);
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
			// Every store, and every store attempt on a read-only property such as ServiceClassId
			// or AddOnCount, ends here with an empty result.
			return "";
		}
	}
}
