/*
 * Handles the warehouse pages for material categories and materials, each action guarded by
 * permission P0801. Category shows the category list, and CategoryAdd, CategoryUpdate and
 * DeleteCategory are POST endpoints that answer with JSON: ErrorCode 0 on success, or ErrorCode 1
 * with an ErrorMsg. Material builds a filtered, sorted and paged material list with its dropdown
 * data, and GetMaterial returns one material's fields as JSON. The actions share the Context data
 * context and helpers such as GetLoginUser, GetPagerConfig and the Bind methods from the base
 * controller.
 */
using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Database;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

using System.Data.Entity;
using System.Runtime.CompilerServices;
using Com._welnoza.ClientWeb.Utilities;
using Com._welnoza.ClientWeb.Models;
using MvcPager;

namespace Com._welnoza.ClientWeb.Controllers
{
    /// <summary>
    /// 仓库管理控制器.
    /// </summary>
    [Authorization]
    public partial class WarehouseController : BaseController
    {
        #region Action:Category-物料类别管理
        /// <summary>
        /// Category-物料类别管理.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Permission(PermissionNo = "P0801")]
        public ActionResult Category()
        {
            // Categories are passed to the view sorted by Name, with no filtering or paging.
            return View(Context.MaterialCategory.OrderBy(o => o.Name));
        }

