/*
 * Wraps a reply as a status code, a data payload and a message string.
 */
using System;
using System.Web;

namespace Com._welnoza.ClientWeb.Models
{
    public class JsonMessage
    {
        /// <summary>
        /// 消息状态代码
        /// 成功大于0,失败小于0,具体错误请看JsonMessageCode静态类
        /// </summary>
        public int Code { get; set; }

        /// <summary>
        /// 返回的数据体
        /// </summary>
        public Object Data { get; set; }

        /// <summary>
        /// 服务器返回的消息
        /// </summary>
        public String Message { get; set; }

        public JsonMessage()
        {
            // Zero is neither success nor failure by the Code rule, so callers must set it.
            Code = 0;
        }
    }
}
