/*
 * Builds rate and time-in-transit requests in two layouts: the SOAP form when useSoap is set, and
 * the older XML form otherwise. Each submit method clears Results, writes the request and sends it
 * through PrepareTrackingRequest. It then calls ParseResponse, reads values back through path
 * helpers built on BuildResponsePath, and adds one AddOnInfo per returned service to Results. The
 * getters and setters, and the string-keyed GetOptionValue dispatcher, read and write the shared
 * request fields that Reset puts back to their defaults. After a rate response, GetContainerName
 * can copy one shipment's per-package charges onto the packages list.
 */
using System;

namespace ShippingRates
{
    /// <summary>
    /// Builds rating and time in transit requests and parses their responses.
    /// </summary>
    internal sealed class ShippingQuote:UpsRequest
    {
        /// <summary>
        /// Kept between 0 and 4 by GetPickupName; the value 4 makes SubmitRateRequest leave out the
        /// CustomerClassification element, and other values are mapped through
        /// GetClassificationCode.
        /// </summary>
        private int customerType;
        /// <summary>
        /// Reset sets this to 35, and SubmitTransitRequest writes MaximumListSize only when the
        /// value differs from 35, so 35 works both as the default and as "not requested".
        /// </summary>
        private int maxRecords;
        /// <summary>
        /// Changes only through GetContainerName, and only when Results already holds a rate
        /// response.
        /// </summary>
        private int shipmentIndex;
        /// <summary>
        /// Null when the sender passed to the constructor is not an IEngineHost, because the cast
        /// uses "as".
        /// </summary>
        internal IEngineHost Host;
        /// <summary>
        /// Shared by both request kinds: each submit clears it, so it holds either rated shipments
        /// or transit service summaries, never both.
        /// </summary>
        protected internal ItemList Results = new ItemList();
        /// <summary>
        /// Filled from the transit response's Disclaimer element and returned by GetCredentials.
        /// </summary>
        private TextBuffer disclaimer = new TextBuffer();
        /// <summary>
        /// Holds a label, not the raw code: SubmitTransitRequest turns AutoDutyCode 01 to 09 into
        /// text, and Reset starts it at "Dutiable".
        /// </summary>
        private TextBuffer dutyStatus = new TextBuffer();
        /// <summary>
        /// Candidate text copied from the transit response when it lists ShipTo or TransitTo
        /// candidates; it is cleared only by Reset, so a later response without candidates leaves
        /// the earlier text in place.
        /// </summary>
        private TextBuffer shipToCandidates = new TextBuffer();
        private TextBuffer shipToCountry = new TextBuffer();
        /// <summary>
        /// Sent as the ship-to Town or PoliticalDivision3 in transit requests, and overwritten by
        /// the value the response echoes back.
        /// </summary>
        private TextBuffer recipientTown = new TextBuffer();
        private TextBuffer shipFromCandidates = new TextBuffer();
        private TextBuffer shipFromCountry = new TextBuffer();
        private TextBuffer senderTown = new TextBuffer();
        private TextBuffer pickupDate = new TextBuffer();
        private TextBuffer declaredValue = new TextBuffer();
        private TextBuffer shipmentWeight = new TextBuffer();
        private TextBuffer rateCurrency = new TextBuffer();
        /// <summary>
        /// Verbal confirmation name and phone are optional; a package option is written only when
        /// both are non-empty.
        /// </summary>
        private TextBuffer verbalConfirmationName = new TextBuffer();
        private TextBuffer verbalConfirmationPhone = new TextBuffer();

        /// <summary>
        /// Constructs the object and resets its properties.
        /// </summary>
        public ShippingQuote(object sender, object arg):base(sender,arg)
        {
            // The base constructor runs first, so base state exists before Reset clears this
            // class's fields.
            Host = sender as IEngineHost;
            // Any EngineException thrown by Reset during construction is swallowed, so
            // construction does not fail on it.
            try
            {
                Reset();
            }
            catch (EngineException)
            {}
        }
        private string GetClassificationCode(int i)
        {
            // Turns a customer type from 0 to 3 into the CustomerClassification code; type 4 never
            // gets here.
            return FreightCodeTables.GetBillingCode(i);
        }


