/*
 * Two JSON actions read one order by its number. Each returns either ResultFlag 1 with a not-found
 * message or ResultFlag 0 with the data. GetPaymentDetail turns each payment record into one line
 * of text and adds the order totals and the balance still owed. GetDetail fills an OrderInfo model
 * from the order and its customer, sub-orders, logs, payments, workflow steps, attachments, memos
 * and lines. Parts of that model are filled only when the logged-in user's permission list holds a
 * given number. Both actions query through the shared Context and put an anonymous object into the
 * JsonResult's Data.
 */
using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Linq.Expressions;
using System.Net.Http;
using NPOI.SS.UserModel;
using Com._welnoza.ClientWeb.Model;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class OrderController : BaseController
    {
        /// <summary>
        /// 获取往来记录
        /// </summary>
        [Permission(
            PermissionNo = PermissionNoConstants.P0105, IsJson = true)]
        public JsonResult GetPaymentDetail(string OrderNo)
        {
            // Data is set on both branches, so the caller always gets a ResultFlag; the error
            // branch sends only the flag and a message.
            JsonResult r = new JsonResult();
            string paymentDetail = string.Empty;
            // FirstOrDefault gives null when no order has this number, and that null picks the
            // error branch below.
            var order = Context.Order.FirstOrDefault(o => o.OrderNo == OrderNo);
            if (order == null)
            {
                r.Data = new { ResultFlag = 1, Message = MSG_NoEntityFound };
            }
            else
            {
                // The query has no OrderBy, so the lines come in whatever order the database
                // returns the rows.
                var payments = Context.OrderPayment.Where(p => p.OrderNo == order.OrderNo).ToList();
                foreach (var payment in payments)
                {
                    // Each payment adds its time to the minute, its creator, its amount and its
                    // payment type, with the separators exactly as written in the format string.
                    paymentDetail += string.Format("{0}，操作人:{1},金额：{2},支付方式:{3}",
                        payment.CreateTime.ToString("yyyy-MM-dd HH:mm"), payment.Creator, payment.Amount, payment.PaymentType);
                    // The memo part is added only when the memo has text, so empty memos leave no
                    // trailing label.
                    if (!string.IsNullOrEmpty(payment.Memo))
                    {
                        paymentDetail += string.Format("，备注：{0}", payment.Memo);
                    }
                    // Every line, including the last, ends with Environment.NewLine.
                    paymentDetail += Environment.NewLine;
                }

                // Every payment row adds non-empty text, so the history is empty only when the
                // order has no payment rows; it then gets the placeholder text.
                if (string.IsNullOrEmpty(paymentDetail))
                { paymentDetail = "无往来记录"; }

                // A null Paid counts as 0. Balance is Amount minus Paid, rounded to two places and
                // then cast to float; for example, Amount 150.456 with Paid null gives 150.46.
                // CustomerBalance is read through the order's Customer navigation.
                r.Data = new
                {
                    ResultFlag = 0,
                    Data = new
                    {
                        OrderNo = order.OrderNo,
                        PaymentStatus = EnumHelper.GetEnumDescriptionByValue(typeof(OrderPaymentStatus), order.PaymentStatus),
                        Amount = order.Amount,
                        Paid = order.Paid.HasValue ? order.Paid : 0,
                        Discount = order.Discount,
                        MarketAmount = order.MarketAmount,
                        Balance = (float)Math.Round(order.Amount - (order.Paid.HasValue ? order.Paid.Value : 0), 2),
                        History = paymentDetail,
                        CustomerBalance = order.Customer.Balance
                    }
                };
            }
            return r;
        }
        [Permission(PermissionNo = PermissionNoConstants.P0000)]
        public JsonResult GetDetail(string OrderNo)
        {
            JsonResult r = new JsonResult();
            string paymentDetail = string.Empty;
            // The model is filled field by field and is sent only on the found branch.
            OrderInfo model = new OrderInfo();
            var order = Context.Order.FirstOrDefault(o => o.OrderNo == OrderNo);
            if (order == null)
            {
                r.Data = new { ResultFlag = 1, Message = MSG_NoEntityFound };
            }
            else
            {
                model.OrderNo = order.OrderNo;
                model.OrderName = order.OrderName;
                // First throws when no customer has the order's CustomerNo, so a missing customer
                // fails the request instead of sending ResultFlag 1.
                model.CustomerShortName = Context.Customer.First(c => c.CustomerNo == order.CustomerNo).CustomerShortName;
                model.Amount = order.Amount;
                model.MarketAmount = order.MarketAmount;
                model.FeeDesign = order.FeeDesign;
                model.FeeDelivery = order.FeeDelivery;
                model.FeeInstallation = order.FeeInstallation;
                model.FeeOther = order.FeeOther;
                model.Discount = order.Discount;
                model.Paid = order.Paid;
                model.OrderTemplate = order.OrderTemplate1.Template;
                var user = GetLoginUser();
                // Sub-orders are listed only for users with P0401; all other users get the empty
                // list set in the else branch.
                if (user.PermissionList.Contains(PermissionNoConstants.P0401))
                {
                    // Users without P0201 still see each sub-order, but OrderAmount and
                    // ProductionAmount are sent as 0, so a zero here can mean either a hidden
                    // price or a real zero. The sub-order's own fields are read through the
                    // link row's FactoryOrder (OrderAmount is its MarketAmount, ProductionAmount
                    // its Amount).
                    var showPrice = user.PermissionList.Contains(PermissionNoConstants.P0201);
                    // Soft-deleted factory orders are filtered out in the query. ToList runs the
                    // query before Select, so the date formatting and the Factory navigation reads
                    // happen in memory, row by row.
                    model.Factories = Context.OrderFactoryOrder.Where(f => f.OrderNo == order.OrderNo
                          && !f.FactoryOrder.IsDeleted
                        ).ToList()
                        .Select(f => new OrderFactoryModel()
                        {
                            OrderFactoryOrderNo = f.Id,
                            FactoryOrderNo = f.FactoryOrderNo,
                            OrderNo = f.OrderNo,
                            FactoryId = f.FactoryOrder.FactoryNo,
                            FactoryName = f.FactoryOrder.Factory.FactoryName,
                            Memo = f.FactoryOrder.Memo,
                            OrderAmount = showPrice ? f.FactoryOrder.MarketAmount : 0,
                            ProductionAmount = showPrice ? f.FactoryOrder.Amount : 0,
                            ProductionCreator = f.FactoryOrder.Creator,
                            ProductionCreateTime = f.FactoryOrder.CreateTime,
                            ProductionCreateTimeString = f.FactoryOrder.CreateTime.ToString("yyyy-MM-dd HH:mm"),
                            EstimatedDeliveryDate = f.FactoryOrder.ExpectDeliveryDate,
                            EstimatedDeliveryDateString = f.FactoryOrder.ExpectDeliveryDate.HasValue
                            ? f.FactoryOrder.ExpectDeliveryDate.Value.ToString("yyyy-MM-dd") : ""
                        }).ToList();
                }
                else
                {
                    // An empty list rather than null, so the client always receives an array.
                    model.Factories = new List<OrderFactoryModel>();
                }
                model.Creator = order.Creator;
                model.Memo = order.Memo;
                model.TransactionDateString = order.TransactionDate.ToString("yyyy-MM-dd");
                model.CreatedTimeString = order.CreatedTime.ToString("yyyy-MM-dd HH:mm");
                model.OrderStatusNo = order.OrderStatusNo;
                model.PaymentStatus = order.PaymentStatus;
                model.ExpectDeliveryDateString = order.ExpectDeliveryDate.HasValue ? order.ExpectDeliveryDate.Value.ToString("yyyy-MM-dd") : "";
                model.StatusDescription = order.OrderStatus.StatusName;
                // The text comes from the controller's GetOrderPaymentStatusString helper, called
                // with the stored status value.
                model.PaymentStatusDescription = GetOrderPaymentStatusString(model.PaymentStatus);
                model.DeliveryAddress = order.DeliveryAddress;
                model.DeliveryType = order.DeliveryType;
                model.IsInvoiced = order.IsInvoiced;
                model.CompletionDateString = order.CompletionDate.HasValue ? order.CompletionDate.Value.ToString("yyyy-MM-dd") : "";
                // PaymentStatus is stored as a string, so the enum value is cast to int and
                // turned to a string before comparing. Only 已支付 shows as normal, and every
                // other status, including an unknown one, shows as having a balance.
                if (order.PaymentStatus == ((int)Com._welnoza.ClientWeb.Common.OrderPaymentStatus.已支付).ToString())
                {
                    model.Css = "status-normal";
                }
                else
                {
                    model.Css = "status-balance";
                }
                // Each log row becomes one line with its date to the minute, the user name and the
                // operation, each line ending with a newline.
                var byLogs = Context.OrderLog.Where(o => o.OrderNo == order.OrderNo).ToList();
                model.History = string.Empty;
                foreach (var log in byLogs)
                {
                    model.History += string.Format("{0}，{1}，{2}", log.LogDate.ToString("yyyy-MM-dd HH:mm"), log.UserName, log.Operation);
                    model.History += Environment.NewLine;
                }

                // Payments are loaded for every user, but they are written out, and TaxInfo is
                // set, only for users with P0103; for other users Payment stays an empty string.
                var payments = Context.OrderPayment.Where(p => p.OrderNo == order.OrderNo).ToList();
                model.Payment = string.Empty;
                if (user.PermissionList.Contains(PermissionNoConstants.P0103))
                {
                    foreach (var payment in payments)
                    {
                        model.Payment += string.Format("{0},操作人:{1},金额：{2},支付方式:{3}",
                            payment.CreateTime.ToString("yyyy-MM-dd HH:mm"), payment.Creator, payment.Amount, payment.PaymentType);
                        if (!string.IsNullOrEmpty(payment.Memo))
                        {
                            model.Payment += string.Format(",备注：{0}", payment.Memo);
                        }
                        model.Payment += Environment.NewLine;
                    }

                    // GetOrderTaxInfo receives the order entity itself, not the model.
                    model.TaxInfo = GetOrderTaxInfo(order);
                }

                // Contact is copied only for P0902; for other users it keeps the model's default
                // value.
                if (user.PermissionList.Contains(PermissionNoConstants.P0902))
                {
                    model.Contact = order.Contact;
                }

                model.steps = new List<JSOrderWorkFlow>();
                // Steps are sorted by OrderFlowNo. The filter uses the OrderNo parameter, which
                // equals order.OrderNo because the order was found by that number.
                var steps = Context.OrderFlow.Where(f => f.OrderNo == OrderNo).OrderBy(f => f.OrderFlowNo).ToList();
                foreach (var s in steps)
                {
                    JSOrderWorkFlow step = new JSOrderWorkFlow();
                    step.StepName = s.WorkFlowStep.WorkFlowStepName;
                    // A step with no assigned user gets an empty name, so the null navigation is
                    // never dereferenced.
                    step.UserName = s.User == null ? "" : s.User.UserName;
                    // Only the end date is shown, without the time; an unfinished step with no end
                    // date gets an empty string.
                    step.DateTime = s.EndDate.HasValue ? s.EndDate.Value.ToString("yyyy-MM-dd") : "";
                    step.IsFinished = s.IsFinished;
                    model.steps.Add(step);
                }
                // Deleted attachments are left out. For each remaining file, ItemValue carries the
                // attachment number as a string.
                var attachments = Context.OrderAttachment.Where(a => a.OrderNo == OrderNo && !a.IsDeleted).ToList();
                model.Attachments = new List<SimpleItemList>();
                foreach (var attachment in attachments)
                {
                    // Addition3 is an img tag with the thumbnail as src and the full file URL in
                    // data-src, or empty when there is no thumbnail. Addition4 turns a null
                    // FileSize into "0KB".
                    model.Attachments.Add(new SimpleItemList()
                    {
                        ItemText = attachment.FileName,
                        ItemValue = attachment.AttachmentNo.ToString(),
                        Addition1 = attachment.FileTypeImage,
                        Addition2 = string.Format("上传人：{0},{1}", attachment.Creator, attachment.Createtime.ToString("yyyy-MM-dd")),
                        Addition3 = string.IsNullOrEmpty(attachment.ThumbnailUrl) ? "" : string.Format("<img src='{0}' class='img-rounded' data-src='{1}' />",
                            attachment.ThumbnailUrl, attachment.FileUrl
                        ),
                        Addition4 = (attachment.FileSize ?? 0).ToString() + "KB"
                    });
                }
                model.OrderMemos = new List<SimpleItemList>();
                // Memos come from the order's OrderMemo navigation and fill only Addition1 to
                // Addition3 with the text, the creator and the date.
                foreach (var memo in order.OrderMemo)
                {
                    model.OrderMemos.Add(new SimpleItemList()
                    {
                        Addition1 = memo.Memo,
                        Addition2 = memo.Creator,
                        Addition3 = memo.Createtime.ToString("yyyy-MM-dd")
                    });
                }
                // The order's lines under the entity's own members, with the price unit's name.
                var details = order.OrderDetail.Select(d => new OrderDetails()
                {
                    Id = d.Id,
                    OrderNo = d.OrderNo,
                    Number = d.Number,
                    Price = d.Price,
                    Amount = d.Amount,
                    TechnicText = d.TechnicText,
                    MaterialCostPrice = d.MaterialCostPrice == null ? 0 : (decimal)d.MaterialCostPrice,
                    DetailText = d.DetailText,
                    OrderName = d.OrderName,
                    CategoryName = d.CategoryName,
                    Memo = d.Memo,
                    PriceUnitId = d.PriceUnitId,
                    UnitName = d.PriceUnit == null ? "" : d.PriceUnit.Name
                }).ToList();

                // A null MaterialCostPrice above becomes 0, and a line with no PriceUnit gets an
                // empty UnitName.
                model.OrderDetails = details;

                // FormatOrderAmount is given the model only after every field, including
                // OrderDetails, has been set.
                FormatOrderAmount(model);

                // The whole model goes out under Data with ResultFlag 0.
                r.Data = new { ResultFlag = 0, Data = model };
            }
            return r;
        }
    }
}
