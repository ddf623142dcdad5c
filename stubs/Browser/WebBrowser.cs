// Stands in for the IE WebBrowser control (System.Windows.Forms.WebBrowser), which has no engine off
// Windows. Only the members DorraLix calls are declared. It loads http:, https: and file: pages and HTML
// text, parses them into the mshtml stand-in, runs no page script and paints no page.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;

namespace System.Windows.Forms
{
    public class WebBrowser : Control
    {
        /// <summary>
        /// The version of Internet Explorer this control stands in for.
        /// </summary>
        private static readonly Version IEVersion = new Version(11, 0);

        internal static readonly CookieContainer Cookies = new CookieContainer();

        private readonly HtmlWindow _window;
        private WebBrowserReadyState _readyState = WebBrowserReadyState.Uninitialized;
        private int _loads;
        private int _pages;

        public WebBrowser()
        {
            _window = new HtmlWindow(this, null, null);
        }

        /// <summary>
        /// Raised on the UI thread when a page (or a frame that navigated alone) has loaded, never inside
        /// Navigate.
        /// </summary>
        public event WebBrowserDocumentCompletedEventHandler DocumentCompleted;

        public HtmlDocument Document
        {
            get { return _window.Doc; }
        }

        public Uri Url
        {
            get { return _window.Doc == null ? null : _window.Doc.Url; }
        }

        public WebBrowserReadyState ReadyState
        {
            get { return _readyState; }
        }

        public Version Version
        {
            get { return IEVersion; }
        }

        public bool ScriptErrorsSuppressed { get; set; }

        public bool CanGoBack
        {
            get { return _pages > 1; }
        }

        public bool CanGoForward
        {
            get { return false; }
        }

        public string DocumentTitle
        {
            get { return _window.Doc == null ? "" : _window.Doc.Title; }
        }

        public string DocumentType
        {
            get { return "HTML Document"; }
        }

        public WebBrowserEncryptionLevel EncryptionLevel
        {
            get { return Url != null && Url.Scheme == Uri.UriSchemeHttps ? WebBrowserEncryptionLevel.Bit128 : WebBrowserEncryptionLevel.Insecure; }
        }

        /// <summary>
        /// Setting it loads the text as about:blank, completing as a navigation does.
        /// </summary>
        public string DocumentText
        {
            get { return _window.Doc == null ? "" : _window.Doc.Text; }
            set { Load(_window, new Uri("about:blank"), null, value ?? ""); }
        }

        public void Navigate(string urlString)
        {
            Navigate(new Uri(urlString, UriKind.RelativeOrAbsolute));
        }

        /// <summary>
        /// A relative Uri is taken against the current Url.
        /// </summary>
        public void Navigate(Uri url)
        {
            Load(_window, url.IsAbsoluteUri ? url : new Uri(Url, url), null, null);
        }

        public void Refresh(WebBrowserRefreshOption opt)
        {
            if (_window.Doc != null)
            {
                Load(_window, Url, null, Url.Scheme == "about" ? _window.Doc.Text : null);
            }
        }

        /// <summary>
        /// Fetches and parses the page (with its frames, for the top window) on a worker thread, then
        /// shows it and raises DocumentCompleted on the UI thread. A later load of the same window wins.
        /// </summary>
        internal void Load(HtmlWindow window, Uri url, byte[] postData, string text)
        {
            if (!IsHandleCreated)
            {
                CreateHandle();
            }
            int token = ++window.Pending;
            _loads++;
            _readyState = WebBrowserReadyState.Loading;
            ThreadPool.QueueUserWorkItem(delegate
            {
                HtmlDocument document = Fetch(window, url, postData, text);
                List<HtmlWindow> frames = new List<HtmlWindow>();
                if (window == _window)
                {
                    foreach (HtmlElement frame in document.All)
                    {
                        if (frame.TagName == "IFRAME" || frame.TagName == "FRAME")
                        {
                            HtmlWindow child = new HtmlWindow(this, window, frame);
                            string src = frame.GetAttribute("src");
                            child.Doc = src == "" ? new HtmlDocument(child, new Uri("about:blank"), "", "utf-8")
                                : Fetch(child, new Uri(document.Url, src), null, null);
                            frames.Add(child);
                        }
                    }
                }
                try
                {
                    BeginInvoke((MethodInvoker)delegate { Completed(window, token, document, frames); });
                }
                catch (InvalidOperationException)
                {
                    // The control is gone.
                }
            });
        }

        private void Completed(HtmlWindow window, int token, HtmlDocument document, List<HtmlWindow> frames)
        {
            if (--_loads == 0)
            {
                _readyState = WebBrowserReadyState.Complete;
            }
            if (token != window.Pending)
            {
                return;
            }
            window.Doc = document;
            if (window == _window)
            {
                window.FrameList = frames;
                _pages++;
            }
            if (DocumentCompleted != null)
            {
                DocumentCompleted(this, new WebBrowserDocumentCompletedEventArgs(document.Url));
            }
        }

        /// <summary>
        /// Reads the page; the charset comes from the response header or a META tag, else UTF-8. A failed
        /// load gives a page with the error message, as IE shows an error page.
        /// </summary>
        private static HtmlDocument Fetch(HtmlWindow window, Uri url, byte[] postData, string text)
        {
            string charset = "utf-8";
            try
            {
                if (text == null && (url.IsFile || url.Scheme.StartsWith("http")))
                {
                    byte[] bytes;
                    string contentType = "";
                    if (url.IsFile)
                    {
                        bytes = File.ReadAllBytes(url.LocalPath);
                    }
                    else
                    {
                        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                        request.CookieContainer = Cookies;
                        if (postData != null)
                        {
                            request.Method = "POST";
                            request.ContentType = "application/x-www-form-urlencoded";
                            using (Stream body = request.GetRequestStream())
                            {
                                body.Write(postData, 0, postData.Length);
                            }
                        }
                        HttpWebResponse response;
                        try
                        {
                            response = (HttpWebResponse)request.GetResponse();
                        }
                        catch (WebException e) when (e.Response != null)
                        {
                            response = (HttpWebResponse)e.Response;
                        }
                        using (response)
                        using (MemoryStream content = new MemoryStream())
                        {
                            response.GetResponseStream().CopyTo(content);
                            bytes = content.ToArray();
                            contentType = response.ContentType;
                            url = response.ResponseUri;
                        }
                    }
                    Match m = Regex.Match(contentType + " " + System.Text.Encoding.ASCII.GetString(bytes, 0, Math.Min(bytes.Length, 4096)),
                        @"charset\s*=\s*[""']?([\w-]+)", RegexOptions.IgnoreCase);
                    charset = m.Success ? m.Groups[1].Value : charset;
                    using (StreamReader reader = new StreamReader(new MemoryStream(bytes), System.Text.Encoding.GetEncoding(charset), true))
                    {
                        text = reader.ReadToEnd();
                    }
                }
            }
            catch (Exception e)
            {
                text = "<html><body>" + WebUtility.HtmlEncode(e.Message) + "</body></html>";
            }
            return new HtmlDocument(window, url, text ?? "", charset);
        }
    }
}
