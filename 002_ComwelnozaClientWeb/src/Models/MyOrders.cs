/*
 * Bundles order lists and dropdown option lists for one orders view.
 */
using Com._welnoza.ClientWeb.Common;
using System.Collections.Generic;
using System.Web;

namespace Com._welnoza.ClientWeb.Models
{
    public class MyOrders
    {
        /// <summary>
        /// No list is created here, so each property stays null until assigned.
        /// </summary>
        public List<OrderInfo> InProcessingOrders { get; set; }

        public List<OrderInfo> InvolvedgOrders { get; set; }

        public List<SimpleItemList> DdlCustomer { get; set; }

        public List<SimpleItemList> DdlStatus { get; set; }

        public List<SimpleItemList> DdlWorkFlow { get; set; }
    }
}
