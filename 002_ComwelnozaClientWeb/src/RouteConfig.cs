/*
 * Registers URL routing: requests for .axd resources bypass MVC, and all others map to
 * controller/action/id, defaulting to Home/Dashboard.
 */
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace Com._welnoza.ClientWeb
{
    public class RouteConfig
    {
        public static void RegisterRoutes(RouteCollection routes)
        {
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");

            // The namespaces setting restricts controller lookup to the Controllers namespace.
            routes.MapRoute(
                name: "Default",
                url: "{controller}/{action}/{id}",
                defaults: new { Controller="Home", action = "Dashboard", id = UrlParameter.Optional },
                namespaces: new[] { "Com._welnoza.ClientWeb.Controllers" }
            );
        }
    }
}
