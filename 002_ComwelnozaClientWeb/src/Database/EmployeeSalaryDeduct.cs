/*
 * Holds one named deduction amount on a salary record, tied to its parent by EmployeeSalaryId and
 * the EmployeeSalary reference.
 */
namespace Com._welnoza.ClientWeb.Database
{
    public class EmployeeSalaryDeduct
    {
        public int Id { get; set; }
        public int EmployeeSalaryId { get; set; }
        public string DeductName { get; set; }
        public decimal DeductAmount { get; set; }
    
        public virtual EmployeeSalary EmployeeSalary { get; set; }
    }
}
