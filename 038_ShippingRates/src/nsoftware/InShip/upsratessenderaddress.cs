/*
 * Exposes the sender address as an AddressDetail, read through the engine's UpsRequest view and
 * written through SetShipFromAddress.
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

	/// <summary>Identifies the sender's address from which the shipment is originating.</summary>
	[Description("Identifies the sender's address from which the shipment is originating.")]
	[Category("UPSRates")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public AddressDetail SenderAddress {
		get {
			try {
				// The engine is cast to UpsRequest for the read, while the setter calls obj
				// directly.
				AddressData retVal = ((UpsRequest)obj).GetShipFromAddress();
				// A null address gives null. Otherwise each read builds a new AddressDetail.
				return retVal == null ? null : new AddressDetail(retVal);
			} catch (EngineException e) {
				throw new InShipUpsratesException(e);
			}
		}
		set {
			try {
				// Null is passed as null. Otherwise the wrapper's unwrapped data goes to the
				// engine.
				obj.SetShipFromAddress((value == null ? null : value.Unwrap()));
			} catch (EngineException e) {
				throw new InShipUpsratesException(e);
			}
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeSenderAddress() {
		// Serialized only while an address is present, and it reads through the getter.
		return SenderAddress != null;
	}
}
}
