/*
 * Holds a static failure-message string shared by BaseController and its subclasses.
 */
namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class BaseController
    {
        public static string MSG_OperationFailed = "操作失败";
    }
}
