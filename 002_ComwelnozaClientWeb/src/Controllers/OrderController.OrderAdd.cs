/*
 * Creates a new sales order from three JSON strings posted by the client: the order header, its
 * detail lines, and extra factory entries. The header is checked against the customer's balance
 * and the order amount. It is then built into an Order with rounded fees, an optional prepayment,
 * a workflow status, detail lines, a log entry and two workflow records. Detail lines that name a
 * factory, and the extra factory entries, are grouped by factory into factory orders whose numbers
 * are issued in sequence. All new entities are added to the shared Context and written by one
 * SaveChanges call at the end, so an early return stores none of them.
 */
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Mvc.Async;
using System.Transactions;
using System.Web.Script.Serialization;
using System.Data.Entity;
using MvcPager;
using Js = System.Web.Script.Serialization.JavaScriptSerializer;
using System.Runtime.CompilerServices;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class OrderController : BaseController
    {
        /// <summary>
        /// One helper per controller instance, used by Add to carry attachments from the posted
        /// header item over to the new Order.
        /// </summary>
        private readonly UploadFileHelper _uploadFileHelper = new UploadFileHelper();

        #region  对外接口
        /// <summary>
        /// 添加一个新的订单
        /// </summary>
        /// <param name="BasicInfo">
        /// Fields of Order:{
        /// int CustomerNo; string Contact;  int DeliveryType;  string DeliveryAddress;  bool IsInvoiced;
        /// decimal RealAmount;  decimal Discount;  decimal MarketAmount;
        /// decimal? FeeInstallation;  decimal? FeeDelivery;  decimal? FeeDesign;  decimal? FeeOther;
        /// DateTime? ExpectDeliveryDate; int? WorkFlowNo; string Memo; int? WorkFlowStepNo;
        /// int? TemplateNo; int? PrePaidPaymentType; decimal? PrePaid;string PrePaidMemo;
        /// }
        /// </param>
        /// <param name="orderDetails">
        /// Fields of one OrderDetail : {int MaterialId;  string Detail;  string Category;  int Number;  decimal Price;  decimal Amount;  string Memo; 
        /// decimal FactoryNumber;  decimal FactoryPrice;  decimal FactoryAmount;  string FactoryMemo;  int? PriceUnitId;}
        /// </param>
        /// <returns>返回 json:{ status:0:success,1,error;  Message:{0: order_4001,1,2,3,9} }</returns>
        [HttpPost,Permission(PermissionNo="P0102",IsJson=true)]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public JsonResult Add(string BasicInfo, string orderDetails, string orderFactories)
        {
            // The result is filled in on each path; early rejections return it with status 1 and a
            // message code, and success sets status 0 or 9.
            JsonResult jsonResult = new JsonResult();
            Js js = new Js();
            // JavaScriptSerializer maps the JSON array onto the model list by property name; the
            // "as" cast yields null if the result is not that list type.
            var details = js.Deserialize(orderDetails, typeof(List<OrderDetailWithFactoryInfo>)) as List<OrderDetailWithFactoryInfo>;
            // These entries feed the second factory loop and become factory orders with EditModel
            // 2, separate from factory lines embedded in the order details.
            var simpleOrderFactoryOrders = js.Deserialize(orderFactories, typeof(List<SimpleOrderFactoryOrder>)) as List<SimpleOrderFactoryOrder>;

            // Without software authorization, adding is refused once the Order table already holds
            // 30 or more rows, counted before anything is added here.
            if (!GetLoginUser().SoftwareIsAuthorized && Context.Order.Count() >= 30)
            {
                jsonResult.Data = new { status = 1, Message = BaseController.MSG_Software_UnAuthorized };
                return jsonResult;
            }

            // Everything from header parsing to SaveChanges runs inside this try; both catch
            // blocks rethrow, so failures reach the caller as exceptions rather than as a JSON
            // status.
            try
            {
                //添加单头
                var orderItem = js.Deserialize(BasicInfo, typeof(OrderItem)) as OrderItem;

                //查找客户,获取客户当前余额。支付方式表中的系统预留方式从客户余额中扣除，针对每客户的账户系统
                var customer = Context.Customer.FirstOrDefault(c => c.CustomerNo == orderItem.CustomerNo);

                // The payment type is matched by comparing its TypeName with the header's
                // PrePaidPaymentType, taking the first match.
                var paymentWay = Context.PaymentType.FirstOrDefault(v => v.TypeName == orderItem.PrePaidPaymentType);

                // The balance is read once before any change, so the check below compares against
                // the stored value.
                Decimal balance = customer.Balance;

                // PrePaid is tested first, so paymentWay is only read when a prepayment is
                // present. The balance limit applies only to payment types whose IsSystemReversed
                // is 1; for example, balance 100 and PrePaid 150 returns code "20474", while
                // another payment type with the same values passes.
                if (orderItem.PrePaid != null
                    && paymentWay.IsSystemReversed == 1
                    && balance < orderItem.PrePaid)
                {
                    jsonResult.Data = new { status = 1, Message = "20474" };//订单预付款超过客户余额
                    return jsonResult;
                }
                var order = new Database.Order();
                order.RecordChannel = 1;
                order.EditModel = 1;
                order.CreatedTime = DateTime.Now;
                order.OrderTemplate = "";
                order.TransactionDate = orderItem.TransactionDate;
                // The order number is derived from the transaction date by GetNewOrderNo, and it
                // is reused below as the key on details, logs, flows and factory links.
                string tempOrderno  = GetNewOrderNo(order.TransactionDate);
                order.OrderNo = tempOrderno;
                order.CustomerNo = orderItem.CustomerNo;
                order.CreatorId = GetLoginUser().UserId;
                order.Contact = orderItem.Contact;
                order.DeliveryType = orderItem.DeliveryType;
                order.IsDelivery = true;
                order.DeliveryAddress = orderItem.DeliveryAddress;
                order.IsInvoiced = orderItem.IsInvoiced;
                // Math.Round on decimal with two places uses banker's rounding by default, so
                // 2.345 becomes 2.34 and 2.355 becomes 2.36; the nullable fees below keep null and
                // round only present values.
                order.Amount = Math.Round(orderItem.RealAmount, 2);
                order.Discount = orderItem.Discount == null ? null : (decimal?)Math.Round((decimal)orderItem.Discount, 2);
                order.MarketAmount = Math.Round(orderItem.MarketAmount, 2);
                order.FeeInstallation = orderItem.FeeInstallation == null ? null : (decimal?)Math.Round((decimal)orderItem.FeeInstallation, 2);
                order.FeeDelivery = orderItem.FeeDelivery == null ? null : (decimal?)Math.Round((decimal)orderItem.FeeDelivery, 2);
                order.FeeDesign = orderItem.FeeDesign == null ? null : (decimal?)Math.Round((decimal)orderItem.FeeDesign, 2);
                order.FeeOther = orderItem.FeeOther == null ? null : (decimal?)Math.Round((decimal)orderItem.FeeOther, 2);
                order.ExpectDeliveryDate = orderItem.ExpectDeliveryDate;
                order.WorkFlowNo = orderItem.WorkFlowNo;
                order.Memo = orderItem.Memo;
                order.Creator = GetLoginUser().UserName;
                order.IsActive = true;
                order.TemplateNo = orderItem.TemplateNo;
                // A separate query code comes from GetOrderQueryNo, independent of the order
                // number.
                order.QueryCode = GetOrderQueryNo();
                order.Approved = true;
                // Passes the posted header item and the new order to the shared helper, typed with
                // Order and its OrderAttachment entity.
                _uploadFileHelper.MoveTempAttachmentToNew<Database.Order, OrderAttachment>(orderItem, order);

                //添加预付款
                if (orderItem.PrePaid != null)
                {
                    // Paid holds the rounded prepayment, and the amount check below compares
                    // rounded values on both sides.
                    order.Paid = Math.Round((decimal)orderItem.PrePaid, 2);

                    // A prepayment larger than the rounded order amount is refused; for example,
                    // Amount 500.00 with PrePaid 500.004 rounds to 500.00 and passes, while
                    // PrePaid 500.01 is rejected.
                    if (order.Amount < (decimal)order.Paid)
                    {
                        jsonResult.Data = new { status = 1, Message = BaseController.MSG_Order_Amount_Error };
                        return jsonResult;
                    }

                    // Only system-reserved payment types draw on the customer's balance. The
                    // tracked customer entity is changed here and written by the final
                    // SaveChanges, and the unrounded PrePaid is subtracted.
                    if (paymentWay.IsSystemReversed == 1)
                    {
                        customer.Balance = customer.Balance - (decimal)orderItem.PrePaid;
                    }

                    // The payment is attached through the order's navigation collection, so it is
                    // saved together with the order.
                    var payment = new OrderPayment();
                    payment.Amount = Math.Round((decimal)orderItem.PrePaid, 2);
                    payment.Creator = GetLoginUser().UserName;
                    payment.CreateTime = DateTime.Now;
                    payment.Memo = orderItem.PrePaidMemo;
                    payment.PaymentType = orderItem.PrePaidPaymentType;
                    order.OrderPayment.Add(payment);
                }
                // Runs after Paid and the prepayment have been set, so it sees them when it works
                // on the order.
                baseBll.SetOrderPaymentStatus(order);
                #region 获取默认的工作流程
                // All workflow steps are loaded once into memory and reused for every step lookup
                // below, including both OrderFlow records.
                var workflowSteps = Context.WorkFlowStep.ToList();
                var workFlowStep = workflowSteps.FirstOrDefault(c => c.WorkFlowNo == orderItem.WorkFlowNo && c.WorkFlowStepNo == orderItem.WorkFlowStepNo);
                // If the request names no valid workflow/step pair, a default is chosen by company
                // setting. "ProductType" keeps the request's workflow number, when it has one, and
                // uses status 2. Otherwise the active workflow (or the first workflow) is used, and
                // the order starts at that workflow's begin point with status 1.
                if (workFlowStep == null)
                {
                    // Status rows are looked up by number with First, which throws if status 1 or
                    // 2 is missing from the table.
                    var orderStatus = Context.OrderStatus.ToList();
                    // order.WorkFlowNo was copied from the request above, so this branch keeps the
                    // requested workflow and moves the request's step to that workflow's begin
                    // point.
                    if (GetCompanySetting("ProduceProcessType") == "ProductType" && order.WorkFlowNo.HasValue)
                    {
                        order.OrderStatusNo = orderStatus.First(c => c.StatusNo == 2).StatusNo;
                        orderItem.WorkFlowStepNo = workflowSteps.First(c => c.WorkFlowNo == order.WorkFlowNo && c.IsBeginPoint).WorkFlowStepNo;
                    }
                    else
                    {
                        // Prefers the first active workflow and falls back to the first workflow
                        // of any kind; its begin-point step becomes the step the order enters.
                        var workflow = Context.WorkFlow.FirstOrDefault(c => c.IsActive);
                        if (workflow == null)
                        {
                            workflow = Context.WorkFlow.FirstOrDefault();
                        }
                        order.WorkFlowNo = workflow.WorkFlowNo;
                        orderItem.WorkFlowStepNo = workflow.WorkFlowStep.FirstOrDefault(c => c.IsBeginPoint).WorkFlowStepNo;
                        order.OrderStatusNo = orderStatus.First(c => c.StatusNo == 1).StatusNo;
                    }
                    
                }
                else
                {
                    // With a matching workflow and step pair, the order takes that step's status,
                    // and the requested workflow and step stay as sent.
                    order.OrderStatusNo = workFlowStep.StatusNo;
                }
                #endregion

                // All materials are loaded once so that each detail line's cost lookup runs in
                // memory.
                var material = Context.Material.ToList();
                //添加订单明细
                foreach (var d in details)
                {
                    var orderDetail = new OrderDetail()
                    {
                        OrderNo = order.OrderNo,
                        OrderName = d.OrderName,
                        Detail = d.Detail,
                        DetailText = d.DetailText,
                        Category = d.Category,
                        CategoryName = d.Category,
                        ReportCategory = d.ReportCategory,
                        Number = d.Number,
                        Price = d.Price,
                        Amount = d.Amount,
                        StockNumber = d.StockNumber,
                        Memo = d.Memo,
                        MaterialId = d.MaterialId,
                        CreateTime = DateTime.Now,
                        PriceUnitId = d.PriceUnitId,
                        Technic = d.Technic,
                        TechnicText = d.TechnicText
                    };
                    // Cost price is the material's CostPrice plus the technic price computed from
                    // the line's material and technic; lines without a MaterialId keep no cost
                    // price.
                    if (orderDetail.MaterialId != null)
                    {
                        orderDetail.MaterialCostPrice = material.FirstOrDefault(c => c.Id == d.MaterialId).CostPrice + GetTechnicPriceFromTechnicObject(orderDetail.MaterialId, orderDetail.Technic);
                    }

                    // Details are attached through the order's collection and saved with it.
                    order.OrderDetail.Add(orderDetail);
                }

                // The order name joins the names of lines not flagged as deleted, so lines "A" and
                // "B" give "A<br/>B".
                order.OrderName = string.Join("<br/>", order.OrderDetail.Where(c => !c.IsDeleted).Select(c => c.OrderName).ToList());

                // A public log entry is recorded for the creation, with operation code "30017" and
                // the current user's name.
                var log = new OrderLog();
                log.OrderNo = order.OrderNo;
                log.LogDate = DateTime.Now;
                log.IsPublic = true;
                log.Operation = "30017";

                log.UserName = GetLoginUser().UserName;

                Context.OrderLog.Add(log);
                #region WorkFlow默认处理
                //默认草稿完成
                OrderFlow of;
                // The first flow record marks the workflow's begin-point step as already done: it
                // begins and ends at the order's creation time and is credited to the current
                // user. By this point WorkFlowNo has been filled from the request or from the
                // default branch above.
                of = new OrderFlow();
                of.OrderNo = order.OrderNo;
                of.WorkFlowNo = (int)order.WorkFlowNo;
                of.WorkFlowStepNo = workflowSteps.First(c => c.WorkFlowNo == order.WorkFlowNo && c.IsBeginPoint).WorkFlowStepNo;
                of.BeginDate = order.CreatedTime;
                of.EndDate = of.BeginDate;
                of.UserId = GetLoginUser().UserId;
                of.UserName = GetLoginUser().UserName;
                of.IsFinished = true;
                order.OrderFlow.Add(of);
                //默认开始处理下一步
                of = new OrderFlow();
                of.OrderNo = order.OrderNo;
                of.WorkFlowNo = (int)order.WorkFlowNo;
                of.WorkFlowStepNo = (int)orderItem.WorkFlowStepNo;
                of.BeginDate = order.CreatedTime;
                // An assignee is recorded only when the request gives a positive user id, and that
                // user's name is looked up with First, which throws if no such user exists.
                if (orderItem.WorkFlowUserId != null && orderItem.WorkFlowUserId > 0)
                {
                    of.UserId = (int)orderItem.WorkFlowUserId;
                    of.UserName = Context.User.First(c => c.UserId == orderItem.WorkFlowUserId).UserName;
                }
                // If the chosen step is an end point, the record is closed at once. It is credited
                // to the current user, replacing any assignee, and the order gets a
                // CompletionDate; otherwise it stays open with no end date.
                of.IsFinished = workflowSteps.First(c => c.WorkFlowNo == of.WorkFlowNo && c.WorkFlowStepNo == of.WorkFlowStepNo).IsEndPoint;
                if (of.IsFinished)
                {
                    of.EndDate = of.BeginDate;
                    of.UserId = GetLoginUser().UserId;
                    of.UserName = GetLoginUser().UserName;
                    order.CompletionDate = DateTime.Now;
                }
                order.OrderFlow.Add(of);
                #endregion
                #region 产品进销存对接代码


                // One running factory order number is shared by both loops below, so numbers keep
                // increasing across detail-based and extra factory orders.
                var factoryOrderNo = "";
                // Detail lines are grouped by FactoryNo; lines with a null or zero factory create
                // no factory order.
                foreach(var factoryGroup in details.GroupBy(c=>c.FactoryNo))
                {
                    //传递到工厂的订单
                    if(factoryGroup.Key != null && factoryGroup.Key != 0)
                    {
                        var detailList = factoryGroup.ToList();
                        // The first factory order takes a fresh number from GetNewFactoryOrderNo.
                        // Each later one reuses the prefix "G" plus the transaction date as
                        // yyyyMMdd, adds 1 to the numeric suffix and pads it to three digits, so
                        // suffix 007 becomes 008 and 999 becomes 1000. This needs the previous
                        // number to start with that prefix followed by digits.
                        if (string.IsNullOrEmpty(factoryOrderNo))
                        {
                            factoryOrderNo = GetNewFactoryOrderNo(order.TransactionDate);
                        }
                        else{
                            var fix = "G" + order.TransactionDate.ToString("yyyyMMdd");
                            int index = factoryOrderNo.IndexOf(fix);
                            factoryOrderNo = fix + (int.Parse(factoryOrderNo.Substring(fix.Length)) + 1).ToString().PadLeft(3, '0');
                        }
                        // MarketAmount sums the lines' market amounts and Amount sums their
                        // factory amounts. Sum over nullable decimals skips nulls and gives 0 when
                        // all are null, so .Value does not fail here.
                        var factoryOrder = new FactoryOrder{ FactoryOrderNo = factoryOrderNo,
                                                             OrderName = string.Join("<br/>", detailList.Select(c=>c.OrderName).ToList()),
                                                             PaymentStatus = 1.ToString(),
                                                             FactoryNo = factoryGroup.Key.Value,
                                                             MarketAmount = detailList.Sum(c=>c.MarketAmount).Value,
                                                             Amount = detailList.Sum(c => c.FactoryAmount).Value,
                                                             Discount = 0,
                                                             Paid = 0,
                                                             TrackUser = GetLoginUser().UserId,
                                                             Creator = GetLoginUser().UserName,
                                                             TransactionDate = order.TransactionDate,
                                                             IsDeleted = false,
                                                             OrderStatus = 0,
                                                             TemplateNo = order.TemplateNo,
                                                             CreateTime = order.CreatedTime,
                                                             IsInvoiced = false,
                                                             
                                                             EditModel = 1,
                                                             TemplateType = 1
                                                            };
                        foreach(var detail in detailList)
                        {
                            // Quantity, price and amount come from the factory fields of the
                            // detail line; .Value throws if any of them is null, so each factory
                            // line must carry all three.
                            var detailItem = new FactoryOrderDetail
                            {
                                OrderName = detail.OrderName,
                                FactoryOrderNo = factoryOrder.FactoryOrderNo,
                                Detail = detail.Detail,
                                DetailText = detail.DetailText,
                                MaterialId = detail.MaterialId,
                                Category = detail.Category,
                                ReportCategory = detail.ReportCategory,
                                Number = detail.FactoryNumber.Value,
                                Price = detail.FactoryPrice.Value,
                                Amount = detail.FactoryAmount.Value,
                                CreateTime = order.CreatedTime,
                                PriceUnitId = detail.PriceUnitId,
                                Memo = detail.FactoryMemo,
                                Technic = detail.Technic,
                                TechnicText= detail.TechnicText

                            };
                            Context.FactoryOrderDetail.Add(detailItem);
                        }
                        // Each factory order gets its own creation log with the same operation
                        // code as the order log.
                        var factoryLog = new FactoryOrderLog
                        {
                            FactoryOrderNo = factoryOrder.FactoryOrderNo,
                            UserName = GetLoginUser().UserName,
                            Operation = "30017",
                            LogDate = order.CreatedTime
                        };
                        // This row links the new order to the factory order by their numbers.
                        var orderFactory = new OrderFactoryOrder
                        {
                            OrderNo = order.OrderNo, FactoryOrderNo = factoryOrder.FactoryOrderNo
                        };
                        Context.FactoryOrder.Add(factoryOrder);
                        Context.FactoryOrderLog.Add(factoryLog);
                        Context.OrderFactoryOrder.Add(orderFactory);
                    }
                }

                // Extra factory entries are grouped by FactoryNo, which is not nullable here, so
                // only factory 0 is skipped.
                foreach (var factoryGroup in simpleOrderFactoryOrders.GroupBy(c => c.FactoryNo))
                {
                    var detailList = factoryGroup.ToList();
                    if (factoryGroup.Key != 0)
                    {
                        
                        if (string.IsNullOrEmpty(factoryOrderNo))
                        {
                            factoryOrderNo = GetNewFactoryOrderNo(order.TransactionDate);
                        }
                        else
                        {
                            // Same numbering rule as in the detail loop, continuing from whatever
                            // number that loop issued last.
                            var fix = "G" + order.TransactionDate.ToString("yyyyMMdd");
                            int index = factoryOrderNo.IndexOf(fix);
                            factoryOrderNo = fix + (int.Parse(factoryOrderNo.Substring(fix.Length)) + 1).ToString().PadLeft(3, '0');
                        }
                        // Unlike detail-based factory orders, these take their amounts straight
                        // from the entries, use EditModel 2 and copy the header's WidthUnit.
                        var factoryOrder = new FactoryOrder
                        {
                            FactoryOrderNo = factoryOrderNo,
                            OrderName = string.Join("<br/>", detailList.Select(c => c.OrderName).ToList()),
                            PaymentStatus = 1.ToString(),
                            FactoryNo = factoryGroup.Key,
                            MarketAmount = detailList.Sum(c => c.MarketAmount),
                            Amount = detailList.Sum(c => c.Amount),
                            Discount = 0,
                            Paid = 0,
                            TrackUser = GetLoginUser().UserId,
                            Creator = GetLoginUser().UserName,
                            TransactionDate = order.TransactionDate,
                            IsDeleted = false,
                            OrderStatus = 0,
                            TemplateNo = order.TemplateNo,
                            CreateTime = order.CreatedTime,
                            IsInvoiced = false,
                            EditModel = 2,
                            TemplateType = 1,
                            WidthUnit = orderItem.WidthUnit
                        };
                        foreach (var detail in detailList)
                        {
                            // Quantity, price and amount are copied directly from the entry,
                            // without the factory-specific fields used in the first loop.
                            var detailItem = new FactoryOrderDetail
                            {
                                OrderName = detail.OrderName,
                                FactoryOrderNo = factoryOrder.FactoryOrderNo,
                                Detail = detail.Detail,
                                DetailText = detail.DetailText,
                                MaterialId = detail.MaterialId,
                                Category = detail.Category,
                                ReportCategory = detail.ReportCategory,
                                Number = detail.Number,
                                Price = detail.Price,
                                Amount = detail.Amount,
                                CreateTime = order.CreatedTime,
                                PriceUnitId = detail.PriceUnitId,
                                Memo = detail.Memo,
                                Technic = detail.Technic,
                                TechnicText = detail.TechnicText

                            };
                            Context.FactoryOrderDetail.Add(detailItem);
                        }
                        var factoryLog = new FactoryOrderLog
                        {
                            FactoryOrderNo = factoryOrder.FactoryOrderNo,
                            UserName = GetLoginUser().UserName,
                            Operation = "30017",
                            LogDate = order.CreatedTime
                        };
                        var orderFactory = new OrderFactoryOrder
                        {
                            OrderNo = order.OrderNo,
                            FactoryOrderNo = factoryOrder.FactoryOrderNo
                        };
                        Context.FactoryOrder.Add(factoryOrder);
                        Context.FactoryOrderLog.Add(factoryLog);
                        Context.OrderFactoryOrder.Add(orderFactory);
                    }
                }
                #endregion
                // The order is added last, and one SaveChanges then writes the order with its
                // details, payments and flows, the logs, the factory records and the customer's
                // changed balance.
                Context.Order.Add(order);
                Context.SaveChanges();
                // Status 0 is returned when the user's permission list contains P0102, and status
                // 9 otherwise; the order is saved in both cases.
                if(GetLoginUser().PermissionList.Contains("P0102"))
                {
                    jsonResult.Data = new { status = 0 };
                }
                else
                {
                    jsonResult.Data = new { status = 9 };
                }
            }
            catch (System.Data.Entity.Validation.DbEntityValidationException dbEx)
            {
                // Validation errors from SaveChanges are rethrown unchanged to the caller.
                throw dbEx;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return jsonResult;
        }
        #endregion
    }
}
