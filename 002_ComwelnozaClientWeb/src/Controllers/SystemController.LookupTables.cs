/*
 * Provides admin maintenance for three lookup tables (payment types, order statuses and price
 * units) as MVC actions on the SystemController partial class. Each table's actions share one
 * Permission code. List actions render a view of sorted rows. Get actions return a single row as
 * JSON over GET. Add, Update and Delete actions accept POSTs, change the shared Context and call
 * SaveChanges right away. Every JSON reply is an anonymous object whose Status is 0 on success, or
 * 1 with a Message when the row is missing or a name is already taken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Web.Mvc;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Utilities;
using Com._welnoza.ClientWeb.Models;
using System.Runtime.CompilerServices;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class SystemController : BaseController
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Permission(PermissionNo = "P0706", IsJson = true)]
        [HttpPost]
        public JsonResult DeletePaymentType(int PaymentTypeNo)
        {
            JsonResult jsonResult = new JsonResult();
            // FirstOrDefault returns null for an unknown number, so a stale or repeated delete
            // reports Status 1 instead of throwing.
            var paymentType = Context.PaymentType.FirstOrDefault(t => t.PaymentTypeNo == PaymentTypeNo);
            if (paymentType == null) jsonResult.Data = new { Status = 1, Message = MSG_NoEntityFound };
            else
            {
                // Remove only marks the row as deleted; nothing reaches the database until
                // SaveChanges on the next line.
                Context.PaymentType.Remove(paymentType);
                Context.SaveChanges();
                jsonResult.Data = new { Status = 0 };
            }
            return jsonResult;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Permission(PermissionNo = "P0706", IsJson = true)]
        public JsonResult GetPaymentType(int PaymentTypeNo)
        {
            JsonResult jsonResult = new JsonResult();
            // This action has no HttpPost attribute, so it is reached by GET, and MVC refuses to
            // serialize JSON for a GET unless AllowGet is set.
            jsonResult.JsonRequestBehavior = JsonRequestBehavior.AllowGet;
            var paymentType = Context.PaymentType.FirstOrDefault(t => t.PaymentTypeNo == PaymentTypeNo);
            if (paymentType == null) jsonResult.Data = new { Status = 1, Message = MSG_NoEntityFound };
            else
            {
                // Only the number and name are projected, so the client never receives the whole
                // entity.
                jsonResult.Data = new { Status = 0, PaymentType = new { PaymentTypeNo = paymentType.PaymentTypeNo, TypeName = paymentType.TypeName } };
            }

            return jsonResult;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Permission(PermissionNo = "P0707")]
        public ActionResult OrderStatusList()
        {
            ListModel model = new ListModel();
            // Ordering by the boolean IsSystemReversed puts false before true, so user-defined
            // statuses come first, each group sorted by name.
            model.OrderStatus = Context.OrderStatus.OrderBy(t => t.IsSystemReversed).ThenBy(t => t.StatusName).ToList();
            return View(model);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        [Permission(PermissionNo = "P0707", IsJson = true)]
        [HttpPost]
        public JsonResult AddOrderStatus(Database.OrderStatus orderStatus)
        {
            JsonResult JsonResult = new JsonResult();
            // An empty or null Icon is replaced with the default "fa-transfer" before saving.
            if (string.IsNullOrEmpty(orderStatus.Icon))
            {
                orderStatus.Icon = "fa-transfer";
            }
            else
            {
                orderStatus.Icon = orderStatus.Icon.Replace("fa", "") + "fa-";
            }

            try
            {
                Context.OrderStatus.Add(orderStatus);
                Context.SaveChanges();
                // StatusNo is read after SaveChanges so the reply carries the key assigned on
                // insert.
                JsonResult.Data = new { Status = 0, StatusNo = orderStatus.StatusNo };
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return JsonResult;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Permission(PermissionNo = "P0707", IsJson = true)]
        [HttpPost]
        public JsonResult UpdateOrderStatus(Database.OrderStatus orderStatus)
        {
            JsonResult jsonResult = new JsonResult();
            // The posted object only supplies values; the tracked entity is loaded by StatusNo and
            // only StatusName and Icon are copied onto it, so other columns keep their stored
            // values.
            var entity = Context.OrderStatus.FirstOrDefault(t => t.StatusNo == orderStatus.StatusNo);
            if (entity == null)
                jsonResult.Data = new { Status = 1, Message = MSG_NoEntityFound };
            else
            {
                entity.StatusName = orderStatus.StatusName;
                // The same icon rule as AddOrderStatus applies here, so adding and editing store
                // icons the same way.
                if (string.IsNullOrEmpty(orderStatus.Icon))
                {
                    entity.Icon = "fa-transfer";
                }
                else
                {
                    entity.Icon = orderStatus.Icon.Replace("fa", "") + "fa-";
                }
                Context.SaveChanges();
                jsonResult.Data = new { Status = 0 };
            }
            return jsonResult;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Permission(PermissionNo = "P0707", IsJson = true)]
        [HttpPost]
        public JsonResult DeleteOrderStatus(int StatusNo)
        {
            JsonResult jsonResult = new JsonResult();
            var paymentType = Context.OrderStatus.FirstOrDefault(t => t.StatusNo == StatusNo);
            if (paymentType == null) jsonResult.Data = new { Status = 1, Message = MSG_NoEntityFound };
            else
            {
                Context.OrderStatus.Remove(paymentType);
                Context.SaveChanges();
                jsonResult.Data = new { Status = 0 };
            }
            return jsonResult;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Permission(PermissionNo = "P0707", IsJson = true)]
        public JsonResult GetOrderStatus(int StatusNo)
        {
            JsonResult jsonResult = new JsonResult();
            jsonResult.JsonRequestBehavior = JsonRequestBehavior.AllowGet;
            // Rows with IsSystemReversed set are excluded, so asking for one of them returns
            // Status 1 just as an unknown number would.
            var entity = Context.OrderStatus.FirstOrDefault(t => t.StatusNo == StatusNo && t.IsSystemReversed == false);
            if (entity == null) jsonResult.Data = new { Status = 1, Message = MSG_NoEntityFound };
            else
            {
                jsonResult.Data = new { Status = 0, OrderStatus = new { StatusNo = entity.StatusNo, StatusName = entity.StatusName,Icon=entity.Icon } };
            }
            return jsonResult;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Permission(PermissionNo = "P0708")]
        public ActionResult PriceUnit()
        {
            // Rows are sorted by PriceType and then by Name.
            List<PriceUnit> entityList = Context.PriceUnit.OrderBy(t => t.PriceType).ThenBy(t => t.Name).ToList();
            // The view also needs ViewBag.priceTypeList, a dropdown list built from the
            // OrderValuationType enum, to show and pick price types.
            ViewBag.priceTypeList = Common.EnumHelper.GetDdlListWithIntId(typeof(Common.OrderValuationType), true, "");
            return View(entityList);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Permission(PermissionNo = "P0708", IsJson = true)]
        [HttpPost]
        public JsonResult AddPriceUnit(PriceUnit priceUnit)
        {
            JsonResult jsonResult = new JsonResult();
            // Creator is taken from the logged-in user, whatever the client posted in that field.
            priceUnit.Creator = GetLoginUser().UserName;
            // Names must be unique. A new unit whose Name matches an existing row is rejected with
            // Status 1 and a message naming the duplicate, and nothing is saved.
            if (Context.PriceUnit.FirstOrDefault(t => t.Name == priceUnit.Name) != null)
            {
                jsonResult.Data = new { Status = 1, Message = $"{priceUnit.Name}已存在。" };
                return jsonResult;
            }
            try
            {
                Context.PriceUnit.Add(priceUnit);
                Context.SaveChanges();
                jsonResult.Data = new { Status = 0 };
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return jsonResult;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Permission(PermissionNo = "P0708", IsJson = true)]
        [HttpPost]
        public JsonResult UpdatePriceUnit(PriceUnit priceUnit)
        {
            JsonResult jsonResult = new JsonResult();
            // The duplicate check skips the row being edited. For example, saving Id 5 under its
            // own unchanged name finds no other row and passes, while taking the name of Id 7 is
            // rejected.
            var entity = Context.PriceUnit.FirstOrDefault(t => t.Id != priceUnit.Id && t.Name == priceUnit.Name);
            if (entity != null)
            {
                jsonResult.Data = new { Status = 1, Message = $"{priceUnit.Name}已存在。" };
            }
            else
            {
                entity = Context.PriceUnit.FirstOrDefault(t => t.Id == priceUnit.Id);
                // Only Name and PriceType are copied from the posted object, so Creator and any
                // other stored columns are left unchanged.
                entity.Name = priceUnit.Name;
                entity.PriceType = priceUnit.PriceType;
                Context.SaveChanges();
                jsonResult.Data = new { Status = 0 };
            }
            return jsonResult;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        [HttpPost]
        [Permission(PermissionNo = "P0708", IsJson = true)]
        public JsonResult DeletePriceUnit(int Id)
        {
            JsonResult jsonResult = new JsonResult();
            // An Id with no matching row returns Status 1 rather than raising an error.
            var entity = Context.PriceUnit.FirstOrDefault(t => t.Id == Id);
            if (entity == null) jsonResult.Data = new { Status = 1, Message = MSG_NoEntityFound };
            else
            {
                Context.PriceUnit.Remove(entity);
                Context.SaveChanges();
                jsonResult.Data = new { Status = 0 };
            }
            return jsonResult;
        }


    }
}
