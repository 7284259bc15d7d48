/*
 * Session record that, being an IZedDataObject, also carries an Id.
 */
using System;

namespace ZedData
{
	public interface IZedRemoteServerSession : IZedDataObject
	{
		String Token { get; set; }
		DateTime CreatedOn { get; set; }
		String IPAddress { get; set; }

	}
}
