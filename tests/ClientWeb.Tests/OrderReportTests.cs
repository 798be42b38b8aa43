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
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

/// <summary>Order printing, statements and reports, PDF printing (issue 9), on the order tests' rows.</summary>
[Collection("Orders")]
public class OrderReportTests
{
    readonly OrderRows rows;
    public OrderReportTests(OrderRows rows) { this.rows = rows; }

    static OrderController Controller()
    {
        Site.SignIn();
        return Site.Controller<OrderController>();
    }

    /// <summary>Every cell text of an exported workbook's first sheet.</summary>
    static string Cells(ActionResult result)
    {
        Stream stream = result is FileStreamResult s ? s.FileStream : File.OpenRead(((FilePathResult)result).FileName);
        ISheet sheet = WorkbookFactory.Create(stream).GetSheetAt(0);
        var text = new StringBuilder();
        for (int r = 0; r <= sheet.LastRowNum; r++)
            foreach (ICell cell in sheet.GetRow(r) == null ? new List<ICell>() : sheet.GetRow(r).Cells)
                text.Append(cell.ToString()).Append('|');
        return text.ToString();
    }

    /// <summary>
    /// The text wkhtmltopdf wrote: its content streams show glyph codes per font, which each font's
    /// ToUnicode map turns back into characters.
    /// </summary>
    static string PdfText(string file)
    {
        byte[] pdf = File.ReadAllBytes(file);
        string raw = Encoding.GetEncoding("ISO-8859-1").GetString(pdf);
        Func<int, string> body = n =>
        {
            int at = Regex.Match(raw, @"(?<!\d)" + n + @" 0 obj").Index, start = raw.IndexOf("stream", at) + 7;
            if (raw[start - 1] == '\r' || raw[start] == '\n') start++;
            if (!raw.Substring(at, start - at).Contains("FlateDecode")) return raw.Substring(start, raw.IndexOf("endstream", start) - start);
            using (var z = new DeflateStream(new MemoryStream(pdf, start + 2, raw.IndexOf("endstream", start) - start - 2), CompressionMode.Decompress))
            using (var reader = new StreamReader(z, Encoding.GetEncoding("ISO-8859-1")))
                return reader.ReadToEnd();
        };
        var fonts = new Dictionary<string, Dictionary<int, char>>();
        foreach (Match f in Regex.Matches(raw, @"/(F\d+) (\d+) 0 R"))
        {
            var map = fonts[f.Groups[1].Value] = new Dictionary<int, char>();
            string font = raw.Substring(Regex.Match(raw, @"(?<!\d)" + f.Groups[2].Value + @" 0 obj").Index, 400);
            string cmap = body(int.Parse(Regex.Match(font, @"/ToUnicode (\d+) 0 R").Groups[1].Value));
            foreach (Match r in Regex.Matches(cmap, @"<(\w+)> <(\w+)> \[([^\]]*)\]"))
            {
                int code = Convert.ToInt32(r.Groups[1].Value, 16);
                foreach (Match u in Regex.Matches(r.Groups[3].Value, @"<(\w+)>")) map[code++] = (char)Convert.ToInt32(u.Groups[1].Value, 16);
            }
            foreach (Match r in Regex.Matches(cmap, @"(?m)^<(\w+)> <(\w+)> <(\w+)>$"))
                for (int code = Convert.ToInt32(r.Groups[1].Value, 16); code <= Convert.ToInt32(r.Groups[2].Value, 16); code++)
                    map[code] = (char)(Convert.ToInt32(r.Groups[3].Value, 16) + code - Convert.ToInt32(r.Groups[1].Value, 16));
        }
        var text = new StringBuilder();
        foreach (Match page in Regex.Matches(raw, @"/Contents (\d+) 0 R"))
        {
            Dictionary<int, char> current = null;
            foreach (Match op in Regex.Matches(body(int.Parse(page.Groups[1].Value)), @"/(F\d+) [\d.]+ Tf|<(\w+)> Tj"))
                if (op.Groups[1].Success) current = fonts[op.Groups[1].Value];
                else text.Append(current[Convert.ToInt32(op.Groups[2].Value, 16)]);
        }
        return text.ToString().Replace('\t', ' '); // Qt's map gives the space glyph as a tab
    }

    [Fact]
    public void Orders_print_as_pages_and_excel_files()
    {
        string both = rows.Standard + "," + rows.Simple;
        string print = OrderTests.Show("/Order/PrintOrder?OrderNos=" + both);
        Assert.Contains("Door" + rows.Tag, print);
        Assert.Contains("Sign" + rows.Tag, print);
        Assert.Contains("<td>10.0000</td>", OrderTests.Show("/Order/PrintDelivery?OrderNos=" + rows.Standard));
        // A delivery note is for one order only.
        Assert.Equal(500, Site.Page("/Order/PrintDelivery?OrderNos=" + both).Status);
        Assert.Contains("up stairs " + rows.Tag, OrderTests.Show("/Order/PrintInstallation?OrderNos=" + rows.Standard + "&installMemo=up+stairs+" + rows.Tag + "&deliveryAddress=Road+" + rows.Tag));
        using (var db = new db9pm2cEntities())
            Assert.Equal("up stairs " + rows.Tag, db.Order.Find(rows.Standard).InstallMemo);

        string order = Cells(Controller().PrintOrderExcel(both));
        Assert.Contains("Door" + rows.Tag, order);
        Assert.Contains("Sign" + rows.Tag, order);
        Assert.Contains("Door" + rows.Tag, Cells(Controller().PrintDeliveryExcel(rows.Standard)));
        Assert.Contains("Door" + rows.Tag, Cells(Controller().PrintInstallationExcel(rows.Standard, "memo", "Road " + rows.Tag)));
    }

