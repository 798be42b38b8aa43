/*
 * Serves the HR screens: department create, read, update and delete, an employee list with keyword
 * and department filters and paging, and password resets. Every JSON action answers with an
 * anonymous object carrying a ReturnCode. Lookups by id return Failed with MSG_NoEntityFound when
 * no row matches. All reads and writes go through the data context Context, and changes are
 * persisted by SaveChanges.
 */
using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using MvcPager;

namespace Com._welnoza.ClientWeb.Controllers
{
    [Authorization]
    public partial class HRController : BaseController
    {
        #region 部门管理
        /// <summary>
        /// 部门管理
        /// </summary>
        [Permission(PermissionNo = "P0501")]
        public ActionResult Department()
        {
            var ret = Context.Department.ToList();
            return View(ret);
        }

        /// <summary>
        /// 获取部门信息
        /// </summary>
        [Permission(PermissionNo = "P0501", IsJson = true)]
        public JsonResult GetDepartment(int Id)
        {
            JsonResult jr = new JsonResult();
            // AllowGet lets this lookup answer GET requests; the other JSON actions leave the
            // default, under which MVC refuses to return JSON to a GET.
            jr.JsonRequestBehavior = JsonRequestBehavior.AllowGet;
            var departmentEntity = Context.Department.FirstOrDefault(x => x.Id == Id);
            if (departmentEntity == null)
            {
                jr.Data = new { ReturnCode = ReturnCode.Failed, ReturnMessage = MSG_NoEntityFound };
            }
            else
            {
                // Sends a projection of three fields rather than the entity itself, so navigation
                // properties are not serialized.
                jr.Data = new
                {
                    ReturnCode = ReturnCode.Success,
                    ReturnValue = new
                    {
                        Id = departmentEntity.Id,
                        DepartmentName = departmentEntity.DepartmentName,
                        Memo = departmentEntity.Memo
                    }
                };
            }
            return jr;
        }

        /// <summary>
        /// 添加部门
        /// </summary>
        [Permission(PermissionNo = "P0501", IsJson = true)]
        public JsonResult AddDepartment(Department department)
        {
            JsonResult jr = new JsonResult();
            // Whatever the client posts for these two flags, a new department always starts active
            // and non-root.
            department.IsActive = true;
            department.IsRoot = false;
            Context.Department.Add(department);
            Context.SaveChanges();
            jr.Data = new { ReturnCode = ReturnCode.Success };
            return jr;
        }

        /// <summary>
        /// 删除部门
        /// </summary>
        [Permission(PermissionNo = "P0501", IsJson = true)]
        public JsonResult DeleteDepartment(int Id)
        {
            JsonResult jr = new JsonResult();
            var departmentEntity = Context.Department.FirstOrDefault(x => x.Id == Id);
            if (departmentEntity == null)
            {
                jr.Data = new { ReturnCode = ReturnCode.Failed, ReturnMessage = MSG_NoEntityFound };
            }
            else
            {
                // Deletes the row outright instead of clearing IsActive.
                Context.Department.Remove(departmentEntity);
                Context.SaveChanges();
                jr.Data = new { ReturnCode = ReturnCode.Success };
            }
            return jr;
        }

        /// <summary>
        /// 修改部门
        /// </summary>
        [Permission(PermissionNo = "P0501", IsJson = true)]
        public JsonResult UpdateDepartment(Department department)
        {
            JsonResult jr = new JsonResult();
            var departmentEntity = Context.Department.FirstOrDefault(x => x.Id == department.Id);
            if (departmentEntity == null)
            {
                jr.Data = new { ReturnCode = ReturnCode.Failed, ReturnMessage = MSG_NoEntityFound };
            }
            else
            {
                // Only the name and memo are copied onto the tracked entity; any other posted
                // fields, including IsActive and IsRoot, are ignored.
                departmentEntity.DepartmentName = department.DepartmentName;
                departmentEntity.Memo = department.Memo;
                Context.SaveChanges();
                jr.Data = new { ReturnCode = ReturnCode.Success };
            }
            return jr;
        }
        #endregion 部门管理

