/*
 * Shows the system settings page and saves edits to the order or factory template. Settings loads
 * the company settings and the font dropdown lists into the view. UpdateOrderTemplate picks a
 * configuration row by type, overwrites its stored value when the submitted text differs, adds a
 * history record naming the login user, and returns a JSON status code.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Com._welnoza.ClientWeb.Utilities;
using System.Data.OleDb;
using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Models;
using System.Data.Entity.Validation;
using Com._welnoza.ClientWeb.Database;
using System.Runtime.CompilerServices;
using System.Data.Entity.Core.Objects;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class SystemController : BaseController
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Permission(PermissionNo = "P0702")]
        [HttpGet]
        public ActionResult Settings()
        {
            CompanySetting model = GetCompanySettings();
            ViewBag.FontSizeDdl = GetFontSizeDdl();
            ViewBag.FontNameDdl = GetFontNameDdl();
            return View(model);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Permission(PermissionNo = "P0704", IsJson = true)]
        public JsonResult UpdateOrderTemplate(string data, int type, string unitAndPrice)
        {
            JsonResult result = new JsonResult();
            Configuration config = null;

            // A type of 1 selects the order template; any other value, such as 0 or 2, selects the
            // factory template.
            if (type == 1)
                config = Context.Configuration.FirstOrDefault(p => p.SettingName == Constant.SettingName_OrderTemplate);
            else
            {
                config = Context.Configuration.FirstOrDefault(p => p.SettingName == Constant.SettingName_FactoryTemplate);
            }

            // OpResult 1 means no configuration row was found. OpResult 0 means success, including
            // when the text matched and nothing changed.
            if (config == null)
                result.Data = new { OpResult = 1, OpMsg = MSG_NoEntityFound };
            else if (type == 1)
            {
                // Comparing first means an unchanged template adds no duplicate history row.
                if (config.SettingValue != data)
                {
                    try
                    {
                        config.SettingValue = data;

                        // The history row keeps the same text with the current time and the login
                        // user name.
                        var t = new OrderTemplate { Template = data, CreateDate = DateTime.Now, Creator = GetLoginUser().UserName };
                        this.Context.OrderTemplate.Add(t);
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
                // This branch saves even when nothing changed, while the factory branch saves only
                // inside its comparison.
                Context.SaveChanges();
                result.Data = new { OpResult = 0 };
            }
            else
            {
                if (config.SettingValue != data)
                {
                    config.SettingValue = data;
                    var t = new FactoryTemplate { Template = data, CreateDate = DateTime.Now, Creator = GetLoginUser().UserName };
                    this.Context.FactoryTemplate.Add(t);
                    Context.SaveChanges();
                }
                result.Data = new { OpResult = 0 };
            }

            return result;
        }
    }
}
