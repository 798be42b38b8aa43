/*
 * Carries the data for printing a factory delivery document: FactoryOrderDetail rows, a
 * CompanySetting, and string, decimal and nullable-decimal values. The class only stores these
 * values and computes nothing itself.
 */
using System.Collections.Generic;
using Com._welnoza.ClientWeb.Database;
namespace Com._welnoza.ClientWeb.Models
{
    public class PrintFactoryDeliveryModel
    {
        public List<FactoryOrderDetail> Orders { get; set; }

        public CompanySetting Settings { get; set; }

        public string OrderNos { get; set; }

        public int ColumnSpan1 { get; set; }

        public int ColumnCount { get; set; }

        public string Contact { get; set; }

        public string DeliveryAddress { get; set; }

        public string DeliveryType { get; set; }

        public decimal TotalMarketAmount { get; set; }

        public decimal TotalDiscount { get; set; }

        public decimal TotalPaid { get; set; }

        public decimal TotalUnpaid { get; set; }

        public decimal TotalAmount { get; set; }

        public string OrderMemo { get; set; }

        /// <summary>
        /// Nullable, so each fee can be left null, meaning not set, which is distinct from zero;
        /// the class assigns no default.
        /// </summary>
        public decimal? FeeDesign { get; set; }

        public decimal? FeeDelivery { get; set; }

        public decimal? FeeInstallation { get; set; }

        public decimal? FeeOther { get; set; }
    }
}
