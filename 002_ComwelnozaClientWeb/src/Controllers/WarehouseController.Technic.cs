/*
 * Backs the warehouse pages that manage technics and each material's per-technic prices.
 * TechnicUpdate and DeleteTechnic edit the Technic table. GetMaterialTechnic sends a material's
 * price grid, and SaveMaterialTechnic takes that grid back as JSON and reconciles it with the
 * stored MaterialTechnic rows. Every action answers with a JsonResult whose Data is { error = 0 }
 * on success, or { error = 1, msg } with a user-facing message, and writes only through the shared
 * base.Context and its SaveChanges.
 */
namespace Com._welnoza.ClientWeb.Controllers
{
    using Com._welnoza.ClientWeb.Database;
    using Com._welnoza.ClientWeb.Models;
    using Com._welnoza.ClientWeb.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Web.Mvc;

    [Authorization]
    public partial class WarehouseController : BaseController
    {
        [HttpPost, Permission(PermissionNo="P0801", IsJson=true), MethodImpl(MethodImplOptions.NoInlining)]
        public JsonResult TechnicUpdate(Technic technic)
        {
            JsonResult result = new JsonResult();
            // The name must be unique among the other technics, and the row's own Id is excluded
            // so that saving an unchanged name passes. This check runs first, so an unknown Id
            // with a taken name reports the duplicate rather than the missing row.
            if (base.Context.Technic.FirstOrDefault<Technic>(p => (p.Name == technic.Name) && (p.Id != technic.Id)) != null)
            {
                result.Data = new { error = 1, msg = "技术类型名称重复，请重新输入！" };
                return result;
            }
            Technic dbTechnic = base.Context.Technic.FirstOrDefault<Technic>(p => p.Id == technic.Id);
            if (dbTechnic == null)
            {
                result.Data = new { error = 1, msg = "您要编辑的技术类型不存在或已被删除！" };
                return result;
            }
            try
            {
                // Only Name and Memo are copied from the posted object; every other field of the
                // stored row keeps its value.
                dbTechnic.Name = technic.Name;
                dbTechnic.Memo = technic.Memo;
                base.Context.SaveChanges();
                result.Data = new { error = 0 };
            }
            catch (Exception exception)
            {
                throw exception;
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining), Permission(PermissionNo="P0801", IsJson=true), HttpPost]
        public JsonResult DeleteTechnic(int Id)
        {
            JsonResult result = new JsonResult();
            Technic technic = base.Context.Technic.FirstOrDefault<Technic>(p => p.Id == Id);
            if (technic == null)
            {
                result.Data = new { error = 1, msg = BaseController.MSG_NoEntityFound };
                return result;
            }
            // Deletion is refused while any MaterialTechnic row still points at this technic, so
            // the user has to clear those rows first.
            if (technic.MaterialTechnic.Count > 0)
            {
                result.Data = new { error = 1, msg = "请先删除该技术类型下的所有物料！" };
                return result;
            }
            base.Context.Technic.Remove(technic);
            base.Context.SaveChanges();
            result.Data = new { error = 0 };
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public JsonResult GetMaterialTechnic(int materialId)
        {
            JsonResult result = new JsonResult();
            List<Technic> list = base.Context.Technic.ToList<Technic>();
            IQueryable<MaterialTechnic> queryable = from p in base.Context.MaterialTechnic
                where p.MaterialId == materialId
                select p;
            // Saved rows come first, and each gets its technic's name by reading the Technic
            // navigation inside the query.
            List<MaterialTechnicInfo> materialTechnic = (from p in queryable
                select new MaterialTechnicInfo { Id=p.Id, FactoryPrice=p.FactoryPrice, MaterialId=p.MaterialId, CostPrice=p.CostPrice, SailPrice=p.SailPrice, TechnicId=p.TechnicId, TechnicName=p.Technic.Name }).ToList<MaterialTechnicInfo>();
            List<int> technicIds = materialTechnic.Select<MaterialTechnicInfo, int>(p => p.TechnicId).ToList<int>();
            // Each technic the material has no row for is appended as a placeholder with Id 0 and
            // zero prices. For example, with technics 1, 2 and 3 and a saved row only for 2, the
            // list is the row for 2, then placeholders for 1 and 3. SaveMaterialTechnic treats an
            // Id of 0 as a new row.
            foreach (Technic technic in list)
            {
                if (!technicIds.Contains(technic.Id))
                {
                    materialTechnic.Add(new MaterialTechnicInfo { Id = 0, FactoryPrice = 0M, MaterialId = materialId, CostPrice = 0M, SailPrice = 0M, TechnicId = technic.Id, TechnicName = technic.Name });
                }
            }
            result.Data = new { error = 0, data = materialTechnic };
            return result;
        }

        [HttpPost, Permission(PermissionNo="P0801", IsJson=true), MethodImpl(MethodImplOptions.NoInlining)]
        public JsonResult SaveMaterialTechnic(int materialId, string Technics)
        {
            JsonResult result = new JsonResult();
            List<MaterialTechnic> list = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize(Technics, typeof(List<MaterialTechnic>)) as List<MaterialTechnic>;
            List<MaterialTechnic> dbList = base.Context.MaterialTechnic.Where<MaterialTechnic>(p => p.MaterialId == materialId).ToList<MaterialTechnic>();
            for (int i = dbList.Count - 1; i >= 0; i--)
            {
                // A saved row is kept only if the posted list has an item with the same Id and the
                // same MaterialId; otherwise it is removed. A kept row gets the three prices, and
                // its TechnicId stays unchanged.
                MaterialTechnic technic = list.FirstOrDefault<MaterialTechnic>(p => (p.Id == dbList[i].Id) && (p.MaterialId == dbList[i].MaterialId));
                if (technic == null)
                {
                    base.Context.MaterialTechnic.Remove(dbList[i]);
                    continue;
                }
                dbList[i].SailPrice = technic.SailPrice;
                dbList[i].FactoryPrice = technic.FactoryPrice;
                dbList[i].CostPrice = technic.CostPrice;
            }
            foreach (MaterialTechnic technic in list)
            {
                // Items with Id 0 become new rows and take MaterialId and TechnicId from the
                // posted item. A posted item with a nonzero Id that matches no saved row is
                // neither added nor updated.
                if (technic.Id == 0)
                {
                    base.Context.MaterialTechnic.Add(new MaterialTechnic { MaterialId = technic.MaterialId, TechnicId = technic.TechnicId, SailPrice = technic.SailPrice, FactoryPrice = technic.FactoryPrice, CostPrice = technic.CostPrice });
                }
            }
            // This one SaveChanges call writes the removals, the updates and the inserts together.
            base.Context.SaveChanges();
            result.Data = new { error = 0 };
            return result;
        }
    }
}
