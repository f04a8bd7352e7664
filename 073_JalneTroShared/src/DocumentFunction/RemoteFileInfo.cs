/*
 * A WCF message contract for file transfer: the name and length travel as required headers, and
 * the stream forms the body.
 */
using System;
using System.IO;
using System.ServiceModel;

namespace JalneTro.Shared.DocumentFunction
{
	[MessageContract]
	public class RemoteFileInfo : IDisposable
	{
		[MessageHeader(MustUnderstand = true)] public string FileName;
		[MessageHeader(MustUnderstand = true)] public long Length;

		[MessageBodyMember(Order = 1)] public Stream FileByteStream;

		/// <summary>
		/// Closes the stream and then clears the field, so a second Dispose call does nothing.
		/// </summary>
		public void Dispose()
		{
			if (FileByteStream != null)
			{
				FileByteStream.Close();
				FileByteStream = null;
			}
		}
	}
}
