/*
 * Models a login account tied to one Employee, holding credentials, admin and permission settings,
 * auto-login data and a token, plus collections of the factory orders, orders, order flows, order
 * users, quotations and to-dos linked to it. The constructor gives all six collections an empty
 * HashSet, so a new User never exposes a null list, while Employee is left unset and stays null
 * until assigned.
 */
namespace Com._welnoza.ClientWeb.Database
{
    using System;
    using System.Collections.Generic;
    
    public partial class User
    {
        public User()
        {
            this.FactoryOrder = new HashSet<FactoryOrder>();
            this.Order = new HashSet<Order>();
            this.OrderFlow = new HashSet<OrderFlow>();
            this.OrderUser = new HashSet<OrderUser>();
            this.Quotation = new HashSet<Quotation>();
            this.ToDo = new HashSet<ToDo>();
        }

        public string LoginId { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public bool IsActive { get; set; }
        public bool IsAdmin { get; set; }
        public string Permissions { get; set; }
        /// <summary>
        /// Nullable, so null stands for no recorded login time, unlike CreateTime-style fields
        /// elsewhere that always hold a value.
        /// </summary>
        public Nullable<System.DateTime> LastLoginTime { get; set; }
        public bool AutoGenerateUserId { get; set; }
        public string AutoLoginGUID { get; set; }
        public Nullable<System.DateTime> AutoLoginLastDate { get; set; }
        public string Token { get; set; }
        public int UserId { get; set; }
        public int EmployeeId { get; set; }
        public string GUID { get; set; }
        public virtual Employee Employee { get; set; }
        public virtual ICollection<FactoryOrder> FactoryOrder { get; set; }
        public virtual ICollection<Order> Order { get; set; }
        public virtual ICollection<OrderFlow> OrderFlow { get; set; }
        public virtual ICollection<OrderUser> OrderUser { get; set; }
        public virtual ICollection<Quotation> Quotation { get; set; }
        public virtual ICollection<ToDo> ToDo { get; set; }
    }
}
