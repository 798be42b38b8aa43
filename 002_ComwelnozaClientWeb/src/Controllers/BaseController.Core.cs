/*
 * Shared base for MVC controllers. It creates one database context per controller instance on
 * first use and reads the logged-in user from the ASP.NET session. It also supplies helpers for
 * paging, attachment settings, splitting printed text and building dropdown lists. The constructor
 * runs for every controller instance: when a back-office user is logged in, it counts the orders
 * waiting on that user and passes the count to views through ViewData. Order and factory templates
 * come from the newest stored row, and a first row is seeded from a configuration setting when the
 * table is empty.
 */
using Com._welnoza.ClientWeb.Bll;
using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Model;
using Com._welnoza.ClientWeb.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Hosting;
using System.Web.Mvc;
using System.Web.SessionState;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class BaseController : Controller
    {
        /// <summary>
        /// Cached context shared by every query in this controller instance; it stays null until
        /// Context is first read.
        /// </summary>
        private db9pm2cEntities context;

        private string pageLeftTitle;

        public db9pm2cEntities Context
        {
            get
            {
                if (context == null)
                {
                    context = new db9pm2cEntities();
                }

                return context;
            }
        }

        public string CompanyName
        {
            get
            {
                // Only the back-office login supplies a company name; without it the result is an
                // empty string, even when a portal user is in session.
                if (System.Web.HttpContext.Current.Session[LOGIN_USER] != null)
                {
                    return GetLoginUser().CompanyName;
                }
                else
                {
                    var loginUser = System.Web.HttpContext.Current.Session[PORTAL_LOGIN_USER];
                    return string.Empty;
                }

            }
        }
        /// <summary>
        /// Splits on '|' and pads to at least three entries so callers can index 0 to 2, e.g. "a|b"
        /// gives ["a","b",""], while "a|b|c|d" keeps four. Null or empty text returns an empty list
        /// with no padding.
        /// </summary>
        public List<string> GeneratePrientDeliveryBottomTextList(string text)
        {
            List<string> bottomList = new List<string>();
            if (!string.IsNullOrEmpty(text))
            {
                bottomList = text.Split('|').ToList();
                var count = 3 - bottomList.Count;
                for (int i = 0; i < count; i++)
                {
                    bottomList.Add("");
                }
            }
            return bottomList;
        }

        public string PageLeftTitle
        {
            get
            {
                return pageLeftTitle;
            }
            set
            {
                pageLeftTitle = value;
            }
        }

        /// <summary>
        /// Anything int.Parse rejects, such as null or "abc", becomes page 1; "3" gives 3. There is
        /// no range check, so "0" or "-2" pass through unchanged.
        /// </summary>
        public static PagerConfig GetPagerConfig(string currentPage)
        {
            PagerConfig config = new PagerConfig();
            int currentPageValue = 1;
            try
            {
                currentPageValue = int.Parse(currentPage);
            }
            catch
            {
                currentPageValue = 1;
            }
            config.CurrentPage = currentPageValue;
            return config;
        }

        public AttachmentConfig AttachmentConfigurate
        {
            get
            {
                // A new config is built from the class constants on every read, so callers may
                // change it freely.
                AttachmentConfig config = new AttachmentConfig();
                config.SizeLimitation = ATTACHMENT_SIZE;
                config.RootPath = ATTACHMENT_ROOT;
                config.RootUrl = ATTACHMENT_URL;
                return config;
            }

        }

        public BaseController()
        {
            baseBll = new BaseBll();
            // Session can be null on sessionless requests, and this check avoids reading a user
            // there.
            if (System.Web.HttpContext.Current.Session != null && System.Web.HttpContext.Current.Session[LOGIN_USER] != null)
            {
                int userId = GetLoginUser().UserId;
                ViewData["HasAppointment"] = 0;
                // Counts active, uncompleted orders that have an OrderUser row for this user at
                // the order's current workflow step. Take(99) caps the count at 99. HasAppointment
                // is always 0.
                var NoteInvalid = Context.Order.Where(p => p.IsActive &&
                    !p.CompletionDate.HasValue && p.OrderUser.FirstOrDefault(o => o.WorkFlowStepNo == p.WorkFlowStepNo && o.UserId == userId) != null).Take(99).Count();
                ViewData["NotificationInvalid"] = NoteInvalid;
            }
            else
            {
                ViewData["HasAppointment"] = 0;
                ViewData["NotificationInvalid"] = 0;
            }
        }
        public OrderTemplateModel GetOrderTemplate()
        {
            // The newest template by CreateDate wins. The configuration lookup runs even when a
            // template exists.
            var temps = Context.OrderTemplate.OrderByDescending(p => p.CreateDate).FirstOrDefault();

            var config = Context.Configuration.FirstOrDefault(p => p.SettingName == "OrderTempLate");
            if (temps == null)
            {
                try
                {
                    // If the "OrderTempLate" setting is missing, config is null, and the
                    // NullReferenceException is caught and thrown again to the caller.
                    temps = new OrderTemplate { Template = config.SettingValue, CreateDate = DateTime.Now, Creator = "AutoCreate" };

                    Context.OrderTemplate.Add(temps);
                    Context.SaveChanges();
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
            // TemplateNo is read after SaveChanges, so a newly seeded row reports the key the save
            // assigned.
            var t = new OrderTemplateModel() { Template = temps.Template, TemplateNo = temps.TemplateNo };
            return t;
        }

        public FactoryTemplateModel GetFactoryOrderTemplate()
        {
            var temps = Context.FactoryTemplate.OrderByDescending(p => p.CreateDate).FirstOrDefault();
            var config = Context.Configuration.FirstOrDefault(p => p.SettingName == "FactoryTempLate");
            if (temps == null)
            {
                try
                {
                    temps = new FactoryTemplate { Template = config.SettingValue, CreateDate = DateTime.Now, Creator = "AutoCreate" };
                    Context.FactoryTemplate.Add(temps);
                    Context.SaveChanges();
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
            // Same seeding rule as GetOrderTemplate, using the "FactoryTempLate" setting, with
            // Template mapped onto Templdate.
            var t = new FactoryTemplateModel() { Templdate = temps.Template, Id = temps.Id };
            return t;
        }

        /// <summary>
        /// Joins with commas, then trims the trailing one: ["4","7"] gives "4,7,", then "4,7";
        /// ["5"] gives "5". An empty list, or a single empty id (which yields "," of length 1),
        /// returns an empty string.
        /// </summary>
        public string CombineIds(List<string> ids)
        {
            string result = string.Empty;
            foreach (var id in ids)
            {
                result += id + ",";
            }
            if (result.Length > 1)
            {
                return result.Substring(0, result.Length - 1);
            }
            return string.Empty;
        }



        public LoginUser GetLoginUser()
        {
            // The as cast yields null when there is no login or the stored object is another type.
            return System.Web.HttpContext.Current.Session[LOGIN_USER] as LoginUser;
        }
        public PortalUser GetPortLoginUser()
        {
            return Session[PORTAL_LOGIN_USER] as PortalUser;
        }

        public List<SimpleItemList> GetOrderPaymentStatusDdl()
        {
            var ddlList = EnumHelper.GetDdlListWithIntId(typeof(OrderPaymentStatus), true, "PLACEHOLDER_PAYMENT_STATUS_TEXT");
            // The extra entry goes at index 3, so the enum list must already hold at least three
            // items, or Insert throws ArgumentOutOfRangeException.
            ddlList.Insert(3, new SimpleItemList { ItemText = "返款(需返", ItemValue = "PLACEHOLDER_VALUE" });
            return ddlList;
        }
        public List<SimpleItemList> GetOrderAgingDdl()
        {
            return EnumHelper.GetDdlListWithIntId(typeof(OrderAgingType), true, "PLACEHOLDER_AGING_TEXT");
        }
        public List<SimpleItemList> GetOrderInvoiceStatusDdl()
        {
            return EnumHelper.GetDdlListWithIntId(typeof(OrderInvoiceStatus), true, "PLACEHOLDER_INVOICE_STATUS_TEXT");
        }
        public List<SimpleItemList> GetFactoryOrderStatusDdl()
        {
            return EnumHelper.GetDdlListWithIntId(typeof(FactoryOrderStatus), true, "PLACEHOLDER_FACTORY_STATUS_TEXT");
        }
        public List<SimpleItemList> GetOrderStatusDdl()
        {
            var list = Context.OrderStatus.Select(p => new SimpleItemList { ItemText = p.StatusName, ItemValue = p.StatusNo.ToString() }).ToList();
            // An entry with an empty ItemValue is placed first, ahead of the statuses from the
            // table.
            list.Insert(0, new SimpleItemList { ItemValue = string.Empty, ItemText = "全部" });
            return list;
        }

        public List<SimpleItemList> BindWorkFlowDdl()
        {
            // Only active workflows are listed, each keyed by WorkFlowNo as a string.
            var list = Context.WorkFlow.Where(p => p.IsActive).Select(p => new SimpleItemList
            {
                ItemText = p.WorkFlowName,
                ItemValue = p.WorkFlowNo.ToString()
            }).ToList();
            list.Insert(0, new SimpleItemList { ItemValue = string.Empty, ItemText = "全部" });
            return list;
        }
    }
}