        /******Properties*******************************************/
        /// <summary>
        /// Results
        /// </summary>	
        public new ItemList GetReferenceNumber()
        {
            // Returns the Results list itself, so callers see rate or transit entries as the last
            // submit left them.
            return Results;
        }
        /// <summary>
        /// CustomerType
        /// </summary>	
        public int CustomerType()
        {
            return customerType;
        }
        /// <summary>
        /// Disclaimer
        /// </summary>	
        public new string GetCredentials()
        {
            // Returns the disclaimer text parsed from the last transit response, or the empty
            // value set by Reset.
            return disclaimer.k();
        }
        /// <summary>
        /// AutoDuty
        /// </summary>	
        public string DutyStatus()
        {
            return dutyStatus.k();
        }
        /// <summary>
        /// MaxRecords
        /// </summary>	
        public int MaxRecords()
        {
            return maxRecords;
        }
        /// <summary>
        /// ShipmentIndex
        /// </summary>	
        public int ShipmentIndex()
        {
            return shipmentIndex;
        }
        /// <summary>
        /// ShipTo candidates
        /// </summary>	
        public new string GetShipToAddress()
        {
            // Returns the ship-to candidate text, not an address.
            return shipToCandidates.k();
        }
        /// <summary>
        /// RecipientCountry
        /// </summary>	
        public string ShipToCountry()
        {
            return shipToCountry.k();
        }
        /// <summary>
        /// RecipientTown
        /// </summary>	
        public new string GetShipFromAddress()
        {
            // Returns recipientTown; SubmitTransitRequest writes this value as the ship-to town.
            return recipientTown.k();
        }
        /// <summary>
        /// ServiceType
        /// </summary>	
        public int ServiceType()
        {
            // Returns packageTotal, which also picks Shop or Rate in the rate request, the Service
            // element and the OZS override in WritePackages.
            return packageTotal;
        }
        /// <summary>
        /// ShipFrom candidates
        /// </summary>	
        public string ShipFromCandidates()
        {
            return shipFromCandidates.k();
        }
        /// <summary>
        /// SenderCountry
        /// </summary>	
        public string ShipFromCountry()
        {
            return shipFromCountry.k();
        }
        /// <summary>
        /// SenderTown
        /// </summary>	
        public string SenderTown()
        {
            return senderTown.k();
        }
        /// <summary>
        /// PickupDate
        /// </summary>	
        public new string GetCodAmount()
        {
            // Returns the pickup date; WritePickupDate reads it here and fills in today's date
            // when it is empty.
            return pickupDate.k();
        }
        /// <summary>
        /// PackageDeclaredValue
        /// </summary>	
        public string DeclaredValue()
        {
            return declaredValue.k();
        }
        /// <summary>
        /// ShipmentWeight
        /// </summary>	
        public string ShipmentWeight()
        {
            return shipmentWeight.k();
        }
        /// <summary>
        /// RateCurrency
        /// </summary>	
        public string RateCurrency()
        {
            return rateCurrency.k();
        }
        /// <summary>
        /// CustomerType
        /// </summary>	
        public new void GetPickupName(int Value)
        {
            // Accepts only 0 to 4: for example 4 is stored, while 5 or -1 throws EngineException
            // 528 and leaves the field unchanged.
            if (!(Value >= 0 && Value < 5))
            {
                throw new EngineException(528, "Customer Type is invalid.");
            }
            customerType = Value;
        }
        /// <summary>
        /// MaxRecords
        /// </summary>	
        public void SetMaxRecords(int Value)
        {
            // No range check here; any int, including 0 or a negative, is stored and, unless it is
            // 35, sent as MaximumListSize.
            maxRecords = Value;
        }
        /// <summary>
        /// ShipmentIndex
        /// </summary>	
        public new void GetContainerName(int Value)
        {
            int i;
            // The index is stored and used only after a rate response has filled Results;
            // otherwise the call does nothing.
            if (Results.r() > 0)
            {
                shipmentIndex = Value;
                // Refreshes every package's charges from the chosen RatedShipment; the position
                // index i is passed through as the RatedPackage index.
                for (i = 0; i < packages.r(); i++)
                {
                    FillPackageCharges(Value, i);
                }
            }
        }
        /// <summary>
        /// RecipientTown
        /// </summary>
        public void SetRecipientTown(string Value)
        {
            recipientTown.V(Value);
        }
        /// <summary>
        /// ServiceType
        /// </summary>
        public new void GetDestinationName(int Value)
        {
            // The check never throws, so every value is stored: service types 35 to 39 and 61 to 65
            // (Mail Innovations, SurePost, Worldwide Express Freight) are valid besides 0 and 40 to 60.
            if (!(!(Value != 0 && Value < 40) || Value <= 60))
            {
                throw new EngineException(528, "Service Type is invalid.");
            }
            // The service type lives in the inherited packageTotal field, which ServiceType()
            // reads back.
            packageTotal = Value;
        }
        /// <summary>
        /// SenderTown
        /// </summary>	
        public void SetSenderTown(string Value)
        {
            senderTown.V(Value);
        }
        /// <summary>
        /// PickupDate
        /// </summary>	
        public void SetPickupDate(string Value)
        {
            pickupDate.V(Value);
        }
        public void SetDeclaredValue(string Value)
        {
            declaredValue.V(Value);
        }
        public void SetShipmentWeight(string Value)
        {
            shipmentWeight.V(Value);
        }
        public void SetRateCurrency(string Value)
        {
            rateCurrency.V(Value);
        }

        private void BuildResponsePath(string element, TextBuffer path)
        {
            // With useSoap set and element "RateResponse", the path becomes
            // "/Envelope/Body/RateResponse/"; without it, "/RatingServiceSelectionResponse/".
            // Every response lookup in this class that goes through this helper relies on that
            // trailing slash.
            path.V(useSoap ? "/Envelope/Body/" : "/");
            path.k(element);
            path.k("/");
        }

        private void FillPackageCharges(int shipment, int index)
        {
            TextBuffer path = new TextBuffer();
            BuildResponsePath((useSoap == true ? "RateResponse" : "RatingServiceSelectionResponse"), path);
            // shipment and index are zero-based, while L and H take one-based occurrence numbers;
            // for example shipment 0 is sent as 1, and 1 is taken off the result.
            int shipmentPos = L(path.k(), "RatedShipment", shipment + 1) - 1;
            // The package search starts just after the shipment position, so the RatedPackage is
            // looked up inside the chosen RatedShipment.
            int packagePos = H(path.k(), shipmentPos + 1, "RatedPackage", index + 1) - 1;
            Package package = (Package)packages.C(index);
            TextBuffer packagePath = new TextBuffer();
            ResponseReader.jt("/");
            package.an(this.m(path.k(), shipmentPos, packagePos, "/TotalCharges/MonetaryValue"));
            package.k(this.m(path.k(), shipmentPos, packagePos, "/TransportationCharges/MonetaryValue"));
            package.aB(this.m(path.k(), shipmentPos, packagePos, "/ServiceOptionsCharges/MonetaryValue"));
            // Fills packagePath from the shipment and package positions, shifted back to
            // one-based, and then hands it to the package through aF.
            k(path.k(), packagePath, shipmentPos + 1, packagePos + 1);
            package.aF(packagePath.k());
        }

        private string GetRatedShipmentValue(string s, int i)
        {
            TextBuffer path = new TextBuffer();
            BuildResponsePath((useSoap == true ? "RateResponse" : "RatingServiceSelectionResponse"), path);
            // i is zero-based; L gets i + 1, and the result minus one selects the RatedShipment,
            // under which y reads the relative path s.
            return (this.y(path.k(), L(path.k(), "RatedShipment", i + 1) - 1, s));
        }

        private string GetTransitValue(string s)
        {
            TextBuffer path = new TextBuffer();
            BuildResponsePath("TimeInTransitResponse", path);
            // Reads a single value under the TimeInTransitResponse root, so transit lookups take
            // no index.
            return this.s(path.k(), s);
        }

