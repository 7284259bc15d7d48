/*
 * Exposes the engine's shipper address as an AddressDetail, with a ShouldSerialize hook that the
 * designer uses.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Runtime.InteropServices; // marshalling
using ShippingRates;

namespace nsoftware.InShip {
public partial class Upsrates: System.ComponentModel.Component, IEngineHost, IComponentHost3
{
	//properties

	/// <summary>Identifies the UPS account holder's address, if different from the sender's address.</summary>
	[Description("Identifies the UPS account holder's address, if different from the sender's address.")]
	[Category("UPSRates")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public AddressDetail AccountAddress {
		get {
			try {
				AddressData retVal = obj.GetShipperAddress();
				// A null address from the engine gives null. Otherwise each read wraps the
				// returned data in a new AddressDetail.
				return retVal == null ? null : new AddressDetail(retVal);
			} catch (EngineException e) {
				throw new InShipUpsratesException(e);
			}
		}
		set {
			try {
				// Null is passed through as null. Otherwise the wrapper's unwrapped data goes to
				// the engine.
				obj.SetShipperAddress((value == null ? null : value.Unwrap()));
			} catch (EngineException e) {
				throw new InShipUpsratesException(e);
			}
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeAccountAddress() {
	  // The designer writes the property only when this is true. It reads through the getter, so
	  // engine errors surface as InShipUpsratesException.
	  return AccountAddress != null;
	}
}
}
