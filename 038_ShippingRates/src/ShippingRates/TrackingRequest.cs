/*
 * Sends tracking and delivery-certificate requests and turns the responses into a list of
 * TrackingEvent objects. It also sets summary fields such as the PIN, signatory name and expected
 * delivery date. mode and getTrackingSummary together choose the request path in RequestTracking
 * and the branch ParseTrackingResponse reads, so both must be set before a request and left
 * unchanged until it has been parsed. Reset clears all of this state, and the constructor also
 * runs it.
 */
namespace ShippingRates
{
    internal sealed class TrackingRequest : IShipDateProvider
    {
        /// <summary>
        /// Set only when the owner implements IEngineComponent; otherwise it stays null.
        /// </summary>
        internal IEngineComponent parentClient;
        private int mode;
        private bool getTrackingSummary;
        private TextBuffer mailingDateTo = new TextBuffer();
        private TextBuffer expectedDeliveryDate = new TextBuffer();
        private TextBuffer mailingDateFrom = new TextBuffer();
        private TextBuffer customerNumber = new TextBuffer();
        private TextBuffer signatoryName = new TextBuffer();
        private TextBuffer pin = new TextBuffer();
        private TextBuffer destinationPostalCode = new TextBuffer();
        /// <summary>
        /// Cleared at the start of each ParseTrackingResponse call, so it holds only the events of
        /// the latest response.
        /// </summary>
        protected internal ItemList events = new ItemList();

        /// <summary>
        /// Reset runs here to set the starting values. An EngineException from it is caught so the
        /// object is still created.
        /// </summary>
        public TrackingRequest(object owner, object settings) : base(owner, settings)
        {
            if (owner is IEngineComponent)
            {
                parentClient = (IEngineComponent)owner;
            }
            try
            {
                Reset();
            }
            catch (EngineException)
            {
            }
        }

        public int GetMode()
        {
            return mode;
        }

        public string GetMailingDateTo()
        {
            return mailingDateTo.k();
        }

        public string GetExpectedDeliveryDate()
        {
            return expectedDeliveryDate.k();
        }

        public string GetDestinationPostalCode()
        {
            return destinationPostalCode.k();
        }

        public string GetMailingDateFrom()
        {
            return mailingDateFrom.k();
        }

        public string GetCustomerNumber()
        {
            return customerNumber.k();
        }

        public string GetSignatoryName()
        {
            return signatoryName.k();
        }

        public string GetPin()
        {
            return pin.k();
        }

        public ItemList GetEvents()
        {
            return events;
        }

        public void SetMode(int value)
        {
            mode = value;
        }

        public void SetMailingDateTo(string value)
        {
            mailingDateTo.V(value);
        }

        public void SetDestinationPostalCode(string value)
        {
            destinationPostalCode.V(value);
        }

        public void SetMailingDateFrom(string value)
        {
            mailingDateFrom.V(value);
        }

        public void SetCustomerNumber(string value)
        {
            customerNumber.V(value);
        }

        /// <summary>
        /// destinationPostalCode is cleared here too, so it does not carry over into later
        /// reference searches.
        /// </summary>
        public override void Reset()
        {
            mode = 0;
            mailingDateTo.l();
            destinationPostalCode.l();
            expectedDeliveryDate.l();
            mailingDateFrom.l();
            customerNumber.l();
            signatoryName.l();
            events.Clear();
            pin.l();
            // With the flag false and mode 0, RequestTracking takes the pin detail path and the
            // parse reads the detail branch.
            getTrackingSummary = false;
            base.Reset();
        }

        /// <summary>
        /// mode 0 with the summary flag takes the pin path ending in "/summary". mode 1 takes the
        /// dnc path ending in "/summary" or "/detail", depending on the flag. mode 2 builds the
        /// reference search query. Every other case, such as mode 0 without the flag or mode 3,
        /// takes the pin path ending in "/detail".
        /// </summary>
        public void RequestTracking(string trackingId)
        {
            TextBuffer path = new TextBuffer();
            if (mode == 0 && getTrackingSummary)
            {
                path.k("vis/track/pin/");
                path.iJ(trackingId);
                path.k("/summary");
            }
            else if (mode == 1)
            {
                path.k("vis/track/dnc/");
                path.iJ(trackingId);
                path.k(getTrackingSummary ? "/summary" : "/detail");
            }
            else if (mode == 2)
            {
                // The reference search always sends mailingDateFrom and mailingDateTo as stored.
                // destinationPostalCode is added only when Q() on its buffer is positive.
                path.k("vis/track/ref/summary?");
                path.k("mailingDateFrom=");
                path.k(mailingDateFrom.k());
                path.k("&mailingDateTo=");
                path.k(mailingDateTo.k());
                path.k("&referenceNumber=");
                path.iJ(trackingId);
                // The parameter is added only when customerNumber is set, and its value is sent.
                if (((IConfigurable)this).R(customerNumber.k()) > 0)
                {
                    path.k("&customerNumber=");
                    path.k(customerNumber.k());
                }
                if (destinationPostalCode.Q() > 0)
                {
                    path.k("&destinationPostalCode=");
                    path.k(destinationPostalCode.k());
                }
            }
            else
            {
                path.k("vis/track/pin/");
                path.iJ(trackingId);
                path.k("/detail");
            }
            // ParseTrackingResponse runs only after q and o, and it uses the same mode and flag to
            // choose between the summary and detail branches.
            ag("application/vnd.cpc.track+xml");
            q(path.k());
            o();
            ParseTrackingResponse();
        }

