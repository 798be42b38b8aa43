/*
 * Handles order removal and restoration for the order controller: a soft delete that clears
 * IsActive, a permanent delete that clears job table rows by order number before removing the
 * order and its details, and a batch restore. The batch actions take a comma-separated list of
 * order numbers and report Failed at the first number with no matching order. A JSON lookup
 * returns a customer's address, payment preference and, with permission, active contacts. Private
 * helpers build price-change log entries and fill the dropdown lists of the order and quotation
 * view models.
 */
using System.Data;
using System.Data.Common;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Cryptography;
using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Utilities;
using System;
using System.Collections.Generic;
using System.Web.Mvc;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class OrderController : BaseController
    {
        #region Private Methods

        /// <summary>
        /// Returns an OrderLog describing a sale price change, or null when orgSum equals nowSum,
        /// so callers can skip saving a log when nothing changed. The entry is stamped with the
        /// logged-in user's name and local time.
        /// </summary>
        private OrderLog LogOrder(string orderNo, decimal orgSum, decimal nowSum)
        {
            OrderLog log = new OrderLog();
            log.OrderNo = orderNo;
            log.UserName = GetLoginUser().UserName;
            log.LogDate = DateTime.Now;
            log.Operation = string.Empty;
            // Each change note ends with a full-width comma separator. With 100 and 120, the text
            // becomes the price-change sentence with both amounts in the current culture's
            // currency format, followed by that trailing comma.
            if (orgSum != nowSum) { log.Operation += string.Format("售价由{0:c}修改为{1:c}，", orgSum, nowSum); }
            if (log.Operation.Length > 0)
            {
                // Drops the final separator character so the stored text does not end with a
                // comma.
                log.Operation = log.Operation.Substring(0, log.Operation.Length - 1);
                return log;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Works like LogOrder but is keyed by quotation id. It also yields null when the two sums
        /// are equal.
        /// </summary>
        private QuotationLog LogQuotation(int quotationId, decimal orgSum, decimal nowSum)
        {
            QuotationLog log = new QuotationLog();
            log.QuotationId = quotationId;
            log.UserName = GetLoginUser().UserName;
            log.LogDate = DateTime.Now;
            log.Operation = string.Empty;
            if (orgSum != nowSum) { log.Operation += string.Format("售价由{0:c}修改为{1:c}，", orgSum, nowSum); }
            if (log.Operation.Length > 0)
            {
                log.Operation = log.Operation.Substring(0, log.Operation.Length - 1);
                return log;
            }
            else
            {
                return null;
            }
        }

        #endregion

        #region ServerSideMethods

        /// <summary>
        /// Soft delete: the order row stays in the database and only IsActive is cleared, so
        /// Restore can reactivate it later.
        /// </summary>
        [Permission(PermissionNo = "P0104", IsJson = true)]
        [HttpPost]
        public JsonResult Delete(string OrderNumber)
        {
            JsonResult jsonResult = new JsonResult();
            string infoStr = string.Empty;
            Database.Order order = Context.Order.FirstOrDefault(m => m.OrderNo == OrderNumber);
            if (order == null)
            {
                jsonResult.Data = new ResultMsg<ReturnCode, string>(ReturnCode.Failed, MSG_NoEntityFound);
                return jsonResult;
            }
            else
            {
                // Saving at once persists the flag for this single order.
                order.IsActive = false;
                Context.SaveChanges();
                jsonResult.Data = new ResultMsg<ReturnCode>(ReturnCode.Success);
            }
            return jsonResult;
        }

        /// <summary>
        /// Permanent delete of one or more orders. It is guarded by the same permission number as
        /// Restore.
        /// </summary>
        [HttpPost]
        [Permission(PermissionNo = "P0109", IsJson = true)]
        public JsonResult RealDelete(string OrderNumber)
        {
            JsonResult jsonResult = new JsonResult();
            string infoStr = string.Empty;

            // Drops empty entries, so "A,,B," becomes "A,B" and then the list ["A","B"].
            OrderNumber = string.Join(",", OrderNumber.Split(',').Where(m => !string.IsNullOrEmpty(m)).ToList());
            List<string> arrOrderNumber = OrderNumber.Split(',').ToList();
            // Each order is saved with its own SaveChanges call. When a later number has no match,
            // the method returns Failed while the orders before it are already gone.
            foreach (string orderNo in arrOrderNumber)
            {
                Database.Order order = Context.Order.FirstOrDefault(m => m.OrderNo == orderNo);
                if (order == null)
                {
                    jsonResult.Data = new ResultMsg<ReturnCode, string>(ReturnCode.Failed, MSG_NoEntityFound);
                    return jsonResult;
                }
                else
                {
                    // Rows in the job tables are matched by JobNo against the order number. They
                    // are deleted with raw SQL that runs immediately, outside change tracking,
                    // before the order entity itself is removed.
                    string sql;
                    DbParameter[] sp;
                    sql = "DELETE FROM [JobMessageHistory] WHERE [JobNo] = @JobNo";
                    sp = new[] {
                        new SqlParameter(){ParameterName="@JobNo",Value=orderNo}
                    };
                    Context.Database.ExecuteSqlCommand(sql, sp);

                    sql = "DELETE FROM [JobMessages] WHERE [JobNo] = @JobNo";
                    sp = new[] {
                        new SqlParameter(){ParameterName="@JobNo",Value=orderNo}
                    };
                    Context.Database.ExecuteSqlCommand(sql, sp);

                    sql = "DELETE FROM [JobMaterial] WHERE [JobNo] = @JobNo";
                    sp = new[] {
                        new SqlParameter(){ParameterName="@JobNo",Value=orderNo}
                    };
                    Context.Database.ExecuteSqlCommand(sql, sp);

                    sql = "DELETE FROM [JobProgress] WHERE [JobNo] = @JobNo";
                    sp = new[] {
                        new SqlParameter(){ParameterName="@JobNo",Value=orderNo}
                    };
                    Context.Database.ExecuteSqlCommand(sql, sp);

                    sql = "DELETE FROM [JobSlip] WHERE [JobNo] = @JobNo";
                    sp = new[] {
                        new SqlParameter(){ParameterName="@JobNo",Value=orderNo}
                    };
                    Context.Database.ExecuteSqlCommand(sql, sp);

                    sql = "DELETE FROM [JobFile] WHERE [JobNo] = @JobNo";
                    sp = new[] {
                        new SqlParameter(){ParameterName="@JobNo",Value=orderNo}
                    };
                    Context.Database.ExecuteSqlCommand(sql, sp);

                    sql = "DELETE FROM [ProduceFileTable] WHERE [JobNo] = @JobNo";
                    sp = new[] {
                        new SqlParameter(){ParameterName="@JobNo",Value=orderNo}
                    };
                    Context.Database.ExecuteSqlCommand(sql, sp);

                    sql = "DELETE FROM [JobWorkDaySummary] WHERE [JobNo] = @JobNo";
                    sp = new[] {
                        new SqlParameter(){ParameterName="@JobNo",Value=orderNo}
                    };
                    Context.Database.ExecuteSqlCommand(sql, sp);

                    // Removes every detail of the order, walking from the last index down, before
                    // the order so no detail row is left pointing at a deleted order.
                    for (int i = order.OrderDetail.ToList().Count - 1; i >= 0; i--)
                    {
                        Context.OrderDetail.Remove(order.OrderDetail.ToList()[i]);
                    }
                    Context.Order.Remove(order);
                    Context.SaveChanges();
                }
            }
            jsonResult.Data = new ResultMsg<ReturnCode>(ReturnCode.Success);
            return jsonResult;
        }

        /// <summary>
        /// Reactivates orders that Delete deactivated, using the same comma-list parsing as
        /// RealDelete.
        /// </summary>
        [HttpPost]
        [Permission(PermissionNo = "P0109", IsJson = true)]
        public JsonResult Restore(string OrderNumber)
        {
            JsonResult jsonResult = new JsonResult();
            string infoStr = string.Empty;

            OrderNumber = string.Join(",", OrderNumber.Split(',').Where(m => !string.IsNullOrEmpty(m)).ToList());
            List<string> arrOrderNumber = OrderNumber.Split(',').ToList();
            // Only flags are set inside the loop, and nothing is saved until every number has
            // matched. A missing number therefore returns Failed with none of this request's
            // changes saved.
            foreach (string orderNo in arrOrderNumber)
            {
                Database.Order order = Context.Order.FirstOrDefault(m => m.OrderNo == orderNo);
                if (order == null)
                {
                    jsonResult.Data = new ResultMsg<ReturnCode, string>(ReturnCode.Failed, MSG_NoEntityFound);
                    return jsonResult;
                }
                else
                {
                    order.IsActive = true;
                }
            }
            Context.SaveChanges();
            jsonResult.Data = new ResultMsg<ReturnCode>(ReturnCode.Success);
            return jsonResult;
        }

        /// <summary>
        /// Lookup that also answers GET requests. First throws if CustomerNo matches no customer.
        /// </summary>
        [Permission(PermissionNo = "P0000")]
        public JsonResult GetContactAndPaymentType(int CustomerNo)
        {
            JsonResult jsonResult = new JsonResult();
            jsonResult.JsonRequestBehavior = JsonRequestBehavior.AllowGet;

            Customer customer = Context.Customer.First(m => m.CustomerNo == CustomerNo);

            string address = customer.Address;
            // The label is set only when the customer pays from its balance first; otherwise it
            // stays empty.
            string paymentType = customer.UseBalanceFirst ? "余额优先" : "";

            // Stays null without permission P0902, so the JSON then carries a null ContactList.
            List<SimpleItemList<int, string, bool, string>> lstContact = null;
            if (GetLoginUser().PermissionList.Contains(PermissionNoConstants.P0902))
            {
                // Lists only active contacts. Phone joins mobile and landline with a slash: mobile
                // "123" and phone "456" give "123/456", a missing mobile gives "/456", and a
                // missing phone gives "123".
                lstContact = Context.Contact.Where(m => m.CustomerNo == CustomerNo && m.IsActive == true).Select(m => new SimpleItemList<int, string, bool, string>
                {
                    Id = m.ContactNo,
                    Name = m.ContactName,
                    IsMain = m.IsMain,
                    Phone = (!string.IsNullOrEmpty(m.Mobile) ? m.Mobile : "")
                                + (!string.IsNullOrEmpty(m.Phone) ? "/" + m.Phone : "")
                }).ToList();
            }

            jsonResult.Data = new
            {
                Address = address,
                PaymentType = paymentType,
                ContactList = lstContact
            };
            return jsonResult;
        }

        #endregion
        #region ClientSideMethods

        /// <summary>
        /// Fills every dropdown the order form needs. The material list starts empty.
        /// </summary>
        private void InitViewModel(OrderModel model)
        {
            model.DdlCustomer = BindCustomerDdl();
            model.DdlDeliveryType = BindDeliveryType();
            model.DdlFactory = BindFactoryDdl(true, true);
            model.DdlPaymentType = PaymentTypeDdlWithBlankText;
            model.DdlOrderStatus = GetOrderPaymentStatusDdl();
            model.DdlWorkFlow = BindWorkFlowDdl();
            model.DdlMaterial = new List<SimpleItemList>();
            model.DdlPriceUnit = BindPriceUnitDdl("");
            // Tax type options are built from the TaxCalculationType enum values with integer ids.
            model.DdlTaxType = EnumHelper.GetDdlListWithIntId(typeof(TaxCalculationType), true, "");
        }

        /// <summary>
        /// The quotation form needs only the customer, material, price unit and tax type lists,
        /// prepared the same way as for orders.
        /// </summary>
        private void InitViewModel(QuotationModel model)
        {
            model.DdlCustomer = BindCustomerDdl();
            model.DdlMaterial = new List<SimpleItemList>();
            model.DdlPriceUnit = BindPriceUnitDdl("");
            model.DdlTaxType = EnumHelper.GetDdlListWithIntId(typeof(TaxCalculationType), true, "");
        }
        #endregion
    }
}
