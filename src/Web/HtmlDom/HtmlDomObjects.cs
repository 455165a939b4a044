/*
 * Defines the node objects the parser fills and the writers that turn them back into indented HTML
 * text. A basic element owns a collection of child elements; assigning its Html runs the parser,
 * moves the parsed top-level elements into that collection, pushes their indentation below this
 * element's level and copies the parse errors. Script, style, comment and doctype nodes receive
 * their text through protected setters marked with the helper attribute, and each node prints
 * itself with two spaces per indent level. The class list keeps no copy of its own but re-reads
 * and rewrites the element's "class" attribute on every call. The element collection searches the
 * tree depth first and sets or clears each child's Parent as elements are added or removed.
 */
using System;
using System.Collections.Generic;

namespace UseFullFunctions.Web.HtmlDom {

  #region Parser Attribute
  /// <summary>
  /// Attribute for marking the helper methods used by the HTML parser
  /// </summary>
  [AttributeUsage(AttributeTargets.Method, Inherited = true, AllowMultiple = true)]
  public sealed class HtmlParserHelperAttribute : Attribute {
    private HtmlParserHelperType m_HelperType;

    /// <summary>
    /// The constructor stores the value through the HelperType property rather than the field
    /// directly.
    /// </summary>
    public HtmlParserHelperAttribute(HtmlParserHelperType helperType) { HelperType = helperType; }

    public HtmlParserHelperType HelperType {
      get { return m_HelperType; }
      set { m_HelperType = value; }
    }
  }

  #endregion

  #region Parser Errors
  /// <summary>
  /// Data about parsing errors
  /// </summary>
  public class HtmlDomParserError {
    /// <summary>
    /// Setters are internal, so code outside this assembly can only read these values.
    /// </summary>
    private bool m_Fatal;
    private string m_Name;
    private string m_Description;
    private string m_FatalCode;
    private int m_Line;
    private int m_Position;
    private string m_ErrorText;

    public bool Fatal { get { return m_Fatal; } internal set { m_Fatal = value; } }
    public string Name { get { return m_Name; } internal set { m_Name = value; } }
    public string Description { get { return m_Description; } internal set { m_Description = value; } }
    public string FatalCode { get { return m_FatalCode; } internal set { m_FatalCode = value; } }
    public int Line { get { return m_Line; } internal set { m_Line = value; } }
    public int Position { get { return m_Position; } internal set { m_Position = value; } }
    public string ErrorText { get { return m_ErrorText; } internal set { m_ErrorText = value; } }

    public override string ToString() {
      return string.Format("[{0}] ({1},{2}) {3} - '{4}' in '{5}' > '{6}'",
        Fatal ? "FATAL" : "ERROR", Line, Position, Name, Description, ErrorText, FatalCode);
    }
  }
  #endregion

  #region General Processor
  /// <summary>
  /// A simple HTML parent element
  /// </summary>
  public class HtmlDomBasicElement {
    /// <summary>
    /// Created once in the constructor and only replaced through the private setter, so Elements is
    /// never null for a constructed element.
    /// </summary>
    private HtmlDomElementCollection m_Elements;
    private int m_IndentLevel;

    /// <summary>
    /// Creates a new HTML basic element
    /// </summary>
    public HtmlDomBasicElement() { m_Elements = new HtmlDomElementCollection(); }

    /// <summary>
    /// Gets or sets the HTML code for this element
    /// </summary>
    public string Html {
      // Rebuilt from the children on every read; nothing is cached.
      get { return GetHtml(); }
      set {
        // The text is parsed into a separate document first, so if ParseHtml throws, the current
        // children are still in place.
        HtmlDomDocument doc = HtmlDomParser.ParseHtml(value);
        // Clear detaches the old children by setting their Parent to null.
        Elements.Clear();
        // Add assigns each moved element's Parent from this collection's Parent field.
        foreach (HtmlDomElement ele in doc.Elements) Elements.Add(ele);
        // Shifts every moved element and all its descendants by this element's level plus one;
        // with IndentLevel 2, a parsed child at level 0 moves to 3 and its own child at level 1
        // moves to 4. A document's children are the top level, so they are shifted by its level.
        Elements.AddIndentLevel(this is HtmlDomDocument ? IndentLevel : IndentLevel + 1);

        // Errors are replaced, not accumulated, so only the most recent assignment's errors
        // remain.
        errors.Clear();
        errors.AddRange(doc.Errors);
      }
    }

