/*
 * Holds one account title with its name, type, memo, active flag and creator, together with the
 * CompanyAccount entries filed under it.
 */
namespace Com._welnoza.ClientWeb.Database
{
    using System;
    using System.Collections.Generic;
    
    public partial class AccountTitle
    {
        public AccountTitle()
        {
            // Starts the collection empty rather than null, so entries can be added to a new title
            // at once.
            this.CompanyAccount = new HashSet<CompanyAccount>();
        }
    
        public int AccountTitleNo { get; set; }
        public string AccountTitleName { get; set; }
        public string AccountTitleType { get; set; }
        public string Memo { get; set; }
        public bool IsActive { get; set; }
        public string AutoMemo { get; set; }
        public string Creator { get; set; }
        public System.DateTime Createtime { get; set; }
    
        /// <summary>
        /// Virtual, so a subclass can override it; the other side of CompanyAccount.AccountTitle.
        /// </summary>
        public virtual ICollection<CompanyAccount> CompanyAccount { get; set; }
    }
}
