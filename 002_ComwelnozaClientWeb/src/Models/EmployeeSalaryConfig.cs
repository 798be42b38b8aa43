/*
 * Holds one employee's settings as plain settable properties with no logic: four flags, a base
 * salary, two more bases, and a pair of decimal values for each of six named categories.
 */
using System.Web;

namespace Com._welnoza.ClientWeb.Models
{
    public class EmployeeSalaryConfig
    {
        /// <summary>
        /// New instances have every flag false, and only HasSalary is PascalCase, so anything that
        /// binds or looks up these three by name must use their exact lowercase spelling.
        /// </summary>
        public bool HasSalary { get; set; }
        public bool hasInsurance { get; set; }
        public bool hasHouseFund { get; set; }
        public bool hasTax { get; set; }

        /// <summary>
        /// Every decimal here starts at zero, and nothing checks sign or range.
        /// </summary>
        public decimal BaseSalary { get; set; }

        public decimal InsuranceBase { get; set; }
        public decimal HouseFundBase { get; set; }

        public decimal YangLao1 { get; set; }
        public decimal YangLao2 { get; set; }

        public decimal YiLiao1 { get; set; }
        public decimal YiLiao2 { get; set; }

        public decimal ShengYu1 { get; set; }
        public decimal ShengYu2 { get; set; }

        public decimal GongShang1 { get; set; }
        public decimal GongShang2 { get; set; }

        public decimal ShiYe1 { get; set; }
        public decimal ShiYe2 { get; set; }

        public decimal HouseFund1 { get; set; }
        public decimal HouseFund2 { get; set; }
    }
}
