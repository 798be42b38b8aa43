/*
 * Runs the customer portal: customers log in, then list, view, create and edit their own orders
 * and manage the files attached to them. The login POST stores a PortalUser in the session under
 * PORTAL_LOGIN_USER. Most later actions read its CustomerNo through GetPortLoginUser and add it to
 * each order query, so a customer only reaches rows with their own customer number. JSON actions
 * wrap results in ResultMsg, with 0 on success paths and 1 on failure paths. Write actions change
 * tracked entities on the shared Context and commit them with SaveChanges. Orders are created
 * either through the template-based CreateOrder/CreateNewOrder pair or through the
 * SimpleAdd/SimpleEdit/SimpleUpdate path, which carries detail lines.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Model;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Utilities;
using Material = Com._welnoza.ClientWeb.Database.Material;

#endregion

namespace Com._welnoza.ClientWeb.Controllers
{
    /// <summary>
    /// Members used here without qualification, such as Context, GetPortLoginUser, baseBll, the
    /// MSG_ and session key constants and the dropdown helpers, are not declared in this class.
    /// They come from BaseController or above, so changing them there changes every action below.
    /// </summary>
    public class PortalController : BaseController
    {
        /// <summary>
        /// 帳戶首頁
        /// </summary>
        /// <returns>帳戶首頁</returns>
        public ActionResult Account()
        {
            // A null user means no portal login. The same view is then returned with no ViewBag
            // data, so it serves as the login page.
            PortalUser user = GetPortLoginUser();
            //未登入時顯示登入畫面
            if (user == null)
            {
                return View();
            }
            // These values come from the PortalUser built at login, so the company name and phone
            // show the settings as they were when the customer logged in.
            ViewBag.CustomerName = user.CustomerName;
            ViewBag.CompanyName = user.CompanyName;
            ViewBag.CompanyPhone = user.CompanyPhone;
            ViewBag.LoginId = user.LoginId;
            // Unlike the fields above, the balance is not cached in the session. It is read from
            // the Customer table on every visit, so it is always current.
            ViewBag.Balance = Context.Customer.FirstOrDefault(m => m.CustomerNo == user.CustomerNo).Balance;
            return View();
        }

        /// <summary>
        /// 客戶登入
        /// </summary>
        /// <param name="LoginId">登入帳號</param>
        /// <param name="Password">密碼</param>
        /// <returns>登入結果</returns>
        [HttpPost]
        public JsonResult Account(string LoginId, string Password)
        {
            JsonResult result = new JsonResult();
            // Only customers flagged CanLogin are found. An unknown id, a disabled account and a
            // wrong password all return the same code 1, so the client cannot tell which check
            // failed.
            Customer customer = Context.Customer.FirstOrDefault(m => m.LoginId == LoginId && m.CanLogin);
            // The typed password goes through MD5Utility.MD5Encrypt and is compared with the
            // stored value. Stored passwords must stay in that encoded form, which UpdatePassword
            // also writes.
            if (customer == null || MD5Utility.MD5Encrypt(Password) != customer.Password)
            {
                result.Data = new ResultMsg<int>(1);
                return result;
            }
            // Company name and phone are copied into the session user once here, so Account can
            // show them without reading the settings again.
            CompanySetting companySetting = GetCompanySettings();
            PortalUser user = new PortalUser();
            user.CustomerNo = customer.CustomerNo;
            user.CustomerName = customer.CustomerFullName;
            user.LoginId = customer.LoginId;
            user.LoginName = customer.CustomerShortName;
            user.CompanyName = companySetting.CompanyNameOnReport;
            user.CompanyPhone = companySetting.PhoneFaxOnReport;
            // Any value under LOGIN_USER is dropped before the portal user is stored, so after
            // this call the session holds only the portal login of the two.
            Session[LOGIN_USER] = null;
            Session[PORTAL_LOGIN_USER] = user;
            result.Data = new ResultMsg<int>(0);
            return result;
        }

        /// <summary>
        /// 聯絡我們
        /// </summary>
        /// <returns>聯絡我們</returns>
        public ActionResult Contact()
        {
            return View();
        }

        /// <summary>
        /// 登出
        /// </summary>
        /// <returns>登出</returns>
        public ActionResult LogOut()
        {
            // Only the portal key is cleared. The redirect then reaches the GET Account action,
            // which shows the login view when no portal user is found.
            Session[PORTAL_LOGIN_USER] = null;
            return RedirectToAction("Account");
        }

        /// <summary>
        /// Url.IsLocalUrl accepts only relative or same-host URLs. Anything else, including null or
        /// empty input, sends the user to Account instead.
        /// </summary>
        private ActionResult CheckUrlValid(string url)
        {
            if (Url.IsLocalUrl(url))
            {
                return Redirect(url);
            }
            return RedirectToAction("Account");
        }

        /// <summary>
        /// 我的訂單
        /// </summary>
        /// <returns>訂單列表</returns>
        [PortalAuthorization]
        public ActionResult Index(string so, string sb, string se, string ss, string sk, string page)
        {
            PortalOrderList portalOrderList = new PortalOrderList();
            // GetPagerConfig turns the raw page string into the CurrentPage and PageSize used for
            // the Skip/Take below.
            var config = GetPagerConfig(page);
            // The raw filter strings are kept under their query-string keys next to the result, so
            // they are returned with the model exactly as received, including nulls.
            portalOrderList.RouterDirectory.Add("so", so);
            portalOrderList.RouterDirectory.Add("sb", sb);
            portalOrderList.RouterDirectory.Add("se", se);
            portalOrderList.RouterDirectory.Add("ss", ss);
            portalOrderList.RouterDirectory.Add("sk", sk);

            // GetOrders returns an unexecuted IQueryable. The Count, the two Sums and the paged
            // ToList below each run as a separate database query with the same filters.
            var orders = GetOrders(so, sb, se, ss, sk);

            //為的是計算累積總金額
            config.TotalRecord = orders.Count();
            // The totals cover every matching order, not only the shown page. When nothing
            // matches, the Sums are skipped and the totals keep their defaults. Example: amounts
            // 100, 50 and 30 with Paid 100, null and 10 give TotalAmount 180, TotalPaid 110 and
            // TotalUnpaid 70.
            if (config.TotalRecord > 0)
            {
                portalOrderList.TotalAmount = (float)orders.Sum(m => m.Amount);
                portalOrderList.TotalPaid = (float)orders.Sum(m => m.Paid ?? 0);
                portalOrderList.TotalUnpaid = portalOrderList.TotalAmount - portalOrderList.TotalPaid;
            }
            //分頁顯示
            int start = (config.CurrentPage - 1) * config.PageSize;
            var showList = orders.Skip(start).Take(config.PageSize);
            
            // ToList materializes the page. The loop then fills fields that cannot be computed
            // inside the database query.
            portalOrderList.Orders = showList.ToList();
            foreach (var item in portalOrderList.Orders)
            {
                item.PaymentStatusDescription = GetOrderPaymentStatusString(item.PaymentStatus);
                // A null Paid counts as 0 and the result is rounded to two places. For example,
                // Amount 120.456 with Paid 20 gives Unpaid 100.46.
                item.Unpaid = Math.Round(item.Amount - (item.Paid ?? 0),2);
            }
            
            portalOrderList.DdlPaymentStatus = GetOrderPaymentStatusDdl();
            portalOrderList.DdlStatus = GetOrderStatusDdl();
            portalOrderList.PagerConfig = config;

            // SizeLimitation is a number of megabytes, which FileUpload multiplies by 1024*1024.
            // Here it is rounded for display, so 2.5 shows as "2.5MB".
            ViewBag.AttSizeLimitation = Math.Round(AttachmentConfigurate.SizeLimitation, 2).ToString() + "MB";
            return View(portalOrderList);

        }

        /// <summary>
        /// 取得訂單
        /// </summary>
        /// <param name="so">訂單狀態</param>
        /// <param name="sb">開始日期</param>
        /// <param name="se">結束日期</param>
        /// <param name="ss">付款狀態</param>
        /// <param name="sk">關鍵字</param>
        /// <returns>符合資格的訂單</returns>
        [PortalAuthorization]
        private IQueryable<OrderInfo> GetOrders(string so, string sb, string se, string ss, string sk)
        {
            // The base query is limited to active orders of the logged-in customer before any user
            // filter is added. Each detail's DetailText joins DetailText and TechnicText: "A" and
            // "B" give "A/B", an empty DetailText with "B" gives "B", and an empty TechnicText
            // gives "A". HasWorkFlow becomes 1 or 0 so it can be sorted on. AttachmentNumber
            // counts only attachments not flagged IsDeleted.
            int customerNo = GetPortLoginUser().CustomerNo;
            //過濾點選查詢後各種狀態
            var result = Context.Order.Where(m=>m.IsActive && m.CustomerNo == customerNo).Select(m => new OrderInfo
            {
                OrderNo = m.OrderNo,
                CreatedTime = m.CreatedTime,
                CustomerShortName = m.Customer.CustomerShortName,
                OrderName = m.OrderName,
                Contact = m.Contact,
                Amount = m.Amount,
                Paid = m.Paid,
                PaymentStatus = m.PaymentStatus,
                TransactionDate = m.TransactionDate,
                CustomerNo = m.CustomerNo,
                Memo = m.Memo,
                OrderStatusNo = m.OrderStatusNo,
                StatusDescription = m.OrderStatus.StatusName,
                Creator = m.Creator,
                RecordChannel = m.RecordChannel,
                WorkFlowNo = m.WorkFlowNo,
                Operator = m.OrderFlow.Select(n => n.UserName),
                AttachmentNumber = m.OrderAttachment.Where(n => !n.IsDeleted).Count(),
                Details = m.OrderDetail.Select(n => new OrderDetailModel
                {
                    DetailText = string.IsNullOrEmpty(n.TechnicText) ? n.DetailText : 
                        (string.IsNullOrEmpty(n.DetailText)? "" : n.DetailText + "/") + n.TechnicText,
                    Amount = n.Amount,
                    Number = n.Number,
                    Price = n.Price,
                    Category = n.Category,
                    OrderName=n.OrderName,
                    CategoryName=n.CategoryName
                }).ToList(),
                HasWorkFlow  = m.WorkFlowNo.HasValue ? 1:0 //有沒有工單
            });

            //過濾日期區間
            if (!String.IsNullOrEmpty(sb))
            {
                // sb must parse as a date. A value that does not parse throws, and the request
                // fails instead of ignoring the filter.
                DateTime startDate = DateTime.Parse(sb);
                result = result.Where(m => m.TransactionDate >= startDate);
            }
            if (!String.IsNullOrEmpty(se))
            {
                DateTime endDate = DateTime.Parse(se);
                // The end date is moved to one millisecond before the next midnight, so a
                // transaction at 18:00 on the end day still matches.
                endDate = endDate.AddDays(1).AddMilliseconds(-1);
                result = result.Where(m => m.TransactionDate <= endDate);
            }
            if (!String.IsNullOrEmpty(ss))
            {
                // PaymentStatus is held as a string, so ss must use the same text form, the
                // integer code as a string, that GetDetail compares against.
                result = result.Where(m => m.PaymentStatus == ss);
            }
            //過濾使用者輸入的查詢條件
            if (!String.IsNullOrEmpty(so))
            {
                // so is parsed as an integer status number. Non-numeric input throws.
                int intStatus = Int32.Parse(so);
                result = result.Where(m => m.OrderStatusNo == intStatus);
            }
            if (!String.IsNullOrEmpty(sk))
            {
                // The keyword matches a substring of any of the four fields, so "A1" finds both
                // order "A123" and a memo that contains "A1".
                result = result.Where(m => m.OrderNo.Contains(sk) || m.OrderName.Contains(sk) || m.CustomerShortName.Contains(sk) || m.Memo.Contains(sk));
            }

            //排序:沒有工單的優先,再依交易日期與訂單編號降冪
            var finalOrders = result.OrderBy(m => m.HasWorkFlow).ThenByDescending(m=>m.TransactionDate).ThenByDescending(m => m.OrderNo);
            // HasWorkFlow 0 sorts before 1. Transaction date, then order number, break ties, which
            // keeps the row order the same between the separate paged queries.
            return finalOrders;
        }

        /// <summary>
        /// 取得未做確認的訂單
        /// </summary>
        /// <returns>訂單列表</returns>
        [PortalAuthorization]
        private List<OrderInfo> GetUnconfirmedOrders()
        {
            // Returns active orders not yet approved for this customer, materialized at once.
            // Unlike GetConfirmedOrders, it leaves PaymentStatusDescription unset.
            int customerNo = GetPortLoginUser().CustomerNo;
            var orders = Context.Order.Where(m => m.IsActive && !m.Approved && m.CustomerNo == customerNo).Select(m => new OrderInfo
            {
                OrderNo = m.OrderNo,
                CreatedTime = m.CreatedTime,
                CustomerShortName = m.Customer.CustomerShortName,
                OrderName = m.OrderName,
                Contact = m.Contact,
                PaymentStatus = m.PaymentStatus,
                TransactionDate = m.TransactionDate,
                CustomerNo = m.CustomerNo,
                OrderStatusNo = m.OrderStatusNo,
                StatusDescription = m.OrderStatus.StatusName,
            }).ToList();
            return orders;
        }
        /// <summary>
        /// 已確認的訂單
        /// </summary>
        /// <returns>結果</returns>
        [PortalAuthorization]
        private List<OrderInfo> GetConfirmedOrders()
        {
            int customerNo = GetPortLoginUser().CustomerNo;
            // Same query as GetUnconfirmedOrders but with Approved true. The status text is filled
            // after ToList because GetOrderPaymentStatusString runs outside the database query.
            var orders = Context.Order.Where(m => m.IsActive && m.Approved && m.CustomerNo == customerNo).Select(m => new OrderInfo
            {
                OrderNo = m.OrderNo,
                CreatedTime = m.CreatedTime,
                CustomerShortName = m.Customer.CustomerShortName,
                OrderName = m.OrderName,
                Contact = m.Contact,
                PaymentStatus = m.PaymentStatus,
                TransactionDate = m.TransactionDate,
                CustomerNo = m.CustomerNo,
                OrderStatusNo = m.OrderStatusNo,
                StatusDescription = m.OrderStatus.StatusName,
            }).ToList();
            foreach (var item in orders)
            {
                item.PaymentStatusDescription = GetOrderPaymentStatusString(item.PaymentStatus);
            }
            return orders;
        }

        /// <summary>
        /// 取得訂單單身
        /// </summary>
        /// <param name="OrderNo">訂單編號</param>
        /// <returns>訂單單身</returns>
        [PortalAuthorization]
        public JsonResult GetDetail(string OrderNo)
        {
            var jsonData = new JsonResult();

            // 查詢訂單
            var result = new OrderInfo();
            // 查詢訂單是否存在
            int customerNo = GetPortLoginUser().CustomerNo;
            // The customer number is part of the lookup, so another customer's order number gives
            // the same not-found reply as a missing one.
            var order = Context.Order.FirstOrDefault(m => m.OrderNo == OrderNo && m.CustomerNo == customerNo);
            if (order == null)
            {
                jsonData.Data = new ResultMsg<int, string>(1, MSG_NoEntityFound);
                return jsonData;
            }
            result.OrderNo = order.OrderNo;
            result.OrderName = order.OrderName;
            // The short name comes from a second query on Customer with First, not through a
            // navigation property.
            result.CustomerShortName = Context.Customer.First(m=>m.CustomerNo == order.CustomerNo).CustomerShortName;
            result.Contact = order.Contact;
            result.Amount = order.Amount;
            result.MarketAmount = order.MarketAmount;
            result.Discount = order.Discount;
            result.Paid = order.Paid;
            // The template text is taken from the related OrderTemplate1 record, not from the
            // order's own OrderTemplate column.
            result.OrderTemplate = order.OrderTemplate1.Template;
            result.TaxInfo = GetOrderTaxInfo(order);
            result.Creator = order.Creator;
            result.Memo = order.Memo;
            result.TransactionDateString = order.TransactionDate.ToString("yyyy-MM-dd");
            result.CreatedTimeString = order.CreatedTime.ToString("yyyy-MM-dd hh:mm:ss");
            result.OrderStatusNo = order.OrderStatusNo;
            result.PaymentStatus = order.PaymentStatus;
            //如果交貨時間為空時前端頁面會產生{0:d}的字串
            if (order.ExpectDeliveryDate == null)
            {
                result.ExpectDeliveryDateString = "";
            }
            else
            {
                result.ExpectDeliveryDateString = order.ExpectDeliveryDate.Value.ToString("yyyy-MM-dd");
            }
            
            result.StatusDescription = order.OrderStatus.StatusName;
            result.PaymentStatusDescription = GetOrderPaymentStatusString(result.PaymentStatus);
            result.DeliveryAddress = order.DeliveryAddress;
            result.DeliveryType = order.DeliveryType;
            result.IsInvoiced = order.IsInvoiced;
           
            // Only the codes for unpaid and partly paid get the notpaid class. Every other value,
            // including unknown codes, is styled as paid.
            if (order.PaymentStatus == ((int)OrderPaymentStatus.未支付).ToString() || order.PaymentStatus == ((int)OrderPaymentStatus.部分支付).ToString())
            {
                result.Css = "notpaid summary_ry mb40";
            }
            else
            {
                result.Css = "paid summary_ry mb40";
            }

            // 轉換付款者的資訊 ,當改成分期付款時,要用此方式
            var payments = Context.OrderPayment.Where(m => m.OrderNo == order.OrderNo).ToList();
            result.Payment = string.Empty;
            foreach (var item in payments)
            {
                result.Payment += String.Format("<li>{0}-{1}-{2}-{3}",
                    item.CreateTime.ToString("yyyy-MM-dd hh:mm:ss"), item.Creator
                    , item.Amount, item.PaymentType); 
                if (!string.IsNullOrEmpty(item.Memo))    
                {
                    result.Payment += String.Format("-{0}", item.Memo);
                }
                result.Payment += "</li>";
            }

            // 工單
            result.steps = new List<JSOrderWorkFlow>();
            // Steps are matched by order number only, which is safe here because ownership was
            // checked above. They are ordered by OrderFlowNo. A step with no user gets an empty
            // name, and an unfinished step with no EndDate gets an empty date.
            List<OrderFlow> orderFlows = Context.OrderFlow.Where(m => m.OrderNo == OrderNo).OrderBy(m => m.OrderFlowNo).ToList();
            foreach (var item in orderFlows)
            {
                JSOrderWorkFlow jsw = new JSOrderWorkFlow();
                jsw.StepName = item.WorkFlowStep.WorkFlowStepName;
                jsw.UserName = item.User == null ? "" : item.User.UserName;
                jsw.DateTime = item.EndDate == null ? "" : item.EndDate.Value.ToString("yyyy-MM-dd");
                jsw.IsFinished = item.IsFinished;
                result.steps.Add(jsw);
            }

            //取得明細內容
            var orderDetailEntity = order.OrderDetail;
            // OrderDetail is a navigation collection on an already loaded entity, so this Select
            // runs in memory. The null checks on MaterialId and PriceUnitId keep it from reaching
            // navigations that have no related row.
            var orderDetails = orderDetailEntity.Select(m=>new OrderDetails{
                Id=m.Id,
                Category=m.Category,
                OrderName = m.OrderName,
                CategoryName= m.CategoryName,
                ReportCategory=m.ReportCategory,
                Detail=m.Detail, 
                DetailText=string.IsNullOrEmpty(m.TechnicText) ? m.DetailText : 
                    (string.IsNullOrEmpty(m.DetailText)? "" : m.DetailText + "/") + m.TechnicText,
                Number=m.Number, 
                Price=m.Price,
                Amount=m.Amount,
                MaterialName = m.MaterialId == null ? "" : m.Material.Name,
                Memo = string.IsNullOrEmpty(m.Memo)? "" : m.Memo,
                PriceUnitId = m.PriceUnitId,
                UnitName = m.PriceUnitId == null? "" : m.PriceUnit.Name
            }).ToList();
            result.OrderDetails = orderDetails;
            // A full OrderInfo is returned only on success. The not-found path returns a string
            // message instead, so callers must check the code before reading the payload.
            jsonData.Data = new ResultMsg<int, OrderInfo>(0, result);
            return jsonData;
        }

        /// <summary>
        /// 修改密碼畫面
        /// </summary>
        /// <returns>修改密碼畫面</returns>
        [PortalAuthorization]
        public ActionResult ChangePassword()
        {
            return View();
        }

        /// <summary>
        /// 更新密碼
        /// </summary>
        /// <param name="OldPassword">舊密碼</param>
        /// <param name="newPassword1">新密碼-第一個輸入</param>
        /// <param name="newPassword2">新密碼-確認輸入</param>
        /// <returns>更新密碼</returns>
        [PortalAuthorization]
        public JsonResult UpdatePassword(string OldPassword, string newPassword1, string newPassword2)
        {
            var jsonData = new JsonResult();
            // Passwords are only ever changed for the logged-in customer. No customer id is taken
            // from the request.
            int customerNo = GetPortLoginUser().CustomerNo;
            // 檢查資料是否存在
            var customer = Context.Customer.FirstOrDefault(m => m.CustomerNo == customerNo);
            if (customer == null)
            {
                // If the customer row has gone since login, the reply is code 1 and nothing is
                // written.
                jsonData.Data = new ResultMsg<int, string>(1, MSG_NoEntityFound);
            }
            else
            {
                // 檢查輸入的密碼是否正確
                if (customer.Password != MD5Utility.MD5Encrypt(OldPassword))
                {
                    // The old password is checked with the same MD5Encrypt form that login uses. A
                    // mismatch returns before anything changes.
                    jsonData.Data = new ResultMsg<int, string>(1, "請確認目前的使用密碼是否正確.");
                    return jsonData;
                }
                // 更新密碼
                customer.Password = MD5Utility.MD5Encrypt(newPassword1);
                // The new password is stored in encoded form, so the next login through Account
                // compares against it directly.
                Context.SaveChanges();
                jsonData.Data = new ResultMsg<int>(0);
            }
            return jsonData;
        }

        /// <summary>
        /// 檔案上傳
        /// 補充說明為什麼參數名稱是fileToUpload
        /// HTML中有宣告id=fileUpload
        /// 檔案上傳會用HttpRequestFile httprequestfile = Request.File[0];
        /// 為了過CA的檢測，把檔案名稱改成fileToUpload
        /// </summary>
        /// <param name="fileToUpload">上傳檔</param>
        /// <param name="OrderNo">訂單編號</param>
        /// <returns>檔案上傳</returns>
        [PortalAuthorization]
        public JsonResult FileUpload(HttpPostedFileBase fileToUpload, string OrderNo)
        {
            var jsonData = new JsonResult();
            // AttachmentConfigurate supplies both the storage root and the size limit in megabytes
            // used below.
            var myAttachment = this.AttachmentConfigurate;
            var sucessFileName = string.Empty;
            // Extensions are compared after the dot is removed and the text is lowercased.
            // "Setup.EXE" becomes "exe" and is refused, while "a.tar.gz" is checked only as "gz".
            string[] excludeExtension = { "bat", "exe", "cmd" };
            // The extension is worked out before the null check and is "" when no file was sent,
            // so this line never touches a missing file.
            string fileExtension = fileToUpload == null ? "" : (Path.GetExtension(fileToUpload.FileName)).Replace(".","").ToLower();
            if (fileToUpload == null)
            {
                // Every reply from this action goes through Json(jsonData, "text/html"). The
                // JsonResult object itself is serialized, so the ResultMsg reaches the client
                // under its Data property and is sent as text/html.
                jsonData.Data = new ResultMsg<int, string>(1, "您未選擇檔案，請重新選擇.");
                // 回傳資料到 View。
                return Json(jsonData, "text/html");
            }
            //檢查訂單存在，且屬於此客戶
            int customerNo = GetPortLoginUser().CustomerNo;
            // The upload is only accepted for an order of the logged-in customer. Otherwise
            // nothing is written to disk.
            if (!Context.Order.Any(m => m.OrderNo == OrderNo && m.CustomerNo == customerNo))
            {
                jsonData.Data = new ResultMsg<int, string>(1, MSG_NoEntityFound);
                return Json(jsonData, "text/html");
            }
            string rootPath = myAttachment.RootPath;
            // Each order gets its own subfolder under RootPath, named by the order number.
            rootPath = Path.Combine(rootPath, OrderNo);
            if (!Directory.Exists(rootPath))
            {
                //忽略目錄建立不起來的可能性
                try
                {
                    Directory.CreateDirectory(rootPath);
                }
                catch
                {
                    jsonData.Data = new ResultMsg<int>(1);
                }
                
            }
            // Path.GetFileName drops any client-side folder part. This original name is only
            // stored for display and download, never used as the disk name.
            sucessFileName = Path.GetFileName(fileToUpload.FileName);
            // The limit is in megabytes. With SizeLimitation 2 the cutoff is 2,097,152 bytes, and
            // a file of exactly that size passes because the test is strictly greater.
            if (fileToUpload.ContentLength > (1024 * 1024 * myAttachment.SizeLimitation))
            {
                jsonData.Data = new ResultMsg<int, string>(1, "您選擇的檔案大小超過限制，請重新選擇檔案");
            }
            else if (fileExtension ==excludeExtension[0] || fileExtension==excludeExtension[1] || fileExtension == excludeExtension[2] )
            {
                jsonData.Data = new ResultMsg<int, string>(1, "此類型的檔案不允許上傳。");
            }
            else
            {
                //檔名重新建立
                rootPath = Path.Combine(rootPath, "UpAt_" + Guid.NewGuid().ToString() + Path.GetExtension(fileToUpload.FileName));
                try
                {
                    // On disk the file is named "UpAt_" plus a new GUID plus the original
                    // extension, so two uploads with the same name never overwrite each other.
                    // FilePath keeps that disk path for DownLoadAttachment and DeleteAttachment.
                    fileToUpload.SaveAs(rootPath);
                    OrderAttachment oa = new OrderAttachment();
                    oa.OrderNo = OrderNo;
                    oa.FileName = sucessFileName;
                    oa.FilePath = rootPath;
                    oa.Createtime = DateTime.Now;
                    oa.Creator = "客戶";
                    // UploadByCustomer is the flag that GetOrderAttachments and DeleteAttachment
                    // filter on, so customers only see and delete files uploaded through this
                    // action.
                    oa.UploadByCustomer = true;
                    //確認此副檔名有沒有對映的icon
                    if (System.IO.File.Exists(Path.Combine(Server.MapPath("~"), "content/images/thumbnails/" + fileExtension + ".png")))
                    {
                        // An icon is used only if a PNG named after the extension exists under
                        // content/images/thumbnails. For example "pdf" uses thumbnails/pdf.png
                        // when present, and unknown.png otherwise.
                        oa.FileTypeImage = "thumbnails/" + fileExtension + ".png";
                    }
                    else
                    {
                        oa.FileTypeImage = "thumbnails/unknown.png";
                    }
                    Context.OrderAttachment.Add(oa);
                    Context.SaveChanges();
                    // AttachmentNo is read after SaveChanges, once the database has assigned it,
                    // and is returned with the original file name.
                    jsonData.Data = new ResultMsg<int, string, int>(0, sucessFileName, oa.AttachmentNo);
                }
                catch (Exception e)
                {
                    throw e;
                }
                
            }

            // 回傳資料到 View。
            return Json(jsonData, "text/html");
        }

        /// <summary>
        /// 取得訂單附件
        /// </summary>
        /// <param name="OrderNo">訂單編號</param>
        /// <returns>訂單附件</returns>
        [PortalAuthorization]
        public JsonResult GetOrderAttachments(string OrderNo)
        {
            JsonResult jsonData = new JsonResult();
            // MVC JsonResult refuses GET requests unless AllowGet is set, and this action is meant
            // to be fetched by GET.
            jsonData.JsonRequestBehavior = JsonRequestBehavior.AllowGet;
            //檢查訂單存在，且屬於此客戶
            int CustomerNo = GetPortLoginUser().CustomerNo;
            var order = Context.Order.FirstOrDefault(m => m.OrderNo == OrderNo && m.CustomerNo == CustomerNo);
            // A missing order and another customer's order give the same not-found reply, so
            // attachment lists never cross customers.
            if (order == null)
            {
                jsonData.Data = new ResultMsg<int, string>(1, MSG_NoEntityFound);
                return jsonData;
            }

            //過濾回傳清單,只要傳客戶的即可
            var result = Context.OrderAttachment.Where(m => m.OrderNo == OrderNo && m.UploadByCustomer == true).Select(m => new SimpleItemList { 
                ItemText = m.FileName,
                ItemValue = m.AttachmentNo.ToString(),
                Addition1 = m.FileTypeImage,
                Addition2 = m.Creator
            }).ToList();
            // Each attachment is mapped to a generic list item: ItemText is the original name,
            // ItemValue the attachment number, Addition1 the icon path and Addition2 the creator.
            jsonData.Data = new ResultMsg<Int32,List<SimpleItemList>>(0, result);
            return jsonData;
        }

        /// <summary>
        /// 檔案下載
        /// </summary>
        /// <param name="FileNo">檔案代號</param>
        /// <returns>檔案下載</returns>
        [PortalAuthorization]
        public ActionResult DownLoadAttachment(int FileNo)
        {
            // 取得並檢查訂單附件是否存在
            var orderAttachment = Context.OrderAttachment.FirstOrDefault(m => m.AttachmentNo == FileNo);
            // The ownership check goes through the attachment's order. A missing attachment and
            // one owned by another customer both throw NoEntityFound.
            if (orderAttachment == null || orderAttachment.Order.CustomerNo != GetPortLoginUser().CustomerNo)
            {
                throw new NoEntityFound();
            }
            // 下載檔案
            Response.Clear();
            //設定輸出檔案型態
            Response.ContentType = "application/unkown";
            //設定輸出檔案名稱
            Response.AppendHeader("Content-Disposition", "attachment;filename=" + orderAttachment.FileName);
            // The file is streamed from the disk path saved at upload. The Content-Disposition
            // header set above gives the browser the original file name.
            return File(orderAttachment.FilePath, "application/octet-stream");
        }

        /// <summary>
        /// 刪除附件
        /// </summary>
        /// <param name="OrderNo">訂單編號</param>
        /// <param name="FileNo">附件編號</param>
        /// <returns>刪除附件</returns>
        [PortalAuthorization]
        [HttpPost]
        public JsonResult DeleteAttachment(string OrderNo, int FileNo)
        {
            JsonResult jsonData = new JsonResult();
            //檢查訂單存在，且屬於此客戶，未定稿
            int customerNo = GetPortLoginUser().CustomerNo;
            // Deletion is allowed only on this customer's orders that are not yet approved. This
            // also blocks orders made by SimpleAdd, which are saved as approved.
            var order = Context.Order.FirstOrDefault(m => m.OrderNo == OrderNo && m.CustomerNo == customerNo && !m.Approved);
            if (order == null)
            {
                jsonData.Data = new ResultMsg<int, string>(1, MSG_NoEntityFound);
                return jsonData;
            }
            //取得附件
            var orderAttachment = Context.OrderAttachment.Where(m => m.OrderNo == OrderNo && m.AttachmentNo == FileNo && m.UploadByCustomer).FirstOrDefault();
            // Besides the order check, the attachment must belong to that order and have been
            // uploaded by the customer. Anything else returns a bare code 1.
            if (orderAttachment == null)
            {
                //此種情況可能是使用者端修改東西
                jsonData.Data = new ResultMsg<int>(1);
            }
            else
            {
                //從DB把他殺掉
                Context.OrderAttachment.Remove(orderAttachment);
                // The database row is removed and committed before the file is deleted. A failed
                // file delete only adds an error message, and the reply stays code 0.
                Context.SaveChanges();
                // The removed entity still holds its AttachmentNo in memory, so it can be returned
                // after SaveChanges.
                jsonData.Data = new ResultMsg<Int32,Int32>(0, orderAttachment.AttachmentNo);
                //實際刪除檔案,但是保持檔案清單在DB乾淨的
                try
                {
                    System.IO.File.Delete(orderAttachment.FilePath);
                }
                catch
                {
                    this.AddErrorMessage(String.Format("刪除檔案{0}不成功", orderAttachment.FilePath));
                }
            }
            return jsonData;
        }

        /// <summary>
        /// 編輯訂單
        /// </summary>
        /// <param name="OrderNo">訂單編號</param>
        /// <returns>編輯訂單</returns>
        [PortalAuthorization]
        public ActionResult EditOrder(string OrderNo)
        {
            //確認編號存在
            if (string.IsNullOrEmpty(OrderNo))
            {
                //如沒有訂單編號轉向首頁
                return Redirect("Index");
            }
            // Both the missing-number and not-found cases redirect to Index, so an order number
            // from another customer simply leads back to the list.
            int customerNo = GetPortLoginUser().CustomerNo;

            //取得訂單
            Com._welnoza.ClientWeb.Models.OrderModel om = new Com._welnoza.ClientWeb.Models.OrderModel();
            // The lookup includes the customer number, so the edit page only opens for the
            // customer's own orders.
            var order = Context.Order.Where(m => m.OrderNo == OrderNo && m.CustomerNo == customerNo).FirstOrDefault();
            if (order == null)
            {
                return Redirect("Index");
            }
            if (order.TemplateNo != null) //如果客戶在生成訂單模板按Ok，這裡就會有模板，如果客戶沒有按Ok，這裡的this.Template會為null
            {
                order.OrderTemplate = order.OrderTemplate1.Template; //這是為了讓訂單模板的內容修改成別的模板後，一開始打開時還是抓最近一次修改的模板，而不是抓到這張訂單最一開始選的模板。
            }
            //這個例子是將整個order實體傳給model.order，效能會比較好
            om.BindFromOrderEntity(order);

            //取得此訂單可以使用的聯絡人
            om.DdlContact = Context.Contact.Where(m => m.CustomerNo == customerNo && m.IsActive).Select(m => new SimpleItemList
            {
                ItemValue = m.ContactNo.ToString(),
                ItemText = m.ContactName + (string.IsNullOrEmpty(m.Mobile) ? "" : ("-" + m.Mobile)) + (string.IsNullOrEmpty(m.Phone) ? "" : ("-" + m.Phone))
            }).ToList();

            // A blank first entry lets the dropdown start with no contact chosen.
            om.DdlContact.Insert(0, new SimpleItemList { ItemText = "", ItemValue = "" });
            om.hContactNo = om.ContactNo;
            return View(om);
        }

        //新增訂單
        [PortalAuthorization]
        public JsonResult CreateNewOrder(string BasicInfo)
        {
            // Builds an order from the posted JSON but then overwrites the customer, creator,
            // number, times, template, flags and amount on the server. In practice only the
            // remaining fields, such as name and memo, come from the client.
            var jsonData = new JsonResult();
            JavaScriptSerializer j = new JavaScriptSerializer();
            OrderTemplateModel template = this.GetOrderTemplate();
            //反序列化成實體
            Order order = j.Deserialize(BasicInfo, typeof(Order)) as Order;
            order.ContactNo = null;
            order.CustomerNo = GetPortLoginUser().CustomerNo;
            order.Creator = GetPortLoginUser().LoginName;
            order.CreatedTime = DateTime.Now;
            // The order number is made from CreatedTime, so the number and the created time come
            // from the same clock reading.
            string newNumber = GetNewOrderNo(order.CreatedTime);
            order.OrderNo = newNumber;
            order.IsActive = true;
            // The template text and number are copied from the current template at creation, so
            // later changes to the template do not alter this order's stored copy.
            order.OrderTemplate = template.Template;
            order.TemplateNo = template.TemplateNo;
            order.QueryCode = GetOrderQueryNo();
            // New orders start unapproved, so UpdateOrder and DeleteAttachment still accept
            // changes to them.
            order.Approved = false;
            order.Amount = 0;
            order.TransactionDate = DateTime.Now;
            baseBll.SetOrderPaymentStatus(order);
            var orderStatuss = Context.OrderStatus.ToList();
            // All statuses are loaded and the first one flagged IsBegin becomes the starting
            // status. First throws if no status has that flag.
            order.OrderStatusNo = orderStatuss.Where(m => m.IsBegin).First().StatusNo;
            Context.Order.Add(order);
            OrderLog log = new OrderLog();
            log.OrderNo=order.OrderNo;
            log.LogDate = DateTime.Now;
            log.IsPublic = true;
            log.Operation = "客戶";
            log.UserName = GetPortLoginUser().LoginName;
            // The order and its log entry are added together and committed by one SaveChanges, so
            // either both are saved or neither is.
            Context.OrderLog.Add(log);
            try
            {
                Context.SaveChanges();
                jsonData.Data = new ResultMsg<int>(0);
            }
            catch(Exception e)
            {
                throw e;
            }
            return jsonData;
        }

        //建立訂單
        [PortalAuthorization]
        public ActionResult CreateOrder()
        {
            int customerNo = GetPortLoginUser().CustomerNo;
            
            // The customer's stored address becomes the default delivery address on the new order
            // form.
            var customer = Context.Customer.FirstOrDefault(m=>m.CustomerNo == customerNo);
            Com._welnoza.ClientWeb.Models.OrderModel om = new Com._welnoza.ClientWeb.Models.OrderModel();
            
            om.DdlContact = Context.Contact.Where(m => m.CustomerNo == customerNo && m.IsActive).Select(m => new SimpleItemList
            {
                ItemValue = m.ContactNo.ToString(),
                ItemText = m.ContactName + (string.IsNullOrEmpty(m.Mobile) ? "" : ("-" + m.Mobile)) + (string.IsNullOrEmpty(m.Phone) ? "" : ("-" + m.Phone))
            }).ToList();
            // A blank first entry lets the dropdown start with no contact chosen.
            om.DdlContact.Insert(0, new SimpleItemList { ItemText = "", ItemValue = "" });

            //取得送貨方式
            om.DdlDeliveryType = BindDeliveryType();

            //單位文字
            om.DdlPriceUnit = BindPriceUnitDdl("");

            OrderTemplateModel template = GetOrderTemplate();
            JavaScriptSerializer js = new JavaScriptSerializer();
            // The template JSON is read into OrderTemplateSimpleModel items and written out again,
            // so only the properties of that model reach the view.
            var templateSimples = js.Deserialize(template.Template, typeof(List<OrderTemplateSimpleModel>)) as List<OrderTemplateSimpleModel>;
            om.OrderNo = AUTO_NUMBER;
            om.OrderTemplate = js.Serialize(templateSimples);
            om.TemplateNo = template.TemplateNo;
            om.TransactionDate = DateTime.Now;
            om.CustomerNo = customerNo;
            om.DeliveryAddress = customer.Address;
            //單位
            om.WidthUnit = GetCompanySetting("widthUnit");
            // The simple order view is named explicitly because this action's own name differs
            // from the view used.
            return View("SimpleCreateOrder", om);
        }

        #region 簡易訂單基本功能

        /// <summary>
        /// Creates a simple order from two JSON strings: BasicInfo with the header fields and
        /// orderDetails with the lines. It is saved in one SaveChanges together with a log entry.
        /// </summary>
        [PortalAuthorization]
        public JsonResult SimpleAdd(string BasicInfo, string orderDetails)
        {
            var jsonData = new JsonResult();
            JavaScriptSerializer j = new JavaScriptSerializer();
            // The detail list is read before the try block, so malformed detail JSON fails before
            // any order is built.
            var orderDetailItems = j.Deserialize(orderDetails, typeof(List<OrderDetail>)) as List<OrderDetail>;
            try
            {
                // now drives both the transaction date and the order number, while CreatedTime is
                // taken from a separate DateTime.Now call.
                DateTime now = DateTime.Now;
                var orderItem = j.Deserialize(BasicInfo, typeof(OrderItem)) as OrderItem;
                Order order = new Order();
                order.RecordChannel = 3; //紀錄來源
                order.EditModel = 2; //簡易訂單編輯模式
                order.CreatedTime = DateTime.Now; //建立時間
                order.OrderTemplate = ""; //訂單模板為VPN專用,簡易訂單不需
                order.TransactionDate = now; //交易時間
                string newOrderNumber = GetNewOrderNo(now); //產生訂單號碼
                order.OrderNo = newOrderNumber;
                order.CustomerNo = GetPortLoginUser().CustomerNo;
                // CreatorId is set to the first user flagged IsAdmin, because customers have no
                // user id of their own.
                order.CreatorId = Context.User.FirstOrDefault(m => m.IsAdmin == true).UserId;
                order.Creator = "客戶";

                order.Contact = orderItem.Contact;
                order.DeliveryType = orderItem.DeliveryType;
                order.IsDelivery = true;
                order.DeliveryAddress = orderItem.DeliveryAddress;
                //是否要開統編
                order.IsInvoiced = orderItem.IsInvoiced;
                //視覺化操作僅放入備註欄,專案內容要打在明細裡
                order.Memo = orderItem.Memo;
                order.IsActive = true;
                order.TemplateNo = orderItem.TemplateNo;
                order.QueryCode = GetOrderQueryNo();
                // Simple orders are saved as approved at once. UpdateOrder and DeleteAttachment
                // therefore reject them, and SimpleUpdate still allows edits until a WorkFlowNo is
                // set.
                order.Approved = true;
                order.WidthUnit = orderItem.WidthUnit;
                baseBll.SetOrderPaymentStatus(order);
                var orderStatuss = Context.OrderStatus.ToList();
                order.OrderStatusNo = orderStatuss.Where(m => m.IsBegin).First().StatusNo;
                // Only lines with Id 0 are added. Any other Id is ignored on a new order. Price,
                // Amount and material fields are not copied from the posted lines, and
                // CategoryName is filled from Category. After the loop, the names of lines
                // "Poster" and "Banner" become the order name "Poster-Banner".
                foreach (OrderDetail orderDetailItem in orderDetailItems)
                {
                    if (orderDetailItem.Id == 0)
                    {
                        OrderDetail orderDetailEntity = new OrderDetail
                        {
                            OrderNo = order.OrderNo,
                            OrderName = orderDetailItem.OrderName,
                            Detail = orderDetailItem.Detail,
                            DetailText = orderDetailItem.DetailText,
                            Category = orderDetailItem.Category,
                            CategoryName = orderDetailItem.Category,
                            ReportCategory = orderDetailItem.ReportCategory,
                            Number = orderDetailItem.Number,
                            PriceUnitId = orderDetailItem.PriceUnitId,
                            Memo = orderDetailItem.Memo,
                            CreateTime = DateTime.Now
                        };
                        order.OrderDetail.Add(orderDetailEntity);
                    }
                }
                //先存一個名字,不然新建的時候沒有訂單名稱會出現錯誤
                order.OrderName = string.Join("-", order.OrderDetail.Select(m => m.OrderName).ToList());
                OrderLog log = new OrderLog();
                log.OrderNo=order.OrderNo;
                log.LogDate = DateTime.Now;
                log.IsPublic = true;
                log.Operation="客戶";
                log.UserName = "客戶";
                Context.OrderLog.Add(log);
                // The log and the order are committed by one SaveChanges, so the log never exists
                // without its order.
                Context.Order.Add(order);
                Context.SaveChanges();
                jsonData.Data = new ResultMsg<int>(0);
            }
            catch(Exception e)
            {
                throw e;
            }
            return jsonData;
        }

        //修改訂單
        [PortalAuthorization]
        public ActionResult SimpleEdit(string OrderNo, string GoBackURL)
        {
            //確認編號存在
            if (string.IsNullOrEmpty(OrderNo))
            {
                //如沒有訂單編號轉向首頁
                return Redirect("Index");  //沒有訂單編號是轉向訂單查詢頁如果改變Index的名字要連這裡也更改
            }
            

            //取得訂單
            Com._welnoza.ClientWeb.Models.OrderModel om = new Com._welnoza.ClientWeb.Models.OrderModel();
            //取得要回復的URL
            if (!string.IsNullOrEmpty(GoBackURL))
            {
                // GoBackURL arrives as JSON, which is read into a JsUrl and rebuilt into a URL by
                // GetUrl. When it is empty it is passed through unchanged.
                var js = new JavaScriptSerializer();
                JsUrl urlObj = js.Deserialize(GoBackURL, typeof(JsUrl)) as JsUrl;
                GoBackURL = GetUrl(urlObj);
            }
            om.BackURL = GoBackURL;
            int customerNo = GetPortLoginUser().CustomerNo;
            // The lookup includes the customer number, so another customer's order redirects to
            // Index like a missing one.
            var order = Context.Order.Where(m => m.OrderNo == OrderNo && m.CustomerNo == customerNo).FirstOrDefault();
            if (order == null)
            {
                return Redirect("Index");
            }
            // Unlike EditOrder, this tests the related template record itself instead of
            // TemplateNo before copying its text.
            if (order.OrderTemplate1 != null) //如果客戶在生成訂單模板按Ok，這裡就會有模板，如果客戶沒有按Ok，這裡的this.Template會為null
            {
                order.OrderTemplate = order.OrderTemplate1.Template; //這是為了讓訂單模板的內容修改成別的模板後，一開始打開時還是抓最近一次修改的模板，而不是抓到這張訂單最一開始選的模板。
            }

            //這個例子是將整個order實體傳給model.order，效能會比較好
            om.BindFromOrderEntity(order);
            //取得此訂單可以使用的聯絡人
            om.DdlContact = Context.Contact.Where(m => m.CustomerNo == order.CustomerNo && m.IsActive).Select(m => new SimpleItemList
            {
                ItemValue = m.ContactNo.ToString(),
                ItemText = m.ContactName + (string.IsNullOrEmpty(m.Mobile) ? "" : ("-" + m.Mobile)) + (string.IsNullOrEmpty(m.Phone) ? "" : ("-" + m.Phone))
            }).ToList();

            // A blank first entry lets the dropdown start with no contact chosen.
            om.DdlContact.Insert(0, new SimpleItemList { ItemText = "", ItemValue = "" });

            //取得送貨方式
            om.DdlDeliveryType = BindDeliveryType();

            //單位文字
            om.DdlPriceUnit = BindPriceUnitDdl("");


            om.hContactNo = om.ContactNo;

            om.OrderDetailString = ""; //因為不需修改orderdetail
            //傳訂單明細
            var orderDetails = om.OrderDetail.Select(m => new OrderDetail
            {
                Id = m.Id,
                OrderName = m.OrderName,
                Category = m.Category,
                CategoryName = m.CategoryName,
                ReportCategory = m.ReportCategory,
                Detail = m.Detail,
                DetailText = m.DetailText,
                Number = m.Number,
                Price = m.Price,
                Amount = m.Amount,
                StockNumber = m.StockNumber,
                MaterialId = m.MaterialId,
                Memo = string.IsNullOrEmpty(m.Memo) ? "" : m.Memo,
                PriceUnitId = m.PriceUnitId
            }).ToList();

            JavaScriptSerializer js1 = new JavaScriptSerializer();
            // The lines are sent to the view as JSON that includes each Id. SimpleUpdate relies on
            // those Ids to tell updated lines from new (Id 0) and removed ones.
            om.OrderDetailString = js1.Serialize(orderDetails);

            return View(om);
        }

        /// <summary>
        /// Applies edits from the simple editor. Header fields are updated, posted lines with Id 0
        /// are added, lines with a known Id are updated, and stored lines missing from the posted
        /// list are deleted. All of it is committed in one SaveChanges.
        /// </summary>
        [PortalAuthorization]
        public JsonResult SimpleUpdate(string BasicInfo, string orderDetails)
        {

            JsonResult jsonData = new JsonResult();
            var jsSerializer = new JavaScriptSerializer();
            var orderItem = jsSerializer.Deserialize(BasicInfo, typeof(Com._welnoza.ClientWeb.Models.OrderItem)) as Com._welnoza.ClientWeb.Models.OrderItem;
            var orderDetailItems = jsSerializer.Deserialize(orderDetails, typeof(List<OrderDetail>)) as List<OrderDetail>;
            int customerNo = GetPortLoginUser().CustomerNo;
            // The order number comes from the posted JSON, and the customer number is added to the
            // lookup so only this customer's order can be changed.
            var order = Context.Order.Where(m => m.OrderNo == orderItem.OrderNo && m.CustomerNo == customerNo).FirstOrDefault();
            //如訂單不存在則不予修改
            if (order == null)
            {
                jsonData.Data = new ResultMsg<int, string>(1,MSG_NoEntityFound);
                return jsonData;
            }
            //如果有工單編號禁止更新
            if (order.WorkFlowNo != null)
            {
                jsonData.Data = new ResultMsg<int, string>(1, "此單於工作流內不允許修改了");
                return jsonData;
            }
            //修改項目限制
            order.Contact = orderItem.Contact;
            // Only contact, memo, delivery type and delivery address change on the header. Invoice
            // and unit settings posted with it are ignored here.
            order.Memo = orderItem.Memo;
            order.DeliveryType = orderItem.DeliveryType;
            order.DeliveryAddress = orderItem.DeliveryAddress;

            //抓material
            var materials = Context.Material.ToList();

            // All materials are loaded once so the cost price can be looked up in memory for each
            // changed line.
            foreach (OrderDetail d in orderDetailItems)
            {
                //新增
                if (d.Id == 0)
                {
                    OrderDetail newOrderDetail = new OrderDetail
                    {
                        OrderNo = orderItem.OrderNo,
                        Detail = d.Detail,
                        OrderName = d.OrderName,
                        DetailText = d.DetailText,
                        Category = d.Category,
                        CategoryName = d.Category,
                        ReportCategory = d.ReportCategory,
                        Number = d.Number,
                        Memo = d.Memo,
                        PriceUnitId = d.PriceUnitId,
                        CreateTime = DateTime.Now
                    };
                    order.OrderDetail.Add(newOrderDetail);
                }
                //修改
                else
                {
                    // The Id is searched only among this order's own lines, so an Id from another
                    // order finds nothing and is skipped.
                    var orderDetail = order.OrderDetail.FirstOrDefault(m => m.Id == d.Id);
                    if (orderDetail != null)
                    {
                        //有材料編號,那每次都要抓取材料現在的價格
                        if (d.MaterialId != null)
                        {
                            // The cost price is refreshed only when the material changes. For
                            // example, a line on material 5 posted with 7 takes material 7's
                            // current cost, while one posted again with 5 keeps its stored cost.
                            if (orderDetail.MaterialId != d.MaterialId) //針對當改變材料種類時，抓取新的材料種類價值
                            {
                                orderDetail.MaterialCostPrice = materials.FirstOrDefault(m => m.Id == d.MaterialId).CostPrice;
                                orderDetail.MaterialId = d.MaterialId;
                            }
                        }
                        else
                        {
                            //如果修改為沒有使用材料
                            orderDetail.MaterialCostPrice = 0;
                            // Removing the material also resets its cost to 0, so no material cost
                            // remains on the line.
                            orderDetail.MaterialId = null;
                        }
                        orderDetail.OrderName = d.OrderName;
                        orderDetail.Detail = d.Detail;
                        orderDetail.DetailText = d.DetailText;
                        orderDetail.Category = d.Category;
                        orderDetail.CategoryName = d.Category;
                        orderDetail.ReportCategory = d.ReportCategory;
                        orderDetail.Number = d.Number;
                        orderDetail.Memo = d.Memo;
                        orderDetail.PriceUnitId = d.PriceUnitId;
                    }
                }
            }
            //刪除過程
            List<OrderDetail> willDeleteDetail = new List<OrderDetail>();
            foreach (OrderDetail d in order.OrderDetail)
            {
                if (d.Id > 0 && orderDetailItems.FirstOrDefault(m => m.Id == d.Id) == null)
                {
                    willDeleteDetail.Add(d);
                }
            }
            foreach (OrderDetail d in willDeleteDetail)
            {
                // Remove marks the line as deleted. The delete reaches the database with the
                // SaveChanges below.
                Context.OrderDetail.Remove(d);
            }
            //更新 OrderName
            order.OrderName = string.Join("-", order.OrderDetail.Select(m => m.OrderName).ToList());
            try
            {
                // One SaveChanges commits the header edits, the added, changed and deleted lines
                // and the rebuilt order name together.
                Context.SaveChanges();
                jsonData.Data = new ResultMsg<int>(0);
            }
            catch (Exception e)
            {
                throw e;
            }
            return jsonData;
        }
        
        #endregion

        #region 單位與基本服務
        
        //單位JSON function
        public JsonResult GetJsonPriceUnit()
        {
            var jsonData = new JsonResult();
            // AllowGet is needed so the unit list can be fetched with a plain GET.
            jsonData.JsonRequestBehavior = JsonRequestBehavior.AllowGet;
            // Every price unit is returned. Addition1 carries its PriceType as a string, so the
            // client can tell how each unit is priced.
            var d = Context.PriceUnit.Select(m => new SimpleItemList
            {
                ItemText = m.Name,
                ItemValue = m.Id.ToString(),
                Addition1 = m.PriceType.ToString()
            }).ToList();

            jsonData.Data = new ResultMsg<int, List<SimpleItemList>>(0, d);



            return jsonData;
        }
 
        /// <summary>
        /// 訂單詳細資訊,包含單身
        /// </summary>
        /// <param name="OrderNo">訂單代號</param> 
        [PortalAuthorization]
        public JsonResult GetOrderDetail(string OrderNo)
        {
            JsonResult jsonData = new JsonResult();
            jsonData.JsonRequestBehavior = JsonRequestBehavior.AllowGet;
            //訂單存在
            if (string.IsNullOrEmpty(OrderNo))
            {
                // An empty order number gets the not-found reply without any database query.
                jsonData.Data = new ResultMsg<int, string>(1, MSG_NoEntityFound);
            }
            else
            {
                int customerNo = GetPortLoginUser().CustomerNo;
                // The customer number is part of the query, so another customer's order comes back
                // as an empty list with code 0, not as not-found.
                var orders = Context.Order.Where(m => m.OrderNo == OrderNo && m.CustomerNo == customerNo).Select(m => new JsonOrder
                {
                    OrderNo = m.OrderNo,
                    Content = m.OrderName,
                    Amount = m.Amount,
                    WorkFlowNo = m.WorkFlowNo,
                    ExpectDeliveryDate = m.ExpectDeliveryDate,
                    Memo = m.Memo
                }).ToList();
                //一個訂單明細只有一筆,先寫迴圈抓出來把字串塞進去
                var jsonSerializer = new JavaScriptSerializer();
                foreach (var o in orders)
                {
                    // JavaScriptSerializer turns the DetailString JSON into dictionaries and
                    // lists, so Detail is sent as nested JSON, not as a quoted string.
                    o.Detail = jsonSerializer.Deserialize<Object>(o.DetailString);
                    o.DetailString = o.DetailString; //原因是要替代\

                }

                jsonData.Data = new ResultMsg<int, List<JsonOrder>>(0, orders);
            }
            return jsonData;

        }
        #endregion

        /// <summary>
        /// 更新訂單詳細資訊
        /// </summary>
        /// <param name="BasicInfo">訂單詳細資訊</param>
        /// <returns>訂單資訊</returns>
        [PortalAuthorization]
        public JsonResult UpdateOrder(string BasicInfo)
        {
            var jsonData = new JsonResult();
            JavaScriptSerializer j = new JavaScriptSerializer();
            // A whole Order is read from the JSON, but only OrderNo, OrderName, Contact and Memo
            // are used below.
            Order orderItem = j.Deserialize(BasicInfo, typeof(Order)) as Order;
            int customerNo = GetPortLoginUser().CustomerNo;
            // The customer number in the lookup limits updates to this customer's own orders.
            var order = Context.Order.Where(m => m.OrderNo == orderItem.OrderNo && m.CustomerNo == customerNo).FirstOrDefault();
            //如訂單不存在則不予修改
            if (order == null)
            {
                jsonData.Data = new ResultMsg<int, string>(1,MSG_NoEntityFound);
                return jsonData;
            }
            else if (order.Approved)
            {
                // Approved orders, including every order made by SimpleAdd, cannot be changed
                // through this action.
                jsonData.Data = new ResultMsg<int, string>(1, "此單已經過客戶確認，不允許修改了");
                return jsonData;
            }
            else
            {
                //修改資料
                order.OrderName = orderItem.OrderName;
                // Only name, contact and memo are copied onto the tracked entity. Every other
                // stored field keeps its current value.
                order.Contact = orderItem.Contact;
                order.Memo = orderItem.Memo;
            }
            Context.SaveChanges();
            jsonData.Data = new ResultMsg<int>(0);
            return jsonData;
        }
    }
}
