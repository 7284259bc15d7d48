/*
 * Declares members that pass string key/value data to an implementer and set, clear or reload
 * parent state.
 */
using welnoTra.BLL;
using System.Collections.Generic;
using melreTro;

namespace melriNex.Forms.B1Forms.Interfaces
{
	public interface IMenuFather
	{
		void SetData(Dictionary<string, string> data);
		void SetParentModal();
		void ClearParentModal();
		void ReLoadParentData(bool overrideModalWarning);
	}
}
