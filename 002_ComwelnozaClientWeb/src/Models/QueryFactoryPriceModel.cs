/*
 * Holds FactoryOrderDetailInfo rows plus short-named string values, an OrderTemplate string and
 * two SimpleItemList lists. It has the same shape as QueryPriceModel and no logic.
 */
using System.Collections.Generic;

namespace Com._welnoza.ClientWeb.Models
{
    public class QueryFactoryPriceModel
    {
        public List<FactoryOrderDetailInfo> Orders { get; set; }

        public string sc { get; set; }
        public string sf { get; set; }
        public string sca { get; set; }
        public string OrderTemplate { get; set; }
        public List<Common.SimpleItemList> DdlCustomer { get; set; }
        public List<Common.SimpleItemList> DdlFactory { get; set; }
    }
}
