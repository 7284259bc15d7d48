/*
 * Holds shipping settings and builds rate and shipment requests as XML, sending them through
 * members inherited from base classes. RateOptions keeps a few text values, a destination
 * SearchCriteria and a list of DayHours entries, with one entry chosen by selectedIndex that the
 * selected-entry accessors read and write. RateRequest checks credentials and package data, writes
 * a mailing-scenario document, hands it to base members, and then rebuilds priceQuotes plus three
 * parallel tax lists from the response. ShipmentRequest2 validates a package and writes either a
 * contract or a non-contract shipment document. Which layout is used depends on whether R reports
 * a nonzero value for H.g().
 */
namespace ShippingRates {
    using System;

    /// <summary>
    /// Options plus a list of DayHours entries, one of which is chosen by selectedIndex; every
    /// selected-entry accessor goes through that index.
    /// </summary>
    internal sealed class RateOptions : System.ICloneable {
        private bool enabled;
        /// <summary>
        /// Index into dayHours used by GetSelectedHours, GetSelectedLabel and their setters; only
        /// SelectIndex range-checks it, and Reset sets it back to 0.
        /// </summary>
        private int selectedIndex;
        private TextBuffer originPostalCode = new TextBuffer();
        private TextBuffer serviceName = new TextBuffer();
        private TextBuffer reference = new TextBuffer();
        private TextBuffer notes = new TextBuffer();
        private TextBuffer optionFlags = new TextBuffer();
        /// <summary>
        /// Destination fields share this SearchCriteria, but the accessors map to differently named
        /// slots: postal code is kept under city, city under province, province under postal code
        /// and country under street. Each getter reads the same slot its setter writes, so the
        /// values come back as stored.
        /// </summary>
        private SearchCriteria destination = new SearchCriteria();
        /// <summary>
        /// Shrinks or grows only through EnsureDayHours; Reset leaves it as it is.
        /// </summary>
        private ItemList dayHours = new ItemList();

        /// <summary>
        /// Running Reset here gives a new instance the same state as a reset one.
        /// </summary>
        public RateOptions() {
            Reset();
        }

        /// <summary>
        /// Resets the destination and calls l() on every text buffer, and sets enabled to false and
        /// selectedIndex to 0; the dayHours list and its entries keep their contents.
        /// </summary>
        public void Reset() {

            destination.Reset();
            enabled = false;
            this.originPostalCode.l();

            serviceName.l();
            this.reference.l();

            notes.l();
            selectedIndex = 0;

            optionFlags.l();
        }

        public string GetNotes() {
            return notes.k();
        }

        public bool IsEnabled() {
            return enabled;
        }

        public string GetDestinationPostalCode() {
            return destination.GetCity();
        }

        public string GetServiceName() {
            return serviceName.k();
        }

        public string GetReference() {
            return this.reference.k();
        }

        public int GetDayHoursCount() {
            return dayHours.r();
        }

        public int GetSelectedIndex() {
            return selectedIndex;
        }

        public string GetOriginPostalCode() {
            return this.originPostalCode.k();
        }

        public string GetOptionFlags() {
            return optionFlags.k();
        }

        public string GetDestinationCity() {
            return destination.GetProvince();
        }

        public string GetDestinationProvince() {
            return destination.GetPostalCode();
        }

        public string GetDestinationCountry() {
            return destination.GetStreet();
        }

        /// <summary>
        /// Casts the element at selectedIndex to DayHours, so the list must hold DayHours objects,
        /// as EnsureDayHours adds.
        /// </summary>
        public int GetSelectedHours() {
            return ((DayHours) dayHours.C(selectedIndex)).GetHours();
        }

        public string GetSelectedLabel() {
            return ((DayHours) dayHours.C(selectedIndex)).GetLabel();
        }

        public void SetNotes(string value) {
            notes.V(value);
        }

        public void SetDestinationCountry(string value) {
            destination.SetStreet(value);
        }

        public void SetEnabled(bool value) {
            enabled = value;
        }

        public void SetServiceName(string value) {
            serviceName.V(value);
        }

        public void SetReference(string value) {
            this.reference.V(value);
        }

        public void SetOriginPostalCode(string value) {
            this.originPostalCode.V(value);
        }

        public void SetOptionFlags(string value) {
            optionFlags.V(value);
        }

        public void SetDestinationCity(string value) {
            destination.SetProvince(value);
        }

