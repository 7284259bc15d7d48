/*
 * Contract for stored objects; ZedManager's link-table SQL writes each object's Id.
 */
using System;

namespace ZedData
{
	public interface IZedDataObject
	{
		int Id { get; set; }
		bool IsInitialized { get; }
		void FromString(String input);
	}
}
