/*
 * Sets o, p and J to 0, 1 and 2 once, before StatusCodes is first used.
 */
using System.Windows.Forms;

namespace Codes
{    
	internal sealed class StatusCodes : CodeBase
	{
		static StatusCodes() {
			o = 0;
			p = 1;
			J = 2;
		}
	}
}
