/*
 * A plain pair of strings; the permission number is held as text.
 */
namespace Com._welnoza.ClientWeb.Models
{
    /// <summary>
    /// 一项权限（编号和名称）
    /// </summary>
    public class PermissionModel
    {
        public string PermissionNo { get; set; }

        public string PermissionName { get; set; }
    }
}
