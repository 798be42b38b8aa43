/*
 * Builds the product edit model, either loading the material by id or creating an empty one.
 */
using Com._welnoza.ClientWeb.Database;

namespace Com._welnoza.ClientWeb.ViewModel.WareHouseManage.Product
{
    /// <summary>
    /// 产品（库存材料）修改页的模型
    /// </summary>
    public class ProductViewModel
    {
        public int Id { get; set; }

        public Material Material { get; set; }

        /// <summary>
        /// Id 大于0时读取该材料，否则（-1）为新材料
        /// </summary>
        public static ProductViewModel CreateInstance(int id)
        {
            var model = new ProductViewModel { Id = id };
            // Zero or a negative id gives a new material; an unknown positive id leaves Material
            // null.
            model.Material = id > 0 ? new db9pm2cEntities().Material.Find(id) : new Material();
            return model;
        }
    }
}
