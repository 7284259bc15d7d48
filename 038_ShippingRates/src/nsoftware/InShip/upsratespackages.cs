/*
 * Exposes the engine's package collection as a read-only PackageDetailList that is hidden from the
 * property grid.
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

	/// <summary>A collection of packages contained in the shipment.</summary>
	[Description("A collection of packages contained in the shipment.")]
	[Category("UPSRates")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public PackageDetailList Packages {
		get {
			try {
				// Each read builds a new list around the engine's packages.
				return new PackageDetailList(obj.GetPackages(), false);
			} catch (EngineException e) {
				// Engine errors here are wrapped as InShipException rather than
				// InShipUpsratesException.
				throw new InShipException(e);
			}
		}
	}
}
}
