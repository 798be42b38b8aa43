/*
 * Builds the payment-type dropdown for stock-in forms and works out the next stock-in and
 * stock-out document numbers. Both number helpers follow one pattern: the document date forms a
 * prefix, every stored number with that prefix is loaded, and NextSerialNo derives the next number
 * from that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Com._welnoza.ClientWeb.Common;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class WarehouseController : BaseController
    {
        /// <summary>
        /// 名称重复（类别、物料）
        /// </summary>
        public const string MSG_DuplicatedName = "名称重复";

        /// <summary>
        /// 名称已存在（供应商）
        /// </summary>
        public const string MSG_NameAlreadyExist = "该名称已存在";

        /// <summary>
        /// 新建单据的日志文字
        /// </summary>
        public const string MSG_CreateEntrySuccess = "创建成功";

        /// <summary>
        /// 入库单付款方式下拉：值与文字都是付款方式名称；第一项为空值项，文字为blankText
        /// </summary>
        public List<SimpleItemList> BidnStockInPaymentTypeDdl(string blankText)
        {
            // No ordering is applied, so the payment types appear in whatever order the query
            // returns them.
            var list = Context.PaymentType.Select(p => new SimpleItemList
            {
                ItemValue = p.TypeName,
                ItemText = p.TypeName
            }).ToList();
            // The blank item is inserted after the query has run, so it always sits at index 0.
            // Three payment types give a list of four items.
            list.Insert(0, new SimpleItemList { ItemValue = string.Empty, ItemText = blankText });
            return list;
        }

        /// <summary>
        /// 新入库单号：RK 加入库日期 yyyyMMdd 加三位流水号（当日已有最大流水号加1），如 RK20260105003
        /// </summary>
        public string GetNewStockInNo(DateTime stockInTime)
        {
            // The date comes from the document's own date, not the current time, so a back-dated
            // entry is numbered within that earlier day's sequence.
            string prefix = "RK" + stockInTime.ToString("yyyyMMdd");
            // Only this day's stock-in numbers are loaded. Stock-out numbers use the CK prefix, so
            // the two document types never share a sequence.
            return NextSerialNo(prefix, Context.StockIn.Where(m => m.SN.StartsWith(prefix)).Select(m => m.SN).ToList());
        }

        /// <summary>
        /// 新出库单号：CK 加出库日期 yyyyMMdd 加三位流水号（当日已有最大流水号加1），如 CK20260105003
        /// </summary>
        public string GetNewStockOutNo(DateTime stockOutTime)
        {
            string prefix = "CK" + stockOutTime.ToString("yyyyMMdd");
            return NextSerialNo(prefix, Context.StockOut.Where(m => m.SN.StartsWith(prefix)).Select(m => m.SN).ToList());
        }
    }
}
