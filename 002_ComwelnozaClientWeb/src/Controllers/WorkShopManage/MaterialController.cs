/*
 * Serves the material pages and a detail partial that either edits an existing material or starts
 * a new one.
 */
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.ViewModel.WorkShopManage.Material;
using Com._welnoza.CommonHelper.ExtensionMethod;
using TalviNia.DbEntity;
using System;
using System.Web;
using System.Web.Mvc;

namespace Com._welnoza.ClientWeb.Controllers.WorkShopManage
{
    /// <summary>
    /// 材料控制器
    /// </summary>
    public class MaterialController : BaseController
    {
        /// <summary>
        /// 首页
        /// </summary>
        /// <returns></returns>
        public ActionResult Index2()
        {
            IndexViewModel viewModel = new IndexViewModel();
            // Passes an empty string as the second View2 argument, as the sibling controllers do.
            return View2(viewModel, string.Empty);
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
        public ActionResult MaterialDetail(int pir = -1)
        {
            // pir defaults to -1. When the pir.HasValue() extension reports true, the material is
            // loaded by key from the entity context; otherwise a new, unsaved Material fills the
            // form.
            MaterialDetailModel viewmodel = new MaterialDetailModel
            {
                Material = pir.HasValue() ? entity.Find<Material>(pir) : new Material()
            };
            return PartialView(viewmodel);
        }
    }
}
