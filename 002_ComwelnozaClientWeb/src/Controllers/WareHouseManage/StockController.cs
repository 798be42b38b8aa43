/*
 * Serves the stock pages: entry pages, a product editor built by ProductViewModel.CreateInstance,
 * a matching-query partial, and an in-stock form that can be preloaded with one material.
 */
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Models.enums;
using Com._welnoza.ClientWeb.ViewModel.SecurityManage.Permission;
using Com._welnoza.ClientWeb.ViewModel.WareHouseManage.Product;
using TalviNia.DbEntity;
using System;
using System.Web;
using System.Web.Mvc;

namespace Com._welnoza.ClientWeb.Controllers.WareHouseManage
{
    /// <summary>
    /// 产品控制器
    /// </summary>
    public class StockController : BaseController
    {
        /// <summary>
        /// 首页
        /// </summary>
        /// <returns></returns>
        public ActionResult Index2()
        {
            return View2(new IndexViewModel(), string.Empty);
        }

        /// <summary>
        /// 首页
        /// </summary>
        /// <returns></returns>
        public ActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// 修改
        /// </summary>
        /// <returns></returns>
        public ActionResult ProductDetail(int id = -1)
        {
            // id defaults to -1 when the request omits it and is passed to CreateInstance as is.
            return PartialView(ProductViewModel.CreateInstance(id));
        }

        /// <summary>
        /// 配套查询
        /// </summary>
        /// <returns></returns>
        public ActionResult Matching()
        {
            return PartialView();
        }

        /// <summary>
        /// 入库页面
        /// </summary>
        /// <returns></returns>
        public ActionResult InStock(PermissionAction action,int? MaterialId)
        {
            // MaterialId is optional; without it, the form's Material keeps whatever the
            // InStockViewModel constructor gives it.
            InStockViewModel vm = new InStockViewModel();
            if (MaterialId.HasValue)
            {
                // Loads the material by key through the shared entity context.
                vm.Material = entity.Find<Material>(MaterialId);
            }
            // Only the 库存管理 flag is exposed, as a ViewData boolean keyed by the flag's name.
            ViewData[PermissionAction.库存管理.ToString()] = action.HasFlag(PermissionAction.库存管理);
            return PartialView(vm);
        }
    }
}
