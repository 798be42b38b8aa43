/*
 * Exercises the warehouse controller's master-data actions end to end. Each test seeds rows
 * through a database context, drives the actions by posting form fields or calling controller
 * methods directly, and then checks JSON answers, rendered pages, exported rows and the stored
 * data. The ids of materials a test creates go into a shared list, which Dispose passes to
 * Kit.Cleanup. Two tests also clean up partway through, so that a category emptied of its
 * materials can then be deleted. The Import helper unwraps the upload action's nested JSON result
 * so that tests can read its fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Com._welnoza.ClientWeb.Controllers;
using Com._welnoza.ClientWeb.Database;
using Xunit;
using static TestKit;

/// <summary>Warehouse master data: materials and their import, categories, technics, suppliers, customer and factory prices.</summary>
[Collection("Warehouse")]
public class WarehouseTests : IDisposable
{
    /// <summary>
    /// Ids of materials created by the running test. xUnit builds a new instance for each test, so
    /// the list only ever holds that test's ids.
    /// </summary>
    readonly List<int> made = new List<int>();

    /// <summary>
    /// Runs after every test, including one that returns early or fails an assertion, so that each
    /// recorded material is handed to cleanup.
    /// </summary>
    public void Dispose() { Kit.Cleanup(made); }

    [Fact]
    public void Materials_are_saved_listed_exported_and_deleted_within_the_unlicensed_limit()
    {
        // Declared outside the using block so the seeded values stay readable after the context is
        // disposed.
        MaterialCategory category; Material other; int unit, count;
        using (var db = Db())
        {
            category = Kit.NewCategory(db);
            other = Kit.NewMaterial(db, made, null, category);
            unit = db.PriceUnit.First(u => u.Name == "件").Id;
            count = db.Material.Count();
            if (count == 9) { Kit.NewMaterial(db, made); count++; }   // the add would reach the limit before the edits
        }
        string name = Unique("物料");
        var saved = Post("/Warehouse/SaveMaterial", "Id", 0, "Name", name, "CategoryId", category.Id, "PriceUnitId", unit, "CostPrice", 2, "SailPrice", 5, "FactoryPrice", 3,
            "ForStock", true, "ForOrder", true, "SafetyStock", 4, "IsActive", true, "Memo", "备注");
        // Example: if 9 materials exist after seeding, the extra seed raises count to 10 and the
        // save must be refused. If 8 exist, the save adds the ninth and the rest of the test runs.
        if (count >= 10)
        {
            Assert.Equal(BaseController.MSG_Software_UnAuthorized, saved["msg"]);   // an unlicensed install keeps 10 materials at most
            return;
        }
        // Result 0 marks success. The answer echoes the unit's name and carries the new Id, which
        // is recorded for cleanup before any later assertion can fail.
        Assert.Equal(0, saved["result"]);
        Assert.Equal("件", saved["priceunit"]);
        int id = (int)saved["Id"];
        made.Add(id);
        // Renaming the new material to the other seeded material's name is refused.
        Assert.Equal("名称重复", Post("/Warehouse/SaveMaterial", "Id", id, "Name", other.Name, "CategoryId", category.Id, "PriceUnitId", unit)["msg"]);
        // With ForStock false a material may reference a stock material, but it may not reference
        // itself.
        Assert.Equal("不能将引用关系设置为自身", Post("/Warehouse/SaveMaterial", "Id", id, "Name", name, "CategoryId", category.Id, "PriceUnitId", unit, "ForStock", false, "StockMaterialId", id)["msg"]);
        // This edit sets SafetyStock to 8, which the read-back below checks.
        Assert.Equal(0, Post("/Warehouse/SaveMaterial", "Id", id, "Name", name, "CategoryId", category.Id, "PriceUnitId", unit, "SailPrice", 6, "ForStock", true, "SafetyStock", 8, "IsActive", true)["result"]);

        // The answer nests the entity under "Material". The value is converted to decimal because
        // the deserialised number type is not fixed.
        var material = D(Json("/Warehouse/GetMaterial?Id=" + id)["Material"]);
        Assert.Equal(8m, Convert.ToDecimal(material["SafetyStock"]));
        Assert.Contains(name, Page("/Warehouse/Material?sCategoryId=" + category.Id + "&sStatus=1"));
        // The export's first row is a header. The rest are the category's materials, with the name
        // in the first column, in the order seeded then new.
        var rows = Rows(Controller<WarehouseController>().GetMaterialExcel(1, category.Id, null));
        Assert.Equal(new[] { other.Name, name }, rows.Skip(1).Select(r => r[0]));
        Assert.Equal(0, Post("/Warehouse/DeleteMaterial", "Id", id)["result"]);
        // Once the material is deleted, GetMaterial answers with ErrorCode 1.
        Assert.Equal(1, Json("/Warehouse/GetMaterial?Id=" + id)["ErrorCode"]);
    }

    [Fact]
    public void Material_in_use_or_gone_is_not_deleted_but_listed_and_exported()
    {
        // A unique SN lets the refusal message be matched to this note.
        Material material; string sn = Unique("RK");
        using (var db = Db())
        {
            material = Kit.NewMaterial(db, made);
            // A stock-in note whose detail references the material, so that the material is in
            // use.
            var note = new StockIn { SN = sn, SupplierId = Kit.NewSupplier(db).Id, Type = 1, Status = 1, StockInTime = DateTime.Now, CreateTime = DateTime.Now };
            note.StockInDetail.Add(new StockInDetail { MaterialId = material.Id, Number = 1 });
            db.StockIn.Add(note);
            db.SaveChanges();
        }
        // The refusal names the referencing note's SN.
        Assert.Contains(sn, (string)Post("/Warehouse/DeleteMaterial", "Id", material.Id)["msg"]);
        // Id 0 matches no entity.
        Assert.Equal("此实体不存在或已被删除。", Post("/Warehouse/DeleteMaterial", "Id", 0)["msg"]);
        Assert.Contains(material.Name, Page("/Warehouse/Material?sKeywords=" + material.Name));
        var rows = Rows(Controller<WarehouseController>().GetMaterialExcel(null, null, material.Name));
        Assert.Equal(material.Name, rows[1][0]);
        // The row's eleventh column holds the status text of an active material.
        Assert.Equal("启用", rows[1][10]);
    }

    /// <summary>
    /// Row arrays built below follow this order, so index 5 is the unit name and index 7 the
    /// category number.
    /// </summary>
    static readonly object[] Header = { "物料代码", "物料名称", "物料描述", "物料规格", "产品型号", "物料单位", "物料属性", "物料分类号", "物料分类", "备注" };

    static Dictionary<string, object> Import(byte[] book, string fileName = "物料.xls")
    {
        // Calls the upload action directly with an in-memory workbook. The default name's .xls
        // extension passes the file-type check.
        var result = Controller<WarehouseController>().MaterialFileUpload(new Upload(fileName, book));
        // The action wraps its JsonResult in another one, so the answer is the inner result's Data.
        return Data((System.Web.Mvc.JsonResult)((System.Web.Mvc.JsonResult)result).Data);
    }

    [Fact]
    public void Material_import_checks_the_file_then_adds_its_rows()
    {
        // Unique codes and category numbers keep rows from earlier runs from colliding.
        string number = Unique("N"), other = Unique("N"), a = Unique("码"), b = Unique("码");
        // the category form gives a category the number an imported row names
        Assert.Contains("分类号 <input name=\"CategoryNumber\" size=\"6\" /> 名称 <input name=\"Name\" />", Page("/Warehouse/Category"));
        Assert.Equal(0, Post("/Warehouse/CategoryAdd", "CategoryNumber", number, "Name", Unique("类"))["ErrorCode"]);
        Assert.Equal(0, Post("/Warehouse/CategoryAdd", "CategoryNumber", other, "Name", Unique("类"))["ErrorCode"]);
        Assert.Contains("<td>" + number + "</td>", Page("/Warehouse/Category"));
        Assert.Contains("物料代码", Page("/Warehouse/MaterialImport"));
        // The extension is checked before the content: a .txt name is refused even with a valid
        // header.
        Assert.Equal("请上传格式为xls与xlsx的文件", Import(Book("物料", Header), "物料.txt")["msg"]);
        Assert.StartsWith("表头：", (string)Import(Book("物料", new object[] { "名称" }))["msg"]);
        // An unknown unit is answered with a message that names it.
        Assert.StartsWith("计量单位不存在：吨", (string)Import(Book("物料", Header, new object[] { a, "甲", null, null, null, "吨", "原材料", number }))["msg"]);
        // No 0000 category exists yet at this point, so an unknown category number is refused
        // rather than filed elsewhere.
        Assert.StartsWith("分类号不存在：", (string)Import(Book("物料", Header, new object[] { a, "甲", null, null, null, "件", "原材料", "X" + number }))["msg"]);

        // Two valid rows. The second omits the trailing category and memo cells.
        var done = Import(Book("物料", Header, new object[] { a, "甲" + a, "不锈钢板", "1mm", "X1", "件", "原材料", number, null, "一" }, new object[] { b, "乙" + b, "铝板", "2mm", "X2", "米", "原材料", other }));
        Assert.Equal(0, done["stat"]);
        Assert.Equal(2, done["succNum"]);
        using (var db = Db())
        {
            // Ordering by m.Code == b happens in memory after ToList. Since false sorts first, row
            // a comes before row b.
            var added = db.Material.Where(m => m.Code == a || m.Code == b).ToList().OrderBy(m => m.Code == b).ToList();
            made.AddRange(added.Select(m => m.Id));
            Assert.Equal(new[] { "甲" + a, "乙" + b }, added.Select(m => m.Name));
            Assert.Equal(new[] { number, other }, added.Select(m => m.MaterialCategory.CategoryNumber));
            Assert.Equal(new[] { "件", "米" }, added.Select(m => m.PriceUnit.Name));
            // Description, specification and model number come from the third to fifth cells. The
            // creator is set by the importer.
            Assert.Equal("不锈钢板 1mm X1 管理员", string.Join(" ", added[0].Description, added[0].Specification, added[0].ModelNumber, added[0].Creator));
        }
        // Importing a code that is already stored is refused, and the message names the code.
        Assert.StartsWith("物料代码重复：" + a, (string)Import(Book("物料", Header, new object[] { a, "甲", null, null, null, "件", "原材料", number }))["msg"]);
        // the category sheet's check passes over a row whose unit is not there
        var listed = new List<Material>();
        // The first row names a unit that does not exist and the second names none; neither row
        // ends up in the list.
        Controller<WarehouseController>().CheckMaterialCategoryData(new List<List<object>> { new List<object> { "丙" + a, null, 1, 2, 3, "吨", "是", "否", null, null }, new List<object> { "丁" + a, null, 1, 2, 3, null, "是", "否", null, null } }, listed);
        Assert.Empty(listed);

        // an empty unit cell is refused; a row with an empty or unknown category number goes under the 0000 category
        string c = Unique("码"), d = Unique("码");
        Assert.StartsWith("计量单位不存在：", (string)Import(Book("物料", Header, new object[] { c, "丙" + c, null, null, null, null, "原材料", number }))["msg"]);
        // The 0000 category created here gives rows with empty or unknown numbers somewhere to go.
        Assert.Equal(0, Post("/Warehouse/CategoryAdd", "CategoryNumber", "0000", "Name", Unique("其他"))["ErrorCode"]);
        var filed = Import(Book("物料", Header, new object[] { c, "丙" + c, null, null, null, "件", "原材料", null }, new object[] { d, "丁" + d, null, null, null, "件", "原材料", "X" + number }));
        int otherId;
        using (var db = Db())
        {
            var added = db.Material.Where(m => m.Code == c || m.Code == d).ToList();
            made.AddRange(added.Select(m => m.Id));
            // Single also checks that exactly one category has number 0000.
            otherId = db.MaterialCategory.Single(x => x.CategoryNumber == "0000").Id;
            Assert.Equal(2, filed["succNum"]);
            Assert.Equal(new[] { otherId, otherId }, added.Select(m => m.CategoryId));
        }
        // Removes the imported materials first, because a category that still holds materials
        // cannot be deleted.
        Kit.Cleanup(made);
        Assert.Equal(0, Post("/Warehouse/DeleteCategory", "Id", otherId)["ErrorCode"]);
    }

    [Fact]
    public void Categories_are_added_renamed_and_deleted_once_empty()
    {
        string name = Unique("类别");
        Assert.Equal(0, Post("/Warehouse/CategoryAdd", "Name", name)["ErrorCode"]);
        // A second add with the same name is answered with ErrorMsg, not a new row.
        Assert.Equal(WarehouseController.MSG_DuplicatedName, Post("/Warehouse/CategoryAdd", "Name", name)["ErrorMsg"]);
        Material material;
        // Putting a material into the new category keeps that category from being deleted until
        // cleanup.
        using (var db = Db()) material = Kit.NewMaterial(db, made, null, db.MaterialCategory.Single(c => c.Name == name));
        Assert.Contains(name, Page("/Warehouse/Category"));
        // The update both renames the category and sets its number. The page then shows the number
        // in its own cell.
        Assert.Equal(0, Post("/Warehouse/CategoryUpdate", "Id", material.CategoryId, "Name", name + "改", "CategoryNumber", "N" + name)["ErrorCode"]);
        Assert.Contains("<td>N" + name + "</td>", Page("/Warehouse/Category"));
        // Id 0 matches no category, so the update answers ErrorCode 1.
        Assert.Equal(1, Post("/Warehouse/CategoryUpdate", "Id", 0, "Name", Unique("类别"))["ErrorCode"]);
        // The refusal quotes the category's renamed name.
        Assert.Equal("【" + name + "改】类别下存在物料，不可删除！", Post("/Warehouse/DeleteCategory", "Id", material.CategoryId)["ErrorMsg"]);
        Kit.Cleanup(made);
        // With its material cleaned up, the category can now be deleted.
        Assert.Equal(0, Post("/Warehouse/DeleteCategory", "Id", material.CategoryId)["ErrorCode"]);
    }

    [Fact]
    public void Technics_are_kept_and_priced_per_material()
    {
        string name = Unique("工艺");
        // Each technic action answers in its own shape: Code and Data for add, error for update
        // and delete, msg for a refused delete.
        Assert.Equal(0, Post("/Warehouse/TechnicAdd", "Name", name, "Memo", "覆膜")["Code"]);
        Assert.Equal("技术要求已存在", Post("/Warehouse/TechnicAdd", "Name", name)["Data"]);
        Assert.Contains(name, Page("/Warehouse/Technic"));
        Material material; int technic;
        using (var db = Db()) { material = Kit.NewMaterial(db, made); technic = db.Technic.Single(t => t.Name == name).Id; }
        Assert.Equal(0, Post("/Warehouse/TechnicUpdate", "Id", technic, "Name", name, "Memo", "双面")["error"]);

        var offered = (object[])Post("/Warehouse/GetMaterialTechnic", "materialId", material.Id)["data"];
        // A technic not yet priced for this material is still offered, with row Id 0.
        Assert.Contains(offered.Cast<Dictionary<string, object>>(), t => (int)t["TechnicId"] == technic && (int)t["Id"] == 0);
        // Technics are posted as a JSON array. Id 0 asks for a new row carrying the three prices.
        Post("/Warehouse/SaveMaterialTechnic", "materialId", material.Id, "Technics", ToJson(new[] { new { Id = 0, MaterialId = material.Id, TechnicId = technic, SailPrice = 3, FactoryPrice = 2, CostPrice = 1 } }));
        using (var db = Db()) Assert.Equal(3m, db.MaterialTechnic.Single(t => t.MaterialId == material.Id).SailPrice);
        // A technic that is still priced for some material cannot be deleted.
        Assert.Equal("请先删除该技术类型下的所有物料！", Post("/Warehouse/DeleteTechnic", "Id", technic)["msg"]);
        // Posting an empty array removes this material's technic rows, which lets the delete below
        // succeed.
        Post("/Warehouse/SaveMaterialTechnic", "materialId", material.Id, "Technics", "[]");
        Assert.Equal(0, Post("/Warehouse/DeleteTechnic", "Id", technic)["error"]);
    }

    [Fact]
    public void Suppliers_are_saved_listed_exported_and_deleted()
    {
        string name = Unique("供应商");
        var saved = Post("/Warehouse/SaveSupplier", "Id", 0, "Name", name, "Contact", "赵六", "Mobile", "13900000001", "Bank", "工行", "BankAccount", "6222");
        Assert.Equal(0, saved["result"]);
        // On success the new supplier's id comes back under "message".
        int id = (int)saved["message"];
        // A second supplier with the same name and Id 0 is refused.
        Assert.Equal(WarehouseController.MSG_NameAlreadyExist, Post("/Warehouse/SaveSupplier", "Id", 0, "Name", name)["message"]);
        Assert.Equal(0, Post("/Warehouse/SaveSupplier", "Id", id, "Name", name, "Contact", "钱七", "Bank", "工行", "BankAccount", "6222")["result"]);
        Assert.Equal("钱七", D(Json("/Warehouse/GetSupplier?Id=" + id)["entity"])["Contact"]);
        Assert.Contains("钱七", Page("/Warehouse/Supplier?sKeywords=" + name));
        var rows = Rows(Controller<WarehouseController>().GetSupplierExcel(name));
        Assert.Equal(new[] { name, "钱七", "", "", "", "6222", "", "工行" }, rows.Last().Take(8));   // the edit posts no mobile; 银行账户, 账户名称, 开户行
        Assert.Equal(0, Post("/Warehouse/DeleteSupplier", "Id", id)["result"]);
        // The supplier is already gone, so a second delete answers result 1.
        Assert.Equal(1, Post("/Warehouse/DeleteSupplier", "Id", id)["result"]);
    }

    [Fact]
    public void Customer_prices_are_set_listed_copied_and_exported()
    {
        Material material; Customer from, to;
        using (var db = Db())
        {
            material = Kit.NewMaterial(db, made);
            from = NewCustomer(db, Unique("客户"));
            to = NewCustomer(db, Unique("客户"));
        }
        // The action answers with the stored sail price.
        Assert.Equal(7.5m, Convert.ToDecimal(Post("/Warehouse/UpdateCustomerPrice", "customerNo", from.CustomerNo, "materialId", material.Id, "sailPrice", 7.5)["sailPrice"]));
        Assert.Contains("7.5", Page("/Warehouse/CustomerPrice?sMaterialId=" + material.Id + "&sCustomerNo=" + from.CustomerNo));
        // Copies every price of the source customer to the destination customer. The stored row is
        // checked next.
        Assert.Equal(0, Post("/Warehouse/CopyCustomerPrice", "sourceCustomerNo", from.CustomerNo, "destinationCustomerNo", to.CustomerNo)["state"]);
        using (var db = Db()) Assert.Equal(7.5m, db.CustomerMaterial.Single(c => c.CustomerNo == to.CustomerNo && c.MaterialId == material.Id).SailPrice);
        var rows = Rows(Controller<WarehouseController>().GetCustomerPriceExcel(material.Id, null));
        // The export writes prices with two decimals: 7.5 appears as "7.50".
        Assert.Contains(rows, r => r[0] == to.CustomerFullName && r[1] == material.Name && r[3] == "7.50");
    }

    [Fact]
    public void Factory_prices_are_set_listed_copied_and_exported()
    {
        Material material; Factory from, to;
        using (var db = Db())
        {
            material = Kit.NewMaterial(db, made);
            from = new Factory { FactoryName = Unique("工厂"), IsActive = true };
            to = new Factory { FactoryName = Unique("工厂"), IsActive = true };
            db.Factory.Add(from); db.Factory.Add(to);
            // FactoryNo is read from the saved entities for the posts that follow.
            db.SaveChanges();
        }
        // As with customers, the action echoes the price it stored.
        Assert.Equal(4.25m, Convert.ToDecimal(Post("/Warehouse/UpdateFactoryPrice", "factoryNo", from.FactoryNo, "materialId", material.Id, "sailPrice", 4.25)["sailPrice"]));
        Assert.Contains("4.25", Page("/Warehouse/FactoryPrice?sMaterialId=" + material.Id + "&sFactoryNo=" + from.FactoryNo));
        Assert.Equal(0, Post("/Warehouse/CopyFactoryPrice", "sourceFactoryNo", from.FactoryNo, "destinationFactoryNo", to.FactoryNo)["stat"]);
        var rows = Rows(Controller<WarehouseController>().GetFactoryPriceExcel(material.Id, null));
        // The copied price shows up in the export under the destination factory's name. 4.25
        // already has two decimals, so it stays "4.25".
        Assert.Contains(rows, r => r[0] == to.FactoryName && r[1] == material.Name && r[3] == "4.25");
        // changing and copying prices asks for the price page's permission
        Assert.Equal("P0314", Kit.Permission("UpdateFactoryPrice"));
        // The copy action needs the same permission code as the update.
        Assert.Equal("P0314", Kit.Permission("CopyFactoryPrice"));
    }
}
