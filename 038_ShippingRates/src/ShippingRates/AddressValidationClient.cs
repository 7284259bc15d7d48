/*
 * Builds an address validation request, sends it through the inherited request methods and turns
 * the reply into a list of match records. Three request formats are kept apart by the same test,
 * repeated throughout: useSoap, then whether R(address.k()) is above zero (the keyed format), else
 * the older format. Response paths, candidate element names and field paths all follow that
 * choice, so any change to one branch has to be made in the others as well. GetShipToAddress
 * writes and sends the request, BuildMatchList copies the candidates into responseText, and
 * BuildMatches fills matches, which GetOptionValue then exposes by index.
 */
using System;
namespace ShippingRates
{
    sealed class AddressValidationClient : UpsRequest
    {
        /// <summary>
        /// Set through the RequestType option and put back to 0 by Reset; it picks the
        /// RequestOption code, and a value of 1 lets BuildMatches accept a reply with no
        /// candidates.
        /// </summary>
        private int requestType;
        internal ServiceConnection connection;
        /// <summary>
        /// Maps option 1 to "2" and option 2 to "3"; every other value, including the default 0,
        /// becomes "1".
        /// </summary>
        private static string GetRequestOptionCode(int option)
        {
            switch (option)
            {
                case 1: return "2";
                case 2: return "3";
                default: return "1";
            }
        }
        /// <summary>
        /// Holds the ListOfMatches XML written by BuildMatchList, or text supplied by a caller
        /// through SetResponseText; Reset clears it.
        /// </summary>
        private TextBuffer responseText = new TextBuffer();
        private AddressData address = new AddressData();
        /// <summary>
        /// Rebuilt from scratch by each BuildMatches call and read by position in GetOptionValue.
        /// </summary>
        private ItemList matches = new ItemList();
        private ServiceClient serviceClient = new ServiceClient(null, new System.Object());
        public AddressValidationClient(System.Object owner, System.Object context)
            : base(owner, context)
        {
            // Any other kind of owner leaves connection null.
            if (owner is ServiceConnection) connection = (ServiceConnection)owner;
            try
            {
                // An EngineException from Reset is swallowed, so the object is still constructed
                // when the base reset fails.
                Reset();
            }
            catch (EngineException)
            {
            }
        }
        public ItemList GetMatches() { return this.matches; }
        public int GetRequestOption() { return requestType; }
        public AddressData GetAddress() { return address; }
        public void SetAddress(AddressData value) { address = value; }
        public string GetResponseText() { return responseText.k(); }
        public void SetResponseText(string text)
        {
            responseText.V(text);
            // Matches are rebuilt only for non-null text with R(text) above zero; for null or
            // empty text the earlier matches list is left as it was.
            if (!(text == null ? true : R(text) <= 0)) {
                BuildMatches();
            }
        }
        public string GetResponsePath()
        {
            // Every count and field lookup in this class is made relative to this prefix, so it
            // must match the format that was sent.
            if (useSoap) return "/Envelope/Body/XAVResponse/";
            return "/AddressValidationResponse/";
        }
        public int GetMatchCount()
        {
            // Counts whichever element holds one candidate in the current format: Candidate,
            // AddressKeyFormat or AddressValidationResult.
            if (useSoap) return this.i(this.GetResponsePath(), "Candidate");
            if ((R(address.k()) > 0)) return this.i(this.GetResponsePath(), "AddressKeyFormat");
            return this.i(this.GetResponsePath(), "AddressValidationResult");
        }
        public string GetQualityDescription(int index)
        {
            // The indicators are checked before index is used, so when one is present every match
            // gets the same text; Valid takes precedence over Ambiguous, which takes precedence
            // over No Matches. Only when no indicator is found is the per-candidate Quality field
            // read.
            if (ResponseReader.jK("ValidAddressIndicator/")) return "Valid Street Address";
            if (ResponseReader.jK("AmbiguousAddressIndicator/")) return "Ambiguous Street Address";
            if (ResponseReader.jK("NoCandidatesIndicator/")) return "No Matches Found";
            return GetMatchField("/Quality", index);
        }
        public string GetCity(int index)
        {
            if (useSoap) return GetMatchField("/AddressKeyFormat/PoliticalDivision2", index);
            if ((R(address.k()) > 0)) return GetMatchField("/PoliticalDivision2", index);
            return GetMatchField("/Address/City", index);
        }
        public string GetStateProvince(int index)
        {
            if (useSoap) return GetMatchField("/AddressKeyFormat/PoliticalDivision1", index);
            if ((R(address.k()) > 0)) return GetMatchField("/PoliticalDivision1", index);
            return GetMatchField("/Address/StateProvinceCode", index);
        }
        public string GetPostalCodeLow(int index)
        {
            if (useSoap) return GetMatchField("/AddressKeyFormat/PostcodePrimaryLow", index);
            if ((R(address.k()) > 0)) return GetMatchField("/PostcodePrimaryLow", index);
            return GetMatchField("/PostalCodeLowEnd", index);
        }
        public string GetPostalCodeHigh(int index)
        {
            if (useSoap) return GetMatchField("/AddressKeyFormat/PostcodeExtendedLow", index);
            if ((R(address.k()) > 0)) return GetMatchField("/PostcodeExtendedLow", index);
            return GetMatchField("/PostalCodeHighEnd", index);
        }
        public override void BuildMatches()
        {
            this.matches.Clear();
            int count = this.GetMatchCount();
            // With no candidates this throws code 593 unless the request option is 1. For example,
            // count 0 with requestType 0 throws, while count 0 with requestType 1 returns an empty
            // list.
            if (!(count != 0 || this.GetRequestOption() == 1))
                throw new EngineException(593, "Address Not Validated. The Address Matching System was not able to match this address from any other one in the database.");
            {
                int index = 0;
                LargeTextRecord match;
                TextBuffer postalCode;
                TextBuffer matchXml;
                int candidate;
                // Each pass builds one record from candidate number index, reading every field
                // through GetMatchField, so all fields come from the same candidate.
                while (index < count) {
                    match = new LargeTextRecord();
                    postalCode = new TextBuffer();
                    matchXml = new TextBuffer();
                    match.SetText07(GetQualityDescription(index));
                    match.SetText08(GetMatchField("/AddressClassification/Description", index));
                    match.SetText05(GetMatchField(useSoap ? "/AddressKeyFormat/ConsigneeName" : "/ConsigneeName", index));
                    match.SetText01(GetMatchField(useSoap ? "/AddressKeyFormat/AddressLine[1]" : "/AddressLine[1]", index));
                    match.SetText02(GetMatchField(useSoap ? "/AddressKeyFormat/AddressLine[2]" : "/AddressLine[2]", index));
                    match.SetText04(GetCity(index));
                    match.SetText09(GetStateProvince(index));
                    postalCode.V(GetPostalCodeLow(index));
                    // The joiner between the low and high postal parts is "-" in SOAP and keyed
                    // replies and " - " in the older format, so the parts 12345 and 6789 become
                    // "12345-6789" or "12345 - 6789".
                    if (useSoap || R(address.k()) != 0) postalCode.k("-"); else postalCode.k(" - ");
                    postalCode.k(GetPostalCodeHigh(index));
                    match.SetText10(postalCode.k());
                    match.SetText06(GetMatchField("/CountryCode", index));
                    // The candidate's raw XML is enclosed in opening and closing tags built from
                    // "<Match#", "</Match#", the zero-based index and ">".
                    matchXml.V("<Match#");
                    matchXml.l(index);
                    matchXml.k(">");
                    if (useSoap) {
                        // index + 1 is passed here, as it is in GetMatchField, so the copied XML
                        // belongs to the same candidate whose fields were read above.
                        candidate = L(this.GetResponsePath(), "Candidate", index + 1);
                        k(this.GetResponsePath(), matchXml, candidate, H(this.GetResponsePath(), candidate, "AddressKeyFormat", 1));
                    } else if (R(address.k()) == 0) {
                        w(this.GetResponsePath(), matchXml, L(this.GetResponsePath(), "AddressValidationResult", index + 1));
                    } else {
                        w(this.GetResponsePath(), matchXml, L(this.GetResponsePath(), "AddressKeyFormat", index + 1));
                    }
                    matchXml.k("</Match#");
                    matchXml.l(index);
                    matchXml.k(">");
                    match.SetText11(matchXml.k());
                    this.matches.Add(match);
                    index++;
                }
            }
        }
        public override void Reset()
        {
            /*
            * Clear all address validation specific fields in the Address Validation object.
            */
            requestType = 0;
            // Clearing the address and response text before base.Reset also sets requestType back
            // to 0, so the next request sends option code "1".
            address.Lk();
            responseText.l();
            base.Reset();
        }
        public void GetShipToAddress()
        {
            XmlWriter request = new XmlWriter();
            /*
            * When an address line is given the AV url is switched to the XAV url.
            */
            if (!useSoap && (R(address.k()) > 0)) {
                // Only the two known test and production endpoints are swapped between their AV
                // and XAV forms; any other URL stays as configured. SOAP requests never touch the
                // URL.
                if ((this.y(credentials.T(), "https://wwwcie.ups.com/ups.app/xml/AV") == 0)) credentials.g("https://wwwcie.ups.com/ups.app/xml/XAV"); else if ((this.y(credentials.T(), "https://onlinetools.ups.com/ups.app/xml/AV") == 0)) credentials.g("https://onlinetools.ups.com/ups.app/xml/XAV");
            } else if (!useSoap) {
                if ((this.y(credentials.T(), "https://wwwcie.ups.com/ups.app/xml/XAV") == 0)) credentials.g("https://wwwcie.ups.com/ups.app/xml/AV"); else if ((this.y(credentials.T(), "https://onlinetools.ups.com/ups.app/xml/XAV") == 0)) credentials.g("https://onlinetools.ups.com/ups.app/xml/AV");
            }
            WriteRequestStart(request, useSoap ? "XAVRequest" : "AddressValidationRequest", "http://www.ups.com/XMLSchema/XOLTWS/xav/v1.0");
            // SOAP and keyed requests send the full key format with up to 50 candidates; the
            // RequestAction element is written only outside SOAP.
            if (useSoap || R(address.k()) != 0) {
                request.k(useSoap ? "" : "<RequestAction>XAV</RequestAction>\r\n");
                request.i("RequestOption", GetRequestOptionCode(this.GetRequestOption()));
                request.k("</Request>\r\n");
                request.k("<MaximumListSize>50</MaximumListSize>\r\n");
                request.k("<AddressKeyFormat>\r\n");
                request.i("AddressLine", address.k());
                request.i("AddressLine", address.v());
                request.i("PoliticalDivision2", address.J());
                request.i("PoliticalDivision1", address.R());
                request.i("PostcodePrimaryLow", address.y());
                request.i("PostcodeExtendedLow", address.Z());
                request.i("CountryCode", address.P());
                request.k("</AddressKeyFormat>\r\n");
            } else {
                // The older format sends only city, state or province, and postal code.
                request.k("<RequestAction>AV</RequestAction>\r\n");
                request.k("</Request>\r\n");
                request.k("<Address>\r\n");
                request.i("City", address.J());
                request.i("StateProvinceCode", address.R());
                request.i("PostalCode", address.s());
                request.k("</Address>\r\n");
            }
            WriteRequestEnd(request, useSoap ? "XAVRequest" : "AddressValidationRequest");
            // The order is fixed: send, check errors at the format's fault path, copy candidates
            // into responseText, then build matches. Because BuildMatches runs last, it can throw
            // 593 after responseText has already been filled.
            this.PrepareTrackingRequest(request.k());
            this.ParseResponse(useSoap ? "/Envelope/Body/Fault/detail/Errors/" : "/AddressValidationResponse/Response/");
            if (useSoap) this.BuildMatchList(this.GetResponsePath(), "Candidate"); else if ((R(address.k()) == 0)) this.BuildMatchList(this.GetResponsePath(), "AddressValidationResult"); else this.BuildMatchList(this.GetResponsePath(), "AddressKeyFormat");
            BuildMatches();
        }
        private string GetMatchField(string path, int index)
        {
            // The candidate's position is found with index + 1 and lowered by one before the
            // relative path is read beneath it; the element name is chosen by format, in the same
            // way as in GetMatchCount.
            if (useSoap || R(address.k()) != 0) {
                if (useSoap) return this.y(this.GetResponsePath(), L(this.GetResponsePath(), "Candidate", index + 1) - 1, path);
                return this.y(this.GetResponsePath(), L(this.GetResponsePath(), "AddressKeyFormat", index + 1) - 1, path);
            }
            return this.y(this.GetResponsePath(), L(this.GetResponsePath(), "AddressValidationResult", index + 1) - 1, path);
        }
        private void BuildMatchList(string basePath, string elementName)
        {
            // Replaces any earlier responseText with a new ListOfMatches wrapper, then walks the
            // children of basePath by position, starting at 1.
            responseText.V("<ListOfMatches>");
            ResponseReader.jt(basePath);
            int childCount = ResponseReader.wc();
            TextBuffer matchXml = new TextBuffer();
            TextBuffer childPath = new TextBuffer();
            for (int child = 1; child <= childCount; child++) {
                matchXml.V("");
                childPath.V("[");
                childPath.l(child);
                childPath.k("]");
                ResponseReader.jt(childPath.k());
                // Only children named elementName are copied, so other siblings such as the
                // Response block are skipped. The reader is moved back to basePath after a copy
                // and by ".." otherwise, so the next "[n]" step is again taken from basePath.
                if ((this.y(ResponseReader.wB(), elementName) == 0)) {
                    // In SOAP only the AddressKeyFormat part of each Candidate is copied.
                    if (useSoap) childPath.k("/AddressKeyFormat");
                    V(this.GetResponsePath() + childPath.k(), matchXml);
                    responseText.k(matchXml.k());
                    ResponseReader.jt(basePath);
                } else ResponseReader.jt("..");
            }
            responseText.k("</ListOfMatches>");
        }
        protected internal override string GetOptionValue(FieldReader option)
        {
            // RequestType returns the current value when option.r() holds; otherwise it stores
            // option.e(). MatchAggregate returns the Text11 XML of the match chosen by option.t(),
            // and writing to it has no effect. Every other name goes to the base class.
            if (option.C("RequestType")) {
                if (option.r()) {
                    return "" + this.requestType;
                }
                requestType = option.e();
            } else if (option.C("MatchAggregate")) {
                if (option.r()) {
                    return ((LargeTextRecord)this.matches.C(option.t())).GetText11();
                }
            } else
                return base.GetOptionValue(option);
            // Reached after a RequestType write or a MatchAggregate write; both return an empty
            // string.
            return "";
        }
    }
}
