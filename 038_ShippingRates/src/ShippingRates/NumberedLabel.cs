/*
 * A sealed exception that passes its integer code and message straight to the EngineException
 * constructor.
 */
using ShippingRates;

namespace ShippingRates {
    internal sealed class NumberedLabel: EngineException
	{
		public NumberedLabel(int code, string message) : base(code, message) {}
	}
}
