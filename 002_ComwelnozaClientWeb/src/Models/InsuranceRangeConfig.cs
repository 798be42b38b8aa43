/*
 * Holds four decimal values for each of six named categories as plain settable properties, with no
 * checks or logic.
 */
using System.Web;

namespace Com._welnoza.ClientWeb.Models
{
    public class InsuranceRangeConfig
    {
        /// <summary>
        /// Each category follows the same pattern: its name plus L1, L2, H1 and H2. Nothing
        /// enforces any order between the L and H values, and every value is zero until it is set.
        /// </summary>
        public decimal YangLaoL1 { get; set; }
        public decimal YangLaoL2 { get; set; }
        public decimal YangLaoH1 { get; set; }
        public decimal YangLaoH2 { get; set; }


        public decimal YiLiaoL1 { get; set; }
        public decimal YiLiaoL2 { get; set; }
        public decimal YiLiaoH1 { get; set; }
        public decimal YiLiaoH2 { get; set; }

        public decimal ShengYuL1 { get; set; }
        public decimal ShengYuL2 { get; set; }
        public decimal ShengYuH1 { get; set; }
        public decimal ShengYuH2 { get; set; }

        public decimal GongShangL1 { get; set; }
        public decimal GongShangL2 { get; set; }
        public decimal GongShangH1 { get; set; }
        public decimal GongShangH2 { get; set; }

        public decimal ShiYeL1 { get; set; }
        public decimal ShiYeL2 { get; set; }
        public decimal ShiYeH1 { get; set; }
        public decimal ShiYeH2 { get; set; }

        /// <summary>
        /// HouseFund uses the same four-member layout as the other five categories, and its name
        /// matches the HouseFund1 and HouseFund2 pair in EmployeeSalaryConfig.
        /// </summary>
        public decimal HouseFundL1 { get; set; }
        public decimal HouseFundL2 { get; set; }
        public decimal HouseFundH1 { get; set; }
        public decimal HouseFundH2 { get; set; }



    }
}
