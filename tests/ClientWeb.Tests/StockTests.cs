/*
 * Exercises the warehouse controller: goods-received and goods-issued notes, payments on received
 * notes, stock query and warning, and the supplier statement. Fixtures come from Kit, and the
 * materials it makes are recorded in made and removed by Dispose. AddStockIn posts a received note
 * as its edit page does and reads it back by a unique memo. Stock levels are read with Kit.Stock
 * after approving and unapproving, which add and remove the notes' quantities. Each action answers
 * under its own key (stockNameRepeatFlag, ErrorCode, ErrorID, Result, ErrorMessage, msg), and 0
 * means success in every case checked here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Com._welnoza.ClientWeb.Controllers;
using Com._welnoza.ClientWeb.Database;
using Xunit;
using static TestKit;

/// <summary>Goods received and issued, their payments, stock query and warning, supplier statement.</summary>
[Collection("Warehouse")]
public class StockTests : IDisposable
{
    /// <summary>
    /// Ids of materials made through Kit.NewMaterial(db, made), cleaned up by Dispose.
    /// </summary>
    readonly List<int> made = new List<int>();

    public void Dispose() { Kit.Cleanup(made); }

    /// <summary>Posts a new goods-received note as its edit page does and returns the stored note.</summary>
    static StockIn AddStockIn(Supplier supplier, decimal amount, params object[] lines)
    {
        // A unique memo is the key the note is found by below; Single fails if it matches none or
        // several notes.
        string memo = Unique("入库");
        var details = new List<object>();
        // lines alternate material and number, so they must come in pairs; a trailing material
        // with no number would index past the end. At price 2, AddStockIn(supplier, 14, a, 4, b,
        // 3) posts a × 4 = 8 and b × 3 = 6, which add up to the 14 passed as the amount.
        for (int i = 0; i < lines.Length; i += 2) details.Add(new { Id = 0, MaterialId = ((Material)lines[i]).Id, Number = lines[i + 1], Price = 2, Amount = 2 * Convert.ToDecimal(lines[i + 1]) });
        var r = Post("/Warehouse/StockInAdd", "BasicInfo", ToJson(new { SupplierId = supplier.Id, Type = 1, StockInTime = "2026-01-05 10:00", Operator = "张三", Memo = memo, RealAmount = amount, MarketAmount = amount }),
            "stockInDetails", ToJson(details));
        // Despite the key's name, 0 here means the note was stored.
        Assert.Equal(0, r["stockNameRepeatFlag"]);
        using (var db = Db()) return db.StockIn.Include("StockInDetail").Single(s => s.Memo == memo);
    }

    [Fact]
    public void Goods_received_are_added_edited_approved_into_stock_and_back_and_deleted()
    {
        Supplier supplier; Material a, b;
        using (var db = Db()) { supplier = Kit.NewSupplier(db); a = Kit.NewMaterial(db, made); b = Kit.NewMaterial(db, made); }
        string basic = ToJson(new { SupplierId = supplier.Id, Type = 1, StockInTime = "2026-01-05 10:00", Operator = "张三", Memo = "x", RealAmount = 20, MarketAmount = 20, PrePaid = 30 });
        var refused = Post("/Warehouse/StockInAdd", "BasicInfo", basic, "stockInDetails", "[]");
        Assert.Equal(1, refused["stockNameRepeatFlag"]);   // prepaid above the amount

        var note = AddStockIn(supplier, 14, a, 4, b, 3);
        Assert.StartsWith("RK20260105", note.SN);
        Assert.Contains(note.SN, Page("/Warehouse/StockIn?sSupplierId=" + supplier.Id));
        Assert.Contains(a.Name, Page("/Warehouse/StockInEdit?Id=" + note.Id));

        var lineA = note.StockInDetail.Single(d => d.MaterialId == a.Id);
        var update = Post("/Warehouse/StockInUpdate", "BasicInfo", ToJson(new { note.Id, SupplierId = supplier.Id, Type = 1, StockInTime = "2026-01-05 10:00", Operator = "李四", RealAmount = 18, MarketAmount = 18 }),
            "stockInDetails", ToJson(new object[] { new { lineA.Id, MaterialId = a.Id, Number = 6, Price = 2, Amount = 12 }, new { Id = 0, MaterialId = b.Id, Number = 3, Price = 2, Amount = 6 } }));
        Assert.Equal(0, update["stockNameRepeatFlag"]);
        var info = D(Post("/Warehouse/GetStockInDetail", "Id", note.Id)["Info"]);
        Assert.Equal("李四", info["Operator"]);
        Assert.Equal(2, ((System.Collections.ICollection)info["Details"]).Count);
        // The grouped-material answer is searched as JSON text for the material's name.
        Assert.Contains(a.Name, ToJson(Post("/Warehouse/GetGroupedMaterial", "stockInId", note.Id)));

        // Approving adds the updated quantities to stock: 6 of a and 3 of b.
        Assert.Equal(0, Post("/Warehouse/ApproveStockIn", "Id", note.Id)["stockNameRepeatFlag"]);
        Assert.Equal(6m, Kit.Stock(a.Id));
        Assert.Equal(3m, Kit.Stock(b.Id));
        // Approving a second time answers with a message and leaves stock as it is.
        Assert.Equal("该进货单已批准", Post("/Warehouse/ApproveStockIn", "Id", note.Id)["msg"]);
        Assert.Equal(1, Post("/Warehouse/DeleteStockIn", "Id", note.Id)["ErrorCode"]);   // approved notes stay
        // an approved note's edit page leads to its read-only detail
        var edit = Site.Page("/Warehouse/StockInEdit?Id=" + note.Id);
        // Site.Page does not follow the redirect, so its Location can be checked and then opened.
        Assert.Equal("/Warehouse/StockInDetail?Id=" + note.Id, edit.Location);
        string detail = Text(Page(edit.Location));
        Assert.Contains("供应商 " + supplier.Name, detail);
        Assert.Contains(a.Name + " 件 6", detail);
        // The read-only detail page has no save control.
        Assert.DoesNotContain("保存", detail);

        // Unapproving takes the same quantities out again, back to 0, and a second unapproval
        // answers with a message.
        Assert.Equal(0, Post("/Warehouse/UnApproveStockIn", "Id", note.Id)["stockNameRepeatFlag"]);
        Assert.Equal(0m, Kit.Stock(a.Id));
        Assert.Equal(0m, Kit.Stock(b.Id));
        Assert.Equal("该进货单未批准", Post("/Warehouse/UnApproveStockIn", "Id", note.Id)["msg"]);

        // Deleting is allowed once the note is no longer approved.
        Assert.Equal(0, Post("/Warehouse/DeleteStockIn", "Id", note.Id)["ErrorCode"]);
        Assert.Equal("P0802", Kit.Permission("DeleteStockIn"));   // as the list it is deleted from
        using (var db = Db()) Assert.False(db.StockIn.Any(s => s.Id == note.Id));
    }

    [Fact]
    public void Payments_on_goods_received_set_their_payment_status()
    {
        Supplier supplier; Material a;
        using (var db = Db()) { supplier = Kit.NewSupplier(db); a = Kit.NewMaterial(db, made); }
        // 50 of a at 2 makes a 100 note, and 15 makes a 30 note.
        var first = AddStockIn(supplier, 100, a, 50);
        var second = AddStockIn(supplier, 30, a, 15);
        var due = D(Post("/Warehouse/GetStockInPaymentDetail", "Id", first.Id)["Info"]);
        Assert.Equal("未支付", due["PaymentStatus"]);
        Assert.Equal(100m, Convert.ToDecimal(due["ToBePaid"]));

        // 150 is more than the 100 due, so it is refused.
        Assert.Equal("付款金额大于待付金额", Post("/Warehouse/StockInPaymentAdd", "Id", first.Id, "PaymentAmount", 150, "PaymentType", "现金")["ErrorMessage"]);
        // 40 paid leaves 60 due on the first note, which makes it partly paid.
        Assert.Equal(0, Post("/Warehouse/StockInPaymentAdd", "Id", first.Id, "PaymentAmount", 40, "PaymentType", "现金", "PaymentMemo", "首付")["ErrorCode"]);
        due = D(Post("/Warehouse/GetStockInPaymentDetail", "Id", first.Id)["Info"]);
        Assert.Equal("部分支付", due["PaymentStatus"]);
        Assert.Contains("首付", (string)due["PaymentDetail"]);

        string ids = first.Id + ", " + second.Id;
        // 60 + 30 = 90 is due across the two notes, so 91 is refused.
        Assert.Equal("付款金额大于待付金额", Post("/Warehouse/StockInBatchPaymentAdd", "Ids", ids, "PaymentAmount", 91, "PaymentType", "现金")["ErrorMessage"]);
        Assert.Equal("此入库单已作废", Post("/Warehouse/StockInBatchPaymentAdd", "Ids", ids + ",0", "PaymentAmount", 1, "PaymentType", "现金")["ErrorMessage"]);
        Assert.Equal(0, Post("/Warehouse/StockInBatchPaymentAdd", "Ids", ids, "PaymentAmount", 90, "PaymentType", "银行转账")["ErrorCode"]);
        using (var db = Db())
        {
            Assert.All(db.StockIn.Where(s => s.Id == first.Id || s.Id == second.Id).ToList(), s => Assert.Equal(3, s.PaymentStatus));   // 已支付
            // Three payments: one single payment on the first note plus one per note from the
            // batch.
            Assert.Equal(3, db.StockInPayment.Count(p => p.StockInId == first.Id || p.StockInId == second.Id));
        }
    }

    [Fact]
    public void Goods_issued_are_added_edited_approved_out_of_stock_and_back_and_deleted()
    {
        Material a;
        using (var db = Db())
        {
            a = Kit.NewMaterial(db, made);
            // Stock of 10 is put in directly, so the issue has something to take from.
            db.Stock.Add(new Stock { MaterialId = a.Id, Number = 10, InStockTime = DateTime.Now });
            db.SaveChanges();
        }
        string memo = Unique("出库");
        // An issue of 3 posted as its edit page does and found again by its unique memo; its SN
        // begins with CK.
        var add = Post("/Warehouse/StockOutAdd", "BasicInfo", ToJson(new { Type = 1, StockOutTime = "2026-01-06 09:00", Operator = "王五", Memo = memo }),
            "stockOutDetails", ToJson(new[] { new { Id = 0, MaterialId = a.Id, Number = 3 } }));
        Assert.Equal(0, add["Result"]);
        StockOut note;
        using (var db = Db()) note = db.StockOut.Include("StockOutDetail").Single(s => s.Memo == memo);
        Assert.StartsWith("CK20260106", note.SN);
        Assert.Contains(note.SN, Page("/Warehouse/StockOut?sKeywords=" + memo));
        Assert.Contains(a.Name, Page("/Warehouse/StockOutEdit?Id=" + note.Id));

        var update = Post("/Warehouse/StockOutUpdate", "BasicInfo", ToJson(new { note.Id, Type = 3, StockOutTime = "2026-01-06 09:00", Operator = "王五", Memo = memo }),
            "stockOutDetails", ToJson(new[] { new { note.StockOutDetail.Single().Id, MaterialId = a.Id, Number = 4 } }));
        Assert.Equal(0, update["ErrorID"]);
        var info = D(Post("/Warehouse/GetStockOutDetail", "Id", note.Id)["List"]);
        Assert.Equal("损耗出库", info["TypeDescription"]);

        Assert.Equal(0, Post("/Warehouse/ApproveStockOut", "Id", note.Id)["ErrorID"]);
        Assert.Equal(6m, Kit.Stock(a.Id));
        Assert.Equal(1, Post("/Warehouse/ApproveStockOut", "Id", note.Id)["ErrorID"]);
        Assert.Equal(1, Post("/Warehouse/DeleteStockOut", "Id", note.Id)["ErrorID"]);
        Assert.Equal(0, Post("/Warehouse/UnApproveStockOut", "Id", note.Id)["ErrorID"]);
        Assert.Equal(10m, Kit.Stock(a.Id));
        Assert.Equal(1, Post("/Warehouse/UnApproveStockOut", "Id", note.Id)["ErrorID"]);
        Assert.Equal(0, Post("/Warehouse/DeleteStockOut", "Id", note.Id)["ErrorID"]);
        Assert.Equal("P0803", Kit.Permission("DeleteStockOut"));
    }

    [Fact]
    public void Stock_query_lists_stock_and_the_warning_only_what_is_below_its_safety_level()
    {
        Material low, enough; MaterialCategory category;
        using (var db = Db())
        {
            category = Kit.NewCategory(db);
            // The third argument is the level the warning compares against: low has 10 with stock
            // 3, enough has 5 with stock 5.
            low = Kit.NewMaterial(db, made, 10, category);
            enough = Kit.NewMaterial(db, made, 5, category);
            db.Stock.Add(new Stock { MaterialId = low.Id, Number = 3, InStockTime = DateTime.Now });
            db.Stock.Add(new Stock { MaterialId = enough.Id, Number = 5, InStockTime = DateTime.Now });
            db.SaveChanges();
        }
        // Both materials share a fresh category, so its name used as the keyword limits both pages
        // to these two materials.
        string query = Page("/Warehouse/StockQuery?sKeywords=" + category.Name), warning = Page("/Warehouse/StockWarning?sKeywords=" + category.Name);
        Assert.Contains(low.Name, query);
        Assert.Contains(enough.Name, query);
        Assert.Contains(low.Name, warning);
        Assert.DoesNotContain(enough.Name, warning);   // stock equal to the safety level is no warning

        var rows = Rows(Controller<WarehouseController>().GetStockExcel(category.Name));
        Assert.Equal(new[] { "物料分类", "物料", "价格单位", "数量", "库存报警底限" }, rows[0]);
        // Ordering by n == enough.Name puts low (false) before enough (true), so the check does
        // not depend on the spreadsheet's row order, but it does require exactly these two data
        // rows.
        Assert.Equal(new[] { low.Name, enough.Name }, rows.Skip(1).Select(r => r[1]).OrderBy(n => n == enough.Name));
    }

    [Fact]
    public void Supplier_statement_lists_the_suppliers_goods_received_as_page_and_excel()
    {
        Supplier supplier; Material a, b;
        using (var db = Db()) { supplier = Kit.NewSupplier(db); a = Kit.NewMaterial(db, made); b = Kit.NewMaterial(db, made); }
        // Notes of 14 (a × 4, b × 3) and 10 (a × 5), with the second paid in full below: 24 in
        // total, 10 paid and 14 owed.
        var one = AddStockIn(supplier, 14, a, 4, b, 3);
        var two = AddStockIn(supplier, 10, a, 5);
        Post("/Warehouse/StockInPaymentAdd", "Id", two.Id, "PaymentAmount", 10, "PaymentType", "现金");
        string page = Page("/Warehouse/SupplierStatement?sBeginDate=2026-01-05&sEndDate=2026-01-05&sSupplierId=" + supplier.Id);
        Assert.Contains(one.SN, page);
        Assert.Contains(two.SN, page);
        Assert.Contains("总额 24.0000 已付 10.0000 欠款 14.0000", page);

        var rows = Rows(Controller<WarehouseController>().GetSupplierStatementExcel("2026-01-05", "2026-01-05", supplier.Id, null, null, null));
        Assert.Contains(rows, r => r.Length > 0 && r[0] == "供应商：" + supplier.Name);
        Assert.Contains(rows, r => r.Length > 10 && r[0] == "出入库日期" && r[10] == "总额(￥)");   // the header names the columns below it
        // Three line rows: a and b from the first note and a from the second, with the material
        // name in the third column.
        Assert.Equal(3, rows.Count(r => r.Length > 2 && (r[2] == a.Name || r[2] == b.Name)));   // one row per line, no supplier column
        var sum = rows.Last();
        Assert.Equal("小计：", sum[0]);
        // Index 10 is column K, the total column; the subtotal row holds a formula summing it
        // rather than a fixed number.
        Assert.StartsWith("ROUND(SUM(K", sum[10]);   // total column over the data rows
    }
}
