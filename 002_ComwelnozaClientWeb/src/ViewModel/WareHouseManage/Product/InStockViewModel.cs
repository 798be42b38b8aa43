/*
 * Carries the material being received into stock to the stock-in page.
 */
using Com._welnoza.ClientWeb.Database;

namespace Com._welnoza.ClientWeb.ViewModel.WareHouseManage.Product
{
    /// <summary>
    /// 入库页的模型：入库的材料（未指定时为 null）
    /// </summary>
    public class InStockViewModel
    {
        public Material Material { get; set; }
    }
}
