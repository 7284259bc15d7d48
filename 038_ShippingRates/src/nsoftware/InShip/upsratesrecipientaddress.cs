/*
 * Exposes the recipient address as an AddressDetail, read through the engine's UpsRequest view and
 * written through SetShipToAddress.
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

	/// <summary>Identifies the recipient's address.</summary>
	[Description("Identifies the recipient's address.")]
	[Category("UPSRates")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public AddressDetail RecipientAddress {
		get {
			try {
				// The engine is cast to UpsRequest for the read, while the setter calls obj
				// directly.
				AddressData retVal = ((UpsRequest)obj).GetShipToAddress();
				// A null address gives null. Otherwise a new wrapper is built on each read.
				return retVal == null ? null : new AddressDetail(retVal);
			} catch (EngineException e) {
				throw new InShipUpsratesException(e);
			}
		}
		set {
			try {
				// Null is passed as null. Otherwise the unwrapped data goes to the engine.
				obj.SetShipToAddress((value == null ? null : value.Unwrap()));
			} catch (EngineException e) {
				throw new InShipUpsratesException(e);
			}
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeRecipientAddress() {
		// Serialized only while an address is present.
		return RecipientAddress != null;
	}
}
}
