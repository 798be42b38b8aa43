/*
 * Renders the current action's view with a given model and an optional layout name.
 */
using System.Web.Mvc;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class BaseController
    {
        /// <summary>
        /// 以模型呈现当前动作的视图；masterName 为布局名称，空时用视图自己的布局
        /// </summary>
        protected ViewResult View2(object model, string masterName = null)
        {
            // A null view name makes MVC find the view named after the current action.
            return View(null, masterName, model);
        }
    }
}
