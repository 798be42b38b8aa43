/*
 * Holds one log entry for an order, linked both by the OrderNo string and by the Order reference.
 */
using System;
using System.Web;

namespace Com._welnoza.ClientWeb.Database
{
    //订单日志
    public class OrderLog
    {
        public OrderLog()
        {
        }
        public int OrderLogNo { get; set; }

        public string OrderNo { get; set; }

        public string UserName { get; set; }

        public string Operation { get; set; }

        public System.DateTime LogDate { get; set; }

        public bool IsPublic { get; set; }

        /// <summary>
        /// Nothing here filters on IsDeleted or IsPublic, and both start false.
        /// </summary>
        public bool IsDeleted { get; set; }

        public virtual Order Order { get; set; }
    }
}
