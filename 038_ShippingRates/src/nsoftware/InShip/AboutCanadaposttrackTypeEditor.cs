/*
 * Design-time editor for the Canadaposttrack About property; it passes all editing to the
 * inherited Q helper.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;

using nsoftware.InShip;
using ShippingRates;

namespace nsoftware.InShip {
	[System.Runtime.InteropServices.ComVisibleAttribute(false)]
	public class AboutCanadaposttrackTypeEditor : EditorBase {
		public override Object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, object value) {
			// Returns Q's result unchanged, passing 18 ahead of the caller's arguments.
			return Q(18, context, provider, value);
		}
	}
}
