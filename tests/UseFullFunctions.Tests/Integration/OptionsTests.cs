/*
 * Exercises the options reader and writer. Each test writes text to a temporary file, builds an
 * OptionsLoader from it, queries groups and their option or attribute entries, narrows them with
 * search filters and checks what ToStreamString writes back. Lines before the first bracketed
 * header land in a group named "Main Group" at index 0. Headers with parentheses carry attributes
 * separated by semicolons, and a backslash keeps a semicolon or quote literal. The file is deleted
 * as soon as the loader is built, so the tests rely on the constructor reading everything up
 * front.
 */
using System;
using System.IO;
using System.Linq;
using UseFullFunctions.Integration.Options;
using Xunit;

namespace UseFullFunctions.Tests.Integration
{
	public class OptionsTests
	{
		/// <summary>
		/// In the file text "\\;" becomes a backslash before the semicolon, so Title reads as
		/// "Hello; World". The comment and blank line still count as entries of the main group,
		/// which gives it four entries, two of them keys.
		/// </summary>
		const string Settings = "Title=Hello\\; World\n# settings\nRender.ShowDebug=True\n\n" +
			"[Window(Id=1)]\nWidth=800\nScale=1.5\nBig=9000000000\nLetter=x\nDay=Friday\nData=0AFF\n" +
			"[\"Side Panel\"(Id=2;Tag=a\\;b)]\nVisible=False";

		static OptionsLoader Load(string text, bool ignoreInvalidLines = false)
		{
			string path = Path.GetTempFileName();
			try
			{
				File.WriteAllText(path, text);
				return new OptionsLoader(path, ignoreInvalidLines);
			}
			finally
			{
				// The file is removed even when the constructor throws, so the invalid-line tests
				// leave no files behind.
				File.Delete(path);
			}
		}

		static string Write(OptionsLoader loader)
		{
			// Joins each group's own text with the platform newline so that a whole loader can be
			// written out and read again.
			return string.Join(Environment.NewLine, loader.Groups.Select(og => og.ToStreamString()));
		}

		[Fact]
		public void LoadQueryFilterAndWriteBack()
		{
			var loader = Load(Settings);
			var main = loader[0].Options;
			Assert.Equal("Hello; World", main.GetString("Title", null));
			Assert.True(main.GetBool("Render.ShowDebug", false));
			Assert.Equal(7, main.GetInt32("Missing", 7));

			var window = loader.Groups.GetSearch().FilterAttribute("Id", 1, true).Single().Options;
			Assert.Equal(800, window.GetInt32("Width", 0));
			Assert.Equal(1.5f, window.GetFloat("Scale", 0f));
			// 9000000000 exceeds the Int32 range, so the value is read through GetInt64.
			Assert.Equal(9000000000L, window.FindName("Big").GetInt64());
			Assert.Equal('x', window.FindName("Letter").GetChar());
			Assert.Equal(DayOfWeek.Friday, window.GetEnum("Day", DayOfWeek.Monday));
			// HexCode takes two digits per byte: "0A" gives 0x0A and "FF" gives 0xFF.
			Assert.Equal(new byte[] { 0x0A, 0xFF }, window.FindName("Data").GetByteArray(BinaryParseOption.HexCode));

			var side = loader.Groups.GetSearch().FilterName("Side Panel", true).Single();
			Assert.Equal("a;b", side.Attributes.FindName("Tag").GetString());
			Assert.False(side.Options.GetBool("Visible", true));
			Assert.Equal(2, main.GetSearch().FilterKeys(true).Count);
			Assert.Equal(new[] { "Main Group", "Window", "Side Panel" }, loader.Groups.Select(og => og.Name));
			Assert.Equal(4, main.Count);

			// The written text need not match Settings character for character. It must reproduce
			// itself exactly on a second load and write, and it must keep the unescaped values and
			// both attributes.
			string text = Write(loader);
			var reread = Load(text);
			Assert.Equal(text, Write(reread));
			Assert.Equal("Hello; World", reread[0].Options.GetString("Title", null));
			Assert.Equal(2, reread.Groups.GetSearch().FilterAttribute("Tag", "a;b", true).Single().Attributes.Count);
		}

		[Fact]
		public void QuotedNamesReadAndWriteBack()
		{
			var loader = Load("[\"A B\"(x=1)]\n[\"C D\"]\n[\"Say \\\"hi\\\"\"]\n\"a=b\"=1");
			Assert.Equal(new[] { "A B", "C D", "Say \"hi\"" }, loader.Groups.Skip(1).Select(og => og.Name));
			// The header's attribute is x, not "(x".
			Assert.Equal(1, loader[1].Attributes.FindName("x").GetInt32());
			Assert.Equal(1, loader[3].Options.FindName("a=b").GetInt32());
			// A name with a space but no quote is written without quotes. A name with escaped
			// quotes, or a key containing '=', keeps its quotes, as the next assertion shows.
			Assert.Equal("[A B(x=1)]", loader[1].ToStreamString());
			Assert.Equal("[\"Say \\\"hi\\\"\"]\n\"a=b\"=1", loader[3].ToStreamString().Replace(Environment.NewLine, "\n"));
			Assert.Equal("[Net]", new OptionsGroup("Net").ToStreamString());
		}

