/*
 * Holds who pays for a shipment: a payor type code, an account number, a country code, and contact
 * and address text. The parameterless constructor and Reset both set the country to "US" and the
 * type to 0. The three-argument constructor takes the country as given, with no "US" default.
 */
using System;

namespace ShippingRates {
	
  internal sealed class PayorData : ICloneable {
		
    protected int payorType;
    protected TextBuffer accountNumber = new TextBuffer();
    protected TextBuffer countryCode = new TextBuffer();
    protected TextBuffer postalCode = new TextBuffer();
    protected TextBuffer companyName = new TextBuffer();
    protected TextBuffer personName = new TextBuffer();
    protected TextBuffer phone = new TextBuffer();
    protected TextBuffer address = new TextBuffer();
    protected TextBuffer city = new TextBuffer();
    protected TextBuffer state = new TextBuffer();

    public PayorData() {
      payorType = 0;
      countryCode.V("US");
    }

    /// <summary>
    /// Sets only the type, account and country here. The other seven buffers keep what their field
    /// initializers built.
    /// </summary>
    public PayorData(int payorType, String accountNumber, String countryCode) {
      this.payorType = payorType;
      this.accountNumber.V(accountNumber);
      this.countryCode.V(countryCode);
    }

    public String GetAccountNumber() {
      return accountNumber.k();
    }
    public String GetCountryCode() {
      return countryCode.k();
    }
    public int GetPayorType() {
      return payorType;
    }
    public String GetPostalCode() {
      return postalCode.k();
    }
    public String GetCompanyName() {
      return companyName.k();
    }
    public String GetPersonName() {
      return personName.k();
    }
    public String GetPhone() {
      return phone.k();
    }
    public String GetAddress() {
      return address.k();
    }
    public String GetCity() {
      return city.k();
    }
    public String GetState() {
      return state.k();
    }
    public void SetAccountNumber(String value) {
      accountNumber.V(value);
    }
    public void SetCountryCode(String value) {
      countryCode.V(value);
    }
    public void SetPayorType(int value) {
      payorType = value;
    }
    public void SetPostalCode(String value) {
      postalCode.V(value);
    }
    public void SetCompanyName(String value) {
      companyName.V(value);
    }
    public void SetPersonName(String value) {
      personName.V(value);
    }
    public void SetPhone(String value) {
      phone.V(value);
    }
    public void SetAddress(String value) {
      address.V(value);
    }
    public void SetCity(String value) {
      city.V(value);
    }
    public void SetState(String value) {
      state.V(value);
    }
    /// <summary>
    /// Calls l() on every buffer except countryCode, which V() sets back to "US", and sets
    /// payorType to 0, matching the parameterless constructor.
    /// </summary>
    public void Reset() {
      accountNumber.l();
      countryCode.V("US");
      payorType = 0;
      postalCode.l();
      companyName.l();
      personName.l();
      phone.l();
      address.l();
      city.l();
      state.l();
    }
    /// <summary>
    /// Makes a shallow copy: payorType is copied by value, and the buffer fields of the clone refer
    /// to the same objects if TextBuffer is a class.
    /// </summary>
    public object Clone() {
      return MemberwiseClone();
    }

  }

}
