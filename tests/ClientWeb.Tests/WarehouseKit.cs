using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using Com._welnoza.ClientWeb.Database;
using NPOI.HSSF.UserModel;
using Xunit;

/// <summary>The warehouse and quotation tests share the material count (the unlicensed limit of 10 materials), so they run one after another.</summary>
[CollectionDefinition("Warehouse")]
public class WarehouseCollection { }

/// <summary>Rows and requests the warehouse and quotation tests make.</summary>
static class Kit
{
    public static string Unique(string name) { return name + Guid.NewGuid().ToString("N").Substring(0, 8); }

    public static db9pm2cEntities Db() { return new db9pm2cEntities(); }

    public static string Form(params object[] pairs)
    {
        var parts = new List<string>();
        for (int i = 0; i < pairs.Length; i += 2) parts.Add(pairs[i] + "=" + Uri.EscapeDataString(Convert.ToString(pairs[i + 1], System.Globalization.CultureInfo.InvariantCulture)));
        return string.Join("&", parts);
    }

    /// <summary>A page through the whole site; fails on anything but 200.</summary>
    public static string Page(string path)
    {
        var r = Site.Page(path);
        Assert.True(r.Status == 200, path + " => " + r.Status + " " + Error(r.Body));
        return r.Body;
    }

    /// <summary>A JSON action posted through the whole site, as the page's script sends it.</summary>
    public static Dictionary<string, object> Post(string path, params object[] form)
    {
        var r = Site.Page(path, Form(form));
        Assert.True(r.Status == 200, path + " => " + r.Status + " " + Error(r.Body));
        return new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(r.Body);
    }

    /// <summary>A JSON action that answers GET.</summary>
    public static Dictionary<string, object> GetJson(string path)
    {
        return new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(Page(path));
    }

    /// <summary>The exception message and stack of an error page.</summary>
    static string Error(string body)
    {
        body = body ?? "";
        int start = Math.Max(0, body.IndexOf("class=\"exceptionMessage\""));
        string text = System.Net.WebUtility.HtmlDecode(System.Text.RegularExpressions.Regex.Replace(body.Substring(start), "<[^>]+>", ""));
        return text.Length > 2500 ? text.Substring(0, 2500) : text;
    }

    public static string Json(object o) { return new JavaScriptSerializer().Serialize(o); }

    /// <summary>The rows of an Excel answer's first sheet, as text.</summary>
    public static List<string[]> Sheet(ActionResult result)
    {
        var file = (FileStreamResult)result;
        var sheet = new HSSFWorkbook(file.FileStream).GetSheetAt(0);
        var rows = new List<string[]>();
        for (int i = 0; i <= sheet.LastRowNum; i++)
        {
            var row = sheet.GetRow(i);
            rows.Add(row == null ? new string[0] : row.Cells.Select(c => c.ToString()).ToArray());
        }
        return rows;
    }

    public static MaterialCategory NewCategory(db9pm2cEntities db)
    {
        var category = new MaterialCategory { Name = Unique("类"), IsActive = true, CreateTime = DateTime.Now, Creator = "test" };
        db.MaterialCategory.Add(category);
        db.SaveChanges();
        return category;
    }

    /// <summary>A stock material (unit 件), made directly: the unlicensed limit refuses SaveMaterial.</summary>
    public static Material NewMaterial(db9pm2cEntities db, List<int> made, decimal? safetyStock = null, MaterialCategory category = null)
    {
        var material = new Material
        {
            Name = Unique("料"), CategoryId = (category ?? NewCategory(db)).Id, PriceUnitId = db.PriceUnit.First(u => u.Name == "件").Id,
            CostPrice = 2, SailPrice = 5, ForStock = true, ForOrder = true, SafetyStock = safetyStock, IsActive = true, CreateTime = DateTime.Now, Creator = "test"
        };
        db.Material.Add(material);
        db.SaveChanges();
        made.Add(material.Id);
        return material;
    }

    /// <summary>Removes a test's materials and what uses them (the unlicensed limit is 10 materials).</summary>
    public static void Cleanup(List<int> materialIds)
    {
        using (var db = Db())
        {
            foreach (var note in db.StockIn.Where(s => s.StockInDetail.Any(d => materialIds.Contains(d.MaterialId))).ToList())
            {
                db.StockInPayment.RemoveRange(note.StockInPayment);
                db.StockInLog.RemoveRange(note.StockInLog);
                db.StockInDetail.RemoveRange(note.StockInDetail);
                db.StockIn.Remove(note);
            }
            foreach (var note in db.StockOut.Where(s => s.StockOutDetail.Any(d => materialIds.Contains(d.MaterialId))).ToList())
            {
                db.StockOutLog.RemoveRange(note.StockOutLog);
                db.StockOutDetail.RemoveRange(note.StockOutDetail);
                db.StockOut.Remove(note);
            }
            db.Stock.RemoveRange(db.Stock.Where(s => materialIds.Contains(s.MaterialId)));
            db.MaterialTechnic.RemoveRange(db.MaterialTechnic.Where(s => materialIds.Contains(s.MaterialId)));
            db.CustomerMaterial.RemoveRange(db.CustomerMaterial.Where(s => materialIds.Contains(s.MaterialId)));
            db.FactoryMaterial.RemoveRange(db.FactoryMaterial.Where(s => materialIds.Contains(s.MaterialId)));
            db.Material.RemoveRange(db.Material.Where(m => materialIds.Contains(m.Id)));
            db.SaveChanges();
        }
    }

    public static Supplier NewSupplier(db9pm2cEntities db)
    {
        var supplier = new Supplier { Name = Unique("供"), IsActive = true, CreateTime = DateTime.Now, Creator = "test" };
        db.Supplier.Add(supplier);
        db.SaveChanges();
        return supplier;
    }

    public static decimal Stock(int materialId)
    {
        using (var db = Db()) return db.Stock.Where(s => s.MaterialId == materialId).Select(s => (decimal?)s.Number).FirstOrDefault() ?? 0;
    }
}
