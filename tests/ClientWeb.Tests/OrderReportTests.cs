/*
 * These tests check order printing, customer statements, aging, arrears, receipts, costs and PDF
 * output on the shared rows of the Orders collection. They mix page requests through the hosted
 * site with direct controller calls, whose Excel results are read back as cell text. PdfText
 * extracts text from generated PDFs in two stages. It first turns each font's ToUnicode map into a
 * table from glyph code to character. It then walks each page's content stream, switching tables
 * at every font selection and translating every shown glyph code. The tests that change a company
 * setting or add a quotation undo it in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Mvc;
using Com._welnoza.ClientWeb.Controllers;
using Com._welnoza.ClientWeb.Database;
using Xunit;
using static TestKit;

/// <summary>Order printing, statements and reports, PDF printing, on the order tests' rows.</summary>
[Collection("Orders")]
public class OrderReportTests
{
    /// <summary>
    /// The rows are injected by xUnit from the collection fixture and shared by every test in the
    /// collection.
    /// </summary>
    readonly OrderRows rows;
    public OrderReportTests(OrderRows rows) { this.rows = rows; }

    /// <summary>Every cell text of an exported workbook's first sheet.</summary>
    static string Excel(ActionResult result) { return string.Join("|", Cells(Sheet(result))); }

    /// <summary>
    /// The text wkhtmltopdf wrote: its content streams show glyph codes per font, which each font's
    /// ToUnicode map turns back into characters.
    /// </summary>
    static string PdfText(string file)
    {
        byte[] pdf = File.ReadAllBytes(file);
        // ISO-8859-1 maps each byte to one char, so string offsets equal byte offsets. This lets
        // the compressed stream be cut out of the byte array at positions found in the string.
        string raw = Encoding.GetEncoding("ISO-8859-1").GetString(pdf);
        // This helper returns object n's stream content, inflated when the object's dictionary
        // mentions FlateDecode.
        Func<int, string> body = n =>
        {
            // The lookbehind stops, say, object 3 from matching inside "13 0 obj". The data is
            // taken to start 7 characters after "stream", which is the keyword plus one line-end
            // character.
            int at = Regex.Match(raw, @"(?<!\d)" + n + @" 0 obj").Index, start = raw.IndexOf("stream", at) + 7;
            // With a CRLF after "stream", start first lands on the LF and is moved one further.
            if (raw[start - 1] == '\r' || raw[start] == '\n') start++;
            if (!raw.Substring(at, start - at).Contains("FlateDecode")) return raw.Substring(start, raw.IndexOf("endstream", start) - start);
            // The first two bytes, the zlib header, are skipped because DeflateStream reads raw
            // deflate data. The slice runs up to "endstream".
            using (var z = new DeflateStream(new MemoryStream(pdf, start + 2, raw.IndexOf("endstream", start) - start - 2), CompressionMode.Decompress))
            using (var reader = new StreamReader(z, Encoding.GetEncoding("ISO-8859-1")))
                return reader.ReadToEnd();
        };
        var fonts = new Dictionary<string, Dictionary<int, char>>();
        foreach (Match f in Regex.Matches(raw, @"/(F\d+) (\d+) 0 R"))
        {
            // Each font reference "/F<n> <obj> 0 R" gets its own table. A name met again rebuilds
            // its table, replacing the earlier one.
            var map = fonts[f.Groups[1].Value] = new Dictionary<int, char>();
            string font = raw.Substring(Regex.Match(raw, @"(?<!\d)" + f.Groups[2].Value + @" 0 obj").Index, 400);
            string cmap = body(int.Parse(Regex.Match(font, @"/ToUnicode (\d+) 0 R").Groups[1].Value));
            // In a range with an array, consecutive codes take one character each. For example,
            // <0003> <0005> [<0041> <0042> <0043>] maps 3 to A, 4 to B and 5 to C.
            foreach (Match r in Regex.Matches(cmap, @"<(\w+)> <(\w+)> \[([^\]]*)\]"))
            {
                int code = Convert.ToInt32(r.Groups[1].Value, 16);
                foreach (Match u in Regex.Matches(r.Groups[3].Value, @"<(\w+)>")) map[code++] = (char)Convert.ToInt32(u.Groups[1].Value, 16);
            }
            // In a range with one start value, codes map linearly. For example, <0010> <0012>
            // <0061> maps 0x10, 0x11 and 0x12 to a, b and c.
            foreach (Match r in Regex.Matches(cmap, @"(?m)^<(\w+)> <(\w+)> <(\w+)>$"))
                for (int code = Convert.ToInt32(r.Groups[1].Value, 16); code <= Convert.ToInt32(r.Groups[2].Value, 16); code++)
                    map[code] = (char)(Convert.ToInt32(r.Groups[3].Value, 16) + code - Convert.ToInt32(r.Groups[1].Value, 16));
        }
        var text = new StringBuilder();
        // Pages are read in the order their /Contents references appear in the file.
        foreach (Match page in Regex.Matches(raw, @"/Contents (\d+) 0 R"))
        {
            Dictionary<int, char> current = null;
            // Each Tf selects the table used by the Tj operators that follow it. The whole hex
            // string of a Tj is converted as one code and looked up.
            foreach (Match op in Regex.Matches(body(int.Parse(page.Groups[1].Value)), @"/(F\d+) [\d.]+ Tf|<(\w+)> Tj"))
                if (op.Groups[1].Success) current = fonts[op.Groups[1].Value];
                else text.Append(current[Convert.ToInt32(op.Groups[2].Value, 16)]);
        }
        // Tabs are turned into spaces so that phrases containing spaces can be matched.
        return text.ToString().Replace('\t', ' '); // Qt's map gives the space glyph as a tab
    }

    [Fact]
    public void Orders_print_as_pages_and_excel_files()
    {
        // The order numbers are joined with a comma so both orders print in one request.
        string both = rows.Standard + "," + rows.Simple;
        string print = Page("/Order/PrintOrder?OrderNos=" + both);
        Assert.Contains("Door" + rows.Tag, print);
        Assert.Contains("Sign" + rows.Tag, print);
        Assert.Contains("<td>10.0000</td>", Page("/Order/PrintDelivery?OrderNos=" + rows.Standard));
        // A delivery note is for one order only.
        Assert.Equal(500, Site.Page("/Order/PrintDelivery?OrderNos=" + both).Status);
        // Printing the installation note also stores the memo on the order, which is then read
        // straight from the database.
        Assert.Contains("up stairs " + rows.Tag, Page("/Order/PrintInstallation?OrderNos=" + rows.Standard + "&installMemo=up+stairs+" + rows.Tag + "&deliveryAddress=Road+" + rows.Tag));
        using (var db = new db9pm2cEntities())
            Assert.Equal("up stairs " + rows.Tag, db.Order.Find(rows.Standard).InstallMemo);

        // The Excel exports are called on the controller directly, and their sheets are read back
        // as joined cell text.
        string order = Excel(Controller<OrderController>().PrintOrderExcel(both));
        Assert.Contains("Door" + rows.Tag, order);
        Assert.Contains("Sign" + rows.Tag, order);
        Assert.Contains("Door" + rows.Tag, Excel(Controller<OrderController>().PrintDeliveryExcel(rows.Standard)));
        // with the personal phone chosen, the note gives the order creator's mobile
        Jobs.SetCompanySetting("PrintDeliveryShowPersonalPhone", "True");
        // The setting goes back to False in finally, so the other tests see the unchanged note.
        try { Assert.Contains("Tel：" + Site.AdminLoginId, Excel(Controller<OrderController>().PrintDeliveryExcel(rows.Standard))); }
        finally { Jobs.SetCompanySetting("PrintDeliveryShowPersonalPhone", "False"); }
        // the installation form (Order/Index's 安装单Excel opens it) exports the address and memo it holds
        Assert.Contains("<button type=\"submit\" formaction=\"/Order/PrintInstallationExcel\">Excel</button>", Page("/Order/Index"));
        // The memo comes before the address in this call's arguments.
        string installation = Excel(Controller<OrderController>().PrintInstallationExcel(rows.Standard, "memo" + rows.Tag, "Road " + rows.Tag));
        Assert.Contains("Door" + rows.Tag, installation);
        Assert.Contains("地址：Road " + rows.Tag, installation);
        Assert.Contains("备注：memo" + rows.Tag, installation);
    }

    [Fact]
    public void Customer_statement_shows_and_exports_the_customers_orders()
    {
        string page = Page("/Order/CustomerStatement?sCustomerNo=" + rows.CustomerNo);
        Assert.Contains(rows.Standard, page);
        Assert.Contains(rows.Simple, page);
        // Only the customer number, the fourth argument, is given; every other filter is null.
        var statement = Sheet(Controller<OrderController>().GetCustomerStatementExcel(null, null, null, rows.CustomerNo.ToString(), null, null, null, null, null));
        string cells = string.Join("|", Cells(statement));
        Assert.Contains(rows.Standard, cells);
        Assert.Contains(rows.Simple, cells);
        Assert.Equal(10, OwnColumnTotals(statement));
        // Filtering by the customer name instead of the number gives the same total of 10.
        Assert.Equal(10, OwnColumnTotals(Sheet(Controller<OrderController>().GetCustomerStatementExcel(null, null, null, null, "Cust" + rows.Tag, null, null, null, null))));
        // A date range in 2000 keeps the simple order off the statement.
        Assert.DoesNotContain(rows.Simple, Page("/Order/CustomerStatement?sCustomerNo=" + rows.CustomerNo + "&sBeginDate=2000-01-01&sEndDate=2000-12-31"));
    }

    [Fact]
    public void Order_aging_and_arrears_list_and_export_the_unpaid_orders()
    {
        string aging = Page("/Order/OrderAging?sCustomerNo=" + rows.CustomerNo);
        Assert.Contains(rows.Standard, aging);
        Assert.Contains("1个月内", aging);
        Assert.Contains(rows.Standard, Excel(Controller<OrderController>().GetOrderAgingExcel(rows.CustomerNo.ToString(), null, null, null)));
        string today = DateTime.Today.ToString("yyyy-MM-dd");
        string arrears = Page("/Order/OrderArrears?sBeginDate=" + today + "&sEndDate=" + today);
        Assert.Matches("<td>" + rows.CustomerNo + "</td><td>Cust" + rows.Tag + " Ltd</td><td>[12]</td>", arrears);
        Assert.Contains("Cust" + rows.Tag, Excel(Controller<OrderController>().GetOrderArrearsExcel(today, today)));
        // A range in 2000 lists none of this customer's arrears.
        Assert.DoesNotContain("Cust" + rows.Tag, Page("/Order/OrderArrears?sBeginDate=2000-01-01&sEndDate=2000-12-31"));
    }

    [Fact]
    public void Order_receipts_list_and_export_the_payments()
    {
        // ErrorCode 0 means the payment was added. Its memo is then looked for on the receipts
        // page and in the export, and the payment type "none" filters it out.
        Assert.Equal(0, Json("/Order/PaymentAdd", "OrderNo=" + rows.Standard + "&PaymentAmount=1&PaymentType=现金&PaymentMemo=receipt" + rows.Tag)["ErrorCode"]);
        string page = Page("/Order/OrderReceipts?sCustomerNo=" + rows.CustomerNo);
        Assert.Contains("receipt" + rows.Tag, page);
        Assert.Contains(rows.Standard, page);
        Assert.Contains("receipt" + rows.Tag, Excel(Controller<OrderController>().GetOrderReceiptsExcel(null, null, rows.CustomerNo.ToString(), null, null, null)));
        Assert.DoesNotContain("receipt" + rows.Tag, Page("/Order/OrderReceipts?sCustomerNo=" + rows.CustomerNo + "&sPaymentType=none"));
    }

    [Fact]
    public void Order_costs_are_entered_taken_from_the_order_listed_and_exported()
    {
        // Number 0 means the manual cost was stored. AutoGetOrderCost with type 4 gives a cost of
        // 6 for the standard order and answers Number 1 for the simple one.
        var entered = Json("/Order/UpdateOrderCost", "OrderNo=" + rows.Standard + "&Cost=12.5&Type=1&Memo=design" + rows.Tag);
        Assert.Equal(0, entered["Number"]);
        var taken = Json("/Order/AutoGetOrderCost", "OrderNo=" + rows.Standard + "&Type=4");
        Assert.Equal(6m, Convert.ToDecimal(taken["Cost"]));
        Assert.Equal(1, Json("/Order/AutoGetOrderCost", "OrderNo=" + rows.Simple + "&Type=4")["Number"]);
        string page = Page("/Order/OrderCost?Key=" + rows.Standard);
        Assert.Contains("design" + rows.Tag, page);
        Assert.Contains("12.5", page);
        Assert.Contains("design" + rows.Tag, Excel(Controller<OrderController>().GetOrderCostExcel(DateTime.Today, DateTime.Today, rows.Standard)));
    }

    [Fact]
    public void Delivery_notes_orders_and_installation_sheets_print_to_pdf()
    {
        var pdf = Controller<PdfController>();
        // Each PDF action returns a FilePathResult, and the file it names is parsed with PdfText.
        string delivery = PdfText(((FilePathResult)pdf.PrintDeliveryPdf(rows.Standard)).FileName);
        Assert.Contains("Door" + rows.Tag, delivery);
        string orders = PdfText(((FilePathResult)pdf.PrintOrderPdf(rows.Standard + "," + rows.Simple)).FileName);
        Assert.Contains(rows.Standard, orders);
        Assert.Contains("Sign" + rows.Tag, orders);
        Assert.Contains("gate " + rows.Tag, PdfText(((FilePathResult)pdf.PrintInstallationPdf(rows.Standard, "gate " + rows.Tag, "Road " + rows.Tag)).FileName));
        string factoryOrder;
        // Single throws unless the standard order has exactly one factory order.
        using (var db = new db9pm2cEntities())
            factoryOrder = db.OrderFactoryOrder.Single(f => f.OrderNo == rows.Standard).FactoryOrderNo;
        string factory = PdfText(((FilePathResult)pdf.PrintFactoryOrderPdf(factoryOrder)).FileName);
        Assert.Contains("Fac" + rows.Tag, factory);
        Assert.Contains("Door" + rows.Tag, factory);
        // Get sends no sign-in, and the page behind the factory PDF answers 403 to a guid it does
        // not know.
        Assert.StartsWith("403", Site.Get("/Pdf/FactoryOrderHtml?FactoryOrderNos=" + factoryOrder + "&guid=none"));
    }

    [Fact]
    public void Quotation_prints_to_pdf()
    {
        using (var db = new db9pm2cEntities())
        {
            var quotation = new Quotation { QuotationName = "Offer" + rows.Tag, CustomerNo = rows.CustomerNo, CustomerName = "Cust" + rows.Tag, QuotationDate = DateTime.Today, Amount = 9, MarketAmount = 9, CreatorId = 1, Creator = "t", CreatedTime = DateTime.Now };
            quotation.QuotationDetail.Add(new QuotationDetail { QuotationName = "Banner" + rows.Tag, DetailText = "2x1", Number = 1, Price = 9, Amount = 9 });
            db.Quotation.Add(quotation);
            db.SaveChanges();
            // The quotation and its lines are removed in finally, whether the PDF check passes or
            // not.
            try
            {
                Assert.Contains("Banner" + rows.Tag, PdfText(((FilePathResult)Controller<PdfController>().PrintQuotationPdf(quotation.Id.ToString())).FileName));
            }
            finally
            {
                db.QuotationDetail.RemoveRange(quotation.QuotationDetail.ToList());
                db.Quotation.Remove(quotation);
                db.SaveChanges();
            }
        }
    }
}
