/*
 * Serves the workshop pages and a detail partial for editing a workshop.
 */
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.ViewModel.SecurityManage.Permission;
using Com._welnoza.ClientWeb.ViewModel.WorkShopManage.WorkShop;
using Com._welnoza.CommonHelper.ExtensionMethod;
using System;
using System.Web;
using System.Web.Mvc;

namespace Com._welnoza.ClientWeb.Controllers.WorkShopManage
{
    /// <summary>
    /// 车间管理控制器
    /// </summary>
    public class WorkShopController : BaseController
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
            // Passes a new IndexViewModel and an empty string to BaseController.View2.
            return View2(new IndexViewModel(), string.Empty);
        }

        /// <summary>
        /// 修改
        /// </summary>
        /// <returns></returns>
        public ActionResult WorkShopDetail(int pir = -1)
        {
            // pir defaults to -1 when omitted. If pir.HasValue() is true, the workshop is loaded
            // by key from the entity context; otherwise a new, unsaved WorkShop is edited.
            WorkShopDetailModel viewmodel = new WorkShopDetailModel
            {
                WorkShop = pir.HasValue() ? entity.Find<WorkShop>(pir) : new WorkShop()
            };
            return PartialView(viewmodel);
        }
    }
}
