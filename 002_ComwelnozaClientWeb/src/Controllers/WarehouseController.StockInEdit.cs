/*
 * Serves the pages and JSON endpoints that create, edit, approve and unapprove stock-in notes, and
 * keeps the per-material stock rows in step with approval. StockInEdit builds the edit model with
 * its drop-down lists. For an existing unapproved note it also passes the note's detail lines to
 * the page as JSON, and the page posts header and detail JSON back to StockInAdd or StockInUpdate.
 * ApproveStockIn and UnApproveStockIn switch Status between 未审核 and 已审核 and send each detail line
 * through ChangeStock. The stock change is therefore saved in the same SaveChanges call as the
 * status change and its log. All methods work on the request's shared Context, and nothing is
 * stored until SaveChanges runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Mvc.Filters;
using Com._welnoza.ClientWeb.Database;

using System.Web.Script.Serialization;
using Com._welnoza.ClientWeb.Utilities;
using System.Data;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Common;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class WarehouseController : BaseController
    {
        /// <summary>
        /// 进货单编辑界面
        /// </summary>
        /// <param name="Id">进货单ID（有的情况下）</param>
        /// <returns></returns>
        [Permission(PermissionNo = "P0802")]
        [HttpGet]
        public ActionResult StockInEdit(int? Id, string GoBackURL)
        {
            StockInModel result = new StockInModel();
            result.StockInTime = DateTime.Now;
            if (!string.IsNullOrEmpty(GoBackURL))
            {
                // GoBackURL arrives as JSON describing a JsUrl; GetUrl turns it into BackURL, and
                // JSON the serializer cannot read makes the request fail.
                var red = new JavaScriptSerializer().Deserialize(GoBackURL, typeof(JsUrl)) as JsUrl;
                result.BackURL = GetUrl(red);
            }

            if (Id.HasValue)
            {
                var dbStockIn = Context.StockIn.Where(p => p.Id == Id).FirstOrDefault();
                result.BindFromDbEntity(dbStockIn);
                // Approved notes cannot be edited: the browser is redirected to the read-only
                // StockInDetail page, and returning null renders no view.
                if (dbStockIn.Status == (int)Common.StockInStatus.已审核)
                {
                    Response.Redirect("/Warehouse/StockInDetail?Id=" + Id.Value);
                    return null;
                }
                // Lines are flattened into plain objects that hold only what the page needs,
                // including the material and price-unit names, so the serializer never walks the
                // entity graph.
                var inDetailSerializable = result.StockInDetail.Select(p => new { p.Id, p.MaterialId, p.Number, p.Price, p.Amount, p.Memo, p.Material.Name, Unit = p.Material.PriceUnit.Name }).ToList();
                var seri = new JavaScriptSerializer();
                result.StockInDetailString = seri.Serialize(inDetailSerializable);
            }

            // The drop-down lists are filled for both new and existing notes.
            result.DdlType = Com._welnoza.ClientWeb.Common.EnumHelper.GetDdlListWithIntId(typeof(Com._welnoza.ClientWeb.Common.StockInType), true, "");
            result.DdlSupplier = BindSupplier();
            result.DdlPaymentType = BidnStockInPaymentTypeDdl("");
            result.DdlCategry = BindMaterialCategory();
            result.DdlPriceUnit = BindPriceUnitDdl("");
            result.DdlMaterial = Context.Material.Select(p => new SimpleItemList() { ItemValue = p.Id.ToString(), ItemText = p.Name }).ToList();
            // A blank first entry means no material is preselected.
            result.DdlMaterial.Insert(0, new SimpleItemList() { ItemText = "", ItemValue = "" });
            return View(result);
        }

        /// <summary>
        /// 已审核的进货单（只读）
        /// </summary>
        /// <param name="Id">进货单ID</param>
        /// <returns></returns>
        [Permission(PermissionNo = "P0802")]
        [HttpGet]
        public ActionResult StockInDetail(int Id)
        {
            // The entity itself is the view model; an unknown Id throws NoEntityFound instead of
            // rendering.
            var dbStockIn = Context.StockIn.FirstOrDefault(p => p.Id == Id);
            if (dbStockIn == null)
            {
                throw new NoEntityFound();
            }
            return View(dbStockIn);
        }



        /// <summary>
        /// 进货单编辑界面入库
        /// </summary>
        /// <param name="BasicInfo">基本信息</param>
        /// <param name="stockInDetails">具体进货物质信息</param>
        /// <returns></returns>
        [Permission(PermissionNo = "P0802", IsJson = true)]
        [HttpPost]
        public JsonResult StockInAdd(string BasicInfo, string stockInDetails)
        {
            var result = new JsonResult();
            var seri = new JavaScriptSerializer();
            // Detail lines are read straight into entity objects; their Id tells new lines (0)
            // apart from lines that already exist.
            var detaiArr = seri.Deserialize(stockInDetails, typeof(List<StockInDetail>)) as List<StockInDetail>;
            try
            {
                var basicInfo = seri.Deserialize(BasicInfo, typeof(StockInBasicInfo)) as StockInBasicInfo;
                StockIn basic = new StockIn();
                // The note number is produced by GetNewStockInNo from the chosen stock-in time.
                basic.SN = GetNewStockInNo(basicInfo.StockInTime);
                basic.SupplierId = basicInfo.SupplierId;
                basic.Type = basicInfo.Type;
                // Every new note starts unapproved, so stock is untouched until ApproveStockIn
                // runs.
                basic.Status = (int)Common.StockInStatus.未审核;
                basic.Memo = basicInfo.Memo;
                basic.Operator = basicInfo.Operator;
                basic.StockInTime = basicInfo.StockInTime;
                basic.CreateTime = DateTime.Now;
                basic.Creator = GetLoginUser().UserName;
                basic.Amount = basicInfo.RealAmount;
                basic.Discount = basicInfo.Discount.HasValue ? basicInfo.Discount.Value : (decimal?)null;
                basic.MarketAmount = Math.Round(basicInfo.MarketAmount, 2);
                // An optional prepayment is rounded to 2 places and must not exceed Amount. For
                // example, Amount 100 with PrePaid 120 returns flag 1 and saves nothing. Otherwise
                // it is attached to the note as a StockInPayment row.
                if (basicInfo.PrePaid != null)
                {
                    basic.Paid = Math.Round(basicInfo.PrePaid.Value, 2);
                    if (basic.Amount < basic.Paid.Value)
                    {
                        result.Data = new { stockNameRepeatFlag = 1, msg = MSG_Order_Amount_Error };
                        return result;
                    }
                    var pay = new StockInPayment();
                    pay.Amount = Math.Round(basicInfo.PrePaid.Value, 2);
                    pay.Creator = GetLoginUser().UserName;
                    pay.CreateTime = DateTime.Now;
                    pay.Memo = basicInfo.PrePaidMemo;
                    pay.PaymentType = basicInfo.PrePaidPaymentType;
                    basic.StockInPayment.Add(pay);
                }
                // Runs after Paid is set, so the computed payment status already counts the
                // prepayment.
                baseBll.SetStockInPaymentStatus(basic);


                foreach (var detail in detaiArr)
                {
                    // Only lines with Id 0 are added; lines carrying any other Id are skipped for
                    // a new note.
                    if (detail.Id == 0)
                    {
                        StockInDetail mDetail = new StockInDetail()
                        {
                            MaterialId = detail.MaterialId,
                            Number = detail.Number,
                            Price = detail.Price,
                            Amount = detail.Amount,
                            Memo = detail.Memo
                        };
                        basic.StockInDetail.Add(mDetail);
                    }
                }

                // The creation log joins the note's graph, so header, payment, lines and log are
                // inserted by one SaveChanges.
                var log = new StockInLog();
                log.LogTime = DateTime.Now;
                log.LogMessage = MSG_CreateEntrySuccess;
                log.Operator = GetLoginUser().UserName;
                basic.StockInLog.Add(log);

                Context.StockIn.Add(basic);
                Context.SaveChanges();
                // stockNameRepeatFlag 0 tells the page the save worked; 1 comes with a msg
                // explaining the refusal.
                result.Data = new { stockNameRepeatFlag = 0 };
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// 进货单编辑界面更新
        /// </summary>
        /// <param name="BasicInfo">基本信息</param>
        /// <param name="stockInDetails">具体进货物质信息</param>
        /// <returns></returns>
        [Permission(PermissionNo = "P0804", IsJson = true)]
        [HttpPost]
        public JsonResult StockInUpdate(string BasicInfo, string stockInDetails)
        {
            JsonResult result = new JsonResult();

            var seri = new JavaScriptSerializer();
            var basicInfo = seri.Deserialize(BasicInfo, typeof(StockInBasicInfo)) as StockInBasicInfo;
            var detaiArr = seri.Deserialize(stockInDetails, typeof(List<StockInDetail>)) as List<StockInDetail>;
            var orginalStockIn = Context.StockIn.FirstOrDefault(p => p.Id == basicInfo.Id);
            if (orginalStockIn == null)
            {
                result.Data = new { stockNameRepeatFlag = 1, msg = MSG_NoEntityFound };//没有该实体
                return result;
            }

            // The new total may not fall below what is already paid, e.g. Paid 80 with RealAmount
            // 50 is refused. When Paid is null the lifted comparison is false, so the update goes
            // on.
            if (basicInfo.RealAmount < orginalStockIn.Paid)
            {
                result.Data = new { stockNameRepeatFlag = 1, msg = MSG_Order_Amount_Error };
                return result;
            }

            // Must run before Amount is overwritten below, or the old amount is lost; LogGenerate
            // returns null when the amount is unchanged, and then no log row is added.
            var log = LogGenerate(basicInfo.Id, orginalStockIn.Amount, basicInfo.RealAmount);
            if (log != null)
            {
                Context.StockInLog.Add(log);
            }

            orginalStockIn.SupplierId = basicInfo.SupplierId;
            orginalStockIn.Type = basicInfo.Type;
            orginalStockIn.Amount = Math.Round(basicInfo.RealAmount, 2);
            orginalStockIn.Discount = basicInfo.Discount.HasValue ? Math.Round(basicInfo.Discount.Value, 2) : (decimal?)null;
            orginalStockIn.MarketAmount = Math.Round(basicInfo.MarketAmount, 2);
            orginalStockIn.StockInTime = basicInfo.StockInTime;
            orginalStockIn.Operator = basicInfo.Operator;
            orginalStockIn.Memo = basicInfo.Memo;

            // Payment status is recomputed because Amount may have changed while Paid did not.
            baseBll.SetStockInPaymentStatus(orginalStockIn);

            // Merge step: lines with Id 0 are added, and lines whose Id matches one of the note's
            // lines are overwritten. An Id that matches none of them is ignored.
            foreach (var newDetail in detaiArr)
            {
                if (newDetail.Id == 0)//新的detail
                {
                    StockInDetail detail = new StockInDetail()
                    {
                        MaterialId = newDetail.MaterialId,
                        Number = newDetail.Number,
                        Price = newDetail.Price,
                        Amount = newDetail.Amount,
                        Memo = newDetail.Memo
                    };
                    orginalStockIn.StockInDetail.Add(detail);

                }
                else
                {
                    var modifyDetail = orginalStockIn.StockInDetail.FirstOrDefault(p => p.Id == newDetail.Id);
                    if (modifyDetail != null)
                    {
                        modifyDetail.MaterialId = newDetail.MaterialId;
                        modifyDetail.Number = newDetail.Number;
                        modifyDetail.Price = newDetail.Price;
                        modifyDetail.Amount = newDetail.Amount;
                        modifyDetail.Memo = newDetail.Memo;
                    }
                }
            }

            // Lines to delete are collected first, because removing them from the context while
            // enumerating the note's detail collection would change that collection mid-loop.
            var groupNeedRemoveDetail = new List<StockInDetail>();
            foreach (var orginalDetail in orginalStockIn.StockInDetail)
            {
                if (orginalDetail.Id > 0 && detaiArr.FirstOrDefault(p => p.Id == orginalDetail.Id) == null)
                {
                    groupNeedRemoveDetail.Add(orginalDetail);
                }
            }
            foreach (var _groupNeedRemoveDetail in groupNeedRemoveDetail)
            {
                Context.StockInDetail.Remove(_groupNeedRemoveDetail);
            }



            try
            {
                // One SaveChanges stores the log, header changes, edited, added and removed lines
                // together.
                Context.SaveChanges();
                result.Data = new { stockNameRepeatFlag = 0 };
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// 进货单编辑界面弹出的物料信息页面
        /// </summary>
        /// <returns></returns>
        public JsonResult GetGroupedMaterial(int? stockInId, int? stockOutId)
        {
            JsonResult result = new JsonResult();
            // Needed because JsonResult refuses GET requests unless this is set.
            result.JsonRequestBehavior = JsonRequestBehavior.AllowGet;
            result.Data = new
            {
                error = 0,
                materials = GroupedMaterial(stockInId, stockOutId, true, false)
            };

            return result;
        }



        /// <summary>
        /// 进货单批准
        /// </summary>
        /// <returns></returns>
        [Permission(PermissionNo = "P0804", IsJson = true)]
        public JsonResult ApproveStockIn(int Id)
        {
            JsonResult result = new JsonResult();

            var p = Context.StockIn.FirstOrDefault(pp => pp.Id == Id);
            if (p == null)
            {
                result.Data = new { stockNameRepeatFlag = 1, msg = MSG_NoEntityFound };//没有该实体
                return result;
            }
            // Approving twice is refused, so a note's quantities are never added to stock a second
            // time.
            if (p.Status == (int)Common.StockInStatus.已审核)
            {
                result.Data = new { stockNameRepeatFlag = 1, msg = "该进货单已批准" };
                return result;
            }
            p.Status = (int)Common.StockInStatus.已审核;
            var log = new StockInLog() { StockInId = Id, LogTime = DateTime.Now, Operator = GetLoginUser().UserName, LogMessage = "批准进货单" };
            p.StockInLog.Add(log);
            // Adds each line's Number to stock before SaveChanges, so the status, log and stock
            // change are committed together.
            UpdateStockAdd(p);
            Context.SaveChanges();

            result.Data = new { stockNameRepeatFlag = 0, status = Common.StockInStatus.已审核.ToString() };

            return result;
        }

        /// <summary>
        /// 进货单驳回批准
        /// </summary>
        /// <returns></returns>
        [Permission(PermissionNo = "P0804", IsJson = true)]
        public JsonResult UnApproveStockIn(int Id)
        {
            JsonResult result = new JsonResult();
            var p = Context.StockIn.FirstOrDefault(pp => pp.Id == Id);
            if (p == null)
            {
                result.Data = new { stockNameRepeatFlag = 1, msg = MSG_NoEntityFound };//没有该实体
                return result;
            }
            // Only approved notes can be unapproved, which keeps stock deductions paired with
            // earlier additions.
            if (p.Status == (int)Common.StockInStatus.未审核)
            {
                result.Data = new { stockNameRepeatFlag = 1, msg = "该进货单未批准" };
                return result;
            }
            p.Status = (int)Common.StockInStatus.未审核;
            UpdateStockDeduct(p);
            var log = new StockInLog() { StockInId = Id, LogTime = DateTime.Now, Operator = GetLoginUser().UserName, LogMessage = "驳回批准进货单" };
            p.StockInLog.Add(log);
            Context.SaveChanges();
            result.Data = new { stockNameRepeatFlag = 0, status = Common.StockInStatus.未审核.ToString() };

            return result;
        }

        /// <summary>
        /// 出库单审核：出库物料从库存中扣除
        /// </summary>
        public void UpdateStockAdd(StockOut stockOut)
        {
            // Stock-out notes mirror the stock-in overloads: approval passes each quantity
            // negated, and revoking it passes the quantity back as positive.
            foreach (var detail in stockOut.StockOutDetail)
            {
                ChangeStock(detail.MaterialId, -detail.Number);
            }
        }


        /// <summary>
        /// 出库单撤销审核：出库物料退回库存
        /// </summary>
        public void UpdateStockDeduct(StockOut stockOut)
        {
            foreach (var detail in stockOut.StockOutDetail)
            {
                ChangeStock(detail.MaterialId, detail.Number);
            }
        }


        /// <summary>
        /// 进货单批准：进货物料加入库存
        /// </summary>
        public void UpdateStockAdd(StockIn stockIn)
        {
            foreach (var detail in stockIn.StockInDetail)
            {
                ChangeStock(detail.MaterialId, detail.Number);
            }
        }
        /// <summary>
        /// 进货单驳回批准：进货物料从库存中扣回
        /// </summary>
        public void UpdateStockDeduct(StockIn stockIn)
        {
            foreach (var detail in stockIn.StockInDetail)
            {
                ChangeStock(detail.MaterialId, -detail.Number);
            }
        }

        /// <summary>
        /// 物料库存（每个物料一行）增减数量；没有库存行的物料新建一行
        /// </summary>
        private void ChangeStock(int materialId, decimal number)
        {
            // The context's Local cache is checked before the database, so a material appearing on
            // two lines of one note updates the same pending row. This includes a row added
            // earlier in this request and not yet saved. Lines of 3 and 2 for one material give
            // one row changed by 5.
            var stock = Context.Stock.Local.FirstOrDefault(s => s.MaterialId == materialId)
                ?? Context.Stock.FirstOrDefault(s => s.MaterialId == materialId);
            if (stock == null)
            {
                // A material with no stock row gets a new row starting at 0, so its first change
                // sets Number directly.
                stock = new Stock { MaterialId = materialId, Number = 0, InStockTime = DateTime.Now };
                Context.Stock.Add(stock);
            }
            stock.Number += number;
            // Only additions refresh InStockTime; deductions leave the last intake time as it was.
            if (number > 0)
            {
                stock.InStockTime = DateTime.Now;
            }
        }

        /// <summary>
        /// Builds a log only when something changed; only the amount is compared. Entries are
        /// joined with ";", and null is returned when no entry was made.
        /// </summary>
        private StockInLog LogGenerate(int warehouseId, decimal originalAmount, decimal newAmount)
        {
            var log = new StockInLog();
            log.StockInId = warehouseId;
            log.Operator = GetLoginUser().UserName;
            log.LogTime = DateTime.Now;
            log.LogMessage = string.Empty;

            var modifyRecordList = new List<string>();

            if (originalAmount != newAmount)
            {
                // For example, 100 changed to 120 records one entry naming both amounts.
                modifyRecordList.Add(string.Format("金额从 {0}修改到 {1}", originalAmount, newAmount));
            }

            if (modifyRecordList.Count > 0)
            {
                log.LogMessage = string.Join(";", modifyRecordList);
                return log;
            }
            else
                return null;
        }

    }
}
