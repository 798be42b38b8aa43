using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Utilities;

namespace Com._welnoza.ClientWeb
{
    /// <summary>
    /// Starts the site: registers the routes, and turns the exceptions the actions throw for a
    /// missing permission or a missing record into the error page (or a JSON error for JSON actions).
    /// </summary>
    public class MvcApplication : HttpApplication
    {
        protected void Application_Start()
        {
            RouteConfig.RegisterRoutes(RouteTable.Routes);
        }

        protected void Application_Error(object sender, EventArgs e)
        {
            Exception error = Server.GetLastError();
            while (error is HttpException && error.InnerException != null)
            {
                error = error.InnerException;
            }
            NoPermissionException noPermission = error as NoPermissionException;
            ExceptionType type = noPermission != null ? ExceptionType.NoPermission : error is NoEntityFound ? ExceptionType.NoEntityFound : ExceptionType.Other;
            if (type == ExceptionType.Other)
            {
                return;
            }
            Server.ClearError();
            Response.Clear();
            if (noPermission != null && noPermission.IsJson)
            {
                Response.ContentType = "application/json";
                Response.Write(new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(new { ExceptionType = (int)type, Message = "您没有该操作权限，请联系管理员开通" }));
                return;
            }
            Response.Redirect(type == ExceptionType.NoPermission ? "~/Home/Error/401" : "~/Home/Error/404", false);
        }
    }
}
