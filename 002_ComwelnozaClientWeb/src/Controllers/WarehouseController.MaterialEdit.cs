/*
 * Handles creating, editing and deleting materials and listing or fetching suppliers for the
 * warehouse area, each action gated by a permission attribute. SaveMaterial and DeleteMaterial
 * reply with JSON whose result is 0 on success, or 1 with a msg on refusal. Both work through the
 * shared Context and save once at the end of a successful path. Every refusal returns before
 * anything is written. Supplier builds a paged, name-ordered list for its view, while GetSupplier
 * returns one supplier's fields as JSON to GET requests.
 */
using Com._welnoza.ClientWeb.Database;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Utilities;
using System.Data.Entity;
using MvcPager;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class WarehouseController : BaseController
    {

        /// <param name="material"></param>
        [Permission(PermissionNo = "P0801")]
        public JsonResult SaveMaterial(Material material)
        {
            JsonResult jr = new JsonResult();

            // An unauthorized installation may hold at most 10 materials. Once 10 are stored, any
            // save is refused, edits included, because this check runs before the Id branch.
            if (!GetLoginUser().SoftwareIsAuthorized && Context.Material.Count() >= 10)
            {

                jr.Data = new { result = 1, msg = BaseController.MSG_Software_UnAuthorized };
                return jr;
            }

            // An Id of 0 marks a new material; any other Id edits the stored row with that key.
            if (material.Id == 0)
            {
                // Names must be unique, so a new material is compared against every existing row.
                Material temp = Context.Material.FirstOrDefault(t => t.Name == material.Name);
                if (temp != null) { jr.Data = new { result = 1, msg = "名称重复" }; return jr; }

                // A material is either held in stock, keeping SafetyStock and dropping
                // StockMaterialId, or points to another material, keeping StockMaterialId and
                // dropping SafetyStock. Clearing the unused field keeps the two from both holding
                // values.
                if (material.ForStock == true)
                {
                    material.StockMaterialId = null;
                }
                else
                {
                    material.SafetyStock = null;
                }


                // Creation time and creator are set on the server, overriding whatever was posted.
                material.CreateTime = DateTime.Now;
                material.Creator = GetLoginUser().UserName;
                Context.Material.Add(material);
                Context.SaveChanges();
                // The unit is looked up after saving so the reply can show its name. The reply
                // carries material.Id as it stands after SaveChanges.
                PriceUnit temp_Unit = Context.PriceUnit.First(t => t.Id == material.PriceUnitId);
                jr.Data = new { result = 0, Id = material.Id, Name = material.Name, ForOrder = material.ForOrder, priceunit = temp_Unit.Name };

                return jr;
            }
            else
            {
                // On edit the duplicate check skips the row itself, so saving a material under its
                // unchanged name passes.
                if (Context.Material.FirstOrDefault(t => t.Name == material.Name && t.Id != material.Id) != null) { jr.Data = new { result = 1, msg = "名称重复" }; return jr; }
                Material temp = Context.Material.FirstOrDefault(t => t.Id == material.Id);
                if (temp == null) { jr.Data = new { result = 1, msg = BaseController.MSG_NoEntityFound }; return jr; }

                if (material.ForStock == false)//如果不用于库存则验证是否引用了自身
                {
                    if (material.StockMaterialId != null)
                    {
                        // For example, a material with Id 5 posted with StockMaterialId 5 is
                        // refused here.
                        if (material.StockMaterialId == material.Id)
                        {
                            jr.Data = new { result = 1, msg = "不能将引用关系设置为自身" };
                            return jr;
                        }
                    }
                }

                // Same stock-or-reference split as on creation, but applied to the loaded row
                // rather than the posted object.
                if (material.ForStock == true)
                {
                    temp.StockMaterialId = null;
                    temp.SafetyStock = material.SafetyStock;
                }
                else
                {
                    temp.StockMaterialId = material.StockMaterialId;
                    temp.SafetyStock = null;
                }

                // Fields are copied one by one onto the loaded entity. CreateTime and Creator are
                // not copied, so the values set at creation stay.
                temp.Name = material.Name;
                temp.CategoryId = material.CategoryId;
                temp.CostPrice = material.CostPrice;
                temp.SailPrice = material.SailPrice;

                temp.FactoryPrice = material.FactoryPrice;
                temp.PriceUnitId = material.PriceUnitId;
                temp.ForOrder = material.ForOrder;
                temp.ForStock = material.ForStock;
                temp.IsActive = material.IsActive;
                temp.Memo = material.Memo;
                Context.SaveChanges();
                jr.Data = new { result = 0 };
                return jr;
            }

        }

        /// <param name="Id"></param>
        [Permission(PermissionNo = "P0801")]
        public JsonResult DeleteMaterial(int Id)
        {
            JsonResult jr = new JsonResult();

            // Deletion is refused while any referencing record exists. The checks run in a fixed
            // order, and only the first kind of reference found is reported.
            Material MaterialObj = Context.Material.FirstOrDefault(t => t.Id == Id);

            if (MaterialObj == null)
            {
                jr.Data = new { result = 1, msg = "此实体不存在或已被删除。" };

            }
            else if (MaterialObj.Material1.Count > 0)
            {
                // Material1 holds the materials that reference this one. Take(3) limits the
                // message to at most three sample names; the same pattern repeats for each
                // reference kind below.
                jr.Data = new
                {
                    result = 1,
                    msg = string.Format("该物料已被其它物料:{0}等引用,若要删除此物料,你需要将引用此物料的物料的相关关系删除", string.Join(",", MaterialObj.Material1.Select(t => t.Name).Take(3).ToList()))
                };
            }
            else if (MaterialObj.StockInDetail.Count > 0)
            {
                jr.Data = new
                {
                    result = 1,
                    msg = string.Format("该物料已采购单:{0}引用,若要删除此物料,你需要解除采购单中此物料的引用", string.Join(",", MaterialObj.StockInDetail.Select(t => t.StockIn.SN).Take(3).ToList()))
                };
            }
            else if (MaterialObj.StockOutDetail.Count > 0)
            {
                jr.Data = new
                {
                    result = 1,
                    msg = string.Format("该物料已出库单:{0}引用,若要删除此物料,你需要解除出库单中此物料的引用", string.Join(",", MaterialObj.StockOutDetail.Select(t => t.StockOut.SN).Take(3).ToList()))
                };
            }
            else if (MaterialObj.OrderDetail.Count > 0)
            {
                jr.Data = new
                {
                    result = 1,
                    msg = string.Format("该物料已订单:{0}引用,若要删除此物料,你需要解除订单中此物料的引用", string.Join(",", MaterialObj.OrderDetail.Select(t => t.OrderNo).Take(3).ToList()))
                };
            }
            else if (MaterialObj.FactoryOrderDetail.Count > 0)
            {
                jr.Data = new
                {
                    result = 1,
                    msg = string.Format("该物料已子订单:{0}引用,若要删除此物料,你需要解除子订单中此物料的引用", string.Join(",", MaterialObj.FactoryOrderDetail.Select(t => t.FactoryOrderNo).Take(3).ToList()))
                };
            }
            else if (MaterialObj.QuotationDetail.Count > 0)
            {
                jr.Data = new
                {
                    result = 1,
                    msg = string.Format("该物料已被报价单:{0}引用,若要删除此物料,你需要解除报价单中此物料的引用", string.Join(",", MaterialObj.QuotationDetail.Select(t => t.Quotation.QuotationName).Take(3).ToList()))
                };
            }
            else
            {
                // With no blocking references left, dependent stock, customer, factory and technic
                // rows are removed first. Iterating backwards over a fresh copy on each pass keeps
                // the index in range even if removal shrinks the collection.
                for (int i = MaterialObj.Stock.ToList().Count - 1; i >= 0; i--)
                {
                    Context.Stock.Remove(MaterialObj.Stock.ToList()[i]);
                }

                for (int i = MaterialObj.CustomerMaterial.ToList().Count - 1; i >= 0; i--)
                {
                    Context.CustomerMaterial.Remove(MaterialObj.CustomerMaterial.ToList()[i]);
                }

                for (int i = MaterialObj.FactoryMaterial.ToList().Count - 1; i >= 0; i--)
                {
                    Context.FactoryMaterial.Remove(MaterialObj.FactoryMaterial.ToList()[i]);
                }

                 for (int i = MaterialObj.MaterialTechnic.ToList().Count - 1; i >= 0; i--)
                {
                    Context.MaterialTechnic.Remove(MaterialObj.MaterialTechnic.ToList()[i]);
                }
                // The material row is removed last, after its dependents, and one SaveChanges
                // commits all the removals together.
                Context.Material.Remove(MaterialObj);
                Context.SaveChanges();
                jr.Data = new { result = 0 };
            }
            return jr;
        }


        /// <param name="sKeywords"></param>
        /// <param name="page"></param>
        /// <returns></returns>
        [Permission(PermissionNo = "P0806")]
        public ActionResult Supplier(string sKeywords, string page)
        {

            SupplierList supplierList = new SupplierList();
            PagerConfig pagerConfig = GetPagerConfig(page);
            // The keyword is recorded in RouterDirectory alongside the page data handed to the
            // view.
            supplierList.RouterDirectory.Add("sKeywords", sKeywords);


            // Suppliers marked as system reserved are never listed.
            IQueryable<Supplier> temp = Context.Supplier.Where(t => t.IsSystemReserved == false);

            // A null or empty keyword leaves the list unfiltered; otherwise only names containing
            // the keyword match.
            if (!string.IsNullOrEmpty(sKeywords))
            {
                temp = temp.Where(t => t.Name.Contains(sKeywords));
            }

            // Ordering by name before paging gives each page a fixed slice of the results.
            temp = temp.OrderBy(t => t.Name);

            // The total is counted on the filtered query before paging, so the pager sees every
            // match and not just one page.
            pagerConfig.TotalRecord = temp.Count();


            // For example, with 45 matches and a PageSize of 20, page 3 holds the last 5
            // suppliers.
            supplierList.List = temp.ToPagedList(pagerConfig.CurrentPage, pagerConfig.PageSize);

            supplierList.PagerConfig = pagerConfig;

            return View(supplierList);

        }


        /// <param name="Id"></param>
        /// <returns></returns>
        [Permission(PermissionNo = "P0806")]
        [HttpGet]
        public JsonResult GetSupplier(int Id)
        {
            JsonResult jr = new JsonResult();
            // MVC refuses to return JSON to a GET request unless AllowGet is set.
            jr.JsonRequestBehavior = JsonRequestBehavior.AllowGet;
            Supplier supplier = Context.Supplier.FirstOrDefault(t => t.Id == Id);

            // Instead of the loaded entity, a new Supplier is filled with only the contact, memo
            // and bank fields, so its other properties keep their defaults in the reply.
            jr.Data = new
            {
                result = 0,
                entity = new Supplier()
                {
                    Id = supplier.Id,
                    Name = supplier.Name,
                    Contact = supplier.Contact,
                    Mobile = supplier.Mobile,
                    Email = supplier.Email,
                    Phone = supplier.Phone,
                    Memo = supplier.Memo,

                    Bank = supplier.Bank,
                    BankAccount = supplier.BankAccount,
                    BankAccountName = supplier.BankAccountName

                }

            };
            return jr;
        }
    }
}
