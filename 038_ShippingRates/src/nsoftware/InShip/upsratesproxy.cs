/*
 * Exposes the engine's proxy settings as a Proxy wrapper, with a designer ShouldSerialize hook.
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

	/// <summary>A set of properties related to proxy access.</summary>
	[Description("A set of properties related to proxy access.")]
	[Category("UPSRates")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public Proxy Proxy {
		get {
			try {
				ProxyData retVal = obj.GetProxy();
				// A null from the engine stays null. Otherwise each read builds a new Proxy around
				// the returned data.
				return retVal == null ? null : new Proxy(retVal);
			} catch (EngineException e) {
				throw new InShipUpsratesException(e);
			}
		}
		set {
			try {
				// Null is passed through. Otherwise the wrapper's unwrapped data goes to the
				// engine.
				obj.SetProxy((value == null ? null : value.Unwrap()));
			} catch (EngineException e) {
				throw new InShipUpsratesException(e);
			}
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeProxy() {
		// Serialized only while the getter returns a non-null value, and it reads through the
		// getter.
		return this.Proxy != null;
	}
}
}
