using System.Data.SqlClient;
using Com._welnoza.ClientWeb.Database;

namespace Com._welnoza.ClientWeb.Model
{
    /// <summary>
    /// 返回我的公司销售订单模版表模型
    /// </summary>
    public class OrderTemplateModel
    {
        /// <summary>
        /// 采购单模版编号
        /// </summary>
        public int TemplateNo { get; set; }

        /// <summary>
        /// 模版（JSON格式的字符串）
        /// </summary>
        public string Template { get; set; }
    }

    /// <summary>
    /// 返回我的公司工厂订单模版表
    /// </summary>
    public class FactoryTemplateModel
    {
        /// <summary>
        /// 工厂订单模版编号
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 模版（JSON格式的字符串）
        /// </summary>
        public string Templdate { get; set; }
    }

    /// <summary>
    /// One history entry for an order template. The number and the creation date are held as
    /// strings, so whoever fills them decides their format.
    /// </summary>
    public class OrderTemplateHistory
    {
        /// <summary>
        /// 采购单模版编号
        /// </summary>
        public string No { get; set; }

        /// <summary>
        /// 创建日期
        /// </summary>
        public string CreateDate { get; set; }

        /// <summary>
        /// 创建人
        /// </summary>
        public string Creator { get; set; }
    }
}
