/*
 * Serves the finance screens: keeping the list of account titles, and recording money-in and
 * money-out entries against those titles. Each action reads or writes through the shared Context.
 * Actions that add or change a row write the logged-in user's name and the current time into it,
 * and append a readable line to its AutoMemo audit text. Update actions load the stored row by its
 * number, compare it field by field to build a change list, copy the posted values over it and
 * save once. JSON actions reply with a resCode and, when the row is missing, a resMessage.
 */
using Com._welnoza.ClientWeb.Controllers.FilterHandles;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Models.ClientSide;
using Com._welnoza.ClientWeb.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using MvcPager;

namespace Com._welnoza.ClientWeb.Controllers
{
    /// <summary>
    /// 財務管理
    /// </summary>
    [Authorization]
    public partial class FinanceController : BaseController
    {
        #region 會計科目維護
        /// <summary>
        /// 會計科目
        /// </summary>
        /// <returns></returns>
        [Permission(PermissionNo = "P0401")]
        public ActionResult AccountTitle()
        {
            // Loads every account title, active or not, with no filter or paging; the view gets
            // the whole table.
            List<AccountTitle> list = Context.AccountTitle.ToList();
            return View(list);
        }

        /// <summary>
        /// 新增會計科目
        /// </summary>
        /// <returns></returns>
        [Permission(PermissionNo = "P0401", IsJson = true)]
        [HttpPost]
        public JsonResult AddAccountTitle(AccountTitle accountTitle)
        {
            JsonResult result = new JsonResult();
            String error = String.Empty;

            // AutoMemo starts as a single "added" line built from the current time and the user
            // name. Later updates append to it, so the text grows as a history of the row.
            accountTitle.AutoMemo = String.Format(Lang.AddAutoMemo, DateTime.Now.ToString(Miscellaneous.DisplayDateFormat), GetLoginUser().UserName);
            accountTitle.Creator = GetLoginUser().UserName;
            accountTitle.Createtime = DateTime.Now;

            try
            {
                // Nothing here checks for duplicate names or numbers. Any error from SaveChanges
                // is rethrown to MVC rather than turned into a resFail reply.
                Context.AccountTitle.Add(accountTitle);
                Context.SaveChanges();
                result.Data = new
                {
                    resCode = Miscellaneous.ResponseSuccess
                };
            }
            catch (Exception e)
            {
                throw e;
            }

            return result;
        }

        /// <summary>
        /// 修改會計科目
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Permission(PermissionNo = "P0401", IsJson = true)]
        public JsonResult UpdateAccountTitle(AccountTitle accountTitle)
        {
            JsonResult result = new JsonResult();
            String error = String.Empty;

            // Matches on the posted AccountTitleNo. When no row matches, nothing is saved and the
            // caller gets ResponseFail with MSG_NoEntityFound.
            AccountTitle accountTitleModify = Context.AccountTitle.Where(item => item.AccountTitleNo == accountTitle.AccountTitleNo).FirstOrDefault();
            if (accountTitleModify == null)
            {
                result.Data = new
                {
                    resCode = Miscellaneous.ResponseFail,
                    resMessage = MSG_NoEntityFound
                };
            }
            else
            {
                // Each changed field appends one formatted "old to new" entry, so with two changed
                // fields this string holds two entries in field order: name, type, active.
                String changeList = String.Empty;

                if (accountTitleModify.AccountTitleName != accountTitle.AccountTitleName)
                {
                    changeList += String.Format(Lang.UpdateAutoMemoFieldChanged, accountTitleModify.AccountTitleName, accountTitle.AccountTitleName);
                }
                if (accountTitleModify.AccountTitleType != accountTitle.AccountTitleType)
                {
                    // Types are logged as readable labels from GetInType, not as raw codes.
                    changeList += String.Format(Lang.UpdateAutoMemoFieldChanged, GetInType(accountTitleModify.AccountTitleType), GetInType(accountTitle.AccountTitleType));
                }
                if (accountTitleModify.IsActive != accountTitle.IsActive)
                {
                    changeList += String.Format(Lang.UpdateAutoMemoFieldChanged, GetIsActive(accountTitleModify.IsActive), GetIsActive(accountTitle.IsActive));
                }

                accountTitleModify.AccountTitleName = accountTitle.AccountTitleName;
                // Memo is overwritten here but never compared, so a memo-only edit saves without
                // adding an AutoMemo line.
                accountTitleModify.Memo = accountTitle.Memo;
                accountTitleModify.AccountTitleType = accountTitle.AccountTitleType;
                accountTitleModify.IsActive = accountTitle.IsActive;
                // The audit line is appended only when at least one tracked field differs; an
                // unchanged submit adds no history.
                if (changeList.Length > 0)
                {
                    // Removes the final character of the combined entries before they go into the
                    // UpdateAutoMemo line.
                    changeList = changeList.Substring(0, changeList.Length - 1);
                    accountTitleModify.AutoMemo += String.Format(Lang.UpdateAutoMemo, DateTime.Now.ToString(Miscellaneous.DisplayDateFormat), GetLoginUser().UserName, changeList);
                }
                // The row was loaded through Context and is tracked, so changing its properties is
                // enough; no Attach or Update call is needed before saving.
                Context.SaveChanges();

                result.Data = new
                {
                    resCode = Miscellaneous.ResponseSuccess
                };
            }

            return result;
        }

