/*
 * Handles three order actions: updating an order, reading an order summary, and adding a memo to
 * an order. Update deserializes the posted order and detail list and checks them against the
 * stored order. It then copies the header fields, merges the details by Id, records the workflow
 * on first assignment, and saves once at the end. GetOrderDetail and AddOrderMemo each look the
 * order up by OrderNo and answer with an IntResult code, where 0 means success and 1 comes with a
 * message.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Web;
using System.Web.Mvc;
using System.Linq;
using System.Security.Cryptography;
using System.Web.Security;
using System.Data;
using Com._welnoza.ClientWeb.Utilities;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Common;
using System.Web.Script.Serialization;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class OrderController : BaseController
    {
        /// <summary>
        /// Applies a full order edit and returns IntResult 0 or 9 on success, or 1 with a message
        /// when a check fails. Nothing reaches the database until the single SaveChanges call, so
        /// any early return leaves the order untouched.
        /// </summary>
        [HttpPost, Permission(PermissionNo = "P0103", IsJson = true)]
        public JsonResult Update(string BasicInfo, string orderDetails)
        {
            JsonResult jsonResult = new JsonResult();
            JavaScriptSerializer jss = new JavaScriptSerializer();
            // BasicInfo carries the order header and orderDetails carries a JSON array of detail
            // rows; both are read with JavaScriptSerializer.
            OrderItem order = jss.Deserialize(BasicInfo, typeof(OrderItem)) as OrderItem;
            List<OrderDetail> odList = jss.Deserialize(orderDetails, typeof(List<OrderDetail>)) as List<OrderDetail>;
            Order entity = Context.Order.Where(g => g.OrderNo == order.OrderNo).FirstOrDefault();
            // When the login user's SoftwareIsAuthorized is false and the Order table already
            // holds 29 or more rows, the edit is refused.
            if (!GetLoginUser().SoftwareIsAuthorized&&Context.Order.Count()>=29)
            {
                jsonResult.Data = new { IntResult = 1, StringResult = MSG_Software_UnAuthorized };
                return jsonResult;
            }
            if (entity == null)
            {
                jsonResult.Data = new { IntResult = 1, StringResult = MSG_NoEntityFound };
                return jsonResult;
            }
            // An order cannot be lowered below what has already been paid. For example, with Paid
            // 500 and RealAmount 450, the request returns the amount error.
            if (order.RealAmount < entity.Paid)
            {
                jsonResult.Data = new { IntResult = 1, StringResult = MSG_Order_Amount_Error };
                return jsonResult;
            }
            // The log call runs before entity.Amount is overwritten, because it needs the old
            // amount next to the new one. A null result means nothing is logged.
            OrderLog orderLog = LogOrder(order.OrderNo, entity.Amount, order.RealAmount);
            if (orderLog != null)
            {
                orderLog.IsPublic = false;//手动修改订单金额不需要公开
                Context.OrderLog.Add(orderLog);
            }
            entity.CustomerNo = order.CustomerNo;
            entity.Contact = order.Contact;
            // Money fields are rounded to two decimals; nullable fees and discount stay null when
            // no value was sent.
            entity.Amount = Math.Round(order.RealAmount, 2);
            entity.Discount = order.Discount.HasValue ? Math.Round(order.Discount.Value, 2) : order.Discount;
            entity.MarketAmount = Math.Round(order.MarketAmount, 2);
            entity.FeeInstallation = order.FeeInstallation.HasValue ? Math.Round(order.FeeInstallation.Value, 2) : order.FeeInstallation;
            entity.FeeDelivery = order.FeeDelivery.HasValue ? Math.Round(order.FeeDelivery.Value, 2) : order.FeeDelivery;
            entity.FeeDesign = order.FeeDesign.HasValue ? Math.Round(order.FeeDesign.Value, 2) : order.FeeDesign;
            entity.FeeOther = order.FeeOther.HasValue ? Math.Round(order.FeeOther.Value, 2) : order.FeeOther;
            entity.TransactionDate = order.TransactionDate;
            entity.Memo = order.Memo;
            entity.DeliveryType = order.DeliveryType;
            entity.DeliveryAddress = order.DeliveryAddress;
            entity.ExpectDeliveryDate = order.ExpectDeliveryDate;
            // Runs after Amount, Discount and the fees are assigned, so the payment status is
            // worked out from the new values.
            baseBll.SetOrderPaymentStatus(entity);//设置收款状态
            entity.ExpectDeliveryDate = order.ExpectDeliveryDate;
            entity.IsInvoiced = order.IsInvoiced;

            SetOrderTaxInfo(order, entity);
            // All materials are loaded once so each detail's cost lookup below is done in memory
            // instead of by a database query.
            List<Material> mList = Context.Material.ToList();
            //更新订单明细
            foreach (var item in odList)
            {
                // 增加新的订单明细
                if (item.Id == 0)
                {
                    // A detail with Id 0 is new. It is built from the posted row, stamped with the
                    // current time and attached to the order, and continue skips the update path.
                    OrderDetail od = new OrderDetail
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
                        TechnicText = item.TechnicText,
                    };
                    if (od.MaterialId.HasValue)
                    {
                        // Cost price is the material's CostPrice plus the technic price for that
                        // material. For example, a material costing 10 with a technic worth 3
                        // gives 13.
                        od.MaterialCostPrice = mList.Where(m => m.Id == od.MaterialId.Value).FirstOrDefault().CostPrice + GetTechnicPriceFromTechnicObject(od.MaterialId, od.Technic);
                    }
                    entity.OrderDetail.Add(od);
                    continue;
                }
                //修改已存在的订单明细
                OrderDetail odltd = entity.OrderDetail.Where(ord => ord.Id == item.Id).FirstOrDefault();
                if (odltd != null)
                {
                    // 只有明细变了才需要更新成本价
                    if (item.MaterialId!=null && (odltd.MaterialId != item.MaterialId ||
                            odltd.Technic != item.Technic))
                    {

                        odltd.MaterialCostPrice = mList.Where(m => m.Id == item.MaterialId.Value).FirstOrDefault().CostPrice + GetTechnicPriceFromTechnicObject(item.MaterialId, item.Technic);
                    }

                    odltd.PriceUnitId = item.PriceUnitId;
                    // A row without a material has its cost price reset to 0.
                    if (!item.MaterialId.HasValue)
                    {
                        // 清空成本价
                        odltd.MaterialCostPrice = 0;
                    }
                    odltd.OrderName = item.OrderName;
                    odltd.Detail = item.Detail;
                    odltd.DetailText = item.DetailText;
                    odltd.Category = item.Category;
                    odltd.CategoryName = item.Category;
                    odltd.ReportCategory = item.ReportCategory;
                    odltd.Number = item.Number;
                    odltd.Price = item.Price;
                    odltd.Amount = item.Amount;
                    odltd.StockNumber = item.StockNumber;
                    odltd.Memo = item.Memo;
                    odltd.MaterialId = item.MaterialId;
                    odltd.Technic = item.Technic;
                    odltd.TechnicText = item.TechnicText;
                }
            }
            //删除原订单中不存在的订单明细
            List<OrderDetail> deleteList = new List<OrderDetail>();
            // Only stored rows with Id greater than 0 are checked, so rows added above with Id 0
            // are never scheduled for removal. Candidates are collected first so that removal does
            // not change the collection while it is being enumerated.
            foreach (var item in entity.OrderDetail)
            {
                if (item.Id > 0)
                {
                    if (odList.FirstOrDefault(od => od.Id == item.Id) == null)
                    {
                        deleteList.Add(item);
                    }
                }
            }
            foreach (var item in deleteList)
            {
                Context.OrderDetail.Remove(item);
            }
            // The order name becomes the comma-joined names of the remaining details, leaving out
            // those whose Amount renders as blank text.
            entity.OrderName = String.Join(",", entity.OrderDetail.Where(od => String.IsNullOrWhiteSpace(od.Amount.ToString()) == false).Select(od => od.OrderName).ToList());
            //增加流程信息
            if (!entity.WorkFlowNo.HasValue)
            {
                entity.WorkFlowNo = order.WorkFlowNo;
                // The first flow row is the workflow's begin step, opened and closed at once by
                // the login user.
                OrderFlow of = new OrderFlow();
                of.OrderNo = order.OrderNo;
                of.WorkFlowNo = order.WorkFlowNo.Value;
                of.WorkFlowStepNo = Context.WorkFlowStep.First(wfs => wfs.IsBeginPoint == true && wfs.WorkFlowNo == order.WorkFlowNo).WorkFlowStepNo;
                of.BeginDate = DateTime.Now;
                of.EndDate = of.BeginDate;
                of.UserId = GetLoginUser().UserId;
                of.UserName = GetLoginUser().UserName;
                of.IsFinished = true;
                entity.OrderFlow.Add(of);

                // The second flow row is the chosen step. When a positive WorkFlowUserId is
                // posted, it is assigned to that user.
                of = new OrderFlow();
                of.OrderNo = order.OrderNo;
                of.WorkFlowNo = order.WorkFlowNo.Value;
                of.WorkFlowStepNo = order.WorkFlowStepNo.Value;
                of.BeginDate = DateTime.Now;
                if (order.WorkFlowUserId.HasValue && order.WorkFlowUserId.Value > 0)
                {
                    of.UserId = order.WorkFlowUserId;
                    of.UserName = Context.User.First(u => u.UserId == order.WorkFlowUserId).UserName;
                }

                of.IsFinished = Context.WorkFlowStep.First(ws => ws.WorkFlowStepNo == of.WorkFlowStepNo).IsEndPoint;
                // If the chosen step is an end point, the row is closed immediately under the
                // login user and the order gets its CompletionDate.
                if (of.IsFinished)
                {
                    of.EndDate = DateTime.Now;
                    of.UserId = GetLoginUser().UserId;
                    of.UserName = GetLoginUser().UserName;
                    entity.CompletionDate = DateTime.Now;
                }
                entity.OrderFlow.Add(of);
            }
            try
            {
                Context.SaveChanges();
                // Success returns 0 when the user's PermissionList contains that permission
                // string, otherwise 9.
                if (GetLoginUser().PermissionList.Contains("报表查看"))
                    jsonResult.Data = new { IntResult = 0 };
                else
                    jsonResult.Data = new { IntResult = 9 };
            }
            catch (Exception e)
            {
                throw e;
            }
            return jsonResult;
        }
        #region 订单相关
        /// <summary>
        /// Returns a summary of the order with the given OrderNo as a list. A number that matches
        /// nothing still gives IntResult 0 with an empty list.
        /// </summary>
        [Permission(PermissionNo = "P0000")]
        public JsonResult GetOrderDetail(string OrderNo)
        {
            JsonResult jsonResult = new JsonResult();
            // MVC refuses to send a JsonResult to a GET request unless AllowGet is set.
            jsonResult.JsonRequestBehavior = JsonRequestBehavior.AllowGet;
            if (string.IsNullOrEmpty(OrderNo))
            {
                jsonResult.Data = new { IntResult = 1, StringResult = MSG_NoEntityFound };
            }
            else
            {
                // The query projects straight into JsonOrder, so only the listed columns are read,
                // with OrderName exposed as Content.
                List<JsonOrder> result = Context.Order.Where(g => g.OrderNo == OrderNo).Select(o => new JsonOrder()
                {
                    OrderNo = o.OrderNo,
                    Content = o.OrderName,
                    Amount = o.Amount,
                    Discount = o.Discount,
                    MarketAmount=o.MarketAmount,
                    WorkFlowNo=o.WorkFlowNo,
                    ExpectDeliveryDate = o.ExpectDeliveryDate,
                    Memo=o.Memo
                }).ToList();
                JavaScriptSerializer jss = new JavaScriptSerializer();
                foreach (JsonOrder orderTemp in result)
                {
                    // DetailString is never filled by the projection above; JsonOrder starts it
                    // empty, so Detail comes back null.
                    orderTemp.Detail = jss.Deserialize<object>(orderTemp.DetailString);
                    orderTemp.DetailString = orderTemp.DetailString;
                }
                jsonResult.Data = new { IntResult = 0, ObjResult = result };
            }
            return jsonResult;
        }
        /// <summary>
        /// Adds a memo for an existing order and returns the stored text, its creator and its time.
        /// Because AllowGet is not set here, the JSON is only returned to non-GET requests.
        /// </summary>
        [Permission(PermissionNo = "P0000")]
        public JsonResult AddOrderMemo(string OrderNo, string Memo)
        {
            JsonResult jsonResult = new JsonResult();
            Order entity = Context.Order.Where(g => g.OrderNo == OrderNo).FirstOrDefault();
            if (entity == null)
            {
                jsonResult.Data = new { IntResult = 1, StringResult = MSG_NoEntityFound };
                return jsonResult;
            }
            var newOrderMemo = new OrderMemo();
            newOrderMemo.OrderNo = OrderNo;
            // The memo is trimmed before it is stored, and the creator is the login user's name.
            newOrderMemo.Memo = Memo.Trim();
            newOrderMemo.Createtime = DateTime.Now;
            newOrderMemo.Creator = GetLoginUser().UserName;
            try
            {
                Context.OrderMemo.Add(newOrderMemo);
                Context.SaveChanges();
                jsonResult.Data = new
                {
                    IntResult = 0,
                    ObjResult = new SimpleItemList
                    {
                        Addition1 = newOrderMemo.Memo,
                        Addition2 = newOrderMemo.Creator,
                        Addition3 = newOrderMemo.Createtime.ToString("yyyy-MM-dd HH:mm:ss")
                    }
                };
            }
            catch (Exception e)
            {
                throw e;
            }
            return jsonResult;
        }
        #endregion
    }
}
