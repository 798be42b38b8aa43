/*
 * Builds the value/text option lists that views bind to drop-down selectors, as part of the shared
 * controller base class. Some lists are fixed in code, and the others are filled from
 * MaterialService, FactoryService or UserService queries and mapped into SimpleItemList items.
 * Each method builds and returns a new list on every call, with no shared state and no required
 * call order. Only FactoryOrderTypeList takes an argument, and it returns an empty list when no
 * factory number is given.
 */
using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Database;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.UI;
using Com._welnoza.ClientWeb.Controllers;
using System.Security.Cryptography;
using System.Net.Mail;

namespace Com._welnoza.ClientWeb.Controllers
{
    /// <summary>
    /// 基础控制器类
    /// </summary>
    public partial class BaseController : Controller
    {
        #region 生成数据列表

        /// <summary>
        /// 原料类型下拉列表
        /// </summary>
        /// <returns>原料类型下拉列表</returns>
        public List<SimpleItemList> MaterialClassList()
        {
            var list = new List<SimpleItemList>();
            // In these fixed lists the value and the text are the same constant, so a posted form
            // value is the displayed label itself and not a separate code.
            list.Add(new SimpleItemList { ItemValue = MaterialClass.D, ItemText = MaterialClass.D });
            list.Add(new SimpleItemList { ItemValue = MaterialClass.Z, ItemText = MaterialClass.Z });
            list.Add(new SimpleItemList { ItemValue = MaterialClass.P, ItemText = MaterialClass.P });
            list.Add(new SimpleItemList { ItemValue = MaterialClass.Y, ItemText = MaterialClass.Y });
            return list;
        }

        /// <summary>
        /// 包装形式下拉列表
        /// </summary>
        /// <returns>包装形式下拉列表</returns>
        public List<SimpleItemList> PackingTypeList()
        {
            var list = new List<SimpleItemList>();
            list.Add(new SimpleItemList { ItemValue = PackingType.NB, ItemText = PackingType.NB });
            list.Add(new SimpleItemList { ItemValue = PackingType.SG, ItemText = PackingType.SG });
            list.Add(new SimpleItemList { ItemValue = PackingType.ZB, ItemText = PackingType.ZB });
            return list;
        }

        /// <summary>
        /// 承运商下拉列表
        /// </summary>
        /// <returns>承运商下拉列表</returns>
        public List<SimpleItemList> CarriersList()
        {
            var list = new List<SimpleItemList>();
            // Carrier names are literal strings used as both value and text, so a change here also
            // changes the value stored by any form that posts them.
            list.Add(new SimpleItemList { ItemValue = "宁海自备", ItemText = "宁海自备" });
            list.Add(new SimpleItemList { ItemValue = "宁海外协", ItemText = "宁海外协" });
            list.Add(new SimpleItemList { ItemValue = "宁海商物", ItemText = "宁海商物" });
            return list;
        }

        /// <summary>
        /// 运输类型下拉列表
        /// </summary>
        /// <returns>运输类型下拉列表</returns>
        public List<SimpleItemList> TransportTypeList()
        {
            var list = new List<SimpleItemList>();
            list.Add(new SimpleItemList { ItemValue = "汽运", ItemText = "汽运" });
            list.Add(new SimpleItemList { ItemValue = "水运", ItemText = "水运" });
            return list;
        }

        /// <summary>
        /// 装卸方式下拉列表
        /// </summary>
        /// <returns>装卸方式下拉列表</returns>
        public List<SimpleItemList> LoadTypeList()
        {
            var list = new List<SimpleItemList>();
            list.Add(new SimpleItemList { ItemValue = "机械", ItemText = "机械" });
            list.Add(new SimpleItemList { ItemValue = "人力", ItemText = "人力" });
            return list;
        }

        /// <summary>
        /// 材料字典表
        /// </summary>
        /// <returns>材料字典表</returns>
        public List<SimpleItemList> MaterialList()
        {
            var list = new List<SimpleItemList>();
            // The empty list from the previous line is replaced by this projection. Items follow
            // the order of the service results, and Id is turned into a string because ItemValue
            // holds strings throughout.
            QueryResult<Material> materials = MaterialService.SearchMaterialList();
            list = materials.Results.Select(m => new SimpleItemList { ItemText = m.Name, ItemValue = m.Id.ToString() }).ToList();
            return list;
        }

