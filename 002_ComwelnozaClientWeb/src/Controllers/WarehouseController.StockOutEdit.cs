/*
 * Lists, opens for editing and creates warehouse stock-out records. StockOut narrows the StockOut
 * set by whichever optional filters are given and pages the result newest first. StockOutEdit
 * builds the form model, turning an existing record's detail lines into a JSON string for the
 * page. StockOutAdd reads posted JSON for the header and detail lines and saves a new unreviewed
 * record with one log entry. All three actions read and write through the shared Context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Web;
using System.Web.Mvc;
using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Utilities;
using Com._welnoza.ClientWeb.Models;
using System.Web.Script.Serialization;
using MvcPager;


namespace Com._welnoza.ClientWeb.Controllers
{
    /// <summary>
    /// 出入库控制器类
    /// </summary>
	[Authorization]
    public partial class WarehouseController : BaseController
    {
		#region 出库

		#region 出库记录列表

		/// <summary>
		/// 待出货列表
		/// </summary>
		/// <returns></returns>
		[Permission(PermissionNo = "P0803")]
		public ActionResult StockOut(int? sType, int? sStatus, int? sMaterial, string sBeginDate, string sEndDate, string sKeywords, string page)
		{
			int? sIType = sType;
			int? sIStatus = sStatus;
			int? sIMaterial = sMaterial;
			string sSKeywords = sKeywords;
			StockOutList model = new StockOutList();
			PagerConfig pc = BaseController.GetPagerConfig(page);
			// Every filter value is stored in the model, null ones included, so the view gets back
			// the same parameters it sent.
			model.RouterDirectory.Add("sType", sType);
			model.RouterDirectory.Add("sBeginDate", sBeginDate);
			model.RouterDirectory.Add("sEndDate", sEndDate);
			model.RouterDirectory.Add("sKeywords", sSKeywords);
			model.RouterDirectory.Add("sStatus", sStatus);
			model.RouterDirectory.Add("sMaterial", sMaterial);
			ViewBag.sMaterial = sMaterial;
			model.DdlType = EnumHelper.GetDdlListWithIntId(typeof(StockOutType), true, "全部");
			model.DdlStatus = EnumHelper.GetDdlListWithIntId(typeof(StockOutStatus), true, "状态");
			// Each filter below only adds a Where clause to this query when its parameter is
			// present, so the database is not queried until Count and paging run.
			IQueryable<StockOut> searchData = from StockOut d in Context.StockOut
											  where true
											  select d;
			if (!string.IsNullOrEmpty(sKeywords))
			{
				searchData = (from d in searchData
							  where d.Memo.Contains(sKeywords) || d.Operator.Contains(sKeywords) || d.SN.Contains(sKeywords)
							  select d);
			}
			if (sType.HasValue)
			{
				searchData = (from d in searchData
							  where d.Type == sIType.Value
							  select d);
			}
			if (sStatus.HasValue)
			{
				searchData = (from d in searchData
							  where d.Status == sIStatus.Value
							  select d);
			}
			if (!string.IsNullOrEmpty(sBeginDate))
			{
				// DateTime.Parse throws on a date string it cannot parse.
				DateTime sBegin = DateTime.Parse(sBeginDate);
				searchData = (from d in searchData
							  where d.StockOutTime >= sBegin
							  select d);
			}
			if (!string.IsNullOrEmpty(sEndDate))
			{
				// The end bound is midnight of the day after and is exclusive, so a record at
				// 23:59 on the end date still matches.
				DateTime sEnd = DateTime.Parse(sEndDate).AddDays(1);
				searchData = (from d in searchData
							  where d.StockOutTime < sEnd
							  select d);
			}
			if (sMaterial.HasValue)
			{
				// A record is kept when at least one of its detail lines has the chosen material.
				searchData = (from d in searchData
							  where d.StockOutDetail.FirstOrDefault((StockOutDetail m) => m.MaterialId == sIMaterial.Value) != null
							  select d);
			}
			searchData = (from d in searchData
						  orderby d.StockOutTime descending
						  select d);
			// The total is counted on the filtered query before paging, so the pager sees every
			// match and not just one page.
			pc.TotalRecord = searchData.Count<StockOut>();
			model.List = PageLinqExtensions.ToPagedList<StockOut>(searchData, pc.CurrentPage, pc.PageSize);
			model.PagerConfig = pc;
			return View(model);
		}

		#endregion

		#region 出库编辑页面

		/// <summary>
		/// 出库编辑
		/// </summary>
		/// <param name="Id"></param>
		/// <returns></returns>
		[Permission(PermissionNo = "P0803")]
		[HttpGet]
		public ActionResult StockOutEdit(int? Id, string GoBackURL)
		{
			StockOutModel model = new StockOutModel();
			// A missing Id becomes 0, which marks the form as a new record.
			model.Id = Id ?? 0;
			model.StockOutTime = DateTime.Now;
			if (!string.IsNullOrEmpty(GoBackURL))
			{
				// GoBackURL arrives as JSON and is read into a JsUrl before it is turned into a
				// URL.
				JsUrl urlObj = new JavaScriptSerializer().Deserialize(GoBackURL, typeof(JsUrl)) as JsUrl;
				model.BackURL = GetUrl(urlObj);
			}
			if (Id != null)
			{
				StockOut data = Context.StockOut.Where((StockOut m) => m.Id == model.Id).FirstOrDefault();
				model.BindFromDbEntity(data);
				// A record that is already reviewed is sent back to the list instead of being
				// edited.
				if (data.Status == (int)Common.StockOutStatus.已审核)
				{
					Response.Redirect("/Warehouse/StockOut");
				}
				// Each detail line is flattened to its Id, material, quantity, memo and the
				// parent's SN, so the page gets plain JSON rather than entity objects.
				var details = (from m in model.StockOutDetail
							   select new { m.Id, m.MaterialId, m.Number, m.Memo, m.StockOut.SN }).ToList();
				JavaScriptSerializer js = new JavaScriptSerializer();
				model.StockOutDetailString = js.Serialize(details);
			}
			model.DdlType = EnumHelper.GetDdlListWithIntId(typeof(StockOutType), true, "全部");
			model.DdlCategry = BindMaterialCategory();
			model.DdlPriceUnit = BindPriceUnitDdl("件");
			model.DdlMaterial = (from m in Context.Material
								 select new SimpleItemList
								 {
									 ItemValue = m.Id.ToString(),
									 ItemText = m.Name
								 }).ToList<SimpleItemList>();
			// The blank first item makes the material list start with nothing chosen.
			model.DdlMaterial.Insert(0, new SimpleItemList
			{
				ItemText = "",
				ItemValue = ""
			});
			return View(model);
		}

		#endregion

		#region 出库保存

		/// <summary>
		/// 出库保存
		/// </summary>
		/// <param name="BasicInfo"></param>
		/// <param name="stockOutDetails"></param>
		/// <returns></returns>
		[Permission(PermissionNo = "P0803", IsJson = true)]
		[HttpPost]
		public JsonResult StockOutAdd(string BasicInfo, string stockOutDetails)
		{
			JsonResult result = new JsonResult();
			JavaScriptSerializer js = new JavaScriptSerializer();
			List<StockOutDetail> details = js.Deserialize(stockOutDetails, typeof(List<StockOutDetail>)) as List<StockOutDetail>;
			try
			{
				StockOutBasicInfo basic = js.Deserialize(BasicInfo, typeof(StockOutBasicInfo)) as StockOutBasicInfo;
				StockOut stock = new StockOut();
				// The new number is built by GetNewStockOutNo from the stock-out time, not from
				// the current time.
				stock.SN = GetNewStockOutNo(basic.StockOutTime);
				stock.Type = basic.Type;
				// A new record always starts unreviewed, whatever status the client sends.
				stock.Status = (int)Common.StockOutStatus.未审核;
				stock.Memo = basic.Memo;
				stock.Operator = basic.Operator;
				stock.StockOutTime = basic.StockOutTime;
				stock.CreateTime = DateTime.Now;
				stock.Creator = GetLoginUser().UserName;
				foreach (StockOutDetail d in details)
				{
					// Only lines with Id 0 are copied, so any posted line with a nonzero Id is
					// left out of the new record.
					if (d.Id == 0)
					{
						StockOutDetail stockDetail = new StockOutDetail
						{
							MaterialId = d.MaterialId,
							Number = d.Number,
							Memo = d.Memo
						};
						stock.StockOutDetail.Add(stockDetail);
					}
				}
				StockOutLog log = new StockOutLog();
				log.LogTime = DateTime.Now;
				log.LogMessage = "出库单号 ";
				log.Operator = GetLoginUser().UserName;
				stock.StockOutLog.Add(log);
				// One SaveChanges call writes the record together with its detail lines and its
				// log entry.
				Context.StockOut.Add(stock);
				Context.SaveChanges();
				// Result 0 tells the client the save worked.
				result.Data = new { Result = 0 };
			}
			catch (Exception ex)
			{
				throw ex;
			}
			return result;
		}

		#endregion

		#endregion
	}
}