    /// <summary>
    /// Returns the Html for this element
    /// </summary>
    protected virtual string GetHtml() {
      // Children's outer HTML is joined in order with nothing between them; null entries are
      // skipped, and an empty collection yields an empty string.
      System.Text.StringBuilder html = new System.Text.StringBuilder();
      for (int i = 0; i < Elements.Count; i++)
        if (Elements[i] != null) html.Append(Elements[i].GetOuterHtml());
      return html.ToString();
    }

    /// <summary>
    /// Gets the HTML elements inside this element
    /// </summary>
    public HtmlDomElementCollection Elements { get { return m_Elements; } private set { m_Elements = value; } }

    /// <summary>
    /// A list of errors provided during the parsing of the HTML
    /// </summary>
    internal List<HtmlDomParserError> errors = new List<HtmlDomParserError>();

    /// <summary>
    /// Gets the indent level of the element
    /// </summary>
    public int IndentLevel { get { return m_IndentLevel; } set { m_IndentLevel = value; } }

    /// <summary>
    /// Converts the Html element into an Html document
    /// </summary>
    public virtual HtmlDomDocument ToDocument() {
      // The same element objects are passed to the document rather than clones, so later changes
      // made through either tree show up in both.
      HtmlDomDocument doc = new HtmlDomDocument();
      doc.Elements.AddRange(Elements);
      return doc;
    }

    /// <summary>
    /// Contains a list of errors
    /// </summary>
    public HtmlDomParserError[] Errors { get { return errors.ToArray(); } }
  }
  #endregion

  #region Content elements
  /// <summary>
  /// An element for storing JavaScript code
  /// </summary>
  public class HtmlDomElementScript : HtmlDomElement {
    private string m_ScriptCode;

    /// <summary>
    /// Initilizes the content element
    /// </summary>
    public HtmlDomElementScript() { ClosingTagRequired = true; }

    /// <summary>
    /// Gets or sets the javascript code stored in this element
    /// </summary>
    public string ScriptCode { get { return m_ScriptCode; } set { m_ScriptCode = value; } }
    /// <summary>
    /// Marked as a ContentTarget helper; because this setter is protected, other code sets the text
    /// through ScriptCode.
    /// </summary>
    [HtmlParserHelper(HtmlParserHelperType.ContentTarget)]
    protected void SetScriptCode(string code) {
      ScriptCode = code;
    }

    /// <summary>
    /// Prints the Html for this element
    /// </summary>
    public override string GetOuterHtml() {
      System.Text.StringBuilder html = new System.Text.StringBuilder();
      html.Append(GetStartTag());
      // Splitting on both '\r' and '\n' with empty entries removed treats CRLF as one break and
      // drops blank lines; a null ScriptCode gives no lines, so only the tags are printed.
      string[] scriptLines = (ScriptCode ?? "").Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
      for (int i = 0; i < scriptLines.Length; i++) {
        // Each line's own leading whitespace is kept, so it adds to this prefix; at IndentLevel 1,
        // "a();\r\n\r\nb();" prints as two lines, each starting with four spaces.
        html.Append(' ', (2 + (2 * IndentLevel)));
        html.AppendLine(scriptLines[i]);
      }
      html.Append(GetEndTag());
      return html.ToString();
    }
  }

  /// <summary>
  /// An element for storing stylesheet (CSS) code
  /// </summary>
  public class HtmlDomElementStyle : HtmlDomElement {
    private string m_StyleCode;

