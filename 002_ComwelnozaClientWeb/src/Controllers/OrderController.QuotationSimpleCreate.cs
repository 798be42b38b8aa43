/*
 * Serves the simple-mode quotation screens and their helper lookups. The create action builds an
 * empty model with the current template, date and width unit. The edit action loads a stored
 * quotation, makes sure its customer is in the dropdown, and embeds its details as JSON. The add
 * action turns posted JSON into a new Quotation with detail rows and a log entry, and saves them
 * in one call. GetMaterialTechnicsWithCFPrice answers a material lookup with its technics plus
 * customer- and factory-specific sale prices, and CheckAndFillCustomerDdl is shared by the edit
 * action.
 */
using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Model;
using Com._welnoza.ClientWeb.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Web;
using System.Web.Mvc;
using System.Web.UI;
using Com._welnoza.ClientWeb.Utilities;
using NPOI.SS.UserModel;
using System.Transactions;
using System.Web.Script.Serialization;
using System.Data.Entity.Validation;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class OrderController : BaseController
    {
        /// <summary>
        /// Returns JSON with short keys: a is always 0, b is the material's technic list, c is the
        /// customer's sale price and d is the factory's sale price, each falling back to 0.
        /// </summary>
        [Permission(PermissionNo = "P0000")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public JsonResult GetMaterialTechnicsWithCFPrice(int MaterialId, int? CustomerNo, int? FactoryNo)
        {
            JsonResult json = new JsonResult();
            // MVC's JsonResult refuses to answer GET requests unless AllowGet is set, so without
            // this line the lookup would fail when called by GET.
            json.JsonRequestBehavior = JsonRequestBehavior.AllowGet;
            var item = Context.Material.FirstOrDefault(x => x.Id == MaterialId);
            // Each technic is projected with renamed fields: FactoryPrice is sent as MachEmpPrice
            // and SailPrice as TechFee.
            var techs = item.MaterialTechnic.Select(x => new { x.Id, sTechnic = x.Technic.Name, MachEmpPrice = x.FactoryPrice, TechFee = x.SailPrice }).ToList();

            CustomerMaterial customerMaterial = null;
            // Customer and factory rows are looked up only when their numbers are supplied;
            // otherwise they stay null and the matching price falls back to 0 below.
            if (CustomerNo.HasValue)
            {
                customerMaterial = Context.CustomerMaterial.FirstOrDefault(x => x.CustomerNo == CustomerNo && x.MaterialId == MaterialId);
            }

            FactoryMaterial factoryMaterial = null;
            if (FactoryNo.HasValue)
            {
                factoryMaterial = Context.FactoryMaterial.FirstOrDefault(x => x.FactoryNo == FactoryNo && x.MaterialId == MaterialId);
            }

            // For example, a customer row with SailPrice 12.5 and no FactoryNo gives c = 12.5 and
            // d = 0; a customer row whose SailPrice is null also gives c = 0.
            json.Data = new { a = 0, b = techs, c = customerMaterial == null || customerMaterial.SailPrice == null ? 0 : customerMaterial.SailPrice, d = factoryMaterial == null || factoryMaterial.SailPrice == null ? 0 : factoryMaterial.SailPrice, };
            return json;
        }

        /// <summary>
        /// The order number takes precedence: when orderNo is non-empty, quotationId is ignored
        /// even if no order matches, and the list is left unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CheckAndFillCustomerDdl(string orderNo, int? quotationId, List<SimpleItemList> ddlCustomer)
        {
            Customer customer = null;
            if (!string.IsNullOrEmpty(orderNo))
            {
                Order order = Context.Order.FirstOrDefault(x => x.OrderNo == orderNo);
                if (order != null)
                {
                    customer = order.Customer;
                }
            }
            else if (quotationId.HasValue && quotationId.Value > 0)
            {
                Quotation order = Context.Quotation.FirstOrDefault(x => x.Id == quotationId.Value);
                if (order != null)
                {
                    customer = order.Customer;
                }
            }
            // Values are compared as trimmed strings, so a customer already listed is not added
            // twice; a missing one is appended to the caller's list in place.
            if (customer != null && ddlCustomer.FirstOrDefault(x => x.ItemValue.Trim() == customer.CustomerNo.ToString().Trim()) == null)
            {
                ddlCustomer.Add(new SimpleItemList { ItemText = customer.CustomerShortName, ItemValue = customer.CustomerNo.ToString() });
            }
        }

        [Permission(PermissionNo = "P0113")]
        [HttpGet]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ActionResult QuotationSimpleCreate()
        {
            var model = new QuotationModel();
            var template = GetOrderTemplate();
            InitViewModel(model);
            model.OrderTemplateString = template.Template;
            model.TemplateNo = template.TemplateNo;
            // New quotations default to the current time, and the width unit comes from the
            // company setting UnitYardMeter.
            model.QuotationDate = DateTime.Now;
            model.WidthUnit = GetCompanySetting("UnitYardMeter");
            return View("QuotationSimpleCreate", model);
        }

        [Permission(PermissionNo = "P0113")]
        [HttpGet]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ActionResult QuotationSimpleEdit(int id, string GoBackURL)
        {
            var model = new QuotationModel();
            // GoBackURL arrives as a JSON-serialized JsUrl and is turned into a URL through
            // GetUrl; an empty value is passed to the model as is.
            if (!string.IsNullOrEmpty(GoBackURL))
            {
                var serializer = new JavaScriptSerializer();
                var t = serializer.Deserialize(GoBackURL, typeof(JsUrl)) as JsUrl;
                GoBackURL = this.GetUrl(t);
            }
            model.BackURL = GoBackURL;
            var quotationEntity = Context.Quotation.Where(x => x.Id == id).FirstOrDefault();
            // A missing quotation returns 404 before its OrderTemplate is read.
            if (quotationEntity == null)
            {
                return HttpNotFound();
            }
            model.OrderTemplateString = quotationEntity.OrderTemplate.Template;
            model.BindFromOrderEntity(quotationEntity);
            model.QuotationId = quotationEntity.Id;
            InitViewModel(model);
            // A null order number forces the quotation-id branch, so the quotation's own customer
            // is added to the dropdown if InitViewModel did not already list it.
            CheckAndFillCustomerDdl(null, id, model.DdlCustomer);
            model.hContactNo = model.ContactNo;
            model.OrderDetailString = "";
            var itemsCopy = model.QuotationDetail.Select(x => DetailWithoutLinks(x)).ToList();
            JavaScriptSerializer serializer2 = new JavaScriptSerializer();
            // The details are embedded as a JSON string in OrderDetailString, which replaces the
            // empty value set above.
            model.OrderDetailString = serializer2.Serialize(itemsCopy);
            return View(model);
        }

        /// <summary>
        /// Replies with result 0 on success, 1 when the order limit for unauthorized software is
        /// reached, and 2 when a typed customer name already exists; nothing is saved for 1 or 2.
        /// </summary>
        [Permission(PermissionNo = "P0113", IsJson = true)]
        [HttpPost]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public JsonResult QuotationSimpleAdd(string BasicInfo, string orderDetails)
        {
            JsonResult result = new JsonResult();
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            List<QuotationDetail> orderItemDetails = serializer.Deserialize(orderDetails, typeof(List<QuotationDetail>)) as List<QuotationDetail>;
            // Without software authorization, saving is refused once the Order table holds 30 or
            // more rows; quotations are not counted.
            if (!GetLoginUser().SoftwareIsAuthorized)
            {
                if (Context.Order.Count() >= 30)
                {
                    result.Data = new { result = 1, msg = BaseController.MSG_Software_UnAuthorized };
                    return result;
                }
            }
            try
            {
                var orderItem = serializer.Deserialize(BasicInfo, typeof(QuotationItem)) as QuotationItem;
                Quotation quotation = new Quotation();
                quotation.CustomerNo = orderItem.CustomerNo;
                // A chosen customer number stores an empty name. A typed name is rejected if it
                // equals any customer's short or full name.
                if (orderItem.CustomerNo.HasValue)
                {
                    quotation.CustomerName = "";
                }
                else
                {
                    var existingCustomer = Context.Customer.Where(x => x.CustomerShortName == orderItem.CustomerName || x.CustomerFullName == orderItem.CustomerName).FirstOrDefault();
                    if (existingCustomer != null)
                    {
                        result.Data = new { result = 2, msg = "客户名已存在！请将其启用常用客户选项后再从中选择为此订单的客户" };
                        return result;
                    }
                    quotation.CustomerName = orderItem.CustomerName;
                }
                quotation.EditModel = 2;
                quotation.CreatedTime = DateTime.Now;
                quotation.QuotationDate = orderItem.QuotationDate;
                quotation.CreatorId = GetLoginUser().UserId;
                quotation.Contact = orderItem.Contact;
                // Money values are rounded to two decimals, so 10.126 becomes 10.13; nullable fees
                // keep null instead of being rounded.
                quotation.Amount = Math.Round(orderItem.RealAmount, 2);
                quotation.Discount = orderItem.Discount.HasValue ? Math.Round(orderItem.Discount.Value, 2) : orderItem.Discount;
                quotation.MarketAmount = Math.Round(orderItem.MarketAmount, 2);
                quotation.FeeInstallation = orderItem.FeeInstallation.HasValue ? Math.Round(orderItem.FeeInstallation.Value, 2) : orderItem.FeeInstallation;
                quotation.FeeDelivery = orderItem.FeeDelivery.HasValue ? Math.Round(orderItem.FeeDelivery.Value, 2) : orderItem.FeeDelivery;
                quotation.FeeDesign = orderItem.FeeDesign.HasValue ? Math.Round(orderItem.FeeDesign.Value, 2) : orderItem.FeeDesign;
                quotation.FeeOther = orderItem.FeeOther.HasValue ? Math.Round(orderItem.FeeOther.Value, 2) : orderItem.FeeOther;
                quotation.Memo = orderItem.Memo;
                quotation.Creator = GetLoginUser().UserName;
                quotation.TemplateNo = orderItem.TemplateNo;
                quotation.WidthUnit = orderItem.WidthUnit;

                // All materials are loaded once so that each detail's cost price can be looked up
                // in memory inside the loop.
                var mats = Context.Material.ToList();
                foreach (QuotationDetail detail in orderItemDetails)
                {
                    // Only rows with Id 0 are copied into new entities; rows carrying a nonzero Id
                    // are skipped. CategoryName takes the Category value.
                    if (detail.Id == 0)
                    {
                        var newitem = new QuotationDetail { QuotationName = detail.QuotationName, Detail = detail.Detail, DetailText = detail.DetailText, Category = detail.Category, CategoryName = detail.Category, ReportCategory = detail.ReportCategory, Number = detail.Number, StockNumber = detail.StockNumber, Price = detail.Price, Amount = detail.Amount, Memo = detail.Memo, MaterialId = detail.MaterialId, PriceUnitId = detail.PriceUnitId, Technic = detail.Technic, TechnicText = detail.TechnicText, IsReportPrint = detail.IsReportPrint };
                        // Cost price is the material's CostPrice plus the technic price, so a
                        // material costing 20 with a technic priced 5 gives 25. It is set only
                        // when a material is chosen.
                        if (newitem.MaterialId.HasValue) newitem.MaterialCostPrice = mats.FirstOrDefault(x => x.Id == newitem.MaterialId).CostPrice + GetTechnicPriceFromTechnicObject(newitem.MaterialId, newitem.Technic);

                        quotation.QuotationDetail.Add(newitem);
                    }
                }
                // The quotation name joins the names of printable rows with semicolons: rows A, B
                // and C, with B marked NonPRINT, give "A;C".
                quotation.QuotationName = string.Join(";", quotation.QuotationDetail.Where(x => x.IsReportPrint != (int)ORDER_PRODUCT_TAG.NonPRINT).Select(x => x.QuotationName).ToList()); ;
                // A creation log entry records the current user and time.
                var log = new QuotationLog { LogDate = DateTime.Now, Operation = "新建", UserName = GetLoginUser().UserName };
                quotation.QuotationLog.Add(log);

                // One SaveChanges call writes the quotation, its details and its log together.
                Context.Quotation.Add(quotation);
                Context.SaveChanges();

                result.Data = new { result = 0 };
            }
            catch (DbEntityValidationException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }
    }
}
