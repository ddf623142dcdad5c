extern alias swf;

using System;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace DorraLix.Tests
{
    /// <summary>
    /// A Navigation whose browser shows a given page, for the steps that read and change a page
    /// without the service: its private members are reached by name.
    /// </summary>
    internal sealed class PageNavigation : IDisposable
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;

        internal readonly Navigation Navigation = new Navigation();
        internal readonly WebBrowser Browser = new WebBrowser();

        internal PageNavigation(string html)
        {
            Set("_WebBrowser", Browser);
            Load(Browser, html);
        }

        /// <summary>
        /// Loads html into the browser, pumping messages until the page is there.
        /// </summary>
        internal static void Load(WebBrowser browser, string html)
        {
            bool loaded = false;
            swf::System.Windows.Forms.WebBrowserDocumentCompletedEventHandler completed = delegate { loaded = true; };
            browser.DocumentCompleted += completed;
            browser.DocumentText = html;
            for (DateTime limit = DateTime.Now.AddSeconds(10); !loaded && DateTime.Now < limit; Thread.Sleep(10))
            {
                swf::System.Windows.Forms.Application.DoEvents();
            }
            browser.DocumentCompleted -= completed;
            Assert.True(loaded);
        }

        internal HtmlDocument Document
        {
            get { return Browser.Document; }
        }

        internal void Set(string field, object value)
        {
            typeof(Navigation).GetField(field, Members).SetValue(Navigation, value);
        }

        internal object Get(string field)
        {
            return typeof(Navigation).GetField(field, Members).GetValue(Navigation);
        }

        /// <summary>
        /// Calls the method of that name whose parameters take args; ref and out arguments are
        /// written back into args.
        /// </summary>
        internal object Call(string method, params object[] args)
        {
            foreach (MethodInfo info in typeof(Navigation).GetMethods(Members))
            {
                if (info.Name == method && info.GetParameters().Length == args.Length)
                {
                    try
                    {
                        return info.Invoke(Navigation, args);
                    }
                    catch (TargetInvocationException e)
                    {
                        throw e.InnerException;
                    }
                }
            }
            throw new MissingMethodException(typeof(Navigation).Name, method);
        }

        public void Dispose()
        {
            Browser.Dispose();
        }
    }
}
