/*
 * Round-trips strings through CodePageCompressor. Every string is added first so the header can
 * cover all of them. The header is saved before the strings, and a fresh compressor reads the
 * header back before reading the strings.
 */
using System.IO;
using UseFullFunctions.Engines.BinaryMapper;
using Xunit;

namespace UseFullFunctions.Tests.Engines.BinaryMapper
{
	public class CodePageCompressorTests
	{
		static string[] RoundTrip(params string[] texts)
		{
			var saver = new CodePageCompressor();
			foreach (string text in texts)
				saver.AddString(text);
			var stream = new MemoryStream();
			saver.SaveCodePageHeader(stream);
			foreach (string text in texts)
				saver.SaveString(stream, text);
			stream.Position = 0;
			var loader = new CodePageCompressor();
			loader.LoadCodePageHeader(stream);
			// ConvertAll runs in array order, so strings are read in the order they were saved.
			return System.Array.ConvertAll(texts, (text) => loader.LoadString(stream));
		}

		[Fact]
		public void StringRoundTrips()
		{
			Assert.Equal(new[] { "hello" }, RoundTrip("hello"));
		}

		[Fact]
		public void StringsEndingOnAByteBoundaryLeaveTheNextOneWhole()
		{
			// Two characters give 2 bits a character: "aba" and its end mark fill one byte
			string[] texts = { "aba", "bab", "", "b", "babbaba" };
			Assert.Equal(texts, RoundTrip(texts));
		}
	}
}
