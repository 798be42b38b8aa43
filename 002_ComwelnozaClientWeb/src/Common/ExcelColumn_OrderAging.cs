/*
 * Export columns take implicit values in declaration order, from 0 for OrderDate to 16 for
 * OrderAging. Reordering the members changes those numbers.
 */
namespace Com._welnoza.ClientWeb.Common
{
    /// <summary>
    /// 订单账龄导出Excel的列，列名即表头文字
    /// </summary>
    public enum ExcelColumn_OrderAging
    {
        OrderDate,
        OrderNo,
        OrderName,
        MaterialName,
        PriceUnitName,
        ExpDate,
        Memo,
        Number,
        Price,
        Amount,
        MarketAmount,
        Discount,
        AmountForApp,
        Payment,
        Owed,
        Contact,
        OrderAging
    }
}
