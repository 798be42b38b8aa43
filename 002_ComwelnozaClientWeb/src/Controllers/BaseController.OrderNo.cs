/*
 * Generates order numbers and query codes. An order number is the transaction date as yyyyMMdd
 * plus a serial one above the highest serial already stored under that date. A query code is eight
 * random digits drawn from one shared Random.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class BaseController
    {
        /// <summary>
        /// Shared by all requests, so every use locks it because Random is not thread-safe.
        /// </summary>
        private static readonly Random QueryNoRandom = new Random();

        /// <summary>
        /// 新订单号：交易日期 yyyyMMdd 加三位流水号（当日已有最大流水号加1），如 20260105003
        /// </summary>
        public string GetNewOrderNo(DateTime transactionDate)
        {
            string prefix = transactionDate.ToString("yyyyMMdd");
            return NextSerialNo(prefix, Context.Order.Where(m => m.OrderNo.StartsWith(prefix)).Select(m => m.OrderNo).ToList());
        }

        /// <summary>The prefix plus a three-digit serial: the highest serial among existingNos plus 1.</summary>
        protected static string NextSerialNo(string prefix, List<string> existingNos)
        {
            int max = 0;
            foreach (var no in existingNos)
            {
                int sn;
                // Suffixes that don't parse are ignored. With prefix 20260105 and existing
                // 20260105001 and 20260105003, max becomes 3.
                if (int.TryParse(no.Substring(prefix.Length), out sn) && sn > max)
                {
                    max = sn;
                }
            }
            // That example gives 20260105004, and an empty list gives ...001. PadLeft never
            // truncates, so serial 1000 comes out with four digits.
            return prefix + (max + 1).ToString().PadLeft(3, '0');
        }

        /// <summary>
        /// 订单查询码：8位随机数字
        /// </summary>
        public string GetOrderQueryNo()
        {
            lock (QueryNoRandom)
            {
                // The upper bound is exclusive, so values run from 0 to 99999999, zero-padded: 42
                // becomes "00000042".
                return QueryNoRandom.Next(0, 100000000).ToString("00000000");
            }
        }
    }
}
