/*
 * Pairs OrderDetailInfo rows with three short-named strings, an OrderTemplate string and two
 * SimpleItemList lists. The class only stores these values.
 */
using System.Collections.Generic;

namespace Com._welnoza.ClientWeb.Models
{
    public class QueryPriceModel
    {
        public List<OrderDetailInfo> Orders { get; set; }

        public string sc { get; set; }
        public string sf { get; set; }
        public string sca { get; set; }
        public string OrderTemplate { get; set; }
        public List<Common.SimpleItemList> DdlCustomer { get; set; }
        public List<Common.SimpleItemList> DdlFactory { get; set; }
    }
}
