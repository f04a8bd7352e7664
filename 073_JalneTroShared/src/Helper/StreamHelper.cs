using System.IO;
using System.Threading.Tasks;

namespace JalneTro.Shared.Helper
{
	public static class StreamHelper
	{
		/// <summary>
		/// Reads a source stream until end and write into target stream
		/// </summary>
		/// <param name="source"></param>
		/// <param name="target"></param>
		/// <param name="bufferSize"></param>
		public static void CopyUntilEnd(this Stream source, Stream target, int bufferSize = 16 * 1024)
		{
			// Reads may return fewer bytes than requested; only a zero-byte read marks the end, so
			// the loop runs until then.
			var buffer = new byte[bufferSize];
			// Seeded with 1 so the loop body runs at least once.
			var numberOfBytes = 1;
			while (numberOfBytes > 0)
			{
				numberOfBytes = source.Read(buffer, 0, bufferSize);
				if (numberOfBytes > 0)
				{
					// Only the bytes actually read are written, since the tail of the buffer may
					// still hold data from an earlier read.
					target.Write(buffer, 0, numberOfBytes);
				}
			}
		}

		/// <summary>
		/// Reads a source stream until end, returns number of bytes readed.
		/// </summary>
		/// <param name="source"></param>
		/// <param name="bufferSize"></param>
		public static long DiscardUntilEnd(this Stream source, int bufferSize = 16 * 1024)
		{
			long totalNumberOfBytes = 0;
			var buffer = new byte[bufferSize];
			// Seeded with 1 so the first read always happens; the final zero-byte read adds
			// nothing to the total.
			var numberOfBytes = 1;
			while (numberOfBytes > 0)
			{
				numberOfBytes = source.Read(buffer, 0, bufferSize);
				totalNumberOfBytes += numberOfBytes;
			}

			return totalNumberOfBytes;
		}

		/// <summary>
		/// Reads a source stream until end, returns number of bytes readed.
		/// </summary>
		/// <param name="source"></param>
		/// <param name="bufferSize"></param>
		public static async Task<long> DiscardUntilEndAsync(this Stream source, int bufferSize = 16 * 1024)
		{
			long totalNumberOfBytes = 0;
			var buffer = new byte[bufferSize];
			var numberOfBytes = 1;
			while (numberOfBytes > 0)
			{
				// Same as the synchronous version, but awaits each read; the total is the stream's
				// remaining length at the time of the call.
				numberOfBytes = await source.ReadAsync(buffer, 0, bufferSize);
				totalNumberOfBytes += numberOfBytes;
			}

			return totalNumberOfBytes;
		}

		/// <summary>
		/// Write byte array into stream.
		/// </summary>
		/// <param name="target"></param>
		/// <param name="buffer"></param>
		public static void Write(this Stream target, byte[] buffer)
		{
			// A null buffer throws here on buffer.Length.
			target.Write(buffer, 0, buffer.Length);
		}
	}
}
