/*
 * Builds the model for the quotation page. It keeps the page's id, tree node and report category,
 * then either loads the quotation or starts a blank one.
 */
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Models.enums;

namespace Com._welnoza.ClientWeb.ViewModel.SupplierManage.Quotation
{
    /// <summary>
    /// 报价（量尺）页的模型
    /// </summary>
    public class QuotationModificationViewModel
    {
        public int Id { get; set; }

        public int TreeNodeId { get; set; }

        public Statement ReportCategory { get; set; }

        public Database.Quotation Quotation { get; set; }

        /// <summary>
        /// Id 大于0时读取该报价单，否则（-1）为新报价单
        /// </summary>
        public static QuotationModificationViewModel CreateInstance(int id, int treeNodeId, Statement reportCategory)
        {
            var model = new QuotationModificationViewModel { Id = id, TreeNodeId = treeNodeId, ReportCategory = reportCategory };
            // An id of 0 or less gives a new empty quotation; a positive id with no matching row
            // gives null, since Find returns null then.
            model.Quotation = id > 0 ? new db9pm2cEntities().Quotation.Find(id) : new Database.Quotation();
            return model;
        }
    }
}
