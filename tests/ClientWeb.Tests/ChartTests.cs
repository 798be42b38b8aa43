/*
 * Tests for the chart pages and their JSON data, run against the database the site uses. Each test
 * seeds a customer and orders marked with a Unique tag, reads pages and JSON through TestKit, and
 * calls Jobs.Remove(tag) in finally so the rows go away even when an assertion fails. Many tests
 * pass the date from Day as both ends of a range, so only that day's seeded orders fall inside it.
 * Where other data in the database can add to a figure, the asserts use >= instead of equality.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Com._welnoza.ClientWeb.Controllers;
using Com._welnoza.ClientWeb.Database;
using Xunit;
using static TestKit;

/// <summary>
/// Test classes in the same xUnit collection never run in parallel with each other.
/// </summary>
[Collection("Jobs")]
public class ChartTests
{
    [Fact]
    public void OrderAndCustomerCharts_GroupTheRangesOrders()
    {
        string tag = Unique();
        var day = Day(2100, 20000);
        try
        {
            using (var db = Db())
            {
                var customer = NewCustomer(db, "图" + tag);
                Jobs.Order(db, customer, tag + "1", day, 100, 0, "A" + tag);
                Jobs.Order(db, customer, tag + "2", day.AddHours(23), 300, 0, "B" + tag);
                // This order is dated now, so it falls outside the seeded day's range but inside
                // the thirty-day chart below.
                Jobs.Order(db, customer, tag + "3", DateTime.Now, 40, 0);
            }
            // The default range runs from one month back to today, formatted yyyy-MM-dd.
            Assert.Contains("name=\"sb\" value=\"" + DateTime.Now.AddMonths(-1).ToString("yyyy-MM-dd") + "\"", Page("/Chart/Order"));
            Assert.Contains("name=\"se\" value=\"" + DateTime.Now.ToString("yyyy-MM-dd") + "\"", Page("/Chart/Customer"));

            // categories by their orders' amount, largest first; each line counts 17% of its order's amount
            string range = "?sb=" + day.ToString("yyyy-MM-dd") + "&se=" + day.ToString("yyyy-MM-dd");
            var data = D(Json("/Chart/GetOrderData" + range)["Data"]);
            Assert.Equal(new object[] { "B" + tag, "A" + tag }, L(data["Categories"]));
            // Worked: 300 × 0.17 = 51 for B and 100 × 0.17 = 17 for A, in that order.
            Assert.Equal(new[] { 51m, 17m }, L(D(L(data["Series"])[0])["data"]).Select(Convert.ToDecimal));

            data = D(Json("/Chart/GetCustomerData" + range)["Data"]);
            Assert.Equal(new object[] { "图" + tag }, L(data["Categories"]));
            // 100 + 300 = 400; the third order, dated today, lies outside the range.
            Assert.Equal(400m, Convert.ToDecimal(L(D(L(data["Series"])[0])["data"])[0]));

            // the last thirty days up to today, one column a day, labelled MM-dd
            data = D(Json("/Chart/GetMySpaceData")["Data"]);
            var days = L(data["Categories"]);
            // Today minus thirty days through today, with both ends included, gives 31 columns.
            Assert.Equal(31, days.Count);
            Assert.Equal(DateTime.Now.ToString("MM-dd"), days.Last());
            // Other orders from today may add to the last column, so only the seeded 40 is a
            // floor.
            Assert.True(Convert.ToDecimal(L(D(L(data["Series"])[0])["data"]).Last()) >= 40m);
        }
        finally { Jobs.Remove(tag); }
    }

    [Fact]
    public void MonthlyAndCustomerPerformance_TwoYearsByMonth()
    {
        string tag = Unique();
        int customerNo;
        try
        {
            using (var db = Db())
            {
                var customer = NewCustomer(db, "月" + tag);
                customerNo = customer.CustomerNo;
                Jobs.Order(db, customer, tag + "1", DateTime.Now, 120, 0);
                Jobs.Order(db, customer, tag + "2", DateTime.Now.AddMonths(-3), 80, 0);
            }
            Assert.Contains("月" + tag, Page("/Chart/CustomerPerformance"));
            Page("/Chart/Performance");

            var months = new List<string>();
            // Every month from two years ago up to now is listed, with both ends included: 25
            // yyyyMM labels.
            for (var m = DateTime.Now.AddYears(-2); m <= DateTime.Now; m = m.AddMonths(1)) months.Add(m.ToString("yyyyMM"));
            var data = D(Json("/Chart/GetCustomerPerformanceData?sc=" + customerNo)["Data"]);
            Assert.Equal(months.Cast<object>(), L(data["Categories"]));
            var values = L(D(L(data["Series"])[0])["data"]).Select(Convert.ToDecimal).ToList();
            Assert.Equal(120m, values.Last());
            // Counting back from the last value, index Count - 4 is three months ago, where the 80
            // order lands.
            Assert.Equal(80m, values[values.Count - 4]);
            // A sum of exactly 200 shows that nothing else was counted for this customer.
            Assert.Equal(200m, values.Sum());

            // This endpoint puts its chart under "msg", not "Data".
            data = D(Json("/Chart/GetPerformanceData")["msg"]);
            Assert.Equal(months.Cast<object>(), L(data["Categories"]));
            Assert.True(Convert.ToDecimal(L(D(L(data["Series"])[0])["data"]).Last()) >= 120m);
        }
        finally { Jobs.Remove(tag); }
    }

    [Fact]
    public void UserPerformance_ByWorkFlowStepAndUser()
    {
        string tag = Unique();
        var day = Day(2100, 20000);
        try
        {
            using (var db = Db())
            {
                var customer = NewCustomer(db, "员" + tag);
                Jobs.Order(db, customer, tag + "1", day, 100, 0);
                var o = Jobs.Order(db, customer, tag + "2", day, 300, 0);
                // Only the second order gets a cost record, with a design fee of 100.
                db.OrderCost.Add(new OrderCost { OrderNo = o.OrderNo, FeeDesign = 100, TotalFee = 100 });
                db.SaveChanges();
            }
            string d = day.ToString("yyyy-MM-dd");
            string page = Text(Page("/Chart/UserPerformance?CBeginDate=" + d + "&CEndDate=" + d), "<hr />");
            Assert.Contains("默认流程", page);
            // two orders, 400 in all, 200 profit from the one with a cost record
            Assert.Contains("管理员 2 100.00 % 400.00 100.00 % 200.00 100.00 %", page.Replace("100.00%", "100.00 %"));
            string next = day.AddDays(1).ToString("yyyy-MM-dd");
            // For the next day's range, the admin row does not appear at all.
            Assert.DoesNotContain("管理员", Text(Page("/Chart/UserPerformance?TBeginDate=" + next + "&TEndDate=" + next), "<hr />"));

            string cost = Text(Page("/Chart/ChartOrderCost?BeginDate=" + d + "&EndDate=" + d), "<hr />");
            // Two orders, 400 revenue, 100 cost, 300 profit; 300 / 400 gives a margin of 75.00.
            Assert.Contains("2 400.0000 100.0000 300.0000 75.00", cost);
            // The design fee of 100 is the whole cost, hence 100.00.
            Assert.Contains("設計費 100.0000 100.00", cost);

            var steps = L(Json("/Chart/GetWorkFlowSteps?WorkFlowNo=1")["data"]).Select(x => (string)D(x)["ItemText"]).ToList();
            Assert.Contains("下单", steps);
            // Step items come back with the Chinese label and not the German one.
            Assert.DoesNotContain("Bestellung abgeschlossen", steps);
        }
        finally { Jobs.Remove(tag); }
    }

    [Fact]
    public void UserOrderPerformance_SettledCommissionPagesAndExcel()
    {
        string tag = Unique();
        var day = Day(2100, 20000);
        int admin;
        try
        {
            using (var db = Db())
            {
                var customer = NewCustomer(db, "提" + tag);
                // Each tuple is (order suffix, commission, settled): two settled orders with 30
                // and 20, one unsettled with 99.
                foreach (var x in new[] { Tuple.Create("1", 30m, true), Tuple.Create("2", 20m, true), Tuple.Create("3", 99m, false) })
                {
                    var o = Jobs.Order(db, customer, tag + x.Item1, day, 100, 0);
                    o.CtStatus = x.Item3;
                    var handler = db.OrderUser.First(u => u.OrderNo == o.OrderNo);
                    handler.CtInvolved = true;
                    handler.CtAmount = x.Item2;
                }
                db.SaveChanges();
                admin = db.User.First(u => u.LoginId == Site.AdminLoginId).UserId;
            }
            string d = day.ToString("yyyy-MM-dd"), dates = "TBeginDate=" + d + "&TEndDate=" + d;
            // only settled orders count
            string page = Text(Page("/Chart/UserOrderPerformance?" + dates), "<hr />");
            // 30 + 20 = 50; the unsettled order's 99 is left out.
            Assert.Contains("管理员 50.0000", page);
            Assert.Contains("合计 50.0000", page);
            page = Page("/Chart/UserOrderPerformanceDetail?UserId=" + admin + "&" + dates);
            Assert.Contains(tag + "1", page);
            Assert.Contains(tag + "2", page);
            Assert.DoesNotContain(tag + "3", page);

            var chart = Controller<ChartController>();
            var cells = Cells(Sheet(chart.GetUserOrderPerformanceExcel(d, d, null, null))).ToList();
            Assert.Contains("管理员", cells);
            cells = Cells(Sheet(Controller<ChartController>().GetUserOrderPerformanceDetailExcel(admin, d, d, null, null))).ToList();
            Assert.Contains(tag + "1", cells);
            Assert.Contains(tag + "2", cells);

            // every approved order of the workflow, with who handled each step
            page = Text(Page("/Chart/UserDetailPerformance?sTBeginDate=" + d + "&sTEndDate=" + d + "&sWorkFlowNo=1"), "<hr />");
            // This view counts approved orders whether settled or not, so all three orders and 3 ×
            // 100 = 300 are shown.
            Assert.Contains("订单数 3 金额合计 300", page);
            Assert.Contains(tag + "3", page);
            var detail = Sheet(Controller<ChartController>().GetUserDetailPerformanceExcel(d, d, null, null, null, null, 1));
            cells = Cells(detail).ToList();
            Assert.Contains(tag + "3", cells);
            Assert.Contains("Bestellung erstellt", cells);
            Assert.Equal(10, OwnColumnTotals(detail));
            // a title over every column, the steps' after the order's 23
            Assert.Equal(detail.GetRow(1).LastCellNum, detail.GetRow(0).LastCellNum);
            Assert.Equal("下单", detail.GetRow(0).GetCell(23).StringCellValue);
            // with no workflow chosen, the export takes the page's (3, not set up here: no orders)
            Assert.Contains("订单数 0 ", Page("/Chart/UserDetailPerformance?sTBeginDate=" + d + "&sTEndDate=" + d));
            Assert.DoesNotContain(tag + "3", Cells(Sheet(Controller<ChartController>().GetUserDetailPerformanceExcel(d, d, null, null, null, null, null))).ToList());
        }
        finally { Jobs.Remove(tag); }
    }

    [Fact]
    public void OrderAging_UnpaidByAgeAndByCustomer()
    {
        string tag = Unique();
        try
        {
            using (var db = Db())
            {
                var customer = NewCustomer(db, "欠" + tag);
                // The huge amounts make these orders outweigh any other data, so they set the
                // first-ranked customer; the band is checked against 900000000 − 100 = 899999900.
                Jobs.Order(db, customer, tag + "1", DateTime.Now.AddDays(-3), 900000000, 100);
                Jobs.Order(db, customer, tag + "2", DateTime.Now.AddMonths(-2), 700000000, 0);
                // This order is fully paid (500 of 500), so it adds nothing to the amounts owed.
                Jobs.Order(db, customer, tag + "3", DateTime.Now.AddDays(-1), 500, 500);
            }
            Page("/Chart/ChartOrderAging");
            var aging = D(Json("/Chart/GetOrderAgingData")["data"]);
            var series = D(L(aging["Series"])[0]);
            Assert.Equal("订单管理", series["name"]);
            var bands = L(series["data"]).Select(D).ToDictionary(x => (string)x["name"], x => Convert.ToDecimal(x["y"]));
            Assert.True(bands["1个月内"] >= 899999900m);
            Assert.True(bands["1~3个月"] >= 700000000m);
            // No band appears with a zero amount.
            Assert.DoesNotContain(0m, bands.Values);

            // customers by what they owe, the largest first
            var owed = D(Json("/Chart/GetCustomerAgingData")["data"]);
            Assert.Equal("欠" + tag, L(owed["Categories"])[0]);
            // 899999900 + 700000000 = 1599999900; the paid-off third order adds nothing.
            Assert.Equal(1599999900m, Convert.ToDecimal(L(D(L(owed["Series"])[0])["data"])[0]));
        }
        finally { Jobs.Remove(tag); }
    }
}