    /// <summary>
    /// Gets or sets the CSS code stored in this element
    /// </summary>
    public string StyleCode { get { return m_StyleCode; } set { m_StyleCode = value; } }
    /// <summary>
    /// Same pattern as the script node: the parser-facing setter is protected and forwards to
    /// StyleCode.
    /// </summary>
    [HtmlParserHelper(HtmlParserHelperType.ContentTarget)]
    protected void SetStyleCode(string code) {
      StyleCode = code;
    }

    /// <summary>
    /// Prints the HTML for this element
    /// </summary>
    public override string GetOuterHtml() {
      System.Text.StringBuilder html = new System.Text.StringBuilder();
      html.Append(GetStartTag());
      // Uses the same line handling as the script node: blank lines dropped, each kept line
      // indented by 2 + 2 * IndentLevel spaces.
      string[] styleLines = (StyleCode ?? "").Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
      for (int i = 0; i < styleLines.Length; i++) {
        html.Append(' ', 2 + (2 * IndentLevel));
        html.AppendLine(styleLines[i]);
      }
      html.Append(GetEndTag());
      return html.ToString();
    }
  }

  /// <summary>
  /// An element to store simple text
  /// </summary>
  public class HtmlDomElementText : HtmlDomElement {
    private string m_Text;

    /// <summary>
    /// Gets or sets the text stored in this element
    /// </summary>
    public string Text { get { return m_Text; } set { m_Text = value; } }

    /// <summary>
    /// Print the HTML code this element represents
    /// </summary>
    public override string GetOuterHtml() {
      System.Text.StringBuilder html = new System.Text.StringBuilder();
      // Text must be set before this is called, because Split is called on it directly; lines
      // break on '\n' only.
      string[] text = Text.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
      for (int i = 0; i < text.Length; i++) {
        html.Append(' ', (2 * IndentLevel));
        // Trim removes the leftover '\r' and surrounding spaces, so at IndentLevel 1 "  hi \r\n\n
        // there" prints as "  hi" and "  there"; a whitespace-only line still prints as bare
        // indentation.
        html.AppendLine(text[i].Trim());
      }
      return html.ToString();
    }
  }
  #endregion

  #region Special Elements
  /// <summary>
  /// An element that represents an HTML comment
  /// </summary>
  public class HtmlDomElementComment : HtmlDomElement {
    private string m_Comment;

    /// <summary>
    /// Gets or sets the comment in the Html document
    /// </summary>
    public string Comment { get { return m_Comment; } set { m_Comment = value; } }
    /// <summary>
    /// Parser-facing content setter, protected like the others.
    /// </summary>
    [HtmlParserHelper(HtmlParserHelperType.ContentTarget)]
    protected void SetComment(string comment) {
      Comment = comment;
    }

    /// <summary>
    /// Convert to Html
    /// </summary>
    public override string GetOuterHtml() {
      System.Text.StringBuilder html = new System.Text.StringBuilder();
      html.Append(' ', (2 * IndentLevel));
      html.Append("<!--");
      // A null or empty Comment prints as "<!---->" after the indentation.
      string[] comment = (Comment ?? "").Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
      for (int i = 0; i < comment.Length; i++) {
        // The first line follows "<!--" directly; later lines get the indentation again.
        if (i != 0) html.Append(' ', (2 * IndentLevel));
        html.Append(comment[i].Trim());
        // No line break follows the last line, so "-->" closes on the same line: at level 1, "a\n
        // b" prints "  <!--a", then "  b-->".
        if (i != comment.Length - 1) html.AppendLine();
      }
      html.AppendLine("-->");
      return html.ToString();
    }
  }

  /// <summary>
  /// An element that represents a DOCTYPE declaration
  /// </summary>
  public class HtmlDomElementDoctype : HtmlDomElement {
    private string m_Doctype;

    /// <summary>
    /// Gets or sets the Doctype defined by this node
    /// </summary>
    public string Doctype { get { return m_Doctype; } set { m_Doctype = value; } }
    /// <summary>
    /// Parser-facing content setter for the declaration text.
    /// </summary>
    [HtmlParserHelper(HtmlParserHelperType.ContentTarget)]
    protected void SetDoctype(string doctype) {
      Doctype = doctype;
    }