        /// <summary>
        /// RatesWarning
        /// </summary>	
        public string RatingWarning()
        {
            // Reads the warning from the fixed path under RatingServiceSelectionResponse, without
            // the SOAP envelope prefix that BuildResponsePath adds.
            return U("/RatingServiceSelectionResponse/RatedShipment/RatedShipmentWarning");
        }

        /// <summary>
        /// Initializes any properties that are not set in the initializer.
        /// </summary>
        public override void Reset()
        {
            // Base state is reset first, then both addresses are cleared, before this class's own
            // defaults are applied.
            base.Reset();
            base.shipToAddress.Lk();
            shipFromAddress.Lk();
            customerType = 0;
            shipmentIndex = 0;
            disclaimer.l();
            dutyStatus.V("Dutiable");
            maxRecords = 35;
            // Clearing the packages list also clears the charges GetContainerName would fill in.
            packages.Clear();
            shipToCandidates.l();
            shipToCountry.l();
            recipientTown.l();
            shipFromCandidates.l();
            shipFromCountry.l();
            senderTown.l();
            pickupDate.l();
            // The defaults are a declared value of "0.00", a shipment weight of "1.0" and the rate
            // currency "USD"; these are written as they stand unless a caller changes them.
            declaredValue.V("0.00");
            shipmentWeight.V("1.0");
            Results.Clear();	//discard any previous response(s)
            SetRateCurrency("USD");
            verbalConfirmationName.l();		//optional
            verbalConfirmationPhone.l();	//optional
        }

