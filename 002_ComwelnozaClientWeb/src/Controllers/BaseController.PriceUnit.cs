/*
 * Builds the price-unit dropdown items from the PriceUnit table, with each unit's Id as the value
 * and its PriceType in Addition1. A blank entry is put first.
 */
using System.Collections.Generic;
using System.Linq;
using Com._welnoza.ClientWeb.Common;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class BaseController
    {
        /// <summary>
        /// 计价单位下拉：值为单位Id，Addition1为计价方式；第一项为空值项，文字为blankText
        /// </summary>
        public List<SimpleItemList> BindPriceUnitDdl(string blankText)
        {
            // ToList runs the query, and the resulting list can then take an inserted item.
            var list = Context.PriceUnit.Select(m => new SimpleItemList
            {
                ItemText = m.Name,
                ItemValue = m.Id.ToString(),
                Addition1 = m.PriceType.ToString()
            }).ToList();
            // The blank entry goes at index 0 with an empty value and no Addition1, so choosing it
            // posts an empty string.
            list.Insert(0, new SimpleItemList { ItemText = blankText, ItemValue = string.Empty });
            return list;
        }
    }
}
