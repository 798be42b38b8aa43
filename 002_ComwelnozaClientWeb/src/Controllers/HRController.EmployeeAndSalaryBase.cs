/*
 * Handles employee editing and the company-wide salary base values. SaveEmployee either creates an
 * employee together with its login User and seven default EmployeeSalarySetting rows, or copies
 * posted fields onto an existing employee and its first User. It reports outcomes through a
 * ReturnValue code: 0 saved, 1 login taken, 2 employee not found, 3 unauthorized software.
 * SalarySetting and SaveSalaryBasicInfo form a round trip over six CompanySalarySetting rows. Each
 * row's SettingValue is a comma-separated list of four numbers that maps to four model fields and
 * is rewritten in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.UI.WebControls;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Utilities;
using CompanySalarySettingType = Com._welnoza.ClientWeb.Common.CompanySalarySettingType;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class HRController : BaseController
    {

        #region 编辑员工
        [Utilities.Permission(PermissionNo = "P0502", IsJson = true)]
        public JsonResult SaveEmployee(bool isActive, string loginId, string password,Employee employee)
        {
            JsonResult jr = new JsonResult();
            jr.JsonRequestBehavior = JsonRequestBehavior.AllowGet;

            #region 验证授权
            // The limit also applies to edits, because it runs before the new/edit split. Once
            // three employees exist on unauthorized software, every save returns code 3.
            if (GetLoginUser().SoftwareIsAuthorized == false && Context.Employee.Count() >= 3)
            {
                jr.Data = new { ReturnValue = 3, ReturnMessage = MSG_Software_UnAuthorized };
                return jr;
            } 
            #endregion

            #region 新增
            // An Id of 0 means the posted employee is new. Any other Id is treated as an edit of
            // an existing row.
            if (employee.Id == 0)
            {
                #region 判断账号是否存在
                // An empty loginId skips the uniqueness check, so several employees can be created
                // without a login.
                if (!string.IsNullOrEmpty(loginId))
                {
                    User oUserId = Context.User.FirstOrDefault(p => p.LoginId == loginId);
                    if (oUserId != null)
                    {
                        jr.Data = new { ReturnValue = 1 };
                        return jr;

                    }
                }
                #endregion

                #region 新增Employee

                // Every new employee starts with the default avatar path, whatever Face was
                // posted.
                employee.Face = @"/Upload/Profiles/default_avatar.gif";
                // The new User starts with the PermissionNo of every Permission whose IsDefault is
                // 1, joined by INTEGER_ARRAY_SEPARATOR. Its GUID is two new Guid strings
                // concatenated, with every CHAR_CENTER_LINE removed.
                User oUser = new User()
                {
                    LoginId = loginId,
                    IsActive = isActive,
                    UserName = employee.EmployeeName,
                    Permissions = string.Join(INTEGER_ARRAY_SEPARATOR, Context.Permission.Where(p => p.IsDefault == 1).Select(p => p.PermissionNo).ToList()),//默认权限
                    AutoGenerateUserId = false,
                    GUID = (Guid.NewGuid().ToString() + Guid.NewGuid().ToString()).Replace(CHAR_CENTER_LINE, ""),//自动GUID
                };
                // Password is set only when one is supplied, so an empty password leaves the field
                // unset. Otherwise it stores the MD5Utility.MD5Encrypt result.
                if (!string.IsNullOrEmpty(password))//密码可以为空
                {
                    oUser.Password = MD5Utility.MD5Encrypt(password);
                }

                // The User is attached through the employee's collection. Adding the employee then
                // inserts both in the same SaveChanges.
                employee.User.Add(oUser);
                #endregion

                #region 新增EmployeeSalarySetting
                // First throws if any of the seven setting names has no SystemSetting row, so all
                // seven must exist before an employee can be created.
                List<SystemSetting> oSystemSettingList = Context.SystemSetting.ToList();
                List<string> sValues = new List<string>();
                sValues.Add(oSystemSettingList.First(p => p.SettingName == SYSTEM_SETTING_CAO_LAO).SettingValue2);
                sValues.Add(oSystemSettingList.First(p => p.SettingName == SYSTEM_SETTING_HOUSE_FUND).SettingValue2);
                sValues.Add(oSystemSettingList.First(p => p.SettingName == SYSTEM_SETTING_YI_LIAO).SettingValue2);
                sValues.Add(oSystemSettingList.First(p => p.SettingName == SYSTEM_SETTING_SHENG_YU).SettingValue2);
                sValues.Add(oSystemSettingList.First(p => p.SettingName == SYSTEM_SETTING_GONG_SHANG).SettingValue2);
                sValues.Add(oSystemSettingList.First(p => p.SettingName == SYSTEM_SETTING_SHI_YE).SettingValue2);
                sValues.Add(oSystemSettingList.First(p => p.SettingName == SYSTEM_SETTING_TAX_BASE).SettingValue2);
                // The loop copies the list order into SettingType values: indexes 0 to 5 keep
                // their index, and index 6 (TAX_BASE) becomes 4 + 6 = 10. For example, the
                // SYSTEM_SETTING_HOUSE_FUND value becomes SettingType 1.
                for (int i = 0; i <= 6; i++)
                {
                    EmployeeSalarySetting oNode = new EmployeeSalarySetting
                    {
                        SettingType = (i == 6 ? i + 4 :i),
                        SettingValue = sValues[i]
                    };
                    employee.EmployeeSalarySetting.Add(oNode);
                }
                #endregion

                Context.Employee.Add(employee);
                Context.SaveChanges();
            }
                #endregion

            #region 编辑
            else
            {
                // The employee is loaded from the context so only the fields copied below change.
                // Other columns keep their stored values.
                Employee oEmployee = Context.Employee.FirstOrDefault(p => p.Id == employee.Id);
                if (oEmployee == null)
                {
                    jr.Data = new { ReturnValue = 2 };
                    return jr;
                }

                #region Employee
                // Every listed field is overwritten, so a field posted empty clears the stored
                // value.
                oEmployee.EmployeeName = employee.EmployeeName;
                oEmployee.EmployeeNo = employee.EmployeeNo;
                oEmployee.Gender = employee.Gender;
                oEmployee.DepartmentId = employee.DepartmentId;
                oEmployee.Birthday = employee.Birthday;
                oEmployee.IdCardNo = employee.IdCardNo;
                oEmployee.EmployeeType = employee.EmployeeType;
                oEmployee.EmployeeStatus = employee.EmployeeStatus;
                oEmployee.OfficePhone = employee.OfficePhone;
                oEmployee.Mobile = employee.Mobile;
                oEmployee.Email = employee.Email;
                oEmployee.Qualifications = employee.Qualifications;
                oEmployee.Nationality = employee.Nationality;
                oEmployee.Country = employee.Country;
                oEmployee.PoliticsStatus = employee.PoliticsStatus;
                oEmployee.MaritalStatus = employee.MaritalStatus;
                oEmployee.Position = employee.Position;
                oEmployee.OnboardDate = employee.OnboardDate;
                oEmployee.PositiveDate = employee.PositiveDate;
                oEmployee.LeaveDate = employee.LeaveDate;
                oEmployee.EmergencyContact = employee.EmergencyContact;
                oEmployee.EmergencyRelation = employee.EmergencyRelation;
                oEmployee.EmergencyPhone = employee.EmergencyPhone;
                oEmployee.FamilyAddress = employee.FamilyAddress;
                oEmployee.HuKou = employee.HuKou;
                oEmployee.Memo = employee.Memo;
                #endregion

                #region User
                // Only the first User linked to the employee is updated. Its UserName always
                // follows EmployeeName.
                var oUser = oEmployee.User.FirstOrDefault();
                oUser.UserName = oEmployee.EmployeeName;
                // Admin users keep their IsActive and LoginId, so only the name changes for them.
                if (!oUser.IsAdmin)
                {
                    oUser.IsActive = isActive;
                    oUser.LoginId = loginId;
                    //账号可以为空
                    if (!string.IsNullOrEmpty(loginId))
                    {
                        // The duplicate check excludes this user's own UserId. An unchanged
                        // loginId therefore passes. On a clash the method returns before
                        // SaveChanges, and the edits made above are not saved in this call.
                        if (Context.User.FirstOrDefault(p => p.LoginId == loginId && p.UserId != oUser.UserId) != null)
                        {
                            jr.Data = new { ReturnValue = 1 };
                            return jr;
                        }
                    }
                } 
                #endregion
                
                Context.SaveChanges();
            } 
            #endregion

            // For a new employee, this Id is read after SaveChanges has run on the added entity.
            jr.Data = new { ReturnValue = 0, Id = employee.Id };
            return jr;

        }
        #endregion

        #region 工资基础值
        [Utilities.Permission(PermissionNo = "P0503", IsJson = true)]
        public ActionResult SalarySetting()
        {
            SalarySettingModel model = new SalarySettingModel();
            List<CompanySalarySetting> oList = Context.CompanySalarySetting.ToList();
            // Each of the six setting types must have a row whose value splits into at least four
            // parts. Otherwise the lookup or indexing throws.
            string[] values = oList.FirstOrDefault(p => p.SettingType == (int)CompanySalarySettingType.养老保险).SettingValue.Split(',');

            // Positions 0 to 3 map in order. For example, a SettingValue of "8,16,0.5,0" gives
            // YangLao1 8, YangLao2 16, Insurance13 0.5 and Insurance14 0.
            model.YangLao1 = float.Parse(values[0]);
            model.YangLao2 = float.Parse(values[1]);
            model.Insurance13 = float.Parse(values[2]);
            model.Insurance14 = float.Parse(values[3]);

            values = oList.FirstOrDefault(p => p.SettingType == (int)CompanySalarySettingType.医疗保险).SettingValue.Split(',');

            model.YiLiao1 = float.Parse(values[0]);
            model.YiLiao2 = float.Parse(values[1]);
            model.Insurance23 = float.Parse(values[2]);
            model.Insurance24 = float.Parse(values[3]);

            values = oList.FirstOrDefault(p => p.SettingType == (int)CompanySalarySettingType.生育保险).SettingValue.Split(',');

            model.ShengYu1 = float.Parse(values[0]);
            model.ShengYu2 = float.Parse(values[1]);
            model.Insurance33 = float.Parse(values[2]);
            model.Insurance34 = float.Parse(values[3]);

            values = oList.FirstOrDefault(p => p.SettingType == (int)CompanySalarySettingType.工伤保险).SettingValue.Split(',');

            model.GongShang1 = float.Parse(values[0]);
            model.GongShang2 = float.Parse(values[1]);
            model.Insurance43 = float.Parse(values[2]);
            model.Insurance44 = float.Parse(values[3]);

            values = oList.FirstOrDefault(p => p.SettingType == (int)CompanySalarySettingType.失业保险).SettingValue.Split(',');

            model.ShiYe1 = float.Parse(values[0]);
            model.ShiYe2 = float.Parse(values[1]);
            model.Insurance53 = float.Parse(values[2]);
            model.Insurance54 = float.Parse(values[3]);


            values = oList.FirstOrDefault(p => p.SettingType == (int)CompanySalarySettingType.公积金).SettingValue.Split(',');

            model.HouseFund1 = float.Parse(values[0]);
            model.HouseFund2 = float.Parse(values[1]);
            model.HouseFund13 = float.Parse(values[2]);
            model.HouseFund14 = float.Parse(values[3]);

            return View(model);

        }

        #endregion

        #region 保存工资基础值
        [Utilities.Permission(PermissionNo = "P0503", IsJson = true)]
        public JsonResult SaveSalaryBasicInfo(SalarySettingModel model)
        {
            JsonResult jr = new JsonResult();
            List<CompanySalarySetting> oList = Context.CompanySalarySetting.ToList();

            // Values are written back in the same four-position order that SalarySetting parses.
            // Both sides use the current culture's float formatting, so a saved value reads back
            // unchanged.
            oList.FirstOrDefault(p => p.SettingType == (int)CompanySalarySettingType.养老保险).SettingValue = string.Format("{0},{1},{2},{3}",
                model.YangLao1.ToString(),
                model.YangLao2.ToString(),
                model.Insurance13.ToString(),
                model.Insurance14.ToString());

            oList.FirstOrDefault(p => p.SettingType == (int)CompanySalarySettingType.医疗保险).SettingValue = string.Format("{0},{1},{2},{3}",
                model.YiLiao1.ToString(),
                model.YiLiao2.ToString(),
                model.Insurance23.ToString(),
                model.Insurance24.ToString());

            oList.FirstOrDefault(p => p.SettingType == (int)CompanySalarySettingType.生育保险).SettingValue = string.Format("{0},{1},{2},{3}",
                model.ShengYu1.ToString(),
                model.ShengYu2.ToString(),
                model.Insurance33.ToString(),
                model.Insurance34.ToString());

            oList.FirstOrDefault(p => p.SettingType == (int)CompanySalarySettingType.工伤保险).SettingValue = string.Format("{0},{1},{2},{3}",
                model.GongShang1.ToString(),
                model.GongShang2.ToString(),
                model.Insurance43.ToString(),
                model.Insurance44.ToString());

            oList.FirstOrDefault(p => p.SettingType == (int)CompanySalarySettingType.失业保险).SettingValue = string.Format("{0},{1},{2},{3}",
                model.ShiYe1.ToString(),
                model.ShiYe2.ToString(),
                model.Insurance53.ToString(),
                model.Insurance54.ToString());

            oList.FirstOrDefault(p => p.SettingType == (int)CompanySalarySettingType.公积金).SettingValue = string.Format("{0},{1},{2},{3}",
                model.HouseFund1.ToString(),
                model.HouseFund2.ToString(),
                model.HouseFund13.ToString(),
                model.HouseFund14.ToString());


            // All six rows are updated in one SaveChanges. A missing row throws before anything is
            // saved.
            Context.SaveChanges();
            jr.Data = new { ReturnValue = 0 };
            return jr;
        }
        #endregion
    }
}
