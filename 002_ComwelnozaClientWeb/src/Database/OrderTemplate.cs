/*
 * Stores one template text that factory orders, orders and quotations can share.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace Com._welnoza.ClientWeb.Database
{
    //订单模板
    public class OrderTemplate
    {
        /// <summary>
        /// All three collections start as empty HashSets, so adding to them never meets null, and
        /// adding the same instance twice keeps one copy.
        /// </summary>
        public OrderTemplate()
        {
            this.FactoryOrder = new HashSet<FactoryOrder>();
            this.Order = new HashSet<Order>();
            this.Quotation = new HashSet<Quotation>();
        }

        public int TemplateNo { get; set; }
        public string Template { get; set; }
        public System.DateTime CreateDate { get; set; }
        public string Creator { get; set; }
        public virtual ICollection<FactoryOrder> FactoryOrder { get; set; }
        public virtual ICollection<Order> Order { get; set; }
        public virtual ICollection<Quotation> Quotation { get; set; }
    }
}
