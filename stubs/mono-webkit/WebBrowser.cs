// Stand-in for a browser engine (a renderer, not rebuilt here). Mono's WebBrowser control loads it
// with MONO_BROWSER_ENGINE=webkit from the assembly mono-webkit. It runs no JavaScript:
// - navigating to a page file that exists "loads" it: Navigating, Navigated, DocumentCompleted
//   fire on the UI thread after the Url setter returns (at once on a reload); a missing page is
//   reported and not loaded;
// - each script call the C# makes through Document.InvokeScript is printed on stdout;
// - each line on stdin, "method arg1 arg2" (tab-separated where an argument has spaces), calls that
//   public method of the control's ObjectForScripting on the UI thread, as the page's
//   window.external.method(...) would.
using System;
using System.IO;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using System.Windows.Forms;
using Mono.WebBrowser;
using Mono.WebBrowser.DOM;

namespace Mono.WebKit
{
    public class WebBrowser : IWebBrowser
    {
        Control control;
        string url;  // the page loaded, null before the first one

        public bool Load(IntPtr handle, int width, int height)
        {
            control = Control.FromHandle(handle);
            Navigation = (INavigation)new Page(typeof(INavigation), this).GetTransparentProxy();
            Document = (IDocument)new Page(typeof(IDocument), this).GetTransparentProxy();
            new Thread(ReadPageCalls) { IsBackground = true }.Start();
            return true;
        }

        void Go(string uri)
        {
            if (!File.Exists(new Uri(uri).LocalPath))
            {
                Console.WriteLine("page not found: " + uri);
                return;
            }
            control.BeginInvoke((MethodInvoker)delegate { Loaded(uri); });
        }

        void Loaded(string uri)
        {
            if (LoadStarted != null) LoadStarted(this, new LoadStartedEventArgs(uri, null));
            url = uri;
            if (LoadCommited != null) LoadCommited(this, new LoadCommitedEventArgs(uri));
            if (LoadFinished != null) LoadFinished(this, new LoadFinishedEventArgs(uri));
        }

        // The page's side: window.external.method(args) for each line on stdin.
        void ReadPageCalls()
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                string[] parts = line.Split(line.Contains("\t") ? '\t' : ' ');
                if (parts[0].Length == 0) continue;
                control.BeginInvoke((MethodInvoker)delegate
                {
                    try
                    {
                        object external = ((System.Windows.Forms.WebBrowser)control).ObjectForScripting;
                        object[] args = new object[parts.Length - 1];
                        Array.Copy(parts, 1, args, 0, args.Length);
                        external.GetType().GetMethod(parts[0]).Invoke(external, args);
                    }
                    catch (System.Exception e)
                    {
                        Console.Error.WriteLine("cannot call " + parts[0] + ": " + (e.InnerException ?? e).Message);
                    }
                });
            }
        }

        // The loaded page as Mono's WebBrowser sees it: its navigation and its document.
        class Page : RealProxy
        {
            readonly WebBrowser browser;

            public Page(Type type, WebBrowser browser) : base(type)
            {
                this.browser = browser;
            }

            public override IMessage Invoke(IMessage msg)
            {
                IMethodCallMessage call = (IMethodCallMessage)msg;
                object result = null;
                if (call.MethodName == "Go" && call.ArgCount == 1 && call.Args[0] is string)
                {
                    browser.Go((string)call.Args[0]);
                }
                else if (call.MethodName == "Reload")
                {
                    // Mono's WebBrowser.Refresh (as after a dialog) reloads: the page is there, so at once
                    browser.Loaded(browser.url);
                }
                else if (call.MethodName == "get_Url")
                {
                    result = browser.url;
                }
                else if (call.MethodName == "InvokeScript")
                {
                    // eval ('fn("a",1)'); as Mono's HtmlDocument.InvokeScript writes it
                    string script = (string)call.Args[0];
                    if (script.StartsWith("eval ('") && script.EndsWith("');"))
                    {
                        script = script.Substring(7, script.Length - 10);
                    }
                    Console.WriteLine("script: " + script);
                }
                else
                {
                    return new ReturnMessage(new NotImplementedException(call.MethodName), call);
                }
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        public IDocument Document { get; private set; }
        public INavigation Navigation { get; private set; }
        public bool Initialized { get { return control != null; } }
        public IWindow Window { get { return null; } }
        public bool Offline { get; set; }

        public void Shutdown() { }
        public void FocusIn(FocusOption focus) { }
        public void FocusOut() { }
        public void Activate() { }
        public void Deactivate() { }
        public void Resize(int width, int height) { }
        public void Render(byte[] data) { throw new NotImplementedException(); }
        public void Render(string html) { throw new NotImplementedException(); }
        public void Render(string html, string uri, string contentType) { throw new NotImplementedException(); }
        public void ExecuteScript(string script) { throw new NotImplementedException(); }

        public event LoadStartedEventHandler LoadStarted;
        public event LoadCommitedEventHandler LoadCommited;
        public event LoadFinishedEventHandler LoadFinished;
        public event NodeEventHandler KeyDown;
        public event NodeEventHandler KeyPress;
        public event NodeEventHandler KeyUp;
        public event NodeEventHandler MouseClick;
        public event NodeEventHandler MouseDoubleClick;
        public event NodeEventHandler MouseDown;
        public event NodeEventHandler MouseEnter;
        public event NodeEventHandler MouseLeave;
        public event NodeEventHandler MouseMove;
        public event NodeEventHandler MouseUp;
        public event EventHandler Focus;
        public event CreateNewWindowEventHandler CreateNewWindow;
        public event AlertEventHandler Alert;
        public event ProgressChangedEventHandler ProgressChanged;
        public event StatusChangedEventHandler StatusChanged;
        public event SecurityChangedEventHandler SecurityChanged;
        public event ContextMenuEventHandler ContextMenuShown;
        public event NavigationRequestedEventHandler NavigationRequested;
    }
}
