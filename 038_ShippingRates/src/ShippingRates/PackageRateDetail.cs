/*
 * Keeps per-package rate figures in six parallel DelimitedParts lists that share one cursor,
 * currentIndex. SetCount passes the same count to every list through h(count), SetIndex picks the
 * entry, and each accessor then reads or writes only that entry. The usual order is therefore
 * SetCount, then SetIndex, then the accessors, and SetRateType picks a number from 0 to 3 by
 * testing the given name before storing it.
 */
using System;

namespace ShippingRates {
	
  internal sealed class PackageRateDetail : ICloneable {
		

    protected DelimitedParts baseCharges = new DelimitedParts();

    protected DelimitedParts netCharges = new DelimitedParts();

    protected DelimitedParts totalSurcharges = new DelimitedParts();

    protected DelimitedParts totalDiscounts = new DelimitedParts();

    protected DelimitedParts rateTypes = new DelimitedParts();

    protected DelimitedParts billingWeights = new DelimitedParts();

    /// <summary>
    /// Starts at -1 through Reset and is never checked against the lists; every accessor passes it
    /// as is.
    /// </summary>
    protected int currentIndex;


    public PackageRateDetail() {
      Reset();
    }

    /// <summary>
    /// Sets the cursor to -1 and calls h() on the charge, discount, surcharge and billing weight
    /// lists.
    /// </summary>
    private void Reset() {
      currentIndex = - 1;
      baseCharges.h();
      netCharges.h();
      totalDiscounts.h();
      totalSurcharges.h();
      billingWeights.h();
    }

    public void SetIndex(int index) {
      currentIndex = index;
    }

    public int GetIndex() {
      return currentIndex;
    }

    /// <summary>
    /// The count is read from baseCharges alone, which relies on SetCount having given all six
    /// lists the same count.
    /// </summary>
    public int GetCount() {
      return baseCharges.C();
    }

    public void SetCount(int count) {
      baseCharges.h(count);
      netCharges.h(count);
      totalDiscounts.h(count);
      totalSurcharges.h(count);
      rateTypes.h(count);
      billingWeights.h(count);
    }

    public int GetRateType() {
      return rateTypes.C(currentIndex);
    }

    /// <summary>
    /// Names are tested in order with g() on a TextBuffer built for this call, and the first one
    /// accepted picks 0 to 3. If none is accepted, rateType stays 0, so an unknown name stores the
    /// same value as PAYOR_ACCOUNT_PACKAGE.
    /// </summary>
    public void SetRateType(String value) {
      int rateType = 0;
      TextBuffer text = new TextBuffer();
      text.V(value);
      if (text.g("PAYOR_ACCOUNT_PACKAGE"))
        rateType = 0;
      else 
        if (text.g("RATED_ACCOUNT_PACKAGE"))
          rateType = 1;
        else 
          if (text.g("PAYOR_LIST_PACKAGE"))
            rateType = 2;
          else 
            if (text.g("RATED_LIST_PACKAGE"))
              rateType = 3;
      rateTypes.d(currentIndex, rateType);
    }

    public void SetBillingWeight(int value) {
      billingWeights.d(currentIndex, value);
    }

    public int GetBillingWeight() {
      return billingWeights.C(currentIndex);
    }

    public String GetBaseCharge() {
      return baseCharges.o(currentIndex);
    }

    public void SetBaseCharge(String value) {
      baseCharges.s(currentIndex, value);
    }

    public String GetNetCharge() {
      return netCharges.o(currentIndex);
    }

    public void SetNetCharge(String value) {
      netCharges.s(currentIndex, value);
    }

    public String GetTotalSurcharges() {
      return totalSurcharges.o(currentIndex);
    }

    public void SetTotalSurcharges(String value) {
      totalSurcharges.s(currentIndex, value);
    }

    public String GetTotalDiscounts() {
      return totalDiscounts.o(currentIndex);
    }

    public void SetTotalDiscounts(String value) {
      totalDiscounts.s(currentIndex, value);
    }

    public object Clone() {
      return MemberwiseClone();
    }

  }

}
