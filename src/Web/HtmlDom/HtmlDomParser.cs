/*
 * Turns HTML text into the node objects. The text is read once from start to end: text runs become
 * text nodes without their surrounding whitespace (runs of only whitespace are dropped), since the
 * printer puts every node on its own line; comments, doctypes, script and style nodes get their raw
 * inner text through the method marked as ContentTarget, and tags are nested on a stack of open
 * elements, each child one indent level below its parent. Void elements and self-closed tags are
 * never opened. What is wrong is recorded as an error with its line and position: a tag never
 * closed, an end tag with no open tag, and, as fatal errors that end the parsing, a comment, tag or
 * attribute value that runs to the end of the text.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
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
    private static readonly string[] voidElements = { "area", "base", "br", "col", "embed", "hr", "img", "input", "link", "meta", "param", "source", "track", "wbr" };

    /// <summary>
    /// The encoding HTML text is read and written in
    /// </summary>
    public static Encoding DefaultEncoding { get { return Encoding.UTF8; } }

    /// <summary>
    /// Parses HTML text into a document
    /// </summary>
    /// <param name="html">The HTML text</param>
    public static HtmlDomDocument ParseHtml(string html) {
      Reader reader = new Reader(html ?? "");
      reader.Read();
      return reader.Document;
    }

    /// <summary>
    /// Hands the raw inner text to the element's ContentTarget methods
    /// </summary>
    private static void SetContent(HtmlDomElement element, string content) {
      foreach (MethodInfo method in element.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        foreach (HtmlParserHelperAttribute helper in method.GetCustomAttributes(typeof(HtmlParserHelperAttribute), true))
          if (helper.HelperType == HtmlParserHelperType.ContentTarget) method.Invoke(element, new object[] { content });
    }

    /// <summary>
    /// The state of one parse
    /// </summary>
    private class Reader {
      private readonly string html;
      private int pos;
      private readonly List<HtmlDomElement> open = new List<HtmlDomElement>();
      private readonly List<int> openAt = new List<int>();
      public readonly HtmlDomDocument Document = new HtmlDomDocument();

      public Reader(string html) { this.html = html; }

      private HtmlDomElementCollection Target { get { return open.Count == 0 ? Document.Elements : open[open.Count - 1].Elements; } }

      private bool At(int index, string text) { return string.Compare(html, index, text, 0, text.Length, StringComparison.OrdinalIgnoreCase) == 0; }
      private bool IsLetter(int index) { return index < html.Length && char.IsLetter(html[index]); }
      private bool IsMarkup(int index) {
        return IsLetter(index + 1) || At(index, "<!--") || At(index, "<!doctype") || (At(index, "</") && IsLetter(index + 2));
      }
      private void SkipWhitespace() { while (pos < html.Length && char.IsWhiteSpace(html[pos])) pos++; }
      private string ReadUntil(Predicate<char> stop) {
        int start = pos;
        while (pos < html.Length && !stop(html[pos])) pos++;
        return html.Substring(start, pos - start);
      }

      public void Read() {
        while (pos < html.Length) {
          int next = html.IndexOf('<', pos);
          while (next >= 0 && !IsMarkup(next)) next = html.IndexOf('<', next + 1);
          if (next < 0) next = html.Length;
          AddText(html.Substring(pos, next - pos));
          pos = next;
          if (pos >= html.Length) break;
          if (At(pos, "<!--")) ReadDeclaration(new HtmlDomElementComment(), 4, "-->", "Unterminated comment", "The comment is not closed with -->");
          else if (At(pos, "<!doctype")) ReadDeclaration(new HtmlDomElementDoctype(), 9, ">", "Unterminated tag", "The doctype is not closed with >");
          else if (At(pos, "</")) ReadEndTag();
          else ReadStartTag();
        }
        for (int i = open.Count - 1; i >= 0; i--) Unclosed(i);
      }

      private void Add(HtmlDomElement element) {
        element.IndentLevel = open.Count;
        Target.Add(element);
      }

      private void AddText(string text) {
        text = text.Trim();
        if (text.Length == 0) return;
        HtmlDomElementText element = new HtmlDomElementText();
        element.Text = text;
        Add(element);
      }

      /// <summary>
      /// Reads a comment or doctype: its text after the opening skip characters up to close
      /// </summary>
      private void ReadDeclaration(HtmlDomElement element, int skip, string close, string name, string description) {
        int end = html.IndexOf(close, pos + skip, StringComparison.Ordinal);
        if (end < 0) { Fatal(name, description, pos); return; }
        SetContent(element, html.Substring(pos + skip, end - pos - skip));
        Add(element);
        pos = end + close.Length;
      }

      private void ReadEndTag() {
        int start = pos;
        int end = html.IndexOf('>', pos);
        if (end < 0) { Fatal("Unterminated tag", "The end tag is not closed with >", pos); return; }
        string name = html.Substring(pos + 2, end - pos - 2).Trim();
        pos = end + 1;
        int index = open.FindLastIndex(e => string.Equals(e.ElementName, name, StringComparison.OrdinalIgnoreCase));
        if (index < 0) {
          Error(false, "Stray end tag", "The end tag </" + name + "> has no open tag", start, html.Substring(start, pos - start), "");
          return;
        }
        for (int i = open.Count - 1; i > index; i--) Unclosed(i);
        open.RemoveRange(index, open.Count - index);
        openAt.RemoveRange(index, openAt.Count - index);
      }

      private void ReadStartTag() {
        int start = pos;
        pos++;
        string name = ReadUntil(c => char.IsWhiteSpace(c) || c == '/' || c == '>');
        HtmlDomElement element;
        if (name.Equals("script", StringComparison.OrdinalIgnoreCase)) element = new HtmlDomElementScript();
        else if (name.Equals("style", StringComparison.OrdinalIgnoreCase)) element = new HtmlDomElementStyle();
        else element = new HtmlDomElement();
        element.ElementName = name;
        bool selfClosed = false;
        while (true) {
          SkipWhitespace();
          if (pos >= html.Length) { Fatal("Unterminated tag", "The tag <" + name + "> is not closed with >", start); return; }
          if (html[pos] == '>') { pos++; break; }
          if (html[pos] == '/') { selfClosed = true; pos++; continue; }
          selfClosed = false;
          string key = ReadUntil(c => char.IsWhiteSpace(c) || c == '=' || c == '>' || c == '/');
          if (key.Length == 0) { pos++; continue; }
          HtmlDomAttribute attribute = new HtmlDomAttribute(key, null);
          attribute.Value = null;
          SkipWhitespace();
          if (pos < html.Length && html[pos] == '=') {
            pos++;
            SkipWhitespace();
            if (pos < html.Length && (html[pos] == '"' || html[pos] == '\'')) {
              int end = html.IndexOf(html[pos], pos + 1);
              if (end < 0) { Fatal("Unterminated attribute", "The value of " + key + " is not closed with " + html[pos], start); return; }
              attribute.Value = html.Substring(pos + 1, end - pos - 1);
              pos = end + 1;
            } else attribute.Value = ReadUntil(c => char.IsWhiteSpace(c) || c == '>');
          }
          element.attributes.Add(attribute);
        }
        bool isVoid = Array.IndexOf(voidElements, name.ToLowerInvariant()) >= 0;
        element.ClosingTagRequired = !isVoid;
        Add(element);
        if (isVoid || selfClosed) return;
        open.Add(element);
        openAt.Add(start);
        if (element is HtmlDomElementScript || element is HtmlDomElementStyle) ReadRawContent(element);
      }

      private void ReadRawContent(HtmlDomElement element) {
        int end = pos;
        while ((end = html.IndexOf("</", end, StringComparison.Ordinal)) >= 0 && !At(end + 2, element.ElementName)) end += 2;
        SetContent(element, html.Substring(pos, (end < 0 ? html.Length : end) - pos));
        pos = end < 0 ? html.Length : end;
      }

      private void Unclosed(int index) {
        int start = openAt[index];
        int end = html.IndexOf('>', start);
        Error(false, "Unclosed tag", "The tag <" + open[index].ElementName + "> is never closed", start, html.Substring(start, end - start + 1), "");
      }

      private void Fatal(string name, string description, int start) {
        int lineEnd = html.IndexOf('\n', start);
        Error(true, name, description, start, html.Substring(start, (lineEnd < 0 ? html.Length : lineEnd) - start).TrimEnd(), html.Substring(start));
        pos = html.Length;
      }

      private void Error(bool fatal, string name, string description, int start, string errorText, string fatalCode) {
        HtmlDomParserError error = new HtmlDomParserError();
        error.Fatal = fatal;
        error.Name = name;
        error.Description = description;
        error.ErrorText = errorText;
        error.FatalCode = fatalCode;
        int lineStart = 0;
        error.Line = 1;
        for (int i = 0; i < start; i++) if (html[i] == '\n') { error.Line++; lineStart = i + 1; }
        error.Position = start - lineStart + 1;
        Document.errors.Add(error);
      }
    }
  }
}
