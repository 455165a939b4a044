/*
 * Checks the HTML DOM parser end to end. It covers the node tree with its levels and parents, the
 * two-space printed form and its reparse, and search by id, tag name and class. It also covers
 * replacing children through Html, reading and writing through HtmlDomDataSource, void and
 * raw-text elements, valueless attributes, and the line and column of recoverable and fatal
 * errors. Most tests parse Page and compare printing against Printed through Nl.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using UseFullFunctions.Web.HtmlDom;
using Xunit;

namespace UseFullFunctions.Tests.Web
{
	public class HtmlDomTests
	{
		/// <summary>
		/// Holds a doctype, a comment, lists nested three levels deep, a void br, and an input
		/// whose checked attribute has no value.
		/// </summary>
		const string Page = "<!DOCTYPE html>\n<html>\n<!-- menu -->\n<body>\n<ul id=\"menu\" class=\"nav main\">\n<li class=\"item\">One</li>\n<li id=\"two\" class=\"item active\">Two<br>\n<ul id=\"sub\"><li class=\"item\"><input type=\"checkbox\" checked>Deep</li></ul>\n</li>\n</ul>\n</body>\n</html>";

		/// <summary>
		/// Two spaces per level. Each text node and each end tag sits on its own line, the
		/// comment's spaces are trimmed, and br and input get no end tag.
		/// </summary>
		const string Printed = "<!DOCTYPE html>\n<html>\n  <!--menu-->\n  <body>\n    <ul id=\"menu\" class=\"nav main\">\n      <li class=\"item\">\n        One\n      </li>\n"
			+ "      <li id=\"two\" class=\"item active\">\n        Two\n        <br>\n        <ul id=\"sub\">\n          <li class=\"item\">\n            <input type=\"checkbox\" checked>\n"
			+ "            Deep\n          </li>\n        </ul>\n      </li>\n    </ul>\n  </body>\n</html>\n";

		/// <summary>
		/// Expected text is written with \n while Html uses Environment.NewLine, so comparisons
		/// convert it first.
		/// </summary>
		static string Nl(string text) { return text.Replace("\n", Environment.NewLine); }

		[Fact]
		public void ParseBuildsNodesWithLevelsAndParents()
		{
			var doc = HtmlDomParser.ParseHtml(Page);
			Assert.Empty(doc.Errors);
			// The doctype keeps the space after DOCTYPE. The comment below also keeps its spaces,
			// although Printed shows it trimmed.
			Assert.Equal(" html", ((HtmlDomElementDoctype)doc.Elements[0]).Doctype);
			var html = doc.Elements[1];
			Assert.Equal(new[] { 0, 0 }, new[] { doc.Elements[0].IndentLevel, html.IndentLevel });
			Assert.Null(html.Parent);
			Assert.Equal(" menu ", ((HtmlDomElementComment)html.Elements[0]).Comment);
			var deep = doc.Elements.GetElementById("sub").Elements[0];
			// Levels count from 0 at html: body 1, ul 2, li 3, ul 4, so the li inside #sub is at
			// 5. Its text is at index 1 because the input comes first.
			Assert.Equal(5, deep.IndentLevel);
			Assert.Equal("Deep", ((HtmlDomElementText)deep.Elements[1]).Text);
			Assert.Equal(new[] { "ul", "li", "ul", "body", "html" }, new[] { deep.Parent, deep.Parent.Parent, deep.Parent.Parent.Parent, deep.Parent.Parent.Parent.Parent, deep.Parent.Parent.Parent.Parent.Parent }.Select(e => e.ElementName));
		}

		[Fact]
		public void HtmlPrintsTwoSpacesALevelAndParsesBackToTheSameText()
		{
			var doc = HtmlDomParser.ParseHtml(Page);
			Assert.Equal(Nl(Printed), doc.Html);
			var again = HtmlDomParser.ParseHtml(doc.Html);
			Assert.Empty(again.Errors);
			Assert.Equal(doc.Html, again.Html);
		}

		[Fact]
		public void SearchByIdNameAndClass()
		{
			var doc = HtmlDomParser.ParseHtml(Page);
			Assert.Equal("ul", doc.Elements.GetElementById("sub").ElementName);
			Assert.Null(doc.Elements.GetElementById("none"));
			Assert.Equal(3, doc.Elements.GetElementsByName("li").Length);
			// Results come in document order; only the middle li has an id.
			Assert.Equal(new[] { null, "two", null }, doc.Elements.GetElementsByClassName("item").Select(e => e.Id));
			var menu = doc.Elements.GetElementById("menu");
			menu.Class.Remove("nav");
			menu.Class.Add("wide");
			// Class acts as a token list, so removing nav and adding wide rewrites the attribute
			// to "main wide".
			Assert.Equal("class=\"main wide\"", menu.GetAttribute("class", false)[0].ToString());
			Assert.Same(menu, doc.Elements.GetElementsByClassName("wide").Single());
			// The test expects exactly one item element in the document built from #two: the inner
			// li, whose first child is the input.
			var part = doc.Elements.GetElementById("two").ToDocument();
			Assert.Equal("input", part.Elements.GetElementsByClassName("item").Single().Elements[0].ElementName);
		}

		[Fact]
		public void HtmlSetterPlacesNodesBelowTheElementAndTheDocumentAtTheTop()
		{
			var doc = HtmlDomParser.ParseHtml(Page);
			var sub = doc.Elements.GetElementById("sub");
			sub.Html = "<li>new</li><p>";
			// New children indent from sub's level 4, so they get 10 spaces. The unclosed p is
			// printed with an end tag and reported once on sub.
			Assert.Equal(Nl("        <ul id=\"sub\">\n          <li>\n            new\n          </li>\n          <p>\n          </p>\n        </ul>\n"), sub.GetOuterHtml());
			Assert.Same(sub, sub.Elements[0].Parent);
			Assert.Equal("Unclosed tag", sub.Errors.Single().Name);
			var top = new HtmlDomDocument();
			top.Html = Page;
			Assert.Equal(Nl(Printed), top.Html);
			Assert.Null(top.Elements[1].Parent);
		}

		[Fact]
		public void DataSourceWritesAndReadsTheDocument()
		{
			var doc = HtmlDomParser.ParseHtml(Page);
			var source = new HtmlDomDataSource(doc);
			var stream = new MemoryStream();
			long written = source.WriteToStream(stream);
			Assert.Equal(stream.Length, written);
			// The stream holds doc.Html in DefaultEncoding, and for this page the approximate
			// length equals the exact one.
			Assert.Equal(HtmlDomParser.DefaultEncoding.GetBytes(doc.Html), stream.ToArray());
			Assert.Equal(stream.Length, source.AproximateLength());
			stream.Position = 0;
			var read = new HtmlDomDataSource(new HtmlDomDocument());
			Assert.Equal(stream.Length, read.ReadFromStream(stream, stream.Length));
			Assert.Equal(doc.Html, read.Document.Html);
			Assert.Equal("two", read.Document.Elements.GetElementsByClassName("active").Single().Id);
			Assert.Equal("<!DOCTYPE html>", Encoding.UTF8.GetString(source.GetSourcePart(0, 15)));
			var small = new HtmlDomDataSource(HtmlDomParser.ParseHtml("<b>x</b>"));
			// Writes the three bytes "<i>" at offset 0 over "<b>x</b>". The return value is the
			// count written, and the first element becomes i.
			Assert.Equal(3, small.WriteSourcePart(Encoding.UTF8.GetBytes("<i>"), 0, 3));
			Assert.Equal("i", small.Document.Elements[0].ElementName);
		}

		[Fact]
		public void DataSourceReadsOnlyWhatTheStreamHolds()
		{
			var body = HtmlDomParser.DefaultEncoding.GetBytes("<p>Hello <b>world</b></p>");
			var read = new HtmlDomDataSource(new HtmlDomDocument());
			// The body is 25 bytes. Asking for 64 returns 25, the count actually read.
			Assert.Equal(body.Length, read.ReadFromStream(new MemoryStream(body), 64));
			Assert.Equal(HtmlDomParser.ParseHtml("<p>Hello <b>world</b></p>").Html, read.Document.Html);
		}

		[Fact]
		public void VoidElementsTakeNoEndTag()
		{
			var doc = HtmlDomParser.ParseHtml("<p>a<br>b<IMG src=x.png><hr/>c</p>");
			Assert.Empty(doc.Errors);
			var p = doc.Elements.Single();
			// The null names are the text nodes a, b and c. IMG keeps its case, and hr/ also takes
			// no end tag.
			Assert.Equal(new[] { null, "br", null, "IMG", "hr", null }, p.Elements.Select(e => e.ElementName));
			// p is at level 0, so its child prints with two spaces, and the unquoted value is
			// printed in double quotes.
			Assert.Equal(Nl("  <IMG src=\"x.png\">\n"), p.Elements[3].GetOuterHtml());
		}

		[Fact]
		public void ScriptAndStyleKeepTheirRawText()
		{
			var doc = HtmlDomParser.ParseHtml("<style>p > b { }</style><script type=\"text/javascript\">if (a < b) x = \"</div>\";</SCRIPT>");
			Assert.Empty(doc.Errors);
			Assert.Equal("p > b { }", ((HtmlDomElementStyle)doc.Elements[0]).StyleCode);
			var script = (HtmlDomElementScript)doc.Elements[1];
			// The raw text keeps < and a quoted "</div>" without ending the script, while
			// </SCRIPT> in upper case does end it. The code prints one level in.
			Assert.Equal("if (a < b) x = \"</div>\";", script.ScriptCode);
			Assert.Equal(Nl("<script type=\"text/javascript\">\n  if (a < b) x = \"</div>\";\n</script>\n"), script.GetOuterHtml());
		}

		[Fact]
		public void AttributesWithoutValuePrintTheKeyOnly()
		{
			var input = HtmlDomParser.ParseHtml("<input disabled value='a b' size=3 checked>").Elements[0];
			// The second argument controls case: false finds value through "VALUE", while true
			// with "SIZE" finds nothing. Valueless attributes print their key only.
			Assert.Equal(new[] { "disabled", "value=\"a b\"", "size=\"3\"", "checked" }, input.GetAttribute("disabled", false).Concat(input.GetAttribute("VALUE", false)).Concat(input.GetAttribute("size", true)).Concat(input.GetAttribute("checked", false)).Select(a => a.ToString()));
			Assert.Null(input.GetAttribute("checked", false)[0].Value);
			Assert.Empty(input.GetAttribute("SIZE", true));
		}

		[Fact]
		public void ErrorsGiveLineAndPosition()
		{
			var doc = HtmlDomParser.ParseHtml("<body>\n  <div class=\"x\">\n    <p>text</p></span>\n</body>");
			Assert.Equal(new[] { "Stray end tag 3 16 </span>", "Unclosed tag 2 3 <div class=\"x\">" }, doc.Errors.Select(e => e.Name + " " + e.Line + " " + e.Position + " " + e.ErrorText));
			Assert.False(doc.Errors.Any(e => e.Fatal));
			// Despite both errors the tree stays body, div, p.
			Assert.Equal("p", doc.Elements[0].Elements[0].Elements[0].ElementName);
		}

		[Fact]
		public void UnterminatedCommentTagOrAttributeIsFatal()
		{
			foreach (var html in new[] { "<b>a</b>\nx <!-- open", "<b>a</b>\nx <a href=\"y>z</a>", "<b>a</b>\nx <a href=y" })
			{
				var doc = HtmlDomParser.ParseHtml(html);
				var error = doc.Errors.Single();
				Assert.True(error.Fatal);
				Assert.Equal(new[] { 2, 3 }, new[] { error.Line, error.Position });
				Assert.Equal(html.Substring(11), error.FatalCode);
				Assert.Equal(2, doc.Elements.Count);
			}
		}
	}
}