        /// <summary>
        /// CategoryAdd-新增类别(JSON).
        /// </summary>
        /// <param name="category">类别信息</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [HttpPost]
        [Permission(PermissionNo = "P0801", IsJson = true)]
        public JsonResult CategoryAdd(MaterialCategory category)
        {
            JsonResult jsonResult = new JsonResult();

            // A category with exactly the same Name blocks the insert, and the method returns
            // ErrorCode 1 before anything is added or saved.
            if (Context.MaterialCategory.FirstOrDefault(o => o.Name == category.Name) != null)
            {
                jsonResult.Data = new { ErrorCode = 1, ErrorMsg = MSG_DuplicatedName };
                return jsonResult;
            }

            try
            {
                // Creator, CreateTime and IsActive are set on the server, so any values posted for
                // them are overwritten. Every new category starts active.
                category.Creator = GetLoginUser().UserName;
                category.CreateTime = DateTime.Now;
                category.IsActive = true;

                Context.MaterialCategory.Add(category);
                // The category is only stored by SaveChanges, after the duplicate check has
                // passed.
                Context.SaveChanges();
                jsonResult.Data = new { ErrorCode = 0 };
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return jsonResult;
        }

        /// <summary>
        /// CategoryUpdate-编辑类别(JSON).
        /// </summary>
        /// <param name="category">类别信息</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [HttpPost]
        [Permission(PermissionNo = "P0801", IsJson = true)]
        public JsonResult CategoryUpdate(MaterialCategory category)
        {
            JsonResult jsonResult = new JsonResult();
            // The category's own Id is excluded, so keeping the same name is not a duplicate. For
            // example, saving category 5 as "Steel" passes when only category 5 has that name, but
            // fails if category 7 is already "Steel".
            if (Context.MaterialCategory.FirstOrDefault(o => o.Name == category.Name && o.Id != category.Id) != null)
            {
                jsonResult.Data = new { ErrorCode = 1, ErrorMsg = MSG_DuplicatedName };
                return jsonResult;
            }

            // The stored entity is loaded and changed directly, so SaveChanges writes only the
            // fields that are assigned below.
            MaterialCategory cat = Context.MaterialCategory.FirstOrDefault(o => o.Id == category.Id);
            if (cat == null)
            {
                jsonResult.Data = new { ErrorCode = 1, ErrorMsg = MSG_NoEntityFound };
                return jsonResult;
            }
            try
            {
                // Only Name and CategoryNumber are copied onto the stored entity. Creator,
                // CreateTime, IsActive and any other posted fields stay unchanged.
                cat.Name = category.Name;
                cat.CategoryNumber = category.CategoryNumber;
                Context.SaveChanges();
                jsonResult.Data = new { ErrorCode = 0 };
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return jsonResult;
        }

        /// <summary>
        /// DeleteCategory-删除类别(JSON).
        /// </summary>
        /// <param name="Id">类别Id</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [HttpPost]
        [Permission(PermissionNo = "P0801", IsJson = true)]
        public JsonResult DeleteCategory(int Id)
        {
            JsonResult jsonResult = new JsonResult();

            // A missing Id gives ErrorCode 1, and all three branches fall through to the single
            // return at the end.
            MaterialCategory xCategory = Context.MaterialCategory.FirstOrDefault(o => o.Id == Id);
            if (xCategory == null)
            {
                jsonResult.Data = new { ErrorCode = 1, ErrorMsg = MSG_NoEntityFound };
            }
            else if (xCategory.Material.Count > 0)
            {
                // Deletion is refused while the category's Material collection has any entries,
                // and the message includes the category name.
                jsonResult.Data = new { ErrorCode = 1, ErrorMsg = "【" + xCategory.Name + "】类别下存在物料，不可删除！" };
            }
            else
            {
                // Remove is reached only when the category exists and has no materials.
                Context.MaterialCategory.Remove(xCategory);
                Context.SaveChanges();
                jsonResult.Data = new { ErrorCode = 0 };
            }
            return jsonResult;
        }
        #endregion

        #region Action：Material-物料管理
        /// <summary>
        /// Material-物料管理.
        /// </summary>
        /// <param name="sCategoryId">类别Id</param>
        /// <param name="sStatus">状态</param>
        /// <param name="sKeywords">关键字</param>
        /// <param name="page">分页参数</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Permission(PermissionNo = "P0801")]
        public ActionResult Material(int? sCategoryId, int? sStatus, string sKeywords, string page)
        {
            // RouterDirectory holds the current filter values under their query-string names.
            MaterialList xModel = new MaterialList
            {
                RouterDirectory = { 
                { "sKeywords", sKeywords }  
                , {"sCategoryId", sCategoryId},
                {"sStatus",sStatus}     
                },
                DdlCategry = BindMaterialCategory(),
                DdlPriceUnit = BindPriceUnitDdl("")
            };
            // This dropdown lists every material, whatever the filters, and the next line puts a
            // blank entry at index 0.
            xModel.DdlMaterial = Context.Material.Select(p => new SimpleItemList { ItemValue = p.Id.ToString(), ItemText = p.Name }).ToList();
            xModel.DdlMaterial.Insert(0, new SimpleItemList { ItemText = "", ItemValue = "" });
            xModel.DdlStatus = BindMaterialStatusDdl("Sel~全部");

            PagerConfig xPagerConfig = GetPagerConfig(page);
            // Price unit, category and Material2 are eager-loaded so the view can show them
            // without further queries.
            IQueryable<Material> xQuery = Context.Material.Include(p => p.PriceUnit).Include(p => p.MaterialCategory).Include(p => p.Material2);
            if (!string.IsNullOrEmpty(sKeywords))
            {
                xQuery = xQuery.Where(Q => Q.Name.Contains(sKeywords));
            }
            // Each filter that is present adds another Where, so the filters combine as AND.
            if (sCategoryId.HasValue)
            {
                xQuery = xQuery.Where(Q => Q.CategoryId == sCategoryId.Value);
            }
            // A null sStatus applies no status filter. A value of 1 keeps only active materials,
            // and any other value, such as 0 or 2, keeps only inactive ones.
            if (sStatus!= null)
            {
                switch (sStatus.Value)
                {
                    case 1:
                        xQuery = xQuery.Where(Q => Q.IsActive);
                        break;
                    default:
                        xQuery = xQuery.Where(Q => !Q.IsActive);
                        break;
                }
            }
            // Active materials come first, then they are ordered by CategoryId and then by Name.
            // This gives a fixed order for paging.
            xQuery = xQuery.OrderByDescending(O => O.IsActive).ThenBy(o => o.CategoryId).ThenBy(o => o.Name);

            // Count runs on the filtered query before paging, so TotalRecord covers all matching
            // rows and not just one page.
            xPagerConfig.TotalRecord = xQuery.Count();
            // ToPagedList reads only the rows for CurrentPage, using PageSize.
            xModel.Materials = xQuery.ToPagedList(xPagerConfig.CurrentPage, xPagerConfig.PageSize);
            xModel.PagerConfig = xPagerConfig;

            return View(xModel);
        }

        /// <summary>
        /// GetMaterial-获取物料信息.
        /// </summary>
        /// <param name="Id">物料Id</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [HttpGet]
        [Permission(PermissionNo = "P0801")]
        public JsonResult GetMaterial(int Id)
        {
            // AllowGet is needed because MVC refuses JSON responses to GET requests by default,
            // and this action is HttpGet.
            JsonResult jsonResult = new JsonResult
            {
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };

            // A material Id that does not exist gives ErrorCode 1 and no Material object.
            Material xMaterial = Context.Material.FirstOrDefault(p => p.Id == Id);
            if (xMaterial == null)
            {
                jsonResult.Data = new { ErrorCode = 1, ErrorMsg = MSG_NoEntityFound };
                return jsonResult;
            }

             //解决序列化时的循环引用问题
            jsonResult.Data = new
            {
               
                ErrorCode=0,Material =new Material()
            {
                Id = xMaterial.Id,
                Name = xMaterial.Name,
                CategoryId=xMaterial.CategoryId,
                CostPrice=xMaterial.CostPrice,
                SailPrice=xMaterial.SailPrice,
                FactoryPrice=xMaterial.FactoryPrice,
                PriceUnitId=xMaterial.PriceUnitId,
                ForStock=xMaterial.ForStock,
                ForOrder=xMaterial.ForOrder,
                StockMaterialId=xMaterial.StockMaterialId,
                SafetyStock=xMaterial.SafetyStock,
                IsActive=xMaterial.IsActive,
                Memo=xMaterial.Memo
            }
            };

            // The response has ErrorCode 0 and a copy with only the listed fields filled in. Any
            // Material property not named in the initializer is sent with its default value.
            return jsonResult;
        }
        #endregion
    }
}