        /// <summary>
        /// Makes request to TimeInTransit service.
        /// </summary>
        public void SubmitTransitRequest()
        {
            //first, build the TTIR request
            XmlWriter request = new XmlWriter();
            // Reused later to collect the candidate lists from the response.
            TextBuffer buffer = new TextBuffer();
            //Discard any previous responses
            Results.Clear();

            //start building request

            WriteRequestStart(request, "TimeInTransitRequest", "http://www.ups.com/XMLSchema/XOLTWS/tnt/v1.0");
            // The XML form needs a RequestAction element; the SOAP form writes an empty string
            // here.
            request.k(useSoap ? "" : "<RequestAction>TimeInTransit</RequestAction>\r\n");
            request.k("<TransactionReference>\r\n");
            request.k("<CustomerContext>TimeInTransit Request</CustomerContext>\r\n");
            request.k("</TransactionReference>\r\n");
            request.k("</Request>\r\n");
            // The SOAP form uses ShipFrom and ShipTo with Address and Town/City elements; the XML
            // form uses TransitFrom and TransitTo with PoliticalDivision elements; both carry the
            // same values.
            if (useSoap)
            {
                //version 2 TTIR
                //ship from
                request.k("<ShipFrom>\r\n");
                request.k("<Address>\r\n");
                // SenderTown(), then the ship-from address's J, R, P and s values, fill Town,
                // City, StateProvinceCode, CountryCode and PostalCode.
                request.i("Town", SenderTown());
                request.i("City", shipFromAddress.J());
                request.i("StateProvinceCode", shipFromAddress.R());
                request.e("CountryCode", shipFromAddress.P(), true);
                request.i("PostalCode", shipFromAddress.s());
                request.k("</Address>\r\n");
                request.k("</ShipFrom>\r\n");
                //ship to
                request.k("<ShipTo>\r\n");
                request.k("<Address>\r\n");
                // The ship-to town comes from GetShipFromAddress(), which returns recipientTown.
                request.i("Town", GetShipFromAddress());
                request.i("City", base.shipToAddress.J());
                request.i("StateProvinceCode", base.shipToAddress.R());
                request.e("CountryCode", base.shipToAddress.P(), true);
                request.i("PostalCode", base.shipToAddress.s());
                // The residential flag is sent only for the destination, never for the origin.
                if (base.shipToAddress.LL())
                {
                    request.k("<ResidentialAddressIndicator/>\r\n");
                }
                request.k("</Address>\r\n");
                request.k("</ShipTo>\r\n");
                //pickup
                request.k("<Pickup>\r\n");
                // In the SOAP form the pickup date goes inside Pickup; the XML form writes it
                // later through WritePickupDate.
                request.B("Date", pickupDate, true);
                request.k("</Pickup>\r\n");
            }
            else
            {
                //version 1 TTIR
                //ship from
                request.k("<TransitFrom>\r\n");
                request.k("<AddressArtifactFormat>\r\n");
                request.i("PoliticalDivision3", SenderTown());
                request.i("PoliticalDivision2", shipFromAddress.J());
                request.i("PoliticalDivision1", shipFromAddress.R());
                request.e("CountryCode", shipFromAddress.P(), true);
                request.i("PostcodePrimaryLow", shipFromAddress.s());
                request.k("</AddressArtifactFormat>\r\n");
                request.k("</TransitFrom>\r\n");
                //ship to
                request.k("<TransitTo>\r\n");
                request.k("<AddressArtifactFormat>\r\n");
                request.i("PoliticalDivision3", GetShipFromAddress());
                request.i("PoliticalDivision2", base.shipToAddress.J());
                request.i("PoliticalDivision1", base.shipToAddress.R());
                request.e("CountryCode", base.shipToAddress.P(), true);
                request.i("PostcodePrimaryLow", base.shipToAddress.s());
                if (base.shipToAddress.LL())
                {
                    request.k("<ResidentialAddressIndicator/>\r\n");
                }
                request.k("</AddressArtifactFormat>\r\n");
                request.k("</TransitTo>\r\n");
            }
            request.k("<ShipmentWeight>\r\n");
            request.k("<UnitOfMeasurement>\r\n");
            // The weight unit comes from GetPackageDescription() and the weight from
            // ShipmentWeight(), which is "1.0" after Reset.
            request.i("Code", GetPackageDescription());
            request.k("</UnitOfMeasurement>\r\n");
            request.i("Weight", ShipmentWeight());
            request.k("</ShipmentWeight>\r\n");
            request.k("<InvoiceLineTotal>\r\n");
            // The invoice total pairs the base currency code with the declared value, which is
            // "0.00" after Reset.
            request.i("CurrencyCode", GetCurrencyCode());
            request.i("MonetaryValue", DeclaredValue());
            request.k("</InvoiceLineTotal>\r\n");
            if (!useSoap)
            {
                // In the XML form this may also store today's date into pickupDate when none was
                // set.
                WritePickupDate(request);	//pickup date (optional)
            }
            // pickupSet is the flag read and written through the "Documents" option.
            if (pickupSet)
            {
                request.k("<DocumentsOnlyIndicator/>\r\n");
            }
            // The list size is sent only when it differs from the Reset default of 35.
            if (MaxRecords() != 35)
            {
                request.E("MaximumListSize", maxRecords);
            }
            if (useSoap)
            {
                // Saturday delivery information is requested only in the SOAP form, and only when
                // the RequestBase.WX bit is set in optionFlags.
                if ((optionFlags & RequestBase.WX) != 0L)
                {
                    request.k("<SaturdayDeliveryInfoRequestIndicator/>\r\n");
                }
            }

            WriteRequestEnd(request, "TimeInTransitRequest");	//send it

            TextBuffer url = new TextBuffer();
            // The service URL comes from the credentials; if ii finds no "TimeInTransit" in it,
            // error 102 is thrown before anything is sent.
            url.V(credentials.T());	//service url
            if (!url.ii("TimeInTransit"))
            {
                throw new EngineException(102, "Invalid server URL.");
            }

            // Sends the built request text; the response must be in place before ParseResponse and
            // the value reads below.
            PrepareTrackingRequest(request.k());

            // Parse XML response
            ParseResponse((useSoap) ? "/Envelope/Body/Fault/detail/Errors/" : "/TimeInTransitResponse/Response/");	//starting node

            // The response overwrites the caller's inputs: pickup date, towns, addresses, country
            // names and weight all take the values the service echoes back.
            SetPickupDate(GetTransitValue("/PickupDate"));
            if (useSoap)
            {
                //process XML response
                SetSenderTown(GetTransitValue("/ShipFrom/Address/Town"));
                shipFromAddress.Kc(GetTransitValue("/ShipFrom/Address/City"));
                shipFromAddress.KQ(GetTransitValue("/ShipFrom/Address/StateProvinceCode"));
                shipFromAddress.KH(GetTransitValue("/ShipFrom/Address/CountryCode"));
                shipFromCountry.V(GetTransitValue("/ShipFrom/Address/Country"));
                shipFromAddress.Kr(GetTransitValue("/ShipFrom/Address/PostalCode"));
                SetRecipientTown(GetTransitValue("/ShipTo/Address/Town"));
                base.shipToAddress.Kc(GetTransitValue("/ShipTo/Address/City"));
                base.shipToAddress.KQ(GetTransitValue("/ShipTo/Address/StateProvinceCode"));
                base.shipToAddress.KH(GetTransitValue("/ShipTo/Address/CountryCode"));
                shipToCountry.V(GetTransitValue("/ShipTo/Address/Country"));
                base.shipToAddress.Kr(GetTransitValue("/ShipTo/Address/PostalCode"));
                SetShipmentWeight(GetTransitValue("/ShipmentWeight/Weight"));
            }
            else
            {
                //process XML response
                SetSenderTown(GetTransitValue("/TransitFrom/AddressArtifactFormat/PoliticalDivision3"));
                shipFromAddress.Kc(GetTransitValue("/TransitFrom/AddressArtifactFormat/PoliticalDivision2"));
                shipFromAddress.KQ(GetTransitValue("/TransitFrom/AddressArtifactFormat/PoliticalDivision1"));
                shipFromAddress.KH(GetTransitValue("/TransitFrom/AddressArtifactFormat/CountryCode"));
                shipFromCountry.V(GetTransitValue("/TransitFrom/AddressArtifactFormat/Country"));
                shipFromAddress.Kr(GetTransitValue("/TransitFrom/AddressArtifactFormat/PostcodePrimaryLow"));
                SetRecipientTown(GetTransitValue("/TransitTo/AddressArtifactFormat/PoliticalDivision3"));
                base.shipToAddress.Kc(GetTransitValue("/TransitTo/AddressArtifactFormat/PoliticalDivision2"));
                base.shipToAddress.KQ(GetTransitValue("/TransitTo/AddressArtifactFormat/PoliticalDivision1"));
                base.shipToAddress.KH(GetTransitValue("/TransitTo/AddressArtifactFormat/CountryCode"));
                shipToCountry.V(GetTransitValue("/TransitTo/AddressArtifactFormat/Country"));
                base.shipToAddress.Kr(GetTransitValue("/TransitTo/AddressArtifactFormat/PostcodePrimaryLow"));
                SetShipmentWeight(GetTransitValue("/ShipmentWeight/Weight"));
            }
            // MaximumListSize is parsed only when R reports a positive result for it, so an absent
            // value leaves maxRecords as sent.
            if (((IConfigurable)this).R(GetTransitValue("/MaximumListSize")) > 0)
            {
                // int.Parse throws on text that is not a whole number.
                SetMaxRecords(int.Parse(GetTransitValue("/MaximumListSize")));
            }

            disclaimer.V(GetTransitValue("/Disclaimer"));	//parse the disclaimers

            // Each branch reads AutoDutyCode again and tests it with y against one two-digit code;
            // when none of 01 to 09 matches, dutyStatus keeps its earlier label.
            if (y(GetTransitValue("/AutoDutyCode"), "01") == 0)
            {
                dutyStatus.V("Dutiable");
            }
            else if (y(GetTransitValue("/AutoDutyCode"), "02") == 0)
            {
                dutyStatus.V("Non-Dutiable");
            }
            else if (y(GetTransitValue("/AutoDutyCode"), "03") == 0)
            {
                dutyStatus.V("Low-value");
            }
            else if (y(GetTransitValue("/AutoDutyCode"), "04") == 0)
            {
                dutyStatus.V("Courier Remission");
            }
            else if (y(GetTransitValue("/AutoDutyCode"), "05") == 0)
            {
                dutyStatus.V("Gift");
            }
            else if (y(GetTransitValue("/AutoDutyCode"), "06") == 0)
            {
                dutyStatus.V("Military");
            }
            else if (y(GetTransitValue("/AutoDutyCode"), "07") == 0)
            {
                dutyStatus.V("Exception");
            }
            else if (y(GetTransitValue("/AutoDutyCode"), "08") == 0)
            {
                dutyStatus.V("Line Release");
            }
            else if (y(GetTransitValue("/AutoDutyCode"), "09") == 0)
            {
                dutyStatus.V("Section 321 Low Value");
            }

            //get any candidate items
            if (useSoap)
            {
                //version 2 TTIR
                int candidatecount = this.i("/TimeInTransitResponse", "CandidateResponse");
                if (candidatecount > 0)
                {
                    int cipcount;
                    cipcount = this.i("/TimeInTransitResponse/CandidateResponse/ShipToList", "Candidate");
                    if (cipcount > 0)
                    {
                        // The buffer is emptied first, so when V throws an EngineException that is
                        // swallowed, the candidate field gets whatever V wrote before the throw,
                        // or empty text.
                        buffer.V("");
                        try
                        {
                            V("/TimeInTransitResponse/CandidateResponse/ShipToList/", buffer);  //string
                        }
                        catch (EngineException)
                        {
                        }
                        shipToCandidates.V(buffer.k());
                    }
                    int cifcount = this.i("/TimeInTransitResponse/CandidateResponse/ShipFromList", "Candidate");
                    if (cifcount > 0)
                    {
                        buffer.V("");
                        try
                        {
                            V("/TimeInTransitResponse/CandidateResponse/ShipFromList/", buffer);  //string
                        }
                        catch (EngineException)
                        {
                        }
                        shipFromCandidates.V(buffer.k());
                    }
                }
            }
            else
            {
                //version 1 TTIR
                int cipcount;
                // In the XML form, candidates sit directly under TransitToList and
                // TransitFromList.
                cipcount = this.i("/TimeInTransitResponse/TransitToList", "Candidate");
                if (cipcount > 0)
                {
                    buffer.V("");
                    try
                    {
                        V("/TimeInTransitResponse/TransitToList/", buffer);  //string
                    }
                    catch (EngineException)
                    {
                    }
                    shipToCandidates.V(buffer.k());
                }
                int cifcount = this.i("/TimeInTransitResponse/TransitFromList", "Candidate");
                if (cifcount > 0)
                {
                    buffer.V("");
                    try
                    {
                        V("/TimeInTransitResponse/TransitFromList/", buffer);  //string
                    }
                    catch (EngineException)
                    {
                    }
                    shipFromCandidates.V(buffer.k());
                }
            }

            TextBuffer new_path = new TextBuffer();
            BuildResponsePath("TimeInTransitResponse/TransitResponse", new_path);
            // Each ServiceSummary becomes one Results entry, in response order; zero summaries
            // leave Results empty after the earlier Clear.
            int count = this.i(new_path.k(), "ServiceSummary");

            // parse: TransitResponse/ServiceSummary
            for (int i = 0; i < count; i++) //each returned type of service
            {
                TextBuffer dtemp = new TextBuffer();		//string
                AddOnInfo toBeAdded = new AddOnInfo();

                // The raw service code is classified together with the origin and destination
                // country codes from P(), so the stored code depends on the route.
                int bCode = UpsRequest.ClassifyService(GetServiceSummaryValue("/Service/Code", i), shipFromAddress.P(), base.shipToAddress.P());
                toBeAdded.Xq(bCode); // Service Code
                toBeAdded.Xy(GetServiceSummaryValue("/Service/Description", i));	
                // Guaranteed
                if (useSoap)
                {
                    // The SOAP form signals a guarantee by the presence of GuaranteedIndicator, so
                    // the path is built with the ServiceSummary position in brackets; for i = 0
                    // that is L(..., 1) - 1. jK then decides "True" or "False".
                    TextBuffer path = new TextBuffer();
                    path.V(new_path.k());
                    path.k("[");
                    path.l(L(new_path.k(), "ServiceSummary", i + 1) - 1);
                    path.k("]/GuaranteedIndicator");
                    if (ResponseReader.jK(path.k()))
                    {
                        toBeAdded.Xp("True");
                    }
                    else
                        toBeAdded.Xp("False");
                }
                else
                {
                    // The XML form copies the guarantee's description text as it stands instead of
                    // "True" or "False".
                    toBeAdded.Xp(GetServiceSummaryValue("/Guaranteed/Description", i));
                }

                toBeAdded.y(GetServiceSummaryValue("/EstimatedArrival/CustomerCenterCutoff", i));
                // The numeric fields go through dtemp and its J() before being stored; business
                // transit days are read from a different element name in each form.
                dtemp.V(GetServiceSummaryValue((useSoap == true ? "/EstimatedArrival/BusinessDaysInTransit" : "/EstimatedArrival/BusinessTransitDays"), i));
                toBeAdded.T(dtemp.J());
                toBeAdded.Xr(GetServiceSummaryValue("/EstimatedArrival/TotalTransitDays", i));
                dtemp.V(GetServiceSummaryValue("/EstimatedArrival/RestDays", i));
                toBeAdded.Xb(dtemp.J());
                dtemp.V(GetServiceSummaryValue("/EstimatedArrival/HolidayCount", i));
                toBeAdded.XA(dtemp.J());
                dtemp.V(GetServiceSummaryValue("/EstimatedArrival/DelayCount", i));
                toBeAdded.i(dtemp.J());
                toBeAdded.XX(GetServiceSummaryValue("/EstimatedArrival/DayOfWeek", i));
                toBeAdded.Xu(GetServiceSummaryValue((useSoap == true ? "/EstimatedArrival/Arrival/Date" : "/EstimatedArrival/Date"), i));
                toBeAdded.XE(GetServiceSummaryValue((useSoap == true ? "/EstimatedArrival/Arrival/Time" : "/EstimatedArrival/Time"), i));
                // PICKUP information
                toBeAdded.XW(GetServiceSummaryValue((useSoap == true ? "/EstimatedArrival/Pickup/Date" : "/EstimatedArrival/PickupDate"), i));
                // The newer format reads Pickup/Date and Pickup/Time. The older format reads
                // PickupDate and PickupTime.
                toBeAdded.XO(GetServiceSummaryValue((useSoap == true ? "/EstimatedArrival/Pickup/Time" : "/EstimatedArrival/PickupTime"), i));
                // Every field set on the entry above is filled even when its element is absent,
                // with whatever the lookup returns for it.
                Results.Add(toBeAdded);

            }
        }
        private string GetServiceSummaryValue(string s, int i)
        {
            TextBuffer new_path = new TextBuffer();
            BuildResponsePath("TimeInTransitResponse/TransitResponse", new_path);
            // Same indexing as GetRatedShipmentValue: zero-based i goes to L as i + 1, and 1 is
            // taken off the result to pick the ServiceSummary.
            return (this.y(new_path.k(), L(new_path.k(), "ServiceSummary", i + 1) - 1, s));
        }

