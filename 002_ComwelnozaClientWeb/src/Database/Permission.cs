/*
 * Defines a named permission in a role group, reachable through RoleGroup, with an integer
 * IsDefault field.
 */
namespace Com._welnoza.ClientWeb.Database
{
    public class Permission
    {
        public string PermissionNo { get; set; }
        public string RoleGroupNo { get; set; }
        public string PermissionName { get; set; }
        public int IsDefault { get; set; }

        public virtual RoleGroup RoleGroup { get; set; }
    }
}
