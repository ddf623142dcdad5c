// Stands in for the mshtml DOM of Internet Explorer (the Microsoft.mshtml interop types), which does not
// exist off Windows. Only the types and members that DorraLix calls are declared. One object per element,
// of the class its tag needs, lives as long as its page; legacy IE (document mode 7) property semantics.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using HtmlAgilityPack;

namespace mshtml
{
    public interface IHTMLElement
    {
        IHTMLElement parentElement { get; }
        IHTMLStyle style { get; }
        string tagName { get; }
        string outerHTML { get; }
        string innerText { get; }
        object getAttribute(string strAttributeName, int lFlags = 0);
    }

    public interface IHTMLStyle
    {
        string display { get; }
        string visibility { get; }
    }

    public interface IHTMLElementCollection : IEnumerable
    {
        int length { get; }
        object item(object name, object index);
    }

    public interface DispHTMLTable : IHTMLElement
    {
        IHTMLElementCollection rows { get; }
    }

    public interface HTMLTable : DispHTMLTable
    {
    }

    public interface DispHTMLTableRow : IHTMLElement
    {
        IHTMLElementCollection cells { get; }
    }

    public interface HTMLTableRow : DispHTMLTableRow
    {
    }

    public interface DispHTMLTableCell : IHTMLElement
    {
        object children { get; }
    }

    public interface HTMLTableCell : DispHTMLTableCell
    {
    }

    public interface HTMLInputTextElement
    {
        string value { get; set; }
    }

    public interface IHTMLInputElement
    {
        bool @checked { get; }
    }

    public interface IHTMLOptionElement
    {
        bool selected { get; set; }
    }

    public interface HTMLFormElement
    {
        void submit();
    }

    /// <summary>
    /// An element of the page; the other element classes derive from it.
    /// </summary>
    public class HTMLGenericElementClass : IHTMLElement
    {
        internal HtmlNode Node;
        internal System.Windows.Forms.HtmlDocument Document;
        internal HTMLGenericElementClass Parent;
        internal List<HTMLGenericElementClass> Kids = new List<HTMLGenericElementClass>();
        internal System.Windows.Forms.HtmlElement Wrapper;

        /// <summary>
        /// Makes the object of the class the tag needs for an HtmlAgilityPack element, and those of its
        /// descendants.
        /// </summary>
        internal static HTMLGenericElementClass Create(HtmlNode node, System.Windows.Forms.HtmlDocument document)
        {
            HTMLGenericElementClass elem;
            switch (node.Name)
            {
                case "table": elem = new HTMLTableClass(); break;
                case "tbody":
                case "thead":
                case "tfoot": elem = new HTMLTableSectionClass(); break;
                case "tr": elem = new HTMLTableRowClass(); break;
                case "td":
                case "th": elem = new HTMLTableCellClass(); break;
                case "input": elem = new HTMLInputElementClass(); break;
                case "option": elem = new HTMLOptionElementClass(); break;
                case "form": elem = new HTMLFormElementClass(); break;
                default: elem = new HTMLGenericElementClass(); break;
            }
            elem.Node = node;
            elem.Document = document;
            elem.Wrapper = new System.Windows.Forms.HtmlElement(elem);
            if (node.Name == "table")
            {
                // IE puts rows written directly in a TABLE into a TBODY.
                HtmlNode body = null;
                foreach (HtmlNode child in new List<HtmlNode>(node.ChildNodes))
                {
                    if (child.Name == "tr")
                    {
                        if (body == null)
                        {
                            body = node.InsertBefore(node.OwnerDocument.CreateElement("tbody"), child);
                        }
                        node.RemoveChild(child);
                        body.AppendChild(child);
                    }
                }
            }
            foreach (HtmlNode child in node.ChildNodes)
            {
                if (child.NodeType == HtmlNodeType.Element)
                {
                    HTMLGenericElementClass kid = Create(child, document);
                    kid.Parent = elem;
                    elem.Kids.Add(kid);
                }
            }
            elem.Loaded();
            // This runs for a SELECT with a size above 1 too, where browsers show a list box and
            // select nothing by default.
            if (node.Name == "select" && elem.Attribute("multiple") == null)
            {
                // A single-choice SELECT shows one option: the last marked one, else the first.
                List<HTMLGenericElementClass> options = new List<HTMLGenericElementClass>(elem.Descendants()).FindAll(e => e is HTMLOptionElementClass);
                HTMLGenericElementClass shown = options.FindLast(e => ((HTMLOptionElementClass)e).selected) ?? (options.Count > 0 ? options[0] : null);
                if (shown != null)
                {
                    ((HTMLOptionElementClass)shown).selected = true;
                }
            }
            return elem;
        }