        public void SetDestinationProvince(string value) {
            destination.SetPostalCode(value);
        }

        public void SetDestinationPostalCode(string value) {
            destination.SetCity(value);
        }

        /// <summary>
        /// Writes into the entry at selectedIndex; call SelectIndex first to point at a different
        /// entry.
        /// </summary>
        public void SetSelectedHours(int value) {
            ((DayHours) dayHours.C(selectedIndex)).SetHours(value);
        }

        public void SetSelectedLabel(string value) {
            ((DayHours) dayHours.C(selectedIndex)).SetLabel(value);
        }

        /// <summary>
        /// Grows dayHours with new DayHours entries when count is at least the current r() value,
        /// otherwise passes count to dayHours.E. For example, r() of 2 and count 5 run the loop for
        /// i = 5, 4, 3, adding 3 entries. selectedIndex is not changed here.
        /// </summary>
        public void EnsureDayHours(int count) {
            int num = dayHours.r();
            if(num <= count) {
                for(int i = count; i > num; i--) dayHours.Add(new DayHours());
            }
            else {
                dayHours.E(count);
            }
        }

        /// <summary>
        /// Accepts only 0 through one below dayHours.r(); other values throw EngineException 432
        /// and leave selectedIndex unchanged.
        /// </summary>
        public void SelectIndex(int value) {
            if(value >= dayHours.r() || value < 0) throw new EngineException(432, "No NormalHours exist for the specified index.");
            selectedIndex = value;
        }

