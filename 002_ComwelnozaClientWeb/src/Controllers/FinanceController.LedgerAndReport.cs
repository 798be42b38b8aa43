/*
 * Deletes a company ledger entry and reports the outcome as a JSON status, builds a filtered query
 * over active ledger entries, and renders the financial report page. GetCompanyAccount composes
 * its filters one at a time, adding each only when its input is non-empty, and returns an ordered
 * IQueryable that runs only when enumerated. Report fills in defaults for a missing date range and
 * flags, passes them to GetReport, then copies the inputs onto the returned model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using System.Data.Entity;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Model;
using Com._welnoza.ClientWeb.Utilities;
using System.Transactions;
namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class FinanceController : BaseController
    {

        [HttpPost]
        [Permission(PermissionNo = "P0414", IsJson = true)]
        public JsonResult DeleteCompanyAccount(int CompanyAccountNo)
        {
            JsonResult result = new JsonResult();
            string tips = string.Empty;
            var cp = Context.CompanyAccount.FirstOrDefault(c => c.CompanyAccountNo == CompanyAccountNo);
            // An unknown key yields Status 1 with a message; success yields Status 0 only after
            // the save completes.
            if (cp == null)
            {
                result.Data = new { Status = 1, Msg = BaseController.MSG_NoEntityFound };
                return result;
            }
            // This removes the row itself rather than clearing IsActive, the flag
            // GetCompanyAccount filters on.
            Context.CompanyAccount.Remove(cp);
            Context.SaveChanges();
            result.Data = new { Status = 0 };
            return result;
        }

        

        /// <summary>
        /// 获取会计账本
        /// </summary>
        /// <param name="accountTitleNo"></param>
        /// <param name="title"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="body"></param>
        /// <param name="userName"></param>
        /// <returns></returns>
        private IQueryable<CompanyAccountInfo> GetCompanyAccount(string accountTitleNo, string title, string startDate, string endDate, string body, string userName)
        {
            // Only active rows are kept, and the projection flattens the account title's type and
            // name so later filters can test them directly.
            var info = Context.CompanyAccount.Where(t => t.IsActive).Select(t => new CompanyAccountInfo
            {
                CompanyAccountNo = t.CompanyAccountNo,
                Createtime = t.Createtime,
                Creator = t.Creator,
                AccountTitleType = t.AccountTitle.AccountTitleType,
                TransactionDate = t.TransactionDate,
                AutoMemo = t.AutoMemo,
                Memo = t.Memo,
                AccountTitleNo = t.AccountTitleNo,
                Amount = t.Amount,

                AccountTitleName = t.AccountTitle.AccountTitleName,

            });
            //搜索条件
            if (!string.IsNullOrEmpty(startDate))
            {
                // DateTime.Parse throws on an unparseable string, and nothing here catches it.
                DateTime sd = DateTime.Parse(startDate);
                info = info.Where(t => t.TransactionDate >= sd);
            }
            if (!string.IsNullOrEmpty(endDate))
            {
                DateTime ed = DateTime.Parse(endDate);
                // Moves the bound to the last millisecond of the given day, so an endDate of day D
                // becomes D 23:59:59.999 and entries at any time on D still match.
                ed = ed.AddDays(1);
                ed = ed.AddMilliseconds(-1);
                info = info.Where(t => t.TransactionDate <= ed);
            }
            if (!string.IsNullOrEmpty(accountTitleNo))
            {
                // int.Parse throws if the title number is not numeric.
                int kmId = int.Parse(accountTitleNo);
                info = info.Where(t => t.AccountTitleNo == kmId);
            }
            if (!string.IsNullOrEmpty(title))
            {
                info = info.Where(t => t.AccountTitleType == title);
            }
            if (!string.IsNullOrEmpty(body))
            {
                // A row matches if the text appears in either its memo or its account title name.
                info = info.Where(t => t.Memo.Contains(body) || t.AccountTitleName.Contains(body));
            }
            if (!string.IsNullOrEmpty(userName))
            {
                info = info.Where(t => t.Creator.Contains(userName));
            }
            // Newest transactions come first.
            var query = info.OrderByDescending(t => t.TransactionDate);
            return query;
        }



        /// <summary>
        /// 财务报表
        /// </summary>
        /// <param name="sb"></param>
        /// <param name="se"></param>
        /// <param name="sd"></param>
        /// <param name="sf"></param>
        /// <param name="so"></param>
        /// <param name="ss"></param>
        /// <returns></returns>
        [Permission(PermissionNo = "P0403")]
        [Authorization()]
        public ActionResult Report(string sb, string se, bool? sd, bool? sf, bool? so, bool? ss)
        {
            #region 初始化参数
            //开始结束日期 默认取当年年初至当前系统日期
            if (string.IsNullOrEmpty(sb))
            {
                // With no start date, the range starts on January 1 of the current year. With no
                // end date, it runs through today.
                sb = string.Format("{0}-01-01", DateTime.Now.Year);
            }
            if (string.IsNullOrEmpty(se))
            {
                se = DateTime.Now.ToString("yyyy-MM-dd");
            }
            // sf, so and ss default to true. sd gets no default and is not passed to GetReport. It
            // only reaches the model.
            if (!sf.HasValue) { sf = true; }
            if (!so.HasValue) { so = true; }
            if (!ss.HasValue) { ss = true; }
            #endregion

            var model = GetReport(sb, se, sf.Value, so.Value, ss.Value);
            #region 传参
            // Writing the effective values back lets the view show the defaults that were actually
            // applied.
            model.sb = sb;
            model.se = se;
          
            model.sd = sd;
            model.sf = sf;
            model.so = so;
            model.ss = ss;
            #endregion

            return View(model);
        }
    }
}
