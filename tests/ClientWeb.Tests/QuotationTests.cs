/*
 * Drives the order controller's quotation actions through the hosted site with TestKit's Post and
 * Page helpers, then reads the stored rows back through fresh Db contexts to check them. Basic and
 * Line build anonymous objects in the JSON shape the edit pages post. Add posts one quotation and
 * finds it again by customer name, so every customer here is made unique with Unique. Materials
 * created along the way go into made and are removed by Dispose. Quotations are deleted by each
 * test itself, by posting QuotationDelete at its end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Com._welnoza.ClientWeb.Controllers;
using Com._welnoza.ClientWeb.Database;
using Xunit;
using static TestKit;

/// <summary>Quotations: list, standard and simple edit, conversion into an order, print and Excel.</summary>
[Collection("Warehouse")]
public class QuotationTests : IDisposable
{
    /// <summary>
    /// Ids of materials made through Kit.NewMaterial(db, made); Dispose hands them to Kit.Cleanup
    /// after each test.
    /// </summary>
    readonly List<int> made = new List<int>();

    public void Dispose() { Kit.Cleanup(made); }

    static object Basic(string customer, decimal amount, int id = 0, int? customerNo = null)
    {
        return new { Id = id, CustomerNo = customerNo, CustomerName = customer, Contact = "孙八", QuotationDate = "2026-02-03", RealAmount = amount, MarketAmount = amount + 5, Discount = 5, FeeDelivery = 8, Memo = customer + "备注", TemplateNo = 1 };
    }

    /// <summary>
    /// Amount is number × price, so Line("名片", 2, 30) posts 60 and Line("海报", 4, 10) posts 40.
    /// Together they give the 100 that Add posts as RealAmount and that the print page totals. An
    /// Id of 0 adds the line and an existing detail id keeps it.
    /// </summary>
    static object Line(string name, decimal number, decimal price, int id = 0, int? materialId = null)
    {
        return new { Id = id, QuotationName = name, Detail = name + "明细", DetailText = name + "明细", Category = "印刷", Number = number, Price = price, Amount = number * price, MaterialId = materialId, PriceUnitId = 3 };
    }

    /// <summary>A quotation for a new customer, added as the standard edit page sends it.</summary>
    static Quotation Add(string customer, params object[] lines)
    {
        // RealAmount is always 100 here, whatever the lines sum to; a ReturnValue of 0 means the
        // quotation was stored.
        var r = Post("/Order/QuotationAdd", "BasicInfo", ToJson(Basic(customer, 100)), "orderDetails", ToJson(lines));
        Assert.Equal(0, r["ReturnValue"]);
        // Single throws unless exactly one quotation has this customer name, so Add can be called
        // only once per customer. The details are included so that callers can pick lines out of
        // them.
        using (var db = Db()) return db.Quotation.Include("QuotationDetail").Single(q => q.CustomerName == customer);
    }

    [Fact]
    public void Quotations_are_created_listed_edited_and_deleted()
    {
        Material material;
        using (var db = Db()) material = Kit.NewMaterial(db, made);
        string customer = Unique("客户");
        Assert.Contains("报价单", Page("/Order/QuotationCreate"));
        // With an empty line list the action answers 1 and stores nothing, which is why the Add
        // below finds exactly one quotation for this customer.
        Assert.Equal(1, Post("/Order/QuotationAdd", "BasicInfo", ToJson(Basic(customer, 100)), "orderDetails", "[]")["ReturnValue"]);   // no lines
        var quotation = Add(customer, Line("名片", 2, 30, 0, material.Id), Line("海报", 4, 10));
        Assert.Equal("名片;海报", quotation.QuotationName);
        Assert.Equal(2m, quotation.QuotationDetail.Single(d => d.QuotationName == "名片").MaterialCostPrice);   // the material's cost price
        var other = Add(Unique("客户"), Line("传单", 1, 5));

        string list = Page("/Order/QuotationList?sCustomerName=" + customer);
        Assert.Contains("名片;海报", list);
        Assert.DoesNotContain("传单", list);
        Assert.Contains("海报", Page("/Order/QuotationEdit?Id=" + quotation.Id));
        Assert.Contains("value=\"孙八\"", Page("/Order/QuotationCreate?Id=" + quotation.Id));   // a new quotation for the same contact

        var kept = quotation.QuotationDetail.Single(d => d.QuotationName == "名片");
        // Keeps 名片 by sending its detail id (now 3 × 30), adds 画册 with Id 0, and leaves out 海报.
        // The amount goes from 100 to 120.
        var update = Post("/Order/QuotationUpdate", "BasicInfo", ToJson(Basic(customer, 120, quotation.Id)), "orderDetails", ToJson(new[] { Line("名片", 3, 30, kept.Id, material.Id), Line("画册", 1, 30) }));
        // The update action reports through Code, while the add action uses ReturnValue.
        Assert.Equal(0, update["Code"]);
        var detail = Post("/Order/GetQuotationDetail", "Id", quotation.Id);
        var data = D(detail["data"]);
        Assert.Equal(120m, Convert.ToDecimal(data["Amount"]));
        // 海报 is gone after the update, and the expected order puts the newly added line ahead of
        // the kept one.
        Assert.Equal(new[] { "画册", "名片" }, ((object[])data["QuotationDetails"]).Cast<Dictionary<string, object>>().Select(d => (string)d["QuotationName"]));
        Assert.Contains("售价由¤100.00修改为¤120.00<br/>", (string)data["History"]);   // the amount change is logged

        Assert.Equal(0, Post("/Order/QuotationDelete", "Id", quotation.Id)["Code"]);
        // A second delete of the same id answers 1, and the detail lookup then answers 1 under the
        // lower-case key code.
        Assert.Equal(1, Post("/Order/QuotationDelete", "Id", quotation.Id)["Code"]);
        Assert.Equal(1, Post("/Order/GetQuotationDetail", "Id", quotation.Id)["code"]);
        Post("/Order/QuotationDelete", "Id", other.Id);
    }

    [Fact]
    public void A_typed_customer_name_must_not_be_a_known_customer()
    {
        string known = Unique("客户");
        using (var db = Db()) NewCustomer(db, known);
        var lines = ToJson(new[] { Line("名片", 1, 1) });
        // The lines are not empty, so the refusal with 2 comes from the known name and not from
        // the empty-list case that gives 1.
        Assert.Equal(2, Post("/Order/QuotationAdd", "BasicInfo", ToJson(Basic(known, 1)), "orderDetails", lines)["ReturnValue"]);
        var other = Add(Unique("客户"), Line("名片", 1, 1));
        // The same rule holds on both update actions, which each report under their own key: Code
        // here and errCode for the simple update.
        Assert.Equal(2, Post("/Order/QuotationUpdate", "BasicInfo", ToJson(Basic(known, 1, other.Id)), "orderDetails", lines)["Code"]);
        Assert.Equal(2, Post("/Order/QuotationSimpleUpdate", "BasicInfo", ToJson(Basic(known, 1, other.Id)), "orderDetails", lines)["errCode"]);
        Post("/Order/QuotationDelete", "Id", other.Id);
    }

    [Fact]
    public void Simple_quotations_are_created_and_edited()
    {
        string customer = Unique("客户");
        Assert.Contains("简易报价单", Page("/Order/QuotationSimpleCreate"));
        int orders;
        // The order count decides which outcome the simple add must have.
        using (var db = Db()) orders = db.Order.Count();
        var added = Post("/Order/QuotationSimpleAdd", "BasicInfo", ToJson(Basic(customer, 50)), "orderDetails", ToJson(new[] { Line("名片", 5, 10) }));
        if (orders >= 30)
        {
            Assert.Equal(BaseController.MSG_Software_UnAuthorized, added["msg"]);   // an unlicensed install stops at 30 orders
            // Falls back to the standard add so that the rest of the test still has a quotation
            // for this customer.
            customer = Add(customer, Line("名片", 5, 10)).CustomerName;
        }
        else
        {
            Assert.Equal(0, added["result"]);
        }
        Quotation quotation;
        using (var db = Db()) quotation = db.Quotation.Include("QuotationDetail").Single(q => q.CustomerName == customer);
        Assert.Contains("名片", Page("/Order/QuotationSimpleEdit?id=" + quotation.Id));

        // Keeps the one existing line with its id (now 6 × 10) and adds a 小计 line with price 0;
        // the amount posted is 60.
        var update = Post("/Order/QuotationSimpleUpdate", "BasicInfo", ToJson(Basic(customer, 60, quotation.Id)),
            "orderDetails", ToJson(new[] { Line("名片", 6, 10, quotation.QuotationDetail.Single().Id), Line("小计", 1, 0) }));
        Assert.Equal(0, update["errCode"]);
        using (var db = Db())
        {
            var stored = db.Quotation.Include("QuotationDetail").Single(q => q.Id == quotation.Id);
            Assert.Equal(60m, stored.Amount);
            Assert.Equal("名片", stored.QuotationName);   // subtotal lines are left out of the name
            // Both lines are stored, the subtotal line among them.
            Assert.Equal(2, stored.QuotationDetail.Count);
        }
        Post("/Order/QuotationDelete", "Id", quotation.Id);
    }

    [Fact]
    public void A_quotation_becomes_an_order_for_a_new_customer()
    {
        string customer = Unique("客户");
        var quotation = Add(customer, Line("名片", 2, 30), Line("海报", 4, 10));
        // Id 0 names no quotation and is refused with 1.
        Assert.Equal(1, Post("/Order/QuotationConvert", "Id", 0)["Code"]);
        var converted = Post("/Order/QuotationConvert", "Id", quotation.Id);
        Assert.Equal(0, converted["Code"]);
        string orderNo = (string)converted["OrderNo"];
        using (var db = Db())
        {
            var order = db.Order.Include("OrderDetail").Include("Customer").Single(o => o.OrderNo == orderNo);
            Assert.Equal(customer, order.Customer.CustomerFullName);
            // Sorting by amount and reversing gives 名片 (60) before 海报 (40), whatever order the
            // lines were stored in.
            Assert.Equal(new[] { "名片", "海报" }, order.OrderDetail.OrderBy(d => d.Amount).Select(d => d.OrderName).Reverse());
            // 100 is both the posted RealAmount and 60 + 40.
            Assert.Equal(100m, order.Amount);
            Assert.False(db.Quotation.Any(q => q.Id == quotation.Id));
            // The order is removed by hand, with its log and detail rows going before the order
            // row itself.
            db.OrderLog.RemoveRange(db.OrderLog.Where(l => l.OrderNo == orderNo));
            db.OrderDetail.RemoveRange(order.OrderDetail);
            db.Order.Remove(order);
            db.SaveChanges();
        }
    }

    [Fact]
    public void Quotations_of_one_customer_print_as_page_and_excel()
    {
        string customer = Unique("客户");
        var first = Add(customer, Line("名片", 2, 30));
        // The result is not checked; the second quotation is found below as this customer's one
        // quotation other than first.
        var second = Post("/Order/QuotationAdd", "BasicInfo", ToJson(Basic(customer, 40)), "orderDetails", ToJson(new[] { Line("海报", 4, 10) }));
        Quotation other;
        using (var db = Db()) other = db.Quotation.Where(q => q.CustomerName == customer && q.Id != first.Id).Single();
        string ids = first.Id + "," + other.Id;
        string page = Page("/Order/PrintQuotation?Ids=" + ids);
        Assert.Contains("名片", page);
        Assert.Contains("海报", page);
        // 60 + 40 from the two quotations' lines, printed with four decimals.
        Assert.Contains("合计 100.0000", page);   // the lines' amounts

        var mixed = Add(Unique("客户"), Line("传单", 1, 5));
        // Site.Page gives the raw result, so the status of the failed request can be read.
        Assert.Equal(500, Site.Page("/Order/PrintQuotation?Ids=" + ids + "," + mixed.Id).Status);   // two customers do not print together

        // The Excel file is built by calling the controller action directly, and Rows reads it
        // into string arrays.
        var rows = Rows(Controller<OrderController>().PrintQuotationExcel(ids));
        Assert.Contains(rows, r => r.Length > 0 && r[0] == "名片");
        Assert.Contains(rows, r => r.Length > 0 && r[0] == "海报");
        // The spreadsheet shows its total with a different label and currency sign than the print
        // page.
        Assert.Contains(rows, r => r.Length > 0 && r[0].Contains("總金額：$100"));
        foreach (var id in new[] { first.Id, other.Id, mixed.Id }) Post("/Order/QuotationDelete", "Id", id);
    }
}
