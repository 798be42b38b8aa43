/*
 * Calculates and stores monthly salary figures for an employee and lists past payroll. SetAdjust
 * loads one salary record, writes the adjustment, and reruns CalculateSalary. CalculateSalary sums
 * base, performance, adjustment and allowances, then subtracts deductions and the P share of each
 * insurance row. It gets income tax from CalculateTax, using brackets that GetSalaryTaxConfig
 * parses from a configuration row. GetEmployeeSalaryConfig and GetInsuranceRangeConfig parse
 * comma-separated setting strings into typed configs, FormatInsurance clamps an insurance row's
 * two amounts into the configured ranges, and PayrollHistory pages salary records for one month.
 */
using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Utilities;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Configuration;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.HPSF;
using NPOI.POIFS.FileSystem;
using NPOI.Util;
using System.Security.AccessControl;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class HRController : BaseController
    {
        /// <summary>
        /// Returns status 1 when no salary record has this id. Otherwise it saves the new
        /// adjustment with the recalculated totals and returns status 0. The three child
        /// collections are loaded eagerly because CalculateSalary sums over them.
        /// </summary>
        public JsonResult SetAdjust(int id, string reason, decimal? amount)
        {
            JsonResult json = new JsonResult();
            var model = Context.EmployeeSalary.Include(b => b.EmployeeSalaryAllowance).Include(b => b.EmployeeSalaryDeduct).Include(b => b.EmployeeSalaryInsurance).FirstOrDefault(w => w.Id == id);
            if (model == null)
            {
                json.Data = new { status = 1, info = "数据错误" };
                return json;
            }
            model.AdjustName = reason;
            // A missing amount sets the adjustment to zero rather than keeping the old one. The
            // value is rounded to two places before it enters the totals, so 12.345 is stored as
            // 12.34 under the default to-even rounding of Math.Round.
            if (!amount.HasValue)
            {
                amount = new decimal();
            }
            model.AdustAmount = Math.Round(amount.Value, 2);

            // The employee's own settings decide whether tax applies, and the brackets come from
            // the shared configuration. Each of these parses throws if a setting row it reads is
            // missing or malformed, and then nothing is saved.
            var employeeSalaryConfig = GetEmployeeSalaryConfig(model.Employee.EmployeeSalarySetting.ToList());
            var insuranceRangeConfig = GetInsuranceRangeConfig();
            var taxConfig = GetSalaryTaxConfig();

            // CalculateSalary writes IncomeTax, NetPay and TotalCost onto the tracked entity, so
            // SaveChanges must come after it to persist them together with the adjustment.
            CalculateSalary(employeeSalaryConfig, taxConfig, model);
            Context.SaveChanges();
            json.Data = new { status = 0};
            return json;
        }

        private void ProcessSalary(EmployeeSalary salary)
        {
        }

        /// <summary>
        /// Recomputes tax, net pay and total cost from the record's stored parts, using the stored
        /// insurance amounts as they are, with no clamping here. Worked case: base 8000,
        /// performance 1000, adjustment 0, allowances 500, deductions 200 and P insurance 900 give
        /// a taxable 8400. With TaxBase 5000 and brackets (0,3,0),(3000,10,210), the excess of 3400
        /// yields 3400*10/100-210 = 130, so NetPay is 8270.
        /// </summary>
        private void CalculateSalary(EmployeeSalaryConfig employeeSalaryConfig, SalaryTaxConfig taxConfig, EmployeeSalary salary)
        {
            decimal addition = new decimal();
            decimal minus = new decimal();
            decimal insurance = new decimal();
            decimal companyCost = new decimal();
            // Here netpay is only the taxable amount. The final NetPay is rebuilt from the same
            // parts below once the tax is known.
            decimal netpay = salary.BaseSalary + salary.PerformanceAmount + salary.AdustAmount;
            // The Count checks only skip the sums; an empty collection leaves addition or minus at
            // zero either way.
            if (salary.EmployeeSalaryAllowance.Count > 0)
            {
                addition = salary.EmployeeSalaryAllowance.Sum(w => w.AllowanceAmount);
                netpay = netpay + addition;
            }
            if (salary.EmployeeSalaryDeduct.Count > 0)
            {
                minus = salary.EmployeeSalaryDeduct.Sum(w => w.DeductAmount);
                netpay = netpay - minus;
            }
            // P shares reduce the taxable amount and pay. C shares leave pay untouched and only
            // enter companyCost.
            foreach (var item in salary.EmployeeSalaryInsurance)
            {
                insurance += item.InsuranceAmountP;
                companyCost += item.InsuranceAmountC;
            }
            netpay = netpay - insurance;
            // When tax is off, IncomeTax is set to zero, so any value already on the record is
            // replaced.
            if (employeeSalaryConfig.hasTax)
            {
                salary.IncomeTax = CalculateTax(taxConfig, netpay);
            }
            else
            {
                salary.IncomeTax = 0;
            }
            // Only the final figures are rounded; the intermediate sums keep full precision.
            salary.NetPay = Math.Round(salary.BaseSalary + addition - minus - insurance + salary.AdustAmount + salary.PerformanceAmount - salary.IncomeTax, 2);
            // The tax and both insurance shares are added back, so TotalCost is what the
            // employer pays in all.
            salary.TotalCost = Math.Round(salary.NetPay + salary.IncomeTax + insurance + companyCost, 2);
        }

        /// <summary>
        /// Returns zero when no bracket's Limitation is below the excess. A first bracket with
        /// Limitation 0 is therefore what makes every positive excess taxed. The config is only
        /// read, never changed.
        /// </summary>
        public decimal CalculateTax(SalaryTaxConfig config, decimal amount)
        {
            decimal tax = new decimal();
            // Amounts at or below TaxBase are untaxed. Above it, the excess over TaxBase is
            // compared with each Limitation and multiplied by Percent.
            if (amount <= config.TaxBase)
            {
                return 0;
            }
            // Brackets are scanned from last to first, and the first one whose Limitation is below
            // the excess wins. The stored list must therefore be in ascending Limitation order, or
            // a lower bracket would be picked. With brackets (0,3,0) and (3000,10,210), an excess
            // of 10000 takes the second: 10000*10/100 - 210 = 790.
            for (int index = config.Config.Count - 1; index >= 0; index--)
            {
                if (amount - config.TaxBase > config.Config[index].Limitation)
                {
                    // Percent is a whole-number percentage, hence the division by 100. Deduct is a
                    // fixed amount subtracted from the whole-excess product rather than a per-band
                    // calculation.
                    tax = ((amount - config.TaxBase) * config.Config[index].Percent) / 100m - config.Config[index].Deduct;
                    break;
                }
            }
            // Rounding to two places matches the other money fields. The early return above needs
            // none because it is exactly zero.
            return Math.Round(tax, 2);
        }

        /// <summary>
        /// Clamps an insurance row into its type's range: InsuranceAmountP into [L1, H1] and
        /// InsuranceAmountC into [L2, H2]. Each check is if/else-if, so a value below the low bound
        /// is raised to it without being compared with the high bound. For 养老保险 with YangLaoL1 100
        /// and YangLaoH1 1000, a P of 50 becomes 100 and a P of 1200 becomes 1000. A type with no
        /// case here is only rounded.
        /// </summary>
        public void FormatInsurance(EmployeeSalaryInsurance insurance, InsuranceRangeConfig insuranceRangeConfig, SalaryInsuranceType type)
        {
            switch (type)
            {
                case SalaryInsuranceType.养老保险:
                    if (insurance.InsuranceAmountP < insuranceRangeConfig.YangLaoL1)
                    {
                        insurance.InsuranceAmountP = insuranceRangeConfig.YangLaoL1;
                    }
                    else if (insurance.InsuranceAmountP > insuranceRangeConfig.YangLaoH1)
                    {
                        insurance.InsuranceAmountP = insuranceRangeConfig.YangLaoH1;
                    }
                    if (insurance.InsuranceAmountC < insuranceRangeConfig.YangLaoL2)
                    {
                        insurance.InsuranceAmountC = insuranceRangeConfig.YangLaoL2;
                    }
                    else if (insurance.InsuranceAmountC > insuranceRangeConfig.YangLaoH2)
                    {
                        insurance.InsuranceAmountC = insuranceRangeConfig.YangLaoH2;
                    }
                    break;
                case SalaryInsuranceType.医疗保险:
                    if (insurance.InsuranceAmountP < insuranceRangeConfig.YiLiaoL1)
                    {
                        insurance.InsuranceAmountP = insuranceRangeConfig.YiLiaoL1;
                    }
                    else if (insurance.InsuranceAmountP > insuranceRangeConfig.YiLiaoH1)
                    {
                        insurance.InsuranceAmountP = insuranceRangeConfig.YiLiaoH1;
                    }
                    if (insurance.InsuranceAmountC < insuranceRangeConfig.YiLiaoL2)
                    {
                        insurance.InsuranceAmountC = insuranceRangeConfig.YiLiaoL2;
                    }
                    else if (insurance.InsuranceAmountC > insuranceRangeConfig.YiLiaoH2)
                    {
                        insurance.InsuranceAmountC = insuranceRangeConfig.YiLiaoH2;
                    }
                    break;
                case SalaryInsuranceType.生育保险:
                    if (insurance.InsuranceAmountP < insuranceRangeConfig.ShengYuL1)
                    {
                        insurance.InsuranceAmountP = insuranceRangeConfig.ShengYuL1;
                    }
                    else if (insurance.InsuranceAmountP > insuranceRangeConfig.ShengYuH1)
                    {
                        insurance.InsuranceAmountP = insuranceRangeConfig.ShengYuH1;
                    }
                    if (insurance.InsuranceAmountC < insuranceRangeConfig.ShengYuL2)
                    {
                        insurance.InsuranceAmountC = insuranceRangeConfig.ShengYuL2;
                    }
                    else if (insurance.InsuranceAmountC > insuranceRangeConfig.ShengYuH2)
                    {
                        insurance.InsuranceAmountC = insuranceRangeConfig.ShengYuH2;
                    }
                    break;
                case SalaryInsuranceType.工伤保险:
                    if (insurance.InsuranceAmountP < insuranceRangeConfig.GongShangL1)
                    {
                        insurance.InsuranceAmountP = insuranceRangeConfig.GongShangL1;
                    }
                    else if (insurance.InsuranceAmountP > insuranceRangeConfig.GongShangH1)
                    {
                        insurance.InsuranceAmountP = insuranceRangeConfig.GongShangH1;
                    }
                    if (insurance.InsuranceAmountC < insuranceRangeConfig.GongShangL2)
                    {
                        insurance.InsuranceAmountC = insuranceRangeConfig.GongShangL2;
                    }
                    else if (insurance.InsuranceAmountC > insuranceRangeConfig.GongShangH2)
                    {
                        insurance.InsuranceAmountC = insuranceRangeConfig.GongShangH2;
                    }
                    break;
                case SalaryInsuranceType.失业保险:
                    if (insurance.InsuranceAmountP < insuranceRangeConfig.ShiYeL1)
                    {
                        insurance.InsuranceAmountP = insuranceRangeConfig.ShiYeL1;
                    }
                    else if (insurance.InsuranceAmountP > insuranceRangeConfig.ShiYeH1)
                    {
                        insurance.InsuranceAmountP = insuranceRangeConfig.ShiYeH1;
                    }
                    if (insurance.InsuranceAmountC < insuranceRangeConfig.ShiYeL2)
                    {
                        insurance.InsuranceAmountC = insuranceRangeConfig.ShiYeL2;
                    }
                    else if (insurance.InsuranceAmountC > insuranceRangeConfig.ShiYeH2)
                    {
                        insurance.InsuranceAmountC = insuranceRangeConfig.ShiYeH2;
                    }
                    break;
                case SalaryInsuranceType.公积金:
                    if (insurance.InsuranceAmountP < insuranceRangeConfig.HouseFundL1)
                    {
                        insurance.InsuranceAmountP = insuranceRangeConfig.HouseFundL1;
                    }
                    else if (insurance.InsuranceAmountP > insuranceRangeConfig.HouseFundH1)
                    {
                        insurance.InsuranceAmountP = insuranceRangeConfig.HouseFundH1;
                    }
                    if (insurance.InsuranceAmountC < insuranceRangeConfig.HouseFundL2)
                    {
                        insurance.InsuranceAmountC = insuranceRangeConfig.HouseFundL2;
                    }
                    else if (insurance.InsuranceAmountC > insuranceRangeConfig.HouseFundH2)
                    {
                        insurance.InsuranceAmountC = insuranceRangeConfig.HouseFundH2;
                    }
                    break;
            }
            // Rounding comes after clamping, so bounds with more than two decimals are also
            // rounded before they are stored.
            insurance.InsuranceAmountC = Math.Round(insurance.InsuranceAmountC, 2);
            insurance.InsuranceAmountP = Math.Round(insurance.InsuranceAmountP, 2);
        }

        /// <summary>
        /// Each setting row holds comma-separated text, and the first row of each SettingType is
        /// used. The base row is four booleans then three decimals, for example
        /// "true,true,false,true,5000,4000,3000". Each insurance row is two decimals, the 1 field
        /// then the 2 field. A missing row makes FirstOrDefault return null, so the SettingValue
        /// access throws. Too few fields throw IndexOutOfRangeException, unparsable ones throw
        /// FormatException, and extra fields are ignored.
        /// </summary>
        public EmployeeSalaryConfig GetEmployeeSalaryConfig(List<EmployeeSalarySetting> settings)
        {
            EmployeeSalaryConfig cfg = new EmployeeSalaryConfig();
            var str = settings.FirstOrDefault(w => w.SettingType == (int)SalarySettingType.基础配置).SettingValue.Split(',');
            cfg.HasSalary = bool.Parse(str[0]);
            cfg.hasInsurance = bool.Parse(str[1]);
            cfg.hasHouseFund = bool.Parse(str[2]);
            cfg.hasTax = bool.Parse(str[3]);
            // decimal.Parse uses the current culture, so stored values must use that culture's
            // decimal separator.
            cfg.BaseSalary = decimal.Parse(str[4]);
            cfg.InsuranceBase = decimal.Parse(str[5]);
            cfg.HouseFundBase = decimal.Parse(str[6]);

            str = settings.FirstOrDefault(w => w.SettingType == (int)SalarySettingType.养老保险).SettingValue.Split(',');
            cfg.YangLao1 = decimal.Parse(str[0]);
            cfg.YangLao2 = decimal.Parse(str[1]);

            str = settings.FirstOrDefault(w => w.SettingType == (int)SalarySettingType.医疗保险).SettingValue.Split(',');
            cfg.YiLiao1 = decimal.Parse(str[0]);
            cfg.YiLiao2 = decimal.Parse(str[1]);

            str = settings.FirstOrDefault(w => w.SettingType == (int)SalarySettingType.生育保险).SettingValue.Split(',');
            cfg.ShengYu1 = decimal.Parse(str[0]);
            cfg.ShengYu2 = decimal.Parse(str[1]);

            str = settings.FirstOrDefault(w => w.SettingType == (int)SalarySettingType.工伤保险).SettingValue.Split(',');
            cfg.GongShang1 = decimal.Parse(str[0]);
            cfg.GongShang2 = decimal.Parse(str[1]);

            str = settings.FirstOrDefault(w => w.SettingType == (int)SalarySettingType.失业保险).SettingValue.Split(',');
            cfg.ShiYe1 = decimal.Parse(str[0]);
            cfg.ShiYe2 = decimal.Parse(str[1]);
            str = settings.FirstOrDefault(w => w.SettingType == (int)SalarySettingType.公积金).SettingValue.Split(',');
            cfg.HouseFund1 = decimal.Parse(str[0]);
            cfg.HouseFund2 = decimal.Parse(str[1]);
            return cfg;
        }

        /// <summary>
        /// Reads the company-wide setting rows and takes the first of each type. Each row is four
        /// decimals in the order L1, L2, H1, H2, with both lows before both highs. So
        /// "100,200,1000,2000" gives L1 100, L2 200, H1 1000 and H2 2000. Missing rows or fields
        /// throw in the same ways as in GetEmployeeSalaryConfig.
        /// </summary>
        public InsuranceRangeConfig GetInsuranceRangeConfig()
        {
            InsuranceRangeConfig cfg = new InsuranceRangeConfig();
            // ToList loads all rows once, so the six lookups below run in memory rather than as
            // separate queries.
            var settings = Context.CompanySalarySetting.ToList();
            var str = settings.FirstOrDefault(w => w.SettingType == (int)CompanySalarySettingType.养老保险).SettingValue.Split(',');
            cfg.YangLaoL1 = decimal.Parse(str[0]);
            cfg.YangLaoL2 = decimal.Parse(str[1]);
            cfg.YangLaoH1 = decimal.Parse(str[2]);
            cfg.YangLaoH2 = decimal.Parse(str[3]);
            str = settings.FirstOrDefault(w => w.SettingType == (int)CompanySalarySettingType.医疗保险).SettingValue.Split(',');
            cfg.YiLiaoL1 = decimal.Parse(str[0]);
            cfg.YiLiaoL2 = decimal.Parse(str[1]);
            cfg.YiLiaoH1 = decimal.Parse(str[2]);
            cfg.YiLiaoH2 = decimal.Parse(str[3]);
            str = settings.FirstOrDefault(w => w.SettingType == (int)CompanySalarySettingType.生育保险).SettingValue.Split(',');
            cfg.ShengYuL1 = decimal.Parse(str[0]);
            cfg.ShengYuL2 = decimal.Parse(str[1]);
            cfg.ShengYuH1 = decimal.Parse(str[2]);
            cfg.ShengYuH2 = decimal.Parse(str[3]);
            str = settings.FirstOrDefault(w => w.SettingType == (int)CompanySalarySettingType.工伤保险).SettingValue.Split(',');
            cfg.GongShangL1 = decimal.Parse(str[0]);
            cfg.GongShangL2 = decimal.Parse(str[1]);
            cfg.GongShangH1 = decimal.Parse(str[2]);
            cfg.GongShangH2 = decimal.Parse(str[3]);
            str = settings.FirstOrDefault(w => w.SettingType == (int)CompanySalarySettingType.失业保险).SettingValue.Split(',');
            cfg.ShiYeL1 = decimal.Parse(str[0]);
            cfg.ShiYeL2 = decimal.Parse(str[1]);
            cfg.ShiYeH1 = decimal.Parse(str[2]);
            cfg.ShiYeH2 = decimal.Parse(str[3]);
            str = settings.FirstOrDefault(w => w.SettingType == (int)CompanySalarySettingType.公积金).SettingValue.Split(',');
            cfg.HouseFundL1 = decimal.Parse(str[0]);
            cfg.HouseFundL2 = decimal.Parse(str[1]);
            cfg.HouseFundH1 = decimal.Parse(str[2]);
            cfg.HouseFundH2 = decimal.Parse(str[3]);

            return cfg;
        }

        /// <summary>
        /// The value has the form base+brackets, with brackets separated by '|' and each bracket
        /// written as Limitation,Percent,Deduct. For example, "5000+0,3,0|3000,10,210" gives
        /// TaxBase 5000 and two brackets. Text after a second '+' is ignored, and a value without
        /// '+' throws at str[1].
        /// </summary>
        public SalaryTaxConfig GetSalaryTaxConfig()
        {
            SalaryTaxConfig cfg = new SalaryTaxConfig();
            var str = Context.Configuration.FirstOrDefault(w => w.SettingName == "计税比例").SettingValue.Split('+');
            cfg.TaxBase = decimal.Parse(str[0]);

            str = str[1].Split('|');
            // Brackets are appended in stored order, and CalculateTax relies on that order being
            // ascending by Limitation.
            for (int i = 0; i < str.Length; i++)
            {
                var arr = str[i].Split(',');
                SalaryTaxConfigItem self = new SalaryTaxConfigItem
                {
                    Limitation = decimal.Parse(arr[0]),
                    Percent = decimal.Parse(arr[1]),
                    Deduct = decimal.Parse(arr[2])
                };
                cfg.Config.Add(self);
            }
            return cfg;
        }

        /// <summary>
        /// Lists salary records for one month and an optional employee name, 50 per page whatever
        /// page size GetPagerConfig sets.
        /// </summary>
        public ActionResult PayrollHistory(string sEmployeeName, string sMonthSn, string page)
        {
            //设置路径
            EmployeeSalaryList _EmployeeSalaryList = new Models.EmployeeSalaryList();
            PagerConfig _pagerConfig = Com._welnoza.ClientWeb.Controllers.BaseController.GetPagerConfig(page);
            _pagerConfig.PageSize = 50;
            _EmployeeSalaryList.RouterDirectory.Add("sEmployeeName", sEmployeeName);
            _EmployeeSalaryList.RouterDirectory.Add("sMonthSn", sMonthSn);
            // An empty month defaults to the previous month as "yyyyMM", as stored. The route values above
            // keep the caller's original empty value, so paging links do not pin the default
            // month.
            if (string.IsNullOrEmpty(sMonthSn))
            {
                sMonthSn = DateTime.Now.AddMonths(-1).ToString("yyyyMM");
            }
            ViewBag.sMonthSn = sMonthSn;
            //数据
            var query = GetEmployeeSalaryInfo(2.ToString(), sMonthSn, sEmployeeName);
            // The total is counted on the whole filtered query before paging, so the pager can
            // show every page.
            _pagerConfig.TotalRecord = query.Count();

            // CurrentPage is 1-based: page 3 skips 100 records and takes the next 50.
            int linenumber = (_pagerConfig.CurrentPage - 1) * _pagerConfig.PageSize;
            var result = query.Skip(linenumber).Take(_pagerConfig.PageSize);
            _EmployeeSalaryList.Salaries = result.ToList();
            _EmployeeSalaryList.PagerConfig = _pagerConfig;
            return View(_EmployeeSalaryList);
        }
    }
}
