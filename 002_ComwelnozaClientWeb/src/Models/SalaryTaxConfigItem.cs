/*
 * One entry in SalaryTaxConfig.Config, holding three decimals that are zero until set.
 */
using System.Web;

namespace Com._welnoza.ClientWeb.Models
{
    public class SalaryTaxConfigItem
    {
        public decimal Limitation { get; set; }
        public decimal Percent { get; set; }
        public decimal Deduct { get; set; }
    }
}
