/*
 * Holds the row builders that the warehouse and quotation tests share. NewMaterial creates a
 * category, looks up the 件 unit and records each new material's id in the caller's list. Cleanup
 * later deletes those materials together with every stock note, stock row and link that refers to
 * them. The empty WarehouseCollection class names an xUnit collection, whose tests run one after
 * another instead of in parallel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Com._welnoza.ClientWeb.Database;
using Xunit;
using static TestKit;

/// <summary>The warehouse and quotation tests share the material count (the unlicensed limit of 10 materials), so they run one after another.</summary>
[CollectionDefinition("Warehouse")]
public class WarehouseCollection { }

/// <summary>Rows the warehouse and quotation tests make.</summary>
static class Kit
{
    /// <summary>The permission a warehouse action asks for.</summary>
    public static string Permission(string action)
    {
        // GetMethod fails on an overloaded action name, and Single fails unless exactly one
        // permission attribute is found, inherited ones included.
        return typeof(Com._welnoza.ClientWeb.Controllers.WarehouseController).GetMethod(action)
            .GetCustomAttributes(typeof(Com._welnoza.ClientWeb.Utilities.PermissionAttribute), true).Cast<Com._welnoza.ClientWeb.Utilities.PermissionAttribute>().Single().PermissionNo;
    }

    public static MaterialCategory NewCategory(db9pm2cEntities db)
    {
        // Unique keeps each category name distinct across runs.
        var category = new MaterialCategory { Name = Unique("类"), IsActive = true, CreateTime = DateTime.Now, Creator = "test" };
        db.MaterialCategory.Add(category);
        db.SaveChanges();
        return category;
    }

    /// <summary>A stock material (unit 件), made directly: the unlicensed limit refuses SaveMaterial.</summary>
    public static Material NewMaterial(db9pm2cEntities db, List<int> made, decimal? safetyStock = null, MaterialCategory category = null)
    {
        // First throws if no price unit is named 件; every material made here uses that unit and a
        // new category unless one is passed in.
        var material = new Material
        {
            Name = Unique("料"), CategoryId = (category ?? NewCategory(db)).Id, PriceUnitId = db.PriceUnit.First(u => u.Name == "件").Id,
            CostPrice = 2, SailPrice = 5, ForStock = true, ForOrder = true, SafetyStock = safetyStock, IsActive = true, CreateTime = DateTime.Now, Creator = "test"
        };
        db.Material.Add(material);
        db.SaveChanges();
        // Recording the id lets Cleanup find every material this test made.
        made.Add(material.Id);
        return material;
    }

    /// <summary>Removes a test's materials and what uses them (the unlicensed limit is 10 materials).</summary>
    public static void Cleanup(List<int> materialIds)
    {
        using (var db = Db())
        {
            // The payment, log and detail rows of a stock-in note are removed before the note
            // itself, since they refer to it.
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
            // Stock and link rows refer to the materials, so they are removed before the
            // materials; everything is saved in the one SaveChanges below.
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
        // The cast to decimal? lets FirstOrDefault return null when the material has no stock row,
        // and that null reads as 0.
        using (var db = Db()) return db.Stock.Where(s => s.MaterialId == materialId).Select(s => (decimal?)s.Number).FirstOrDefault() ?? 0;
    }
}
