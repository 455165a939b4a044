/*
 * The generic tag node and the document. An element has a name, attributes and children and prints
 * itself as a start tag, its children and, if required, an end tag, two spaces per indent level.
 * Its child collection knows the element, so every child added gets it as Parent. A document is
 * only the top-level container the parser fills.
 */
using System;
using System.Collections.Generic;

namespace UseFullFunctions.Web.HtmlDom {

  /// <summary>
  /// An HTML tag with attributes and child elements
  /// </summary>
  public class HtmlDomElement : HtmlDomBasicElement {
    private bool m_ClosingTagRequired;
    private string m_ElementName;
    private HtmlDomElement m_Parent;

    /// <summary>
    /// The attributes in the order they were written
    /// </summary>
    internal List<HtmlDomAttribute> attributes = new List<HtmlDomAttribute>();

    /// <summary>
    /// Creates a new HTML element
    /// </summary>
    public HtmlDomElement() { Elements.Parent = this; }

    /// <summary>
    /// Gets whether the element is printed with an end tag
    /// </summary>
    public bool ClosingTagRequired { get { return m_ClosingTagRequired; } protected internal set { m_ClosingTagRequired = value; } }
    /// <summary>
    /// Gets or sets the tag name of the element
    /// </summary>
    public string ElementName { get { return m_ElementName; } set { m_ElementName = value; } }
    /// <summary>
    /// Gets the element this element is a child of
    /// </summary>
    public HtmlDomElement Parent { get { return m_Parent; } internal set { m_Parent = value; } }

    /// <summary>
    /// Gets the value of the id attribute
    /// </summary>
    public string Id {
      get {
        HtmlDomAttribute[] id = GetAttribute("id", false);
        return id.Length == 0 ? null : id[0].Value;
      }
    }

    /// <summary>
    /// Gets the classes of the element
    /// </summary>
    public HtmlDomClass Class { get { return new HtmlDomClass(this); } }

    /// <summary>
    /// Gets all attributes with the given key
    /// </summary>
    /// <param name="key">The attribute</param>
    /// <param name="caseSensitive">Whether the key is compared case-sensitive</param>
    public HtmlDomAttribute[] GetAttribute(string key, bool caseSensitive) {
      StringComparison comparison = caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
      return attributes.FindAll(a => string.Equals(a.Key, key, comparison)).ToArray();
    }

    /// <summary>
    /// Sets the first attribute with the given key, or adds it
    /// </summary>
    /// <param name="key">The attribute</param>
    /// <param name="value">The value</param>
    /// <param name="caseSensitive">Whether the key is compared case-sensitive</param>
    public void SetAttribute(string key, object value, bool caseSensitive) {
      StringComparison comparison = caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
      int index = attributes.FindIndex(a => string.Equals(a.Key, key, comparison));
      if (index < 0) attributes.Add(new HtmlDomAttribute(key, value));
      else attributes[index] = new HtmlDomAttribute(attributes[index].Key, value);
    }

    /// <summary>
    /// Prints the start tag with its attributes on its own line
    /// </summary>
    protected string GetStartTag() {
      System.Text.StringBuilder html = new System.Text.StringBuilder();
      html.Append(' ', (2 * IndentLevel));
      html.Append('<').Append(ElementName);
      for (int i = 0; i < attributes.Count; i++) html.Append(' ').Append(attributes[i]);
      html.AppendLine(">");
      return html.ToString();
    }

    /// <summary>
    /// Prints the end tag on its own line
    /// </summary>
    protected string GetEndTag() { return new string(' ', (2 * IndentLevel)) + "</" + ElementName + ">" + Environment.NewLine; }

    /// <summary>
    /// Prints the HTML for this element
    /// </summary>
    public virtual string GetOuterHtml() {
      return GetStartTag() + GetHtml() + (ClosingTagRequired ? GetEndTag() : "");
    }
  }

  /// <summary>
  /// An HTML document holding the top-level elements
  /// </summary>
  public class HtmlDomDocument : HtmlDomBasicElement {
  }
}
