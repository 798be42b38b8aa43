/*
 * Pairs a decimal TaxBase with a list of SalaryTaxConfigItem entries.
 */
using System.Collections.Generic;
using System.Web;

namespace Com._welnoza.ClientWeb.Models
{
    public class SalaryTaxConfig
    {
        public decimal TaxBase { get; set; }

        public List<SalaryTaxConfigItem> Config { get; set; }

        /// <summary>
        /// Config starts as an empty list, so items can be added without a null check.
        /// </summary>
        public SalaryTaxConfig()
        {
            Config = new List<SalaryTaxConfigItem>();
        }
    }

    
}
