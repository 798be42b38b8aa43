/*
 * Loads an order into the full and quick edit pages and records payments and invoicing. Edit and
 * SimpleEdit resolve a back URL, copy the order into an OrderModel, fill the view's lists and
 * serialize the order lines to JSON for the page script. PaymentAdd checks the amount and the
 * customer balance in code, then adds a payment row, updates Paid, payment status and balance, and
 * saves them together. BatchPaymentAdd hands a cleaned list of order numbers to a stored procedure
 * and maps its output code onto the same messages. BatchInvoiceAdd flags each listed order as
 * invoiced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Utilities;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.Data.SqlClient;
using Com._welnoza.ClientWeb.Model;
using OrderModel = Com._welnoza.ClientWeb.Models.OrderModel;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class OrderController : BaseController
    {


        [HttpGet]
        [Permission(PermissionNo = "P0103")]
        public ActionResult Edit(string OrderNo, string GoBackURL, string message)
        {
            if (string.IsNullOrEmpty(OrderNo))
            {
                return Redirect("/Order/Index");
            }
            ViewBag.Message = message;
            OrderModel entity = new OrderModel();
            if (!string.IsNullOrEmpty(GoBackURL))
            {
                // GoBackURL arrives as JSON for a JsUrl, and GetUrl turns it into a URL; a string
                // that is not valid JSON makes the serializer throw here.
                JsUrl jsUrl = new JavaScriptSerializer().Deserialize(GoBackURL, typeof(JsUrl)) as JsUrl;
                GoBackURL = GetUrl(jsUrl);
            }
            entity.BackURL = GoBackURL;
            // After a finished edit the back URL is replaced: holders of P0202 go to the full
            // list, others to their own orders, whatever GoBackURL said.
            if (message == "true")//订单修改完成跳转
            {
                if (GetLoginUser().PermissionList.Contains("P0202"))
                {
                    entity.BackURL = "/Order/Index";
                }
                else
                {
                    entity.BackURL = "/Order/MyOrder";
                }
            }
            Order order = Context.Order
            .Where(m => m.OrderNo == OrderNo).FirstOrDefault();
            if (order == null)
            {
                return Redirect("/Order/Index");//如果订单不存在，返回列表页
            }
            // The template text is copied onto the loaded entity so BindFromOrderEntity sees it;
            // this action never saves the entity.
            if (order.OrderTemplate1 != null)
            {
                order.OrderTemplate = order.OrderTemplate1.Template;
            }
            entity.BindFromOrderEntity(order);
            // The linked factory orders with an amount, read through the link row's FactoryOrder.
            entity.FactoryList = order.OrderFactoryOrder.Where(item => item.FactoryOrder.Amount > 0).Select(item => new OrderFactoryModel()
            {
                CreateTime = item.FactoryOrder.CreateTime,
                FactoryNo = item.FactoryOrder.FactoryNo,
                TakeAmount = item.FactoryOrder.Amount,
                OrderTime = item.Order.CreatedTime
            }).ToList();
            InitViewModel(entity);
            CheckAndFillCustomerDdl(OrderNo, null, entity.DdlCustomer);
            entity.hContactNo = entity.ContactNo;
            // The view receives the flag as the string "true" or "false", not as a bool.
            if (order.WorkFlowNo == null)
            {
                entity.WorkFlowIsNull = "true";
            }
            else
            {
                entity.WorkFlowIsNull = "false";
            }

            entity.OrderDetailString = "";
            // Each line is rebuilt as a new OrderDetail holding its Id plus what CopyOrderDetail
            // copies, and only these rebuilt objects are serialized.
            List<OrderDetail> list = entity.OrderDetail.Select(item => { OrderDetail detail = new OrderDetail { Id = item.Id }; CopyOrderDetail(detail, item); return detail; }).ToList();
            JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
            entity.OrderDetailString = jsSerializer.Serialize(list);
            return View(entity);
        }

        /// <summary>
        /// 快速编辑
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Permission(PermissionNo = "P0103")]
        public ActionResult SimpleEdit(string OrderNo, string GoBackURL, string message)
        {
            if (string.IsNullOrEmpty(OrderNo))
            {
                return Redirect("/Order/Index");
            }
            OrderModel entity = new OrderModel();
            ViewBag.Message = message;
            if (message == "true")//订单修改完成跳转
            {
                if (GetLoginUser().PermissionList.Contains("P0202"))
                {
                    entity.BackURL = "/Order/Index";
                }
                else
                {
                    entity.BackURL = "/Order/MyOrder";
                }
            }
            if (!string.IsNullOrEmpty(GoBackURL))
            {
                JsUrl jsUrl = new JavaScriptSerializer().Deserialize(GoBackURL, typeof(JsUrl)) as JsUrl;
                GoBackURL = GetUrl(jsUrl);
            }
            // The URL is parsed after the message check here, but the result matches Edit: a
            // finished edit keeps the permission-based URL, otherwise GoBackURL is used, even when
            // it is null.
            entity.BackURL = message == "true" ? entity.BackURL : GoBackURL;



            Order order = Context.Order.Where(m => m.OrderNo == OrderNo).FirstOrDefault();
            if (order == null)
            {
                return Redirect("/Order/Index");
            }
            if (order.OrderTemplate1 != null)
            {
                order.OrderTemplate = order.OrderTemplate1.Template;
            }
            entity.BindFromOrderEntity(order);
            InitViewModel(entity);
            CheckAndFillCustomerDdl(OrderNo, null, entity.DdlCustomer);
            entity.hContactNo = entity.ContactNo;
            entity.OrderDetailString = "";
            // The linked factory orders with an amount, read through the link row's FactoryOrder.
            entity.FactoryList = order.OrderFactoryOrder.Where(item => item.FactoryOrder.Amount > 0).Select(item => new OrderFactoryModel()
            {
                CreateTime = item.FactoryOrder.CreateTime,
                FactoryNo = item.FactoryOrder.FactoryNo,
                TakeAmount = item.FactoryOrder.Amount,
                OrderTime = item.Order.CreatedTime
            }).ToList();
            List<OrderDetail> list = entity.OrderDetail.Select(item => { OrderDetail detail = new OrderDetail { Id = item.Id }; CopyOrderDetail(detail, item); return detail; }).ToList();
            JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
            entity.OrderDetailString = jsSerializer.Serialize(list);
            return View(entity);
        }




        [Permission(PermissionNo = "P0105", IsJson = true)]
        public JsonResult PaymentAdd(string OrderNo, decimal PaymentAmount, string PaymentType, string PaymentMemo, decimal? Discount)
        {
            JsonResult result = new JsonResult();
            // Rounded before any check, so 10.456 is compared and stored as 10.46.
            PaymentAmount = Math.Round(PaymentAmount, 2);
            Order order = Context.Order.Where(m => m.OrderNo == OrderNo).FirstOrDefault();//找出订单信息
            // The payment type is found by its display name, not by a key.
            PaymentType pt = Context.PaymentType.Where(m => m.TypeName == PaymentType).FirstOrDefault();//找出支付对象
            if (order == null || pt == null)//判断订单和支付类型是否存在
            {
                result.Data = new { ErrorCode = 1, Message = BaseController.MSG_NoEntityFound };
                return result;
            }
            // An order whose customer cannot be found throws on the next line.
            Customer customer = Context.Customer.Where(m => m.CustomerNo == order.CustomerNo).FirstOrDefault();//找出客户信息
            decimal balance = customer.Balance;
            // The total before any discount change, passed to LogOrder so the log can compare old
            // and new amounts.
            decimal amount = order.Amount;
            //修改线上支付金额
            if (Discount.HasValue)
			{
                // A given discount resets the total, e.g. MarketAmount 1000 with Discount 50 gives
                // Amount 950, and the checks below use it. If a check then fails, the method
                // returns without SaveChanges.
                order.Discount = Discount;
                order.Amount = order.MarketAmount - Discount.Value;
			}
            // The payment may not exceed what is still owed: Amount 950 with Paid 600 leaves 350,
            // so 400 is rejected and 350 accepted. Negative amounts always pass this check.
            if (PaymentAmount > order.Amount - (order.Paid ?? 0))//收款数超出订单金额
            {
                result.Data = new { ErrorCode = 1, Message = "收款金额大于欠款金额，请检查" };
                return result;
            }
            // A negative amount is a refund and may not push Paid below zero: with Paid 600, -700
            // is rejected and -600 accepted.
            if ((order.Paid ?? 0) + PaymentAmount < 0)//收款金额小于已收款总额
            {
                result.Data = new { ErrorCode = 1, Message = "收款金额金额错误，小于退款总数!" };
                return result;
            }
            // Payment types with IsSystemReversed 1 draw on the customer's balance, so the balance
            // must cover the amount.
            if (pt.IsSystemReversed == 1 && balance < PaymentAmount)
            {
                result.Data = new { ErrorCode = 1, Message = "余额不足,无法进行支付!" };
                return result;
            }



            // LogOrder may return null, and then no log row is added; a returned log is marked as
            // not public.
            OrderLog log = LogOrder(order.OrderNo, amount, order.Amount);
            if (log != null)
            {
                log.IsPublic = false;
                Context.OrderLog.Add(log);
            }
            OrderPayment entity = new OrderPayment();
            entity.Amount = PaymentAmount;
            entity.OrderNo = OrderNo;
            entity.Creator = GetLoginUser().UserName;
            entity.CreateTime = DateTime.Now;
            entity.Memo = PaymentMemo;
            entity.PaymentType = PaymentType;

            // Paid is updated before SetOrderPaymentStatus so the status is worked out from the
            // new total.
            order.Paid = Math.Round((order.Paid ?? 0) + PaymentAmount, 2);//修改订单收款金额


            baseBll.SetOrderPaymentStatus(order);
            Context.OrderPayment.Add(entity);
            if (pt.IsSystemReversed == 1)
            {
                customer.Balance = customer.Balance - PaymentAmount;
            }


            // One SaveChanges writes the discount, log, payment row, Paid, status and customer
            // balance together.
            Context.SaveChanges();
            result.Data = new { ErrorCode = 0 };

            return result;
        }
        [Permission(PermissionNo = "P0105", IsJson = true)]
        public JsonResult BatchPaymentAdd(string OrderNos, decimal PaymentAmount, string PaymentType, string PaymentMemo)
        {
            JsonResult result = new JsonResult();
            if (!string.IsNullOrEmpty(OrderNos))
            {
                // Quotes and empty entries are dropped, so "'A1',,'B2'" becomes "A1,B2"; a null or
                // empty list is passed on unchanged.
                OrderNos = string.Join(",", OrderNos.Split(',').Select(m => m.Replace("'", "")).Where(m => !string.IsNullOrEmpty(m)).ToList());
            }

            // The memo always starts with a fixed marker and the amount to two decimals, e.g. 12.5
            // becomes 12.50; a user memo follows after a <br/>.
            PaymentMemo = string.Format("【后台批量支付】支付金额{0}{1}", PaymentAmount.ToString("#0.00"), string.IsNullOrEmpty(PaymentMemo) ? "" : "<br/>" + PaymentMemo);


            // Receives the procedure's result code after the call; codes 1 to 4 map to the
            // messages below.
            ObjectParameter outPut = new ObjectParameter("ErrorCode", typeof(Int32));

            Context.AddOrderBatchPayment(OrderNos, PaymentAmount, PaymentType, PaymentMemo, GetLoginUser().UserName, outPut);

            //错误代码为1，存在支付额比订单额大
            if ((Int32)outPut.Value == 1)
            {
                result.Data = new { ErrorCode = 1, Message = "收款金额大于欠款金额，请检查" };
            }
            else if ((Int32)outPut.Value == 2)
            {
                result.Data = new { ErrorCode = 1, Message = "收款金额金额错误，小于退款总数!!" };
            }
            else if ((Int32)outPut.Value == 3)
            {
                result.Data = new { ErrorCode = 1, Message = "余额不足,无法进行支付!" };
            }
            else if ((Int32)outPut.Value == 4)
            {
                result.Data = new { ErrorCode = 1, Message = "未找到支付类型!!" };
            }
            else
            {
                // Any other code, 0 included, is reported as success.
                result.Data = new { ErrorCode = 0 };
            }
            return result;
        }
        /// <summary>
        /// 订单批量开票
        /// </summary>
        /// <param name="OrderNos"></param>
        /// <returns></returns>
        [Permission(PermissionNo = "P0101", IsJson = true)]
        public JsonResult BatchInvoiceAdd(string OrderNos)
        {
            JsonResult result = new JsonResult();

            // Quotes and empty entries are dropped as in BatchPaymentAdd, but here a null OrderNos
            // throws on Split.
            List<string> noList = OrderNos.Split(',').Select(m => m.Replace("'", "")).Where(m => !string.IsNullOrEmpty(m)).ToList();

            // Numbers that match no order are skipped without notice, and the result is ErrorCode
            // 0 even when nothing matched.
            List<Order> model = Context.Order.Where(m => noList.Contains(m.OrderNo)).ToList();
            foreach (Order entity in model)
            {
                entity.IsInvoiced = true;
            }
            Context.SaveChanges();
            result.Data = new { ErrorCode = 0 };

            return result;

        }
    }
}
