namespace Com._welnoza.ClientWeb.ViewModel.WorkShopManage.Material
{
    /// <summary>
    /// 材料首页（Index2）的模型
    /// </summary>
    public class IndexViewModel
    {
    }
}
