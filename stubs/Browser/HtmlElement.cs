// Stands in for the element wrappers of the IE WebBrowser control (System.Windows.Forms.HtmlElement and
// HtmlElementCollection), which have no engine off Windows. Only the members DorraLix calls are declared.
// Each page element has exactly one HtmlElement, so == and Equals compare the element.
using System;
using System.Collections;
using System.Collections.Generic;
using HtmlAgilityPack;
using mshtml;

namespace System.Windows.Forms
{
    public sealed class HtmlElementEventArgs : EventArgs
    {
    }

    public delegate void HtmlElementEventHandler(object sender, HtmlElementEventArgs e);

    public sealed class HtmlElement
    {
        private readonly HTMLGenericElementClass _dom;

        internal HtmlElement(HTMLGenericElementClass dom)
        {
            _dom = dom;
        }

        /// <summary>
        /// Raised by InvokeMember("click"), before the click's default action.
        /// </summary>
        public event HtmlElementEventHandler Click;

        public object DomElement
        {
            get { return _dom; }
        }

        public HtmlDocument Document
        {
            get { return _dom.Document; }
        }

        public string TagName
        {
            get { return _dom.tagName; }
        }

        public string Id
        {
            get { return GetAttribute("id"); }
        }

        public string Name
        {
            get { return GetAttribute("name"); }
        }

        public bool Enabled
        {
            get { return _dom.Attribute("disabled") == null; }
        }

        public bool CanHaveChildren
        {
            get { return !HtmlNode.IsEmptyElement(_dom.Node.Name); }
        }

        public HtmlElement Parent
        {
            get { return _dom.Parent == null ? null : _dom.Parent.Wrapper; }
        }

        public HtmlElementCollection Children
        {
            get { return new HtmlElementCollection(_dom.Kids); }
        }

        /// <summary>
        /// The next element when only blanks separate it (IE7 mode keeps no blank text nodes), else null.
        /// </summary>
        public HtmlElement NextSibling
        {
            get
            {
                HtmlNode next = _dom.Node.NextSibling;
                while (next != null && next.NodeType == HtmlNodeType.Text && next.InnerText.Trim() == "")
                {
                    next = next.NextSibling;
                }
                HTMLGenericElementClass parent = _dom.Parent;
                return next == null || parent == null ? null : parent.Kids.Find(e => e.Node == next)?.Wrapper;
            }
        }

        public string InnerText
        {
            get { return _dom.innerText; }
            set { _dom.SetText(value); }
        }

        public string InnerHtml
        {
            get { return _dom.Node.InnerHtml; }
        }

        public string OuterHtml
        {
            get { return _dom.outerHTML; }
        }

        public HtmlElementCollection GetElementsByTagName(string tagName)
        {
            return HtmlElementCollection.ByTag(_dom.Descendants(), tagName);
        }

        /// <summary>
        /// The DOM property (IE7 mode) of that name, case-insensitive, as text; "" when there is none.
        /// </summary>
        public string GetAttribute(string attributeName)
        {
            return Convert.ToString(_dom.Property(attributeName));
        }

        public void SetAttribute(string attributeName, string value)
        {
            _dom.SetProperty(attributeName, value);
        }

        public void Focus()
        {
            _dom.Document.ActiveElement = this;
        }

        /// <summary>
        /// "click" raises Click and then does the default action: a link navigates to its href, a submit
        /// button submits its form, a checkbox toggles and a radio button is checked. No page script runs,
        /// so other names do nothing.
        /// </summary>
        public object InvokeMember(string methodName)
        {
            if (methodName.ToLowerInvariant() != "click")
            {
                return null;
            }
            if (Click != null)
            {
                Click(this, new HtmlElementEventArgs());
            }
            string tag = _dom.Node.Name;
            string href = _dom.Attribute("href");
            HTMLInputElementClass input = _dom as HTMLInputElementClass;
            string type = input != null ? input.Type : (_dom.Attribute("type") ?? "submit").ToLowerInvariant();
            if (tag == "a" && !string.IsNullOrEmpty(href) && !href.StartsWith("#") && !href.StartsWith("javascript:", StringComparison.OrdinalIgnoreCase))
            {
                _dom.Document.Window.Navigate(new Uri(_dom.Document.Url, HtmlEntity.DeEntitize(href)), null);
            }
            else if (input != null && (type == "checkbox" || type == "radio"))
            {
                input.@checked = type == "radio" || !input.@checked;
            }
            else if ((input != null || tag == "button") && (type == "submit" || type == "image"))
            {
                for (HTMLGenericElementClass e = _dom.Parent; e != null; e = e.Parent)
                {
                    if (e is HTMLFormElementClass)
                    {
                        ((HTMLFormElementClass)e).Submit(_dom);
                        break;
                    }
                }
            }
            return null;
        }
    }

    public sealed class HtmlElementCollection : IEnumerable
    {
        private readonly List<HtmlElement> _items = new List<HtmlElement>();

        internal HtmlElementCollection(IEnumerable<HTMLGenericElementClass> elements)
        {
            foreach (HTMLGenericElementClass e in elements)
            {
                _items.Add(e.Wrapper);
            }
        }

        internal static HtmlElementCollection ByTag(IEnumerable<HTMLGenericElementClass> elements, string tagName)
        {
            string tag = tagName.ToLowerInvariant();
            return new HtmlElementCollection(new List<HTMLGenericElementClass>(elements).FindAll(e => e.Node.Name == tag));
        }

        public int Count
        {
            get { return _items.Count; }
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException out of range.
        /// </summary>
        public HtmlElement this[int index]
        {
            get { return _items[index]; }
        }

        /// <summary>
        /// The first element whose id or name is elementId; null when there is none.
        /// </summary>
        public HtmlElement this[string elementId]
        {
            get { return _items.Find(e => e.Id == elementId || e.Name == elementId); }
        }

        public HtmlElementCollection GetElementsByName(string name)
        {
            List<HTMLGenericElementClass> found = new List<HTMLGenericElementClass>();
            foreach (HtmlElement e in _items)
            {
                if (e.GetAttribute("name") == name)
                {
                    found.Add((HTMLGenericElementClass)e.DomElement);
                }
            }
            return new HtmlElementCollection(found);
        }

        public IEnumerator GetEnumerator()
        {
            return _items.GetEnumerator();
        }
    }
}