    /// <summary>
    /// Convert to Html
    /// </summary>
    public override string GetOuterHtml() {
      System.Text.StringBuilder html = new System.Text.StringBuilder();
      html.Append(' ', (2 * IndentLevel));
      html.Append("<!DOCTYPE");
      // No space is inserted after "<!DOCTYPE", so the stored value must carry its own leading
      // space, for example " html" giving "<!DOCTYPE html>"; a null value appends nothing.
      html.Append(Doctype);
      html.AppendLine(">");
      return html.ToString();
    }
  }
  #endregion

  #region Properties
  /// <summary>
  /// An object that represents an HTML attribute
  /// </summary>
  public class HtmlDomAttribute : ICloneable {
    private string m_Key;
    private string m_Value;

    /// <summary>
    /// Create a new HTML attribute
    /// </summary>
    /// <param name="key">The attribue</param>
    /// <param name="value">Tha value</param>
    public HtmlDomAttribute(string key, object value) {
      Key = key;
      // A null value is stored as an empty string, so a newly constructed attribute always prints
      // in key="value" form.
      Value = value == null ? "" : value.ToString();
    }

    /// <summary>
    /// Gets or sets the attribute of the HTML element
    /// </summary>
    public string Key { get { return m_Key; } set { m_Key = value; } }
    /// <summary>
    /// Gets or sets the value of the HTML attribute
    /// </summary>
    public string Value { get { return m_Value; } set { m_Value = value; } }

    /// <summary>
    /// Print to string
    /// </summary>
    public override string ToString() { return Value == null ? Key : string.Format("{0}=\"{1}\"", Key, Value); }
    /// <summary>
    /// Creates a copy of this attribute
    /// </summary>
    public HtmlDomAttribute Clone() { return new HtmlDomAttribute(Key, Value); }
    object ICloneable.Clone() { return Clone(); }
  }

  /// <summary>
  /// An iterator for HTML classes
  /// </summary>
  public class HtmlDomClass : IList<string> {
    /// <summary>
    /// Only the element is held; the class names are read from its attribute each time.
    /// </summary>
    private HtmlDomElement m_Element;

    /// <summary>
    /// Creates a new class iterator given an element
    /// </summary>
    /// <param name="element">The element</param>
    public HtmlDomClass(HtmlDomElement element) { Element = element; }

    /// <summary>
    /// Gets the element that this iterator works on
    /// </summary>
    public HtmlDomElement Element { get { return m_Element; } private set { m_Element = value; } }

    private List<string> getTiles() {
      // Only the first "class" attribute returned is used; without one the list is empty.
      HtmlDomAttribute[] cls = Element.GetAttribute("class", false);
      if (cls.Length == 0) return new List<string>();
      // Only spaces separate names, and repeats keep their first position: "a b a  c" reads as [a,
      // b, c].
      string[] parts = cls[0].Value.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
      List<string> tiles = new List<string>();
      for (int i = 0; i < parts.Length; i++)
        if (!tiles.Contains(parts[i]))
          tiles.Add(parts[i]);
      return tiles;
    }

    /// <summary>
    /// Writes the names back joined by single spaces, which also rewrites the attribute into that
    /// form.
    /// </summary>
    private void setTiles(List<string> tiles) {
      System.Text.StringBuilder cls = new System.Text.StringBuilder();
      for (int i = 0; i < tiles.Count; i++) {
        if (i != 0) cls.Append(' ');
        cls.Append(tiles[i]);
      }
      Element.SetAttribute("class", cls, false);
    }

