/*
 * Serves the signed-in user's order pages and password change, and all five actions carry the same
 * permission number. The two list actions fill a MyOrders model with the same three dropdowns and
 * differ only in which order list they load. GetDetail gathers one order's header, log, workflow
 * steps, attachments, memos and detail lines into an OrderInfo returned as JSON. UpdatePassword
 * checks the old password and the password rules before storing a new hash and renewing the user's
 * auto-login GUID and token. JSON replies use status 0 for success and status 1 with an error text
 * for failure.
 */
namespace Com._welnoza.ClientWeb.Controllers
{
    using Com._welnoza.ClientWeb.Common;
    using Com._welnoza.ClientWeb.Database;
    using Com._welnoza.ClientWeb.Model;
    using Com._welnoza.ClientWeb.Models;
    using Com._welnoza.ClientWeb.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using System.Web.Mvc;

    public partial class MySpaceController : BaseController
    {
        #region My Order

        [Permission(PermissionNo = "P0000")]
        public ActionResult UnProcessedOrder(int? sStatus, int? sCustomerNo, int? sWorkFlow)
        {
            // The three nullable filters are passed unchanged to SearchMyWorkList, which decides
            // how a missing filter is treated.
            var viewModel = new MyOrders()
            {
                DdlCustomer = BindCustomerDdl(),
                DdlStatus = GetOrderStatusDdl(),
                DdlWorkFlow = BindWorkFlowDdl(),
                InProcessingOrders = SearchMyWorkList(sStatus, sCustomerNo, sWorkFlow)
            };

            // The limit is rounded to two decimals and given an Mb suffix for display, so a limit
            // of 3.14159 is shown as 3.14Mb.
            ViewBag.MaximumAttachmentSize = Math.Round(AttachmentConfigurate.SizeLimitation, 2).ToString() + "Mb";

            return View(viewModel);
        }

        [Permission(PermissionNo = "P0000")]
        public ActionResult ProcessedOrder(int? sStatus, int? sCustomerNo, int? sWorkFlow)
        {
            // This fills InvolvedgOrders rather than InProcessingOrders, so the view reads a
            // different property of the shared model.
            var viewModel = new MyOrders()
            {
                DdlCustomer = BindCustomerDdl(),
                DdlStatus = GetOrderStatusDdl(),
                DdlWorkFlow = BindWorkFlowDdl(),
                InvolvedgOrders = GetOrderByUserId(sStatus, sCustomerNo, sWorkFlow)
            };

            ViewBag.MaximumAttachmentSize = Math.Round(AttachmentConfigurate.SizeLimitation, 2).ToString() + "Mb";

            return View(viewModel);
        }

