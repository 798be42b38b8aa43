/*
 * Groups permissions under a role group; both numbers are strings, as in PermissionModel.
 */
using System.Collections.Generic;

namespace Com._welnoza.ClientWeb.Models
{
    /// <summary>
    /// 权限组及其下的权限（员工权限设置用）
    /// </summary>
    public class RoleGroupModel
    {
        public string RoleGroupNo { get; set; }

        public string RoleGroupName { get; set; }

        /// <summary>
        /// Null until assigned; nothing here creates the list.
        /// </summary>
        public List<PermissionModel> Permissions { get; set; }
    }
}
