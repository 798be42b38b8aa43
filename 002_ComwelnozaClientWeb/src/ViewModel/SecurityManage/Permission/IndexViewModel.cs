namespace Com._welnoza.ClientWeb.ViewModel.SecurityManage.Permission
{
    /// <summary>
    /// 管理首页（Index2）的模型
    /// </summary>
    public class IndexViewModel
    {
    }
}
