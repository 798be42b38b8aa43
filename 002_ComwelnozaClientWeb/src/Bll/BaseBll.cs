/*
 * Base class for business logic. It creates one entity-framework context per instance the first
 * time it is needed, looks up users by id, and turns an order's paid amount and total into a
 * payment status. The three status setters only change the entity in memory, so saving is left to
 * whoever owns the context.
 */
using System.Linq;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Common;
using System.Net.Mail;
using System.Web.UI;
using System.Data.Entity.Core.Objects;

namespace Com._welnoza.ClientWeb.Bll
{
    public class BaseBll
    {
        public static string MSG_NoEntityFound = "未经授权访问被拒绝.";

        public static string MSG_SystemReserved = "系统保留";

        /// <summary>
        /// Created on the first read of Context and then reused, so every query made through one
        /// instance shares a single context and its change tracking.
        /// </summary>
        private db9pm2cEntities mContext;
        public db9pm2cEntities Context
        {
            get
            {
                if (mContext == null)
                {
                    mContext = new db9pm2cEntities();
                }
                return mContext;
            }
        }

        protected User GetUserByUserId(int userId)
        {
            // Returns null when no user has that id.
            return Context.User.FirstOrDefault(u => u.UserId == userId);
        }

        // 根据订单的实际支付情况设置订单状态，该方法用于后台运行的计算机任务，故不进行权限验证
        public void SetOrderPaymentStatus(Order order)
        {
            // Zero paid on a positive amount counts as unpaid. Paid 0 with Amount 0 skips this
            // branch and becomes fully paid at the next check.
            if (order.Paid == null || (order.Paid == 0 && order.Amount > 0))
            {
                // Order stores the enum's number as a string, while StockIn stores the int itself.
                order.PaymentStatus = ((int)PaymentStatus.UnPaid).ToString();
                return;
            }

            if (order.Paid == order.Amount)
            {
                order.PaymentStatus = ((int)PaymentStatus.PaidFullAmount).ToString();
                return;
            }

            // When Paid is greater than Amount no branch matches, and PaymentStatus keeps whatever
            // value it had before.
            if (order.Paid < order.Amount)
            {
                order.PaymentStatus = ((int)PaymentStatus.PaidPartial).ToString();
                return;
            }
        }

        // 根据订单的实际支付情况设置订单状态，该方法用于后台运行的计算机任务，故不进行权限验证
        public void SetStockInPaymentStatus(StockIn order)
        {
            if (order.Paid == null || (order.Paid == 0))
            {
                // A stock-in with nothing paid and a zero amount counts as fully paid rather than
                // unpaid.
                if (order.Amount == 0)
                {
                    order.PaymentStatus = (int)PaymentStatus2.PaidFullAmount;
                }
                else
                {
                    order.PaymentStatus = (int)PaymentStatus2.UnPaid;
                }
                return;
            }

            if (order.Paid == order.Amount)
            {
                order.PaymentStatus = (int)PaymentStatus2.PaidFullAmount;
                return;
            }

            if (order.Paid < order.Amount)
            {
                order.PaymentStatus = (int)PaymentStatus2.PaidPartial;
                return;
            }
        }

        // 根据订单的实际支付情况设置订单状态，该方法用于后台运行的计算机任务，故不进行权限验证
        public void SetOrderPaymentStatus(FactoryOrder order)
        {
            // Unlike the Order overload, zero paid is unpaid here even when Amount is also zero.
            if (order.Paid == null || (order.Paid == 0))
            {
                order.PaymentStatus = ((int)PaymentStatus.UnPaid).ToString();
                return;
            }

            if (order.Paid == order.Amount)
            {
                order.PaymentStatus = ((int)PaymentStatus.PaidFullAmount).ToString();
                return;
            }

            if (order.Paid < order.Amount)
            {
                order.PaymentStatus = ((int)PaymentStatus.PaidPartial).ToString();
                return;
            }
        }

    }
}
