/*
 * Holds one dated amount entry filed under an account title, with memo, active flag and creator
 * fields.
 */
namespace Com._welnoza.ClientWeb.Database
{
    using System;
    
    public partial class CompanyAccount
    {
        public int CompanyAccountNo { get; set; }
        public int AccountTitleNo { get; set; }
        public System.DateTime TransactionDate { get; set; }
        /// <summary>
        /// A decimal keeps money amounts exact, with no binary rounding.
        /// </summary>
        public decimal Amount { get; set; }
        public string Memo { get; set; }
        public bool IsActive { get; set; }
        public string AutoMemo { get; set; }
        public string Creator { get; set; }
        public System.DateTime Createtime { get; set; }
    
        /// <summary>
        /// The title this entry belongs to, held as an object beside the number in AccountTitleNo.
        /// </summary>
        public virtual AccountTitle AccountTitle { get; set; }
    }
}