        internal virtual void Loaded()
        {
        }

        internal IEnumerable<HTMLGenericElementClass> Descendants()
        {
            foreach (HTMLGenericElementClass kid in Kids)
            {
                yield return kid;
                foreach (HTMLGenericElementClass d in kid.Descendants())
                {
                    yield return d;
                }
            }
        }

        internal string Attribute(string name)
        {
            return Node.GetAttributeValue(name, null);
        }

        /// <summary>
        /// getAttribute in IE7 mode reads the DOM property: null when there is none.
        /// </summary>
        internal virtual object Property(string name)
        {
            string lower = name.ToLowerInvariant();
            if (lower == "classname")
            {
                return Attribute("class");
            }
            if (Node.Name == "select" && (lower == "value" || lower == "selectedindex"))
            {
                int i = 0;
                foreach (HTMLGenericElementClass e in Descendants())
                {
                    HTMLOptionElementClass option = e as HTMLOptionElementClass;
                    if (option != null && option.selected)
                    {
                        return lower == "value" ? option.Property("value") : i;
                    }
                    i += option != null ? 1 : 0;
                }
                return lower == "value" ? (object)"" : -1;
            }
            return Attribute(name);
        }

        internal virtual void SetProperty(string name, string value)
        {
            string lower = name.ToLowerInvariant();
            if (Node.Name == "select" && (lower == "value" || lower == "selectedindex"))
            {
                int i = 0;
                foreach (HTMLGenericElementClass option in Descendants())
                {
                    HTMLOptionElementClass o = option as HTMLOptionElementClass;
                    if (o != null)
                    {
                        o.selected = lower == "value" ? Convert.ToString(o.Property("value")) == value : i++.ToString() == value;
                    }
                }
                return;
            }
            Node.SetAttributeValue(lower == "classname" ? "class" : name, value);
        }

        /// <summary>
        /// innerText replaces the children by the text.
        /// </summary>
        internal void SetText(string value)
        {
            foreach (HTMLGenericElementClass kid in Kids)
            {
                kid.Parent = null;
            }
            Kids.Clear();
            Node.RemoveAllChildren();
            Node.AppendChild(Node.OwnerDocument.CreateTextNode(HtmlEntity.Entitize(value ?? "")));
        }

        /// <summary>
        /// Only BR gives a line break, and script and style text is left out; IE's innerText also
        /// breaks lines around block elements such as DIV, P and table rows.
        /// </summary>
        private static void AppendText(HtmlNode node, StringBuilder text)
        {
            foreach (HtmlNode child in node.ChildNodes)
            {
                if (child.NodeType == HtmlNodeType.Text)
                {
                    text.Append(Regex.Replace(HtmlEntity.DeEntitize(((HtmlTextNode)child).Text), "[ \t\r\n\f]+", " "));
                }
                else if (child.Name == "br")
                {
                    text.Append("\r\n");
                }
                else if (child.NodeType == HtmlNodeType.Element && child.Name != "script" && child.Name != "style")
                {
                    AppendText(child, text);
                }
            }
        }

        internal IHTMLElementCollection Collect(Predicate<HTMLGenericElementClass> match, IEnumerable<HTMLGenericElementClass> from)
        {
            List<HTMLGenericElementClass> items = new List<HTMLGenericElementClass>();
            foreach (HTMLGenericElementClass elem in from)
            {
                if (match(elem))
                {
                    items.Add(elem);
                }
            }
            return new ElementCollection(items);
        }

        public IHTMLElement parentElement
        {
            get { return Parent; }
        }

        public IHTMLStyle style
        {
            get { return new Style(Attribute("style")); }
        }

        public string tagName
        {
            get { return Node.Name.ToUpperInvariant(); }
        }

        public string outerHTML
        {
            // Gives HtmlAgilityPack's markup, not IE's: IE in IE7 mode builds outerHTML from the
            // DOM, with upper-case tag names.
            get { return Node.OuterHtml; }
        }

