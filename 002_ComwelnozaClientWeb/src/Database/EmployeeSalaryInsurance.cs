/*
 * Holds one insurance line of a salary record, keyed by an integer InsuranceType with two separate
 * decimal amounts, and linked back by EmployeeSalaryId.
 */
namespace Com._welnoza.ClientWeb.Database
{
    public class EmployeeSalaryInsurance
    {
        public int Id { get; set; }
        public int EmployeeSalaryId { get; set; }
        public int InsuranceType { get; set; }
        public decimal InsuranceAmountP { get; set; }
        public decimal InsuranceAmountC { get; set; }
    
        public virtual EmployeeSalary EmployeeSalary { get; set; }
    }
}
