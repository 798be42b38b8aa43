/*
 * A paged list model that adds to PagerModel the employee users for one page together with the
 * option lists used to fill department, role-group and responsible-user selectors. It only holds
 * data and does no loading or filtering.
 */
using System.Collections.Generic;
using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Database;

namespace Com._welnoza.ClientWeb.Models
{
    /// <summary>
    /// Each property just wraps its field, so a list given to a setter is the same object the
    /// getter later returns.
    /// </summary>
    public class EmployeeList : PagerModel
    {
        #region Fields

        /// <summary>
        /// None of these lists is created by the class, so each stays null until a caller assigns
        /// it, and views must check before iterating.
        /// </summary>
        private List<User> _employees;
        private List<SimpleItemList> _ddlDepartment;
        private List<RoleGroupModel> _roleGroups;
        private List<SimpleItemList> _ddlUser;
        #endregion

        #region Properties

        /// <summary>
        /// 员工集合
        /// </summary>
        public List<User> Employees { get { return _employees; } set { _employees = value; } }

        /// <summary>
        /// 部门下拉列表
        /// </summary>
        public List<SimpleItemList> DdlDepartment { get { return _ddlDepartment; } set { _ddlDepartment = value; } }

        /// <summary>
        /// 员工组
        /// </summary>
        public List<RoleGroupModel> RoleGroups { get { return _roleGroups; } set { _roleGroups = value; } }

        /// <summary>
        /// 负责人下拉
        /// </summary>
        public List<SimpleItemList> DdlUser { get { return _ddlUser; } set { _ddlUser = value; } }

        #endregion

    }
}
