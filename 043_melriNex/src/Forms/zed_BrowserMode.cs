/*
 * Defines two numbered browser modes that start at 1, so a default value of 0 matches no named
 * member.
 */
using melriNex.Objects;
using welnoTra.BLL;
using System.Windows.Forms;
using melreTro;
using melriNex.Forms.B1Forms.Interfaces;

namespace melriNex.Forms
{
	public enum zed_BrowserMode
	{
		zed_en_HTMLEdit = 1
	  , zed_en_FileBrowse = 2
	}
}
