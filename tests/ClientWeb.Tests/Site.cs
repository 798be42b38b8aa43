using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using Com._welnoza.ClientWeb.Controllers;
using Com._welnoza.ClientWeb.Database;

// The tests share the signed-in request (HttpContext.Current) and the configuration system, so they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the site's controllers in-process against the database that start.sh installed. The staff
/// login stops at CheckMd5 (the product's own view file is not in the repository), so the tests
/// begin behind it: SignIn runs the login's own continuation, SetLoginSession, for the first user.
/// </summary>
public static class Site
{
    public const string Url = "http://127.0.0.1:8080";
    public const string AdminLoginId = "13800000000";

    // Mono's HttpRuntime swaps in the web configuration system, which only works inside a hosted
    // site; the tests keep reading their own config file (the site's settings) instead.
    static readonly System.Reflection.FieldInfo ConfigSystem = typeof(System.Configuration.ConfigurationManager).GetField("configSystem", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
    static readonly object OwnConfig = ConfigSystem.GetValue(null);

    /// <summary>A fresh request with an empty session, as HttpContext.Current.</summary>
    public static HttpContext NewRequest(string path = "/")
    {
        var context = new HttpContext(new HttpRequest("", Url + path, ""), new HttpResponse(new StringWriter()));
        var session = new HttpSessionStateContainer(Guid.NewGuid().ToString("N"), new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
        SessionStateUtility.AddHttpSessionStateToContext(context, session);
        HttpContext.Current = context;
        ConfigSystem.SetValue(null, OwnConfig);
        return context;
    }

    public static T Controller<T>() where T : Controller, new()
    {
        var controller = new T();
        controller.ControllerContext = new ControllerContext(new HttpContextWrapper(HttpContext.Current), new RouteData(), controller);
        controller.Url = new UrlHelper(controller.ControllerContext.RequestContext, RouteTable.Routes);
        return controller;
    }

    /// <summary>The login's own continuation behind CheckMd5: SetLoginSession for a user.</summary>
    public class LoginContinuation : AccountController
    {
        public void SignIn(User user) { SetLoginSession(null, user, false); }
    }

    /// <summary>A new request whose session holds the first user, signed in as the login does it.</summary>
    public static void SignIn()
    {
        NewRequest();
        var login = Controller<LoginContinuation>();
        login.SignIn(login.Context.User.Include("Employee").First(u => u.LoginId == AdminLoginId));
    }

    static HostedSite hosted;
    static string cookie;

    /// <summary>
    /// One request through the whole site (routing, filters, action, views) of a hosted copy of the
    /// current build; signedIn puts the first user in the session as the login does. A form makes it a POST.
    /// </summary>
    public static PageResult Page(string pathAndQuery, string form = null, bool signedIn = true)
    {
        lock (typeof(Site))
        {
            if (hosted == null) hosted = HostedSite.Start();
            PageResult result = hosted.Process(pathAndQuery, form, signedIn, cookie);
            if (result.Cookie != null) cookie = result.Cookie;
            return result;
        }
    }

    public static string Get(string path, CookieContainer cookies = null)
    {
        ConfigSystem.SetValue(null, OwnConfig);
        var request = (HttpWebRequest)WebRequest.Create(Url + path);
        request.CookieContainer = cookies;
        request.AllowAutoRedirect = false;
        try
        {
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
                return (int)response.StatusCode + " " + response.Headers["Location"] + "\n" + reader.ReadToEnd();
        }
        catch (WebException e) when (e.Response != null)
        {
            using (var reader = new StreamReader(e.Response.GetResponseStream()))
                return (int)((HttpWebResponse)e.Response).StatusCode + "\n" + reader.ReadToEnd();
        }
    }
}
