/*
 * Holds one text memo on an order, keyed by MemoNo and linked through OrderNo and the Order
 * reference.
 */
using System;
using System.Web;

namespace Com._welnoza.ClientWeb.Database
{
    //订单备注
    public class OrderMemo
    {
        public OrderMemo()
        {
        }
        public int MemoNo { get; set; }

        public string OrderNo { get; set; }

        public string Memo { get; set; }

        public string Creator { get; set; }

        /// <summary>
        /// Stays DateTime.MinValue until it is set.
        /// </summary>
        public System.DateTime Createtime { get; set; }

        public virtual Order Order { get; set; }
    }
}
