/*
 * Wraps one DelimitedParts and hands the same instance to every caller.
 */
using System;

namespace ShippingRates
{
internal sealed class AccountHolder : ICloneable
{
  
    public DelimitedParts GetAccount()
	{
		return account;
	}

  
    public object Clone()
    {
      // Shallow copy, so the clone shares this DelimitedParts instance.
      return MemberwiseClone();
    }

    
    private DelimitedParts account = new DelimitedParts();
}
}
