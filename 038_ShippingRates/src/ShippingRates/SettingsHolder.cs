/*
 * Wraps one ItemList and hands the same instance to every caller.
 */
using System;

namespace ShippingRates
{
internal sealed class SettingsHolder : ICloneable
{
  
    public ItemList GetSettings()
	{
		return items;
	}

  
    public object Clone()
    {
      // Shallow copy, so the clone shares this ItemList instance.
      return MemberwiseClone();
    }

    
    private ItemList items = new ItemList();
}
}
