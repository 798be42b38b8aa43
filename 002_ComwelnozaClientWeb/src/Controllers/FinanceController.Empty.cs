using System.Web;
using System.Web.Mvc;
using Com._welnoza.ClientWeb.Utilities;
using Com._welnoza.ClientWeb.Database;
using System.Linq.Expressions;
using System.Data.Entity;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class FinanceController : BaseController
    {

    }
}