    [Fact]
    public void Customer_statement_shows_and_exports_the_customers_orders()
    {
        string page = OrderTests.Show("/Order/CustomerStatement?sCustomerNo=" + rows.CustomerNo);
        Assert.Contains(rows.Standard, page);
        Assert.Contains(rows.Simple, page);
        string cells = Cells(Controller().GetCustomerStatementExcel(null, null, null, rows.CustomerNo.ToString(), null, null, null, null, null));
        Assert.Contains(rows.Standard, cells);
        Assert.Contains(rows.Simple, cells);
        Assert.DoesNotContain(rows.Simple, OrderTests.Show("/Order/CustomerStatement?sCustomerNo=" + rows.CustomerNo + "&sBeginDate=2000-01-01&sEndDate=2000-12-31"));
    }

    [Fact]
    public void Order_aging_and_arrears_list_and_export_the_unpaid_orders()
    {
        string aging = OrderTests.Show("/Order/OrderAging?sCustomerNo=" + rows.CustomerNo);
        Assert.Contains(rows.Standard, aging);
        Assert.Contains("1个月内", aging);
        Assert.Contains(rows.Standard, Cells(Controller().GetOrderAgingExcel(rows.CustomerNo.ToString(), null, null, null)));
        string today = DateTime.Today.ToString("yyyy-MM-dd");
        string arrears = OrderTests.Show("/Order/OrderArrears?sBeginDate=" + today + "&sEndDate=" + today);
        Assert.Matches("<td>" + rows.CustomerNo + "</td><td>Cust" + rows.Tag + " Ltd</td><td>[12]</td>", arrears);
        Assert.Contains("Cust" + rows.Tag, Cells(Controller().GetOrderArrearsExcel(today, today)));
        Assert.DoesNotContain("Cust" + rows.Tag, OrderTests.Show("/Order/OrderArrears?sBeginDate=2000-01-01&sEndDate=2000-12-31"));
    }

    [Fact]
    public void Order_receipts_list_and_export_the_payments()
    {
        Assert.Equal(0, OrderTests.Post("/Order/PaymentAdd", "OrderNo=" + rows.Standard + "&PaymentAmount=1&PaymentType=现金&PaymentMemo=receipt" + rows.Tag)["ErrorCode"]);
        string page = OrderTests.Show("/Order/OrderReceipts?sCustomerNo=" + rows.CustomerNo);
        Assert.Contains("receipt" + rows.Tag, page);
        Assert.Contains(rows.Standard, page);
        Assert.Contains("receipt" + rows.Tag, Cells(Controller().GetOrderReceiptsExcel(null, null, rows.CustomerNo.ToString(), null, null, null)));
        Assert.DoesNotContain("receipt" + rows.Tag, OrderTests.Show("/Order/OrderReceipts?sCustomerNo=" + rows.CustomerNo + "&sPaymentType=none"));
    }

    [Fact]
    public void Order_costs_are_entered_taken_from_the_order_listed_and_exported()
    {
        var entered = OrderTests.Post("/Order/UpdateOrderCost", "OrderNo=" + rows.Standard + "&Cost=12.5&Type=1&Memo=design" + rows.Tag);
        Assert.Equal(0, entered["Number"]);
        var taken = OrderTests.Post("/Order/AutoGetOrderCost", "OrderNo=" + rows.Standard + "&Type=4");
        Assert.Equal(6m, Convert.ToDecimal(taken["Cost"]));
        Assert.Equal(1, OrderTests.Post("/Order/AutoGetOrderCost", "OrderNo=" + rows.Simple + "&Type=4")["Number"]);
        string page = OrderTests.Show("/Order/OrderCost?Key=" + rows.Standard);
        Assert.Contains("design" + rows.Tag, page);
        Assert.Contains("12.5", page);
        Assert.Contains("design" + rows.Tag, Cells(Controller().GetOrderCostExcel(DateTime.Today, DateTime.Today, rows.Standard)));
    }

    [Fact]
    public void Delivery_notes_orders_and_installation_sheets_print_to_pdf()
    {
        Site.SignIn();
        var pdf = Site.Controller<PdfController>();
        string delivery = PdfText(((FilePathResult)pdf.PrintDeliveryPdf(rows.Standard)).FileName);
        Assert.Contains("Door" + rows.Tag, delivery);
        Assert.Contains(rows.Standard, PdfText(((FilePathResult)pdf.PrintOrderPdf(rows.Standard + "," + rows.Simple)).FileName));
        Assert.Contains("Sign" + rows.Tag, PdfText(((FilePathResult)pdf.PrintOrderPdf(rows.Standard + "," + rows.Simple)).FileName));
        Assert.Contains("gate " + rows.Tag, PdfText(((FilePathResult)pdf.PrintInstallationPdf(rows.Standard, "gate " + rows.Tag, "Road " + rows.Tag)).FileName));
        string factoryOrder;
        using (var db = new db9pm2cEntities())
            factoryOrder = db.OrderFactoryOrder.Single(f => f.OrderNo == rows.Standard).FactoryOrderNo;
        string factory = PdfText(((FilePathResult)pdf.PrintFactoryOrderPdf(factoryOrder)).FileName);
        Assert.Contains("Fac" + rows.Tag, factory);
        Assert.Contains("Door" + rows.Tag, factory);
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
            try
            {
                Site.SignIn();
                Assert.Contains("Banner" + rows.Tag, PdfText(((FilePathResult)Site.Controller<PdfController>().PrintQuotationPdf(quotation.Id.ToString())).FileName));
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
