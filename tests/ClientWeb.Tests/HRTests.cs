/*
 * Exercises the HR pages (departments, employees, permissions, salary settings and payroll) by
 * posting forms to the site, calling controller methods directly and reading rows back from the
 * database. Tests create employees through SaveEmployee and remove them in a finally block with
 * Remove, which deletes salaries, salary settings and users before the employee itself. Tests that
 * change the company insurance ranges first take a snapshot with CompanyRanges and write it back
 * by position with RestoreCompanyRanges. The class sits in the Jobs collection, so it does not run
 * in parallel with other collections while company-wide rows change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Controllers;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Utilities;
using Xunit;
using static TestKit;

[Collection("Jobs")]
public class HRTests
{
    /// <summary>
    /// Saves a new employee through the site. The licence stand-in refuses, so the site keeps the
    /// trial's limit of three employees: each test makes at most two and removes them again.
    /// </summary>
    static int NewEmployee(string name, string loginId)
    {
        // The mobile number and the login id are the same value, and the password is built from
        // it. A ReturnValue of 0 is success, and Id is the new employee's key.
        var answer = Json("/HR/SaveEmployee", Form("Id", 0, "EmployeeName", name, "DepartmentId", Root(), "EmployeeType", 1, "EmployeeStatus", 1,
            "Mobile", loginId, "isActive", "true", "loginId", loginId, "password", "pw" + loginId));
        Assert.Equal(0, answer["ReturnValue"]);
        return (int)answer["Id"];
    }

    /// <summary>
    /// First throws if no department has IsRoot set. New employees are placed under this
    /// department.
    /// </summary>
    static int Root()
    {
        using (var db = Db()) return db.Department.First(d => d.IsRoot).Id;
    }

    /// <summary>
    /// Dependents are removed before the employee, all in one SaveChanges: salary rows, salary
    /// settings and the linked users. Ids that match no employee are simply not found by the query.
    /// </summary>
    static void Remove(params int[] employeeIds)
    {
        using (var db = Db())
        {
            foreach (var e in db.Employee.Where(x => employeeIds.Contains(x.Id)).ToList())
            {
                db.EmployeeSalary.RemoveRange(e.EmployeeSalary);
                db.EmployeeSalarySetting.RemoveRange(e.EmployeeSalarySetting);
                db.User.RemoveRange(e.User);
                db.Employee.Remove(e);
            }
            db.SaveChanges();
        }
    }

    /// <summary>
    /// First throws when the employee has no user. EmployeeId links the two.
    /// </summary>
    static User UserOf(int employeeId)
    {
        using (var db = Db()) return db.User.First(u => u.EmployeeId == employeeId);
    }

    [Fact]
    public void Departments_AddListEditDelete()
    {
        string tag = Unique();
        // For department actions, ReturnCode 0 is success and 1 is failure, as the later delete
        // and read of a removed id show.
        Assert.Equal(0, Json("/HR/AddDepartment", Form("DepartmentName", "车间" + tag, "Memo", "m"))["ReturnCode"]);
        Assert.Equal(0, Json("/HR/AddDepartment", Form("DepartmentName", "财务" + tag))["ReturnCode"]);
        string page = Page("/HR/Department");
        Assert.Contains("车间" + tag, page);
        Assert.Contains("财务" + tag, page);

        int id;
        using (var db = Db()) id = db.Department.First(d => d.DepartmentName == "车间" + tag).Id;
        Assert.Equal(0, Json("/HR/UpdateDepartment", Form("Id", id, "DepartmentName", "一车间" + tag, "Memo", "m2"))["ReturnCode"]);
        // The department row comes back under ReturnValue.
        var got = D(Json("/HR/GetDepartment?Id=" + id)["ReturnValue"]);
        Assert.Equal("一车间" + tag, got["DepartmentName"]);
        Assert.Equal("m2", got["Memo"]);

        Assert.Equal(0, Json("/HR/DeleteDepartment", Form("Id", id))["ReturnCode"]);
        Assert.DoesNotContain("一车间" + tag, Page("/HR/Department"));
        Assert.Equal(1, Json("/HR/DeleteDepartment", Form("Id", id))["ReturnCode"]);
        Assert.Equal(1, Json("/HR/GetDepartment?Id=" + id)["ReturnCode"]);
    }

    [Fact]
    public void Employees_SaveListDetailResetPasswordDelete()
    {
        string tag = Unique();
        // Each login id is a three-digit prefix plus the tag's first eight characters, so the tag
        // needs at least eight characters. Each test uses its own prefix so their logins do not
        // collide.
        string login1 = "139" + tag.Substring(0, 8), login2 = "137" + tag.Substring(0, 8);
        int a = 0, b = 0;
        try
        {
            a = NewEmployee("张" + tag, login1);
            // a login that another user has: refused, for a new employee and for an edit
            Assert.Equal(1, Json("/HR/SaveEmployee", Form("Id", 0, "EmployeeName", "x", "isActive", "true", "loginId", login1))["ReturnValue"]);
            // The edit delegate resubmits employee a with a given name, active flag and login, and
            // returns only ReturnValue.
            Func<string, string, string, object> edit = (name, active, login) => Json("/HR/SaveEmployee", Form("Id", a, "EmployeeName", name, "DepartmentId", Root(),
                "EmployeeType", 1, "EmployeeStatus", 1, "isActive", active, "loginId", login))["ReturnValue"];
            // Taking the admin's login is refused with 1. Keeping its own login while deactivating
            // succeeds, and both the new name and IsActive reach the linked user row.
            Assert.Equal(1, edit("王" + tag, "true", Site.AdminLoginId));
            Assert.Equal(0, edit("王" + tag, "false", login1));
            Assert.Equal("王" + tag, UserOf(a).UserName);
            Assert.False(UserOf(a).IsActive);
            // An id that names no employee answers 2.
            Assert.Equal(2, Json("/HR/SaveEmployee", Form("Id", -5, "EmployeeName", "x", "isActive", "true"))["ReturnValue"]);

            b = NewEmployee("李" + tag, login2);
            string page = Page("/HR/Employee?sKeywords=" + tag);
            Assert.Contains("王" + tag, page);
            Assert.Contains("李" + tag, page);
            Assert.Contains(login2, Page("/HR/EmployeeDetail?Id=" + b));

            // the unlicensed site keeps to three employees, and then edits none
            using (var db = Db()) Assert.True(db.Employee.Count() >= 3);
            // ReturnValue 3 marks the employee limit, for a new employee and for an edit alike.
            Assert.Equal(3, Json("/HR/SaveEmployee", Form("Id", 0, "EmployeeName", "x", "isActive", "true", "loginId", "x" + tag))["ReturnValue"]);
            Assert.Equal(3, edit("赵" + tag, "true", login1));

            // the user list for choosing leaves out the admin
            var names = Controller<HRController>().BindUserDdlWithOutAdmin().Select(x => x.ItemText).ToList();
            Assert.Contains("李" + tag, names);
            Assert.DoesNotContain(names, n => n == "管理员");

            int userId = UserOf(a).UserId;
            // The stored password equals MD5Encrypt of the plain text, so the reset is saved
            // hashed. An unknown user id answers 1.
            Assert.Equal(0, Json("/HR/ResetUserPassword", Form("UserId", userId, "Password", "new" + tag))["ReturnCode"]);
            Assert.Equal(MD5Utility.MD5Encrypt("new" + tag), UserOf(a).Password);
            Assert.Equal(1, Json("/HR/ResetUserPassword", Form("UserId", -1, "Password", "x"))["ReturnCode"]);

            // the employee goes with its user and salary settings
            Assert.Equal(0, Json("/HR/DeleteEmployee", Form("Id", a))["state"]);
            using (var db = Db())
            {
                // A fresh context checks by key that the deleted employee's user and salary
                // settings are gone.
                Assert.False(db.User.Any(u => u.UserId == userId));
                Assert.False(db.EmployeeSalarySetting.Any(s => s.EmployeeId == a));
            }
            Assert.DoesNotContain("王" + tag, Page("/HR/Employee?sKeywords=" + tag));
            // A second delete of the same id answers state 1.
            Assert.Equal(1, Json("/HR/DeleteEmployee", Form("Id", a))["state"]);
        }
        finally { Remove(a, b); }
    }

    [Fact]
    public void Permissions_ReadUpdateCopyAndThePagesTheyOpen()
    {
        string tag = Unique();
        int a = 0;
        try
        {
            a = NewEmployee("权" + tag, "136" + tag.Substring(0, 8));
            int userId = UserOf(a).UserId;
            // Permissions are sent as a JSON array string and come back under data in the same
            // order.
            Assert.Equal(0, Json("/HR/UpdateUserPermission", Form("UserId", userId, "Permission", "[\"P0501\",\"P0601\"]"))["state"]);
            Assert.Equal(new object[] { "P0501", "P0601" }, (object[])Json("/HR/GetUserPermission?UserId=" + userId)["data"]);

            // signed in as that user: the department page opens, the employee page is refused
            Site.NewRequest();
            var login = Site.Controller<Site.LoginContinuation>();
            login.SignIn(login.Context.User.First(u => u.UserId == userId));
            // The HR controller is created after signing in as the new user, so the permission
            // check below runs with that user's permissions.
            var hr = Site.Controller<HRController>();
            // open reads the PermissionAttribute of the named HR action by reflection and runs its
            // OnActionExecuting with a context built from that controller. Type.GetMethod throws
            // AmbiguousMatchException if the action has overloads, and [0] needs the attribute to
            // be present. A pass returns normally, and a refusal throws NoPermissionException.
            Func<string, Action> open = action => () => ((PermissionAttribute)typeof(HRController).GetMethod(action).GetCustomAttributes(typeof(PermissionAttribute), true)[0])
                .OnActionExecuting(new ActionExecutingContext(hr.ControllerContext, new ReflectedActionDescriptor(typeof(HRController).GetMethod(action), action, new ReflectedControllerDescriptor(typeof(HRController))), new Dictionary<string, object>()));
            open("Department")();
            Assert.Throws<NoPermissionException>(open("Employee"));

            int admin;
            string adminPermissions;
            using (var db = Db())
            {
                var u = db.User.First(x => x.LoginId == Site.AdminLoginId);
                admin = u.UserId;
                adminPermissions = u.Permissions;
            }
            // CopyPermission copies from sUserId to dUserId. The admin's comma-separated
            // Permissions string, once split, must equal the copied list in order.
            Assert.Equal(0, Json("/HR/CopyPermission", Form("sUserId", admin, "dUserId", userId))["state"]);
            Assert.Equal(adminPermissions.Split(','), ((object[])Json("/HR/GetUserPermission?UserId=" + userId)["data"]).Cast<string>());
            // An empty array clears the list. Unknown user ids answer state 1 for both the read
            // and the update.
            Assert.Equal(0, Json("/HR/UpdateUserPermission", Form("UserId", userId, "Permission", "[]"))["state"]);
            Assert.Empty((object[])Json("/HR/GetUserPermission?UserId=" + userId)["data"]);
            Assert.Equal(1, Json("/HR/GetUserPermission?UserId=-1")["state"]);
            Assert.Equal(1, Json("/HR/UpdateUserPermission", Form("UserId", -1, "Permission", "[]"))["state"]);
        }
        finally { Remove(a); }
    }

    static string[] CompanyRanges()
    {
        // Reads every company salary setting value in Id order, so it can be restored later by
        // position.
        using (var db = Db()) return db.CompanySalarySetting.OrderBy(s => s.Id).Select(s => s.SettingValue).ToArray();
    }

    /// <summary>
    /// Writes the values back by position in the same Id order. This relies on no rows being added
    /// or removed in between, because values[i] is read for each row.
    /// </summary>
    static void RestoreCompanyRanges(string[] values)
    {
        using (var db = Db())
        {
            var rows = db.CompanySalarySetting.OrderBy(s => s.Id).ToList();
            for (int i = 0; i < rows.Count; i++) rows[i].SettingValue = values[i];
            db.SaveChanges();
        }
    }

    /// <summary>The company's insurance ranges: the pension's and the house fund's four values, the others 0.</summary>
    static string Ranges(string yangLao, string houseFund = "0,0,0,0")
    {
        var form = new List<object>();
        var names = "YangLao1 YangLao2 Insurance13 Insurance14 YiLiao1 YiLiao2 Insurance23 Insurance24 ShengYu1 ShengYu2 Insurance33 Insurance34 GongShang1 GongShang2 Insurance43 Insurance44 ShiYe1 ShiYe2 Insurance53 Insurance54 HouseFund1 HouseFund2 HouseFund13 HouseFund14".Split(' ');
        // There are 24 names in six groups of four. Indexes 0 to 3 take the four yangLao values,
        // 20 to 23 the four houseFund values, and the rest 0, so each argument needs four
        // comma-separated values. For example, "101,202,1003,2004" gives YangLao1=101,
        // YangLao2=202, Insurance13=1003 and Insurance14=2004.
        for (int i = 0; i < names.Length; i++) { form.Add(names[i]); form.Add(i < 4 ? yangLao.Split(',')[i] : i >= 20 ? houseFund.Split(',')[i - 20] : "0"); }
        return Form(form.ToArray());
    }

    static void SalaryBasics(int employeeId, int baseSalary, int insuranceBase, int yangLaoPersonal, int yangLaoCompany, int houseFundBase = 0, int houseFund = 0)
    {
        // HasHouseFund is true only when a house fund base is given. HouseFund1 and HouseFund2
        // take the same rate, and YangLao1 and YangLao2 take the personal and company rates.
        var form = new List<object> { "EmployeeId", employeeId, "HasSalary", "true", "HasInsurance", "true", "HasHouseFund", houseFundBase > 0 ? "true" : "false", "HasTax", "true",
            "BaseSalary", baseSalary, "InsuranceBase", insuranceBase, "HouseFundBase", houseFundBase, "YangLao1", yangLaoPersonal, "YangLao2", yangLaoCompany, "HouseFund1", houseFund, "HouseFund2", houseFund };
        // The other insurance types get 0 for both shares.
        foreach (var name in "YiLiao1 YiLiao2 ShengYu1 ShengYu2 GongShang1 GongShang2 ShiYe1 ShiYe2".Split(' ')) { form.Add(name); form.Add(0); }
        Assert.Equal(0, Json("/HR/SaveEmployeeSalaryBasicInfo", Form(form.ToArray()))["state"]);
    }

    [Fact]
    public void SalarySettings_CompanyRangesAndEmployeeBasics()
    {
        string tag = Unique();
        var saved = CompanyRanges();
        int a = 0;
        try
        {
            // Each saved value must show up again on the settings page as an input value.
            Assert.Equal(0, Json("/HR/SaveSalaryBasicInfo", Ranges("101,202,1003,2004"))["ReturnValue"]);
            string page = Page("/HR/SalarySetting");
            foreach (var v in new[] { "101", "202", "1003", "2004" }) Assert.Contains("value=\"" + v + "\"", page);

            a = NewEmployee("薪" + tag, "135" + tag.Substring(0, 8));
            // Base salary 5000, insurance base 3000, YangLao 8 personal and 20 company. The detail
            // page must echo these as input values and tick HasSalary.
            SalaryBasics(a, 5000, 3000, 8, 20);
            page = Page("/HR/EmployeeDetail?Id=" + a);
            Assert.Contains("name=\"BaseSalary\" value=\"5000\"", page);
            Assert.Contains("name=\"YangLao2\" value=\"20\"", page);
            Assert.Contains("name=\"HasSalary\" value=\"true\" checked", page);
        }
        finally { Remove(a); RestoreCompanyRanges(saved); }
    }

    [Fact]
    public void FormatInsurance_KeepsEachShareInsideItsRange()
    {
        var ranges = new InsuranceRangeConfig { YangLaoL1 = 100, YangLaoL2 = 200, YangLaoH1 = 1000, YangLaoH2 = 2000 };
        var low = new EmployeeSalaryInsurance { InsuranceAmountP = 50, InsuranceAmountC = 2500 };
        // With these ranges, a personal share of 50 is raised to YangLaoL1 (100) and a company
        // share of 2500 is lowered to YangLaoH2 (2000).
        Controller<HRController>().FormatInsurance(low, ranges, SalaryInsuranceType.养老保险);
        Assert.Equal(100m, low.InsuranceAmountP);
        Assert.Equal(2000m, low.InsuranceAmountC);
        var inside = new EmployeeSalaryInsurance { InsuranceAmountP = 240.456m, InsuranceAmountC = 600 };
        // A share inside its range is kept but rounded to two places: 240.456 becomes 240.46, and
        // 600 stays 600.
        Controller<HRController>().FormatInsurance(inside, ranges, SalaryInsuranceType.养老保险);
        Assert.Equal(240.46m, inside.InsuranceAmountP);
        Assert.Equal(600m, inside.InsuranceAmountC);
    }

    [Fact]
    public void Payroll_TakesTheHouseFundFromItsOwnBase()
    {
        string tag = Unique();
        // The month is a year from 2060 to 2099 followed by 01 to 09.
        string month = (2060 + new Random().Next(40)).ToString() + "0" + (1 + new Random().Next(9));
        var saved = CompanyRanges();
        int a = 0;
        try
        {
            // Only the house fund has non-zero values here, 1000 in HouseFund13 and HouseFund14.
            // All YangLao values are 0.
            Assert.Equal(0, Json("/HR/SaveSalaryBasicInfo", Ranges("0,0,0,0", "0,0,1000,1000"))["ReturnValue"]);
            a = NewEmployee("房" + tag, "132" + tag.Substring(0, 8));
            // Base salary 8000, insurance base 6000, house fund base 5000 at 7%. The fund shares
            // must be 7% of 5000 = 350 each, not 7% of 6000 = 420 or of 8000 = 560.
            SalaryBasics(a, 8000, 6000, 0, 0, 5000, 7);
            Assert.Equal(0, Json("/HR/GeneratePayroll", Form("month", month, "type", 1))["success"]);
            using (var db = Db())
            {
                var fund = db.EmployeeSalaryInsurance.First(i => i.EmployeeSalary.EmployeeId == a && i.EmployeeSalary.MonthSn == month && i.InsuranceType == (int)SalaryInsuranceType.公积金);
                Assert.Equal(350m, fund.InsuranceAmountP);
                Assert.Equal(350m, fund.InsuranceAmountC);
            }
            // The month's unpaid salaries are removed through the site, and the answer is not
            // checked.
            Site.Page("/HR/DeleteExistedUnPaidSalary", Form("month", month));
        }
        finally { Remove(a); RestoreCompanyRanges(saved); }
    }

    [Fact]
    public void Payroll_GenerateSetPerformanceAdjustHistoryExcelDelete()
    {
        string tag = Unique();
        var random = new Random();
        // The month is a year from 2060 to 2099 followed by a two-digit month from 01 to 12.
        string month = (2060 + random.Next(40)).ToString() + (1 + random.Next(12)).ToString("00");
        var saved = CompanyRanges();
        int a = 0, b = 0;
        try
        {
            // For employee a, the personal share is 8% of 3000 = 240 and the company share 20% of
            // 3000 = 600. Both lie between these range values.
            Assert.Equal(0, Json("/HR/SaveSalaryBasicInfo", Ranges("100,200,1000,2000"))["ReturnValue"]);
            a = NewEmployee("甲" + tag, "134" + tag.Substring(0, 8));
            b = NewEmployee("乙" + tag, "133" + tag.Substring(0, 8));
            SalaryBasics(a, 5000, 3000, 8, 20);
            SalaryBasics(b, 4000, 3000, 8, 20);

            // With type 1 the month is generated, and success is 0 when it works.
            Assert.Equal(0, Json("/HR/GeneratePayroll", Form("month", month, "type", 1))["success"]);
            string page = Page("/HR/Payroll?sMonthSn=" + month);
            Assert.Contains("甲" + tag, page);
            Assert.Contains("乙" + tag, page);
            // a second run keeps what is there
            Assert.Equal(0, Json("/HR/GeneratePayroll", Form("month", month, "type", 0))["count"]);

            EmployeeSalary salary;
            using (var db = Db()) salary = db.EmployeeSalary.First(s => s.EmployeeId == a && s.MonthSn == month);
            // 5000 less the personal pension share (8% of 3000) is under the tax base of 5000
            Assert.Equal(4760m, salary.NetPay);
            Assert.Equal(0m, salary.IncomeTax);

            // with 1000 performance and -100 adjustment, the 660 of 5660 over the tax base falls in the 3% bracket
            Assert.Equal(0, Json("/HR/SetPerformance", Form("id", salary.Id, "amount", 1000))["success"]);
            Assert.Equal(0, Json("/HR/SetAdjust", Form("id", salary.Id, "reason", "补贴", "amount", -100))["status"]);
            using (var db = Db()) salary = db.EmployeeSalary.First(s => s.Id == salary.Id);
            Assert.Equal(19.8m, salary.IncomeTax);
            // Net pay is 5660 less the 19.8 tax, which is 5640.2.
            Assert.Equal(5640.2m, salary.NetPay);
            // the employer pays the gross 5900 (the withheld personal share of 240 included) and the company share of 600
            Assert.Equal(6500m, salary.TotalCost);
            // An unknown salary id answers 1 for both actions.
            Assert.Equal(1, Json("/HR/SetPerformance", Form("id", -1, "amount", 1))["success"]);
            Assert.Equal(1, Json("/HR/SetAdjust", Form("id", -1, "reason", "x", "amount", 1))["status"]);

            var sheet = Sheet(Controller<HRController>().GetPayrollExcel(month));
            var cells = Cells(sheet).ToList();
            Assert.Contains("甲" + tag, cells);
            Assert.Contains("乙" + tag, cells);
            // The adjustment appears in the sheet as its reason and its amount to two places.
            Assert.Contains("补贴:-100.00", cells);

            // paid salaries are the history
            using (var db = Db())
            {
                // Marking the salary paid directly in the database moves it from the payroll list
                // to the history.
                db.EmployeeSalary.First(s => s.Id == salary.Id).SalaryStatus = (int)EmployeeSalaryStatus.已发;
                db.SaveChanges();
            }
            Assert.Contains("5640.2", Page("/HR/PayrollHistory?sMonthSn=" + month + "&sEmployeeName=" + Uri.EscapeDataString("甲" + tag)));
            Assert.DoesNotContain("甲" + tag, Page("/HR/Payroll?sMonthSn=" + month));

            int other;
            using (var db = Db()) other = db.EmployeeSalary.First(s => s.EmployeeId == b && s.MonthSn == month).Id;
            // success 0 means employee b's salary for the month was deleted.
            Assert.Equal(0, Json("/HR/DeleteEmployeeSalary", Form("id", other))["success"]);
            Assert.DoesNotContain("乙" + tag, Page("/HR/Payroll?sMonthSn=" + month));
            // the month's delete button sends its form and shows the payroll again (_Send)
            string payroll = Page("/HR/Payroll?sMonthSn=" + month);
            Assert.Contains("<form data-json method=\"post\" action=\"/HR/DeleteExistedUnPaidSalary\">", payroll);
            Assert.Contains("location.reload()", payroll);
            // making the month again, or deleting it, leaves the paid salary as it is
            Assert.Equal(1, Json("/HR/GeneratePayroll", Form("month", month, "type", 1))["count"]);
            Site.Page("/HR/DeleteExistedUnPaidSalary", Form("month", month));
            // After the delete, Single expects exactly one salary row left in the month: employee
            // a's paid one.
            using (var db = Db()) Assert.Equal(salary.Id, db.EmployeeSalary.Single(s => s.MonthSn == month).Id);
        }
        finally { Remove(a, b); RestoreCompanyRanges(saved); }
    }
}