        /// <summary>
        /// The certificate is requested by tracking id. When R gives 0 for fileName, the filename
        /// element from the response is used instead. The image element then goes through P before
        /// jp receives the name and the image.
        /// </summary>
        public void RequestDeliveryCertificate(string trackingId, string fileName)
        {
            TextBuffer path = new TextBuffer();
            TextBuffer image = new TextBuffer();
            path.k("ot/certificate/");
            path.k(trackingId);
            ag("application/vnd.cpc.track+xml");
            q(path.k());
            o();
            if (((IConfigurable)this).R(fileName) == 0)
            {
                fileName = U("/delivery-confirmation-certificate/filename");
            }
            image.V(U("/delivery-confirmation-certificate/image"));
            image.P();
            jp(fileName, image);
        }

        /// <summary>
        /// Summary responses, selected by the flag or by mode 2 whatever the flag, give exactly one
        /// event. Detail responses give one event per occurrence counted by i(...), which can be
        /// none.
        /// </summary>
        public override void ParseTrackingResponse()
        {
            events.Clear();
            TextBuffer value = new TextBuffer();
            TextBuffer yearPart = new TextBuffer();
            TextBuffer monthPart = new TextBuffer();
            TextBuffer dayPart = new TextBuffer();
            TextBuffer hourPart = new TextBuffer();
            TextBuffer minutePart = new TextBuffer();
            TextBuffer secondPart = new TextBuffer();
            TrackingEvent trackingEvent;
            if (getTrackingSummary || mode == 2)
            {
                trackingEvent = new TrackingEvent();
                A.V(U("/tracking-summary/pin-summary/mailed-on-date"));
                pin.V(U("/tracking-summary/pin-summary/pin"));
                signatoryName.V(U("/tracking-summary/pin-summary/signatory-name"));
                expectedDeliveryDate.V(U("/tracking-summary/pin-summary/expected-delivery-date"));

                // The part selected with J(0, R(":") - 1) is cut into yearPart, monthPart and
                // dayPart with J(0,3), J(4,5) and P(6). These are joined with "-" into the event
                // date.
                value.V(U("/tracking-summary/pin-summary/event-date-time"));
                value.J(0, value.R(":") - 1);
                yearPart.V(value.k());
                yearPart.J(0, 3);
                monthPart.V(value.k());
                monthPart.J(4, 5);
                dayPart.V(value.k());
                dayPart.P(6);
                value.V(yearPart.k());
                value.k("-");
                value.k(monthPart.k());
                value.k("-");
                value.k(dayPart.k());
                trackingEvent.SetEventDate(value.k());

                // value now holds the date, so event-date-time is read again. The part from
                // P(R(":") + 1) is cut with J(0,1), J(2,3) and P(4) and joined with ":" into the
                // event time.
                value.V(U("/tracking-summary/pin-summary/event-date-time"));
                value.P(value.R(":") + 1);
                hourPart.V(value.k());
                hourPart.J(0, 1);
                minutePart.V(value.k());
                minutePart.J(2, 3);
                secondPart.V(value.k());
                secondPart.P(4);
                value.V(hourPart.k());
                value.k(":");
                value.k(minutePart.k());
                value.k(":");
                value.k(secondPart.k());
                trackingEvent.SetEventTime(value.k());

                trackingEvent.SetEventDescription(U("/tracking-summary/pin-summary/event-description"));
                trackingEvent.SetEventLocation(U("/tracking-summary/pin-summary/event-location"));
                events.Add(trackingEvent);
            }
            else
            {
                expectedDeliveryDate.V(U("/tracking-detail/expected-delivery-date"));
                pin.V(U("/tracking-detail/pin"));
                // Cleared first, then overwritten by each event whose signatory-name gives R above
                // 0. The last such event in response order wins, and the field stays cleared when
                // no event has one.
                signatoryName.l();
                int count = i("/tracking-detail/significant-events/", "occurrence");
                for (int index = 0; index < count; index++)
                {
                    trackingEvent = new TrackingEvent();
                    trackingEvent.SetEventDate(q("/tracking-detail/significant-events/[%i]/event-date", index));
                    trackingEvent.SetEventTime(q("/tracking-detail/significant-events/[%i]/event-time", index));
                    trackingEvent.SetEventDescription(q("/tracking-detail/significant-events/[%i]/event-description", index));
                    trackingEvent.SetEventSite(q("/tracking-detail/significant-events/[%i]/event-site", index));
                    trackingEvent.SetEventProvince(q("/tracking-detail/significant-events/[%i]/event-province", index));
                    events.Add(trackingEvent);
                    value.V(q("/tracking-detail/significant-events/[%i]/signatory-name", index));
                    if (((IConfigurable)this).R(value.k()) > 0)
                    {
                        signatoryName.V(value.k());
                    }
                }
            }
        }

        /// <summary>
        /// GetTrackingSummary uses the same read or write choice through field.r(), and
        /// string.Concat renders the flag as "True" or "False". Any other name goes to
        /// base.ProcessField.
        /// </summary>
        protected internal override string ProcessField(FieldReader field)
        {
            if (field.C("GetTrackingSummary"))
            {
                if (field.r())
                {
                    return string.Concat("", getTrackingSummary);
                }
                getTrackingSummary = field.h();
                return "";
            }
            return base.ProcessField(field);
        }
    }
}
