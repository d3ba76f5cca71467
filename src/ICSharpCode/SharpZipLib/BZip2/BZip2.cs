/*
 * Decompresses or compresses a whole stream in one call by copying through a BZip2 wrapper stream
 * with a 4096-byte buffer. When isStreamOwner is true, the wrapper closes the stream it wraps and
 * the finally block closes the other one, so both end closed even if the copy throws.
 */
using System;
using ICSharpCode.SharpZipLib.Core;

namespace ICSharpCode.SharpZipLib.BZip2
{
	public static class BZip2
	{

		public static void Decompress(System.IO.Stream inStream, System.IO.Stream outStream, bool isStreamOwner)
		{
			// Null checks run first, so neither stream is touched or closed.
			if (inStream == null || outStream == null) {
				throw new Exception("Null Stream");
			}
			
		
			try {
				using (BZip2InputStream bzipInput = new BZip2InputStream(inStream)) {
					bzipInput.IsStreamOwner = isStreamOwner;
					StreamUtils.Copy(bzipInput, outStream, new byte[4096]);
				}
			}

			finally {
				if (isStreamOwner) {
					// inStream is owned by BZip2InputStream
					outStream.Close();
				}
			}
		}

		public static void Compress(System.IO.Stream inStream, System.IO.Stream outStream, bool isStreamOwner, int level)
		{
			if (inStream == null || outStream == null) {
				throw new Exception("Null Stream");
			}
			
		
			try {
				using (BZip2OutputStream bzipOutput = new BZip2OutputStream(outStream, level)) {
					bzipOutput.IsStreamOwner = isStreamOwner;

					StreamUtils.Copy(inStream, bzipOutput, new byte[4096]);
				}
			}
		
			finally {
				if (isStreamOwner) {
					// inStream is owned by BZip2OutputStream
					inStream.Close();
				}
			}
		}
	}
}
