/*
 * Defines two edit kinds, and because Add is 0, a default value means Add.
 */
using System.ComponentModel.Design;

namespace melriNex.Objects
{
	public enum FormEditType
	{
		Add = 0,
		Update = 1
	}
}