		[Fact]
		public void EscapedSeparatorsStayInsideAttributeValues()
		{
			var group = Load("[G(a=x\\;y;b=2;c=)]")[1];
			Assert.Equal(3, group.Attributes.Count);
			Assert.Equal("x;y", group.Attributes.FindName("a").GetString());
			// ValueText escapes the semicolon again, so the value survives inside an attribute
			// list.
			Assert.Equal("x\\;y", new OptionsKey("a", "x;y").ValueText);
			Assert.Equal("", group.Attributes.FindName("c").GetString());
			Assert.Equal("[G(a=x\\;y;b=2;c=)]", group.ToStreamString());
		}

		[Fact]
		public void TypedAttributeValuesMatchTheFileText()
		{
			// "c=\;" is the single character ';'. Group H has no attributes, and the chain of
			// filters must narrow the groups down to G alone.
			var loader = Load("[G(f=1.5;d=0.1;m=2.50;c=\\;;e=Friday;h=0AFF;u=7;l=-3)]\n[H]");
			var found = loader.Groups.GetSearch()
				.FilterAttribute("f", 1.5f, true).FilterAttribute("d", 0.1, true)
				.FilterAttribute("m", 2.50M, true).FilterAttribute("c", ';', true)
				.FilterAttribute("e", DayOfWeek.Friday, true)
				.FilterAttribute("h", new byte[] { 0x0A, 0xFF }, BinaryParseOption.HexCode, true)
				.FilterAttribute("u", 7U, true).FilterAttribute("l", -3L, true);
			Assert.Equal("G", found.Single().Name);
		}

		[Fact]
		public void FiltersNarrowOnlyTheSearch()
		{
			var loader = Load("#note\nk=1\n\nk=2\nj=3\n[A(x=1)]\na=1\n[B]\n[A]\nb=2");
			// groups is itself a search, and each GetSearch call copies it. Filters on a copy
			// leave groups untouched until filters are applied to groups directly further down.
			var groups = loader.Groups.GetSearch();
			// Only B has no entries, because both A groups hold a key.
			Assert.Equal(new[] { "B" }, groups.GetSearch().FilterEmpty(true).Select(og => og.Name));
			// Passing false inverts a filter. Here it drops both groups named A, and in the next
			// line it drops only the group that has an x attribute.
			Assert.Equal(new[] { "Main Group", "B" }, groups.GetSearch().FilterName("A", false).Select(og => og.Name));
			Assert.Equal(new[] { "Main Group", "B", "A" }, groups.GetSearch().FilterAttribute("x", false).Select(og => og.Name));
			Assert.Equal(new[] { "A" }, groups.FilterName("A", true).FilterAttribute("x", 1, false).Select(og => og.Name));
			Assert.Single(groups);
			// Narrowing a search leaves the loader's own collection at four groups: main, A, B and
			// the second A.
			Assert.Equal(4, loader.Groups.Count);

			var parts = loader[0].Options;
			Assert.Equal("#note", parts.GetSearch().FilterMeta(true).Single().ToStreamString());
			Assert.IsType<OptionsEmpty>(parts.GetSearch().FilterEmpty(true).Single());
			// Dropping only the key j leaves the comment, the blank line and both k keys.
			Assert.Equal(4, parts.GetSearch().FilterKeyNames("j", false).Count);
			Assert.Equal(new[] { "k=1", "k=2" }, parts.GetSearch().FilterKeyNames("k", true, false).Select(p => p.ToStreamString()));
			Assert.Equal(new[] { "j=3" }, parts.GetSearch().Filter(p => p is OptionsKey && ((OptionsKey)p).GetInt32() > 2, true).Select(p => p.ToStreamString()));
			// When a key appears twice, the value of the first one is returned.
			Assert.Equal(1, parts.GetInt32("k", 0));
			Assert.Equal(5, parts.Count);
		}

		[Fact]
		public void InvalidLinesThrowUnlessIgnored()
		{
			// "no value" has no '=', so by default the loader throws an ArgumentException or a
			// subtype of it.
			Assert.ThrowsAny<ArgumentException>(() => Load("a=1\nno value"));
			var loader = Load("a=1\nno value\n[G]\nb=2", true);
			// With ignoring turned on, the bad line is skipped rather than kept, which leaves only
			// a=1.
			Assert.Single(loader[0].Options);
			Assert.Equal(2, loader[1].Options.GetInt32("b", 0));
			// Attribute lists accept only key entries, so adding a comment entry throws.
			Assert.Throws<ArgumentException>(() => loader[1].Attributes.Add(new OptionsMeta("x")));
		}
	}
}
