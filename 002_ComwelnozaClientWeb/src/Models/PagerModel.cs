using System.Web;
using System.Web.Routing;
using Com._welnoza.ClientWeb.Controllers;

namespace Com._welnoza.ClientWeb.Models
{
    /// <summary>
    /// Paging state of a list page: which page is shown, how many rows a page holds and how many
    /// rows the whole query has.
    /// </summary>
    public class PagerConfig
    {
        public PagerConfig()
        {
            CurrentPage = 1;
            // The page size is the company's PageSize setting, which the login copies onto the
            // session user.
            LoginUser loginUser = HttpContext.Current == null || HttpContext.Current.Session == null ? null : HttpContext.Current.Session[BaseController.LOGIN_USER] as LoginUser;
            PageSize = loginUser == null ? 20 : loginUser.PageSize;
        }

        public int CurrentPage { get; set; }
        public int PageSize { get; set; }
        public int TotalRecord { get; set; }
    }

    /// <summary>
    /// Base of the list page models: the paging state and the route values (the page's filters)
    /// that every page link carries.
    /// </summary>
    public class PagerModel
    {
        public PagerModel()
        {
            RouterDirectory = new RouteValueDictionary();
        }

        public PagerConfig PagerConfig { get; set; }
        public RouteValueDictionary RouterDirectory { get; set; }
    }
}
