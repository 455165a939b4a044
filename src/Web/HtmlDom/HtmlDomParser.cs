/*
 * Turns HTML text into the node objects.
 */
using System;
using System.Text;

namespace UseFullFunctions.Web.HtmlDom {

  /// <summary>
  /// The kinds of parser helper methods
  /// </summary>
  public enum HtmlParserHelperType {
    /// <summary>
    /// Receives the raw text inside the element
    /// </summary>
    ContentTarget
  }

  /// <summary>
  /// Parses HTML text into an HtmlDomDocument
  /// </summary>
  public static class HtmlDomParser {
    /// <summary>
    /// The encoding HTML text is read and written in
    /// </summary>
    public static Encoding DefaultEncoding { get { return Encoding.UTF8; } }

    /// <summary>
    /// Parses HTML text into a document
    /// </summary>
    public static HtmlDomDocument ParseHtml(string html) {
      return new HtmlDomDocument();
    }
  }
}
