/*
 * Provides JSON endpoints that read a stock-in note with its history and payments, record single
 * or batch payments, and delete unapproved notes. The read endpoints assemble HTML list fragments
 * from log and payment rows for the page to insert. StockInPaymentAdd checks the amount against
 * the outstanding balance, raises Paid, recomputes the payment status through baseBll and saves
 * everything at once. StockInBatchPaymentAdd hands the work to a stored procedure called through
 * Context and turns its output code into a message. Refusals come back as ErrorCode and
 * ErrorMessage rather than exceptions.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Utilities;
using Com._welnoza.ClientWeb.Models;
using System.Data;
using System.Data.Entity.Core.Objects;

namespace Com._welnoza.ClientWeb.Controllers
{
    /// <summary>
    /// 仓储控制器
    /// </summary>
    public partial class WarehouseController : BaseController
    {
        /// <summary>
        /// 获取入库单
        /// </summary>
        /// <param name="Id">入库单Id</param>
        /// <returns></returns>
        [Permission(PermissionNo = "P0802")]
        public JsonResult GetStockInDetail(int Id)
        {
            var json = new JsonResult();
            var model = new StockInInfo();
            // A missing note returns the NoEntityFound error code instead of throwing.
            var order = Context.StockIn.FirstOrDefault(o => o.Id == Id);
            if (order == null)
            {
                json.Data = new { ErrorCode = (int)ExceptionType.NoEntityFound, ErrorMessage = MSG_NoEntityFound };
                return json;
            }
            //订单信息
            model.Id = order.Id;
            model.SN = order.SN;
            model.SupplierName = order.Supplier.Name;
            // Stored ints are shown as enum names; a value not defined in the enum prints as its
            // number.
            model.TypeDescription = ((StockInType)order.Type).ToString();
            model.StatusDescription = ((StockInStatus)order.Status).ToString();
            model.PaymentStatusDescription = ((SupplierPaymentStatus)order.PaymentStatus).ToString();
            model.Amount = order.Amount;
            model.MarketAmount = order.MarketAmount;
            model.Discount = order.Discount;
            model.Paid = order.Paid;
            model.Operator = order.Operator;
            model.Creator = order.Creator;
            model.Memo = order.Memo;
            model.StockInTimeString = order.StockInTime.ToString(Formatter.DateMinuteFormatter);
            model.CreatedTimeString = order.CreateTime.ToString(Formatter.DateMinuteFormatter);
            //订单历史信息
            var logs = Context.StockInLog.Where(l => l.StockInId == order.Id).ToList();
            // Each log row becomes a list item with time, operator and message, followed by a
            // divider line.
            model.History = string.Empty;
            foreach (var log in logs)
            {
                model.History += string.Format("<li><i class=\"fa fa-check\"></i> <a class=\"text\">{0}</a> - {1}</li><li>{2}</li>", log.LogTime.ToString(Formatter.DateMinuteFormatter), log.Operator, log.LogMessage);
                model.History += "<div class=\"line\"></div>";
            }
            //付款信息
            var payments = Context.StockInPayment.Where(p => p.StockInId == order.Id).ToList();
            model.Payment = string.Empty;
            foreach (var payment in payments)
            {
                model.Payment += string.Format("<li><i class=\"fa fa-check\"></i> <a class=\"text\">{0}</a>  - {1}</li> 付款{2} 方式 {3}"
                    , payment.CreateTime.ToString(Formatter.DateMinuteFormatter), payment.Creator, payment.Amount, payment.PaymentType);
                if (!string.IsNullOrEmpty(payment.Memo))
                {
                    // The memo is HTML-encoded before it goes into the markup.
                    model.Payment += string.Format("<div>{0}</div>", HttpUtility.HtmlEncode(payment.Memo));
                }
                model.Payment += "<div class=\"line\"></div>";
            }
            //订单项信息
            model.Details = order.StockInDetail.Select(d => new StockInDetailModel()
            {
                MaterialName = d.Material.Name,
                UnitName = d.Material.PriceUnit.Name,
                Number = d.Number,
                Price = d.Price,
                Amount = d.Amount,
                Memo = d.Memo
            }).ToList();

            // ErrorCode 0 marks success; Info then holds the note with its lines, history and
            // payments.
            json.Data = new { ErrorCode = 0, Info = model };
            return json;
        }

        /// <summary>
        /// 获取入库单支付详细信息
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        [Permission(PermissionNo = "P0406", IsJson = true)]
        public JsonResult GetStockInPaymentDetail(int Id)
        {
            var json = new JsonResult();
            var model = Context.StockIn.FirstOrDefault(o => o.Id == Id);
            var paymentDetail = string.Empty;
            if (model == null)
            {
                json.Data = new { ErrorCode = (int)ExceptionType.NoEntityFound, ErrorMessage = MSG_NoEntityFound };
                return json;
            }
            // Payments are read through the note's navigation property rather than a separate
            // query.
            var payments = model.StockInPayment;
            foreach (var payment in payments)
            {
                paymentDetail += string.Format("<li><i class=\"fa fa-check\"></i> <a class=\"text\">{0}</a>  - {1}</li> 付款{2} 方式 {3}"
                    , payment.CreateTime.ToString(Formatter.DateMinuteFormatter), payment.Creator, payment.Amount, payment.PaymentType);
                if (!string.IsNullOrEmpty(payment.Memo))
                {
                    paymentDetail += string.Format("<div>{0}</div>", HttpUtility.HtmlEncode(payment.Memo));
                }
                paymentDetail += "<div class=\"line\"></div>";
            }
            // Pages with no payments get a fixed placeholder text instead of an empty list.
            if (string.IsNullOrEmpty(paymentDetail)) paymentDetail = "没有付款历史";
            //待付金额 = 金额 - 已付金额
            var info = new { Id = model.Id, PaymentStatus = ((SupplierPaymentStatus)model.PaymentStatus).ToString(), Amount = model.Amount, Paid = model.Paid, ToBePaid = (float)(Math.Round(model.Amount - (model.Paid.HasValue ? model.Paid.Value : 0.0M), 2)), PaymentDetail = paymentDetail };
            // ToBePaid above is Amount minus Paid, with a null Paid counted as 0, rounded to 2
            // places and sent as float. For example, Amount 100 and Paid 40.5 give 59.5.
            json.Data = new { ErrorCode = 0, Info = info };
            return json;
        }

        /// <summary>
        /// 批量完成入库单写入操作（写table ins_stockin_payment）
        /// </summary>
        /// <param name="Ids">入库单Id，以逗号,分隔（eg 1,2,3）</param>
        /// <param name="PaymentAmount">付款金额</param>
        /// <param name="PaymentType">付款方式</param>
        /// <param name="PaymentMemo">备注</param>
        /// <returns></returns>
        [Permission(PermissionNo = "P0406", IsJson = true)]
        public JsonResult StockInBatchPaymentAdd(string Ids, decimal PaymentAmount, string PaymentType, string PaymentMemo)
        {
            // Blank entries are dropped and the others trimmed, e.g. " 1, ,2 " becomes "1,2"; a
            // null or empty Ids is passed on unchanged.
            var json = new JsonResult();
            //将Ids以逗号,分隔并且去除空格项
            if (!string.IsNullOrEmpty(Ids)) Ids = string.Join(",", Ids.Split(',').Select(x => x.Trim()).Where(x => !string.IsNullOrWhiteSpace(x)).ToList());
            //付款信息备注
            PaymentMemo = string.Format("付款金额{0}, {1}", PaymentAmount.ToString("P"), string.IsNullOrEmpty(PaymentMemo) ? "" : "备注" + PaymentMemo);
            // The memo built above formats PaymentAmount with "P", the percent format, which
            // multiplies by 100, so 0.5 shows as about 50%. This output parameter receives the
            // stored procedure's status code.
            var result = new ObjectParameter("result", typeof(int));
            Context.AddStockInBatchPayment(Ids, PaymentAmount, PaymentType, PaymentMemo, GetLoginUser().UserName, result);

            // Codes 1, 2 and 4 are refusals; any other code is reported as success.
            if ((int)result.Value == 1)
            {
                json.Data = new { ErrorCode = 1, ErrorMessage = "付款金额大于待付金额" };
            }
            else if ((int)result.Value == 2)
            {
                json.Data = new { ErrorCode = 1, ErrorMessage = "付款金额小于待付金额" };
            }
            else if ((int)result.Value == 4)
            {
                json.Data = new { ErrorCode = 1, ErrorMessage = "此入库单已作废" };
            }
            else
            {
                json.Data = new { ErrorCode = 0 };
            }
            return json;
        }

        /// <summary>
        /// 完成入库单写入操作（写table ins_stockin_payment）
        /// </summary>
        /// <param name="Id"></param>
        /// <param name="PaymentAmount"></param>
        /// <param name="PaymentType"></param>
        /// <param name="PaymentMemo"></param>
        /// <returns></returns>
        [Permission(PermissionNo = "P0406", IsJson = true)]
        public JsonResult StockInPaymentAdd(int Id, decimal PaymentAmount, string PaymentType, string PaymentMemo)
        {
            var json = new JsonResult();
            // Rounding first makes the checks below use the same 2-place value that is stored.
            PaymentAmount = Math.Round(PaymentAmount, 2);
            var model = Context.StockIn.FirstOrDefault(o => o.Id == Id);
            if (model == null)
            {
                json.Data = new { ErrorCode = (int)ExceptionType.NoEntityFound, ErrorMessage = MSG_NoEntityFound };
                return json;
            }
            // Outstanding balance, e.g. Amount 100 with Paid 30 gives 70, so a payment of 80 is
            // refused.
            var toBePaid = model.Amount - (model.Paid.HasValue ? model.Paid.Value : 0);
            // A negative amount passes this check and is accepted as long as the running Paid
            // stays at or above 0; Paid 30 with a payment of -40 is refused.
            if (PaymentAmount > toBePaid)
            {
                json.Data = new { ErrorCode = 1, ErrorMessage = "付款金额大于待付金额" };
                return json;
            }
            else if ((model.Paid.HasValue ? model.Paid.Value : 0.0M) + PaymentAmount < 0)
            {
                json.Data = new { ErrorCode = 1, ErrorMessage = "已付金额小于0，输入错误" };
                return json;
            }
            else
            {
                var supplierPayment = new StockInPayment();
                supplierPayment.Amount = PaymentAmount;
                supplierPayment.Creator = GetLoginUser().UserName;
                supplierPayment.CreateTime = DateTime.Now;
                supplierPayment.Memo = PaymentMemo;
                supplierPayment.PaymentType = PaymentType;
                supplierPayment.StockInId = Id;
                // Paid is raised before SetStockInPaymentStatus so the status reflects the new
                // total.
                model.Paid = Math.Round((model.Paid.HasValue ? model.Paid.Value : 0.0M) + PaymentAmount, 2);

                //set stock in payment status
                baseBll.SetStockInPaymentStatus(model);

                // The payment row and the note's new Paid and status are saved by one SaveChanges.
                Context.StockInPayment.Add(supplierPayment);
                Context.SaveChanges();
                json.Data = new { ErrorCode = 0 };
            }
            return json;
        }

        /// <summary>
        ///删除入库单
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        [Permission(PermissionNo = "P0802", IsJson = true)]
        public JsonResult DeleteStockIn(int Id)
        {
            var json = new JsonResult();
            var stockIn = Context.StockIn.FirstOrDefault(o => o.Id == Id);
            if (stockIn == null)
            {
                json.Data = new { ErrorCode = (int)ExceptionType.NoEntityFound, ErrorMessage = MSG_NoEntityFound };
                return json;
            }
            // Approved notes have changed stock, so they cannot be deleted; they must be
            // unapproved first.
            if (stockIn.Status == (int)StockInStatus.已审核)
            {
                json.Data = new { ErrorCode = 1, ErrorMessage = "已完成的入库单无法删除" };
                return json;
            }
            // Child rows go first. Each pass takes a fresh ToList copy, and walking backwards
            // keeps index i valid as every Remove shrinks the collection.
            for (int i = stockIn.StockInPayment.Count - 1; i >= 0; i--)
            {
                Context.StockInPayment.Remove(stockIn.StockInPayment.ToList()[i]);
            }
            for (int i = stockIn.StockInDetail.Count - 1; i >= 0; i--)
            {
                Context.StockInDetail.Remove(stockIn.StockInDetail.ToList()[i]);
            }
            for (int i = stockIn.StockInLog.Count - 1; i >= 0; i--)
            {
                Context.StockInLog.Remove(stockIn.StockInLog.ToList()[i]);
            }
            // The note itself is removed last, and one SaveChanges deletes it together with its
            // payments, lines and logs.
            Context.StockIn.Remove(stockIn);
            Context.SaveChanges();
            json.Data = new { ErrorCode = 0 };
            return json;
        }
    }
}
