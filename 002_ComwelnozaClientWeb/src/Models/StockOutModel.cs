/*
 * Wraps the stock-out database entity in view models for editing and display. StockOutModel adds
 * dropdown sources and string forms of the date and detail rows, and BindFromDbEntity fills its
 * inherited fields from a loaded entity. StockOutInfo adds preformatted text and a flat list of
 * StockOutDetailModel rows for showing one order, while StockOutBasicInfo adds nothing.
 */
using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Database;
using System;
using System.Collections.Generic;
using System.Web;

namespace Com._welnoza.ClientWeb.Models
{
    /// <summary>
    /// 出库单
    /// </summary>
    public class StockOutModel : StockOut
    {

        /// <summary>
        /// 类型列表
        /// </summary>
        public List<SimpleItemList> DdlType { get; set; }

        /// <summary>
        /// 材料类型列表
        /// </summary>
        public List<SimpleItemList> DdlCategry { get; set; }

        /// <summary>
        /// 计量单位
        /// </summary>
        public List<SimpleItemList> DdlPriceUnit { get; set; }

        /// <summary>
        /// 领料人
        /// </summary>
        public List<SimpleItemList> DdlMaterial { get; set; }

        /// <summary>
        /// 出库单详情的json字符
        /// </summary>
        public string StockOutDetailString { get; set; }

        /// <summary>
        /// 出库单日期（字符串）
        /// </summary>
        public string StockOutDateStr { get; set; }

        public string BackURL { get; set; }

        /// <summary>
        /// 根据db实体初始化
        /// </summary>
        /// <param name="order"></param>
        public void BindFromDbEntity(StockOut order)
        {
            // Copies only these eight inherited fields, so any other StockOut field keeps its
            // default, and the dropdown lists and string properties declared here stay null until
            // they are set elsewhere.
            this.Id = order.Id;
            this.SN = order.SN;
            this.Type = order.Type;
            this.Status = order.Status;
            this.Memo = order.Memo;
            this.Operator = order.Operator;
            this.StockOutTime = order.StockOutTime;
            this.StockOutDetail = order.StockOutDetail;
        }
    }

    /// <summary>
    /// 出库单基本信息
    /// </summary>
    public class StockOutBasicInfo:StockOut
    { }

    
    /// <summary>
    /// 出库单
    /// </summary>
    public class StockOutInfo : StockOut
    {
        /// <summary>
        /// 操作历史
        /// </summary>
        public string History { get; set; }

        /// <summary>
        /// Nothing in this class fills these text forms of status, type and times, so they stay
        /// null until assigned.
        /// </summary>
        public string StatusDescription { get; set; }

        public string TypeDescription { get; set; }

        public string StockOutTimeString { get; set; }

        public string CreatedTimeString { get; set; }

        /// <summary>
        /// Each row keeps only name, unit, quantity and memo, with no ids to map it back to a
        /// stock-out detail.
        /// </summary>
        public List<StockOutDetailModel> Details { get; set; }
    }

    public class StockOutDetailModel
    {
        /// <summary>
        /// 材料名称
        /// </summary>
        public string MaterialName { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        public string UnitName { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Number { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Memo { get; set; }
    }
}