        /// <summary>
        /// The rendered text: blanks collapsed, BR as a line break; null when empty, as in IE.
        /// </summary>
        public string innerText
        {
            get
            {
                StringBuilder text = new StringBuilder();
                AppendText(Node, text);
                string s = text.ToString().Trim(' ');
                return s == "" ? null : s;
            }
        }

        public string className
        {
            get { return Attribute("class"); }
        }

        public object children
        {
            get { return Collect(e => true, Kids); }
        }

        /// <summary>
        /// lFlags is ignored, unlike IE, where a flag of 1 asks for a case-sensitive match and 2
        /// for the value as a string.
        /// </summary>
        public object getAttribute(string strAttributeName, int lFlags = 0)
        {
            return Property(strAttributeName);
        }
    }

    public class HTMLTableClass : HTMLGenericElementClass, HTMLTable
    {
        /// <summary>
        /// Every row of this table, in its sections, but not those of nested tables.
        /// </summary>
        public IHTMLElementCollection rows
        {
            get { return Collect(e => e is HTMLTableRowClass && e.Parent.Parent == this, Descendants()); }
        }
    }

    public class HTMLTableSectionClass : HTMLGenericElementClass
    {
        public IHTMLElementCollection rows
        {
            get { return Collect(e => e is HTMLTableRowClass, Kids); }
        }
    }

    public class HTMLTableRowClass : HTMLGenericElementClass, HTMLTableRow
    {
        public IHTMLElementCollection cells
        {
            get { return Collect(e => e is HTMLTableCellClass, Kids); }
        }
    }

    public class HTMLTableCellClass : HTMLGenericElementClass, HTMLTableCell
    {
    }

    public class HTMLInputElementClass : HTMLGenericElementClass, IHTMLInputElement, HTMLInputTextElement
    {
        private string _value;
        private bool _checked;

        internal override void Loaded()
        {
            _value = Attribute("value") ?? "";
            _checked = Attribute("checked") != null;
        }

        internal string Type
        {
            // An unknown type comes back as written; IE treats an unknown type as text and reports
            // text.
            get { return (Attribute("type") ?? "text").ToLowerInvariant(); }
        }

        internal override object Property(string name)
        {
            switch (name.ToLowerInvariant())
            {
                case "value": return _value;
                case "checked": return _checked;
                case "type": return Type;
            }
            return base.Property(name);
        }

        internal override void SetProperty(string name, string value)
        {
            switch (name.ToLowerInvariant())
            {
                case "value": _value = value ?? ""; break;
                case "checked": @checked = IsTrue(value); break;
                default: base.SetProperty(name, value); break;
            }
        }

        internal static bool IsTrue(string value)
        {
            return !string.IsNullOrEmpty(value) && value.ToLowerInvariant() != "false";
        }

        public string value
        {
            get { return _value; }
            set { _value = value ?? ""; }
        }

        /// <summary>
        /// Checking a radio button clears the others of its group in the same form.
        /// </summary>
        public bool @checked
        {
            get { return _checked; }
            set
            {
                if (value && Type == "radio")
                {
                    foreach (HTMLGenericElementClass e in Form().Descendants())
                    {
                        HTMLInputElementClass radio = e as HTMLInputElementClass;
                        // Radios with no name all match here, so checking one clears the others in
                        // the form; in browsers a radio without a name belongs to no group.
                        if (radio != null && radio.Type == "radio" && radio.Attribute("name") == Attribute("name"))
                        {
                            radio._checked = false;
                        }
                    }
                }
                _checked = value;
            }
        }

        /// <summary>
        /// The FORM that holds this element, or the outermost element when there is none.
        /// </summary>
        internal HTMLGenericElementClass Form()
        {
            HTMLGenericElementClass e = this;
            while (!(e is HTMLFormElementClass) && e.Parent != null)
            {
                e = e.Parent;
            }
            return e;
        }
    }

    public class HTMLOptionElementClass : HTMLGenericElementClass, IHTMLOptionElement
    {
        private bool _selected;

        internal override void Loaded()
        {
            _selected = Attribute("selected") != null;
        }

        internal override object Property(string name)
        {
            switch (name.ToLowerInvariant())
            {
                case "value": return Attribute("value") ?? innerText ?? "";
                case "selected": return _selected;
            }
            return base.Property(name);
        }

        internal override void SetProperty(string name, string value)
        {
            if (name.ToLowerInvariant() == "selected")
            {
                selected = HTMLInputElementClass.IsTrue(value);
            }
            else
            {
                base.SetProperty(name, value);
            }
        }

