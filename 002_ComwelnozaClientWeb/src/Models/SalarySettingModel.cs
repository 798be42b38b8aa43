/*
 * Plain data models for salary configuration and salary display. SalarySettingModel holds
 * insurance and housing fund figures per kind, split into personal and company parts, and
 * SalarySettingAllwanceDeductItem describes one configured allowance or deduction.
 * EmployeeSalaryInfo extends a stored salary record with the employee name and itemized allowance,
 * deduction and insurance lists, and EmployeeSalaryList carries one page of those.
 */
using System.Collections.Generic;

namespace Com._welnoza.ClientWeb.Models
{
    /// <summary>
    /// Each insurance kind has a group of four float properties, of which only the first two are
    /// documented (personal and company). Any property left unset defaults to 0.
    /// </summary>
    public class SalarySettingModel
    {
        /// <summary>
        /// 养老保险-个人
        /// </summary>
        public float YangLao1 { get; set; }

        /// <summary>
        /// 养老保险-公司
        /// </summary>
        public float YangLao2 { get; set; }

        public float Insurance13 { get; set; }

        public float Insurance14 { get; set; }

        /// <summary>
        /// 医疗保险-个人
        /// </summary>
        public float YiLiao1 { get; set; }

        /// <summary>
        /// 医疗保险-公司
        /// </summary>
        public float YiLiao2 { get; set; }

        public float Insurance23 { get; set; }

        public float Insurance24 { get; set; }

        /// <summary>
        /// 生育保险-个人
        /// </summary>
        public float ShengYu1 { get; set; }

        /// <summary>
        /// 生育保险-公司
        /// </summary>
        public float ShengYu2 { get; set; }

        public float Insurance33 { get; set; }

        public float Insurance34 { get; set; }

        /// <summary>
        /// 工伤保险-个人
        /// </summary>
        public float GongShang1 { get; set; }

        /// <summary>
        /// 工伤保险-公司
        /// </summary>
        public float GongShang2 { get; set; }

        public float Insurance43 { get; set; }

        public float Insurance44 { get; set; }

        /// <summary>
        /// 失业保险-个人
        /// </summary>
        public float ShiYe1 { get; set; }

        /// <summary>
        /// 失业保险-公司
        /// </summary>
        public float ShiYe2 { get; set; }

        public float Insurance53 { get; set; }

        public float Insurance54 { get; set; }

        /// <summary>
        /// 公积金-个人
        /// </summary>
        public float HouseFund1 { get; set; }

        /// <summary>
        /// 公积金-公司
        /// </summary>
        public float HouseFund2 { get; set; }

        /// <summary>
        /// 公积金-个人
        /// </summary>
        public float HouseFund13 { get; set; }

        /// <summary>
        /// 公积金-公司
        /// </summary>
        public float HouseFund14 { get; set; }
    }

    /// <summary>
    /// Amount here is a float, while the per-employee breakdown types use decimal, so copying a
    /// value between them needs an explicit cast in C#.
    /// </summary>
    public class SalarySettingAllwanceDeductItem
    {
        public int Id { get; set; }
        /// <summary>
        /// 1=补贴,2=扣款
        /// </summary>
        public int Type { get; set; }
        public string Name { get; set; }
        public float Amount { get; set; }
    }

    /// <summary>
    /// The three lists have no initializer, so they stay null until assigned and callers should
    /// check them before iterating.
    /// </summary>
    public class EmployeeSalaryInfo : Database.EmployeeSalary
    {
        public string EmployeeName { get; set; }

        public List<EmployeeSalaryAllowanceInfo> Allowance { get; set; }
        public List<EmployeeSalaryDeductInfo> Deducts { get; set; }
        public List<EmployeeSalaryInsuranceInfo> Insurances { get; set; }
    }

    /// <summary>
    /// Adds the salaries of the current page to the paging fields inherited from PagerModel.
    /// </summary>
    public class EmployeeSalaryList : PagerModel
    {
        public List<EmployeeSalaryInfo> Salaries { get; set; }
    }



    public class EmployeeSalaryAllowanceInfo
    {
        public string AllowanceName { get; set; }

        public decimal AllowanceAmount { get; set; }
    }
    public class EmployeeSalaryDeductInfo
    {
        public string DeductName { get; set; }

        public decimal DeductAmount { get; set; }
    }
    /// <summary>
    /// Identifies its insurance kind by the integer InsuranceType rather than by a name.
    /// </summary>
    public class EmployeeSalaryInsuranceInfo
    {
        public int InsuranceType { get; set; }

        public decimal InsuranceAmountC { get; set; }

        public decimal InsuranceAmountP { get; set; }
    }
}
