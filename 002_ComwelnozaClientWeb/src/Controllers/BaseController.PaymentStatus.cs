/*
 * Turns a payment status stored as numeric text into the description of its OrderPaymentStatus
 * member, with empty output for null or empty input.
 */
using System;
using Com._welnoza.ClientWeb.Common;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class BaseController
    {
        /// <summary>
        /// 订单付款状态（以文字存的数字，见 OrderPaymentStatus）的显示文字；未设置时为空字符串
        /// </summary>
        public string GetOrderPaymentStatusString(string paymentStatus)
        {
            if (string.IsNullOrEmpty(paymentStatus))
            {
                return string.Empty;
            }
            // Any non-empty text is passed on unchanged, and EnumHelper decides what an unknown
            // value yields.
            return EnumHelper.GetEnumDescriptionByValue(typeof(OrderPaymentStatus), paymentStatus);
        }
    }
}
