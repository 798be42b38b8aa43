/*
 * Exposes the shared Context database context under a second property name, entity, so either name
 * reaches the same object.
 */
using Com._welnoza.ClientWeb.Database;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class BaseController
    {
        /// <summary>
        /// 数据实体访问（与 Context 相同的数据库上下文），如 entity.Find&lt;Material&gt;(id)
        /// </summary>
        protected db9pm2cEntities entity
        {
            get { return Context; }
        }
    }
}
