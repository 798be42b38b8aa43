/*
 * Serves the order and factory template editor: a page action that only hands its two query values
 * to the view, and two JSON actions that return a template definition with lists the editor needs.
 * GetOriginalTemplate returns the current definition stored in a Configuration row ("order" when
 * type is 1, otherwise "factory"), while GetHistoryTemplate returns a saved OrderTemplate or
 * FactoryTemplate row picked by number. Both replies carry result 0 with data, or result 1 with a
 * message. Successful replies include up to ten history entries and the material categories, and
 * price units are added only for type 1.
 */
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace Com._welnoza.ClientWeb.Controllers
{
    [Authorization]
    public partial class SystemController : BaseController
    {
        [Permission(PermissionNo = "P0704")]
        public ActionResult OrderTemplate(string welcome, int type)
        {
            // No lookup or check is made here; welcome and type reach the view exactly as given.
            ViewBag.Welcome = welcome;
            ViewBag.Type = type;
            return View();
        }
        [Permission(PermissionNo = "P0704")]
        public JsonResult GetOriginalTemplate(int type, int historyType)
        {
            JsonResult result = new JsonResult();
            // MVC refuses to send a JsonResult to a GET request unless this is set.
            result.JsonRequestBehavior = JsonRequestBehavior.AllowGet;
            Configuration setting = null;
            // Any type other than 1, such as 0 or 2, selects the factory setting.
            if (type == 1)
            {
                setting = Context.Configuration.FirstOrDefault(x => x.SettingName == "order");
            }
            else
            {
                setting = Context.Configuration.FirstOrDefault(x => x.SettingName == "factory");
            }
            // Every material category is loaded in full on each call, before the configuration row
            // is checked, so the query runs even when the reply is an error. Only the category's own
            // columns are sent: its Material collection leads back to the category (a cycle the
            // JSON serializer refuses).
            var categories = Context.MaterialCategory.ToList().Select(x => new { x.Id, x.Name, x.IsActive, x.Creator, x.CreateTime, x.CategoryNumber }).ToList();
            if (setting == null)
            {
                result.Data = new { result = 1, msg = MSG_NoEntityFound };
            }
            else
            {
                System.Web.Script.Serialization.JavaScriptSerializer pageSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                List<Model.OrderTemplateHistory> historyList = null;
                // historyType picks the history source apart from type, so type 1 with historyType
                // 2 pairs the order definition with factory history.
                if (historyType == 1)
                {
                    // Sorting and Take(10) run in the database; the date is formatted only after
                    // ToList brings the rows into memory. Order history exposes TemplateNo as No,
                    // which GetHistoryTemplate later matches.
                    historyList = Context.OrderTemplate.OrderByDescending(x => x.CreateDate).Take(10).ToList().Select(x => new Model.OrderTemplateHistory { No = x.TemplateNo.ToString(), Creator = x.Creator, CreateDate = x.CreateDate.ToString("yyyy-MM-dd HH:mm") }).ToList();
                }
                else
                {
                    // Factory history exposes Id as No instead.
                    historyList = Context.FactoryTemplate.OrderByDescending(x => x.CreateDate).Take(10).ToList().Select(x => new Model.OrderTemplateHistory { No = x.Id.ToString(), Creator = x.Creator, CreateDate = x.CreateDate.ToString("yyyy-MM-dd HH:mm") }).ToList();
                }
                if (type == 1)
                {
                    // Each price unit becomes a value/text pair, with its Id turned into a string.
                    var unitList = Context.PriceUnit.Select(x => new Common.SimpleItemList { ItemValue = x.Id.ToString(), ItemText = x.Name }).ToList();
                    // SettingValue is parsed from JSON into a list of nested objects, so the
                    // client gets structured data rather than the raw string.
                    result.Data = new { result = 0, detail = pageSerializer.Deserialize(setting.SettingValue, typeof(List<object>)), unitList = unitList, historyList = historyList, categories = categories };
                }
                else
                {
                    result.Data = new { result = 0, detail = pageSerializer.Deserialize(setting.SettingValue, typeof(List<object>)), historyList = historyList, categories = categories };
                }
            }
            return result;
        }
        [Permission(PermissionNo = "P0704")]
        public JsonResult GetHistoryTemplate(int type, int no)
        {
            JsonResult result = new JsonResult();
            result.JsonRequestBehavior = JsonRequestBehavior.AllowGet;
            Configuration setting = null;
            if (type == 1)
            {
                setting = Context.Configuration.FirstOrDefault(x => x.SettingName == "order");
            }
            else
            {
                setting = Context.Configuration.FirstOrDefault(x => x.SettingName == "factory");
            }
            var categories = Context.MaterialCategory.ToList().Select(x => new { x.Id, x.Name, x.IsActive, x.Creator, x.CreateTime, x.CategoryNumber }).ToList();
            // The configuration row only gates this method: a missing row gives an error even when
            // the requested template exists, and its value is never sent.
            if (setting == null)
            {
                result.Data = new { result = 1, msg = MSG_NoEntityFound };
            }
            else
            {
                System.Web.Script.Serialization.JavaScriptSerializer pageSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                if (type == 1)
                {
                    // The number is matched against TemplateNo, the No shown in order history.
                    var entity = Context.OrderTemplate.FirstOrDefault(x => x.TemplateNo == no);
                    if (entity == null)
                    {
                        result.Data = new { result = 1, msg = MSG_NoEntityFound };
                        // The early return skips the unit and history queries.
                        return result;
                    }
                    var unitList = Context.PriceUnit.Select(x => new Common.SimpleItemList { ItemValue = x.Id.ToString(), ItemText = x.Name }).ToList();
                    // Here the history source follows type, so the list always matches the
                    // template kind being loaded.
                    var historyList = Context.OrderTemplate.OrderByDescending(x => x.CreateDate).Take(10).ToList().Select(x => new Model.OrderTemplateHistory { No = x.TemplateNo.ToString(), Creator = x.Creator, CreateDate = x.CreateDate.ToString("yyyy-MM-dd HH:mm") }).ToList();
                    // The saved template text is parsed the same way as the configuration value in
                    // GetOriginalTemplate.
                    result.Data = new { result = 0, detail = pageSerializer.Deserialize(entity.Template, typeof(List<object>)), unitList = unitList, historyList = historyList, categories = categories };
                }
                else
                {
                    // Factory templates are looked up by Id, the No the history list exposes.
                    var entity = Context.FactoryTemplate.FirstOrDefault(x => x.Id == no);
                    if (entity == null)
                    {
                        result.Data = new { result = 1, msg = MSG_NoEntityFound };
                        return result;
                    }
                    var historyList = Context.FactoryTemplate.OrderByDescending(x => x.CreateDate).Take(10).ToList().Select(x => new Model.OrderTemplateHistory { No = x.Id.ToString(), Creator = x.Creator, CreateDate = x.CreateDate.ToString("yyyy-MM-dd HH:mm") }).ToList();
                    result.Data = new { result = 0, detail = pageSerializer.Deserialize(entity.Template, typeof(List<object>)), historyList = historyList, categories = categories };
                }
            }
            return result;
        }
    }
}
