/*
 * Generates a new customer's eight-digit login id by drawing from one shared Random under a lock
 * and drawing again while any existing Customer already has that LoginId.
 */
using System;
using System.Linq;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class BaseController
    {
        private static readonly Random CustomerLoginIdRandom = new Random();

        /// <summary>
        /// 新客户的客户入口登录账号：8位随机数字，不与已有客户的账号重复
        /// </summary>
        public string GetCustomerLoginId()
        {
            string loginId;
            do
            {
                lock (CustomerLoginIdRandom)
                {
                    // The upper bound is exclusive, so values run from 10000000 to 99999999 and
                    // always have eight digits.
                    loginId = CustomerLoginIdRandom.Next(10000000, 100000000).ToString();
                }
            }
            while (Context.Customer.Any(m => m.LoginId == loginId));
            return loginId;
        }
    }
}