        private void WritePickupDate(XmlWriter writer)
        {
            // When R reports zero for the stored pickup date, today's date is stored as yyyyMMdd
            // before writing; that value remains in pickupDate after the request.
            if (((IConfigurable)this).R(this.GetCodAmount()) == 0)	//default
            {
                SetPickupDate(System.DateTime.Now.ToString("yyyyMMdd"));
            }
            // The element is opened with k and a false argument, filled with the stored date and
            // closed with C.
            writer.k("PickupDate", false);
            writer.k(this.GetCodAmount());
            writer.C("PickupDate");
        }

        /// <summary>
        /// Sets up the ServiceSelection request for submission.
        /// </summary>
        public void SubmitRateRequest()
        {
            XmlWriter writer = new XmlWriter();

            // Clearing here drops the old entries even if sending or parsing fails later;
            // ParseRateResponse clears the list again.
            Results.Clear();
            WriteRequestStart(writer, (useSoap == true ? "RateRequest" : "RatingServiceSelectionRequest"), "http://www.ups.com/XMLSchema/XOLTWS/Rate/v1.1");
            writer.R("TransactionReference");
            writer.i("CustomerContext", "Rate Request");
            writer.C("TransactionReference");
            writer.k(useSoap ? "" : "<RequestAction>Rate</RequestAction>\r\n");
            // With service type 0, the request asks for all services ("Shop"); any other service
            // type asks for a single rate.
            writer.i("RequestOption", (ServiceType() == 0 ? "Shop" : "Rate"));
            writer.C("Request");
            //Pickup
            if (GetPickupType() != 6)
            {
                writer.R("PickupType");
                writer.i("Code", GetOriginName(GetPickupType()));
                writer.C("PickupType");
            }

            // When R reports zero for the shipper's city, state and postal code, the shipper
            // address is replaced by the ship-from address, and that replacement stays after the
            // call.
            if (((IConfigurable)this).R(base.shipperAddress.J()) == 0 && ((IConfigurable)this).R(base.shipperAddress.R()) == 0 && ((IConfigurable)this).R(base.shipperAddress.s()) == 0)
            {
                base.shipperAddress = shipFromAddress;
            }
            // Type 4 sends no classification; types 0 to 3 are mapped by GetClassificationCode.
            if (CustomerType() != 4)
            {
                writer.R("CustomerClassification");
                writer.i("Code", GetClassificationCode(CustomerType()));
                writer.C("CustomerClassification");
            }

            writer.R("Shipment");
            writer.R("Shipper");
            // The ShipperNumber comes from credentials.E().
            writer.i("ShipperNumber", credentials.E());
            this.WriteAddress(writer, base.shipperAddress);
            writer.C("Shipper");
            writer.R("ShipTo");
            // Only ShipTo uses the residential overload; Shipper and ShipFrom never carry the
            // indicator.
            WriteAddress(writer, base.shipToAddress, true);
            writer.C("ShipTo");
            writer.R("ShipFrom");
            this.WriteAddress(writer, shipFromAddress);
            writer.C("ShipFrom");
            // The service code is mapped from packageTotal and both country codes, and the
            // description from GetServiceName.
            if (ServiceType() != 0)	//if a service was explicitly asked for
            {
                writer.R("Service");
                writer.i("Code", UpsRequest.MapServiceCode(packageTotal, shipFromAddress.P(), base.shipToAddress.P(), true));
                writer.i("Description", UpsRequest.GetServiceName(packageTotal));
                writer.C("Service");
            }
            if (GetPickupSet())
            {
                writer.d((useSoap == true ? "DocumentsOnlyIndicator" : "DocumentsOnly"));
            }

            // NumOfPieces is the count of the packages list, matching the Package elements
            // WritePackages writes next.
            int numOfPackages = packages.r();
            writer.E("NumOfPieces", numOfPackages);
            WritePackages(writer);

            //Service Options
            writer.R("ShipmentServiceOptions");
            WriteShipmentServiceOptions(writer);
            writer.C("ShipmentServiceOptions");	//END

            // Negotiated rates are asked for under ShipmentRatingOptions in the SOAP form and
            // RateInformation in the XML form, and are read back by ParseRateResponse.
            if (includeNegotiatedRates)
            {
                writer.R((useSoap == true ? "ShipmentRatingOptions" : "RateInformation"));
                writer.d("NegotiatedRatesIndicator");
                writer.C((useSoap == true ? "ShipmentRatingOptions" : "RateInformation"));
            }

            writer.C("Shipment");

            WriteRequestEnd(writer, (useSoap == true ? "RateRequest" : "RatingServiceSelectionRequest"));	//send it

            PrepareTrackingRequest(writer.k());

            // Parse XML response
            ParseResponse((useSoap == true ? "/Envelope/Body/Fault/detail/Errors/" : "/RatingServiceSelectionResponse/Response/"));	//starting node
            // Must run after ParseResponse, because it reads from the response that call prepared.
            ParseRateResponse();
        }

