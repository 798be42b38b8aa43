/*
 * Builds the printable order and installation pages and the new-order form. Both print actions
 * take a comma-separated list of order numbers and identify the caller from the session or, for
 * anonymous requests, from a user GUID. They then load the matching order detail rows, require
 * those rows to share one template, count the visible columns from company settings and join the
 * order numbers into a memo line. GetInstallationMemo supplies the delivery text that
 * PrintInstallation later writes back to the order. Create fills an edit model with defaults and,
 * given an existing order number, copies of that order's header and lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Data.Entity;
using System.Data;
using MvcPager;
using Com._welnoza.ClientWeb.Utilities;
using System.Web.Script.Serialization;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Model;
using Com._welnoza.ClientWeb.Database;
using OrderModel = Com._welnoza.ClientWeb.Models.OrderModel;

namespace Com._welnoza.ClientWeb.Controllers
{
    [Authorization]
    public partial class OrderController : BaseController
    {
        /// <summary>
        /// 打印单据
        /// </summary>
        /// <param name="OrderNos"></param>
        /// <returns></returns>
        [AllowAnonymous]
        [HttpGet]
        public ActionResult PrintOrder(string OrderNos, string guid)
        {
            PrintDeliveryModel model = new PrintDeliveryModel();
            // Order numbers arrive as one comma-separated string, so "A01,A02" gives two entries.
            // A null OrderNos throws here, before any user check.
            string[] Nos = OrderNos.Substring(0, OrderNos.Length ).Split(',');

           
               
            LoginUser user = GetLoginUser();

            bool checkPermission = false;
            // The action allows anonymous access. A request without a session must therefore pass
            // the GUID of a known user, or it fails with an exception.
            if (user == null)
            {
                var theUser = Context.User.FirstOrDefault(x => x.GUID == guid);
                if (theUser == null)
                {
                    throw new Exception("用户未登录！");
                }
                checkPermission = theUser.Permissions.Contains("P0804");
            }
            else
            {
                checkPermission = user.PermissionList.Contains("P0804");
            }
          

            model.Settings = GetCompanySettings();

            // Every detail row of every listed order is loaded. Unknown numbers add no rows, so
            // only a list with no matches at all fails below.
            model.Orders = Context.OrderDetail.Where(x => Nos.Contains(x.OrderNo)).ToList(); 

            //查询单号
            if (model.Orders.Count == 0)
            {
                throw new Exception("单据没有查询到或者权限限制！");
            }

            //单据类型不一致
            if(model.Orders.GroupBy(x=>x.Order.TemplateNo).ToList().Count>1)
            {
                // Grouping uses each detail row's parent order template. Two different TemplateNo
                // values among the rows stop the print.
                throw new Exception("单据类型不一致不能打印");
            }

            // Each order number becomes one group for the memo line. That line lists, separated by
            // two spaces, the numbers of orders that are non-empty, not entirely NoShow and not
            // made up only of accessories. For example, order A with all rows NoShow and order B
            // with one visible row gives "B".
            var groupOrdersByOrderNo = model.Orders.GroupBy(x => x.OrderNo);

            // Three columns always print, and each enabled PrintOrder setting adds one, so the
            // table has 3 to 8 columns. With only order number and memo enabled, for example, the
            // count is 5.
            model.ColumnCount = 3
               + (model.Settings.PrintOrderOrderNo ? 1 : 0)
                + (model.Settings.PrintOrderMaterial ? 1 : 0)
                + (model.Settings.PrintOrderUnit ? 1 : 0)
                + (model.Settings.PrintOrderMemo ? 1 : 0)
                + (model.Settings.PrintOrderCategory ? 1 : 0);

         
            //组合分配意见
            model.OrderMemo = string.Join("  ", groupOrdersByOrderNo.Where(x => !string.IsNullOrEmpty(x.Key) && !x.All(y => y.NoShow)
            && !x.All(y => y.IsAccessory != null && y.IsAccessory == true)).Select(x => x.Key));




            return View(model);
        }


        /// <summary>
        /// 获取送货安装信息
        /// </summary>
        /// <param name="OrderNos"></param>
        /// <returns></returns>
        [HttpGet]
        public JsonResult GetInstallationMemo(string OrderNos)
        {
            // AllowGet is needed because this action answers GET requests with JSON.
            JsonResult result = new JsonResult { JsonRequestBehavior = JsonRequestBehavior.AllowGet };
            string[] Nos = OrderNos.Substring(0, OrderNos.Length ).Split(',');

         
                // This loads order headers, not detail rows. No match or mixed templates throw an
                // exception instead of returning a JSON error.
                List<Com._welnoza.ClientWeb.Database.Order> data = Context.Order.Where(x=>Nos.Contains(x.OrderNo)).ToList();
                //查询单号
                if (data.Count == 0)
                {
                    throw new Exception("单据没有查询到或者权限限制！");
                }

                //单据类型不一致
                if (data.GroupBy(x => x.OrderTemplate1).ToList().Count > 1)
                {
                    throw new Exception("单据类型不一致不能打印");
                }


                // NoteNos joins the NoteNo of every matched order with commas. InstallMemo and
                // DeliveryAddress come from the first order in the list only.
                result.Data = new
                {
                    Success = 0,
                    NoteNos = string.Join(",", data.Select(x => x.NoteNo).ToList()),//对账单号
                    InstallMemo = data[0].InstallMemo,//送货安装信息
                    DeliveryAddress = data[0].DeliveryAddress//收货地址
                };
         

            return result;
        }


        /// <summary>
        /// 打印安装单
        /// </summary>
        /// <param name="OrderNos"></param>
        /// <returns></returns>
        [AllowAnonymous]
        [HttpGet]
        public ActionResult PrintInstallation(string OrderNos, string guid,string installMemo,string deliveryAddress)
        {
            PrintDeliveryModel model = new PrintDeliveryModel();
            string[] Nos = OrderNos.Substring(0, OrderNos.Length ).Split(',');

         
                    LoginUser user = GetLoginUser();
                    // Unlike PrintOrder, the fallback lookup here only checks that the GUID
                    // belongs to a user, and no permission is read.
                    if (user == null)
                    {
                        var theUser = Context.User.FirstOrDefault(x => x.GUID == guid);
                        if (theUser == null)
                        {
                            throw new Exception("用户未登录！");
                        }
                    }
                    model.Settings = GetCompanySettings();

                    model.Orders = Context.OrderDetail.Where(x => Nos.Contains(x.OrderNo)).ToList(); 

                    //查询单号
                    if (model.Orders.Count == 0)
                    {
                        throw new Exception("单据没有查询到或者权限限制！");
                    }

                    //单据类型不一致
                    if (model.Orders.GroupBy(x => x.Order.TemplateNo).ToList().Count > 1)
                    {
                        throw new Exception("单据类型不一致不能打印");
                    }


                    // The same three fixed columns as PrintOrder apply, but the optional ones
                    // follow the PrintInstall settings, so the two prints can show different
                    // column sets.
                    model.ColumnCount = 3
                        + (model.Settings.PrintInstallOrderNo ? 1 : 0)
                        + (model.Settings.PrintInstallMaterial ? 1 : 0)
                        + (model.Settings.PrintInstallUnit ? 1 : 0)
                        + (model.Settings.PrintInstallMemo ? 1 : 0)
                        + (model.Settings.PrintInstallCategory ? 1 : 0);


                    if (model.Orders.Count > 0)
                    {
                        // The memo and address sent by the client are written to the order behind
                        // the first detail row and saved before the page renders. Other orders in
                        // the batch keep their own values.
                        model.Orders[0].Order.InstallMemo = installMemo;
                        model.Orders[0].Order.DeliveryAddress = deliveryAddress;

                        Context.SaveChanges();
                    }


                    var groupOrdersByOrderNo = model.Orders.GroupBy(x => x.OrderNo);
                    // Uses the same memo rule as PrintOrder, except that orders made up only of
                    // accessories are not left out here.
                    model.OrderMemo = string.Join("  ", groupOrdersByOrderNo.Where(x => !string.IsNullOrEmpty(x.Key) && !x.All(y => y.NoShow)).Select(x => x.Key));

         

            return View(model);
        }



        /// <summary>
        /// 添加单据
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        [HttpGet,PermissionAttribute(PermissionNo="P0102")]
        public ActionResult Create(string no)
        {
            OrderModel model = new OrderModel();
            OrderTemplateModel template = GetOrderTemplate();
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            InitViewModel(model);
            model.OrderNo = AUTO_NUMBER;
            model.OrderTemplate = template.Template;
            model.TemplateNo = template.TemplateNo;
            model.TransactionDate = DateTime.Now;

            // Company setting flags reach the view as "1" or "0" strings, not booleans.
            model.WorkFlowIsNull = "1";

            CompanySetting setting = GetCompanySettings();
            model.WidthUnit = setting.WidthUnit;
            model.ShowSimpleFactoryItem = setting.ShowSimpleFactoryItem ? "1" : "0"; //简易类型
            model.ShowRightFactoryItem = setting.ShowRightFactoryItem ? "1" : "0"; //正规类型
            model.EnableWorkFlow = setting.EnableWorkFlow ? "1" : "0"; //工序类型


            List<OrderDetail> details = new List<OrderDetail>();
            // A number that matches an existing order copies its customer, contact, delivery and
            // template fields plus its lines. An empty or unknown number leaves the form blank.
            if (!string.IsNullOrEmpty(no))
            {
                Order existOrder = Context.Order.FirstOrDefault(x => x.OrderNo == no);
                if (existOrder != null)
                {
                    model.ExpectDeliveryDate = existOrder.ExpectDeliveryDate;
                    model.CustomerNo = existOrder.CustomerNo;
                    model.ContactNo = existOrder.ContactNo;
                    model.Contact = existOrder.Contact;
                    model.IsDelivery = existOrder.IsDelivery;
                    model.DeliveryType = existOrder.DeliveryType;
                    model.DeliveryAddress = existOrder.DeliveryAddress;
                    model.TemplateNo = existOrder.TemplateNo;
                    model.OrderTemplate = existOrder.OrderTemplate1.Template;

                    foreach (var od in existOrder.OrderDetail)
                    {                        
                        // Each line goes into a new OrderDetail, so the existing order's rows are
                        // not reused in the new form.
                        OrderDetail detail = new OrderDetail();
                        CopyOrderDetail(detail, od);
                        details.Add(detail);
                    }

                    // MarketAmount and Amount both start as the sum of the copied line amounts.
                    // For example, lines of 100 and 250 give 350.
                    model.MarketAmount = details.Sum(x => x.Amount);
                    model.Amount = model.MarketAmount;
                    // The copied lines are handed to the edit view as a JSON string.
                    model.OrderDetailString = serializer.Serialize(details);
                }
            }

            // Set to true when the current user lacks permission P0807.
            ViewBag.NoCurrencyPermission = !GetLoginUser().PermissionList.Contains("P0807");



            // Creating an order reuses the Edit view with this prefilled model.
            return View("Edit", model);
        }
    }
}
