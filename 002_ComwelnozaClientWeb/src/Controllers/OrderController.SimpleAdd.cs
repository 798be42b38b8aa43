/*
 * Handles a posted quick-order request by turning three JSON strings (order header, detail lines
 * and factory lines) into an Order with its prepayment, detail lines, creation log and workflow
 * entries, plus one FactoryOrder per factory number. Two gates come first: a cap on stored orders
 * for unauthorized software, and a prepaid-balance check for system-balance payment types. Either
 * gate, or a prepayment larger than the amount, returns val 1 with a message before anything is
 * written. All entities are added to the shared Context and written by one SaveChanges call. After
 * that the response carries val 0 or 9, depending on whether the user holds P0102.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Utilities;
using Com._welnoza.ClientWeb.Common;
using System.Runtime.CompilerServices;

namespace Com._welnoza.ClientWeb.Controllers
{
    [Authorization]
    public partial class OrderController : BaseController
    {
        [Permission(PermissionNo = "P0102", IsJson = true)]
        [MethodImpl(MethodImplOptions.NoInlining)]
        [HttpPost]
        public JsonResult SimpleAdd(string BasicInfo, string orderDetails, string orderFactories)
        {
            JsonResult result = new JsonResult();
            System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            // Both list payloads are parsed before the try block, so a parse failure here escapes
            // the catch handlers below.
            List<OrderDetail> list = serializer.Deserialize(orderDetails, typeof(List<OrderDetail>)) as List<OrderDetail>;
            List<Models.SimpleOrderFactoryOrder> orderFactoryOrders = serializer.Deserialize(orderFactories, typeof(List<Models.SimpleOrderFactoryOrder>)) as List<Models.SimpleOrderFactoryOrder>;
            // Unauthorized software is limited by the total row count of Order. With 30 stored
            // orders the request continues; with 31 it returns val 1 before any other lookup.
            if (!GetLoginUser().SoftwareIsAuthorized && Context.Order.Count() >= 31)
            {
                result.Data = new { val = 1, msg = MSG_Software_UnAuthorized };
                return result;
            }

            try
            {
                Models.OrderItem orderItem = serializer.Deserialize(BasicInfo, typeof(Models.OrderItem)) as Models.OrderItem;
                // The code assumes a customer with this CustomerNo exists, because its Balance is
                // read on the next lines without a null check.
                Customer customer = Context.Customer.FirstOrDefault(c => c.CustomerNo == orderItem.CustomerNo);
                 // The payment type is matched by the name sent in PrePaidPaymentType. It is
                 // dereferenced below only when PrePaid is non-null, thanks to short-circuit
                 // evaluation.
                 PaymentType prepaidType = Context.PaymentType.FirstOrDefault(p => p.TypeName == orderItem.PrePaidPaymentType);
                decimal now_balance = customer.Balance;
                // Only types with IsSystemReversed == 1 draw on the stored customer balance. With
                // balance 100, a PrePaid of 150 is rejected and the message quotes 100. A PrePaid
                // of 100 passes because the comparison is strict.
                if (orderItem.PrePaid != null && prepaidType.IsSystemReversed==1 && now_balance < (orderItem.PrePaid ?? 0))
                {
                    result.Data = new { val = 1, msg = "客户预存款不够，预付款为（" + now_balance.ToString() + "）" };
                    return result;
                }

                Order order = new Order();
                order.RecordChannel = 1; //0.网上下单  1.大师兄软件  2.网站电话商机(暂无)
                order.EditModel = (int)OrderEditType.极速开单;
                order.CreatedTime = DateTime.Now;
                order.OrderTemplate = "";
                // TransactionDate must be set before numbering, because both GetNewOrderNo and the
                // factory-order numbering below derive from it.
                order.TransactionDate = orderItem.TransactionDate;
                //获取订单编号
                string orderNo = GetNewOrderNo(order.TransactionDate);
                order.OrderNo = orderNo;
                //客户编号
                order.CustomerNo = orderItem.CustomerNo;

                //创建人
                order.CreatorId = GetLoginUser().UserId;
                //客户联系人                
                order.Contact = orderItem.Contact;
                //快递方式
                order.DeliveryType = orderItem.DeliveryType;
                //是否送货 
                order.IsDelivery = true;
                //送货地址
                order.DeliveryAddress = orderItem.DeliveryAddress;
                //是否开专用发票
                order.IsInvoiced = orderItem.IsInvoiced;

                //成交金额
                order.Amount = Math.Round(orderItem.RealAmount, 2);
                //折扣 
                order.Discount = orderItem.Discount == null ? null : (decimal?)Math.Round(orderItem.Discount.Value, 2);
                //广告标价                
                order.MarketAmount = Math.Round(orderItem.MarketAmount, 2);
                //安装费                
                order.FeeInstallation = orderItem.FeeInstallation == null ? null : (decimal?)Math.Round(orderItem.FeeInstallation.Value, 2);
                //运费                
                order.FeeDelivery = orderItem.FeeDelivery == null ? null : (decimal?)Math.Round(orderItem.FeeDelivery.Value, 2);
                //设计费               
                order.FeeDesign = orderItem.FeeDesign == null ? null : (decimal?)Math.Round(orderItem.FeeDesign.Value, 2);
                //其它费
                order.FeeOther = orderItem.FeeOther == null ? null : (decimal?)Math.Round(orderItem.FeeOther.Value, 2);
                //交货日期                
                order.ExpectDeliveryDate = orderItem.ExpectDeliveryDate;
                //工作流程
                order.WorkFlowNo = orderItem.WorkFlowNo;
                //备注
                order.Memo = orderItem.Memo;

                //创建人名称
                order.Creator = GetLoginUser().UserName;

                //状态
                order.IsActive = true;
                order.TemplateNo = orderItem.TemplateNo;
                order.QueryCode = GetOrderQueryNo();
                order.Approved = true;
                order.WidthUnit = orderItem.WidthUnit;
				SetOrderTaxInfo(orderItem, order);

                // A prepayment is rounded to two places and stored as Paid. If Paid exceeds the
                // rounded Amount (for example Amount 200.00 and PrePaid 250), the method returns
                // val 1. Nothing has been saved yet, so the balance change below is not persisted.
                if (orderItem.PrePaid != null)
                {
                    order.Paid = (decimal)Math.Round(orderItem.PrePaid.Value, 2);
                    if (order.Amount < order.Paid.Value)
                    {
                        result.Data = new { val = 1, msg = BaseController.MSG_Order_Amount_Error };
                        return result;
                    }
                    
                    if(prepaidType.IsSystemReversed==1) //系统预存类型，扣减用户余额
                    {
                        // The customer entity is tracked by Context, so this deduction is written
                        // by the same SaveChanges as the order.
                        customer.Balance -= orderItem.PrePaid.Value;
                    }

                    // The prepayment is recorded as one OrderPayment carrying the same rounded
                    // amount and the client's memo and type name. It is attached through the
                    // order's collection so it is saved with the order.
                    OrderPayment orderPayment = new OrderPayment();
                    orderPayment.Amount = (decimal)Math.Round(orderItem.PrePaid.Value, 2);
                    orderPayment.Creator = GetLoginUser().UserName;
                    orderPayment.CreateTime = DateTime.Now;
                    orderPayment.Memo = orderItem.PrePaidMemo;
                    orderPayment.PaymentType = orderItem.PrePaidPaymentType;
                    order.OrderPayment.Add(orderPayment);
                }

                //判断金额是否已全额付款
                baseBll.SetOrderPaymentStatus(order);

                // All workflow steps are loaded once. The list is reused below to read IsEndPoint
                // of the start step.
                List<WorkFlowStep> listStep = Context.WorkFlowStep.ToList();
                WorkFlowStep checkValue = listStep.FirstOrDefault(f => f.WorkFlowStepNo == 20); //工作流程是否存在"下单"的步骤
                // Without step 20, the status becomes 10 in both branches. When the company
                // setting is not NoWorkFlow, the client's WorkFlowNo and WorkFlowStepNo are
                // replaced by the first active workflow (or any workflow) and that workflow's
                // begin-point step.
                if (checkValue == null)
                {
                    List<OrderStatus> orderStatusList = Context.OrderStatus.ToList();
                    if(GetCompanySetting("WorkFlowProcess")==((int)WorkFlowProcess.NoWorkFlow).ToString())
                    {
                        // The lookup returns 10 itself. First only makes a missing status-10 row
                        // throw InvalidOperationException, which the catch handlers rethrow.
                        order.OrderStatusNo = orderStatusList.First(o => o.StatusNo == 10).StatusNo; //无工序情况，默认为已下单
                    }else
                    {
                        WorkFlow defaultWf = Context.WorkFlow.FirstOrDefault(f => f.IsActive);
                        if (defaultWf == null)
                        {
                            defaultWf = Context.WorkFlow.FirstOrDefault();
                        }

                        order.WorkFlowNo = defaultWf.WorkFlowNo;
                        // orderItem is changed here so that the start-node flow entry below picks
                        // up this step number.
                        orderItem.WorkFlowStepNo = defaultWf.WorkFlowStep.FirstOrDefault(w => w.IsBeginPoint).WorkFlowStepNo;   //默认获取工序"已核对"
                        order.OrderStatusNo = orderStatusList.First(o => o.StatusNo == 10).StatusNo;
                    }
                }else
                {
                    // When step 20 exists, the order takes that step's status, and the client's
                    // WorkFlowNo and WorkFlowStepNo are kept as sent.
                    order.OrderStatusNo = checkValue.StatusNo;
                }
                
                // Materials are loaded once, so each detail line's cost lookup runs in memory
                // instead of querying per line.
                List<Material> mtList = Context.Material.ToList();
                foreach (var item in list)
                {
                    // Only lines with Id 0 are copied into the order. Lines with any other Id are
                    // skipped entirely.
                    if (item.Id == 0)
                    {
                        //添加订单详情
                        OrderDetail orderDetail = new OrderDetail()
                        {
                            OrderNo = order.OrderNo,//订单编号 非空
                            OrderName = item.OrderName,
                            Detail = item.Detail, //订单详细 非空                       
                            DetailText = item.DetailText,
                            Category = item.Category, //订单品类 非空     
                            CategoryName = item.Category,
                            ReportCategory = item.ReportCategory, //报表品类 非空                         
                            Number = item.Number, //订单数量 非空
                            StockNumber = item.StockNumber, //领取数量 非空
                            Price = item.Price, //报价 非空
                            Amount = item.Amount, //总价 非空                          
                            Memo = item.Memo,  //备注
                            MaterialId = item.MaterialId,//材料Id
                            CreateTime = DateTime.Now,
                            PriceUnitId = item.PriceUnitId,//1:元/㎡,2:元/米,3:元/张
                            Technic = item.Technic,
                            TechnicText = item.TechnicText,
                        };

                        if (orderDetail.MaterialId.HasValue)
                        {
                            // The stored cost is the material's CostPrice plus the technic price
                            // for that material. For example, 12.5 plus 3 gives 15.5. A MaterialId
                            // missing from mtList would throw here.
                            orderDetail.MaterialCostPrice = mtList.FirstOrDefault(c => c.Id == item.MaterialId.Value).CostPrice + GetTechnicPriceFromTechnicObject(orderDetail.MaterialId, orderDetail.Technic); //记录材料成本,包含工艺成本
                        }
                      
                        // Details go through the order's navigation collection, so they are
                        // inserted with the order.
                        order.OrderDetail.Add(orderDetail);
                    }
                }

                // Non-empty detail names are joined with commas. For example, "Banner", "" and
                // "Poster" give "Banner,Poster".
                order.OrderName = string.Join(",", order.OrderDetail.Where(w => w.OrderName.Length > 0).Select(s => s.OrderName).ToList());

                //添加创建日志
                OrderLog orderLog = new OrderLog();
                orderLog.OrderNo = order.OrderNo;
                orderLog.LogDate = DateTime.Now;
                orderLog.IsPublic = true;
                orderLog.Operation = "创建订单";            //操作
                orderLog.UserName = GetLoginUser().UserName;
                // The log is added to Context directly and is linked to the order only by OrderNo.
                Context.OrderLog.Add(orderLog);

                //订单必存在下单的操作
                OrderFlow of = new OrderFlow();
                // Every order gets a finished "place order" entry that starts and ends at creation
                // time when step 20 exists; without step 20 the entry is left out.
                of.OrderNo = order.OrderNo;
                // WorkFlowNo must be non-null at this point, whether it came from the client or
                // from the default-workflow branch. Otherwise Value throws.
                of.WorkFlowNo = order.WorkFlowNo.Value;
                of.WorkFlowStepNo = checkValue != null ? checkValue.WorkFlowStepNo : 0; //下单的步骤编号为：20
                of.BeginDate = order.CreatedTime;
                of.EndDate = of.BeginDate;
                of.UserId = GetLoginUser().UserId;
                of.UserName = GetLoginUser().UserName;
                of.IsFinished = true;
                if (checkValue != null)
                {
                    order.OrderFlow.Add(of);
                }


                // A second flow entry opens the workflow at its start node, using the step number
                // sent by the client or chosen above.
                of = new OrderFlow();
                //创建订单工作流程
                //添加工作流程节点
                of.OrderNo = order.OrderNo;
                of.WorkFlowNo = order.WorkFlowNo.Value;
                of.WorkFlowStepNo = orderItem.WorkFlowStepNo.Value;  //开始节点
                of.BeginDate = order.CreatedTime;
                // A user is assigned only when WorkFlowUserId is greater than 0. Null or
                // non-positive values leave UserId and UserName unset. An id with no matching user
                // makes First throw.
                if (orderItem.WorkFlowUserId != null)
                {
                    if (orderItem.WorkFlowUserId > 0)
                    {
                        //分配到指定用户
                        of.UserId = orderItem.WorkFlowUserId;
                        of.UserName = Context.User.Where(c => c.UserId == orderItem.WorkFlowUserId).First().UserName;
                    }
                }
                // When the start step is also an end point, the entry is closed at once and given
                // to the current user, replacing any assigned user. The order also gets a
                // CompletionDate.
                of.IsFinished = listStep.Where(w => w.WorkFlowStepNo == orderItem.WorkFlowStepNo.Value).First().IsEndPoint; //是否该工作流程唯一节点
                if (of.IsFinished)
                {
                    of.EndDate = of.BeginDate;
                    of.UserId = GetLoginUser().UserId;
                    of.UserName = GetLoginUser().UserName;
                    order.CompletionDate = DateTime.Now;
                }
                order.OrderFlow.Add(of);

                // Holds the last factory-order number issued in this request. Only the first group
                // calls GetNewFactoryOrderNo, and later groups increment from it.
                string foBeginNo = string.Empty;

                //子订单的插入
                //按加工工厂分组创建子订单
                var factoryGrp = from d in orderFactoryOrders
                                 group d by d.FactoryNo;
                // One FactoryOrder is built per distinct FactoryNo. An empty factory list creates
                // none.
                foreach (var fGrp in factoryGrp)
                {
                    List<Models.SimpleOrderFactoryOrder> factoryOs = fGrp.ToList();

                    string factoryOrderNo = "";
                    if (string.IsNullOrEmpty(foBeginNo))
                    {
                        foBeginNo = GetNewFactoryOrderNo(order.TransactionDate);
                        factoryOrderNo = foBeginNo;
                    }else
                    {
                        string checkString = FactoryOrderNoBiginPrefix + order.TransactionDate.ToString("yyyyMMdd");

                        // The suffix after the prefix and eight-digit date is parsed as an
                        // integer, incremented and left-padded to three digits, so 007 becomes 008
                        // and 999 becomes 1000.
                        foBeginNo = checkString + (int.Parse(foBeginNo.Substring(checkString.Length)) + 1).ToString().PadLeft(3, '0');
                        factoryOrderNo = foBeginNo;
                    }                    
                    

                    // Totals are sums over the group's lines. Discount and Paid start at 0, and
                    // the payment status is the unpaid value.
                    FactoryOrder fo = new FactoryOrder()
                    {
                        FactoryOrderNo = factoryOrderNo,
                        OrderName = string.Join("<br/>", factoryOs.Select(f => f.OrderName).ToList()),
                        PaymentStatus = ((int)OrderPaymentStatus.未支付).ToString(),
                        FactoryNo = fGrp.Key,
                        MarketAmount = factoryOs.Sum(s => s.MarketAmount),
                        Amount = factoryOs.Sum(s => s.Amount),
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
                        TemplateType = (int)FactoryTemplateType.客户订单模板,
                        WidthUnit = order.WidthUnit
                    };

                    foreach (Models.SimpleOrderFactoryOrder o in factoryOs)
                    {
                        // Each factory line becomes a detail linked only by the FactoryOrderNo
                        // string and added straight to Context.
                        FactoryOrderDetail fd = new FactoryOrderDetail()
                        {
                            OrderName = o.OrderName,
                            FactoryOrderNo = fo.FactoryOrderNo,
                            Detail = o.Detail,
                            DetailText = o.DetailText,
                            MaterialId = o.MaterialId,
                            Category = o.Category,
                            ReportCategory = o.ReportCategory,
                            Number = o.Number,
                            Price = o.Price,
                            Amount = o.Amount,
                            CreateTime = order.CreatedTime,
                            PriceUnitId = o.PriceUnitId,
                            Memo = o.Memo,
                            Technic = o.Technic,
                            TechnicText = o.TechnicText
                        };

                        Context.FactoryOrderDetail.Add(fd);
                    }

                    //添加创建日志
                    FactoryOrderLog foLog = new FactoryOrderLog()
                    {
                        FactoryOrderNo = fo.FactoryOrderNo,
                        UserName = GetLoginUser().UserName,
                        Operation = "创建订单",
                        LogDate = order.CreatedTime
                    };

                    // This link row is the only record tying the factory order to the customer
                    // order.
                    OrderFactoryOrder orderFactoryOrder = new OrderFactoryOrder()
                    {
                        OrderNo = order.OrderNo,
                        FactoryOrderNo = fo.FactoryOrderNo
                    };

                    Context.FactoryOrder.Add(fo);
                    Context.FactoryOrderLog.Add(foLog);
                    Context.OrderFactoryOrder.Add(orderFactoryOrder);
                }
                // The order, its attached payment, details and flows, the customer balance change
                // and every factory row are written together by the next call.
                Context.Order.Add(order);
                Context.SaveChanges();

                // Both values mean the order was saved. The caller uses 9 to tell the user that
                // the order still needs review.
                if (GetLoginUser().PermissionList.Contains("P0102")) //订单已审核情况不用发送推送消息，统一放到下单审核的审核操作中
                {
                    result.Data = new { val = 0 };
                }else
                {
                    result.Data = new { val = 9 }; //需要审核的单
                }
            }
            catch (System.Data.Entity.Validation.DbEntityValidationException sqlE)
            {
                // Both handlers rethrow, so failures propagate to the caller instead of becoming a
                // JSON response.
                throw sqlE;
            }
            catch (Exception e)
            {
                throw e;
            }
            // Reached only when saving succeeded and result.Data holds 0 or 9.
            return result;
        }       
    }
}