        private void WriteShipmentServiceOptions(XmlWriter writer)
        {
            WriteOptions(writer);
            // Shipment-level COD uses -1, while WritePackages calls WriteCod with each package
            // index.
            WriteCod(writer, -1);	//-1, all packages
        }

        private void ParseRateResponse()
        //parse the ServiceSelection response
        {
            Results.Clear();

            TextBuffer path = new TextBuffer();
            BuildResponsePath((useSoap == true ? "RateResponse" : "RatingServiceSelectionResponse"), path);
            // Each RatedShipment becomes one Results entry, in response order.
            int count = this.i(path.k(), "RatedShipment");
            for (int i = 0; i < count; i++) //each returned type of service
            {
                AddOnInfo RRD = new AddOnInfo();

                // The service code is classified with both country codes and a true flag, and the
                // display name is looked up again from the stored entry's iW() value.
                int bCode = UpsRequest.ClassifyPackageType(GetRatedShipmentValue("/Service/Code", i), shipFromAddress.P(), base.shipToAddress.P(), true);
                RRD.Xq(bCode);
                RRD.Xy(UpsRequest.GetServiceName(RRD.iW()));
                RRD.Xd(GetRatedShipmentValue("/TransportationCharges/MonetaryValue", i));
                RRD.XG(GetRatedShipmentValue("/ServiceOptionsCharges/MonetaryValue", i));
                RRD.Xn(GetRatedShipmentValue("/TotalCharges/MonetaryValue", i));
                // The negotiated total uses a different path in each form and stays as the lookup
                // returns it when no negotiated rates came back.
                RRD.s(GetRatedShipmentValue((useSoap == true ? "/NegotiatedRateCharges/TotalCharge/MonetaryValue" : "/NegotiatedRates/NetSummaryCharges/GrandTotal/MonetaryValue"), i));
                RRD.XE(GetRatedShipmentValue((useSoap == true ? "/GuaranteedDelivery/DeliveryByTime" : "/ScheduledDeliveryTime"), i));
                RRD.Xr(GetRatedShipmentValue((useSoap == true ? "/GuaranteedDelivery/BusinessDaysInTransit" : "/GuaranteedDaysToDelivery"), i));

                Results.Add(RRD);
            }

            // The rate currency is taken only from the first shipment's transportation charges;
            // with no shipments it keeps its previous value.
            if (count > 0)
            {
                SetRateCurrency(GetRatedShipmentValue("/TransportationCharges/CurrencyCode", 0));
            }
        }