        /// <summary>
        /// Returns 0 when the strings are equal and -1 otherwise, never a positive value, so it can
        /// tell equality but not order; a null first argument throws NullReferenceException.
        /// </summary>
        public int CompareValues(string first, string second) {
            return first.Equals(second) ? 0 : -1;
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy, so the clone shares the same buffer,
        /// SearchCriteria and ItemList objects as the original, and a change made through one shows
        /// in the other.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }

    /// <summary>
    /// One hours/label pair stored in RateOptions.dayHours; a new instance starts with hours 0 and
    /// its own label buffer.
    /// </summary>
    internal sealed class DayHours : System.ICloneable {
        public DayHours() {
        }

        public int GetHours() {
            return hours;
        }

        public string GetLabel() {
            return label.k();
        }

        public void SetHours(int value) {
            hours = value;
        }

        public void SetLabel(string value) {
            label.V(value);
        }

        public int CompareValues(string first, string second) {
            return first.Equals(second) ? 0 : -1;
        }

        /// <summary>
        /// Shallow copy: the clone and the original share one label buffer.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

    	private int hours;
    	private TextBuffer label = new TextBuffer();
    }

    /// <summary>
    /// Rate request: BuildRateRequest writes the XML, sends it through base members, and then runs
    /// ReadPriceQuotes, which fills priceQuotes and the three tax lists at the same positions.
    /// </summary>
    internal sealed class RateRequest : IShipDateProvider {
        /// <summary>
        /// Set only when the owner passed to the constructor is a VL; otherwise it stays null.
        /// </summary>
        internal VL client;
        private int serviceType;
        /// <summary>
        /// BuildRateRequest reads element 0 as a Package, so a package must be added here before
        /// rates are requested.
        /// </summary>
        protected internal ItemList quotes = new ItemList();
        protected internal ItemList priceQuotes = new ItemList();
        private SearchCriteria recipientAddress = new SearchCriteria();
        private SearchCriteria senderAddress = new SearchCriteria();
        /// <summary>
        /// Tax strings appended one per price quote, so index n matches priceQuotes element n; the
        /// same holds for pstAmounts and hstAmounts.
        /// </summary>
        private DelimitedParts gstAmounts = new DelimitedParts();
        private DelimitedParts pstAmounts = new DelimitedParts();
        private DelimitedParts hstAmounts = new DelimitedParts();
        private TextBuffer codAmount = new TextBuffer();

        /// <summary>
        /// Initialize is wrapped so that an EngineException from it or from base.Initialize does
        /// not stop construction.
        /// </summary>
        public RateRequest(object owner, object context) : base(owner, context) {
            if (owner is VL) client = (VL) owner;
            try {
            Initialize();
            } catch(EngineException) {}
        }

        public SearchCriteria GetRecipientAddress() {
            return recipientAddress;
        }

        public SearchCriteria GetSenderAddress() {
            return senderAddress;
        }

        public string GetCodAmount() {
            return codAmount.k();
        }

        public string GetSenderPostalCode() {
            return senderAddress.GetPostalCode();
        }

        public int GetServiceType() {
            return serviceType;
        }

        public string GetGstAmount(int index) {
            return gstAmounts.o(index);
        }

        public string GetPstAmount(int index) {
            return pstAmounts.o(index);
        }

        public string GetHstAmount(int index) {
            return hstAmounts.o(index);
        }

        public ItemList GetQuotes() {
            return quotes;
        }

        public ItemList GetPriceQuotes() {
            return priceQuotes;
        }

        public void SetRecipientAddress(SearchCriteria address) {
            recipientAddress = address;
        }

        public void SetSenderAddress(SearchCriteria address) {
            this.senderAddress = address;
        }

        /// <summary>
        /// Loads into the existing SearchCriteria object, whereas SetRecipientAddress replaces the
        /// reference with the caller's object.
        /// </summary>
        public void SetRecipientDetails(AddressData details) {
            recipientAddress.LoadFrom(details);
        }

        public void SetSenderDetails(AddressData details) {
            this.senderAddress.LoadFrom(details);
        }

        public void SetCodAmount(string amount) {
            codAmount.V(amount);
        }

        public void SetServiceType(int value) {
            // Accepts 0, meaning no service element is written, or 90 through 108 inclusive; 95 is
            // stored, while 89 or 109 throws EngineException 528.
            if(value != 0 && (value < 90 || value > 108)) throw new EngineException(528, "Invalid Service Type.");
            serviceType = value;
        }

        public void RequestRates() {
            BuildRateRequest();
        }

        /// <summary>
        /// Clears both lists, including any Package in quotes, and resets buffers, tax lists and
        /// addresses before the base class runs its own Initialize.
        /// </summary>
        public override void Initialize() {
            quotes.Clear();
            priceQuotes.Clear();

            codAmount.l();
            gstAmounts.h();
            pstAmounts.h();
            hstAmounts.h();

            recipientAddress.Reset();
            senderAddress.Reset();
            serviceType = 0;
            base.Initialize();
        }

        public void BuildRateRequest() {
            // Takes the package before any check, so the quotes list must already contain a
            // Package at position 0.
            Package package = (Package) quotes.C(0);
            XmlWriter writer;

            // Checks run in this order, and the first value for which R returns 0 throws
            // EngineException 593. No XML is written until all four pass.
            if(((IConfigurable)this).R(base.H.a()) == 0) throw new EngineException(593, "UserId is a required property.");
            if(((IConfigurable)this).R(base.H.F()) == 0) throw new EngineException(593, "Password is a required property.");
            if(((IConfigurable)this).R(this.senderAddress.GetPostalCode()) == 0) throw new EngineException(593, "Sender PostalCode is a required property.");
            if(((IConfigurable)this).R(package.FX()) == 0) throw new EngineException(593, "You must specify a weight for this package in kilograms (i.e. 99.999).");

            writer = new XmlWriter();
            writer.k("<mailing-scenario xmlns=\"http://www.canadapost.ca/ws/ship/rate\">");

            // When R reports a nonzero value for H.g(), the request carries customer and contract
            // numbers and uses the commercial quote type; otherwise it uses the counter type.
            if(((IConfigurable)this).R(base.H.g()) > 0) {
                writer.e("customer-number", base.H.X(), true);
                writer.e("contract-id", base.H.g(), true);
                writer.i("quote-type", "commercial");
            }
            else {
                writer.i("quote-type", "counter");
            }

            writer.i("expected-mailing-date", ((IShipDateProvider)this).A.k());
            // Options come straight after the mailing date and before parcel-characteristics, as
            // the element order of the scenario requires.
            AddOptions(writer, package.FO(), package.YX());

            writer.R("parcel-characteristics");
            writer.i("weight", package.FX());

            // Dimensions are written only when all three are positive; one zero or negative value
            // drops the whole dimensions element.
            if(package.Yw() > 0 && package.FU() > 0 && package.YF() > 0) {
                writer.R("dimensions");
                writer.E("length", package.Yw());
                writer.E("width", package.FU());
                writer.E("height", package.YF());
                writer.C("dimensions");
            }

            // Both flags come from YQ(): 0 marks the parcel unpackaged and 28 marks it a mailing
            // tube, and any other value writes false for both.
            writer.i("unpackaged", package.YQ() == 0 ? "true" : "false");
            writer.i("mailing-tube", package.YQ() == 28 ? "true" : "false");

            writer.C("parcel-characteristics");

            // A serviceType of 0 leaves out the services element, so the response can hold quotes
            // for more than one service.
            if(serviceType != 0) {
                writer.R("services");
                writer.i("service-code", a(serviceType));
                writer.C("services");
            }

            // Origin comes from the sender address's postal code, which was already checked to be
            // non-empty above.
            writer.e("origin-postal-code", GetSenderPostalCode(), true);

            writer.R("destination");

            // When S matches the country to US, a recipient postal code is required and written as
            // a zip code.
            if(S(recipientAddress.GetCountry(), "US") == 0) {
                if(((IConfigurable)this).R(recipientAddress.GetPostalCode()) == 0) throw new EngineException(593, "Recipient PostalCode is a required property when shipping to US addresses.");
                writer.R("united-states");
                writer.i("zip-code", recipientAddress.GetPostalCode());
                writer.C("united-states");
            }
            else if (S(recipientAddress.GetCountry(), "CA") != 0) {
                // Any country that S does not match to CA is written only by its country code; no
                // postal code is required on this path.
                writer.R("international");
                writer.i("country-code", recipientAddress.GetCountry());
                writer.C("international");
            }
            else {   
                // Only the CA case reaches here, and it needs a recipient postal code.
                if(((IConfigurable)this).R(recipientAddress.GetPostalCode()) == 0) throw new EngineException(593, "Recipient PostalCode is a required property when shipping to CA addresses.");
                writer.R("domestic");
                writer.i("postal-code", recipientAddress.GetPostalCode());
                writer.C("domestic");
            }

            writer.C("destination");

            writer.k("</mailing-scenario>");

            // Content type and accept type get the same media string before the body is passed to
            // X.
            ag("application/vnd.cpc.ship.rate+xml");
            ac("application/vnd.cpc.ship.rate+xml");

            X("rs/ship/price", writer.k());
            base.o();

            // Runs after base.o(), so the quotes are parsed from whatever o() leaves for the
            // reader.
            ReadPriceQuotes();
        }

        /// <summary>
        /// Rebuilds priceQuotes and the three tax lists from scratch, adding one entry to each per
        /// price-quote element, so they keep matching positions. For each quote it also totals the
        /// option prices and adjustment costs into two sums, discounts and other adjustments, which
        /// are stored on the quote.
        /// </summary>
        public override void ReadPriceQuotes() {
            int count;
            TextBuffer quoteXpath = new TextBuffer();

            priceQuotes.Clear();

            gstAmounts.h();
            pstAmounts.h();
            hstAmounts.h();

            // count is what i reports for price-quote elements under the root; a count of 0 leaves
            // every list empty.
            count = this.i("/price-quotes", "price-quote");

            for(int index = 0; index < count; index++) {
                AddOnInfo quote = new AddOnInfo();
                // The XPath index passed to w is one-based (index + 1), while the q calls below
                // receive the zero-based index.
                w("/price-quotes/", quoteXpath, index + 1);

                quote.h(quoteXpath.k());
                quote.Xq(this.E(this.q("/price-quotes/price-quote[%i]/service-code", index)));
                quote.Xy(this.q("/price-quotes/price-quote[%i]/service-name", index));
                quote.C(this.q("/price-quotes/price-quote[%i]/price-details/base", index));

                // Taxes are appended whether or not the response has them, so GetGstAmount(n)
                // still lines up with quote n.
                gstAmounts.d(this.q("/price-quotes/price-quote[%i]/price-details/taxes/gst", index));
                pstAmounts.d(this.q("/price-quotes/price-quote[%i]/price-details/taxes/pst", index));
                hstAmounts.d(this.q("/price-quotes/price-quote[%i]/price-details/taxes/hst", index));

                quote.s(this.q("/price-quotes/price-quote[%i]/price-details/due", index));

                TextBuffer tempString = new TextBuffer();
                TextBuffer tempXpath = new TextBuffer();
                TextBuffer xpath1 = new TextBuffer();
                TextBuffer xpath2 = new TextBuffer();

                // Both sums restart at 0 for each quote, so totals never carry over from one quote
                // to the next.
                int cumuladiscs = 0, cumulaadjus = 0;
                int adjustmentIndex = 1;
                int point;

                // The priced-option path root depends on the same H.g() test that chose commercial
                // or counter.
                if(((IConfigurable)this).R(base.H.g()) > 0) tempXpath.V("/shipment-price/priced-options/priced-option[");
                else tempXpath.V("/non-contract-shipment-receipt/priced-options/priced-option[");
                tempXpath.l(adjustmentIndex);
                tempXpath.k("]/option-price");

                // Walks priced-option[1], [2] and so on until jK returns false for the next path.
                while(ResponseReader.jK(tempXpath.k())) {
                    tempString.V(U(tempXpath.k()));
                    // tempXpath now holds the value text rather than a path, so the text after the
                    // "." can be read from it; the path is rebuilt at the end of the loop before
                    // jK runs again.
                    tempXpath.V(tempString.k());

                    // The text before the "." and the text after it are joined before J() turns
                    // the result into a number, so the sum is built from both parts of each value.
                    point = tempString.R(".");
                    tempString.J(0, point);
                    tempString.k(tempXpath.iu(point + 1));

                    cumulaadjus += tempString.J();

                    // Option prices only add to cumulaadjus; nothing here adds to cumuladiscs.
                    adjustmentIndex++;
                    if(((IConfigurable)this).R(base.H.g()) > 0) tempXpath.V("/shipment-price/priced-options/priced-option[");
                    else tempXpath.V("/non-contract-shipment-receipt/priced-options/priced-option[");
                    tempXpath.l(adjustmentIndex);
                    tempXpath.k("]/option-price");
                }

                // The second walk goes over this quote's adjustment elements, again starting at 1,
                // and the quote position in the path is index + 1.
                adjustmentIndex = 1;
                tempXpath.V("/price-quotes/price-quote[");
                tempXpath.l(index + 1);
                tempXpath.k("]/price-details/adjustments/adjustment[");
                tempXpath.l(adjustmentIndex);
                tempXpath.k("]/adjustment-cost");

                while(ResponseReader.jK(tempXpath.k())) {
                    tempString.V(U(tempXpath.k()));
                    tempXpath.V(tempString.k());

                    point = tempString.R(".");
                    tempString.J(0, point);
                    tempString.k(tempXpath.iu(point + 1));

                    // Costs beginning with "-" have their first character removed with iA(1) and
                    // are added to discounts; all other costs add to adjustments.
                    if(tempString.h("-")) {
                        tempString.iA(1);
                        cumuladiscs += tempString.J();
                    }
                    else {
                        cumulaadjus += tempString.J();
                    }

                    adjustmentIndex++;
                    tempXpath.V("/price-quotes/price-quote[");
                    tempXpath.l(index + 1);
                    tempXpath.k("]/price-details/adjustments/adjustment[");
                    tempXpath.l(adjustmentIndex);
                    tempXpath.k("]/adjustment-cost");
                }

                // Both totals are converted into text buffers by k and then stored on the quote.
                k(cumuladiscs, xpath1);
                k(cumulaadjus, xpath2);

                quote.d(xpath1.k());
                quote.k(xpath2.k());

                // The transit value goes through a() and then GetTransitTimeName, so anything
                // outside 1 to 9 is stored as UNKNOWN.
                quote.Xr(GetTransitTimeName(((IConfigurable)this).a(this.q("/price-quotes/price-quote[%i]/service-standard/expected-transit-time", index))));
                quote.Xu(this.q("/price-quotes/price-quote[%i]/service-standard/expected-delivery-date", index));
                // Stored as "true" only when S matches the value to "true"; anything else,
                // including a missing element, becomes "false".
                quote.Xp(S(this.q("/price-quotes/price-quote[%i]/service-standard/guaranteed-delivery", index), "true") == 0 ? "true" : "false");

                priceQuotes.Add(quote);
            }
        }

        /// <summary>
        /// Writes an options element unless all of these hold: M is at most 0 or equals
        /// RequestBase.WW, option is none of 1, 2, 4 or 6, and R reports 0 for coverage. When the
        /// element is written, each matching option is added inside it.
        /// </summary>
        protected internal void AddOptions(XmlWriter writer, int option, string coverage) {
            // Example: M of 0, option 2 and empty coverage open the block and write only the SO
            // entry. M of 0, option 3 and empty coverage skip the block entirely.
            if (!((M <= 0L || M == RequestBase.WW) && option != 2 && option != 1 && option != 6 && option != 4 && ((IConfigurable)this).R(coverage) == 0)) {
                writer.k("options", true);
                if(option == 2) {
                    writer.k("option", true);
                    writer.i("option-code", "SO");
                    writer.C("option");
                }
                if(option == 1) {
                    writer.k("option", true);
                    writer.i("option-code", "PA18");
                    writer.C("option");
                }
                if(option == 6) {
                    writer.k("option", true);
                    writer.i("option-code", "PA19");
                    writer.C("option");
                }
                if(option == 4) {
                    writer.k("option", true);
                    writer.i("option-code", "LAD");
                    writer.C("option");
                }
                // Coverage is added with its amount whenever R reports a nonzero value for it,
                // alongside any option code written above.
                if(((IConfigurable)this).R(coverage) != 0) {
                    writer.k("option", true);
                    writer.i("option-code", "COV");
                    writer.i("option-amount", coverage);
                    writer.C("option");
                }
                // The COD, HFP and DNS entries are chosen by separate bit tests on M, so more than
                // one can appear.
                if ((M & RequestBase.awt) != 0L) {
                    writer.k("option", true);
                    writer.i("option-code", "COD");
                    writer.i("option-amount", codAmount.k());
                    writer.C("option");
                }
                if((M & RequestBase.WB) != 0L) {
                    writer.k("option", true);
                    writer.i("option-code", "HFP");
                    writer.C("option");
                }
                if((M & RequestBase.WV) != 0L) {
                    writer.k("option", true);
                    writer.i("option-code", "DNS");
                    writer.C("option");
                }
                writer.C("options");
            }
        }

        /// <summary>
        /// Maps 1 through 9 to day names; 0, negative values and anything above 9 give "UNKNOWN",
        /// and 3, for example, gives THREE_DAYS.
        /// </summary>
        private static string GetTransitTimeName(int days) {
            switch(days) {
                case 1: return "ONE_DAY";
                case 2: return "TWO_DAYS";
                case 3: return "THREE_DAYS";
                case 4: return "FOUR_DAYS";
                case 5: return "FIVE_DAYS";
                case 6: return "SIX_DAYS";
                case 7: return "SEVEN_DAYS";
                case 8: return "EIGHT_DAYS";
                case 9: return "NINE_DAYS";
                default: return "UNKNOWN";
            }
        }

        /// <summary>
        /// Serves the three Canada tax field names by index from the parallel tax lists and passes
        /// every other field to the base class.
        /// </summary>
        protected internal override string GetTaxLine(FieldReader field) {
            if(field.C("CanadaGstAmount")) {
                // When field.r() is false, an empty string is returned instead of a list value.
                if(field.r()) return this.GetGstAmount(field.t()); else return "";}
            else if(field.C("CanadaPstAmount")) {
                if(field.r()) return GetPstAmount(field.t()); else return "";}
            else if(field.C("CanadaHstAmount")) {
                if(field.r()) return GetHstAmount(field.t()); else return "";
            }
            else return base.GetTaxLine(field);
        }
    }

    /// <summary>
    /// Shipment request limited to service types 90 through 94; it writes a contract or
    /// non-contract shipment for one package, sends it, and fetches its labels.
    /// </summary>
    internal sealed class ShipmentRequest2 : ShipmentRequest3 {
        private int serviceType;
        internal Vu responseSource;
        /// <summary>
        /// Hides the inherited member, and despite its name it returns the stored serviceType as an
        /// int.
        /// </summary>
        public new int GetSenderAddress() {
            return serviceType;
        }

        /// <summary>
        /// Accepts 0 or 90 through 94 inclusive; 95, for example, throws EngineException 528.
        /// </summary>
        public void SetServiceType(int value) {
            if(value != 0 && (value < 90 || value > 94))throw new EngineException(528, "Only domestic services for Canada Post are supported.");
            serviceType = value;
        }

        /// <summary>
        /// Reset is wrapped so that an EngineException during construction is ignored, and
        /// responseSource is set only when the owner is a Vu.
        /// </summary>
        public ShipmentRequest2(object owner, object context) : base(owner, context) {
            if (owner is Vu) responseSource = (Vu) owner;
            try {
            Reset();
            } catch(EngineException) {}
        }

        /// <summary>
        /// Throws EngineException 593 at the first required value for which R returns 0, checking
        /// in this order: credentials, account, service type, manifest (sender) fields, recipient
        /// fields, then weight.
        /// </summary>
        private void ValidateShipment(Package package) {
            if(((IConfigurable)this).R(H.a()) == 0)
                throw new EngineException(593, "UserId is a required property.");
            if(((IConfigurable)this).R(H.F()) == 0)
                throw new EngineException(593, "Password is a required property.");
            if(((IConfigurable)this).R(H.X()) == 0)
                throw new EngineException(593, "AccountNumber is a required property.");
            // The service type check passes the int from GetSenderAddress through a(), so a
            // serviceType of 0 is expected to fail here.
            if(((IConfigurable)this).R(a(this.GetSenderAddress())) == 0)
                throw new EngineException(593, "You must specify a ServiceType.");
            if(((IConfigurable)this).R(GetManifestCompany()) == 0)
                throw new EngineException(593, "You must specify a SenderCompany.");
            if (((IConfigurable)this).R(GetManifestPhone()) == 0)
                throw new EngineException(593, "You must specify a SenderPhone.");
            if (((IConfigurable)this).R(GetManifestAddressLine1()) == 0)
                throw new EngineException(593, "You must specify a SenderAddress1.");
            if (((IConfigurable)this).R(GetManifestCity()) == 0)
                throw new EngineException(593, "You must specify a SenderCity.");
            if (((IConfigurable)this).R(GetManifestProvince()) == 0)
                throw new EngineException(593, "You must specify a SenderProvince.");
            if (((IConfigurable)this).R(GetManifestPostalCode()) == 0)
                throw new EngineException(593, "You must specify a SenderPostalCode.");
            // From here the GetSender getters feed the checks whose messages name Recipient
            // fields, matching the destination written by CreateShipment.
            if (((IConfigurable)this).R(GetSenderAddressLine1()) == 0)
                throw new EngineException(593, "You must specify a RecipientAddress1.");
            if (((IConfigurable)this).R(GetSenderCity()) == 0)
                throw new EngineException(593, "You must specify a RecipientCity.");
            if (((IConfigurable)this).R(GetSenderProvince()) == 0)
                throw new EngineException(593, "You must specify a RecipientProvince.");
            if (((IConfigurable)this).R(GetSenderPostalCode()) == 0)
                throw new EngineException(593, "You must specify a RecipientPostalCode.");
            if (((IConfigurable)this).R(package.FX()) == 0)
                throw new EngineException(593, "You must specify a weight for this package in kilograms (i.e. 99.999).");
        }

        /// <summary>
        /// Builds the document for the package at index, passes it to X, then calls o() and
        /// FetchShipmentLabels for the same index. It returns the axq field afterwards.
        /// </summary>
        private int CreateShipment(int index) {
            // Validation runs before any XML is built, so a failing check throws without touching
            // the request state.
            Package package = (Package) Shipments.C(index);
            ValidateShipment(package);

            XmlWriter writer = new XmlWriter();
            TextBuffer rootElement, shipmentNamespace, path, mediaType;

            // A nonzero R value for H.g() selects the contract layout with group, shipping point
            // and mailing date; otherwise the fixed non-contract root is used.
            if(((IConfigurable)this).R(H.g()) > 0) {
                rootElement = new TextBuffer();
                shipmentNamespace = new TextBuffer();

                AppendShipmentNamespace(shipmentNamespace);
                rootElement.V("shipment xmlns=\"");
                rootElement.k(shipmentNamespace.k());
                rootElement.k("\"");

                writer.k(rootElement.k(), true);
                writer.i("group-id", this.GetGroupIds());
                writer.i("requested-shipping-point", GetRequestedShippingPoint());
                writer.i("expected-mailing-date", ((IShipDateProvider)this).A.k());
            }
            else {
                writer.k("non-contract-shipment xmlns=\"http://www.canadapost.ca/ws/ncshipment-v4\"", true);
            }
            writer.k("delivery-spec", true);
            writer.i("service-code", a(serviceType));
            // Sender data comes from the Manifest address and contact, and destination data from
            // the Sender ones.
            WriteContactAndAddressXml(writer, ManifestAddress, ManifestContact, "sender");
            WriteContactAndAddressXml(writer, SenderAddress, SenderContact, "destination");
            this.WriteOptionsXml(writer, index);
            writer.R("parcel-characteristics");
            writer.i("weight", package.FX());

            if(package.Yw() > 0 && package.FU() > 0 && package.YF() > 0) {
                writer.R("dimensions");
                writer.E("length", package.Yw());
                writer.E("width", package.FU());
                writer.E("height", package.YF());
                writer.C("dimensions");
            }

            // The document flag is written only in the non-contract layout, and it is true when
            // YQ() returns 2.
            if(((IConfigurable)this).R(H.g()) == 0) {
                writer.i("document", package.YQ() == 2 ? "true" : "false");
            }
            writer.i("unpackaged", package.YQ() == 0 ? "true" : "false");
            writer.i("mailing-tube", package.YQ() == 28 ? "true" : "false");


            writer.C("parcel-characteristics");
            WriteNotificationsXml(writer);

            // Print preferences go only into contract shipments.
            if(((IConfigurable)this).R(H.g()) > 0) {
                writer.R("print-preferences");
                writer.i("output-format", GetLabelSizeText(this.GetLabelSize())); 
                writer.i("encoding", GetLabelFormat(GetLabelImageType()));
                writer.C("print-preferences");
            }

            writer.R("preferences");
                writer.i("show-packing-instructions", ShowPackagingInstructions ? "true" : "false");
            writer.C("preferences");

            WriteReferencesXml(writer, package.YL());

            WriteSettlementInfoXml(writer);

            writer.C("delivery-spec");
            // The return-spec is written only for contract shipments whose M has the WW bit set.
            if ((M & RequestBase.WW) != 0L && ((IConfigurable)this).R(H.g()) > 0) {
                // If any of the four receiver address parts is empty by R, the whole
                // ReceiverAddress is replaced by ManifestAddress. The assignment stays on the
                // object, so later calls see the manifest address as well.
                if (((IConfigurable)this).R(ReceiverAddress.GetStreet()) == 0 ||
                    ((IConfigurable)this).R(ReceiverAddress.GetCity()) == 0 ||
                    ((IConfigurable)this).R(ReceiverAddress.GetProvince()) == 0 ||
                    ((IConfigurable)this).R(ReceiverAddress.GetPostalCode()) == 0)
                    { ReceiverAddress = ManifestAddress; }
                // The same fallback applies to the contact: an empty P() puts ManifestContact in
                // its place.
                if (((IConfigurable)this).R(ReceiverContact.P()) == 0)
                    { ReceiverContact = ManifestContact; }

                writer.k("return-spec", true);
                writer.i("service-code", a(serviceType));
                WriteContactAndAddressXml(writer, ReceiverAddress, ReceiverContact, "return-recipient");
                writer.i("return-notification", ReceiverContact.i());
                writer.C("return-spec");
            }

            if(((IConfigurable)this).R(H.g()) > 0) {
                writer.C("shipment");
            }
            else {
                writer.C("non-contract-shipment");
            }

            // The path and the media type follow the same contract or non-contract choice made for
            // the root element.
            path = new TextBuffer();
            if(((IConfigurable)this).R(H.g()) > 0) {
                mediaType = new TextBuffer();

                AppendShipmentMediaType(mediaType);
                ag(mediaType.k());
                ac(mediaType.k());

                // The contract path repeats H.X() twice.
                path.V("rs/");
                path.k(H.X());
                path.k("/");
                path.k(H.X());
                path.k("/shipment");
            }
            else {
                // Non-contract requests use a fixed media type and a path with H.X() once.
                ag("application/vnd.cpc.ncshipment-v4+xml");
                ac("application/vnd.cpc.ncshipment-v4+xml");

                path.V("rs/");
                path.k(H.X());
                path.k("/ncshipment");
            }

            // The path and body are passed to X before o() runs, and FetchShipmentLabels comes
            // after both.
            X(path.k(), writer.k());

            o();

            FetchShipmentLabels(index);

            return axq;
        }

        /// <summary>
        /// Adds nothing to base.Reset; serviceType and responseSource keep their values.
        /// </summary>
        public override void Reset() {
            base.Reset();
        }

        /// <summary>
        /// Public entry point that returns whatever CreateShipment returns for the package at
        /// index.
        /// </summary>
        public int Create(int index) {
            return CreateShipment(index);
        }

        /// <summary>
        /// Adds no fields of its own and passes every field to the base class.
        /// </summary>
        protected internal override string ResolveField(FieldReader field) {
            return base.ResolveField(field);
        }
    }
}
