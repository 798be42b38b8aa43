/*
 * Loads application settings into static fields and sets fixed Chinese user messages, then
 * provides controller helpers for order screens and install checks. DetermineOderAgingDate turns
 * an aging bucket into a date window, and GetOrderTaxInfo builds a tax note for a quotation or an
 * order. FormatOrderList zeroes money fields for users without the amount permission. CheckMd5
 * compares the hash of one view file with a fixed value. CheckSn posts the machine code to the
 * CheckSn_Url server, but skips the call while the stored CheckSnDate is under 15 days old.
 */
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Utilities;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Data.Entity;
using System.Data.Entity.SqlServer;
using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Models;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class BaseController : Controller
    {
        /// <summary>
        /// Runs once, before the first use of BaseController, so every setting below must be
        /// present in appSettings or type initialization fails.
        /// </summary>
        static BaseController()
        {
            AUTO_NUMBER = "";
            APPLICATION_VERSION = System.Configuration.ConfigurationManager.AppSettings["ApplicationVersion"].ToString();
            LOGIN_USER = System.Configuration.ConfigurationManager.AppSettings["LOGIN_USER"].ToString();
            PORTAL_LOGIN_USER = System.Configuration.ConfigurationManager.AppSettings["PORTAL_LOGIN_USER"].ToString();
            TEMPLATE_PATH = System.Configuration.ConfigurationManager.AppSettings["Template_Path"].ToString();
            FILE_GENERATION_PATH = System.Configuration.ConfigurationManager.AppSettings["File_Generation_Path"].ToString();
            LOGO_PATH = System.Configuration.ConfigurationManager.AppSettings["Logo_Path"].ToString();
            HOST_URL = System.Configuration.ConfigurationManager.AppSettings["Host_Url"].ToString();
            // float.Parse uses the current culture, so the configured size must use that culture's
            // decimal separator.
            ATTACHMENT_SIZE = float.Parse(System.Configuration.ConfigurationManager.AppSettings["Attachment_Size"].ToString());
            ATTACHMENT_ROOT = System.Configuration.ConfigurationManager.AppSettings["Attachment_Root"].ToString();
            ATTACHMENT_URL = System.Configuration.ConfigurationManager.AppSettings["Attachment_URL"].ToString();
            DATABASE_BACKUP_PATH = System.Configuration.ConfigurationManager.AppSettings["DataBaseBackup_Path"].ToString();
            MSG_NoEntityFound = "未找到指定对象";
            MSG_SystemReserved = "保留系统提交数据：";
            MSG_Order_Amount_Error = "费用不能为空";
            MSG_Software_UnAuthorized = string.Format("您正在使用的软件是未授权版本，请在“系统设置>个人偏好“使用您的唯一识别码 （SN）申请授权，否则某些功能将无法使用!");
            CheckSnUrl = System.Configuration.ConfigurationManager.AppSettings["CheckSn_Url"].ToString();
        }

        public void DetermineOderAgingDate(OrderAgingType aging, out DateTime? beginDate, out DateTime endDate)
        {
            // Both outputs start at the current time, so an aging value with no case below gives a
            // zero-length window.
            beginDate = endDate = DateTime.Now;
            switch (aging)
            {
                case OrderAgingType.一个月以内://30天有效账龄
                    // The most recent bucket ends at tomorrow instead of now, so orders stamped
                    // later today still fall inside it.
                    beginDate = DateTime.Now.AddMonths(-1);
                    endDate = DateTime.Now.AddDays(1);
                    break;
                case OrderAgingType.一至三个月:
                    // Each older bucket runs from its far edge to its near edge. For one to three
                    // months, the window starts three months ago and ends one month ago, meeting
                    // the previous bucket's start.
                    beginDate = DateTime.Now.AddMonths(-3);
                    endDate = DateTime.Now.AddMonths(-1);
                    break;
                case OrderAgingType.三至六个月:
                    beginDate = DateTime.Now.AddMonths(-6);
                    endDate = DateTime.Now.AddMonths(-3);
                    break;
                case OrderAgingType.六至十二个月:
                    beginDate = DateTime.Now.AddMonths(-12);
                    endDate = DateTime.Now.AddMonths(-6);
                    break;
                case OrderAgingType.一至两年:
                    beginDate = DateTime.Now.AddYears(-2);
                    endDate = DateTime.Now.AddYears(-1);
                    break;
                case OrderAgingType.两至三年:
                    beginDate = DateTime.Now.AddYears(-3);
                    endDate = DateTime.Now.AddYears(-2);
                    break;
                case OrderAgingType.三至五年:
                    beginDate = DateTime.Now.AddYears(-5);
                    endDate = DateTime.Now.AddYears(-3);
                    break;
                case OrderAgingType.五年以上:
                    // The oldest bucket gets no lower bound. Only the end, five years ago, is set.
                    beginDate = null;
                    endDate = DateTime.Now.AddYears(-5);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 拼接订单信息格式化税费信息，
        /// 若订单不含税费信息，则返回空字符串
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        protected string GetOrderTaxInfo(Com._welnoza.ClientWeb.Database.Quotation order)
        {
            // The note is built only when TaxType is set and positive and FeeTax is set and
            // non-zero. Every other case falls through to the empty string.
            if (order.TaxType.HasValue)
            {
                if (order.TaxType.Value > 0 && order.FeeTax.HasValue)
                {
                    if (order.FeeTax.Value != 0)
                    { 

                        var info = ""; 
                        // The "P" format multiplies by 100, so the ratio is divided by 100 first.
                        // A missing TaxRatio leaves that slot blank, while the amount and fee are
                        // still shown.
                        info = string.Format("（含{0}%税：¥{1}，税费：¥{2})", order.TaxRatio.HasValue ? (order.TaxRatio.Value / 100).ToString("P") : "", order.TaxAmount, order.FeeTax);
                        return info;
                    }
                }
            }

            return "";
        }

        /// <summary>
        /// Same checks and format as the Quotation overload, applied to an Order.
        /// </summary>
        protected string GetOrderTaxInfo(Com._welnoza.ClientWeb.Database.Order order)
        {
            if (order.TaxType.HasValue)
            {
                if (order.TaxType.Value > 0 && order.FeeTax.HasValue)
                {
                    if (order.FeeTax.Value != 0)
                    {

                        var info = "";
                        info = string.Format("（含{0}%税：¥{1}，税费：¥{2})", order.TaxRatio.HasValue ? (order.TaxRatio.Value / 100).ToString("P") : "", order.TaxAmount, order.FeeTax);
                        return info;
                    }
                }
            }

            return "";
        }


        protected void FormatOrderList(OrderList orders)
        {
            // Users without the order-amount permission have every money field zeroed in place, on the
            // orders, their details and the list totals. The caller's list is changed directly,
            // and no copy is made.
            if (!GetLoginUser().PermissionList.Contains(PT_PermissionType.P1_客户订单_订单金额显示))
            {
                foreach (var order in orders.Orders)
                {
                    order.Paid = 0;
                    order.Unpaid = 0;
                    order.Amount = 0;
                    // Details can be null, so the detail loop is guarded. The order-level fields
                    // are zeroed either way.
                    if (order.Details != null)
                    {
                        foreach (var detail in order.Details)
                        {
                            detail.Price = 0;
                            detail.Amount = 0;
                        }
                    }
                }
                orders.TotalAmount = 0;
                orders.TotalPaid = 0;
                orders.TotalUnpaid = 0;
            }
        }

        public bool CheckMd5()
        {
            string filePath = Path.Combine(Server.MapPath("/"), "Views");
            filePath = Path.Combine(filePath, "Goods");
            filePath = Path.Combine(filePath, "开机报告.html");
            string md5 = "3C9F95415F31D931D01F3885C51BE637";
            string curMD5 = MD5Utility.ComputeMD5(filePath);
            // ComputeMD5 writes lowercase hex and the constant is uppercase, so compare without case.
            if (!string.Equals(curMD5, md5, StringComparison.OrdinalIgnoreCase))
            {
                // Any mismatch returns false. The result does not say whether the file is missing
                // or changed.
                return false;
            }
            return true;
        }

        public void CheckSn()
        {
            // Reads SettingValue straight off FirstOrDefault, so this assumes a MachineCode row
            // exists.
            string settingName = Context.Configuration.FirstOrDefault(m => m.SettingName == "MachineCode").SettingValue;
            var config = Context.Configuration.FirstOrDefault(m => m.SettingName == "CheckSnDate");
            if (config == null)
            {

                // On the first run there is no stored date. The current time is saved and the
                // remote check goes ahead.
                Configuration end = new Configuration();
                end.SettingName = "CheckSnDate";
                end.SettingValue = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                Context.Configuration.Add(end);
                Context.SaveChanges();

            }
            else
            { 
                DateTime date = DateTime.Parse(config.SettingValue);
                DateTime end = DateTime.Now.AddDays(-15);
                // A stored date within the last 15 days that is not in the future skips the remote
                // call. For example, a date 10 days ago returns here, while one 20 days ago or one
                // set ahead of the clock goes on to the request.
                if (date>end&&date<=DateTime.Now)
                {
                    return;
                }
            }
            // Dashes and the fixed literal are removed before the code is URL-encoded into the sn
            // query parameter.
            settingName = settingName.Replace("-", "");
            settingName = settingName.Replace("welnoza-9", "");

            var CheckSnURL = string.Format(@"{0}?sn={1}", CheckSnUrl, HttpUtility.UrlEncode(settingName));
            HttpWebRequest request = WebRequest.Create(CheckSnURL) as HttpWebRequest;//默认是get请求
            request.Proxy = null;
            request.KeepAlive = false;
            request.Method = "POST"; //设置为post请求
            request.ContentType = "application/x-www-form-urlencoded";//urlencoded方式，一种post提交方式
            // The body is empty, so ContentLength is 0 and the only data sent is the sn query
            // string.
            byte[] contentBytes = Encoding.UTF8.GetBytes("");
            request.ContentLength = contentBytes.Length;
            //把字符串写到请求cache
            request.GetRequestStream().Write(contentBytes, 0, contentBytes.Length);
            //获取响应
            HttpWebResponse response = request.GetResponse() as HttpWebResponse;
            //获取响应流
            Stream stream = response.GetResponseStream();
            //包装为可读的StreamReader对象
            StreamReader reader = new StreamReader(stream, Encoding.UTF8);
            string rs = reader.ReadToEnd();
            // Reader, stream and response are closed before the body is parsed. The request is
            // aborted so no connection is held.
            reader.Close();
            stream.Close();
            if (response != null)
            {
                response.Close();
            }
            if (request != null)
            {
                request.Abort();
            }
            System.Web.Script.Serialization.JavaScriptSerializer js = new System.Web.Script.Serialization.JavaScriptSerializer();
            // The response body is expected to be JSON that maps to JsonMessage. Its Code field
            // decides the outcome.
            var setting = js.Deserialize(rs, typeof(JsonMessage)) as JsonMessage;
            if(setting.Code ==1)
            {
                // When Code is 1, the stored MachineCode is replaced with "AA" and saved. Any
                // other code leaves the settings unchanged.
                Context.Configuration.FirstOrDefault(m => m.SettingName == "MachineCode").SettingValue = "AA";
                Context.SaveChanges();
            }
        }

    }
}
