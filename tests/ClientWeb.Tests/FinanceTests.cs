/*
 * Drives the finance pages through site requests and direct controller calls, then checks their
 * answers against rows read straight from the database. The Jobs helpers write orders, remove rows
 * by a per-test tag and change company-wide settings. FinanceTests and HRTests share the Jobs
 * collection, which runs with parallelization disabled because settings are company-wide. Each
 * test tags its names with a Unique() value so that keyword filters and assertions see only its
 * own rows. The performance test reads the two performance settings first and writes them back in
 * a finally block, where it also removes its orders and customers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Com._welnoza.ClientWeb.Controllers;
using Com._welnoza.ClientWeb.Database;
using Xunit;
using static TestKit;

/// <summary>Rows the finance, HR and chart job tests share (one collection: they change company settings).</summary>
static class Jobs
{
    /// <summary>An approved order with one detail line, handled by the first user on the default workflow's commission step (21).</summary>
    public static Order Order(db9pm2cEntities db, Customer customer, string no, DateTime date, decimal amount, decimal paid, string category = "c")
    {
        // PaymentStatus is set from the two amounts: paid at or over the amount gives "3", a part
        // payment "2", nothing "1". For example, amount 100 with paid 30 gives "2", and 50 with 50
        // gives "3". Amount and MarketAmount get the same value.
        var o = new Order
        {
            OrderNo = no, OrderName = "n" + no, CustomerNo = customer.CustomerNo, TransactionDate = date, CompletionDate = date, Amount = amount, MarketAmount = amount,
            Paid = paid, PaymentStatus = paid >= amount ? "3" : paid > 0 ? "2" : "1", IsActive = true, Approved = true, OrderStatusNo = 1, WorkFlowNo = 1,
            Creator = "t", CreatedTime = DateTime.Now
        };
        // The single detail line carries the whole amount at quantity 1, under the given report
        // category.
        o.OrderDetail.Add(new OrderDetail { OrderName = "d" + no, ReportCategory = category, Number = 1, Price = amount, Amount = amount, CreateTime = DateTime.Now });
        // First throws if no user has the admin login id, so that user must already exist on the
        // site.
        var admin = db.User.First(u => u.LoginId == Site.AdminLoginId);
        // GetAutoPerformance counts this flow user among step 21's users. In the performance test,
        // order 2 has only this user and takes the whole pool.
        o.OrderFlow.Add(new OrderFlow { WorkFlowNo = 1, WorkFlowStepNo = 21, UserId = admin.UserId, UserName = admin.UserName });
        db.Order.Add(o);
        // Saving here assigns the generated keys, so a caller can add related rows to the returned
        // order and save again, as the performance test does.
        db.SaveChanges();
        return o;
    }

    /// <summary>Removes the orders whose number starts with the tag and the customers named with it.</summary>
    public static void Remove(string tag)
    {
        using (var db = Db())
        {
            // The orders are removed and saved first, so no order still points at a customer when
            // the customers are removed.
            db.Order.RemoveRange(db.Order.Where(o => o.OrderNo.StartsWith(tag)));
            db.SaveChanges();
            // Customers are matched on a short name that ends with the tag, and orders on a number
            // that starts with it. The tests name both that way.
            db.Customer.RemoveRange(db.Customer.Where(c => c.CustomerShortName.EndsWith(tag)));
            db.SaveChanges();
        }
    }

    /// <summary>
    /// Writes one company-wide setting in its own context. First throws if no row has that name.
    /// The change is visible to every test until it is written back, so callers restore the old
    /// value in a finally block.
    /// </summary>
    public static void SetCompanySetting(string name, string value)
    {
        using (var db = Db())
        {
            db.CompanyConfiguration.First(c => c.SettingName == name).SettingValue = value;
            db.SaveChanges();
        }
    }
}

/// <summary>
/// DisableParallelization keeps this collection from running beside any other collection, so a
/// setting changed here is not seen midway by unrelated tests.
/// </summary>
[CollectionDefinition("Jobs", DisableParallelization = true)]
public class JobsCollection { }

[Collection("Jobs")]
public class FinanceTests
{
    [Fact]
    public void AccountTitles_AddListEditDelete()
    {
        string tag = Unique();
        // resCode 0 is success. The first title is an expense ("Out") with a memo, and the second
        // is an income ("In") without one.
        Assert.Equal(0, Json("/Finance/AddAccountTitle", Form("AccountTitleName", "房租" + tag, "AccountTitleType", "Out", "IsActive", "true", "Memo", "m"))["resCode"]);
        Assert.Equal(0, Json("/Finance/AddAccountTitle", Form("AccountTitleName", "利息" + tag, "AccountTitleType", "In", "IsActive", "true"))["resCode"]);
        string page = Page("/Finance/AccountTitle");
        Assert.Contains("房租" + tag, page);
        Assert.Contains("利息" + tag, page);

        int no;
        using (var db = Db()) no = db.AccountTitle.First(a => a.AccountTitleName == "房租" + tag).AccountTitleNo;
        // One update changes three fields at once: the name, the type from Out to In, and IsActive
        // to false.
        Assert.Equal(0, Json("/Finance/UpdateAccountTitle", Form("AccountTitleNo", no, "AccountTitleName", "租金" + tag, "AccountTitleType", "In", "IsActive", "false", "Memo", "m2"))["resCode"]);
        var title = Json("/Finance/GetAccountTitle?AccountTitleNo=" + no);
        Assert.Equal("租金" + tag, title["AccountTitleName"]);
        Assert.Equal("In", title["AccountTitleType"]);
        Assert.Equal(false, title["IsActive"]);
        // the add stamp, then one entry naming each changed field's old and new value
        string memo = (string)title["AutoMemo"];
        Assert.Contains("房租" + tag, memo);
        Assert.Contains("租金" + tag, memo);

        Assert.Equal(0, Json("/Finance/DeleteAccountTitle", Form("AccountTitleNo", no))["resCode"]);
        Assert.DoesNotContain("租金" + tag, Page("/Finance/AccountTitle"));
        // a number that is no longer there: the fail code, nothing thrown
        Assert.Equal(1, Json("/Finance/DeleteAccountTitle", Form("AccountTitleNo", no))["resCode"]);
        // Reading a removed number also answers 1 rather than throwing.
        Assert.Equal(1, Json("/Finance/GetAccountTitle?AccountTitleNo=" + no)["resCode"]);
    }

    [Fact]
    public void CompanyAccounts_AddListTotalsEditExcelDelete()
    {
        string tag = Unique();
        int inNo, outNo;
        using (var db = Db())
        {
            // The titles are written straight to the database so that the ledger entries can refer
            // to them by number. SaveChanges fills in those numbers.
            var titleIn = new AccountTitle { AccountTitleName = "收入" + tag, AccountTitleType = "In", IsActive = true, Creator = "t", Createtime = DateTime.Now };
            var titleOut = new AccountTitle { AccountTitleName = "支出" + tag, AccountTitleType = "Out", IsActive = true, Creator = "t", Createtime = DateTime.Now };
            db.AccountTitle.Add(titleIn);
            db.AccountTitle.Add(titleOut);
            db.SaveChanges();
            inNo = titleIn.AccountTitleNo;
            outNo = titleOut.AccountTitleNo;
        }
        // There are three entries on three days: income 100.1 on the 5th, expense 40 on the 6th
        // and income 200.24 on the 7th. Income totals 100.1 + 200.24 = 300.34.
        Assert.Equal(0, Json("/Finance/AddCompanyAccount", Form("AccountTitleNo", inNo, "TransactionDate", "2041-03-05", "Amount", "100.1", "Memo", "a" + tag))["resCode"]);
        Assert.Equal(0, Json("/Finance/AddCompanyAccount", Form("AccountTitleNo", outNo, "TransactionDate", "2041-03-06", "Amount", "40", "Memo", "b" + tag))["resCode"]);
        Assert.Equal(0, Json("/Finance/AddCompanyAccount", Form("AccountTitleNo", inNo, "TransactionDate", "2041-03-07", "Amount", "200.24", "Memo", "c" + tag))["resCode"]);

        // the keyword matches the memo or the title name; totals cover the whole filter, rounded for display
        string page = Page("/Finance/InAndOut?sk=" + tag);
        Assert.Contains("a" + tag, page);
        Assert.Contains("b" + tag, page);
        Assert.Contains("收入合计 300.34 支出合计 40", page);
        // the end date takes in its whole day
        Assert.DoesNotContain("c" + tag, Page("/Finance/InAndOut?sk=" + tag + "&sb=2041-03-05&se=2041-03-06"));

        var c = Controller<FinanceController>();
        // The Excel export takes the same filters as arguments. The range from the 5th to the 6th
        // leaves out entry c, dated the 7th.
        var sheet = Sheet(c.GetInAndOutExcel(null, null, "2041-03-05", "2041-03-06", tag, null));
        var cells = Cells(sheet).ToList();
        Assert.Contains("a" + tag, cells);
        Assert.Contains("b" + tag, cells);
        Assert.DoesNotContain("c" + tag, cells);
        // With zero-based row indexes, the two entries sit in rows 4 and 5, which are Excel rows 5
        // and 6. The total formula on the next row therefore sums D5:D6 and rounds to two places.
        Assert.Equal("ROUND(SUM(D5:D6),2)", sheet.GetRow(6).GetCell(3).CellFormula);
        // the income stands under its own title
        var income = new[] { sheet.GetRow(4), sheet.GetRow(5) }.Single(r => r.GetCell(5).StringCellValue == "a" + tag);
        // Column index 3 holds the income amount and index 5 the memo. Row 3 is the header row,
        // and its income heading is checked next.
        Assert.Equal(100.1, income.GetCell(3).NumericCellValue);
        Assert.Equal("入账", sheet.GetRow(3).GetCell(3).StringCellValue);

        int no;
        using (var db = Db()) no = db.CompanyAccount.First(a => a.Memo == "b" + tag).CompanyAccountNo;
        // Entry b moves from the expense title to the income title and rises from 40 to 45. Income
        // becomes 100.1 + 45 + 200.24 = 345.34 and expense becomes 0.
        Assert.Equal(0, Json("/Finance/UpdateCompanyAccount", Form("CompanyAccountNo", no, "AccountTitleNo", inNo, "TransactionDate", "2041-03-06", "Amount", "45", "Memo", "b" + tag))["resCode"]);
        var entry = Json("/Finance/GetCompanyAccount?CompanyAccountNo=" + no);
        Assert.Equal(45m, Convert.ToDecimal(entry["Amount"]));
        // The date string is cut to its first ten characters and any slashes become dashes, so the
        // check holds with either separator.
        Assert.Equal("2041-03-06", ((string)entry["TransactionDateStr"]).Substring(0, 10).Replace('/', '-'));
        // The auto memo keeps the old title name after the change.
        Assert.Contains("支出" + tag, (string)entry["AutoMemo"]);
        Assert.Contains("收入合计 345.34 支出合计 0", Page("/Finance/InAndOut?sk=" + tag));

        // Delete answers under the key Status, not resCode: 0 when an entry is removed, and 1 when
        // it is already gone.
        Assert.Equal(0, Json("/Finance/DeleteCompanyAccount", Form("CompanyAccountNo", no))["Status"]);
        Assert.DoesNotContain("b" + tag, Page("/Finance/InAndOut?sk=" + tag));
        Assert.Equal(1, Json("/Finance/DeleteCompanyAccount", Form("CompanyAccountNo", no))["Status"]);
    }

    [Fact]
    public void Report_SumsOrdersAndLedgerOfTheRange()
    {
        string tag = Unique();
        var day = Day(2050, 3000);
        using (var db = Db())
        {
            var customer = NewCustomer(db, "报表" + tag);
            // Order 1 totals 100 with 30 paid, and order 2 totals 50, fully paid. The expense
            // entry of 20 falls on the same day. The assertions expect both orders inside the
            // one-day range.
            Jobs.Order(db, customer, tag + "1", day, 100, 30);
            Jobs.Order(db, customer, tag + "2", day.AddHours(20), 50, 50);
            var title = new AccountTitle { AccountTitleName = "杂费" + tag, AccountTitleType = "Out", IsActive = true, Creator = "t", Createtime = DateTime.Now };
            db.AccountTitle.Add(title);
            db.CompanyAccount.Add(new CompanyAccount { AccountTitle = title, TransactionDate = day, Amount = 20, IsActive = true, Creator = "t", Createtime = DateTime.Now });
            db.SaveChanges();
        }
        string d = day.ToString("yyyy-MM-dd");
        // Sales are 100 + 50 = 150, and less the 20 expense the balance is 130. On the order line,
        // 80 is the paid 30 + 50 and 70 is the unpaid (100 - 30) + (50 - 50).
        string page = Page("/Finance/Report?sb=" + d + "&se=" + d);
        Assert.Contains("销售 150.00", Text(page));
        Assert.Contains("杂费" + tag + " 20.00", Text(page));
        Assert.Contains("结余 130.00", Text(page));
        Assert.Contains("销售订单 80.00 70.00", Text(page));
        // without the sales line the balance only covers what is listed
        Assert.Contains("结余 -20.00", Text(Page("/Finance/Report?sb=" + d + "&se=" + d + "&so=false")));

        // the PDF, made from the template's HTML with the ledger of the range
        var pdf = (FilePathResult)Controller<FinanceController>().GetFinanceReport(d, d, true, true, true, true);
        Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(System.IO.File.ReadAllBytes(pdf.FileName), 0, 4));
        string html = Text(System.IO.File.ReadAllText(System.IO.Path.ChangeExtension(pdf.FileName, "html")));
        Assert.Contains("结余 130.00", html);
        // The HTML lists each ledger row as its title name followed by the date.
        Assert.Contains("杂费" + tag + " " + d, html);
    }

    [Fact]
    public void Performance_ListAutoSplitAndBatchSettlement()
    {
        string tag = Unique();
        string type = null, ratio = null;
        int admin;
        using (var db = Db())
        {
            // The current settings are read before any change so that the finally block can write
            // them back.
            type = db.CompanyConfiguration.First(c => c.SettingName == "PerformanceCalculationType").SettingValue;
            ratio = db.CompanyConfiguration.First(c => c.SettingName == "PerformanceCalculationRatio").SettingValue;
            var customer = NewCustomer(db, "绩效" + tag);
            var o = Jobs.Order(db, customer, tag + "1", DateTime.Today, 1000, 0);
            // The admin is added again as a cooperator on step 21. Order 1 therefore has two users
            // on that step, the flow user from Jobs.Order and this one, both the same account.
            var second = db.User.First(u => u.LoginId == Site.AdminLoginId);
            admin = second.UserId;
            o.OrderUser.Add(new OrderUser { WorkFlowStepNo = 21, UserId = second.UserId, UserName = second.UserName, IsCooperator = true });
            Jobs.Order(db, customer, tag + "2", DateTime.Today, 500, 0);
            db.SaveChanges();
        }
        try
        {
            // Type 1 with ratio 10 computes performance by amount at 10%.
            Jobs.SetCompanySetting("PerformanceCalculationType", "1");
            Jobs.SetCompanySetting("PerformanceCalculationRatio", "10");
            string page = Page("/Finance/Performance?sKey=" + tag);
            Assert.Contains(tag + "1", page);
            Assert.Contains(tag + "2", page);

            // by amount: 10% of 1000 is the pool; step 21 takes 100% of it, split evenly over its two users
            var auto = D(Json("/Finance/GetAutoPerformance?orderNo=" + tag + "1")["order"]);
            Assert.Equal(100m, Convert.ToDecimal(auto["CtAmount"]));
            var users = ((object[])auto["Users"]).Cast<Dictionary<string, object>>().ToList();
            Assert.Equal(2, users.Count);
            Assert.All(users, u => Assert.Equal(50m, Convert.ToDecimal(u["CtAmount"])));
            Assert.All(users, u => Assert.Equal(50m, Convert.ToDecimal(u["CtRatio"])));
            // by profit with no cost record there is no pool, so the users get no amount
            Jobs.SetCompanySetting("PerformanceCalculationType", "2");
            Assert.All((object[])D(Json("/Finance/GetAutoPerformance?orderNo=" + tag + "1")["order"])["Users"], u => Assert.Null(D(u)["CtAmount"]));
            Jobs.SetCompanySetting("PerformanceCalculationType", "1");

            // Order numbers are sent comma-separated, and the trailing comma is accepted. Status 1
            // means both orders were settled.
            Assert.Equal(1, Json("/Finance/BatchProcessOrderPerformance", Form("OrderNos", tag + "1," + tag + "2,"))["status"]);
            var stored = D(Json("/Finance/GetOrderPerformance?orderNo=" + tag + "2")["order"]);
            // For order 2, 10% of 500 = 50, and all of it goes to its one user.
            Assert.Equal(50m, Convert.ToDecimal(stored["CtAmount"]));
            Assert.Equal(50m, Convert.ToDecimal(At(stored, "Users", 0, "CtAmount")));
            // settled orders are the ones the reconciled filter lists
            Assert.Contains(tag + "2", Page("/Finance/Performance?sKey=" + tag + "&sCtStatus=1"));
            Assert.DoesNotContain(tag + "2", Page("/Finance/Performance?sKey=" + tag + "&sCtStatus=0"));

            // an unknown order number: nothing is settled and the answer says so
            Assert.Equal(0, Json("/Finance/BatchProcessOrderPerformance", Form("OrderNos", tag + "1,nosuch" + tag))["status"]);

            // a split saved by hand: one user's amount changed, one removed, one added
            Json("/Finance/SaveOrderPerformance", Form("OrderNo", tag + "1", "CtType", 1, "CtAmount", 80, "Users[0].OrderUserId", users[0]["OrderUserId"], "Users[0].CtAmount", 30,
                "Users[1].OrderUserId", users[1]["OrderUserId"], "Users[1].IsDeleted", true, "Users[2].OrderUserId", 0, "Users[2].StepNo", 21, "Users[2].UserId", admin, "Users[2].CtAmount", 50));
            // User 0 keeps its row with 30, user 1 is marked IsDeleted, and the new row
            // (OrderUserId 0) adds the admin on step 21 with 50. Sorted, the stored amounts are 30
            // and 50, under an order amount of 80.
            stored = D(Json("/Finance/GetOrderPerformance?orderNo=" + tag + "1")["order"]);
            Assert.Equal(80m, Convert.ToDecimal(stored["CtAmount"]));
            Assert.Equal(new[] { 30m, 50m }, ((object[])stored["Users"]).Select(u => Convert.ToDecimal(D(u)["CtAmount"])).OrderBy(a => a));
        }
        finally
        {
            // This runs even when an assertion fails, so later tests see the original settings.
            // Removal by tag clears both orders and the customer.
            Jobs.SetCompanySetting("PerformanceCalculationType", type);
            Jobs.SetCompanySetting("PerformanceCalculationRatio", ratio);
            Jobs.Remove(tag);
        }
    }
}
