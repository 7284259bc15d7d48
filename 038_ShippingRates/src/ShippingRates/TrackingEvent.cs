/*
 * Holds the text fields of one tracking event. TrackingRequest.ParseTrackingResponse creates one
 * instance per event it reads. In the summary case it fills date, time, description and location;
 * in the detail case it fills date, time, description, site and province. The constructor runs
 * ResetFields, so every buffer starts in the state that method leaves, and calling ResetFields
 * again lets an instance be reused.
 */
using System;

namespace ShippingRates
{
    internal sealed class TrackingEvent : ICloneable
    {
        private TextBuffer site = new TextBuffer();
        private TextBuffer date = new TextBuffer();
        private TextBuffer description = new TextBuffer();
        private TextBuffer location = new TextBuffer();
        private TextBuffer signatoryName = new TextBuffer();
        private TextBuffer reference = new TextBuffer();
        private TextBuffer province = new TextBuffer();
        private TextBuffer time = new TextBuffer();
        private TextBuffer detail = new TextBuffer();

        public TrackingEvent()
        {
            ResetFields();
        }

        public string GetEventSite()
        {
            return site.k();
        }

        public string GetEventDate()
        {
            return date.k();
        }

        public string GetEventDescription()
        {
            return description.k();
        }

        public string GetEventLocation()
        {
            return location.k();
        }

        public string GetSignatoryName()
        {
            return signatoryName.k();
        }

        public string GetEventReference()
        {
            return reference.k();
        }

        public string GetEventProvince()
        {
            return province.k();
        }

        public string GetEventTime()
        {
            return time.k();
        }

        public string GetEventDetail()
        {
            return detail.k();
        }

        public void SetEventSite(string value)
        {
            site.V(value);
        }

        public void SetEventDate(string value)
        {
            date.V(value);
        }

        public void SetEventDescription(string value)
        {
            description.V(value);
        }

        public void SetEventLocation(string value)
        {
            location.V(value);
        }

        public void SetEventProvince(string value)
        {
            province.V(value);
        }

        public void SetEventTime(string value)
        {
            time.V(value);
        }

        /// <summary>
        /// Calls l on all nine buffers. The constructor relies on this for the initial state of
        /// every field.
        /// </summary>
        public void ResetFields()
        {
            site.l();
            date.l();
            description.l();
            location.l();
            signatoryName.l();
            reference.l();
            province.l();
            time.l();
            detail.l();
        }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
