/*
 * Holds one salary record for an employee and a MonthSn value. The record carries stored amounts
 * and three child collections of allowance, deduction and insurance lines, and each line links
 * back to it through EmployeeSalaryId.
 */
using System.Collections.Generic;

namespace Com._welnoza.ClientWeb.Database
{
    public class EmployeeSalary
    {
        /// <summary>
        /// Each child collection starts as an empty HashSet, so lines can be added to a new record
        /// without a null check.
        /// </summary>
        public EmployeeSalary()
        {
            this.EmployeeSalaryAllowance = new HashSet<EmployeeSalaryAllowance>();
            this.EmployeeSalaryDeduct = new HashSet<EmployeeSalaryDeduct>();
            this.EmployeeSalaryInsurance = new HashSet<EmployeeSalaryInsurance>();
        }
    
        public int Id { get; set; }
        public int EmployeeId { get; set; }
        public string MonthSn { get; set; }
        public string AdjustName { get; set; }
        public decimal AdustAmount { get; set; }
        public int SalaryStatus { get; set; }
        public decimal PerformanceAmount { get; set; }
        public decimal IncomeTax { get; set; }
        public decimal TotalCost { get; set; }
        /// <summary>
        /// Nothing here derives NetPay or TotalCost from the other amounts, so they hold whatever
        /// is assigned.
        /// </summary>
        public decimal NetPay { get; set; }
        public decimal BaseSalary { get; set; }
    
        public virtual Employee Employee { get; set; }
        public virtual ICollection<EmployeeSalaryAllowance> EmployeeSalaryAllowance { get; set; }
        public virtual ICollection<EmployeeSalaryDeduct> EmployeeSalaryDeduct { get; set; }
        public virtual ICollection<EmployeeSalaryInsurance> EmployeeSalaryInsurance { get; set; }
    }
}
