/*
 * Imports spreadsheet-like rows of materials in two passes. The first pass creates and saves any
 * missing categories. The second builds new Material entities into the caller's list without
 * saving them. Materials are grouped by category for pickers, and inactive materials stay listed
 * when a stock-in or stock-out document already uses them. Technic records can be listed by name
 * or added, with duplicate names refused.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using System.Web;
using System.Web.Mvc;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Utilities;
using PriceUnit = Com._welnoza.ClientWeb.Database.PriceUnit;
using Technic = Com._welnoza.ClientWeb.Database.Technic;

#endregion

namespace Com._welnoza.ClientWeb.Controllers
{
	public partial class WarehouseController : BaseController
	{
		/// <summary>
		/// Rows are read by column index: 0 name, 1 category name, 2 to 4 cost, sail and factory
		/// prices, 5 unit name, 6 and 7 flags that are true only for the exact text "是", 8 safety
		/// stock, 9 memo. Categories are saved here, but materials are only appended to the passed
		/// list, so the caller must add and save them. The returned string is always empty.
		/// </summary>
		public string CheckMaterialCategoryData(List<List<object>> customerLists, List<Material> materials)
		{
			var result = "";
			var existMaterial = Context.Material;
			var existMaterialNames = existMaterial.Select(a => a.Name).ToList();
			var existMaterialCategory = Context.MaterialCategory.ToList();
			var existMaterialPriceUnit = Context.PriceUnit.ToList();
			var cpws = new List<string>();
			var user = GetLoginUser().UserName;
			MaterialCategory materialCategory = null;
			PriceUnit materialPriceUnit = null;

			var materialCategorys = new List<MaterialCategory>();
			#region 新仓管材料 添加 大类

			foreach (var customerList in customerLists)
			{
				// A row with an empty column 1 creates no category, and its material later gets
				// CategoryId 0.
				if (!string.IsNullOrEmpty(Convert.ToString(customerList[1])))
				{
					materialCategory = existMaterialCategory.FirstOrDefault(a => a.Name == customerList[1].ToString());
					if (materialCategory == null)
					{
						// Categories queued earlier in this loop are checked too, so ten rows
						// naming one new category create a single record.
						materialCategory = materialCategorys.FirstOrDefault(a => a.Name == customerList[1].ToString());
					}
					if (materialCategory == null)
					{
						var material = new MaterialCategory
						               	{
						               		Name = Convert.ToString(customerList[1]),
						               		CreateTime = DateTime.Now,
						               		Creator = GetLoginUser().UserName,
						               		IsActive = true
						               	};
						materialCategorys.Add(material);
					}
				}
			}
			foreach (var materialCategory1 in materialCategorys)
			{
				Context.MaterialCategory.Add(materialCategory1);
			}
			// Saving before the material pass gives the new categories their database Ids.
			// Reloading the list lets the second loop resolve them by name.
			Context.SaveChanges();
			existMaterialCategory = Context.MaterialCategory.ToList();
			#endregion

			#region 新仓管材料 添加 材料

			foreach (var customerList in customerLists)
			{
				// A row with no name in column 0 is skipped entirely, even if its category was
				// created above.
				if (customerList[0] == null || string.IsNullOrEmpty(customerList[0].ToString()))
				{
					continue;
				}
				else
				{
					materialCategory = existMaterialCategory.FirstOrDefault(a => a.Name == Convert.ToString(customerList[1]));
					// The price unit in column 5 must match an existing unit by exact name; a row
					// whose unit matches none is skipped, unlike a missing category, which gives
					// CategoryId 0.
					materialPriceUnit =
						existMaterialPriceUnit.FirstOrDefault(a => a.Name == Convert.ToString(customerList[5]));
					// A non-numeric price or safety stock makes Convert.ToDecimal throw, which
					// ends the import after the categories were already saved.
					if (materialPriceUnit == null)
					{
						continue;
					}
					//添加 新的材料
					var material = new Material
					               	{
					               		Name = Convert.ToString(customerList[0]),
					               		CategoryId = materialCategory == null ? 0 : materialCategory.Id,
					               		CostPrice =
					               			customerList[2] == null ? decimal.Zero : Convert.ToDecimal(customerList[2]),
					               		SailPrice =
					               			customerList[3] == null ? decimal.Zero : Convert.ToDecimal(customerList[3]),
					               		FactoryPrice =
					               			customerList[4] == null ? decimal.Zero : Convert.ToDecimal(customerList[4]),
					               		PriceUnitId = materialPriceUnit.Id,
					               		ForOrder = Convert.ToString(customerList[6]) == "是",
					               		ForStock = Convert.ToString(customerList[7]) == "是",
					               		SafetyStock =
					               			!string.IsNullOrEmpty(Convert.ToString(customerList[8]))
					               				? Convert.ToDecimal(Convert.ToString(customerList[8]))
					               				: (decimal?) null,
					               		Memo = Convert.ToString(customerList[9]),
					               		Creator = user,
					               		CreateTime = DateTime.Now,
					               		IsActive = true
					               	};
					// Duplicates are judged only against the passed list, which grows as rows are
					// added, so a name repeated in the rows keeps its first row.
					var dbResult = materials.FirstOrDefault(a => a.Name == customerList[0].ToString());
					if (dbResult == null)
					{
						materials.Add(material);
					}
				}
			}
			#endregion
			return result;
		}

		/// <summary>
		/// Returns one GroupedMaterial per category, each holding its materials' Id, name and unit
		/// name. The two flags narrow the set to stock or order materials.
		/// </summary>
		public List<GroupedMaterial> GroupedMaterial(int? stockInId, int? stockOutId, bool onlyForStock = true,
		                                             bool onlyForOrder = false)
		{
			var result = new List<GroupedMaterial>();

			// An always-true filter gives a query that the optional Where calls below can chain
			// onto.
			var query = Context.Material.Where(a => true);
			if (onlyForStock)
			{
				query = query.Where(a => a.ForStock);
			}
			if (onlyForOrder)
			{
				query = query.Where(a => a.ForOrder);
			}
			// When a stock-in Id is given, materials on its details stay listed even if
			// deactivated, so editing the document still shows them. A stock-in Id wins over a
			// stock-out Id. An Id that matches no record makes FirstOrDefault return null, and the
			// detail access then throws.
			if (stockInId.HasValue && stockInId.Value > 0)
			{
				var ids = Context.StockIn.FirstOrDefault(a => a.Id == stockInId).StockInDetail.Select(a => a.MaterialId).
					ToList();
				query = query.Where(a => a.IsActive || ids.Contains(a.Id));
			}
			else if (stockOutId.HasValue && stockOutId.Value > 0)
			{
				var ids =
					Context.StockOut.FirstOrDefault(a => a.Id == stockOutId).StockOutDetail.Select(a => a.MaterialId).
						ToList();
				query = query.Where(a => a.IsActive || ids.Contains(a.Id));
			}
			else
			{
				query = query.Where(a => a.IsActive);
			}
			// The key pairs CategoryId with the category name, and ToList runs the query once.
			var groups = query.GroupBy(a => new {a.CategoryId, Name = a.MaterialCategory.Name}).ToList();

			foreach (var group in groups)
			{
				var m = new GroupedMaterial {Id = group.Key.CategoryId, Name = group.Key.Name};
				m.List = group.ToList().Select(a => new GroupedMaterialDetail
				                                    	{
				                                    		Id = a.Id,
				                                    		Name = a.Name,
				                                    		UnitName = a.PriceUnit.Name
				                                    	}).ToList();
				result.Add(m);
			}
			return result;
		}

		/// <summary>
		/// No document Ids are passed, so only active materials appear. Items of one category share
		/// a single SelectListGroup, which groups them under one heading in the rendered dropdown.
		/// </summary>
		public List<SelectListItem> GroupedDropdownListMaterial(bool onlyForStock, bool onlyForOrder)
		{
			var groupMaterials = GroupedMaterial(null, null, onlyForStock, onlyForOrder);
			var result = new List<SelectListItem>();
			foreach (var groupMaterial in groupMaterials)
			{
				var group = new SelectListGroup {Name = groupMaterial.Name};
				foreach (var item in groupMaterial.List)
				{
					result.Add(new SelectListItem {Group = group, Text = item.Name, Value = item.Id.ToString()});
				}
			}

			return result;
		}

		#region 施工技术要求管理

		/// <summary>
		/// 施工技术要求初始化
		/// </summary>
		[Permission(PermissionNo = "P0801")]
		public ActionResult Technic()
		{
			// The ordered query is handed to the view unexecuted and runs when the view enumerates
			// it.
			var query = Context.Technic.OrderBy(a => a.Name);
			return View(query);
		}

		/// <summary>
		/// 新增
		/// </summary>
		/// <returns></returns>
		[Permission(PermissionNo = "P0801", IsJson = true)]
		[HttpPost]
		public JsonResult TechnicAdd(Technic technic)
		{
			var result = new JsonResult();
			// The name must match exactly. A duplicate returns code 1 with a message, and success
			// returns code 0.
			if (Context.Technic.FirstOrDefault(a => a.Name == technic.Name) != null)
			{
				result.Data = new ResultMsg<int, string>(1, "技术要求已存在");
				return result;
			}
			try
			{
				Context.Technic.Add(technic);
				Context.SaveChanges();
				result.Data = new ResultMsg<int>(0);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			return result;
		}
		#endregion
	}
}
