/*
 * Handles sign-in and sign-out for the web client. The GET Login action first tries an automatic
 * sign-in by matching the AutoLoginGUID cookie against the user table, and redirects home if that
 * token's date is recent enough; otherwise it renders the login form with a login id filled in.
 * The POST Login action compares the MD5 hash of the password, sets the LoginId cookie and, if
 * asked, the AutoLoginGUID cookie, and returns a numeric code as JSON. LogOut clears the stored
 * token and the session entry. Both Login actions first pass CheckMd5 from the base controller and
 * stop if it fails.
 */
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Utilities;
using Microsoft.Win32;
using System;
using System.Data.Entity;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;

namespace Com._welnoza.ClientWeb.Controllers
{
    public class AccountController : BaseController
    {
        /// <summary>
        /// 用户登录
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ActionResult Login(string returnUrl, string Id, string welcome)
        {
            // If the base check fails, the text is written straight to the response and null is
            // returned, so no view is rendered.
            if (!this.CheckMd5())
            {
                Response.Write("SN Check Fail!");
                return null;
            }
            User user = null;
            // Automatic sign-in is tried only when no Id is passed and the AutoLoginGUID cookie is
            // present.
            if (String.IsNullOrEmpty(Id) && Request.Cookies["AutoLoginGUID"] != null)
            {
                string guid = this.Request.Cookies["AutoLoginGUID"].Value;
                try
                {
                    user = Context.User.FirstOrDefault(m => m.AutoLoginGUID == guid);
                }
                catch
                {
                    // If the query fails, an empty login form is shown, and welcome and returnUrl
                    // are not set in ViewBag.
                    user = new User();
                    return this.View(user);
                }

                if (user != null)
                {
                    if (user.AutoLoginLastDate != null && user.IsActive == true)
                    {
                        // Days is truncated, so a token last set 10 days and 23 hours ago still
                        // passes, and one set 11 days ago does not. Inactive users and tokens with
                        // no date fall through to the form.
                        if ((DateTime.Now - user.AutoLoginLastDate.Value).Days <= 10)
                        {
                            user.LastLoginTime = DateTime.Now;
                            this.Context.SaveChanges();
                            // Unlike the POST action, this passes no password and false.
                            this.SetLoginSession(null, user, false);
                            return Redirect("/Home/Index");
                        }
                    }
                }
            }

            //需要登录后跳转的页面:需要内部构造url
            ViewBag.welcome = welcome;
            //登录后去往的页面
            ViewBag.returnUrl = returnUrl;

            // Any user found above is dropped here; the form model carries only a login id. A
            // passed Id takes priority over the LoginId cookie.
            user = new User();
            if (!String.IsNullOrEmpty(Id))
            {
                user.LoginId = Id;
            }
            else if (Request.Cookies["LoginId"] != null)
            {
                user.LoginId = this.Request.Cookies["LoginId"].Value;
            }

            return View(user);

        }

        /// <summary>
        /// 登录验证
        /// </summary>
        /// <param name="LoginId"></param>
        /// <param name="Password"></param>
        /// <param name="AutoLogin"></param>
        /// <returns></returns>
        [HttpPost]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public JsonResult Login(string LoginId, string Password, bool AutoLogin)
        {

            if (!this.CheckMd5())
            {
                return null;
            }

            JsonResult result = new JsonResult();
            bool IsSuccess = true;

            User user;
            try
            {
                // An unknown id gives null, and a query exception returns code 98 with the
                // exception message.
                user = Context.User.FirstOrDefault(m => m.LoginId == LoginId);
            }
            catch (Exception ex)
            {
                result.Data = new ResultMsg<int, string>(98, "登录出错：" + ex.Message);
                return result;
            }
            if (user == null)
            {
                // An unknown id and a wrong password both wait 500 ms and end with code 1, so the
                // two cases give the same response.
                Thread.Sleep(500);
                IsSuccess = false;
            }
            else
            {
                // The frozen check runs before the password check, so a frozen account gets code
                // 97 whatever password is sent.
                if (!user.IsActive)
                {
                    result.Data = new ResultMsg<int, string>(97, "用户已经被冻结,请联系管理人员");
                    return result;
                }
                if (MD5Utility.MD5Encrypt(Password) != user.Password)
                {
                    Thread.Sleep(500);
                    IsSuccess = false;
                }
            }

            if (IsSuccess)
            {
                User modifyUser = Context.User.First(m => m.LoginId == LoginId);
                modifyUser.LastLoginTime = DateTime.Now;
                Context.SaveChanges();

                //保留登录信息
                HttpCookie cookieLoginId = new HttpCookie("LoginId");
                cookieLoginId.Value = LoginId;
                // The GET action reads this cookie to fill in the login id for 30 days.
                cookieLoginId.Expires = DateTime.Now.AddDays(30);
                Response.Cookies.Add(cookieLoginId);

                try
                {
                    // Any exception from CheckSn is ignored, so sign-in goes on.
                    this.CheckSn();
                }
                catch
                {
                }

                this.SetLoginSession(Password, user, true);

                if (AutoLogin)
                {
                    //自动Guid
                    user.AutoLoginGUID = Guid.NewGuid().ToString().Replace("-", "");
                    user.AutoLoginLastDate = DateTime.Now;
                    HttpCookie cookieAutoLogin = new HttpCookie("AutoLoginGUID");
                    cookieAutoLogin.Value = user.AutoLoginGUID;
                    cookieAutoLogin.Expires = DateTime.Now.AddDays(30);
                    Response.Cookies.Add(cookieAutoLogin);
                }
                else
                {
                    // Clearing the token means an old AutoLoginGUID cookie no longer matches any
                    // user.
                    user.AutoLoginGUID = null;
                    user.AutoLoginLastDate = null;
                }
                // This second save stores the token changes made after the first save.
                Context.SaveChanges();
                // Result codes: 0 success, 1 bad id or password, 97 frozen, 98 query error.
                result.Data = new ResultMsg<int>(0);
            }
            else
            {
                result.Data = new ResultMsg<int>(1);
            }

            return result;

        }

        /// <summary>
        /// 退出
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ActionResult LogOut()
        {
            LoginUser loginUser = this.GetLoginUser();
            if (loginUser != null)
            {
                // Clearing the stored token stops the AutoLoginGUID cookie from signing in again,
                // even though the cookie itself is not removed here.
                User user = Context.User.FirstOrDefault(m => m.UserId == loginUser.UserId);
                if (user != null)
                {
                    user.AutoLoginGUID = null;
                    user.AutoLoginLastDate = null;
                    Context.SaveChanges();
                }
            }

            // The session entry is cleared even when no logged-in user or database row was found.
            this.Session[LOGIN_USER] = null;
            return RedirectToAction("Login", "Account");
        }

        public AccountController()
        {
        }

        /// <summary>
        /// 忘记密码，找回密码错误登录密码
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [HttpGet]

        public ActionResult ForgotPassword()
        {

            return View();

        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        [HttpPost]
        public ActionResult ForgotPassword(string loginId, string validateCode)
        {
            return View();

        }
    }
}
