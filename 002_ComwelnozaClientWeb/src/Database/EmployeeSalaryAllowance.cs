/*
 * Holds one named allowance amount on a salary record, tied to its parent by EmployeeSalaryId and
 * the EmployeeSalary reference.
 */
namespace Com._welnoza.ClientWeb.Database
{
    public class EmployeeSalaryAllowance
    {
        public int Id { get; set; }
        public int EmployeeSalaryId { get; set; }
        public string AllowanceName { get; set; }
        public decimal AllowanceAmount { get; set; }
    
        public virtual EmployeeSalary EmployeeSalary { get; set; }
    }
}
