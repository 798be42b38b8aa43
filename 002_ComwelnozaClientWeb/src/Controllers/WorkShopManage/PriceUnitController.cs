/*
 * Serves the price unit pages; Index2 fills a select list of price units before rendering, and the
 * detail partial edits either an existing unit or a new one.
 */
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.ViewModel.WorkShopManage.PriceUnit;
using Com._welnoza.ClientWeb.ViewModel.WorkShopManage.WorkShop;
using Com._welnoza.CommonHelper.ExtensionMethod;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;

namespace Com._welnoza.ClientWeb.Controllers.WorkShopManage
{
    /// <summary>
    /// 单价单位控制器
    /// </summary>
    public class PriceUnitController : BaseController
    {
        /// <summary>
        /// 首页
        /// </summary>
        /// <returns></returns>
        public ActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// 首页
        /// </summary>
        /// <returns></returns>
        public ActionResult Index2()
        {
            IndexViewModel vm = new IndexViewModel();
            // Appends every PriceUnit that passes standardFilter() to PriceUnitSelect, giving the
            // No property to FindAllToSelectList as the selector.
            vm.PriceUnitSelect.AddRange(entity.FindAllToSelectList<PriceUnit>(standardFilter(), p => p.No));
            return View2(vm, string.Empty);
        }

        /// <summary>
        /// 修改
        /// </summary>
        /// <returns></returns>
        public ActionResult PriceUnitDetail(int pir = -1)
        {
            // pir defaults to -1; pir.HasValue() chooses between loading the unit by key and
            // creating a fresh PriceUnit.
            PriceUnitDetailModel viewmodel = new PriceUnitDetailModel
            {
                PriceUnit = pir.HasValue() ? entity.Find<PriceUnit>(pir) : new PriceUnit()
            };
            return PartialView(viewmodel);
        }
    }
}
