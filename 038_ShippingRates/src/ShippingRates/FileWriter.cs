/*
 * Opens a file for write-only access, truncating it or appending to it; the shorter constructors
 * chain to the last one, defaulting to no append and FileShare.None.
 */
using System;

using System.IO;

#pragma warning disable 1591
namespace ShippingRates {
	internal sealed class FileWriter:ImageFile
	{
		internal FileWriter(FileExistenceProbe probe):this(probe.a(), false)
		{
		}

		internal FileWriter(string path):this(path, false)
		{
		}

		internal FileWriter(string path, bool append):this(path, append, System.IO.FileShare.None)
		{
		}

		internal FileWriter(string path, bool append, System.IO.FileShare share)
		{
			try 
			{
				// Append writes after existing content, while Create truncates an existing file or
				// makes a new one.
				this.R = FileExistenceProbe.V(path, (append != false) ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
			}
			catch (System.Exception ex)
			{
				// Any failure becomes an IOException that keeps the original message and inner
				// exception.
				throw new System.IO.IOException(ex.Message, ex);
			}
		}
	}
}
#pragma warning restore 1591
