using System;
using System.Linq;
using Com._welnoza.ClientWeb.Database;
using Xunit;
using static TestKit;

/// <summary>
/// The management pages of Controllers/SecurityManage, SupplierManage, WareHouseManage and WorkShopManage
/// (controllers in sub-namespaces, found by the route's namespace fallback), run through the whole site.
/// </summary>
public class ManagePagesTests
{
    static readonly string Tag = Unique();

    /// <summary>
    /// An id sent in the form: the hosted copy's request has the action name as its path info, so routing
    /// sets the route's {id} to it and a query-string id is not read (the started site reads ?id= as usual).
    /// </summary>
    static string IdForm(int id)
    {
        return "id=" + id;
    }

    /// <summary>Two materials of a new category; the first holds two stock rows (3 + 4.5).</summary>
    static Material[] Materials()
    {
        string tag = Unique();
        using (var db = Db())
        {
            var category = new MaterialCategory { Name = "类别" + tag, IsActive = true, CreateTime = DateTime.Now };
            int unit = db.PriceUnit.First(u => u.Name == "件").Id;
            var made = new[] { "甲", "乙" }.Select(n => new Material { Name = "材料" + n + tag, Code = "C" + n + tag, MaterialCategory = category, PriceUnitId = unit, ForStock = true, IsActive = true, CreateTime = DateTime.Now }).ToArray();
            db.Material.AddRange(made);
            db.Stock.Add(new Stock { Material = made[0], Number = 3, InStockTime = DateTime.Now });
            db.Stock.Add(new Stock { Material = made[0], Number = 4.5m, InStockTime = DateTime.Now });
            db.SaveChanges();
            return made;
        }
    }

    [Fact]
    public void RoleAndPermissionPagesShowTheGroupAndItsOperations()
    {
        Assert.Contains("/Role/RoleModification", Page("/Role/Index"));
        Assert.Contains("/Role/RoleModification", Page("/Role/Index2"));
        Assert.Contains("角色组：P08", Page("/Role/RoleModification?group=P08"));
        Assert.Contains("/Permission/GetPermissionByGroupNo", Page("/Permission/Index"));
        Assert.Contains("/Permission/GetPermissionByGroupNo", Page("/Permission/Index2"));

        // 3 = the first two operations; the page lists the eight operations the action sets
        string body = Page("/Permission/GetPermissionByGroupNo?groupno=P01&group=3");
        Assert.Contains("权限组：P01", body);
        Assert.Equal(8, body.Split(new[] { "type=\"checkbox\"" }, StringSplitOptions.None).Length - 1);
        Assert.Equal(2, body.Split(new[] { "checked=\"checked\"" }, StringSplitOptions.None).Length - 1);
        Assert.Contains("name=\"有Bl上1GaI4\" disabled checked=\"checked\"", body);
        Assert.Contains("name=\"查看c5rXEBq\" disabled checked=\"checked\"", body);
    }

    [Fact]
    public void QuotationPageShowsTheQuotationItsLinesAndEditOnlyWithTheRight()
    {
        int[] ids;
        using (var db = Db())
        {
            int creator = db.User.First(u => u.LoginId == Site.AdminLoginId).UserId;
            var made = new[] { "甲", "乙" }.Select(n => new Quotation { QuotationName = "报价" + n + Tag, CustomerName = "客户" + n + Tag, QuotationDate = DateTime.Now, CreatedTime = DateTime.Now, CreatorId = creator, Amount = 120 }).ToArray();
            foreach (var q in made)
            {
                q.QuotationDetail.Add(new QuotationDetail { QuotationName = "行" + q.QuotationName, MaterialName = "板材", Number = 2, Price = 60, Amount = 120 });
            }
            db.Quotation.AddRange(made);
            db.SaveChanges();
            ids = made.Select(q => q.Id).ToArray();
        }
        Assert.Contains("/Quotation/Quotation", Page("/Quotation/Index"));
        Assert.Contains("/Quotation/Quotation", Page("/Quotation/Index2"));
        Assert.Contains("量尺", Page("/Quotation/Format"));

        // the route's own "action" value comes before the query string, so the page's flags are posted
        // (as is the id: the hosted copy gives the route an "id" of its own, see IdForm)
        string first = Page("/Quotation/Quotation", "id=" + ids[0] + "&action=8");
        Assert.Contains("报价甲" + Tag, first);
        Assert.Contains("客户甲" + Tag, first);
        Assert.Contains("行报价甲" + Tag, first);
        Assert.Contains("/Order/QuotationEdit?Id=" + ids[0], first);

        string second = Page("/Quotation/Quotation", IdForm(ids[1]));
        Assert.Contains("行报价乙" + Tag, second);
        Assert.DoesNotContain("/Order/QuotationEdit", second);

        Assert.Contains("新报价单", Page("/Quotation/Quotation"));
        Assert.Contains("没有该报价单", Page("/Quotation/Quotation", IdForm(int.MaxValue)));
    }

    [Fact]
    public void StockPagesShowTheProductsStockAndInStockByTheRight()
    {
        Material[] made = Materials();
        Assert.Contains("value=\"库存管理\"", Page("/Stock/Index"));
        Assert.Contains("/Stock/InStock", Page("/Stock/Index2"));
        Assert.Contains("/Warehouse/Material", Page("/Stock/Matching"));

        string first = Page("/Stock/ProductDetail", IdForm(made[0].Id));
        Assert.Contains(made[0].Name, first);
        Assert.Contains("<td>件</td>", first);
        Assert.Contains("<td>7.5000</td>", first);
        string second = Page("/Stock/ProductDetail", IdForm(made[1].Id));
        Assert.Contains(made[1].Code, second);
        Assert.Contains("<td>0</td>", second);
        Assert.Contains("新产品", Page("/Stock/ProductDetail"));

        string inStock = Page("/Stock/InStock", "action=库存管理&MaterialId=" + made[0].Id);
        Assert.Contains("材料：" + made[0].Name, inStock);
        Assert.Contains("/Warehouse/StockInEdit", inStock);
        string refused = Page("/Stock/InStock", "action=0");
        Assert.Contains("未选择材料", refused);
        Assert.Contains("没有库存管理权限", refused);
    }

    [Fact]
    public void MaterialDetailShowsTheMaterialInItsSaveForm()
    {
        Material[] made = Materials();
        Assert.Contains("/Material/MaterialDetail", Page("/Material/Index"));
        Assert.Contains("/Material/MaterialDetail", Page("/Material/Index2"));

        foreach (Material m in made)
        {
            string body = Page("/Material/MaterialDetail?pir=" + m.Id);
            Assert.Contains("action=\"/Warehouse/SaveMaterial\"", body);
            Assert.Contains("name=\"Id\" value=\"" + m.Id + "\"", body);
            Assert.Contains("name=\"Name\" value=\"" + m.Name + "\"", body);
            Assert.Contains("name=\"CategoryId\" value=\"" + m.CategoryId + "\"", body);
        }
        // no material id: a new material (Id 0), which SaveMaterial adds
        Assert.Contains("name=\"Id\" value=\"0\"", Page("/Material/MaterialDetail"));
        Assert.Contains("没有该材料", Page("/Material/MaterialDetail?pir=" + int.MaxValue));
    }
}
