/*
 * Handles the stock-out order actions that follow creation: saving edits, approving, withdrawing
 * approval, deleting, returning one order's details as JSON, and listing stock. Each action loads
 * the order by Id, replies with ErrorID 1 and a message when it is missing or in the wrong status,
 * changes the tracked entities, and then writes them with one SaveChanges call. ErrorID 0 marks
 * success. Approval and withdrawal flip the status between 已审核 and 未审核 and add a log entry.
 * Deletion is refused for an approved order, so it applies only to orders that are not approved.
 */
using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Utilities;
using MvcPager;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Web;
using System.Web.Mvc;
using System.Web.Mvc.Html;
using System.Web.Script.Serialization;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class WarehouseController : BaseController
    {
        /// <summary>
        /// Both arguments are JSON strings from the edit page. The submitted detail list is treated
        /// as the complete new set of lines for the order.
        /// </summary>
        [Permission(PermissionNo = "P0805", IsJson = true)]
        [HttpPost]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public JsonResult StockOutUpdate(string BasicInfo, string stockOutDetails)
        {
            JsonResult result = new JsonResult();
            JavaScriptSerializer ser = new JavaScriptSerializer();
            // Bad JSON in either argument throws here, before the order is loaded.
            StockOutBasicInfo order = ser.Deserialize<StockOutBasicInfo>(BasicInfo);
            List<StockOutDetail> details = ser.Deserialize<List<StockOutDetail>>(stockOutDetails);

            var item = Context.StockOut.FirstOrDefault(o => o.Id == order.Id);
            if (item == null)
            {
                result.Data = new { ErrorID = 1, ErrorMsg = MSG_NoEntityFound };
                return result;
            }

            // The header fields are overwritten, but SN, Status, Creator and CreateTime are kept
            // as stored.
            item.Type = order.Type;
            item.StockOutTime = order.StockOutTime;
            item.Operator = order.Operator;
            item.Memo = order.Memo;

            foreach (var d in details)
            {
                // A line with Id 0 is a new line. A line with any other Id updates the stored line
                // with that Id, and an Id the order does not have is ignored.
                if (d.Id == 0)
                {
                    //添加
                    StockOutDetail detail = new StockOutDetail
                    {
                        MaterialId = d.MaterialId,
                        Number = d.Number,
                        Memo = d.Memo
                    };
                    item.StockOutDetail.Add(detail);
                }
                else
                {
                    //修改
                    var sorttingDetail = item.StockOutDetail.FirstOrDefault(t => t.Id == d.Id);
                    if (sorttingDetail != null)
                    {
                        sorttingDetail.MaterialId = d.MaterialId;
                        sorttingDetail.Number = d.Number;
                        sorttingDetail.Memo = d.Memo;
                    }
                }
            }
            List<StockOutDetail> left = new List<StockOutDetail>();
            foreach (var skip in item.StockOutDetail)
            {
                // Lines added above still have Id 0 until they are saved, so the Id > 0 test keeps
                // them from being deleted straight away.
                if (skip.Id > 0 && details.FirstOrDefault(d => d.Id == skip.Id) == null)
                {
                    left.Add(skip);
                }
            }
            // The lines are collected first and removed afterwards, because removing them from the
            // context while looping over item.StockOutDetail could change the collection being
            // looped over.
            foreach (var detail in left)
            {
                this.Context.StockOutDetail.Remove(detail);
            }

            try
            {
                this.Context.SaveChanges();
                result.Data = new { ErrorID = 0 };
            }
            catch (Exception e)
            {
                throw e;
            }

            return result;
        }

        /// <summary>
        /// The order of steps is: set the status, add a log entry, and then call UpdateStockAdd.
        /// The single SaveChanges that follows writes all of them together.
        /// </summary>
        [Permission(PermissionNo = "P0805", IsJson = true)]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public JsonResult ApproveStockOut(int Id)
        {
            JsonResult result = new JsonResult();

            StockOut order = this.Context.StockOut.FirstOrDefault(o => o.Id == Id);
            if (order == null)
            {
                result.Data = new { ErrorID = 1, ErrorMsg = MSG_NoEntityFound };
                return result;
            }

            // Approving an order that is already approved returns an error instead of running the
            // stock update a second time.
            if (order.Status == (int)Common.StockOutStatus.已审核)
            {
                result.Data = new { ErrorID = 1, ErrorMsg = "出库单已经是已审核状态，不需要再执行【审核】操作。" };
                return result;
            }

            //状态改成已审核
            order.Status = (int)Common.StockOutStatus.已审核;

            StockOutLog log = new StockOutLog
            {
                StockOutId = Id,
                LogTime = DateTime.Now,
                Operator = GetLoginUser().UserName,
                LogMessage = "手工确认出库单。"
            };
            order.StockOutLog.Add(log);

            //审核成功后进行库存处理
            UpdateStockAdd(order);

            Context.SaveChanges();

            result.Data = new { ErrorID = 0, StatusDescription = "已审核" };

            return result;
        }

        [Permission(PermissionNo = "P0805", IsJson = true)]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public JsonResult UnApproveStockOut(int Id)
        {
            JsonResult result = new JsonResult();

            StockOut order = this.Context.StockOut.FirstOrDefault(o => o.Id == Id);
            if (order == null)
            {
                result.Data = new { ErrorID = 1, ErrorMsg = MSG_NoEntityFound };
                return result;
            }

            // The reverse of approval: the call is refused when the order is already 未审核.
            // Otherwise the status is reset, UpdateStockDeduct is called, and a log entry is added
            // before saving.
            if (order.Status == (int)Common.StockOutStatus.未审核)
            {
                result.Data = new { ErrorID = 1, ErrorMsg = "出库单已经是未审核状态，不需要再执行【撤销审核】操作。" };
                return result;
            }

            //状态改成未审核
            order.Status = (int)Common.StockOutStatus.未审核;

            UpdateStockDeduct(order);

            StockOutLog log = new StockOutLog
            {
                StockOutId = Id,
                LogTime = DateTime.Now,
                Operator = GetLoginUser().UserName,
                LogMessage = "手工退回出库单。"
            };
            order.StockOutLog.Add(log);

            Context.SaveChanges();

            result.Data = new { ErrorID = 0, StatusDescription = "未审核" };

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Permission(PermissionNo = "P0803", IsJson = true)]
        public JsonResult DeleteStockOut(int Id)
        {
            JsonResult result = new JsonResult();

            StockOut order = this.Context.StockOut.FirstOrDefault(o => o.Id == Id);
            if (order == null)
            {
                result.Data = new { ErrorID = 1, ErrorMsg = MSG_NoEntityFound };
                return result;
            }

            // Approved orders cannot be deleted, so an order has to be withdrawn before it can be
            // removed.
            if (order.Status == (int)Common.StockOutStatus.已审核)
            {
                result.Data = new { ErrorID = 1, ErrorMsg = "已审核状态的出库单不能删除。" };
                return result;
            }

            //删除明细
            for (int i = order.StockOutDetail.Count - 1; i >= 0; i--)
            {
                // The loop counts down and takes a fresh ToList each pass, so the index stays
                // valid as the collection shrinks. For example, with three lines, i=2 removes the
                // last one, leaving two, and i=1 is still in range.
                this.Context.StockOutDetail.Remove(order.StockOutDetail.ToList()[i]);
            }

            //删除日志
            for (int i = order.StockOutLog.Count - 1; i >= 0; i--)
            {
                Context.StockOutLog.Remove(order.StockOutLog.ToList()[i]);
            }

            // The detail lines and log entries are removed before the order itself, and one
            // SaveChanges deletes all of them.
            Context.StockOut.Remove(order);
            Context.SaveChanges();

            result.Data = new { ErrorID = 0 };

            return result;
        }

        [Permission(PermissionNo = "P0803")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public JsonResult GetStockOutDetail(int Id)
        {
            JsonResult result = new JsonResult();
            string errorMsg = string.Empty;
            StockOutInfo info = new StockOutInfo();

            StockOut order = this.Context.StockOut.FirstOrDefault(o => o.Id == Id);
            if (order == null)
            {
                result.Data = new { ErrorID = 1, ErrorMsg = MSG_NoEntityFound };
                return result;
            }

            info.Id = order.Id;
            info.SN = order.SN;
            // The type and status are shown as the enum member names, found by casting the stored
            // ints.
            info.TypeDescription = ((StockOutType)order.Type).ToString();
            info.StatusDescription = ((StockOutStatus)order.Status).ToString();
            info.Creator = order.Creator;
            info.Operator = order.Operator;
            info.Memo = order.Memo;
            info.StockOutTimeString = order.StockOutTime.ToString("yyyy-MM-dd HH:mm:ss");
            info.CreatedTimeString = order.CreateTime.ToString("yyyy-MM-dd HH:mm:ss");
            // The log entries are read with a separate query on StockOutId and not through the
            // order's navigation collection.
            var logList = Context.StockOutLog.Where(l => l.StockOutId == order.Id).ToList();
            info.History = string.Empty;
            foreach (var log in logList)
            {
                // History is an HTML fragment. Each entry is a time, operator and message div
                // followed by a separator div.
                info.History += string.Format("<div>[{0}] {1}: {2}</div>", log.LogTime.ToString("yyyy-MM-dd HH:mm:ss"), log.Operator, log.LogMessage);
                info.History += "<div>----------------------</div>";
            }

            // Each detail line is reduced to the material name, unit name, quantity and memo. Ids
            // are not included, so this result is for display only.
            info.Details = order.StockOutDetail.Select(item => new StockOutDetailModel
            {
                MaterialName = item.Material.Name,
                UnitName = item.Material.PriceUnit.Name,
                Number = item.Number,
                Memo = item.Memo
            }).ToList();

            result.Data = new { ErrorID = 0, List = info };

            return result;
        }

        #region 库存

        [Permission(PermissionNo = "P0807")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ActionResult StockQuery(string sKeywords, string page)
        {
            string keywords = sKeywords;

            StockList model = new StockList();
            PagerConfig pagerConfig = GetPagerConfig(page);

            model.RouterDirectory.Add("sKeywords", keywords);

            // Stock rows for inactive materials are never listed.
            IQueryable<Stock> stocks = this.Context.Stock.Where(s => s.Material.IsActive == true);

            if (!string.IsNullOrEmpty(keywords))
            {
                // One keyword matches either the material name or its category name.
                stocks = stocks.Where(o => o.Material.Name.Contains(keywords) || o.Material.MaterialCategory.Name.Contains(keywords));
            }

            // An ordered query is needed before ToPagedList can skip rows. The count is taken on
            // the full filtered set so the pager covers every match.
            stocks = stocks.OrderBy(o => o.Material.CategoryId);
            pagerConfig.TotalRecord = stocks.Count();

            model.List = stocks.ToPagedList(pagerConfig.CurrentPage, pagerConfig.PageSize);
            model.PagerConfig = pagerConfig;

            return View(model);
        }

        #endregion
    }
}
