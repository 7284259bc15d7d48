// Stand-in for the COM runtime's reference counting, for the parts that release the DI and UI API
// objects (008, 016, 042, 043). Those APIs are stand-ins here (stubs/SAPbobsCOM, stubs/SAPbouiCOM),
// plain .NET objects that Mono's Marshal.ReleaseComObject refuses ("Value must be a Com object").
// Each of those projects compiles this file, so their calls bind to it (CS0436) and release nothing.
namespace System.Runtime.InteropServices
{
	internal static class Marshal
	{
		public static int ReleaseComObject(object o)
		{
			if (o == null) throw new ArgumentNullException("o");
			return 0;
		}

		public static bool IsComObject(object o)
		{
			if (o == null) throw new ArgumentNullException("o");
			return false;
		}
	}
}
