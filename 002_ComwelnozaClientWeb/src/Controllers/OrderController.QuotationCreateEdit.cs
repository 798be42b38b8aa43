/*
 * Serves the quotation pages of the order controller: a JSON price lookup for a material, a paged
 * quotation list, create and edit forms, and the JSON post that saves a new quotation. Create and
 * edit both render the QuotationEdit view, and edit hands the quotation's details to the page as a
 * JSON string. The save path parses the posted header and detail JSON, builds a Quotation with its
 * details and one log entry, and writes them with a single SaveChanges. JSON callers tell outcomes
 * apart by ReturnValue: 0 means success, 1 means no new detail rows, and 2 means the typed
 * customer name is already taken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Model;
using System.Data.Entity.Validation;
using System.Data.SqlClient;
using System.Web.Security;
using System.Data;
using System.Data.Entity;
using System.Web.Script.Serialization;
using System.Xml.Serialization;
using Com._welnoza.ClientWeb.Utilities;

namespace Com._welnoza.ClientWeb.Controllers
{
    [Authorization]
    public partial class OrderController : BaseController
    {
        /// <summary>
        /// Each price is looked up only when its key is given. A missing key, a missing row or a
        /// null SailPrice gives 0. For example, a CustomerNo with a SailPrice of 58 and no
        /// FactoryNo returns CustomerPrice 58 and FactoryPrice 0. ReturnValue is 0 in every case.
        /// </summary>
        [Permission(PermissionNo = "P0000")]
        public JsonResult GetCustomerAndFactoryPrice(int? CustomerNo, int? FactoryNo, int MaterialId)
        {
            var jr = new JsonResult();
            // MVC refuses to send a JsonResult to a GET request unless AllowGet is set, so this
            // line lets the price lookup be called by GET.
            jr.JsonRequestBehavior = JsonRequestBehavior.AllowGet;
            CustomerMaterial customerPrice = null;
            if (CustomerNo.HasValue)
            {
                customerPrice = Context.CustomerMaterial.FirstOrDefault(e => e.CustomerNo == CustomerNo && e.MaterialId == MaterialId);
            }
            FactoryMaterial factoryPrice = null;
            if (FactoryNo.HasValue)
            {
                factoryPrice = Context.FactoryMaterial.FirstOrDefault(e => e.FactoryNo == FactoryNo && e.MaterialId == MaterialId);
            }
            jr.Data = new
            {
                ReturnValue = 0,
                CustomerPrice = customerPrice == null || !customerPrice.SailPrice.HasValue ? 0 : customerPrice.SailPrice,
                FactoryPrice = factoryPrice == null || !factoryPrice.SailPrice.HasValue ? 0 : factoryPrice.SailPrice
            };
            return jr;
        }

        #region 报价单
        /// <summary>
        /// 报价单列表
        /// </summary>
        /// <param name="sCustomerName"></param>
        /// <param name="sBeginDate"></param>
        /// <param name="sEndDate"></param>
        /// <param name="sKey"></param>
        /// <param name="page"></param>
        /// <returns></returns>
        [Permission(PermissionNo = "P0113")]
        public ActionResult QuotationList(string sCustomerName, string sBeginDate, string sEndDate, string sKey, string page)
        {
            QuotationList viewModel = new QuotationList();
            // GetPagerConfig turns the page string into the current page and page size that the
            // skip and take below use.
            PagerConfig pc = GetPagerConfig(page);

            // 搜索条件
            viewModel.RouterDirectory.Add("sCustomerName", sCustomerName);
            // The filter values are kept on the view model next to the pager, so the list view
            // gets the same search terms that produced this page.
            viewModel.RouterDirectory.Add("sBeginDate", sBeginDate);
            viewModel.RouterDirectory.Add("sEndDate", sEndDate);
            viewModel.RouterDirectory.Add("sKey", sKey);

            var list = GetQuotations(sCustomerName, sBeginDate, sEndDate, sKey);

            // The total is counted over the whole filtered query before paging, so it covers every
            // match and not just the rows on this page.
            pc.TotalRecord = list.Count();

            // Pages start at 1. With page size 20, page 1 skips 0 rows and page 3 skips 40 rows
            // and takes rows 41 to 60.
            int Skip_Count = (pc.CurrentPage - 1) * pc.PageSize;
            var dataList = list.Skip(Skip_Count).Take(pc.PageSize);

            viewModel.PagerConfig = pc;
            viewModel.Quotations = dataList.ToList();

            return View(viewModel);
        }


        /// <summary>
        /// 新建报价单
        /// </summary>
        /// <returns></returns>
        [Permission(PermissionNo = "P0113")]
        [HttpGet]
        public ActionResult QuotationCreate(string Id)
        {
            QuotationModel viewModel = new QuotationModel();
            // The new quotation gets the current order template and today's date, and
            // InitViewModel fills the dropdown lists.
            OrderTemplateModel orderTemplate = GetOrderTemplate();

            // 初始化下拉表值
            InitViewModel(viewModel);
            // 设置模板
            viewModel.OrderTemplateString = orderTemplate.Template;
            viewModel.TemplateNo = orderTemplate.TemplateNo;
            viewModel.QuotationDate = DateTime.Now;

            if (!string.IsNullOrEmpty(Id))
            {
                // A non-numeric Id makes int.Parse throw. An unknown numeric Id leaves the
                // customer and contact fields blank, so the form starts as a fresh quotation.
                int qId = int.Parse(Id);
                var quotations = Context.Quotation.FirstOrDefault(e => e.Id == qId);
                if (quotations != null)
                {
                    viewModel.CustomerNo = quotations.CustomerNo;
                    viewModel.ContactNo = quotations.ContactNo;
                    viewModel.Contact = quotations.Contact;
                }

            }

            // Create reuses the QuotationEdit view, so both actions fill one form from a
            // QuotationModel.
            return View("QuotationEdit", viewModel);
        }

        /// <summary>
        /// 修改报价单
        /// </summary>
        /// <returns></returns>
        [Permission(PermissionNo = "P0113")]
        [HttpGet]
        public ActionResult QuotationEdit(int Id, string GoBackURL)
        {
            QuotationModel viewModel = new QuotationModel();

            if (!string.IsNullOrEmpty(GoBackURL))
            {
                var serializer = new JavaScriptSerializer();
                // GoBackURL arrives as a JSON-encoded JsUrl and GetUrl turns it into a URL. An
                // empty value is passed to the view unchanged.
                var jsUrl = (serializer.Deserialize(GoBackURL, typeof(JsUrl))) as JsUrl;
                GoBackURL = GetUrl(jsUrl);
            }
            viewModel.BackURL = GoBackURL;

            var dbOrder = Context.Quotation.Where(e => e.Id == Id).FirstOrDefault();

            // FirstOrDefault returns null for an unknown Id, and then the page is not found.
            if (dbOrder == null)
            {
                return HttpNotFound();
            }
            // The template string is set only when the quotation has an OrderTemplate. Otherwise
            // it keeps the model's default.
            if (dbOrder.OrderTemplate != null)
            {
                viewModel.OrderTemplateString = dbOrder.OrderTemplate.Template;
            }

            // Entity values are bound first, then the dropdowns are filled, and then the customer
            // dropdown is checked for this quotation Id.
            viewModel.BindFromOrderEntity(dbOrder);
            InitViewModel(viewModel);
            CheckAndFillCustomerDdl(null, Id, viewModel.DdlCustomer);
            viewModel.QuotationId = Id;
            // hContactNo is copied after binding, so it holds the stored contact number of the
            // quotation.
            viewModel.hContactNo = viewModel.ContactNo;


            viewModel.OrderDetailString = "";

            // Each detail is flattened before serialization, so the JSON sent to the page holds
            // only column values.
            var list = viewModel.QuotationDetail.Select(e =>
            {
                return DetailWithoutLinks(e);
            }).ToList();

            var js = new JavaScriptSerializer();
            viewModel.OrderDetailString = js.Serialize(list);


            return View(viewModel);
        }

        /// <summary>
        /// 报价单明细的副本，只有字段没有导航属性（序列化给页面时不会循环引用）
        /// </summary>
        private static QuotationDetail DetailWithoutLinks(QuotationDetail e)
        {
            // Every column is listed by hand. A field added to QuotationDetail will not reach the
            // page until it is added here too.
            return new QuotationDetail
            {
                Id = e.Id, QuotationId = e.QuotationId, Detail = e.Detail, DetailText = e.DetailText, Category = e.Category, CategoryName = e.CategoryName,
                ReportCategory = e.ReportCategory, Number = e.Number, Price = e.Price, Amount = e.Amount, Memo = e.Memo, QuotationName = e.QuotationName,
                PriceUnitId = e.PriceUnitId, MaterialId = e.MaterialId, MaterialCostPrice = e.MaterialCostPrice, MaterialName = e.MaterialName,
                StockNumber = e.StockNumber, Technic = e.Technic, TechnicText = e.TechnicText, IsReportPrint = e.IsReportPrint
            };
        }

        /// <summary>
        /// 添加新报价单
        /// </summary>
        /// <param name="BasicInfo">提交的报价单基本信息</param>
        /// <param name="orderDetails">提交的报价单详细信息</param>
        /// <returns></returns>
        [Permission(PermissionNo = "P0113", IsJson = true)]
        [HttpPost]
        public JsonResult QuotationAdd(string BasicInfo, string orderDetails)
        {
            var jr = new JsonResult();
            var js = new JavaScriptSerializer();
            // The detail list is parsed before the try block. The header JSON is parsed inside it.
            var orderDetailsList = js.Deserialize(orderDetails, typeof(List<QuotationDetail>)) as List<QuotationDetail>;

            try
            {
                var orderItem = js.Deserialize(BasicInfo, typeof(QuotationItem)) as QuotationItem;

                Quotation order = new Quotation();
                order.CreatedTime = DateTime.Now;
                order.QuotationDate = orderItem.QuotationDate;
                order.CustomerNo = orderItem.CustomerNo;

                // With no CustomerNo, the typed name must not match any existing customer's full
                // or short name. A match returns ReturnValue 2 and saves nothing. Otherwise the
                // name is stored as free text. With a CustomerNo, CustomerName is stored as an
                // empty string.
                if (!order.CustomerNo.HasValue)
                {
                    var customer = Context.Customer.FirstOrDefault(e => e.CustomerFullName == orderItem.CustomerName || e.CustomerShortName == orderItem.CustomerName);
                    if (customer != null)
                    {
                        jr.Data = new { ReturnValue = 2, Message = "客户名称已经存在" };
                        return jr;
                    }
                    else
                    {
                        order.CustomerName = orderItem.CustomerName;
                    }
                }
                else
                {
                    order.CustomerName = "";
                }

                order.CreatorId = GetLoginUser().UserId;
                order.Contact = orderItem.Contact;
                // Amounts are rounded to two places with Math.Round's default to-even rule, so
                // 12.345 becomes 12.34 and 12.355 becomes 12.36. Nullable fees that were not
                // posted stay null.
                order.Amount = Math.Round(orderItem.RealAmount, 2);
                order.Discount = orderItem.Discount == null ? default(decimal?) : Math.Round(orderItem.Discount.Value, 2);
                order.MarketAmount = Math.Round(orderItem.MarketAmount, 2);
                order.FeeInstallation = orderItem.FeeInstallation == null ? default(decimal?) : Math.Round(orderItem.FeeInstallation.Value, 2);
                order.FeeDelivery = orderItem.FeeDelivery == null ? default(decimal?) : Math.Round(orderItem.FeeDelivery.Value, 2);
                order.FeeDesign = orderItem.FeeDesign == null ? default(decimal?) : Math.Round(orderItem.FeeDesign.Value, 2);
                order.FeeOther = orderItem.FeeOther == null ? default(decimal?) : Math.Round(orderItem.FeeOther.Value, 2);
                order.Memo = orderItem.Memo;
                order.Creator = GetLoginUser().UserName;
                order.TemplateNo = orderItem.TemplateNo;
                order.EditModel = 1;

                // Tax fields are copied from the posted item to the entity by SetQuotationTaxInfo.
                SetQuotationTaxInfo(orderItem, order);

                // All materials are loaded once, so the cost lookup for each detail row searches
                // this list instead of querying the database.
                var Materials = Context.Material.ToList();
                foreach (var d in orderDetailsList)
                {
                    //新建  Id=0
                    if (d.Id == 0)
                    {
                        QuotationDetail detail = new QuotationDetail
                        {
                            QuotationName = d.QuotationName,
                            Detail = d.Detail,
                            DetailText = d.DetailText,
                            Category = d.Category,
                            CategoryName = d.Category,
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
                        if (detail.MaterialId != null)
                        {
                            // The stored cost is the material's CostPrice plus the technic price
                            // for the row's material and technic. For example, a cost of 10 and a
                            // technic price of 2.5 give 12.5.
                            detail.MaterialCostPrice = Materials.FirstOrDefault(e => e.Id == d.MaterialId).CostPrice + this.GetTechnicPriceFromTechnicObject(detail.MaterialId, detail.Technic);
                        }

                        order.QuotationDetail.Add(detail);
                    }
                }

                // If no new rows were added, ReturnValue 1 is returned and nothing is saved.
                if (order.QuotationDetail.Count == 0)
                {
                    jr.Data = new { ReturnValue = 1, Message = "请填写订单货品信息或服务" };
                    return jr;
                }

                // The quotation name joins the detail names with semicolons and leaves out rows
                // whose Detail contains 免单. For example, rows A, B and C, where B's Detail
                // contains that text, give "A;C".
                order.QuotationName = string.Join(";", order.QuotationDetail.Where(e=> !e.Detail.Contains("免单")).Select(e => e.QuotationName).ToList());
                // 更新订单日志
                var orderLog = new QuotationLog();
                orderLog.LogDate = DateTime.Now;
                orderLog.Operation = "新建报价单";
                orderLog.UserName = GetLoginUser().UserName;
                order.QuotationLog.Add(orderLog);

                Context.Quotation.Add(order);
                Context.SaveChanges();

                jr.Data = new { ReturnValue = 0 };
            }
            catch (System.Data.Entity.Validation.DbEntityValidationException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            ////返回消息
            return jr;
        }
        #endregion

    }
}
