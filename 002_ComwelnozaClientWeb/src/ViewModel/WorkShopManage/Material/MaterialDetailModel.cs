/*
 * Carries the material shown on the material edit page to its view.
 */
namespace Com._welnoza.ClientWeb.ViewModel.WorkShopManage.Material
{
    /// <summary>
    /// 材料修改页的模型：要修改的材料（新增时为新材料）
    /// </summary>
    public class MaterialDetailModel
    {
        public Com._welnoza.ClientWeb.Database.Material Material { get; set; }
    }
}
