/*
 * Updates an existing order from JSON posted by the client, and looks up pricing data for the
 * order form. SimpleUpdate deserializes the header and the detail rows, checks the licence cap,
 * the order's existence and the paid amount, and logs the amount change. It then copies the header
 * fields with two-decimal rounding and makes the stored detail rows match the posted list by
 * adding, updating and removing rows. If the order has no workflow yet, it starts one; the log,
 * header, details and flow records are all committed by a single SaveChanges. GetCustomerPrice
 * returns a material's customer-specific sale price, price unit id and technic options, and a
 * private helper reads a price unit id from a detail JSON string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Utilities;
using System.Data.Entity;
using MvcPager;
using System.Linq.Expressions;
using Com._welnoza.ClientWeb.Models;
using NPOI.HSSF.UserModel;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class OrderController : BaseController
    {
        //修改订单
        [HttpPost]
        [Com._welnoza.ClientWeb.Utilities.Permission(PermissionNo = "P0103", IsJson = true)]
        public JsonResult SimpleUpdate(string BasicInfo, string orderDetails, string orderFactories)
        {
            JsonResult result = new JsonResult();

            JavaScriptSerializer json = new JavaScriptSerializer();
            // Both payloads are cast with 'as', and order.OrderNo is read on the next line without
            // a null check, so BasicInfo must deserialize to an OrderItem.
            Models.OrderItem order = json.Deserialize(BasicInfo, typeof(Models.OrderItem)) as Models.OrderItem;
            List<OrderDetail> orderDetailList = json.Deserialize(orderDetails, typeof(List<OrderDetail>)) as List<OrderDetail>;

            // The lookup may return null; that case is answered only after the licence check
            // below.
            Order model = Context.Order.Where(a => a.OrderNo == order.OrderNo).FirstOrDefault();

            //未授权，限制订单数量
            if (GetLoginUser().SoftwareIsAuthorized == false && Context.Order.Count() >= 28)
            {
                // The cap counts every order in the table, not only this user's, so once 28 orders
                // exist an unauthorized install cannot even edit an existing order.
                result.Data = new { status = 1, message = BaseController.MSG_Software_UnAuthorized };
                return result;
            }

            if (model == null)
            {
                // Error replies use status 1 with a message, while the success path further down
                // returns a ResultMsg instead.
                result.Data = new { status = 1, message = BaseController.MSG_NoEntityFound };
                return result;
            }
            else
            {
                //不允许修改小于已付金额
                if (order.RealAmount < (model.Paid ?? 0))
                {
                    // Example: Paid 300 and RealAmount 250 is refused; a null Paid counts as 0, so
                    // any non-negative amount passes.
                    result.Data = new { status = 1, message = BaseController.MSG_Order_Amount_Error };
                    return result;
                }

                OrderLog orderLog = LogOrder(order.OrderNo, model.Amount, order.RealAmount);
                if (orderLog != null)
                {
                    orderLog.IsPublic = false;
                    Context.OrderLog.Add(orderLog);
                }

                model.CustomerNo = order.CustomerNo;
                model.Contact = order.Contact;
                // Math.Round uses banker's rounding by default: 12.345 becomes 12.34 and 12.355
                // becomes 12.36. Nullable fees stay null rather than becoming 0.
                model.Amount = Math.Round(order.RealAmount, 2);
                model.Discount = order.Discount.HasValue ? Math.Round(order.Discount.Value, 2) : order.Discount;
                model.MarketAmount = Math.Round(order.MarketAmount, 2);
                model.FeeInstallation = order.FeeInstallation.HasValue ? Math.Round(order.FeeInstallation.Value, 2) : order.FeeInstallation;
                model.FeeDelivery = order.FeeDelivery.HasValue ? Math.Round(order.FeeDelivery.Value, 2) : order.FeeDelivery;
                model.FeeDesign = order.FeeDesign.HasValue ? Math.Round(order.FeeDesign.Value, 2) : order.FeeDesign;
                model.FeeOther = order.FeeOther.HasValue ? Math.Round(order.FeeOther.Value, 2) : order.FeeOther;
                model.TransactionDate = order.TransactionDate;
                model.Memo = order.Memo;
                model.DeliveryType = order.DeliveryType;
                model.DeliveryAddress = order.DeliveryAddress;
                model.ExpectDeliveryDate = order.ExpectDeliveryDate;
                // SetOrderPaymentStatus runs after Amount has been replaced, so it sees the new
                // amount rather than the stored one.
                baseBll.SetOrderPaymentStatus(model);
                model.ExpectDeliveryDate = order.ExpectDeliveryDate;
                model.IsInvoiced = order.IsInvoiced;
                SetOrderTaxInfo(order, model);


                #region 增加或更新OrderDetail
                // All materials are loaded once so that cost lookups inside the loop run in memory
                // instead of querying once per row.
                List<Material> MaterialList = Context.Material.ToList();
                foreach (var item in orderDetailList)
                {
                    // An Id of 0 marks a row created on the client; any other Id must name a row
                    // already attached to this order.
                    if (item.Id == 0)
                    {
                        // CategoryName is filled from Category, not from a separate name field.
                        OrderDetail orderDetail = new OrderDetail()
                        {
                            OrderNo = order.OrderNo,
                            Detail = item.Detail,
                            OrderName = item.OrderName,
                            DetailText = item.DetailText,
                            Category = item.Category,
                            CategoryName = item.Category,
                            ReportCategory = item.ReportCategory,
                            Number = item.Number,
                            StockNumber = item.StockNumber,
                            Price = item.Price,
                            Amount = item.Amount,
                            Memo = item.Memo,
                            MaterialId = item.MaterialId,
                            CreateTime = DateTime.Now,
                            PriceUnitId = item.PriceUnitId,
                            Technic = item.Technic,                            
                            TechnicText = item.TechnicText
                        };

                        if (orderDetail.MaterialId != null)
                        {                            
                            // Cost is the material's CostPrice plus the technic surcharge;
                            // MaterialId must exist in MaterialList, or FirstOrDefault yields null
                            // and the dereference throws.
                            orderDetail.MaterialCostPrice = MaterialList.FirstOrDefault(m => m.Id == orderDetail.MaterialId).CostPrice + GetTechnicPriceFromTechnicObject(orderDetail.MaterialId, orderDetail.Technic);
                        }

                        // Adding the row to the navigation collection is enough for Entity
                        // Framework to insert it on save.
                        model.OrderDetail.Add(orderDetail);
                    }
                    else
                    {
                        // Posted Ids that do not belong to this order find nothing and are ignored
                        // without an error.
                        OrderDetail d = model.OrderDetail.FirstOrDefault(c => c.Id == item.Id);
                        if (d != null)
                        {
                            if (item.MaterialId != null)
                            {
                                // Cost is recomputed only when the material or technic changes, so
                                // an unchanged row keeps the cost recorded earlier even if the
                                // material's CostPrice has changed since.
                                if (d.MaterialId != item.MaterialId || d.Technic != item.Technic)
                                {
                                    d.MaterialCostPrice = MaterialList.FirstOrDefault(m => m.Id == item.MaterialId).CostPrice + GetTechnicPriceFromTechnicObject(item.MaterialId, item.Technic);
                                }                                    
                            }

                            if (item.MaterialId == null)
                            {
                                // A row without a material carries no material cost.
                                d.MaterialCostPrice = 0;
                            }

                            d.OrderName = item.OrderName;
                            d.Detail = item.Detail;
                            d.DetailText = item.DetailText;
                            d.Category = item.Category;
                            d.CategoryName = item.Category;
                            d.ReportCategory = item.ReportCategory;
                            d.MaterialId = item.MaterialId;
                            d.Number = item.Number;
                            d.StockNumber = item.StockNumber;
                            d.Price = item.Price;
                            d.Amount = item.Amount;
                            d.Memo = item.Memo;
                            d.PriceUnitId = item.PriceUnitId;
                            d.Technic = item.Technic;
                            d.TechnicText = item.TechnicText;
                        }
                    }
                }
                #endregion

                // Deletions are collected first because removing entities while enumerating
                // model.OrderDetail would change the collection during the loop. Rows added above
                // have Id 0 and are skipped by the Id check.
                List<OrderDetail> willDeleteOrderDetailList = new List<OrderDetail>();
                foreach (var item in model.OrderDetail)
                {
                    if (item.Id > 0)
                    {
                        if (orderDetailList.FirstOrDefault(c => c.Id == item.Id) == null)
                            willDeleteOrderDetailList.Add(item);
                    }
                }
                // OrderName is then rebuilt by joining the non-empty detail names with commas, for
                // example "Desk,Chair".
                foreach (var item in willDeleteOrderDetailList)
                {
                    Context.OrderDetail.Remove(item);
                }

                //订单明细全部保存的时候补上
                model.OrderName = string.Join(",", model.OrderDetail.Where(m => !string.IsNullOrEmpty(m.OrderName)).Select(m => m.OrderName).ToList());

                #region 订单工作流


                // A workflow is created only the first time; for an order that already has
                // WorkFlowNo, the posted workflow fields are ignored. When one is created,
                // order.WorkFlowNo and WorkFlowStepNo must have values, because .Value is read.
                if (model.WorkFlowNo == null)
                {
                    model.WorkFlowNo = order.WorkFlowNo;

                    OrderFlow orderFlow = new OrderFlow();
                    orderFlow.OrderNo = order.OrderNo;
                    orderFlow.WorkFlowNo = order.WorkFlowNo.Value;

                    // The first record is the workflow's begin step, marked finished at once with
                    // equal begin and end times and credited to the current user.
                    orderFlow.WorkFlowStepNo = Context.WorkFlowStep.First(m => m.IsBeginPoint == true && m.WorkFlowNo == order.WorkFlowNo).WorkFlowStepNo;
                    orderFlow.BeginDate = DateTime.Now;
                    orderFlow.EndDate = orderFlow.BeginDate;
                    orderFlow.UserId = GetLoginUser().UserId;
                    orderFlow.UserName = GetLoginUser().UserName;
                    orderFlow.IsFinished = true;
                    model.OrderFlow.Add(orderFlow);

                    // The second record is the step chosen on the client, which may be later than
                    // the begin step.
                    orderFlow = new OrderFlow();
                    orderFlow.OrderNo = order.OrderNo;
                    orderFlow.WorkFlowNo = order.WorkFlowNo.Value;

                    orderFlow.WorkFlowStepNo = order.WorkFlowStepNo.Value;
                    orderFlow.BeginDate = DateTime.Now;
                    //凡是指定人员的工作流都按照指定的人员更新

                    if (order.WorkFlowUserId != null && order.WorkFlowUserId.Value > 0)
                    {
                        // The assigned user's name is read with First, so the posted
                        // WorkFlowUserId must exist in the User table.
                        orderFlow.UserId = order.WorkFlowUserId;
                        orderFlow.UserName = Context.User.First(m => m.UserId == order.WorkFlowUserId).UserName;
                    }

                    // If the chosen step is an end point, the flow closes immediately: the current
                    // user replaces any assigned user, and the order gets a CompletionDate.
                    orderFlow.IsFinished = Context.WorkFlowStep.First(m => m.WorkFlowStepNo == orderFlow.WorkFlowStepNo).IsEndPoint;
                    if (orderFlow.IsFinished)
                    {
                        orderFlow.EndDate = DateTime.Now;
                        orderFlow.UserId = this.GetLoginUser().UserId;
                        orderFlow.UserName = this.GetLoginUser().UserName;
                        model.CompletionDate = DateTime.Now;
                    }

                    model.OrderFlow.Add(orderFlow);
                }

                #endregion

                try
                {
                    // One SaveChanges commits the log, the header, the added, changed and removed
                    // details, and the flow records together.
                    Context.SaveChanges();
                    //无消息广播权限
                    if (GetLoginUser().PermissionList.Contains("P0101"))
                        result.Data = new Models.ResultMsg<int>(0);
                    else
                        result.Data = new Models.ResultMsg<int>(9);
                }
                catch (Exception ex)
                {
                    throw ex;

                }
            }

            return result;
        }
        
        /// <summary>
        /// 获取客户专用价格
        /// </summary>
        /// <param name="CustomerNo"></param>
        /// <param name="MaterialId"></param>
        /// <returns></returns>
        [Com._welnoza.ClientWeb.Utilities.Permission(PermissionNo = "P0000")]
        public JsonResult GetCustomerPrice(int? CustomerNo, int MaterialId)
        {
            JsonResult result = new JsonResult();
            // AllowGet is needed so that the JSON can be returned to a GET request.
            result.JsonRequestBehavior = JsonRequestBehavior.AllowGet;

            // MaterialId must exist, because material is dereferenced right after without a null
            // check.
            Material material = Context.Material.FirstOrDefault(m => m.Id == MaterialId);           

            // Each technic is returned with its id, name, sale price and cost price, so the client
            // can add the surcharge itself.
            List<Models.technic> technicList = material.MaterialTechnic.Select(m => new Models.technic(m.Id, m.Technic.Name, m.SailPrice, m.CostPrice)).ToList();

            // The price is the customer's SailPrice only when a CustomerMaterial row exists and
            // its price is set; in every other case the price is 0, for example when there is no
            // customer, no row, or a null price.
            if (CustomerNo.HasValue)
            {
                CustomerMaterial customerMaterial = Context.CustomerMaterial.FirstOrDefault(m => m.CustomerNo == CustomerNo && m.MaterialId == MaterialId);
                if (customerMaterial != null)
                {
                    if (customerMaterial.SailPrice.HasValue)
                    {
                        result.Data = new Models.ResultMsg<int, decimal, int, List<Models.technic>>(0, customerMaterial.SailPrice.Value, material.PriceUnit.Id, technicList);
                        return result;
                    }
                }

                result.Data = new Models.ResultMsg<int, decimal, int, List<Models.technic>>(0, 0, material.PriceUnit.Id, technicList);
            }
            else
            {
                result.Data = new Models.ResultMsg<int, decimal, int, List<Models.technic>>(0, 0, material.PriceUnit.Id, technicList);
            }
            return result;
        }

        /// <summary>
        /// Returns the PriceUnitId from a SimpleOrderDetailMode JSON string, and null for a null or
        /// empty string, an object that deserializes to null, or a missing PriceUnitId.
        /// </summary>
        private int? GetPriceUnitIdFromOrderDetailsJsonString(JavaScriptSerializer json, string str)
        {
            int? result = null;

            if (!string.IsNullOrEmpty(str))
            {
                Models.SimpleOrderDetailMode obj = json.Deserialize(str, typeof(Models.SimpleOrderDetailMode)) as Models.SimpleOrderDetailMode;
                if (obj != null)
                {
                    if (obj.PriceUnitId.HasValue)
                    {
                        result = obj.PriceUnitId;
                    }
                }
            }

            return result;
        }
    }
}
