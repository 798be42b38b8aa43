/*
 * Updates an existing quotation from two JSON payloads, one for header fields and one for detail
 * rows, and builds a per-customer outstanding-balance query over active orders.
 * QuotationSimpleUpdate loads the quotation, may add a log entry, copies and rounds header values,
 * and then merges detail rows by Id. Rows with Id 0 are inserted, stored rows whose Id matches are
 * updated, and stored rows missing from the payload are deleted, all committed by one SaveChanges.
 * The result is reported as errCode 0, 1 or 2 in the JSON data. DataListPaidDebt filters orders by
 * an optional date range whose end day is included and groups them by CustomerNo.
 */
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class OrderController : BaseController
    {
        [Permission(PermissionNo = "P0113", IsJson = true), HttpPost]
        public JsonResult QuotationSimpleUpdate(string BasicInfo, string orderDetails)
        {
            var jsonResult = new JsonResult();
            var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            // JavaScriptSerializer turns BasicInfo into the header object and orderDetails into
            // the list of rows that the merge below treats as the full desired set.
            var order = serializer.Deserialize(BasicInfo, typeof(QuotationItem)) as QuotationItem;
            var orderDetailList = serializer.Deserialize(orderDetails, typeof(List<QuotationDetail>)) as List<QuotationDetail>;

            var quotation = Context.Quotation.Where(m => m.Id == order.Id).FirstOrDefault();
            // errCode 1 means no stored quotation has the posted Id, and nothing is changed.
            if (quotation == null) { jsonResult.Data = new { errCode = 1, message = MSG_NoEntityFound }; return jsonResult; }

            // This runs before Amount is overwritten below, so LogQuotation receives the stored
            // amount and the new RealAmount. An entry is only added when it returns one.
            var quotationLog = LogQuotation(order.Id, quotation.Amount, order.RealAmount);
            if (quotationLog != null)
            {
                Context.QuotationLog.Add(quotationLog);
            }

            quotation.CustomerNo = order.CustomerNo;
            // A selected CustomerNo clears the free-text name. Without one, the typed name is kept
            // only if no customer has it as full or short name; otherwise errCode 2 is returned
            // before SaveChanges runs.
            if (order.CustomerNo.HasValue)
            {
                quotation.CustomerName = null;
            }
            else
            {
                if (Context.Customer.Where(m => m.CustomerFullName == order.CustomerName || m.CustomerShortName == order.CustomerName).FirstOrDefault() != null)
                {
                    jsonResult.Data = new { errCode = 2, message = "已存在相同名称的客户。请通过自动提示菜单选择客户。" }; return jsonResult;
                }
                quotation.CustomerName = order.CustomerName;
            }

            quotation.Contact = order.Contact;
            // Math.Round on decimal defaults to banker's rounding, so 2.345 becomes 2.34 and 2.355
            // becomes 2.36. The nullable fees and the discount stay null when they are not sent.
            quotation.Amount = Math.Round(order.RealAmount, 2);
            quotation.Discount = order.Discount.HasValue ? Math.Round(order.Discount.Value, 2) : (decimal?)null;
            quotation.MarketAmount = Math.Round(order.MarketAmount, 2);
            quotation.FeeInstallation = order.FeeInstallation.HasValue ? Math.Round(order.FeeInstallation.Value, 2) : (decimal?)null;
            quotation.FeeDelivery = order.FeeDelivery.HasValue ? Math.Round(order.FeeDelivery.Value, 2) : (decimal?)null;
            quotation.FeeDesign = order.FeeDesign.HasValue ? Math.Round(order.FeeDesign.Value, 2) : (decimal?)null;
            quotation.FeeOther = order.FeeOther.HasValue ? Math.Round(order.FeeOther.Value, 2) : (decimal?)null;
            quotation.QuotationDate = order.QuotationDate;
            quotation.Memo = order.Memo;

            SetQuotationTaxInfo(order, quotation);

            // All materials are loaded once so that each row's cost lookup runs in memory instead
            // of issuing a query.
            var materialList = Context.Material.ToList();
            foreach (var d in orderDetailList)
            {
                // Id 0 marks a row the client added. Its MaterialCostPrice is the material's
                // CostPrice plus the technic price, and it is set only when a material is chosen.
                if (d.Id == 0)
                {
                    var detail = new QuotationDetail
                    {
                        Detail = d.Detail,
                        QuotationName = d.QuotationName,
                        DetailText = d.DetailText,
                        Category = d.Category,
                        CategoryName = d.Category,
                        ReportCategory = d.ReportCategory,
                        Number = d.Number,
                        StockNumber = d.StockNumber,
                        Price = d.Price,
                        Amount = d.Amount,
                        Memo = d.Memo,
                        MaterialId = d.MaterialId,
                        PriceUnitId = d.PriceUnitId,
                        Technic = d.Technic,
                        TechnicText = d.TechnicText
                    };
                    if (detail.MaterialId.HasValue)
                    {
                        detail.MaterialCostPrice = materialList.FirstOrDefault(m => m.Id == detail.MaterialId).CostPrice + GetTechnicPriceFromTechnicObject(detail.MaterialId, detail.Technic);
                    }

                    quotation.QuotationDetail.Add(detail);
                }
                else
                {
                    // A non-zero Id with no stored row on this quotation is skipped without any
                    // effect.
                    var detail = quotation.QuotationDetail.FirstOrDefault(m => m.Id == d.Id);
                    if (detail != null)
                    {
                        if (d.MaterialId != null)
                        {
                            // The stored MaterialId and Technic are compared before the
                            // assignments below overwrite them, so cost is only recomputed when
                            // one of them changed. A cleared material sets the cost to 0.
                            if (detail.MaterialId != d.MaterialId || detail.Technic != d.Technic)
                            {
                                detail.MaterialCostPrice = materialList.FirstOrDefault(m => m.Id == d.MaterialId).CostPrice + GetTechnicPriceFromTechnicObject(d.MaterialId, d.Technic);
                            }
                        }
                        if (d.MaterialId == null) detail.MaterialCostPrice = 0;

                        detail.QuotationName = d.QuotationName;
                        detail.Detail = d.Detail;
                        detail.DetailText = d.DetailText;
                        detail.Category = d.Category;
                        detail.CategoryName = d.Category;
                        detail.ReportCategory = d.ReportCategory;
                        detail.MaterialId = d.MaterialId;
                        detail.Number = d.Number;
                        detail.StockNumber = d.StockNumber;
                        detail.Price = d.Price;
                        detail.Amount = d.Amount;
                        detail.Memo = d.Memo;
                        detail.PriceUnitId = d.PriceUnitId;
                        detail.Technic = d.Technic;
                        detail.TechnicText = d.TechnicText;
                    }
                }
            }

            // Rows to delete are collected first and removed after the loop, because removing them
            // while enumerating QuotationDetail would change that collection mid-loop. New rows
            // still have Id 0 and are never selected.
            var needRemove = new List<QuotationDetail>();
            foreach (var d in quotation.QuotationDetail)
            {
                if (d.Id > 0)
                {
                    var record = orderDetailList.FirstOrDefault(m => m.Id == d.Id);
                    if (record == null) { needRemove.Add(d); }
                }
            }
            foreach (var d in needRemove)
                Context.QuotationDetail.Remove(d);

            // The header name becomes the comma-joined names of the detail rows, leaving out rows
            // whose name equals the literal shown.
            quotation.QuotationName = string.Join(",", quotation.QuotationDetail.Where(m => m.QuotationName != "小计").Select(m => m.QuotationName).ToList());

            try
            {
                Context.SaveChanges();
                // errCode 0 is set only after SaveChanges succeeds.
                jsonResult.Data = new { errCode = 0 };
            }
            catch (Exception exc)
            {
                throw exc;
            }

            return jsonResult;
        }

        private IQueryable<OrderArrearsItem> DataListPaidDebt(string startDate, string finishedDate)
        {
            var paid = 3.ToString();

            // Keeps active orders whose PaymentStatus is not the string "3".
            var recordList = Context.Order.Where(m => m.IsActive && m.PaymentStatus != paid);

            if (!string.IsNullOrEmpty(startDate)) { var startDate_ = DateTime.Parse(startDate); recordList = recordList.Where(m => m.TransactionDate >= startDate_); }
            if (!string.IsNullOrEmpty(finishedDate))
            {
                // The end date is parsed to midnight, moved forward one day and back one
                // millisecond, so an end date of day D covers up to 23:59:59.999 on D.
                var finishedDate_ = DateTime.Parse(finishedDate);
                finishedDate_ = finishedDate_.AddDays(1);
                finishedDate_ = finishedDate_.AddMilliseconds(-1);
                recordList = recordList.Where(m => m.TransactionDate <= finishedDate_);
            }

            // Each customer's Amount is the sum of order Amount minus Paid, with a missing Paid
            // counted as 0. Orders of 100 with 30 paid and 50 unpaid give 120 with Number 2.
            // Customers are sorted by that balance in descending order, and the name comes from
            // the group's first order.
            return recordList
                .GroupBy(m => m.CustomerNo)
                .Select(m => new OrderArrearsItem
                {
                    CustomerNo = m.Key,
                    Amount = m.Sum(n => n.Amount - (n.Paid.HasValue ? n.Paid.Value : 0m)),
                    Number = m.Count(),
                    CustomerName = m.FirstOrDefault().Customer.CustomerFullName
                })
                .OrderByDescending(m => m.Amount);
        }
    }
}
