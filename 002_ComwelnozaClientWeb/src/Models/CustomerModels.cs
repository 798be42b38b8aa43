/*
 * Plain data models that hold lists, filter values, dropdown options and totals for customers,
 * deposits, contacts, company income and expense entries, and order performance. The four list
 * models derive from PagerModel and have only auto-properties and empty constructors, so their
 * collections stay null until a caller assigns them. Only OrderPerformanceModel creates its lists
 * itself.
 */
using System.Collections.Generic;
using System.Web;
using System.Data.Entity;

using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Common;

namespace Com._welnoza.ClientWeb.Models
{
    public class CustomerList : PagerModel
    {
        public List<Customer> Customers { get; set; }
        public string Keywords { get; set; }
        public List<SimpleItemList> Categories { get; set; }

        public CustomerList()
        {
        }
    }

    public class DepositList : PagerModel
    {
        public List<SimpleItemList> DdlCustomer { get; set; }
        public List<CustomerDeposit> Deposits { get; set; }
        /// <summary>
        /// These totals are separate fields and are not computed from Deposits here, so whoever
        /// fills the model must set them.
        /// </summary>
        public decimal TotalRealAmount { get; set; }
        public decimal TotalFreeAmount { get; set; }

        public DepositList()
        {
        }
    }

    /// <summary>
    /// Adds an order count to every Customer field, so one object can carry both.
    /// </summary>
    public class DuplicatedCustomerModel : Customer
    {
        public int OrderCount { get; set; }
    }

    public class ContactList : PagerModel
    {
        public List<Contact> Contacts { get; set; }
        public string sCustomerNo { get; set; }
        public string Keywords { get; set; }
        public List<SimpleItemList> DdlCustomer { get; set; }

        public ContactList()
        {
        }
    }

    #region 進銷あむ管理
    public class CompanyAccountList : PagerModel
    {
        public List<CompanyAccountInfo> InAndOutList { get; set; }
        /// <summary>
        /// km, kl, sb and se are plain string filter values with no logic attached in this class.
        /// </summary>
        public string km { get; set; }
        public string kl { get; set; }
        public string sb { get; set; }
        public string se { get; set; }

        public List<SimpleItemList> DdlAccountTitle { get; set; }
        public List<SimpleItemList> DdlAccountType { get; set; }

        /// <summary>
        /// Nullable, so a total can stay unset as null instead of reading as zero.
        /// </summary>
        public double? TotalIn { get; set; }
        public double? TotalOut { get; set; }

        public CompanyAccountList()
        {
        }
    }

    /// <summary>
    /// Adds string fields, such as an already formatted transaction date, on top of CompanyAccount.
    /// </summary>
    public class CompanyAccountInfo : CompanyAccount
    {
        public string AccountTitleType { get; set; }
        public string TransactionDateStr { get; set; }
        public string AccountTitleName { get; set; }
    }
    #endregion

    public class OrderPerformanceModel
    {
        public string OrderNo { get; set; }
        public string CustomerName { get; set; }
        public string TransactionDate { get; set; }
        public string CompleteDate { get; set; }
        public string OrderName { get; set; }
        public decimal OrderAmount { get; set; }
        public decimal? OrderProfit { get; set; }

        public int CtType { get; set; }
        /// <summary>
        /// Both values are nullable, and nothing here ties them to CtType or OrderAmount.
        /// </summary>
        public decimal? CtRatio { get; set; }
        public decimal? CtAmount { get; set; }
        public List<OrderPerformanceStepItem> Steps { get; set; }
        public List<OrderPerformanceUserItem> Users { get; set; }
        public List<SimpleItemList> AvailableUsers { get; set; }
        public List<SimpleItemList> Memo { get; set; }

        /// <summary>
        /// Creating all four lists up front lets callers add steps, users or memo items without
        /// null checks.
        /// </summary>
        public OrderPerformanceModel()
        {
            Steps = new List<OrderPerformanceStepItem>();
            Users = new List<OrderPerformanceUserItem>();
            AvailableUsers = new List<SimpleItemList>();
            Memo = new List<SimpleItemList>();
        }
    }
}
