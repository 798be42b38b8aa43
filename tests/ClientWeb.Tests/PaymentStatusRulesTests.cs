/*
 * Unit tests of BaseBll's payment-status rules, run on entities built in memory. Customer and
 * outsourced orders get a string status: "1" unpaid, "2" part paid, "3" paid. Goods receipts get
 * the same scale as a short, and a receipt with nothing to pay counts as paid.
 */
using Com._welnoza.ClientWeb.Bll;
using Com._welnoza.ClientWeb.Database;
using Xunit;

/// <summary>BaseBll's payment-status rules for customer orders, outsourced orders and goods receipts.</summary>
public class PaymentStatusRulesTests
{
    readonly BaseBll bll = new BaseBll();

    [Theory]
    [InlineData(null, 100, "1")]   // nothing paid yet
    [InlineData(0, 100, "1")]      // zero paid on a real amount
    [InlineData(40, 100, "2")]     // part paid
    [InlineData(100, 100, "3")]    // paid in full
    public void Customer_order_status_follows_paid_against_amount(int? paid, int amount, string status)
    {
        // The status starts as "x", so each case proves the rule overwrote it.
        var order = new Order { Paid = paid, Amount = amount, PaymentStatus = "x" };
        bll.SetOrderPaymentStatus(order);
        Assert.Equal(status, order.PaymentStatus);
    }

    [Fact]
    public void Overpaying_leaves_the_earlier_status()
    {
        // Paid 120 over an amount of 100 fits no case, and "2" stays.
        var order = new Order { Paid = 120, Amount = 100, PaymentStatus = "2" };
        bll.SetOrderPaymentStatus(order);
        Assert.Equal("2", order.PaymentStatus);
    }

    [Fact]
    public void Outsourced_order_with_nothing_paid_on_zero_amount_is_unpaid()
    {
        // Unlike a goods receipt with nothing to pay, an outsourced order at 0 paid of 0 stays
        // unpaid.
        var order = new FactoryOrder { Paid = 0, Amount = 0 };
        bll.SetOrderPaymentStatus(order);
        Assert.Equal("1", order.PaymentStatus);
    }

    [Theory]
    [InlineData(null, 0, 3)]   // nothing to pay counts as paid
    [InlineData(0, 50, 1)]
    [InlineData(20, 50, 2)]
    [InlineData(50, 50, 3)]
    public void Goods_receipt_status_is_stored_as_a_number(int? paid, int amount, short status)
    {
        var receipt = new StockIn { Paid = paid, Amount = amount };
        bll.SetStockInPaymentStatus(receipt);
        Assert.Equal(status, receipt.PaymentStatus);
    }
}
