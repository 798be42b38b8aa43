/*
 * Partial HRController actions for staff accounts: JSON endpoints that read, overwrite and copy a
 * user's stored Permissions string, and one that deletes an employee together with its linked user
 * and salary setting rows. Two more actions load and save an employee's salary settings. Each
 * action reads through the shared Context, changes tracked entities and commits them with a single
 * Context.SaveChanges call. JSON replies carry state 0 on success, and state 1 with
 * MSG_NoEntityFound where a missing row is checked for. Salary settings are EmployeeSalarySetting
 * rows keyed by SettingType, each holding a comma-separated SettingValue that EmployeeDetail
 * parses by position and SaveEmployeeSalaryBasicInfo writes in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using Com._welnoza.ClientWeb.Utilities;

using System.Data;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Database;
using System.Linq.Expressions;
using MvcPager;
using System.Xml.Linq;
using System.Net;

namespace Com._welnoza.ClientWeb.Controllers
{
    [Authorization]
    public partial class HRController : BaseController
    {
        /// <summary>
        /// 修改权限列表
        /// </summary>
        /// <param name="UserId">用户Id</param>
        /// <param name="Permission">权限列表</param>
        /// <returns>操作结果  
        /// 0 表示成功，
        /// 1 表示失败
        /// </returns>
        [Permission(PermissionNo = "P0502", IsJson = true)]
        public JsonResult UpdateUserPermission(int UserId, string Permission)
        {
            // JsonRequestBehavior is left at its default here, so MVC refuses to serve this result
            // to a GET request.
            var rst = new JsonResult();
            var user = Context.User.FirstOrDefault(x => x.UserId == UserId);
            if (user == null)
                rst.Data = new { state = 1, message = MSG_NoEntityFound };
            else
            {
                // Permission must be a JSON array of strings, such as ["P0501","P0502"]; a JSON
                // text that is not a string array cannot be cast and leaves ps null.
                var ps = new JavaScriptSerializer().Deserialize(Permission, typeof(List<string>)) as List<string>;
                // The result of CombineIds replaces the whole stored value rather than merging
                // with it, and GetUserPermission later reads it back by splitting on commas.
                user.Permissions = CombineIds(ps);
                Context.SaveChanges();
                rst.Data = new { state = 0 };
            }
            return rst;
        }

        /// <summary>
        /// 复制权限列表
        /// </summary>
        /// <param name="sUserId">源用户Id</param>
        /// <param name="dUserId">目标用户Id</param>
        /// <returns>操作结果  
        /// 0 表示成功
        /// </returns>
        [Permission(PermissionNo = "P0502", IsJson = true)]
        public JsonResult CopyPermission(int sUserId, int dUserId)
        {
            var rst = new JsonResult();
            var user1 = Context.User.FirstOrDefault(x => x.UserId == sUserId);
            var user2 = Context.User.FirstOrDefault(x => x.UserId == dUserId);
            // The source string is copied unchanged, so the target user's previous permissions are
            // replaced, not merged.
            user2.Permissions = user1.Permissions;
            Context.SaveChanges();
            rst.Data = new { state = 0 };
            return rst;
        }

        /// <summary>
        /// 删除员工信息
        /// </summary>
        /// <param name="Id">员工Id</param>
        /// <returns>操作结果  
        /// 0 表示成功，
        /// 1 表示失败
        /// </returns>
        [Permission(PermissionNo = "P0502", IsJson = true)]
        public JsonResult DeleteEmployee(int Id)
        {
            var rst = new JsonResult();
            var emp = Context.Employee.FirstOrDefault(x => x.Id == Id);
            if (emp == null)
                rst.Data = new { state = 1, message = MSG_NoEntityFound };
            else
            {
                // The login user linked through EmployeeId is removed in the same unit of work as
                // the employee, so no user is left pointing at a deleted employee.
                var user = Context.User.FirstOrDefault(x => x.EmployeeId == Id);
                if (user != null)
                    Context.User.Remove(user);
                // ToList takes a snapshot first, because removing a setting can also change the
                // tracked navigation collection while it is being enumerated.
                foreach (var setting in emp.EmployeeSalarySetting.ToList())
                {
                    Context.EmployeeSalarySetting.Remove(setting);
                }
                Context.Employee.Remove(emp);
                // One SaveChanges call commits the user, settings and employee deletions together.
                Context.SaveChanges();
                rst.Data = new { state = 0 };
            }
            return rst;
        }

        /// <summary>
        /// 获取权限列表
        /// </summary>
        /// <param name="UserId">用户Id</param>
        /// <returns>操作结果  
        /// 0 表示成功，
        /// 1 表示失败
        /// </returns>
        [Permission(PermissionNo = "P0502", IsJson = true)]
        public JsonResult GetUserPermission(int UserId)
        {
            var rst = new JsonResult();
            // This action only reads, so GET is allowed; without this line MVC would reject a GET
            // request for the JSON.
            rst.JsonRequestBehavior = JsonRequestBehavior.AllowGet;
            var user = Context.User.FirstOrDefault(x => x.UserId == UserId);
            if (user == null)
                rst.Data = new { state = 1, message = MSG_NoEntityFound };
            else if (!string.IsNullOrEmpty(user.Permissions))
            {
                // A stored value of "P0501,P0502" is returned as the list ["P0501","P0502"].
                rst.Data = new { state = 0, data = user.Permissions.Split(',').ToList() };
            }
            else
            {
                // A null or empty Permissions value is still a success (state 0) and returns an
                // empty list rather than an error.
                rst.Data = new { state = 0, data = new List<string>() };
            }
            return rst;
        }

        /// <summary>
        /// 员工详细
        /// </summary>
        /// <param name="Id">员工Id（为空时为新建）</param>
        /// <returns></returns>
        [Permission(PermissionNo = "P0502", IsJson = true)]
        public ActionResult EmployeeDetail(int? Id, string message)
        {
            var model = new EmployeeDetailModel();
            // The dropdown lists are filled whether or not an employee is being loaded, so the
            // same view serves both new and existing entries.
            model.DdlCountry = EnumHelper.GetDdlListWithIntId(typeof(EmployeeCountry), false, "");
            model.DdlDepartment = BindDepartment();

            model.DdlEmployeeType = EnumHelper.GetDdlListWithIntId(typeof(EmployeeType), false, "");
            model.DdlEmployeStatus = EnumHelper.GetDdlListWithIntId(typeof(EmployeeStatus), false, "");
            model.DdlMaritalStatus = EnumHelper.GetDdlListWithIntId(typeof(EmployeeMaritalStatus), false, "");
            model.DdlPoliticsStatus = EnumHelper.GetDdlListWithIntId(typeof(EmployeePoliticsStatus), false, "");
            model.DdlQualifications = EnumHelper.GetDdlListWithIntId(typeof(EmployeeQualification), false, "");
            model.DdlNationality = EnumHelper.GetDdlListWithIntId(typeof(EmployeeNationality), false, "");
            model.DdlEmergencyRelation = EnumHelper.GetDdlListWithIntId(typeof(EmployeeEmergencyRelation), false, "");

            // The caller passes message "ok" after a save to show the confirmation text; any other
            // value shows nothing.
            ViewBag.message = message == "ok" ? "保存成功！" : "";
            // Without an Id, Employee, User and the salary fields keep their model defaults, and
            // the view is shown for a new entry.
            if (Id.HasValue)
            {
                model.Employee = Context.Employee.FirstOrDefault(x => x.Id == Id);
                // Only the first linked user is shown, if there is one.
                model.User = model.Employee.User.FirstOrDefault();

                var settings = model.Employee.EmployeeSalarySetting.ToList();
                // The 基础配置 row holds seven fields in this order: HasSalary, HasInsurance,
                // HasHouseFund, HasTax, BaseSalary, InsuranceBase, HouseFundBase. For example,
                // "True,True,False,True,5000,4000,3000" gives HasHouseFund = false and BaseSalary
                // = 5000.
                var values = settings.FirstOrDefault(x => x.SettingType == (int)SalarySettingType.基础配置).SettingValue.Split(',');
                model.HasSalary = bool.Parse(values[0]);
                model.HasInsurance = bool.Parse(values[1]);
                model.HasHouseFund = bool.Parse(values[2]);
                model.HasTax = bool.Parse(values[3]);
                model.BaseSalary = float.Parse(values[4]);
                model.InsuranceBase = float.Parse(values[5]);
                model.HouseFundBase = float.Parse(values[6]);

                // Each insurance row holds two numbers in the "{0},{1}" form written by
                // SaveEmployeeSalaryBasicInfo; for example, "8,16" gives YangLao1 = 8 and YangLao2
                // = 16.
                values = settings.FirstOrDefault(x => x.SettingType == (int)SalarySettingType.养老保险).SettingValue.Split(',');
                model.YangLao1 = float.Parse(values[0]);
                model.YangLao2 = float.Parse(values[1]);

                // 医疗保险, 生育保险, 工伤保险 and 失业保险 use the same two-value layout, each filling its own
                // pair of model fields.
                values = settings.FirstOrDefault(x => x.SettingType == (int)SalarySettingType.医疗保险).SettingValue.Split(',');
                model.YiLiao1 = float.Parse(values[0]);
                model.YiLiao2 = float.Parse(values[1]);

                values = settings.FirstOrDefault(x => x.SettingType == (int)SalarySettingType.生育保险).SettingValue.Split(',');
                model.ShengYu1 = float.Parse(values[0]);
                model.ShengYu2 = float.Parse(values[1]);

                values = settings.FirstOrDefault(x => x.SettingType == (int)SalarySettingType.工伤保险).SettingValue.Split(',');
                model.GongShang1 = float.Parse(values[0]);
                model.GongShang2 = float.Parse(values[1]);

                values = settings.FirstOrDefault(x => x.SettingType == (int)SalarySettingType.失业保险).SettingValue.Split(',');
                model.ShiYe1 = float.Parse(values[0]);
                model.ShiYe2 = float.Parse(values[1]);

                // The 公积金 row fills HouseFund1 and HouseFund2, which are separate from the
                // HouseFundBase value read from the 基础配置 row.
                values = settings.FirstOrDefault(x => x.SettingType == (int)SalarySettingType.公积金).SettingValue.Split(',');
                model.HouseFund1 = float.Parse(values[0]);
                model.HouseFund2 = float.Parse(values[1]);

            }

            return View(model);
        }

        /// <summary>
        /// 保存员工薪资基本信息
        /// </summary>
        /// <param name="model">员工详细</param>
        /// <returns></returns>
        [Permission(PermissionNo = "P0503", IsJson = true)]
        public JsonResult SaveEmployeeSalaryBasicInfo(EmployeeDetailModel model)
        {
            var rst = new JsonResult();
            // Only the setting rows already stored for model.EmployeeId are updated; this action
            // adds none.
            var settings = Context.EmployeeSalarySetting.Where(x => x.EmployeeId == model.EmployeeId).ToList();

            // The values are written in the same positions that EmployeeDetail reads them from,
            // and bool.ToString produces "True" or "False", which bool.Parse reads back.
            settings.FirstOrDefault(x => x.SettingType == (int)SalarySettingType.基础配置).SettingValue = string.Format("{0},{1},{2},{3},{4},{5},{6}",
                        model.HasSalary.ToString(), model.HasInsurance.ToString(), model.HasHouseFund.ToString(), model.HasTax.ToString(),
                        model.BaseSalary.ToString(), model.InsuranceBase.ToString(), model.HouseFundBase.ToString());
            // Changing the order of any pair here requires the same change to the matching indexes
            // in EmployeeDetail.
            settings.FirstOrDefault(x => x.SettingType == (int)SalarySettingType.养老保险).SettingValue = string.Format("{0},{1}",
                        model.YangLao1.ToString(), model.YangLao2.ToString());
            settings.FirstOrDefault(x => x.SettingType == (int)SalarySettingType.医疗保险).SettingValue = string.Format("{0},{1}",
                        model.YiLiao1.ToString(), model.YiLiao2.ToString());
            settings.FirstOrDefault(x => x.SettingType == (int)SalarySettingType.生育保险).SettingValue = string.Format("{0},{1}",
                        model.ShengYu1.ToString(), model.ShengYu2.ToString());
            settings.FirstOrDefault(x => x.SettingType == (int)SalarySettingType.工伤保险).SettingValue = string.Format("{0},{1}",
                        model.GongShang1.ToString(), model.GongShang2.ToString());
            settings.FirstOrDefault(x => x.SettingType == (int)SalarySettingType.失业保险).SettingValue = string.Format("{0},{1}",
                        model.ShiYe1.ToString(), model.ShiYe2.ToString());
            settings.FirstOrDefault(x => x.SettingType == (int)SalarySettingType.公积金).SettingValue = string.Format("{0},{1}",
                       model.HouseFund1.ToString(), model.HouseFund2.ToString());

            // All seven updated rows are committed in one call.
            Context.SaveChanges();
            // The only result returned is state 0; this action has no state 1 reply.
            rst.Data = new { state = 0 };
            return rst;
        }
    }
}
