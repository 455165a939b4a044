/*
 * Base for the sources a response body is read from and written to: the whole body at once through
 * a stream, or a part of it as bytes.
 */
using System;
using System.IO;

namespace UseFullFunctions.Web.Webserver
{
    public abstract class HttpDataSource : IDisposable
    {
        public abstract void Dispose();

        /// <summary>
        /// Gets the length of the source in bytes, as far as it is known
        /// </summary>
        public abstract long AproximateLength();

        /// <summary>
        /// Writes the whole source to the stream and returns the number of bytes written
        /// </summary>
        public abstract long WriteToStream(Stream networkStream);

        /// <summary>
        /// Reads readlength bytes from the stream into the source and returns the number read
        /// </summary>
        public abstract long ReadFromStream(Stream networkStream, long readlength);

        /// <summary>
        /// Gets length bytes of the source from start on
        /// </summary>
        public abstract byte[] GetSourcePart(long start, long length);

        /// <summary>
        /// Writes length bytes into the source from start on and returns the number written
        /// </summary>
        public abstract int WriteSourcePart(byte[] source, long start, long length);

        /// <summary>
        /// Reserves memory for bytes more bytes and returns the number reserved
        /// </summary>
        public abstract long ReserveExtraMemory(long bytes);
    }
}
