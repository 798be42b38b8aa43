/*
 * Supplies the data and pages behind order entry. A JSON endpoint gathers the customer, factory,
 * price-unit and grouped material dropdowns for the order form. Further actions show a price query
 * page and a paged recycle list, and a GET action builds a new order model that can be prefilled
 * from an existing order. All of them read through the shared Context and rely on helpers such as
 * BindFactoryDdl, GetOrderTemplate and GetPagerConfig, defined elsewhere in the controller.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Utilities;
using System.Collections.Generic;
using MvcPager;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class OrderController : BaseController
    {
        /// <summary>
        /// Builds every dropdown the order form needs in one response. A non-empty orderNo wins
        /// over quotationId, and the customer it references is kept even when inactive. For
        /// example, an empty orderNo with quotationId 0 yields active customers only.
        /// </summary>
        public JsonResult GetJsonCustomerFactoryPriceUnit(string orderNo, int? quotationId)
        {
            // Stays null when neither lookup finds a record, which falls through to the
            // active-only filter below.
            int? customerNo = null;
            if (!string.IsNullOrEmpty(orderNo))
            {
                var c = Context.Order.FirstOrDefault(b => b.OrderNo == orderNo);
                if (c != null)
                {
                    customerNo = c.CustomerNo;
                }
            }
            else if (quotationId.HasValue && quotationId.Value > 0)
            {
                var c = Context.Quotation.FirstOrDefault(b => b.Id == quotationId.Value);
                if (c != null)
                {
                    customerNo = c.CustomerNo;
                }
            }
            var customerQuery = Context.Customer.AsQueryable();
            if (customerNo != null)
            {
                customerQuery = customerQuery.Where(x => x.IsActive == true || x.CustomerNo == customerNo);
            }
            else
            {
                customerQuery = customerQuery.Where(x => x.IsActive == true);
            }
            var ddlCustomer = customerQuery.Select(x => new SimpleItemList
            {
                ItemValue = x.CustomerNo.ToString(),
                ItemText = x.CustomerShortName,
                Addition1 = x.SearchKey
            }).ToList();
            // Runs in memory after ToList: short name "ABC" with search key "K1" becomes "ABC
            // (K1)", while an empty search key leaves the text as is.
            foreach (var item in ddlCustomer)
            {
                if (!string.IsNullOrEmpty(item.Addition1))
                {
                    item.ItemText = string.Format(@"{0} ({1})", item.ItemText, item.Addition1);
                }
            }
            // These flags differ from the (false, true) pair that QueryPrice passes.
            var ddlFactory = BindFactoryDdl(true, false);
            var ddlPriceUnit = BindPriceUnitDdlWithoutBlank();
            var groupedMaterialList = new List<GroupedMaterial>();
            // Only materials flagged ForOrder are offered, with the same precedence as the
            // customer lookup, so materials already used on the order or quotation stay selectable
            // after being deactivated.
            var materialSelectQuery = Context.Material.Where(x => x.ForOrder == true);
            if (!string.IsNullOrEmpty(orderNo))
            {
                // The id list is loaded into memory first and then used as a Contains filter on
                // the material query.
                var idList = Context.OrderDetail.Where(x => x.OrderNo == orderNo).Select(x => x.MaterialId).ToList();
                materialSelectQuery = materialSelectQuery.Where(x => x.IsActive == true || idList.Contains(x.Id));
            }
            else if (quotationId.HasValue && quotationId.Value > 0)
            {
                var idList = Context.QuotationDetail.Where(x => x.QuotationId == quotationId.Value).Select(x => x.MaterialId).ToList();
                materialSelectQuery = materialSelectQuery.Where(x => x.IsActive == true || idList.Contains(x.Id));
            }
            else
            {
                materialSelectQuery = materialSelectQuery.Where(x => x.IsActive == true);
            }
            // Groups are keyed on both category id and category name. They are materialized here,
            // so the sort by name and the projection below run in memory.
            var groupedMaterial = materialSelectQuery.GroupBy(x => new
            {
                CategoryId = x.CategoryId,
                Name = x.MaterialCategory.Name
            }).ToList();
            foreach (var item in groupedMaterial)
            {
                var d = new GroupedMaterial();
                d.Id = item.Key.CategoryId;
                d.Name = item.Key.Name;
                // Within each category, materials are sorted by name, and each material's
                // PriceUnit is read to fill the unit name and price type.
                d.List = item.ToList().OrderBy(x => x.Name).Select(x => new GroupedMaterialDetail
                {
                    Id = x.Id,
                    Name = x.Name,
                    PriceUnitId = x.PriceUnitId,
                    UnitName = x.PriceUnit.Name,
                    PriceType = x.PriceUnit.PriceType,
                    CostPrice = x.CostPrice,
                    SailPrice = x.SailPrice,
                    FactoryPrice = x.FactoryPrice
                }).ToList();
                groupedMaterialList.Add(d);
            }
            // AllowGet is required because an MVC JsonResult rejects GET requests by default.
            var jsonResult = new JsonResult
            {
                Data = new
                {
                    CustomerList = ddlCustomer,
                    FactoryList = ddlFactory,
                    PriceUnit = ddlPriceUnit,
                    MaterialList = groupedMaterialList
                },
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };
            return jsonResult;
        }

        [Permission(PermissionNo = "P0107")]
        public ActionResult QueryPrice(string sCustomerNo, string sCategory)
        {
            // Fills the price query page: order details are filtered by the customer and category
            // parameters, and only the template text of the current order template is used.
            var model = new QueryPriceModel();
            model.OrderTemplate = GetOrderTemplate().Template;
            model.Orders = GetOrderDetails(sCustomerNo, sCategory);
            model.DdlCustomer = BindCustomerDdl();
            model.DdlFactory = BindFactoryDdl(false, true);
            return View(model);
        }

        [Permission(PermissionNo = "P0109")]
        public ActionResult Recycle(string page)
        {
            var model = new OrderList();
            // The page string is turned into CurrentPage and PageSize by GetPagerConfig.
            var pagerConfig = GetPagerConfig(page);
            model.Query = GetOrders();
            // The total is counted on the full query before ToPagedList takes one page from it, so
            // the pager can show the page count.
            pagerConfig.TotalRecord = model.Query.Count();
            model.Orders = model.Query.ToPagedList(pagerConfig.CurrentPage, pagerConfig.PageSize);
            SetSelectListForRecycle(model);
            SetRecycleUsers(model);
            model.PagerConfig = pagerConfig;
            return View(model);
        }

        [HttpGet]
        [Permission(PermissionNo = "P0102")]
        public ActionResult SimpleCreate(string no)
        {
            // The order number stays AUTO_NUMBER even when copying, so a given `no` seeds a new
            // order rather than editing the existing one; the Edit view is reused.
            var model = new OrderModel();
            var template = GetOrderTemplate();
            var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            // Round-tripping through List<OrderTemplateSimpleModel> keeps only the properties that
            // type declares in the template JSON sent to the view.
            var templateContent = serializer.Deserialize(template.Template, typeof(List<OrderTemplateSimpleModel>)) as List<OrderTemplateSimpleModel>;
            // Runs before the assignments below, so they take effect over any values it sets on
            // the same properties.
            InitViewModel(model);
            model.OrderNo = AUTO_NUMBER;
            model.OrderTemplate = serializer.Serialize(templateContent);
            model.TemplateNo = template.TemplateNo;
            model.TransactionDate = DateTime.Now;
            model.WorkFlowIsNull = "true";
            var companySetting = GetCompanySettings();
            model.WidthUnit = companySetting.WidthUnit;
            // Company flags are passed as the strings "true"/"false" rather than booleans.
            model.EnableWorkFlow = companySetting.EnableWorkFlow ? "true" : "false";
            model.ShowRightFactoryItem = companySetting.ShowRightFactoryItem ? "true" : "false";
            var detailsList = new List<OrderDetail>();
            if (!string.IsNullOrEmpty(no))
            {
                var orderData = Context.Order.FirstOrDefault(c => c.OrderNo == no);
                if (orderData != null)
                {
                    model.ExpectDeliveryDate = orderData.ExpectDeliveryDate;
                    model.CustomerNo = orderData.CustomerNo;
                    model.ContactNo = orderData.ContactNo;
                    model.Contact = orderData.Contact;
                    model.IsDelivery = orderData.IsDelivery;
                    model.DeliveryType = orderData.DeliveryType;
                    model.DeliveryAddress = orderData.DeliveryAddress;
                    // The source order's own template and width unit replace the defaults set
                    // above.
                    model.TemplateNo = orderData.TemplateNo;
                    model.OrderTemplate = orderData.OrderTemplate1.Template;
                    model.WidthUnit = orderData.WidthUnit;
                    foreach (var item in orderData.OrderDetail)
                    {
                        // Each detail is copied into a new OrderDetail, and only these copies are
                        // serialized into OrderDetailString.
                        var detail = new OrderDetail();
                        CopyOrderDetail(detail, item);
                        detailsList.Add(detail);
                    }
                    model.MarketAmount = model.OrderDetail.Sum(d => d.Price * d.Number);
                    model.Amount = model.MarketAmount;
                    model.OrderDetailString = serializer.Serialize(detailsList);
                }
            }
            // HideFactory is true unless the login user's permission list contains this fixed id.
            model.HideFactory = !GetLoginUser().PermissionList.Contains("50bda2a1-d564-440f-91d8-a7b3592a8814");
            return View("Edit", model);
        }

        /// <summary>
        /// 计价单位下拉（不含空白项），Addition1 为计价方式
        /// </summary>
        private List<SimpleItemList> BindPriceUnitDdlWithoutBlank()
        {
            // Sorting happens in the query, while ToList comes before the projection so Id and
            // PriceType are converted to text in memory; Addition1 carries the price type.
            return Context.PriceUnit.OrderBy(m => m.Name).ToList().Select(m => new SimpleItemList
            {
                ItemValue = m.Id.ToString(),
                ItemText = m.Name,
                Addition1 = m.PriceType.ToString()
            }).ToList();
        }

        /// <summary>
        /// 回收站的查询下拉：客户、订单状态
        /// </summary>
        private void SetSelectListForRecycle(OrderList model)
        {
            model.DdlCustomer = BindCustomerDdl();
            model.DdlStatus = BindOrderStatusDdl();
        }

        /// <summary>
        /// 回收站的用户下拉
        /// </summary>
        private void SetRecycleUsers(OrderList model)
        {
            model.DdlUser = BindUserDdl();
        }
    }
}
