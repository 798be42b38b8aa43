/*
 * Serves the site's general pages and a few small JSON endpoints: plain views, a redirect chain
 * from Index through Dashboard to MySpace's Index, an error view whose message is picked from the
 * id, and JSON replies carrying the server time or a pinyin conversion. UserModel finds the
 * current user by passing the id from GetLoginUser to a query on the Context's User set. Only
 * GetPYSZM carries the Authorization attribute.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Linq.Expressions;
using Com._welnoza.ClientWeb.Utilities;
using Com._welnoza.ClientWeb.Database;
using System.IO;
using System.Data.Entity;
using System.Web.Security;

namespace Com._welnoza.ClientWeb.Controllers
{
    public class HomeController : BaseController
    {
        /// <summary>The signed-in user's row, or an empty user when nobody is signed in.</summary>
        private User UserModel
        {
            get
            {
                Models.LoginUser loginUser = GetLoginUser();
                // A null login skips the query entirely; the ?? also covers a login whose UserId
                // has no row, so callers always get a User object and never null.
                return (loginUser == null ? null : Context.User.FirstOrDefault(u => u.UserId == loginUser.UserId)) ?? new User();
            }
        }

        public ActionResult About()
        {
            return View();
        }
        public ActionResult Intro()
        {
            return View();
        }
        public ActionResult Index()
        {
            // FinanceController has no Index action; the start page is the dashboard.
            return RedirectToAction("Dashboard");
        }

        /// <summary>The route's start page: the user's workbench (我的工作台), MySpace/Index.</summary>
        public ActionResult Dashboard()
        {
            return RedirectToAction("Index", "MySpace");
        }

        public ActionResult Contact()
        {
            return View();
        }

        public ActionResult VersionList()
        {


            return View();
        }

        public JsonResult SendValidationCode(string mobile)
        {
            return new JsonResult
            {
              
            };
        }

        public ActionResult Error(string id)
        {
            string errorStr = string.Empty;
            // Only "401" and "404" get their own messages; any other id, including null, falls to
            // the default text.
            switch (id)
            {
                case "401":
                    errorStr = "您没有该操作权限，请联系管理员开通";
                    break;
                case "404":
                    errorStr = "您要找的页面走丢了";
                    break;
                default:
                    errorStr = "程序出错了";
                    break;
            }

            ViewBag.ErrorStr = errorStr;

            return View();

        }

        public ActionResult State()
        {
            JsonResult f = new JsonResult();
            f.JsonRequestBehavior = JsonRequestBehavior.AllowGet;
            // Sets the flag only on a session's first visit, so a value already stored under
            // "init" is kept.
            if (Session["init"] == null)
            {
                Session["init"] = "401";
            }

            return View();

        }

        public JsonResult JsonState()
        {
            JsonResult f = new JsonResult();
            f.JsonRequestBehavior = JsonRequestBehavior.AllowGet;
            var u = Context.User.FirstOrDefault(m => m.LoginId == UserModel.LoginId);
            // Replies with the server's current time formatted as HH:mm:ss, for example 14:05:09;
            // AllowGet on the result lets a plain GET request read it.
            f.Data = new
            {
                aa= string.Format("{0}",DateTime.Now.ToString("HH:mm:ss")),
            };
            return f;

        }
        [Authorization]
        public JsonResult GetPYSZM(string value)
        {
            JsonResult f = new JsonResult();
            f.JsonRequestBehavior = JsonRequestBehavior.AllowGet;
            // error is always 0, and val is whatever PinYinConverter.GetFirst returns for the
            // given value.
            f.Data = new
            {
                error=0,
                val= Com._welnoza.ClientWeb.Utilities.PinYinConverter.GetFirst(value)
            };
            return f;
        }


        public ActionResult CalHash()
        {
            string ss = "";
            // The path is built under the site root from three nested folder names and then hashed
            // by MD5Utility.ComputeMD5.
            string filepath = Path.Combine(Server.MapPath("/"), "老版本后台补丁");
            filepath = Path.Combine(filepath, "20160412 -1月路支大款单日排序");
            filepath = Path.Combine(filepath, "Washcardweb");

            string aa = MD5Utility.ComputeMD5(filepath);
             ss = string.Format("{0}<br/>",  aa);
          

            // The hash goes straight into the response; returning null makes MVC render no view,
            // so this text is the whole reply.
            Response.Write(ss);

            return null;
        }

    }
}
