/*
 * Edits, converts and deletes quotations through JSON POST actions on the order controller.
 * QuotationUpdate parses a header and a list of detail rows from JSON and logs the amount change.
 * It then overwrites the header and inserts, updates or removes detail rows so the stored set
 * matches the request, all saved with one SaveChanges. QuotationConvert copies a stored quotation,
 * its details and a log entry into a new order, finding or creating the customer, saves it, and
 * then removes the quotation through DeleteQuotationOnlyForQuotationModule. QuotationDelete calls
 * that helper directly, and every action answers with an object carrying a numeric Code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Utilities;
using Com._welnoza.ClientWeb.Common;
using System.Data.Common;
using System.Data.SqlClient;
using System.Web.Script.Serialization;
using System.Runtime.CompilerServices;

namespace Com._welnoza.ClientWeb.Controllers
{
    /// <summary>
    /// This page involves both quotations and orders, because converting a quotation to an order
    /// would influence many other tables.
    /// </summary>
    public partial class OrderController : BaseController
    {
        /// <summary>
        /// Quotation modify - v1.9.2 2017.05.08
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] // v1.9.9
        [HttpPost]
        [Com._welnoza.ClientWeb.Utilities.Permission(PermissionNo = "P0113", IsJson = true)] // v1.5.5.3
        public JsonResult QuotationUpdate(string BasicInfo, string orderDetails)
        {
            JsonResult Result = new JsonResult();

            JavaScriptSerializer serializer = new JavaScriptSerializer();
            // Both form values are JSON strings: BasicInfo holds the header, and orderDetails
            // holds the complete list of detail rows the quotation should end up with.
            QuotationItem order = serializer.Deserialize(BasicInfo, typeof(QuotationItem)) as QuotationItem;

            List<QuotationDetail> details = serializer.Deserialize(orderDetails, typeof(List<QuotationDetail>)) as List<QuotationDetail>;

            // The quotation is loaded through Context, so the changes below are tracked and
            // written by the single SaveChanges further down.
            var quotation = Context.Quotation.FirstOrDefault(q => q.Id == order.Id);
            if (quotation == null)
            {
                Result.Data = new { Code = 1, Message = MSG_NoEntityFound };
                return Result;
            }

            // This runs before Amount is overwritten below, so the log receives the stored amount
            // and the new RealAmount. The log is only queued when LogQuotation returns an entry.
            QuotationLog log = LogQuotation(order.Id, quotation.Amount, order.RealAmount);
            if (log != null)
            {
                Context.QuotationLog.Add(log);
            }

            // v2.0 新增 2017.08.11
            quotation.CustomerNo = order.CustomerNo;
            // A chosen customer number clears the free-text name. Without a number, the typed name
            // must not match any existing customer's full or short name, or the action returns
            // Code 2 before anything is saved.
            if (order.CustomerNo != null)
            {
                quotation.CustomerName = null;
            }
            else
            {
                var customer = Context.Customer.FirstOrDefault(c => c.CustomerFullName == order.CustomerName || c.CustomerShortName == order.CustomerName);
                if (customer != null)
                {
                    Result.Data = new { Code = 2, Message = "客户数据已存在，请从对应客户的报价单中修改单据。" };
                    return Result;
                }
                quotation.CustomerName = order.CustomerName;
            }

            #region 更改旧头数据
            quotation.CustomerNo = order.CustomerNo;
            quotation.Contact = order.Contact;
            // Money values are rounded to two places, so 12.3456 is stored as 12.35. Nullable fees
            // and the discount stay null instead of becoming zero.
            quotation.Amount = Math.Round(order.RealAmount, 2);
            quotation.Discount = order.Discount == null ? null : (decimal?)Math.Round(order.Discount.Value, 2);
            quotation.MarketAmount = Math.Round(order.MarketAmount, 2);
            quotation.FeeInstallation = order.FeeInstallation == null ? null : (decimal?)Math.Round(order.FeeInstallation.Value, 2); ;
            quotation.FeeDelivery = order.FeeDelivery == null ? null : (decimal?)Math.Round(order.FeeDelivery.Value, 2); ;
            quotation.FeeDesign = order.FeeDesign == null ? null : (decimal?)Math.Round(order.FeeDesign.Value, 2); ;
            quotation.FeeOther = order.FeeOther == null ? null : (decimal?)Math.Round(order.FeeOther.Value, 2); ;
            quotation.QuotationDate = order.QuotationDate;
            quotation.Memo = order.Memo;
            SetQuotationTaxInfo(order, quotation);
            #endregion 更改旧头数据

            #region 更改旧细数据并追加新细数据
            // All materials are read once into memory, so the cost lookups inside the loop do not
            // query the database for each row.
            var materials = Context.Material.ToList();
            foreach (var d in details)
            {
                // An Id of 0 marks a row the client added. Rows already stored have positive Ids,
                // which the deletion pass below relies on.
                if (d.Id == 0) // 新增的数据
                {
                    var detailItem = new QuotationDetail
                    {
                        Detail = d.Detail,
                        QuotationName = d.QuotationName,
                        DetailText = d.DetailText,
                        Category = d.Category,
                        CategoryName = d.Category, // 如果不进入产品参数的话，category值拿来当productListId使用。
                        ReportCategory = d.ReportCategory,

                        Number = d.Number,
                        Price = d.Price,
                        Amount = d.Amount,
                        Memo = d.Memo,

                        MaterialId = d.MaterialId,
                        StockNumber = d.StockNumber,
                        PriceUnitId = d.PriceUnitId,

                        Technic = d.Technic,
                        TechnicText = d.TechnicText
                    };
                    // The cost is the material's CostPrice plus the technic price for that
                    // material, so 1.20 and 0.30 give 1.50. Rows without a material get no cost
                    // set.
                    if (detailItem.MaterialId != null)
                    {
                        var unprocessedMat = materials.FirstOrDefault(m => m.Id == d.MaterialId);
                        decimal techPrice = GetTechnicPriceFromTechnicObject(detailItem.MaterialId, detailItem.Technic);
                        detailItem.MaterialCostPrice = unprocessedMat.CostPrice + techPrice; // v1.8.9 版本开始读取纸张单价表CostPrice
                    }
                    quotation.QuotationDetail.Add(detailItem);
                }
                else
                {
                    // Rows are matched only against this quotation's own details. A posted Id that
                    // belongs to no row here is skipped without error.
                    var dbRecord = quotation.QuotationDetail.FirstOrDefault(detail => detail.Id == d.Id); // v1.8.8 变更foreach逻辑
                    if (dbRecord != null)
                    {
                        // The cost is recomputed only when the material or technic changed, so an
                        // unchanged row keeps the cost it was saved with. The comparison reads
                        // dbRecord's old MaterialId and Technic, which is why it must run before
                        // these fields are overwritten below.
                        if (d.MaterialId != null && (dbRecord.MaterialId != d.MaterialId || dbRecord.Technic != d.Technic))
                        {
                            // 如果productList发生了改变，那么resetMaterialCost
                            var unprocessedMat = materials.FirstOrDefault(m => m.Id == d.MaterialId);
                            decimal techPrice = GetTechnicPriceFromTechnicObject(d.MaterialId, d.Technic);
                            dbRecord.MaterialCostPrice = unprocessedMat.CostPrice + techPrice; // v1.8.9 版本开始读取纸张单价表CostPrice
                        }
                        // Clearing the material resets the cost to 0.
                        if (d.MaterialId == null)
                        {
                            dbRecord.MaterialCostPrice = 0;
                        }

                        dbRecord.QuotationName = d.QuotationName;
                        dbRecord.Detail = d.Detail;
                        dbRecord.DetailText = d.DetailText;
                        dbRecord.Category = d.Category;
                        // CategoryName is filled from Category, the same as for new rows.
                        dbRecord.CategoryName = d.Category;
                        dbRecord.ReportCategory = d.ReportCategory;

                        dbRecord.Number = d.Number;
                        dbRecord.Price = d.Price;
                        dbRecord.Amount = d.Amount;
                        dbRecord.Memo = d.Memo;

                        dbRecord.MaterialId = d.MaterialId;
                        dbRecord.StockNumber = d.StockNumber;
                        dbRecord.PriceUnitId = d.PriceUnitId;

                        dbRecord.Technic = d.Technic;
                        dbRecord.TechnicText = d.TechnicText;
                    }
                }
            }

            // 对数据库中还存在，但是请求中不存在的细数据，进行删除操作
            var deletedList = new List<QuotationDetail>();
            // Rows added in this request still have Id 0, and the Id > 0 test keeps them from
            // being treated as missing. Stored rows whose Id is absent from the request are
            // collected first. Removing them while iterating quotation.QuotationDetail could
            // change that collection during enumeration.
            foreach (var item in quotation.QuotationDetail)
            {
                if (item.Id > 0 && details.FirstOrDefault(d => d.Id == item.Id) == null)
                {
                    deletedList.Add(item);
                }
            }
            foreach (var item in deletedList)
            {
                Context.QuotationDetail.Remove(item);
            }
            #endregion 更改旧细数据并追加新细数据

            // 刷新quotationName
            quotation.QuotationName = string.Join("、", quotation.QuotationDetail.Where(q => q.Category != "折扣" || q.Detail != "折扣").Select(q => q.QuotationName).ToList());

            // The names of the detail rows are joined with "、". A row is left out only when both
            // its Category and its Detail equal "折扣".
            try
            {
                // The log, header, detail inserts, updates and removals are all written by this
                // one call.
                Context.SaveChanges();

                // The save has already succeeded at this point. Code 9 instead of 0 only tells the
                // client that the user lacks the _TemplateQuotationCommunity permission.
                if (GetLoginUser().PermissionList.Contains(Com._welnoza.ClientWeb.Utilities.PermissionIdBase._TemplateQuotationCommunity))
                {
                    Result.Data = new { Code = 0 };
                }
                else
                {
                    Result.Data = new { Code = 9 }; // 没有财务报价单权限提示
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return Result;
        }

        /// <summary>
        /// Convert a quotation into an order - v1.9.2 2017.05.08
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)] // v1.9.9
        [HttpPost]
        [Com._welnoza.ClientWeb.Utilities.Permission(PermissionNo = "P0113", IsJson = true)] // v1.5.5.3
        public JsonResult QuotationConvert(int Id)
        {
            JsonResult Result = new JsonResult();
            // Convert works from the stored quotation alone, so any unsaved edits on the client
            // are not included.
            var orignialQ = Context.Quotation.FirstOrDefault(o => o.Id == Id);
            if (orignialQ == null)
            {
                Result.Data = new { Code = 1, Message = MSG_NoEntityFound };
                return Result;
            }

            // One timestamp is shared by the order, its details, its log and any new customer, so
            // all of their dates match exactly.
            DateTime now = DateTime.Now;

            // Header amounts, fees, discount and tax values are copied unchanged from the
            // quotation. The order starts unpaid, not invoiced, approved, and in the status
            // flagged IsBegin.
            Order order = new Order
            {
                OrderNo = GetNewOrderNo(now),
                OrderName = orignialQ.QuotationName,
                ContactNo = orignialQ.ContactNo,
                Contact = orignialQ.Contact,
                
                PaymentStatus = ((int)OrderPaymentStatus.未支付).ToString(), // 新建订单改动4处，尽量保证字段值与业务说明的准确度高
                Amount = orignialQ.Amount,
                Creator = orignialQ.Creator,
                CreatedTime = now,
                TransactionDate = now,
                IsActive = true,
                OrderTemplate = "", // 旧数据库里是空表，所以这里暂时空下来。
                Memo = orignialQ.Memo,
                OrderStatusNo = Context.OrderStatus.FirstOrDefault(os => os.IsBegin == true).StatusNo,
                QueryCode = GetOrderQueryNo(),
                Approved = true, // v1.8.0 全部变成无须审核
                IsDelivery = true, // v1.8.0 全部变成无须审核
                TemplateNo = orignialQ.TemplateNo,
                Discount = orignialQ.Discount,
                MarketAmount = orignialQ.MarketAmount,
                FeeInstallation = orignialQ.FeeInstallation,
                FeeDelivery = orignialQ.FeeDelivery,
                FeeDesign = orignialQ.FeeDesign,
                FeeOther = orignialQ.FeeOther,
                RecordChannel = (int)OrderRecordChannel.PC网页,
                CreatorId = orignialQ.CreatorId,
                IsInvoiced = false,
                EditModel = orignialQ.EditModel, // v1.6.8
                WidthUnit = orignialQ.WidthUnit, // v1.7

                // v1.9 新增 - begin 2017.06.30
                TaxType = orignialQ.TaxType,
                TaxRatio = orignialQ.TaxRatio,
                FeeTax = orignialQ.FeeTax,
                TaxAmount = orignialQ.TaxAmount
                // v1.9 新增 - end
            };

            Customer customerIfNotExists = null;
            // The customer is resolved in three ways. A stored customer number is used as is.
            // Otherwise the free-text name is matched against existing full or short names.
            // Failing that, a new customer is built from the name with no login and a zero
            // balance.
            if (orignialQ.CustomerNo != null)
            {
                order.CustomerNo = orignialQ.CustomerNo.Value;
            }
            else
            {
                var customer = Context.Customer.FirstOrDefault(c => c.CustomerFullName == orignialQ.CustomerName || c.CustomerShortName == orignialQ.CustomerName);
                if (customer != null)
                {
                    order.CustomerNo = customer.CustomerNo;
                }
                else
                {
                    // 遇到报价单里填写了客户名，而没有选择，则根据报价单信息生成一个新客户并返回其记录
                    customerIfNotExists = new Customer()
                    {
                        CustomerFullName = orignialQ.CustomerName,
                        CustomerShortName = orignialQ.CustomerName,
                        IsOrganization = true,
                        IsActive = true,
                        CreatedDate = now,
                        LoginId = GetCustomerLoginId(),
                        CanLogin = false,
                        Balance = 0,
                        UseBalanceFirst = false
                    };
                }
            }

            // Each detail keeps the MaterialCostPrice saved on the quotation rather than
            // recomputing it from current material prices.
            foreach (var qd in orignialQ.QuotationDetail)
            {
                var orderDetail = new OrderDetail()
                {
                    OrderNo = order.OrderNo,
                    Detail = qd.Detail,
                    DetailText = qd.DetailText,
                    Category = qd.Category,
                    CategoryName = qd.CategoryName,
                    ReportCategory = qd.ReportCategory,
                    Number = qd.Number,
                    Price = qd.Price,
                    Amount = qd.Amount,
                    Memo = qd.Memo,
                    CreateTime = now,
                    OrderName = qd.QuotationName,
                    PriceUnitId = qd.PriceUnitId,
                    MaterialId = qd.MaterialId,
                    StockNumber = qd.StockNumber,
                    MaterialCostPrice = qd.MaterialCostPrice, // v1.7.2 新增订单详细表（OrderDetail) CostPriceOverall 总成本 数据填充。
                    MaterialName = qd.MaterialName,
                    Technic = qd.Technic, // v1.8.1 新增 工艺根目录Id jSon
                    TechnicText = qd.TechnicText // v1.8.1
                };

                order.OrderDetail.Add(orderDetail);
            }

            var orderLogItem = new OrderLog()
            {
                OrderNo = order.OrderNo,
                UserName = order.Creator,
                Operation = "报价单【" + orignialQ.CustomerName + "_" + orignialQ.QuotationName + "】转订单",
                LogDate = now,
                IsPublic = true
            };
            order.OrderLog.Add(orderLogItem);

            // When a customer is created, the order is attached through that customer's Order
            // collection and only the customer is added. Saving then inserts both, and the order
            // is linked to the new customer by that relation instead of a number set here.
            if (customerIfNotExists != null)
            {
                customerIfNotExists.Order.Add(order);
                Context.Customer.Add(customerIfNotExists);
            }
            else
            {
                Context.Order.Add(order);
            }

            try
            {
                // The order is saved first and the quotation is deleted afterwards in separate
                // commands. If the deletion throws, the saved order remains, and the exception is
                // rethrown after it. The helper's return value is ignored, because the quotation
                // was found above.
                Context.SaveChanges();
                DeleteQuotationOnlyForQuotationModule(Id);
                Result.Data = new { Code = 0, OrderNo = order.OrderNo };
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return Result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Com._welnoza.ClientWeb.Utilities.Permission(PermissionNo = "P0113", IsJson = true)]
        [HttpPost]
        public JsonResult QuotationDelete(int Id)
        {
            JsonResult Result = new JsonResult();
            string errorMessage = string.Empty;
            // Any nonzero result from the helper, which only happens when no quotation has this
            // Id, is reported as Code 1.
            int res = DeleteQuotationOnlyForQuotationModule(Id);
            if (res != 0)
            {
                Result.Data = new { Code = 1, Message = MSG_NoEntityFound };
            }
            else
            {
                Result.Data = new { Code = 0 };
            }
            return Result;
        }

        /// <summary>
        /// Modification - v1.8.8
        /// </summary>
        /// <param name="Id"></param>
        /// <returns>
        /// 0 - OK
        /// 1 - Entity not found
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)] // v1.9.9
        private int DeleteQuotationOnlyForQuotationModule(int Id)
        {
            // The lookup only decides between results 1 and 0. The rows are removed by raw SQL,
            // which the change tracker does not see.
            var entity = Context.Quotation.FirstOrDefault(q => q.Id == Id);
            if (entity == null)
            {
                return 1;
            }

            // Log rows go first, then detail rows, then the quotation itself, so no child row
            // still refers to the quotation when it is deleted.
            string sql = @"DELETE FROM [dbo].[QuotationLog] WHERE [QuotationId] = @Id;";
            DbParameter[] parameters = { new SqlParameter { ParameterName = "@Id", Value = Id }, };
            Context.Database.ExecuteSqlCommand(sql, parameters);

            sql = @"DELETE FROM [dbo].[QuotationDetail] WHERE [QuotationId] = @Id;";
            // A new parameter array is built for each command because a SqlParameter can belong to
            // only one command's parameter collection at a time.
            parameters = new DbParameter[] { new SqlParameter { ParameterName = "@Id", Value = Id }, };
            Context.Database.ExecuteSqlCommand(sql, parameters);

            sql = @"DELETE FROM [dbo].[Quotations] WHERE [Id] = @Id";
            parameters = new DbParameter[] { new SqlParameter { ParameterName = "@Id", Value = Id }, };
            Context.Database.ExecuteSqlCommand(sql, parameters);

            // This saves any other changes still pending in Context. The three DELETE statements
            // above have already run on their own.
            Context.SaveChanges();

            return 0;
        }
    }
}
