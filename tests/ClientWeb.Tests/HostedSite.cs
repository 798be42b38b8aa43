/*
 * A copy of the site is hosted in its own ASP.NET application domain, and hand-built requests are
 * run through it. Tests get back the status, redirect target, body and cookie as a serializable
 * PageResult. Start copies the site's folders, Global.asax and the test output's DLLs into a fresh
 * temp folder, and adds SignInModule to the copy's Web.config. It then creates the host across the
 * domain boundary. Process splits the path from the query, hands a Request to HttpRuntime and
 * waits for its end signal. A request that asks to be signed in carries a header, and SignInModule
 * reads that header once session state is available.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Hosting;
using System.Xml.Linq;
using Com._welnoza.ClientWeb.Controllers;

/// <summary>The answer to one request sent through the hosted site.</summary>
[Serializable]
public class PageResult
{
    public int Status;
    public string Location;
    public string Body;
    /// <summary>
    /// Only the name=value part of Set-Cookie is kept, because Result cuts it at the first ';'. It
    /// stays null when no cookie was set.
    /// </summary>
    public string Cookie;
}

/// <summary>
/// A copy of the site (its bin/, Views/, Web.config, Global.asax) hosted in this process by ASP.NET,
/// so a request runs through routing, the filters, the action and the real views. The copy's
/// Web.config adds one test module that, for a request that asks for it, puts the first user into
/// the session the way the login does behind CheckMd5.
/// </summary>
public class HostedSite : MarshalByRefObject
{
    /// <summary>
    /// This header name is shared by Request, which sends it, and SignInModule, which looks for it.
    /// </summary>
    public const string SignInHeader = "X-Test-SignIn";

    public static HostedSite Start()
    {
        // The site source is found by climbing three levels from the test output folder, so the
        // tests must run from their usual build location.
        string site = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../002_ComwelnozaClientWeb/src"));
        string copy = Path.Combine(Path.GetTempPath(), "clientweb-site-" + Guid.NewGuid().ToString("N"));
        foreach (string dir in new[] { "bin", "Views", "Templates" })
        {
            // Folders the site lacks are skipped. Global.asax is copied without a check, so its
            // absence throws.
            if (Directory.Exists(Path.Combine(site, dir))) CopyFolder(Path.Combine(site, dir), Path.Combine(copy, dir));
        }
        File.Copy(Path.Combine(site, "Global.asax"), Path.Combine(copy, "Global.asax"));
        // A DLL already copied from the site's bin is not overwritten, so the site's own version
        // wins. This step brings in the test assembly that holds SignInModule and HostedSite.
        foreach (string dll in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
        {
            string target = Path.Combine(copy, "bin", Path.GetFileName(dll));
            if (!File.Exists(target)) File.Copy(dll, target);
        }
        XDocument config = XDocument.Load(Path.Combine(site, "Web.config"));
        // The module type is given with its assembly name, so the hosted domain loads it from the
        // copied DLL. The Web.config must already contain a system.web element for Element to
        // find.
        config.Root.Element("system.web").Add(new XElement("httpModules", new XElement("add", new XAttribute("name", "TestSignIn"), new XAttribute("type", typeof(SignInModule).FullName + ", " + typeof(SignInModule).Assembly.GetName().Name))));
        config.Save(Path.Combine(copy, "Web.config"));
        // CreateApplicationHost builds a HostedSite inside the new domain and returns a proxy.
        // That is why the class derives from MarshalByRefObject and PageResult is serializable.
        return (HostedSite)ApplicationHost.CreateApplicationHost(typeof(HostedSite), "/", copy);
    }

    static void CopyFolder(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (string file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
        foreach (string dir in Directory.GetDirectories(from)) CopyFolder(dir, Path.Combine(to, Path.GetFileName(dir)));
    }

    /// <summary>
    /// A null lifetime service gives the remote object an unlimited lease, so the proxy does not
    /// expire between tests.
    /// </summary>
    public override object InitializeLifetimeService() { return null; }

    public PageResult Process(string pathAndQuery, string form, bool signIn, string cookie)
    {
        // For example, "/Order/X?a=1" becomes path "Order/X" and query "a=1". Without a '?', the
        // query stays empty.
        string path = pathAndQuery.TrimStart('/'), query = string.Empty;
        int q = path.IndexOf('?');
        if (q >= 0) { query = path.Substring(q + 1); path = path.Substring(0, q); }
        var request = new Request(path, query, form, signIn, cookie);
        // ProcessRequest can finish on another thread, so the result is read after EndOfRequest
        // sets Done. After two minutes, whatever was written so far is returned.
        HttpRuntime.ProcessRequest(request);
        request.Done.WaitOne(TimeSpan.FromMinutes(2));
        return request.Result();
    }

    class Request : SimpleWorkerRequest
    {
        readonly byte[] body;
        readonly bool signIn;
        readonly string cookie;
        readonly MemoryStream output = new MemoryStream();
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        int status = 200;
        public readonly System.Threading.ManualResetEvent Done = new System.Threading.ManualResetEvent(false);

        readonly string page, query;

        public Request(string page, string query, string form, bool signIn, string cookie) : base(page, query, TextWriter.Null)
        {
            this.page = page;
            this.query = query;
            // A null form makes a GET. Any form string, even an empty one, makes a POST whose
            // whole body is that string's UTF-8 bytes.
            body = form == null ? null : Encoding.UTF8.GetBytes(form);
            this.signIn = signIn;
            this.cookie = cookie;
        }

        /// <summary>
        /// The page path, with its leading slash restored, serves as both the URI and the file
        /// path. The query is added back only in the raw URL.
        /// </summary>
        public override string GetUriPath() { return "/" + page; }
        public override string GetPathInfo() { return string.Empty; }
        public override string GetFilePath() { return "/" + page; }
        public override string GetRawUrl() { return "/" + page + (query.Length > 0 ? "?" + query : string.Empty); }
        public override string GetHttpVerbName() { return body == null ? "GET" : "POST"; }
        public override byte[] GetPreloadedEntityBody() { return body; }
        /// <summary>
        /// The whole body is handed over as preloaded, so ReadEntityBody has nothing further to
        /// supply.
        /// </summary>
        public override bool IsEntireEntityBodyIsPreloaded() { return true; }
        public override int ReadEntityBody(byte[] buffer, int size) { return 0; }

        public override string GetKnownRequestHeader(int index)
        {
            // Content type and length are reported only for a POST. The cookie header is passed
            // through as given.
            if (index == HeaderContentType && body != null) return "application/x-www-form-urlencoded";
            if (index == HeaderContentLength && body != null) return body.Length.ToString();
            if (index == HeaderCookie) return cookie;
            return base.GetKnownRequestHeader(index);
        }

        public override string GetUnknownRequestHeader(string name)
        {
            return name == SignInHeader && signIn ? "1" : base.GetUnknownRequestHeader(name);
        }

        public override string[][] GetUnknownRequestHeaders()
        {
            // Listing the sign-in header here puts it into the request's header collection, not
            // only into lookups by name.
            return signIn ? new[] { new[] { SignInHeader, "1" } } : new string[0][];
        }

        public override void SendStatus(int statusCode, string statusDescription) { status = statusCode; }
        /// <summary>
        /// A later value for the same header name replaces the earlier one.
        /// </summary>
        public override void SendKnownResponseHeader(int index, string value) { headers[GetKnownResponseHeaderName(index)] = value; }
        public override void SendUnknownResponseHeader(string name, string value) { headers[name] = value; }
        public override void SendResponseFromMemory(byte[] data, int length) { output.Write(data, 0, length); }
        public override void EndOfRequest() { Done.Set(); }

        public PageResult Result()
        {
            string location, setCookie;
            headers.TryGetValue("Location", out location);
            headers.TryGetValue("Set-Cookie", out setCookie);
            // The body is decoded as UTF-8. Location and Cookie are null when the response did not
            // send those headers.
            return new PageResult { Status = status, Location = location, Body = Encoding.UTF8.GetString(output.ToArray()), Cookie = setCookie == null ? null : setCookie.Split(';')[0] };
        }
    }
}

/// <summary>Signs the first user in, as the login would behind CheckMd5, for requests that ask.</summary>
public class SignInModule : IHttpModule
{
    public void Init(HttpApplication application)
    {
        // Session is available from PostAcquireRequestState onward, so the user can be stored
        // before the action runs.
        application.PostAcquireRequestState += (sender, e) =>
        {
            HttpContext context = application.Context;
            // Nothing is done when there is no session, no sign-in header, or a user is already
            // stored. Later requests in the same session therefore keep the existing login.
            if (context.Session == null || context.Request.Headers[HostedSite.SignInHeader] == null || context.Session[BaseController.LOGIN_USER] != null)
            {
                return;
            }
            // The continuation gets a controller context over the live request, so SignIn acts on
            // this request's HttpContext. The admin user is loaded with its Employee included.
            var login = new Site.LoginContinuation();
            login.ControllerContext = new System.Web.Mvc.ControllerContext(new HttpContextWrapper(context), new System.Web.Routing.RouteData(), login);
            login.SignIn(login.Context.User.Include("Employee").First(u => u.LoginId == Site.AdminLoginId));
        };
    }

    public void Dispose() { }
}