    /// <summary>
    /// Indexes refer to the de-duplicated list, not to positions in the raw attribute text.
    /// </summary>
    public int IndexOf(string item) { return getTiles().IndexOf(item); }
    /// <summary>
    /// Every change reads the current names, edits the list and writes it all back.
    /// </summary>
    public void Insert(int index, string item) {
      List<string> tiles = getTiles();
      tiles.Insert(index, item);
      setTiles(tiles);
    }
    public void RemoveAt(int index) {
      List<string> tiles = getTiles();
      tiles.RemoveAt(index);
      setTiles(tiles);
    }
    public string this[int index] {
      get { return getTiles()[index]; }
      set {
        List<string> tiles = getTiles();
        tiles[index] = value;
        setTiles(tiles);
      }
    }

    /// <summary>
    /// A name already present is written twice but dropped on the next read: adding "a" to "a b"
    /// stores "a b a", and Count stays 2.
    /// </summary>
    public void Add(string item) {
      List<string> tiles = getTiles();
      tiles.Add(item);
      setTiles(tiles);
    }
    public void Clear() { setTiles(new List<string>()); }
    public bool Contains(string item) { return getTiles().Contains(item); }
    public void CopyTo(string[] array, int arrayIndex) { getTiles().CopyTo(array, arrayIndex); }

    /// <summary>
    /// Each call re-parses the attribute, so loops over Count and the indexer parse once per step.
    /// </summary>
    public int Count { get { return getTiles().Count; } }

    public bool IsReadOnly { get { return false; } }

    /// <summary>
    /// The attribute is written back even when the name is not found, which still normalises its
    /// spacing and duplicates.
    /// </summary>
    public bool Remove(string item) {
      List<string> tiles = getTiles();
      bool success = tiles.Remove(item);
      setTiles(tiles);
      return success;
    }