        private void WriteAddress(XmlWriter writer, AddressData address)
        {
            // Non-residential overload, used for Shipper and ShipFrom.
            WriteAddress(writer, address, false);
        }

        private void WriteAddress(XmlWriter writer, AddressData address, bool residential)
        {
            writer.R("Address");
            // City and CountryCode go through e with a true argument, while the address lines,
            // state and postal code go through i.
            writer.i("AddressLine1", address.k());
            writer.i("AddressLine2", address.v());
            writer.e("City", address.J(), true);
            writer.i("StateProvinceCode", address.R());
            writer.i("PostalCode", address.s());
            writer.e("CountryCode", address.P(), true);
            // The indicator needs both the caller's flag and the address's own LL() to be true.
            if (residential && address.LL())
            {
                writer.k("<ResidentialAddressIndicator/>\r\n");
            }
            writer.C("Address");
        }

        private void WritePackages(XmlWriter writer)
        {
            // packageDescription holds the weight unit; it is saved, reset before each package and
            // restored after the loop, so one package's OZS override does not carry over to the
            // next package or to later requests.
            TextBuffer savedUnit = new TextBuffer();
            savedUnit.V(packageDescription.k());

            for (int i = 0; i < packages.r(); i++)
            {
                Package package = (Package)packages.C(i);	//package
                packageDescription.V(savedUnit.k());

                //UPS only supports the "OZS" unit of measurement in the SurePost and Mail Innovations services
                if (packageTotal == 62 || packageTotal == 35)
                {
                    packageDescription.V("OZS");
                }
                else if (packageTotal == 37)
                {
                    if (package.YQ() == 38 || package.YQ() == 39 || package.YQ() == 44)
                    {
                        packageDescription.V("OZS");
                    }
                }

                writer.R("Package");
                writer.R("PackagingType");
                // Packaging code and description both come from the package's YQ() value.
                writer.e("Code", base.GetDestinationName(package.YQ()), true);
                writer.e("Description", GetCountryName(package.YQ()), true);
                writer.C("PackagingType");
                // Dimensions are written only when all three are positive; a zero in any of them
                // leaves the whole Dimensions element out.
                if (package.Yw() > 0 && package.FU() > 0 && package.YF() > 0)
                {
                    writer.R("Dimensions");
                    writer.R("UnitOfMeasurement");
                    string unit = "";
                    // The length unit follows the weight unit: LBS or OZS give inches, any other
                    // unit gives centimetres.
                    if (this.y(GetPackageDescription(), "LBS") == 0 || this.y(GetPackageDescription(), "OZS") == 0 )
                    {
                        unit = "IN";
                    }
                    else
                    {
                        unit = "CM";
                    }
                    writer.i("Code", unit);
                    writer.C("UnitOfMeasurement");
                    writer.E("Length", package.Yw());
                    writer.E("Width", package.FU());
                    writer.E("Height", package.YF());
                    writer.C("Dimensions");
                }
                // Packaging type 2 gets no PackageWeight element.
                if (package.YQ() != 2)
                {
                    writer.R("PackageWeight");
                    writer.R("UnitOfMeasurement");
                    writer.i("Code", GetPackageDescription());
                    writer.C("UnitOfMeasurement");
                    writer.e("Weight", package.FX(), true);
                    writer.C("PackageWeight");
                }

                long flags = package.FF();
                // Bit 16 of the package flags adds LargePackageIndicator; bit 64 adds additional
                // handling after the service options.
                if ((flags & 16) != 0)
                {
                    writer.d("LargePackageIndicator");
                }

                writer.R("PackageServiceOptions");

                // The two forms write the package options in a different order and under different
                // names; the order of these calls is the order of the elements in the request.
                if (useSoap)
                {
                    if (package.FO() != 0)
                    {
                        writer.R("DeliveryConfirmation");
                        writer.i("DCISType", GetPaymentName(package.FO()));
                        writer.C("DeliveryConfirmation");
                    }

                    // COD is written only when the amount is non-empty and not zero to two
                    // decimals, so "0.00" is skipped.
                    if (((IConfigurable)this).R(package.w()) > 0 && this.N(package.w(), 2) != 0.00)
                    {
                        WriteCod(writer, i);
                    }

                    // Declared-value type 0 sends DeclaredValue and type 1 sends
                    // ShipperDeclaredValue; any other type sends neither, and a zero amount sends
                    // neither.
                    if (((IConfigurable)this).R(package.YX()) > 0 && this.N(package.YX(), 2) != 0.00 && package.N() == 0)
                    {
                        writer.R("DeclaredValue");
                        writer.i("CurrencyCode", GetCurrencyCode());
                        writer.i("MonetaryValue", package.YX());
                        writer.C("DeclaredValue");
                    }
                    if (((IConfigurable)this).R(package.YX()) > 0 && this.N(package.YX(), 2) != 0.00 && package.N() == 1)
                    {
                        writer.R("ShipperDeclaredValue");
                        writer.i("CurrencyCode", GetCurrencyCode());
                        writer.i("MonetaryValue", package.YX());
                        writer.C("ShipperDeclaredValue");
                    }

                    //verbal confirmation
                    if (((IConfigurable)this).R(verbalConfirmationName.k()) > 0 && ((IConfigurable)this).R(verbalConfirmationPhone.k()) > 0)
                    {
                        // The SOAP form sends only an indicator; the XML form below sends the name
                        // and phone themselves.
                        writer.d("VerbalConfirmationIndicator");
                    }
                }
                else
                {
                    // In the XML form, declared-value type 0 is sent as InsuredValue instead of
                    // DeclaredValue.
                    if (((IConfigurable)this).R(package.YX()) > 0 && this.N(package.YX(), 2) != 0.00 && package.N() == 0)
                    {
                        writer.R("InsuredValue");
                        writer.i("CurrencyCode", GetCurrencyCode());
                        writer.i("MonetaryValue", package.YX());
                        writer.C("InsuredValue");
                    }
                    if (((IConfigurable)this).R(package.w()) > 0 && this.N(package.w(), 2) != 0.00)
                    {
                        WriteCod(writer, i);
                    }
                    if (package.FO() != 0)
                    {
                        writer.R("DeliveryConfirmation");
                        writer.i("DCISType", GetPaymentName(package.FO()));
                        writer.C("DeliveryConfirmation");
                    }

                    if (((IConfigurable)this).R(package.YX()) > 0 && this.N(package.YX(), 2) != 0.00 && package.N() == 1)
                    {
                        writer.R("ShipperDeclaredValue");
                        writer.i("CurrencyCode", GetCurrencyCode());
                        writer.i("MonetaryValue", package.YX());
                        writer.C("ShipperDeclaredValue");
                    }

                    //verbal confirmation
                    if (((IConfigurable)this).R(verbalConfirmationName.k()) > 0 && ((IConfigurable)this).R(verbalConfirmationPhone.k()) > 0)
                    {
                        writer.R("VerbalConfirmation");
                        writer.i("Name", verbalConfirmationName.k());
                        writer.i("PhoneNumber", verbalConfirmationPhone.k());
                        writer.C("VerbalConfirmation");
                    }
                }
                writer.C("PackageServiceOptions");
                if ((flags & 64) != 0)
                {
                    writer.d((useSoap == true ? "AdditionalHandlingIndicator" : "AdditionalHandling"));
                }
                writer.C("Package");

            } //for each package

            // Restores the saved unit after the last package, including when the list is empty.
            packageDescription.V(savedUnit.k());
        }

