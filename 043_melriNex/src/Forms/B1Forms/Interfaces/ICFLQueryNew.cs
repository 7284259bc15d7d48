/*
 * Declares one contract: initialize with a parent add-on and a form UID.
 */
using welnoTra.BLL;
using melreTro;

namespace melriNex.Forms.B1Forms.Interfaces
{
	public interface ICFLQueryNew 
	{
		void Initialize(v33ParentSboAddOn parentAddOn, string formUID);
	}
}
