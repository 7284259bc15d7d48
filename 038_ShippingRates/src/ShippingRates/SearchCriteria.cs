/*
 * Holds the address used as search criteria and keeps six text fields and an AddressData copy in
 * step, since every setter writes the same value to both. Reset and LoadFrom default the country
 * to CA, and Clone makes a shallow copy.
 */
using System;

namespace ShippingRates
{
		internal sealed class SearchCriteria : ICloneable
    {
    		private TextBuffer street = new TextBuffer();
        private TextBuffer unit = new TextBuffer();
        private TextBuffer city = new TextBuffer();
        private TextBuffer country = new TextBuffer();
        private TextBuffer province = new TextBuffer();
        private TextBuffer postalCode = new TextBuffer();
        /// <summary>
        /// Mirrors the text fields. GetOptions returns this same instance, so changes made through
        /// it do not reach the text fields.
        /// </summary>
        private AddressData address = new AddressData();

        public SearchCriteria()
        {
            this.Reset();
        }

    		public AddressData GetOptions()
		    {
		        return address;
		    }
    		
    		
        public string GetStreet()
        {
            return this.street.k();
        }

        public string GetUnit()
        {
            return this.unit.k();
        }

        public string GetCity()
        {
            return this.city.k();
        }

        public string GetCountry()
        {
            return this.country.k();
        }

        public string GetProvince()
        {
            return this.province.k();
        }

        public string GetPostalCode()
        {
            return this.postalCode.k();
        }

        public void SetStreet(string value)
        {
            this.street.V(value);
            address.KY(value);
        }

        public void SetUnit(string value)
        {
            this.unit.V(value);
            address.KD(value);
        }

        public void SetCity(string value)
        {
            this.city.V(value);
            address.Kc(value);
        }

        public void SetCountry(string value)
        {
            this.country.V(value);
            address.KH(value);
        }

        public void SetProvince(string value)
        {
            this.province.V(value);
            address.KQ(value);
        }

        public void SetPostalCode(string value)
        {
            this.postalCode.V(value);
            address.Kr(value);
        }

        /// <summary>
        /// Country is the one field not left empty: it is set to CA in both the text field and the
        /// address.
        /// </summary>
        public void Reset()
        {
            this.street.l();
            this.unit.l();
            this.city.l();
            this.country.V("CA");
            this.province.l();
            this.postalCode.l();
            this.address.Lk();
            this.address.KH("CA");
        }

        public SearchCriteria LoadFrom(AddressData source)
        {
            this.SetStreet(source.k());
            this.SetUnit(source.v());
            this.SetCity(source.J());
            this.SetProvince(source.R());
            this.SetPostalCode(source.s());

            // When the source's LI() test fails, CA is written into the source itself before its
            // country is copied, so the caller's object can change.
            if(!source.LI())
            {
                source.KH("CA");
            }

            this.SetCountry(source.P());

            // Returns this so calls can be chained.
            return this;
        }

        public object Clone()
        {
            // MemberwiseClone is shallow: the copy shares the same TextBuffer and AddressData
            // instances, so setting a field on either object changes both.
            return this.MemberwiseClone();
        }
    }

}
