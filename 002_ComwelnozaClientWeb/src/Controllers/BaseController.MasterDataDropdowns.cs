/*
 * Builds dropdown option lists for customer categories, workflow steps, account titles, suppliers,
 * departments and material categories from tables on Context. Each method filters rows, turns each
 * row into a SimpleItemList with a display name as ItemText and the row key as text in ItemValue,
 * and materializes the list with ToList. It then inserts a prompt item at index 0. The methods
 * share no state beyond reading Context, so they can be called in any order.
 */
using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Database;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class BaseController : Controller
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public List<SimpleItemList> BindCustomerCategory()
        {
            var tbl = Context.CustomerCategory;
            // Only active rows become options. No OrderBy is applied, so the options come in
            // whatever order the source yields the rows.
            var list = tbl.Where(x => x.IsActive).Select(x => new SimpleItemList() { ItemText = x.Name, ItemValue = x.Id.ToString() }).ToList();
            // The prompt is inserted after ToList so that it sits first. Its empty ItemValue lets
            // a posted form tell "nothing chosen" apart from a real id. The returned list is never
            // empty, even when no rows are active.
            list.Insert(0, new SimpleItemList() { ItemValue = string.Empty, ItemText = "請選擇客戶類別" });
            return list;
        }

        /// <summary>
        /// 綁定下拉選單的工作流程步驟
        /// </summary>
        /// <param name="workFlowNo">工作流程編號</param>
        /// <param name="includeFinishedStep">是否包含已結案的工作流程標記</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public List<SimpleItemList> BindWorkFlowStepDdl(int workFlowNo, bool includeFinishedStep = false)
        {
            // The optional IsEndPoint condition below is chained onto this filter before ToList,
            // so both conditions apply together. For example, a workflow with step A and end step
            // B yields the prompt and A by default, and the prompt, A and B when
            // includeFinishedStep is true.
            var tbl = Context.WorkFlowStep.Where(x => x.WorkFlowNo == workFlowNo);

            //判斷是否包含已結案工作流程步驟
            if (!includeFinishedStep)
                tbl = tbl.Where(x => !x.IsEndPoint);//IsEndPoint類似結案

            var list = tbl.Select(x => new SimpleItemList
            {
                ItemText = x.WorkFlowStepName,
                ItemValue = x.WorkFlowStepNo.ToString()
            }).ToList();

            list.Insert(0, new SimpleItemList() { ItemValue = string.Empty, ItemText = "請選擇工作流程步驟" });

            return list;
        }

        /// <summary>
        /// 綁定科目
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public List<SimpleItemList> BindAccountTitle()
        {
            var tbl = Context.AccountTitle;
            // The value is AccountTitleNo rather than an Id, so a posted selection must be matched
            // against AccountTitleNo.
            var list = tbl.Where(x => x.IsActive).Select(x => new SimpleItemList() { ItemText = x.AccountTitleName, ItemValue = x.AccountTitleNo.ToString() }).ToList();
            list.Insert(0, new SimpleItemList() { ItemValue = string.Empty, ItemText = "請選擇科目" });
            return list;
        }

        /// <summary>
        /// 綁定廠商
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public List<SimpleItemList> BindSupplier()
        {
            var tbl = Context.Supplier;
            var list = tbl.Where(x => x.IsActive).Select(x => new SimpleItemList() { ItemText = x.Name, ItemValue = x.Id.ToString() }).ToList();
            list.Insert(0, new SimpleItemList() { ItemValue = string.Empty, ItemText = "請選擇廠商" });
            return list;
        }

        /// <summary>
        /// 綁定與帳單相關聯的廠商
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public List<SimpleItemList> BindStatementSupplier()
        {
            var tbl = Context.Supplier;
            // This reads the same table as BindSupplier but also drops rows flagged
            // IsSystemReserved. A value valid in the BindSupplier list may therefore be missing
            // from this one.
            var list = tbl.Where(x => (x.IsActive && !x.IsSystemReserved)).Select(x => new SimpleItemList() { ItemText = x.Name, ItemValue = x.Id.ToString() }).ToList();
            list.Insert(0, new SimpleItemList() { ItemValue = string.Empty, ItemText = "請選擇廠商" });
            return list;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public List<SimpleItemList> BindDepartment()
        {
            var tbl = Context.Department;
            var list = tbl.Where(x => x.IsActive).Select(x => new SimpleItemList() { ItemText = x.DepartmentName, ItemValue = x.Id.ToString() }).ToList();
            list.Insert(0, new SimpleItemList() { ItemValue = string.Empty, ItemText = "請選擇部門" });
            return list;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public List<SimpleItemList> BindMaterialCategory()
        {
            var tbl = Context.MaterialCategory;
            var list = tbl.Where(x => x.IsActive).Select(x => new SimpleItemList
            {
                ItemText = x.Name,
                ItemValue = x.Id.ToString()
            }).ToList();
            // As in the other binders, index 0 is the empty-valued prompt, so a caller that picks
            // items by position must skip it.
            list.Insert(0, new SimpleItemList() { ItemValue = string.Empty, ItemText = "請選擇產品類別" });
            return list;
        }
    }
}
