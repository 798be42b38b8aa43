/*
 * Serves JSON lookups for order entry and holds helpers for building new orders. The history
 * lookups query order details through the shared Context: one returns up to ten recent prices for
 * a category, and the other returns the latest price a customer paid for one exact item text. The
 * autocomplete lookup lists active customers and also keeps the customer of the given order or
 * quotation. The private helpers copy a detail's content fields onto another detail and build the
 * next factory order number from the transaction date and that day's existing numbers.
 */
using Com._welnoza.ClientWeb.Database;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Utilities;
using System.Data.Entity;
using Com._welnoza.ClientWeb.Common;

namespace Com._welnoza.ClientWeb.Controllers
{
    [Authorization]
    public partial class OrderController : BaseController
    {
        // 可选择产品显示价格
        [Permission(PermissionNo = "P0000")]
        public JsonResult GetOrderHistoryByCategoryAndCustomer(int? CustomerNo, string CategoryNo)
        {
            JsonResult result = new JsonResult();
            // ASP.NET MVC refuses JSON responses to GET requests unless this is set, so callers
            // can fetch these lookups with GET.
            result.JsonRequestBehavior = JsonRequestBehavior.AllowGet;
            List<OrderDetailPrice> orderlist = new List<OrderDetailPrice>();
            // The query is only composed here: active, approved details with a nonzero amount,
            // newest transaction first. It runs later, at the customer check and at Take.
            IQueryable<OrderDetailPrice> q = Context.OrderDetail
                .Where(a => a.Order.IsActive && a.Order.Approved && a.Amount != 0)
                .Select(a => new OrderDetailPrice
                {
                    CustomerNo = a.Order.CustomerNo,
                    Category = a.Category,
                    CustomerShortName = a.Order.Customer.CustomerShortName,
                    Price = a.Price,
                    TransactionDate = a.Order.TransactionDate,
                    Memo = a.Memo,
                    DetailText = a.DetailText
                }).OrderByDescending(a => a.TransactionDate);
            if (!string.IsNullOrEmpty(CategoryNo))
            {
                q = q.Where(a => a.Category == CategoryNo);
            }
            if (CustomerNo.HasValue)
            {
                // The customer filter applies only if that customer has at least one matching row.
                // Otherwise it is dropped, so a customer who never bought category X still sees
                // the latest ten prices any customer paid for X.
                if (q.FirstOrDefault(a => a.CustomerNo == CustomerNo) != null)
                {
                    q = q.Where(a => a.CustomerNo == CustomerNo);
                }
            }
            // The date string is filled in after ToList, so the formatting runs in memory and not
            // as part of the database query.
            orderlist = q.Take(10).ToList();
            foreach (var item in orderlist)
            {
                item.TransactionDateString = item.TransactionDate.ToString("yyyy-MM-dd");
            }
            result.Data = new
            {
                retCode = 0,
                data = orderlist
            };
            return result;
        }

        //获取这个产品的历史价格
        [Permission(PermissionNo = "P0000")]
        public JsonResult GetOrderHistoryPrice(int CustomerNo, string CategoryNo, string DetailText)
        {
            JsonResult result = new JsonResult();
            result.JsonRequestBehavior = JsonRequestBehavior.AllowGet;

            // Unlike the list above, this does not require Approved or a nonzero amount, and it
            // orders by order creation time, not transaction date. Category, customer and detail
            // text must all match exactly.
            var q = Context.OrderDetail.OrderByDescending(a => a.Order.CreatedTime).FirstOrDefault(a => a.Order.IsActive && a.Category == CategoryNo && a.Order.CustomerNo == CustomerNo && a.DetailText == DetailText);
            // retCode 1 tells the caller there is no earlier price for this item.
            if (q == null)
            {
                result.Data = new
                {
                    retCode = 1
                };
            }
            else
            {
                result.Data = new
                {
                    retCode = 0,
                    Price = q.Price
                };
            }
            return result;
        }

        // 获得这个订单或报价单的客户
        public JsonResult GetAutoCompleteCustomer(string orderNo, int? quotationId)
        {
            JsonResult result = new JsonResult();
            result.JsonRequestBehavior = JsonRequestBehavior.AllowGet;

            int? customerNo = null;
            // An order number takes precedence. The quotation id is used only when orderNo is
            // empty and the id is positive.
            if (!string.IsNullOrEmpty(orderNo))
            {
                var order = Context.Order.FirstOrDefault(x => x.OrderNo == orderNo);
                if (order != null)
                {
                    customerNo = order.CustomerNo;
                }
            }
            else if (quotationId.HasValue && quotationId.Value > 0)
            {
                var quot = Context.Quotation.FirstOrDefault(x => x.Id == quotationId.Value);
                if (quot != null)
                {
                    customerNo = quot.CustomerNo;
                }
            }
            var qCustomers = Context.Customer.AsQueryable();
            if (customerNo.HasValue)
            {
                // The order's or quotation's own customer stays in the list even if inactive, so
                // an existing document can still show its customer.
                qCustomers = qCustomers.Where(x => x.IsActive || x.CustomerNo == customerNo);
            }
            else
            {
                qCustomers = qCustomers.Where(x => x.IsActive);
            }
            var list = qCustomers.Select(x => new Common.SimpleItemList {
                ItemValue = x.CustomerNo.ToString(),
                ItemText = x.CustomerShortName,
                Addition1 = x.SearchKey
            }).ToList();
            // The search key is appended in memory after the query. For example, "ABC" with key
            // "abc" becomes "ABC 「abc」"; an empty key leaves the text unchanged.
            foreach (var item in list)
            {
                if (!string.IsNullOrEmpty(item.Addition1))
                {
                    item.ItemText = string.Format("{0} 「{1}」", item.ItemText, item.Addition1);
                }
            }
            result.Data = new
            {
                list = list
            };
            return result;
        }

        /// <summary>
        /// 复制订单明细的内容（不含主键、订单编号与导航属性），用于以旧订单为底新建订单
        /// </summary>
        private void CopyOrderDetail(OrderDetail target, OrderDetail source)
        {
            target.Detail = source.Detail;
            target.DetailText = source.DetailText;
            target.Category = source.Category;
            target.CategoryName = source.CategoryName;
            target.ReportCategory = source.ReportCategory;
            target.Number = source.Number;
            target.Price = source.Price;
            // Amount is copied as stored, not recomputed from Number and Price.
            target.Amount = source.Amount;
            target.Memo = source.Memo;
            target.OrderName = source.OrderName;
            target.PriceUnitId = source.PriceUnitId;
            target.MaterialId = source.MaterialId;
            target.MaterialCostPrice = source.MaterialCostPrice;
            target.MaterialName = source.MaterialName;
            target.StockNumber = source.StockNumber;
            target.Technic = source.Technic;
            target.TechnicText = source.TechnicText;
        }

        /// <summary>
        /// 外协订单编号前缀
        /// </summary>
        private const string FactoryOrderNoBiginPrefix = "G";

        /// <summary>
        /// 新外协订单号：G 加交易日期 yyyyMMdd 加三位流水号（当日已有最大流水号加1），如 G20260105003
        /// </summary>
        private string GetNewFactoryOrderNo(DateTime transactionDate)
        {
            string prefix = FactoryOrderNoBiginPrefix + transactionDate.ToString("yyyyMMdd");
            // Every number already issued for that day is loaded into a list, and NextSerialNo
            // derives the next number from that list and the prefix.
            return NextSerialNo(prefix, Context.FactoryOrder.Where(m => m.FactoryOrderNo.StartsWith(prefix)).Select(m => m.FactoryOrderNo).ToList());
        }
    }
}
