/*
 * Builds a salary-detail query in which each EmployeeSalary row is projected into an
 * EmployeeSalaryInfo carrying the employee's name and its allowance, deduction and insurance
 * lines. Optional filters on status, month and employee name are stacked on, and the result is
 * ordered by MonthSn descending. The query is returned unexecuted, so the caller decides when it
 * runs.
 */
using System.Linq;
using System.Web.Mvc;
using System.Web.Security;
using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Utilities;
using Com._welnoza.ClientWeb.Models;
using System.Drawing.Imaging;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.SqlServer;
using System.Linq.Expressions;
using NPOI.POIFS.FileSystem;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System.Data.Entity.Validation;
using System.Data;
using System.Data.SqlClient;


namespace Com._welnoza.ClientWeb.Controllers
{
    /// <summary>
    /// HR相关
    /// </summary>
    public partial class HRController : BaseController
    {
        /// <summary>
        /// 获取实发工资明细
        /// </summary>
        /// <param name="status">状态</param>
        /// <param name="monthSn">月份</param>
        /// <param name="employeeName">员工姓名</param>
        /// <returns></returns>
        private IQueryable<EmployeeSalaryInfo> GetEmployeeSalaryInfo(string status, string monthSn, string employeeName)
        {
            // Nothing is read here; the projection, including the three child lists, is evaluated
            // only when the returned query is enumerated.
            var list = from a in this.Context.EmployeeSalary
                       where 1 == 1
                       select new EmployeeSalaryInfo
                       {
                           Id = a.Id,
                           MonthSn = a.MonthSn,
                           EmployeeId = a.EmployeeId,
                           BaseSalary = a.BaseSalary,
                           AdjustName = a.AdjustName,
                           AdustAmount = a.AdustAmount,
                           SalaryStatus = a.SalaryStatus,
                           PerformanceAmount = a.PerformanceAmount,
                           IncomeTax = a.IncomeTax,
                           TotalCost = a.TotalCost,
                           NetPay = a.NetPay,
                           EmployeeName = a.Employee.EmployeeName,
                           Allowance = a.EmployeeSalaryAllowance.Select((m) => new EmployeeSalaryAllowanceInfo
                           {
                               AllowanceName = m.AllowanceName,
                               AllowanceAmount = m.AllowanceAmount
                           }).ToList(),
                           Deducts = a.EmployeeSalaryDeduct.Select((m) => new EmployeeSalaryDeductInfo
                           {
                               DeductName = m.DeductName,
                               DeductAmount = m.DeductAmount
                           }).ToList(),
                           Insurances = a.EmployeeSalaryInsurance.Select((m) => new EmployeeSalaryInsuranceInfo
                           {
                               InsuranceType = m.InsuranceType,
                               InsuranceAmountC = m.InsuranceAmountC,
                               InsuranceAmountP = m.InsuranceAmountP
                           }).ToList()
                       };
            // Each filter is added only for a non-empty argument; null or "" omits that condition,
            // so three empty arguments return every salary row.
            if (!string.IsNullOrEmpty(status))
            {
                // int.Parse throws FormatException for non-numeric text and OverflowException
                // beyond the int range, before any query runs.
                int intStatus = int.Parse(status);
                list = list.Where(m => m.SalaryStatus == intStatus);
            }
            if (!string.IsNullOrEmpty(monthSn))
            {
                list = list.Where(m => m.MonthSn == monthSn);
            }
            if (!string.IsNullOrEmpty(employeeName))
            {
                // This is an equality test, not a substring search, so part of a name matches
                // nothing.
                list = list.Where(m => m.EmployeeName == employeeName);

            }
            // MonthSn is compared as a string; rows sharing a month have no defined order.
            list = list.OrderByDescending(m => m.MonthSn);

            // Callers can still add filters, paging or a count before execution.
            return list;
        }
    }
}