        /// <summary>
        /// 工厂下拉列表
        /// </summary>
        /// <returns>工厂下拉列表</returns>
        public List<SimpleItemList> FactoryList()
        {
            var list = new List<SimpleItemList>();
            QueryResult<Factory> factoryResults = FactoryService.SearchFactoryList();
            // The value is FactoryNo, not the row's position. The text adds SearchKey in
            // parentheses only when it is non-empty: name "A" with key "B" gives "A(B)", and a
            // null or empty key gives just "A".
            list = factoryResults.Results.Select(m => new SimpleItemList
            {
                ItemText = string.IsNullOrEmpty(m.SearchKey) ? m.FactoryName : string.Format("{0}({1})", m.FactoryName, m.SearchKey),
                ItemValue = m.FactoryNo.ToString()
            }).ToList();
            return list;
        }

        /// <summary>
        /// 运输状态下拉列表
        /// </summary>
        public List<SimpleItemList> DeliveryStatusList()
        {
            var list = new List<SimpleItemList>();
            // Delivery statuses use the numeric codes 0, 1 and 2 as string values, so a status
            // outside this range has no entry to select.
            list.Add(new SimpleItemList { ItemText = "未打印", ItemValue = "0" });
            list.Add(new SimpleItemList { ItemText = "已打印", ItemValue = "1" });
            list.Add(new SimpleItemList { ItemText = "已作废", ItemValue = "2" });
            return list;
        }

        /// <summary>
        /// 审核状态下拉列表
        /// </summary>
        public List<SimpleItemList> CheckStatusList()
        {
            var list = new List<SimpleItemList>();
            // Audit statuses reuse the codes 0 to 2 with their own labels, so the same code means
            // different things in this list and in the delivery list.
            list.Add(new SimpleItemList { ItemText = "未审核", ItemValue = "0" });
            list.Add(new SimpleItemList { ItemText = "审核成功", ItemValue = "1" });
            list.Add(new SimpleItemList { ItemText = "审核失败", ItemValue = "2" });
            return list;
        }

        #endregion

        /// <summary>
        /// 销售厂区下拉列表
        /// </summary>
        /// <returns>销售厂区下拉列表</returns>
        public List<SimpleItemList> FromUnitList()
        {
            var list = new List<SimpleItemList>();
            // The service returns id/name pairs, and the integer id becomes the option value.
            QueryResult<IdNameItem<int, string>> factoryResults = FactoryService.SearchFromUnitList();
            list = factoryResults.Results.Select(m => new SimpleItemList
            {
                ItemText = m.Name,
                ItemValue = m.Id.ToString()
            }).ToList();
            return list;
        }


        /// <summary>
        /// 生成工厂订单类型下拉框
        /// </summary>
        /// <returns>工厂订单类型下拉列表</returns>
        public List<SimpleItemList> FactoryOrderTypeList(int? factoryNo)
        {
            var list = new List<SimpleItemList>();
            // A null factory number skips the query and returns the empty list made above, so a
            // view with no factory chosen gets no order types.
            if (factoryNo != null)
            {
                // The cast to int comes after the null check and only runs for a given factory
                // number.
                QueryResult<IdNameAdditionItem<int, string, int>> factoryResults = FactoryService.SearchFactoryOrderTypeList((int)factoryNo);
                // Besides id and name, each item carries its extra integer in Addition1 as a
                // string, which a view can read alongside the selected value.
                list = factoryResults.Results.Select(m => new SimpleItemList
                {
                    ItemText = m.Name,
                    ItemValue = m.Id.ToString(),
                    Addition1 = m.Addition1.ToString()
                }).ToList();
            }
            return list;
        }

        /// <summary>
        /// 用户下拉列表
        /// </summary>
        /// <returns>用户下拉列表</returns>
        public List<SimpleItemList> UserList()
        {
            var list = new List<SimpleItemList>();
            // The query is called with an empty string argument, and every returned user becomes
            // an option with UserName as text and UserId as value.
            QueryResult<User> results = UserService.SearchUserList(string.Empty);
            list = results.Results.Select(m => new SimpleItemList
            {
                ItemText = m.UserName,
                ItemValue = m.UserId.ToString()
            }).ToList();
            return list;
        }

        /// <summary>
        /// 合同状态下拉列表
        /// </summary>
        public List<SimpleItemList> ContractStatusList()
        {
            var list = new List<SimpleItemList>();
            // Contract statuses run from code 0 to 3 as string values, in the order they are
            // listed here.
            list.Add(new SimpleItemList { ItemText = "编辑", ItemValue = "0" });
            list.Add(new SimpleItemList { ItemText = "提交", ItemValue = "1" });
            list.Add(new SimpleItemList { ItemText = "审批通过", ItemValue = "2" });
            list.Add(new SimpleItemList { ItemText = "审批未通过", ItemValue = "3" });
            return list;
        }
    }
}
