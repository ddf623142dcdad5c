// Stands in for the document and window wrappers of the IE WebBrowser control (System.Windows.Forms
// HtmlDocument, HtmlWindow, HtmlWindowCollection), which have no engine off Windows. Only the members
// DorraLix calls are declared. Page scripts do not run.
using System;
using System.Collections;
using System.Collections.Generic;
using mshtml;

namespace System.Windows.Forms
{
    public sealed class HtmlDocument
    {
        private readonly HtmlWindow _window;
        private readonly List<HTMLGenericElementClass> _roots = new List<HTMLGenericElementClass>();
        private HtmlElement _activeElement;

        /// <summary>
        /// Parses the page into one DOM object per element.
        /// </summary>
        internal HtmlDocument(HtmlWindow window, Uri url, string html, string encoding)
        {
            _window = window;
            Url = url;
            Text = html;
            Encoding = encoding;
            HtmlAgilityPack.HtmlDocument page = new HtmlAgilityPack.HtmlDocument();
            page.LoadHtml(html);
            foreach (HtmlAgilityPack.HtmlNode node in page.DocumentNode.ChildNodes)
            {
                if (node.NodeType == HtmlAgilityPack.HtmlNodeType.Element)
                {
                    _roots.Add(HTMLGenericElementClass.Create(node, this));
                }
            }
        }

        internal string Text { get; private set; }

        internal IEnumerable<HTMLGenericElementClass> Elements()
        {
            foreach (HTMLGenericElementClass root in _roots)
            {
                yield return root;
                foreach (HTMLGenericElementClass e in root.Descendants())
                {
                    yield return e;
                }
            }
        }

        public Uri Url { get; private set; }

        public string Encoding { get; private set; }

        public string DefaultEncoding
        {
            get { return System.Text.Encoding.Default.WebName; }
        }

        public HtmlWindow Window
        {
            get { return _window; }
        }

        public HtmlElementCollection All
        {
            get { return new HtmlElementCollection(Elements()); }
        }

        public string Title
        {
            get
            {
                HtmlElementCollection titles = GetElementsByTagName("title");
                return titles.Count == 0 ? "" : titles[0].InnerText ?? "";
            }
        }

        public string Domain
        {
            get { return Url.Host; }
        }

        public string Cookie
        {
            get { return Url.Scheme.StartsWith("http") ? WebBrowser.Cookies.GetCookieHeader(Url) : ""; }
        }

        /// <summary>
        /// The element last given the focus, else BODY.
        /// </summary>
        public HtmlElement ActiveElement
        {
            get
            {
                HtmlElementCollection body = GetElementsByTagName("body");
                return _activeElement ?? (body.Count > 0 ? body[0] : All[0]);
            }
            internal set { _activeElement = value; }
        }

        public HtmlElementCollection GetElementsByTagName(string tagName)
        {
            return HtmlElementCollection.ByTag(Elements(), tagName);
        }

        public HtmlElement GetElementById(string id)
        {
            // Only an exact id match counts here; IE's getElementById in IE7 mode also returns an
            // element whose name matches, and it ignores case.
            foreach (HTMLGenericElementClass e in Elements())
            {
                if (e.Attribute("id") == id)
                {
                    return e.Wrapper;
                }
            }
            return null;
        }

        /// <summary>
        /// There is no script engine: null, as IE's InvokeScript gives on a script error.
        /// </summary>
        public object InvokeScript(string scriptName, object[] args)
        {
            return null;
        }
    }

    /// <summary>
    /// The browser's window or one of its first-level frames (IFRAME/FRAME).
    /// </summary>
    public sealed class HtmlWindow
    {
        internal readonly WebBrowser Browser;
        internal readonly HtmlWindow ParentWindow;
        internal readonly HtmlElement FrameElement;
        internal HtmlDocument Doc;
        internal List<HtmlWindow> FrameList = new List<HtmlWindow>();
        internal int Pending;

        internal HtmlWindow(WebBrowser browser, HtmlWindow parent, HtmlElement frameElement)
        {
            Browser = browser;
            ParentWindow = parent;
            FrameElement = frameElement;
        }

        /// <summary>
        /// A frame from another origin than its parent throws UnauthorizedAccessException, as in IE.
        /// </summary>
        private HtmlDocument Checked()
        {
            if (ParentWindow != null && Doc.Url.Scheme != "about" && Doc.Url.GetLeftPart(UriPartial.Authority) != ParentWindow.Doc.Url.GetLeftPart(UriPartial.Authority))
            {
                throw new UnauthorizedAccessException("Access is denied.");
            }
            return Doc;
        }

        public HtmlDocument Document
        {
            get { return Checked(); }
        }

        public Uri Url
        {
            get { return Checked().Url; }
        }

        public string Name
        {
            get { return FrameElement == null || Checked() == null ? "" : FrameElement.Name; }
        }

        public HtmlElement WindowFrameElement
        {
            get { return FrameElement; }
        }

        public HtmlWindowCollection Frames
        {
            get { return new HtmlWindowCollection(FrameList); }
        }

        internal void Navigate(Uri url, byte[] postData)
        {
            Browser.Load(this, url, postData, null);
        }
    }

    public sealed class HtmlWindowCollection : IEnumerable
    {
        private readonly List<HtmlWindow> _windows;

        internal HtmlWindowCollection(List<HtmlWindow> windows)
        {
            _windows = windows;
        }

        public int Count
        {
            get { return _windows.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return _windows.GetEnumerator();
        }
    }
}