        /// <summary>
        /// 取得存財狀態
        /// </summary>
        /// <param name="accountTitle"></param>
        /// <returns></returns>
        private String GetInType(String accountTitle)
        {
            // Only an exact match with _AccountItemType1 gives the "in" label. Any other value,
            // null included, is shown as "out".
            if (accountTitle == DataFilters._AccountItemType1)
            {
                return Lang.AccountTitleTypeIn;
            }

            return Lang.AccountTitleTypeOut;
        }

        /// <summary>
        /// 取得是否啟用
        /// </summary>
        /// <param name="isActive"></param>
        /// <returns></returns>
        private String GetIsActive(Boolean isActive)
        {
            // Turns the flag into a display label for the AutoMemo change entries.
            if (isActive)
            {
                return Lang.AccountTitleIsActive;
            }

            return Lang.AccountTitleIsInActive;
        }

        /// <summary>
        /// 刪除會計科目
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Permission(PermissionNo = "P0401", IsJson = true)]
        public JsonResult DeleteAccountTitle(int AccountTitleNo)
        {
            JsonResult result = new JsonResult();
            String error = String.Empty;

            // A missing number gives ResponseFail rather than an exception, the same as in the
            // update action.
            AccountTitle accountTitle = Context.AccountTitle.Where(item => item.AccountTitleNo == AccountTitleNo).FirstOrDefault();
            if (accountTitle == null)
            {
                result.Data = new
                {
                    resCode = Miscellaneous.ResponseFail,
                    resMessage = MSG_NoEntityFound
                };
            }
            else
            {
                // The row is removed for good, not deactivated.
                Context.AccountTitle.Remove(accountTitle);
                Context.SaveChanges();

                result.Data = new
                {
                    resCode = Miscellaneous.ResponseSuccess
                };
            }

            return result;
        }

        /// <summary>
        /// 取得會計科目
        /// </summary>
        /// <param name="AccountTitleNo"></param>
        /// <returns></returns>
        [Permission(PermissionNo = "P0401", IsJson = true)]
        public JsonResult GetAccountTitle(int AccountTitleNo)
        {
            JsonResult result = new JsonResult();
            // MVC refuses JSON replies to GET requests unless AllowGet is set. This action has no
            // HttpPost attribute, so it is meant to be called with GET.
            result.JsonRequestBehavior = JsonRequestBehavior.AllowGet;
            AccountTitle accountTitle = Context.AccountTitle.Where(item => item.AccountTitleNo == AccountTitleNo).FirstOrDefault();
            if (accountTitle == null)
            {
                result.Data = new
                {
                    resCode = Miscellaneous.ResponseFail,
                    resMessage = MSG_NoEntityFound
                };
            }
            else
            {
                // Only these six fields are copied into a fresh object. Creator and Createtime are
                // left at their defaults in the reply.
                result.Data = new AccountTitle()
                {
                    AccountTitleName = accountTitle.AccountTitleName,
                    AccountTitleNo = accountTitle.AccountTitleNo,
                    Memo = accountTitle.Memo,
                    AutoMemo = accountTitle.AutoMemo,
                    IsActive = accountTitle.IsActive,
                    AccountTitleType = accountTitle.AccountTitleType
                };
            }

            return result;
        }

        #endregion

        #region 存提紀錄

        /// <summary>
        /// 存提紀錄
        /// </summary>
        /// <returns></returns>
        [Permission(PermissionNo = "P0402")]
        [Authorization]
        public ActionResult InAndOut(String km,String kl ,String sb, String se,String sk,String sUserName, String page)
        {
            CompanyAccountList companyAccountList = new CompanyAccountList();

            // Fills the two drop-down lists the view uses for filtering and editing.
            companyAccountList.DdlAccountTitle = this.BindAccountTitle();
            companyAccountList.DdlAccountType = this.BindAccountTitleType();

            // The page parameter is turned into the current page and page size used for slicing
            // below.
            PagerConfig pagerConfig = GetPagerConfig(page);

            // The raw filter strings are stored under named keys so the view can carry them into
            // pager links. Null values are stored as they are.
            companyAccountList.RouterDirectory.Add(PublicsRouterDirectoryParam.Amount, km);
            companyAccountList.RouterDirectory.Add(PublicsRouterDirectoryParam.Amount2, kl);
            companyAccountList.RouterDirectory.Add(PublicsRouterDirectoryParam.StartDate, sb);
            companyAccountList.RouterDirectory.Add(PublicsRouterDirectoryParam.EndDate, se);
            companyAccountList.RouterDirectory.Add(PublicsRouterDirectoryParam.Key, sk);
            companyAccountList.RouterDirectory.Add(PublicsRouterDirectoryParam.UserName, sUserName);

            // The filtering itself happens in the six-string GetCompanyAccount overload, which
            // takes the same arguments in the same order.
            var list = GetCompanyAccount(km, kl, sb, se, sk, sUserName);
            // Totals are summed over the whole filtered result, not just the page shown. Rows
            // whose type is neither _AccountItemType1 nor _AccountItemType2 count in neither
            // total.
            companyAccountList.TotalIn = list.Where(item => item.AccountTitleType == DataFilters._AccountItemType1)
                .Sum(item => (Double?)item.Amount);
            companyAccountList.TotalOut = list.Where(item => item.AccountTitleType == DataFilters._AccountItemType2)
                .Sum(item => (Double?)item.Amount);

            // The nullable cast lets the sum come back as null, for example when no rows match.
            // These lines turn null into 0 so that .Value below cannot fail.
            companyAccountList.TotalIn = companyAccountList.TotalIn.HasValue ? companyAccountList.TotalIn : 0;
            companyAccountList.TotalOut = companyAccountList.TotalOut.HasValue ? companyAccountList.TotalOut : 0;

            // Rounds to two decimals, so 1234.5678 shows as 1234.57.
            companyAccountList.TotalIn = Math.Round(companyAccountList.TotalIn.Value, 2);
            companyAccountList.TotalOut = Math.Round(companyAccountList.TotalOut.Value, 2);

            // The count is taken over the full filtered set before paging, so the pager can work
            // out the number of pages.
            pagerConfig.TotalRecord = list.Count();
            // Cuts out one page from the filtered set, using the page number and page size from
            // pagerConfig.
            companyAccountList.InAndOutList = list.ToPagedList(pagerConfig.CurrentPage, pagerConfig.PageSize);
            companyAccountList.PagerConfig = pagerConfig;
            return View(companyAccountList);
        }

        /// <summary>
        /// 新增財務記錄
        /// </summary>
        /// <returns></returns>
        [Permission(PermissionNo = "P0412", IsJson = true)]
        [HttpPost]
        public JsonResult AddCompanyAccount(CompanyAccount companyAccount)
        {
            JsonResult result = new JsonResult();
            String error = String.Empty;

            // The stamping matches AddAccountTitle. In addition, a new entry is always created
            // active, whatever value was posted.
            companyAccount.AutoMemo = String.Format(Lang.AddAutoMemo, DateTime.Now.ToString(Miscellaneous.DisplayDateFormat), GetLoginUser().UserName);
            companyAccount.Creator = GetLoginUser().UserName;
            companyAccount.Createtime = DateTime.Now;
            companyAccount.IsActive = true;

            try
            {
                Context.CompanyAccount.Add(companyAccount);
                Context.SaveChanges();
                result.Data = new
                {
                    resCode = Miscellaneous.ResponseSuccess
                };
            }
            catch (Exception e)
            {
                throw e;
            }

            return result;
        }

        /// <summary>
        /// 取得財務記錄
        /// </summary>
        /// <param name="CompanyAccountNo"></param>
        /// <returns></returns>
        [Permission(PermissionNo = "P0402", IsJson = true)]
        public JsonResult GetCompanyAccount(int CompanyAccountNo)
        {
            JsonResult result = new JsonResult();
            result.JsonRequestBehavior = JsonRequestBehavior.AllowGet;
            // Reads a single record for the edit dialog; a missing number gives ResponseFail.
            CompanyAccount companyAccount = Context.CompanyAccount.Where(item => item.CompanyAccountNo == CompanyAccountNo).FirstOrDefault();
            if (companyAccount == null)
            {
                result.Data = new
                {
                    resCode = Miscellaneous.ResponseFail,
                    resMessage = MSG_NoEntityFound
                };
            }
            else
            {
                // The date is sent pre-formatted in DisplayDateFormat as TransactionDateStr, so
                // the client receives a display string rather than a serialized DateTime.
                result.Data = new CompanyAccountInfo()
                {
                    TransactionDateStr = companyAccount.TransactionDate.ToString(Miscellaneous.DisplayDateFormat),
                    CompanyAccountNo = companyAccount.CompanyAccountNo,
                    AccountTitleNo = companyAccount.AccountTitleNo,
                    Amount = companyAccount.Amount,
                    Memo = companyAccount.Memo,
                    AutoMemo = companyAccount.AutoMemo

                };
            }

            return result;
        }

        /// <summary>
        /// 修改財務記錄
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Permission(PermissionNo = "P0413", IsJson = true)]
        public JsonResult UpdateCompanyAccount(CompanyAccount companyAccount)
        {
            JsonResult result = new JsonResult();
            String error = String.Empty;

            // Editing needs permission P0413, separate from P0412 for adding and P0402 for
            // viewing.
            CompanyAccount companyAccountModify = Context.CompanyAccount.Where(item => item.CompanyAccountNo == companyAccount.CompanyAccountNo).FirstOrDefault();
            if (companyAccountModify == null)
            {
                result.Data = new
                {
                    resCode = Miscellaneous.ResponseFail,
                    resMessage = MSG_NoEntityFound
                };
            }
            else
            {
                String changeList = String.Empty;

                if (companyAccountModify.AccountTitleNo != companyAccount.AccountTitleNo)
                {
                    // The old name comes from the tracked row's AccountTitle navigation property.
                    // The new name is looked up by number, and that lookup gives an empty string
                    // if the new number does not exist.
                    changeList += String.Format(Lang.UpdateAutoMemoFieldChanged, companyAccountModify.AccountTitle.AccountTitleName, GetAccountTitleName(companyAccount.AccountTitleNo));
                }
                if (companyAccountModify.Amount != companyAccount.Amount)
                {
                    // Amounts go into the memo through the format's default number formatting,
                    // with no rounding applied here.
                    changeList += String.Format(Lang.UpdateAutoMemoFieldChanged, companyAccountModify.Amount, companyAccount.Amount);
                }
                if (companyAccountModify.TransactionDate != companyAccount.TransactionDate)
                {
                    // Dates are compared as full DateTime values. A change in time of day only can
                    // therefore log an entry whose two formatted dates look the same.
                    changeList += String.Format(Lang.UpdateAutoMemoFieldChanged, companyAccountModify.TransactionDate.ToString(Miscellaneous.DisplayDateFormat), companyAccount.TransactionDate.ToString(Miscellaneous.DisplayDateFormat));
                }

                // IsActive, Creator and Createtime are not copied, so an edit cannot change them.
                companyAccountModify.AccountTitleNo = companyAccount.AccountTitleNo;
                companyAccountModify.Memo = companyAccount.Memo;
                companyAccountModify.Amount = companyAccount.Amount;
                companyAccountModify.TransactionDate = companyAccount.TransactionDate;
                // As with account titles, a memo-only edit saves without adding an AutoMemo line.
                if (changeList.Length > 0)
                {
                    changeList = changeList.Substring(0, changeList.Length - 1);
                    companyAccountModify.AutoMemo += String.Format(Lang.UpdateAutoMemo, DateTime.Now.ToString(Miscellaneous.DisplayDateFormat), GetLoginUser().UserName, changeList);
                }
                Context.SaveChanges();

                result.Data = new
                {
                    resCode = Miscellaneous.ResponseSuccess
                };
            }

            return result;
        }

        /// <summary>
        /// Looks up a title's name by number for the change log, and returns an empty string when
        /// no title has that number.
        /// </summary>
        private String GetAccountTitleName(int no)
        {
            AccountTitle accountTitle = Context.AccountTitle.Where(item => item.AccountTitleNo == no).FirstOrDefault();
            if (accountTitle == null)
            {
                return "";
            }

            return accountTitle.AccountTitleName;
        }

        #endregion
    }
}
