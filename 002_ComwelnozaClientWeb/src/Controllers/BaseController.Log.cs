/*
 * Sends error text to whatever Trace listeners the application has configured; nothing is thrown,
 * so the caller carries on.
 */
using System.Diagnostics;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class BaseController
    {
        /// <summary>
        /// 记录不影响操作结果的错误（如删除附件文件失败），写入跟踪日志
        /// </summary>
        public void AddErrorMessage(string message)
        {
            Trace.TraceError(message);
        }
    }
}
