/*
 * Exposes the engine's firewall settings as a Firewall wrapper, with a designer ShouldSerialize
 * hook.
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

	/// <summary>A set of properties related to firewall access.</summary>
	[Description("A set of properties related to firewall access.")]
	[Category("UPSRates")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public Firewall Firewall {
		get {
			try {
				FirewallData retVal = obj.GetFirewall();
				// A null from the engine stays null. Otherwise each read builds a new Firewall
				// around the returned data.
				return retVal == null ? null : new Firewall(retVal);
			} catch (EngineException e) {
				throw new InShipUpsratesException(e);
			}
		}
		set {
			try {
				// Null clears the setting by passing null. Otherwise the unwrapped data goes to
				// the engine.
				obj.SetFirewall((value == null ? null : value.Unwrap()));
			} catch (EngineException e) {
				throw new InShipUpsratesException(e);
			}
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeFirewall() {
		// Serialized only while the getter returns a non-null value.
		return this.Firewall != null;
	}
}
}
