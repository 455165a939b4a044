/*
 * Serves an HtmlDomDocument's Html text as an HttpDataSource, converting between string and bytes
 * with HtmlDomParser.DefaultEncoding. Every full or partial read and write re-encodes the whole
 * current Html, and every write replaces Document.Html with the decoded result, so the document
 * holds all state.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using UseFullFunctions.Web.Webserver;

namespace UseFullFunctions.Web.HtmlDom
{
    public class HtmlDomDataSource : HttpDataSource
    {
        public HtmlDomDocument Document { get; private set; }

        public HtmlDomDataSource(HtmlDomDocument document)
        {
            this.Document = document;
        }

        public override void Dispose()
        {

        }

        public override long AproximateLength()
        {
            // Counts the encoded bytes of the current Html without keeping them.
            return HtmlDomParser.DefaultEncoding.GetByteCount(this.Document.Html);
        }

        public override long WriteToStream(System.IO.Stream networkStream)
        {
            var source = HtmlDomParser.DefaultEncoding.GetBytes(this.Document.Html);
            networkStream.Write(source, 0, source.Length);
            return source.LongLength;
        }

        public override long ReadFromStream(System.IO.Stream networkStream, long readlength)
        {
            var source = new byte[readlength];
            int read = 0;
            // Loops because Stream.Read may return fewer bytes than asked; a return of zero or
            // less ends it early.
            while (read < source.Length)
            {
                int count = networkStream.Read(source, read, source.Length - read);
                if (count <= 0)
                    break;
                read += count;
            }
            // The bytes read are decoded and replace any previous Html.
            this.Document.Html = HtmlDomParser.DefaultEncoding.GetString(source, 0, read);
            return read;
        }

        public override byte[] GetSourcePart(long start, long length)
        {
            var source = HtmlDomParser.DefaultEncoding.GetBytes(this.Document.Html).ToList();
            // List.GetRange throws when start plus length runs past the encoded bytes.
            return source.GetRange((int)start, (int)length).ToArray();
        }

        public override int WriteSourcePart(byte[] source, long start, long length)
        {
            var docsource = HtmlDomParser.DefaultEncoding.GetBytes(this.Document.Html).ToList();
            int i = 0;
            // Bytes inside the document overwrite in place and the rest are appended after the
            // last byte; for 10 bytes, start 8 and length 4, indexes 8 and 9 are overwritten and
            // two bytes appended, giving 12.
            for(;i < length;i++)
            {
                if (i + start < docsource.Count)
                    docsource[(int)start + i] = source[i];
                else
                    docsource.Add(source[i]);
            }

            this.Document.Html = HtmlDomParser.DefaultEncoding.GetString(docsource.ToArray());
            // The loop always runs to length, so this equals length.
            return i;
        }

        public override long ReserveExtraMemory(long bytes)
        {
            // Nothing is reserved; always reports zero.
            return 0;
        }
    }
}
