/*
 * Generates, lists, recomputes and deletes monthly EmployeeSalary records together with their
 * allowance, deduction and insurance child rows. GeneratePayroll builds one unpaid record per
 * eligible employee for a yyyyMM month. It can first call DeleteExistedUnPaidSalary to clear that
 * month's unpaid records. Payroll pages through the unpaid records of a month, and SetPerformance
 * updates one record's PerformanceAmount and reruns CalculateSalary on it. Both deletion helpers
 * remove child rows before the EmployeeSalary rows they belong to.
 */
using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Utilities;
using System;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class HRController : BaseController
    {
        /// <summary>
        /// 员工薪资明细列表
        /// </summary>
        /// <param name="sMonthSn">查询月份(yyyMM)</param>
        /// <param name="message">提示信息（删除成功，保存成功）</param>
        /// <param name="page"></param>
        /// <returns></returns>
        public ActionResult Payroll(string sMonthSn, string message, string page)
        {

            EmployeeSalaryList model = new EmployeeSalaryList();
            PagerConfig pageConfig = GetPagerConfig(page);
            // The route value is recorded before the default month is applied, so pager links keep
            // the month exactly as the request passed it.
            model.RouterDirectory.Add("sMonthSn", sMonthSn);

            // Without a month, the list shows the month before the current one.
            if (string.IsNullOrEmpty(sMonthSn))
            {
                sMonthSn = DateTime.Now.AddMonths(-1).ToString("yyyyMM");
            }
            ViewBag.sMonthSn = sMonthSn;


            if (!string.IsNullOrEmpty(message))
            {
                ViewBag.message = string.Format("{0}操作成功！", message);
            }

            // Only records with status 未发 are listed.
            var list = GetEmployeeSalaryInfo(((int)EmployeeSalaryStatus.未发).ToString(), sMonthSn, null);
            pageConfig.TotalRecord = list.Count();
            // CurrentPage is 1-based. For example, page 3 with a PageSize of 20 skips 40 records.
            int skipCount = (pageConfig.CurrentPage - 1) * pageConfig.PageSize;

            var pagerList = list.Skip(skipCount).Take(pageConfig.PageSize);
            model.Salaries = pagerList.ToList();
            model.PagerConfig = pageConfig;

            return View(model);
        }

        /// <summary>
        /// 删除指定月份未发放的薪资数据
        /// </summary>
        /// <param name="month"></param>
        public void DeleteExistedUnPaidSalary(string month)
        {
            //删除所罗列出的月份薪资数据
            string delAllowance = "DELETE FROM EmployeeSalaryAllowance WHERE EmployeeSalaryId IN (SELECT id FROM EmployeeSalary WHERE MonthSn=@MonthSn AND SalaryStatus=@SalaryStatus)";
            // Each command gets its own SqlParameter array, because ADO.NET does not let one
            // SqlParameter belong to two commands' collections at once.
            SqlParameter[] parameters1 = { new System.Data.SqlClient.SqlParameter { ParameterName = "@MonthSn", Value = month }, new System.Data.SqlClient.SqlParameter { ParameterName = "@SalaryStatus", Value = (int)EmployeeSalaryStatus.未发 } };
            // Child rows are deleted first. Their subquery finds the parent rows by month and
            // status, so deleting the parents first would leave no match and the children would
            // remain.
            Context.Database.ExecuteSqlCommand(delAllowance, parameters1);

            string delInsurance = "DELETE FROM EmployeeSalaryInsurance WHERE EmployeeSalaryId IN (SELECT id FROM EmployeeSalary WHERE MonthSn=@MonthSn AND SalaryStatus=@SalaryStatus)";
            SqlParameter[] parameters2 = { new System.Data.SqlClient.SqlParameter { ParameterName = "@MonthSn", Value = month }, new System.Data.SqlClient.SqlParameter { ParameterName = "@SalaryStatus", Value = (int)EmployeeSalaryStatus.未发 } };
            Context.Database.ExecuteSqlCommand(delInsurance, parameters2);

            string delDeduct = "DELETE FROM EmployeeSalaryDeduct WHERE EmployeeSalaryId IN (SELECT id FROM EmployeeSalary WHERE MonthSn=@MonthSn AND SalaryStatus=@SalaryStatus)";
            SqlParameter[] parameters3 = { new System.Data.SqlClient.SqlParameter { ParameterName = "@MonthSn", Value = month }, new System.Data.SqlClient.SqlParameter { ParameterName = "@SalaryStatus", Value = (int)EmployeeSalaryStatus.未发 } };
            Context.Database.ExecuteSqlCommand(delDeduct, parameters3);

            // Only unpaid records for the month are removed. Records in any other status survive
            // regeneration.
            string delSalary = "DELETE FROM EmployeeSalary WHERE MonthSn=@MonthSn AND SalaryStatus=@SalaryStatus";
            SqlParameter[] parameters4 = { new System.Data.SqlClient.SqlParameter { ParameterName = "@MonthSn", Value = month }, new System.Data.SqlClient.SqlParameter { ParameterName = "@SalaryStatus", Value = (int)EmployeeSalaryStatus.未发 } };
            Context.Database.ExecuteSqlCommand(delSalary, parameters4);

            // Each ExecuteSqlCommand runs immediately. SaveChanges only flushes whatever the
            // context already tracks.
            Context.SaveChanges();
        }

        /// <summary>
        /// 按Id删除员工薪资数据，及其所有的津贴、扣款、社保明细
        /// </summary>
        /// <param name="id">EmployeeSalaryId</param>
        public void DeleteSalaryById(int id)
        {
            // Deletes by a single EmployeeSalary Id in the same child-then-parent order. An Id
            // with no rows deletes nothing.
            string delAllowance = "DELETE FROM EmployeeSalaryAllowance WHERE EmployeeSalaryId=@EmployeeSalaryId";
            SqlParameter[] parameters1 = { new System.Data.SqlClient.SqlParameter { ParameterName = "@EmployeeSalaryId", Value = id } };
            Context.Database.ExecuteSqlCommand(delAllowance, parameters1);

            string delInsurance = "DELETE FROM EmployeeSalaryInsurance WHERE EmployeeSalaryId=@EmployeeSalaryId";
            SqlParameter[] parameters2 = { new System.Data.SqlClient.SqlParameter { ParameterName = "@EmployeeSalaryId", Value = id } };
            Context.Database.ExecuteSqlCommand(delInsurance, parameters2);

            string delDeduct = "DELETE FROM EmployeeSalaryDeduct WHERE EmployeeSalaryId=@EmployeeSalaryId";
            SqlParameter[] parameters3 = { new System.Data.SqlClient.SqlParameter { ParameterName = "@EmployeeSalaryId", Value = id } };
            Context.Database.ExecuteSqlCommand(delDeduct, parameters3);

            string delSalary = "DELETE FROM EmployeeSalary WHERE Id=@EmployeeSalaryId";
            SqlParameter[] parameters4 = { new System.Data.SqlClient.SqlParameter { ParameterName = "@EmployeeSalaryId", Value = id } };
            Context.Database.ExecuteSqlCommand(delSalary, parameters4);

            Context.SaveChanges();
        }

        /// <summary>
        /// 生成指定月份的薪资数据
        /// </summary>
        /// <param name="month">yyyyMM</param>
        /// <returns></returns>
        public JsonResult GeneratePayroll(string month, int type)
        {
            var result = new JsonResult();
            //1: re generate, 0: generate directly
            if (type == 1)
            {
                // With type 1, the month's unpaid records are removed first. The existing-record
                // list below is read afterwards, so only records in other statuses still block
                // regeneration.
                DeleteExistedUnPaidSalary(month);
            }


            // The month must match yyyyMM exactly, or ParseExact throws. enddt is the first day of
            // the following month, so the range is start inclusive, end exclusive.
            DateTime startdt = DateTime.ParseExact(month, "yyyyMM", null);
            DateTime enddt = startdt.AddMonths(1);
            // An employee qualifies if they have no leave date or left on or after the month's
            // first day, and have no onboard date or joined before the next month starts.
            var employees = Context.Employee.Include(c => c.EmployeeSalarySetting)
               .Where(e => (e.LeaveDate.HasValue == false || e.LeaveDate >= startdt) && (e.OnboardDate.HasValue == false || e.OnboardDate < enddt))
               .ToList();
            // Records of any status already present for the month are fetched once, so each
            // employee is checked in memory.
            var exsitedSalaries = Context.EmployeeSalary.Where(s => s.MonthSn == month).ToList();

            //获取工资配置
            var insuranceCfg = GetInsuranceRangeConfig();
            var taxCfg = GetSalaryTaxConfig();
            int successCount = 0;
            foreach (var e in employees)
            {
                EmployeeSalaryConfig salaryCfg = GetEmployeeSalaryConfig(e.EmployeeSalarySetting.ToList());
                // Employees whose settings report no salary get no record.
                if (!salaryCfg.HasSalary)
                {
                    continue;
                }

                // At most one record per employee and month is created. Anyone who already has one
                // is skipped.
                var existedSalary = exsitedSalaries.FirstOrDefault(c => c.EmployeeId == e.Id);
                if (existedSalary != null)
                {
                    continue;
                }


                //生成员工薪资数据
                EmployeeSalary sl = new EmployeeSalary();
                sl.EmployeeId = e.Id;
                sl.MonthSn = month;
                // New records start unpaid with zero adjustment and zero performance.
                // SetPerformance can change the performance amount later.
                sl.AdustAmount = 0;

                sl.SalaryStatus = (int)EmployeeSalaryStatus.未发;
                sl.PerformanceAmount = 0;

                sl.BaseSalary = salaryCfg.BaseSalary;

                foreach (var set in e.EmployeeSalarySetting)
                {

                    //津贴
                    if (set.SettingType == (int)SalarySettingType.津贴)
                    {
                        EmployeeSalaryAllowance allo = new EmployeeSalaryAllowance();
                        allo.AllowanceName = set.SettingName;
                        // decimal.Parse throws on a non-numeric SettingValue, which aborts the
                        // whole run before SaveChanges.
                        allo.AllowanceAmount = decimal.Parse(set.SettingValue);
                        sl.EmployeeSalaryAllowance.Add(allo);
                    }

                    //扣款项目
                    if (set.SettingType == (int)SalarySettingType.扣款)
                    {
                        EmployeeSalaryDeduct dd = new EmployeeSalaryDeduct();
                        dd.DeductName = set.SettingName;
                        dd.DeductAmount = decimal.Parse(set.SettingValue);
                        sl.EmployeeSalaryDeduct.Add(dd);
                    }


                    //只有交纳了社保才计算
                    //养老保险
                    if (set.SettingType == (int)SalarySettingType.养老保险)
                    {
                        // Insurance rows are created only when the employee's config has
                        // insurance. For each type, the setting's first two comma parts are the
                        // personal and company rates in percent.
                        if (salaryCfg.hasInsurance)
                        {
                            var pensionAmount = set.SettingValue.Split(',');
                            EmployeeSalaryInsurance si = new EmployeeSalaryInsurance();
                            si.InsuranceType = (int)SalaryInsuranceType.养老保险;
                            // Amount is base times rate divided by 100. For example, a base of
                            // 5000 with "8,16" gives 400 personal and 800 company, before
                            // FormatInsurance adjusts the row against insuranceCfg.
                            si.InsuranceAmountP = salaryCfg.InsuranceBase * decimal.Parse(pensionAmount[0]) / 100;
                            si.InsuranceAmountC = salaryCfg.InsuranceBase * decimal.Parse(pensionAmount[1]) / 100;
                            FormatInsurance(si, insuranceCfg, SalaryInsuranceType.养老保险);
                            sl.EmployeeSalaryInsurance.Add(si);
                        }

                    }

                    //医疗保险
                    if (set.SettingType == (int)SalarySettingType.医疗保险)
                    {
                        if (salaryCfg.hasInsurance)
                        {
                            var pensionAmount = set.SettingValue.Split(',');
                            EmployeeSalaryInsurance si = new EmployeeSalaryInsurance();
                            si.InsuranceType = (int)SalaryInsuranceType.医疗保险;
                            si.InsuranceAmountP = salaryCfg.InsuranceBase * decimal.Parse(pensionAmount[0]) / 100;
                            si.InsuranceAmountC = salaryCfg.InsuranceBase * decimal.Parse(pensionAmount[1]) / 100;
                            FormatInsurance(si, insuranceCfg, SalaryInsuranceType.医疗保险);
                            sl.EmployeeSalaryInsurance.Add(si);
                        }
                    }

                    //生育保险
                    if (set.SettingType == (int)SalarySettingType.生育保险)
                    {
                        if (salaryCfg.hasInsurance)
                        {
                            var pensionAmount = set.SettingValue.Split(',');
                            EmployeeSalaryInsurance si = new EmployeeSalaryInsurance();
                            si.InsuranceType = (int)SalaryInsuranceType.生育保险;
                            si.InsuranceAmountP = salaryCfg.InsuranceBase * decimal.Parse(pensionAmount[0]) / 100;
                            si.InsuranceAmountC = salaryCfg.InsuranceBase * decimal.Parse(pensionAmount[1]) / 100;
                            FormatInsurance(si, insuranceCfg, SalaryInsuranceType.生育保险);
                            sl.EmployeeSalaryInsurance.Add(si);
                        }
                    }

                    //工伤保险
                    if (set.SettingType == (int)SalarySettingType.工伤保险)
                    {
                        if (salaryCfg.hasInsurance)
                        {
                            var pensionAmount = set.SettingValue.Split(',');
                            EmployeeSalaryInsurance si = new EmployeeSalaryInsurance();
                            si.InsuranceType = (int)SalaryInsuranceType.工伤保险;
                            si.InsuranceAmountP = salaryCfg.InsuranceBase * decimal.Parse(pensionAmount[0]) / 100;
                            si.InsuranceAmountC = salaryCfg.InsuranceBase * decimal.Parse(pensionAmount[1]) / 100;
                            FormatInsurance(si, insuranceCfg, SalaryInsuranceType.工伤保险);
                            sl.EmployeeSalaryInsurance.Add(si);
                        }
                    }

                    //失业保险
                    if (set.SettingType == (int)SalarySettingType.失业保险)
                    {
                        if (salaryCfg.hasInsurance)
                        {
                            var pensionAmount = set.SettingValue.Split(',');
                            EmployeeSalaryInsurance si = new EmployeeSalaryInsurance();
                            si.InsuranceType = (int)SalaryInsuranceType.失业保险;
                            si.InsuranceAmountP = salaryCfg.InsuranceBase * decimal.Parse(pensionAmount[0]) / 100;
                            si.InsuranceAmountC = salaryCfg.InsuranceBase * decimal.Parse(pensionAmount[1]) / 100;
                            FormatInsurance(si, insuranceCfg, SalaryInsuranceType.失业保险);
                            sl.EmployeeSalaryInsurance.Add(si);
                        }
                    }

                    //住房公积金
                    if (set.SettingType == (int)SalarySettingType.公积金)
                    {
                        // The fund row is gated by hasHouseFund instead of hasInsurance.
                        if (salaryCfg.hasHouseFund)
                        {
                            var pensionAmount = set.SettingValue.Split(',');
                            EmployeeSalaryInsurance si = new EmployeeSalaryInsurance();
                            si.InsuranceType = (int)SalaryInsuranceType.公积金;
                            // The fund uses HouseFundBase instead of InsuranceBase, with the same
                            // percent formula.
                            si.InsuranceAmountP = salaryCfg.HouseFundBase * decimal.Parse(pensionAmount[0]) / 100;
                            si.InsuranceAmountC = salaryCfg.HouseFundBase * decimal.Parse(pensionAmount[1]) / 100;
                            FormatInsurance(si, insuranceCfg, SalaryInsuranceType.公积金);
                            sl.EmployeeSalaryInsurance.Add(si);

                        }
                    }

                }




                //计算个人所得税
                CalculateSalary(salaryCfg, taxCfg, sl);

                // CalculateSalary receives sl only after every allowance, deduction and insurance
                // row has been attached. The record counts toward the result only once it is
                // queued for insert.
                successCount++;
                Context.EmployeeSalary.Add(sl);

            }

            // All generated records and their child rows are inserted in one SaveChanges at the
            // end.
            Context.SaveChanges();

            // A success value of 0 means the run finished. count is the number of new records,
            // which is 0 when every employee was skipped.
            result.Data = new { success = 0, count = successCount };
            return result;
        }

        /// <summary>
        /// 删除员工薪资
        /// </summary>
        /// <param name="id">EmployeeSalaryId</param>
        /// <returns></returns>
        public JsonResult DeleteEmployeeSalary(int id)
        {
            var result = new JsonResult();

            // The result reports success even when no record has that Id, because the deletes then
            // affect no rows.
            DeleteSalaryById(id);

            result.Data = new { success = 0 };
            return result;
        }

        /// <summary>
        /// 设置绩效
        /// </summary>
        /// <param name="id"></param>
        /// <param name="amount"></param>
        /// <returns></returns>
        public JsonResult SetPerformance(int id, decimal? amount)
        {
            var result = new JsonResult();
            // The allowance, deduction and insurance collections are loaded together with the
            // record.
            var salarye = Context.EmployeeSalary.Include(c => c.EmployeeSalaryAllowance)
                .Include(c => c.EmployeeSalaryDeduct)
                .Include(c => c.EmployeeSalaryInsurance)
                .FirstOrDefault(p => p.Id == id);

            if (salarye == null)
            {
                result.Data = new { success = 1, error = "绩效访问不到" };
                return result;
            }

            // A missing amount is stored as zero.
            if (!amount.HasValue)
            {
                amount = 0;
            }
            // Rounded to two places with the default midpoint-to-even rule. For example, 123.456
            // becomes 123.46.
            salarye.PerformanceAmount = Math.Round(amount.Value, 2);


            // The config is rebuilt from the employee's current settings, so setting changes made
            // since generation take effect here.
            EmployeeSalaryConfig salaryCfg = GetEmployeeSalaryConfig(salarye.Employee.EmployeeSalarySetting.ToList());

            //获取工资配置
            var insuranceCfg = GetInsuranceRangeConfig();
            var taxCfg = GetSalaryTaxConfig();
            // The record is recalculated in place with the new PerformanceAmount, and the changes
            // are saved below.
            CalculateSalary(salaryCfg, taxCfg, salarye);

            Context.SaveChanges();

            result.Data = new { success = 0 };
            return result;
        }
    }
}