        protected internal override string GetOptionValue(FieldReader field)
        {
            Package package;
            // Each option name is matched with field.C. When field.r() is true the current value
            // is returned; otherwise the value is written and the method returns an empty string.
            if (field.C("RatesWarning"))
            {
                // RatesWarning, SenderCountryName, RecipientCountryName and RateCurrency are
                // read-only here: a write to them changes nothing and returns an empty string.
                if (field.r())
                {
                    return RatingWarning();
                }
            }
            else if (field.C("CurrencyCode"))
            {
                if (field.r())
                {
                    return GetCurrencyCode();
                }
                SetCurrencyCode(field.w());
            }
            else if (field.C("WeightUnit"))
            {
                if (field.r())
                {
                    return GetPackageDescription();
                }
                SetWeightUnit(field.w());
            }
            else if (field.C("Documents"))
            {
                if (field.r())
                {
                    return pickupSet ? "True" : "False";
                }
                // The Documents flag drives DocumentsOnlyIndicator in the transit request.
                pickupSet = field.h();
            }
            else if (field.C("MaxRecords"))
            {
                if (field.r())
                {
                    return "" + maxRecords;
                }
                // Written straight to the field, with no range check, the same as SetMaxRecords.
                maxRecords = field.e();
            }
            else if (field.C("SenderTown"))
            {
                if (field.r())
                {
                    return senderTown.k();
                }
                senderTown.V(field.w());
            }
            else if (field.C("RecipientTown"))
            {
                if (field.r())
                {
                    return recipientTown.k();
                }
                recipientTown.V(field.w());
            }
            else if (field.C("SenderCountryName"))
            {
                if (field.r())
                {
                    return ShipFromCountry();
                }
            }
            else if (field.C("RecipientCountryName"))
            {
                if (field.r())
                {
                    return ShipToCountry();
                }
            }
            else if (field.C("RateCurrency"))
            {
                if (field.r())
                {
                    return RateCurrency();
                }
            }
            else if (field.C("PackageDeclaredValueType"))
            {
                package = (Package)packages.C(field.t());
                // The package is chosen by field.t() before the read or write, so both act on the
                // same entry of the packages list.
                if (field.r())
                {
                    return "" + package.N();
                }
                package.U(field.e());
            }
            else if (field.C("VerbalConfirmationName"))
            {
                if (field.r())
                {
                    return verbalConfirmationName.k();
                }
                verbalConfirmationName.V(field.w());
            }
            else if (field.C("VerbalConfirmationPhone"))
            {
                if (field.r())
                {
                    return verbalConfirmationPhone.k();
                }
                verbalConfirmationPhone.V(field.w());
            }
            else
            {
                // Names not handled here go to the base class, which handles reads and writes for
                // them.
                return base.GetOptionValue(field);
            }
            return "";
        }
    }
}
