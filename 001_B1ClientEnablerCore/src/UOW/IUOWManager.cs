/*
 * Contract for handing out new or current units of work and the current enabler settings.
 */
using B1ClientEnabler.Core.Data;

namespace B1ClientEnabler.Core.UOW
{
	public interface IUOWManager
	{
		ClientUOW GetNewUOW();
		ClientUOW GetCurrentUOW();
        ClientUOW GetNewUOWForCloud();
        ClientUOW GetCurrentUOW(bool autocreate);

		EnablerSettings GetCurrentEnablerSettings();
	}
}