    /// <summary>
    /// Enumerates a fresh list, so changing the classes during a foreach does not disturb the loop.
    /// </summary>
    public IEnumerator<string> GetEnumerator() { return getTiles().GetEnumerator(); }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return getTiles().GetEnumerator(); }
  }
  #endregion

  #region Collections
  /// <summary>
  /// An ordered list of child elements that also searches and re-indents the subtree beneath it.
  /// </summary>
  public class HtmlDomElementCollection : IList<HtmlDomElement> {

    /// <summary>
    /// Copied into each element's Parent by Add and AddRange; Insert and the indexer setter leave
    /// Parent as it is.
    /// </summary>
    internal HtmlDomElement Parent;
    /// <summary>
    /// Increments or decrements all elements in this collection's indentation level
    /// </summary>
    /// <param name="level">The indentation level increment</param>
    public void AddIndentLevel(int level) {
      // Shifts each element and, recursively, all its descendants by the same amount; a negative
      // level moves them out, and null entries are skipped.
      elements.ForEach(delegate(HtmlDomElement e) {
        if (e != null) {
          e.IndentLevel += level;
          e.Elements.AddIndentLevel(level);
        }
      });
    }
    /// <summary>
    /// Sets the indentation level of the elements in this collection
    /// </summary>
    /// <param name="level">The indentation level</param>
    public void SetIndentLevel(int level) {
      // Direct children get exactly level and each deeper generation one more: SetIndentLevel(0)
      // gives children 0, grandchildren 1, and so on.
      elements.ForEach(delegate(HtmlDomElement e) {
        if (e != null) {
          e.IndentLevel = level;
          e.Elements.SetIndentLevel(level + 1);
        }
      });
    }
    /// <summary>
    /// Gets an element given its id
    /// </summary>
    /// <param name="id">The id of the element</param>
    public HtmlDomElement GetElementById(string id) {
      // Pre-order depth-first search: an element is checked before its own children, and the first
      // match wins; null is returned when nothing matches.
      for (int i = 0; i < elements.Count; i++) {
        HtmlDomElement e = elements[i];
        if (e.Id == id) return e;
        e = e.Elements.GetElementById(id);
        if (e != null) return e;
      }
      return null;
    }

    /// <summary>
    /// Gets a list of elements give for an element name
    /// </summary>
    /// <param name="name">The name of the element</param>
    /// <returns>An array of elements</returns>
    public HtmlDomElement[] GetElementsByName(string name) {
      // Collects every match in pre-order, including matches nested inside other matches; the name
      // comparison is ordinal and case-sensitive.
      List<HtmlDomElement> elems = new List<HtmlDomElement>();
      for (int i = 0; i < elements.Count; i++) {
        HtmlDomElement e = elements[i];
        if (e.ElementName == name) elems.Add(e);
        elems.AddRange(e.Elements.GetElementsByName(name));
      }
      return elems.ToArray();
    }
    /// <summary>
    /// Gets a list of elements give for a class name
    /// </summary>
    /// <param name="name">The name of the class</param>
    /// <returns>An array of elements</returns>
    public HtmlDomElement[] GetElementsByClassName(string name) {
      List<HtmlDomElement> elems = new List<HtmlDomElement>();
      for (int i = 0; i < elements.Count; i++) {
        HtmlDomElement e = elements[i];
        // Class.Contains re-parses each element's class attribute, so the check is an exact match
        // on one space-separated name.
        if (e.Class.Contains(name)) elems.Add(e);
        elems.AddRange(e.Elements.GetElementsByClassName(name));
      }
      return elems.ToArray();
    }

    /// <summary>
    /// Converts all the elements in this collection using a convertor function
    /// </summary>
    /// <typeparam name="T">An object to convert to</typeparam>
    /// <param name="converter">The function used for conversion</param>
    public List<T> ConvertAll<T>(Converter<HtmlDomElement, T> converter) {
      // Returns a new list; the collection itself is not changed.
      return elements.ConvertAll<T>(converter);
    }

    private List<HtmlDomElement> elements = new List<HtmlDomElement>();

    #region IList<HtmlDomElement> Members

    public int IndexOf(HtmlDomElement item) { return elements.IndexOf(item); }
    public void Insert(int index, HtmlDomElement item) { elements.Insert(index, item); }
    /// <summary>
    /// The indexer read throws on an invalid index before anything is changed; otherwise the
    /// element is detached, then removed.
    /// </summary>
    public void RemoveAt(int index) { elements[index].Parent = null; elements.RemoveAt(index); }
    public HtmlDomElement this[int index] { get { return elements[index]; } set { elements[index] = value; } }

    #endregion

    #region ICollection<HtmlDomElement> Members

    /// <summary>
    /// The element is appended first, then given this collection's Parent.
    /// </summary>
    public void Add(HtmlDomElement item) { elements.Add(item); item.Parent = Parent; }
    /// <summary>
    /// Adds a collection to this element
    /// </summary>
    /// <param name="collection">The collection of HTML elements to add</param>
    public void AddRange(IEnumerable<HtmlDomElement> collection) {
      // The source sequence is enumerated twice, once to copy and once to set each Parent.
      elements.AddRange(collection);
      foreach (HtmlDomElement e in collection) e.Parent = Parent;
    }

    /// <summary>
    /// Every element is detached before the list is emptied.
    /// </summary>
    public void Clear() { elements.ForEach(e => e.Parent = null); elements.Clear(); }
    public bool Contains(HtmlDomElement item) { return elements.Contains(item); }
    public void CopyTo(HtmlDomElement[] array, int arrayIndex) { elements.CopyTo(array, arrayIndex); }
    public int Count { get { return elements.Count; } }
    public bool IsReadOnly { get { return false; } }
    /// <summary>
    /// Parent is cleared before removal is attempted, so it is cleared even when the item is not in
    /// this collection.
    /// </summary>
    public bool Remove(HtmlDomElement item) { item.Parent = null; return elements.Remove(item); }

    #endregion

    #region IEnumerable<HtmlDomElement> Members

    /// <summary>
    /// Enumerates the live list, so adding or removing elements during a foreach makes the
    /// enumerator throw InvalidOperationException.
    /// </summary>
    public IEnumerator<HtmlDomElement> GetEnumerator() { return elements.GetEnumerator(); }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return elements.GetEnumerator(); }

    #endregion
  }
  #endregion
}