        [Permission(PermissionNo = "P0000")]
        public JsonResult GetDetail(string OrderNo)
        {
            JsonResult jsonResult = new JsonResult();
            string StrResult = string.Empty;

            OrderInfo info = new OrderInfo();
            // An unknown order number gives null here, and the branch below turns that into status
            // 1 rather than an exception.
            var order = Context.Order.FirstOrDefault(o => o.OrderNo == OrderNo);
            
            if (order == null)
            {
                jsonResult.Data = new { status = 1, error = MSG_NoEntityFound };
            }
            else
            {
                info.OrderNo = order.OrderNo;
                info.OrderName = order.OrderName;
                // Unlike the order lookup, First throws when no Customer row matches the order's
                // CustomerNo, and that fails the whole request.
                info.CustomerShortName = Context.Customer.First(m => m.CustomerNo == order.CustomerNo).CustomerShortName;
                info.Contact = order.Contact;
                info.Creator = order.Creator;

                info.Memo = order.Memo;
                info.TransactionDateString = order.TransactionDate.ToString("yyyy-MM-dd");
                info.CreatedTimeString = order.CreatedTime.ToString("yyyy-MM-dd HH:mm");
                info.OrderTemplate = order.OrderTemplate1.Template;
                info.OrderStatusNo = order.OrderStatusNo;
                info.PaymentStatus = order.PaymentStatus;
                // An order with no expected delivery date gets an empty string rather than a
                // formatted date.
                info.ExpectDeliveryDateString = order.ExpectDeliveryDate.HasValue ? order.ExpectDeliveryDate.Value.ToString("yyyy-MM-dd") : "";
                info.StatusDescription = order.OrderStatus.StatusName;
                info.PaymentStatusDescription = GetOrderPaymentStatusString(info.PaymentStatus);
                
                info.DeliveryAddress = order.DeliveryAddress;
                info.DeliveryType = order.DeliveryType;

                // PaymentStatus is stored as text, so each enum member is cast to its number and
                // turned into a string before the comparison. A partly or fully paid order gets
                // the disabled class.
                if (order.PaymentStatus == ((int)(PaymentStatus.PaidPartial)).ToString() || order.PaymentStatus == ((int)(PaymentStatus.PaidFullAmount)).ToString())
                {
                    info.Css = "disabled";
                }
                else
                {
                    info.Css = "";
                }

                // Log entries marked deleted are left out. Each remaining entry becomes one HTML
                // paragraph holding its date, user name and operation, followed by a line break.
                var logs = order.OrderLog.Where(m => m.IsDeleted == false).ToList();
                info.History = string.Empty;
                foreach (var item in logs)
                {
                    info.History += string.Format("<p><span>{0}</span><span>{1}</span><span>{2}</span></p>", item.LogDate.ToString("yyyy-MM-dd HH:mm"), item.UserName, item.Operation);
                    info.History += "<br/>";
                }

                List<OrderFlow> result;
                List<OrderAttachment> attachments;
                List<OrderDetails> details;

                info.steps = new List<JSOrderWorkFlow>();
                // Steps follow OrderFlowNo order. A step with no user or no end date shows an
                // empty string in that field.
                result = Context.OrderFlow.Where(t => t.OrderNo == OrderNo).OrderBy(t => t.OrderFlowNo).ToList();
                foreach (var val in result)
                {
                    JSOrderWorkFlow step = new JSOrderWorkFlow();
                    // Appending an empty string turns a null step name into an empty one.
                    step.StepName = val.WorkFlowStep.WorkFlowStepName + "";
                    step.UserName = val.User == null ? "" : val.User.UserName;
                    step.DateTime = val.EndDate.HasValue ? val.EndDate.Value.ToString("yyyy-MM-dd") : "";
                    step.IsFinished = val.IsFinished;
                    info.steps.Add(step);
                }

                // Only attachments not marked deleted are listed. ItemValue carries the attachment
                // number as text, and Addition2 joins the creator with the creation date.
                attachments = Context.OrderAttachment.Where(m => m.OrderNo == OrderNo && m.IsDeleted==false).ToList();
                info.Attachments = new List<SimpleItemList>();
                foreach (var item in attachments)
                {
                    info.Attachments.Add(new SimpleItemList() { ItemText = item.FileName, ItemValue = item.AttachmentNo.ToString(), Addition1 = item.FileTypeImage, Addition2 = string.Format("{0} {1}", item.Creator, item.Createtime.ToString("yyyy-MM-dd")) });
                }

                info.OrderMemos = new List<SimpleItemList>();
                // Memos are taken from the order's collection with no deleted filter, unlike the
                // logs and attachments.
                foreach(var item in order.OrderMemo)
                {
                    info.OrderMemos.Add(new SimpleItemList() { Addition1 = item.Memo, Addition2 = item.Creator, Addition3 = item.Createtime.ToString("yyyy-MM-dd") });
                }

                details = order.OrderDetail.Select( d => new OrderDetails() 
                {
                    CategoryName = d.CategoryName,
                    OrderName = d.OrderName,
                    Number = d.Number,
                    Memo = d.Memo
                }).ToList();
                info.OrderDetails = details;

                jsonResult.Data = new { status = 0, result = info };
            }
            return jsonResult;
        }

        #endregion

        #region password

        [Permission(PermissionNo = "P0000")]
        public ActionResult ChangePassword(string type)
        {
            // Only the exact text "1" sets the flag to "true". Any other value, null included,
            // leaves it empty.
            if (type == "1")
            {
                ViewBag.type = "true";
            }
            else
            {
                ViewBag.type = string.Empty;
            }
            return View();
        }

        [Permission(PermissionNo = "P0000")]
        public JsonResult UpdatePassword(string OldPassword, string newPassword1, string newPassword2)
        {
            JsonResult MyJson = new JsonResult();
            var userId = GetLoginUser().UserId;
            var user = Context.User.FirstOrDefault(m => m.UserId == userId);
            if (user == null)
            {
                MyJson.Data = new { status = 1, error = MSG_NoEntityFound };
            }
            else
            {
                // The old password is checked by hashing the input and comparing it with the
                // stored hash.
                if (user.Password != MD5Utility.MD5Encrypt(OldPassword))
                {
                    MyJson.Data = new { status = 1, error = "原密碼錯誤!" };
                    return MyJson;
                }

                if (!CheckPasswordRules(newPassword1))
                {
                    MyJson.Data = new { status = 1, error = "新密碼不符合密碼規則!" };
                    return MyJson;
                }
                user.Password = MD5Utility.MD5Encrypt(newPassword1);
                // A fresh GUID with its hyphens stripped, plus a new token, means values issued
                // before the change no longer match the stored ones.
                user.AutoLoginGUID = Guid.NewGuid().ToString().Replace("-", "");
                user.Token = SecurityHelper.CreateToken();
                Context.SaveChanges();
                MyJson.Data = new { status = 0 };
                // The flag on the object GetLoginUser returns is cleared only after SaveChanges
                // succeeds. If saving throws, the user still has to change the password.
                GetLoginUser().MustChangePassword = false;
            }
            return MyJson;
        }
        #endregion
    }
}