        public List<SimpleItemList> BindUserDdlWithOutAdmin(string blankText = "")
        {
            // A null or empty argument falls back to the localized HR_SelectUser text for the
            // placeholder row.
            if (string.IsNullOrEmpty(blankText))
            {
                blankText = LocalizationUtility.GetText("HR_SelectUser");
            }

            // The filter on active, non-admin users runs in the query, while ToList moves the
            // projection into memory, where x.Employee is read for each user.
            var ret = Context.User.Where(x => x.IsActive == true && x.IsAdmin == false).ToList().Select(x => new SimpleItemList()
            {
                ItemValue = x.UserId.ToString(),
                ItemText = string.Format("{0}", x.Employee.EmployeeName)
            }).ToList();
            // Puts a placeholder with an empty value at index 0, so three matching users yield
            // four items, with the placeholder first.
            ret.Insert(0, new SimpleItemList() { ItemValue = String.Empty, ItemText = blankText });
            return ret;
        }

        #region 员工管理
        /// <summary>
        /// 员工管理
        /// </summary>
        [Permission(PermissionNo = "P0502")]
        public ActionResult Employee(int? sDepartmentId, string sKeywords, string page)
        {
            EmployeeList result = new EmployeeList();
            var pagerConfig = GetPagerConfig(page);

            // These values are stored with the result so the view can carry the current filters
            // into its links.
            result.RouterDirectory.Add("sKeywords", sKeywords);
            result.RouterDirectory.Add("sDepartmentId", sDepartmentId);

            result.DdlDepartment = BindDepartment();
            result.DdlUser = BindUserDdlWithOutAdmin();

            // Include loads Employee in the same query, and Where(x => true) turns the set into a
            // query that the optional filters below can be chained onto.
            var userQuery = Context.User.Include("Employee").Where(x => true);
            if (!string.IsNullOrEmpty(sKeywords))
            {
                // A user matches when the keyword appears as a substring in any one of the four
                // contact fields.
                userQuery = userQuery.Where(x =>
                x.Employee.EmployeeName.Contains(sKeywords) ||
                x.Employee.Mobile.Contains(sKeywords) ||
                x.Employee.OfficePhone.Contains(sKeywords) ||
                x.Employee.Email.Contains(sKeywords)
                );
            }

            if (sDepartmentId.HasValue)
            {
                userQuery = userQuery.Where(x => x.Employee.DepartmentId == sDepartmentId.Value);
            }

            // Sorting on IsAdmin descending puts admins first, then orders by department. The
            // whole filtered list is loaded, so TotalRecord counts every match before ToPagedList
            // cuts out the current page in memory.
            result.Employees = userQuery.OrderByDescending(x => x.IsAdmin).ThenBy(x => x.Employee.DepartmentId).ToList();
            pagerConfig.TotalRecord = result.Employees.Count;
            result.Employees = result.Employees.ToPagedList(pagerConfig.CurrentPage, pagerConfig.PageSize);
            result.PagerConfig = pagerConfig;

            // Only the number and name of each role group are projected.
            result.RoleGroups = Context.RoleGroup.Select(x => new RoleGroupModel()
            {
                RoleGroupName = x.RoleGroupName,
                RoleGroupNo = x.RoleGroupNo
            }).ToList();

            // Runs one permission query per role group, filling each group's list by RoleGroupNo.
            foreach (var rgm in result.RoleGroups)
            {
                rgm.Permissions = Context.Permission
                    .Where(x => x.RoleGroupNo == rgm.RoleGroupNo)
                    .Select(x => new PermissionModel
                    {
                        PermissionNo = x.PermissionNo,
                        PermissionName = x.PermissionName
                    }).ToList();
            }

            return View(result);
        }

        /// <summary>
        /// 重置用户名密码
        /// </summary>
        [Permission(PermissionNo = "P0502", IsJson = true)]
        public JsonResult ResetUserPassword(int UserId, string Password)
        {
            JsonResult jr = new JsonResult();
            var userEntity = Context.User.FirstOrDefault(x => x.UserId == UserId);
            if (userEntity == null)
            {
                jr.Data = new { ReturnCode = ReturnCode.Failed, ReturnMessage = MSG_NoEntityFound };
            }
            else
            {
                // The password is stored only as the hash returned by MD5Utility.MD5Encrypt.
                string MD5pwd = MD5Utility.MD5Encrypt(Password);
                userEntity.Password = MD5pwd;
                Context.SaveChanges();
                jr.Data = new { ReturnCode = ReturnCode.Success };
            }
            return jr;
        }

        #endregion
    }
}