        /// <summary>
        /// Selecting an option of a single-choice SELECT clears the others.
        /// </summary>
        public bool selected
        {
            get { return _selected; }
            set
            {
                HTMLGenericElementClass select = Parent;
                while (value && select != null && select.Node.Name != "select")
                {
                    select = select.Parent;
                }
                if (value && select != null && select.Attribute("multiple") == null)
                {
                    foreach (HTMLGenericElementClass e in select.Descendants())
                    {
                        if (e is HTMLOptionElementClass)
                        {
                            ((HTMLOptionElementClass)e)._selected = false;
                        }
                    }
                }
                _selected = value;
            }
        }
    }

    public class HTMLFormElementClass : HTMLGenericElementClass, HTMLFormElement
    {
        public void submit()
        {
            Submit(null);
        }

        /// <summary>
        /// Sends the named fields (and the button that submits, if any) to the action URL:
        /// a query string for GET, a form body for POST.
        /// </summary>
        internal void Submit(HTMLGenericElementClass button)
        {
            StringBuilder fields = new StringBuilder();
            foreach (HTMLGenericElementClass e in Descendants())
            {
                string name = e.Attribute("name");
                string tag = e.Node.Name;
                string type = e is HTMLInputElementClass ? ((HTMLInputElementClass)e).Type : "";
                bool button_ = type == "submit" || type == "image" || type == "button" || type == "reset" || tag == "button";
                if (string.IsNullOrEmpty(name) || e.Attribute("disabled") != null
                    || (tag != "input" && tag != "select" && tag != "textarea" && tag != "button")
                    || (button_ && e != button) || type == "file"
                    || ((type == "checkbox" || type == "radio") && !((HTMLInputElementClass)e).@checked))
                {
                    continue;
                }
                // A SELECT gives only its first selected option's value, so a multiple SELECT
                // sends one pair; browsers send a pair for each selected option. An image button
                // goes as name=value, where browsers send the click point as name.x and name.y.
                string value = tag == "textarea" ? HtmlEntity.DeEntitize(e.Node.InnerText) : Convert.ToString(e.Property("value"));
                if (type == "checkbox" || type == "radio")
                {
                    value = e.Attribute("value") ?? "on";
                }
                // UrlEncode works in UTF-8 whatever the page's encoding; browsers encode form data
                // in the page's character encoding.
                fields.Append((fields.Length > 0 ? "&" : "") + System.Net.WebUtility.UrlEncode(name) + "=" + System.Net.WebUtility.UrlEncode(value));
            }
            Uri action = new Uri(Document.Url, Attribute("action") ?? "");
            if ((Attribute("method") ?? "get").ToLowerInvariant() == "post")
            {
                Document.Window.Navigate(action, Encoding.ASCII.GetBytes(fields.ToString()));
            }
            else
            {
                Document.Window.Navigate(new Uri(action.GetLeftPart(UriPartial.Path) + "?" + fields), null);
            }
        }
    }

    internal class Style : IHTMLStyle
    {
        private readonly string _style;

        internal Style(string style)
        {
            _style = style ?? "";
        }

        private string Get(string name)
        {
            Match m = Regex.Match(_style, @"(^|;)\s*" + name + @"\s*:\s*([^;]*)", RegexOptions.IgnoreCase);
            return m.Success ? m.Groups[2].Value.Trim().ToLowerInvariant() : "";
        }

        public string display
        {
            get { return Get("display"); }
        }

        public string visibility
        {
            get { return Get("visibility"); }
        }
    }

    internal class ElementCollection : IHTMLElementCollection
    {
        private readonly List<HTMLGenericElementClass> _items;

        internal ElementCollection(List<HTMLGenericElementClass> items)
        {
            _items = items;
        }

        public int length
        {
            get { return _items.Count; }
        }

        /// <summary>
        /// By index, or the first element with that id or name; null when there is none.
        /// </summary>
        public object item(object name, object index)
        {
            // index is ignored and a string gives the first match; in IE, a string that several
            // elements match gives a collection of them, from which index picks one.
            if (name is int)
            {
                int i = (int)name;
                return i >= 0 && i < _items.Count ? _items[i] : null;
            }
            return _items.Find(e => e.Attribute("id") == name as string || e.Attribute("name") == name as string);
        }

        public IEnumerator GetEnumerator()
        {
            return _items.GetEnumerator();
        }
    }
}
