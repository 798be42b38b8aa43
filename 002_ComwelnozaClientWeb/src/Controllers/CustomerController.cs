/*
 * Serves the back-office screens for customers, suppliers (the Factory entity), customer
 * categories and customer deposits, reading and writing them through the Context inherited from
 * BaseController. Page actions build a filtered IQueryable, count it for the pager and hand a
 * model to a view. JSON actions validate the input, change tracked entities, call SaveChanges
 * once, and answer with Code 0 on success or Code 1 with a Message. Customer import runs in a
 * fixed order: FileUpload saves the Excel file, NPOIHelper reads it into rows, CheckCustomerData
 * turns the rows into unsaved Customer objects plus a message, and only an empty message lets
 * FileUpload add and save them. Two export actions write the customer and supplier lists to .xls
 * with NPOI.
 */
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Utilities;
using MvcPager;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Web.Mvc;

namespace Com._welnoza.ClientWeb.Controllers
{
    /// <summary>
    /// The class-level Authorization attribute covers every action below, in addition to each
    /// action's own Permission code.
    /// </summary>
    [Authorization]
    public class CustomerController : BaseController
    {
        /// <summary>
        /// 客户管理
        /// </summary>
        [Permission(PermissionNo = "P0301")]
        public ActionResult Index(string Keywords, int? sCategory, string page)
        {
            // The category list is loaded into the model on every request, whatever filters are
            // applied.
            CustomerList model = new CustomerList();
            model.Categories = BindCustomerCategory();
            PagerConfig pagerConfig = GetPagerConfig(page);
            // The raw filter values go into RouterDirectory with the page model; Keywords is
            // stored here before it is trimmed below.
            model.RouterDirectory.Add("Keywords", Keywords);
            model.RouterDirectory.Add("sCategory", sCategory);
            // Contact and CustomerCategory are eager-loaded, so each customer row arrives with its
            // contacts and category in the same query instead of lazy loading them one customer at
            // a time.
            IQueryable<Customer> list = Context.Customer.Include(m => m.Contact).Include(m => m.CustomerCategory).AsQueryable();
            if (!string.IsNullOrEmpty(Keywords))
            {
                Keywords = Keywords.Trim();
                // A keyword matches a substring of the full name, the short name or the search
                // key, and Entity Framework turns Contains into a SQL LIKE test.
                list = list.Where(m => m.CustomerFullName.Contains(Keywords) || m.CustomerShortName.Contains(Keywords) || m.SearchKey.Contains(Keywords));
            }
            if (sCategory != null)
            {
                list = list.Where(m => m.CategoryId == sCategory.Value);
            }
            // Ordering by IsActive descending puts active customers (true) before inactive ones,
            // and each group is then sorted by SearchKey. A fixed order has to exist before
            // paging, so each page is a stable slice.
            list = list.OrderByDescending(m => m.IsActive).ThenBy(m => m.SearchKey);
            // Count runs the filtered query once to get the total for the pager; ToPagedList then
            // fetches only the rows for CurrentPage.
            pagerConfig.TotalRecord = list.Count();
            model.Customers = list.ToPagedList(pagerConfig.CurrentPage, pagerConfig.PageSize);
            model.PagerConfig = pagerConfig;
            return View(model);
        }

        /// <summary>
        /// 添加客户
        /// </summary>
        [HttpPost]
        [Permission(PermissionNo = "P0302", IsJson = true)]
        public JsonResult Add(Customer customer, string contactName)
        {
            // Creation date, organization flag, active flag and a LoginId from GetCustomerLoginId
            // are set on the server and overwrite anything posted for those fields.
            JsonResult json = new JsonResult();
            string message = string.Empty;
            customer.CreatedDate = DateTime.Now;
            customer.IsOrganization = true;
            customer.LoginId = GetCustomerLoginId();
            customer.IsActive = true;
            // If the logged-in user's SoftwareIsAuthorized flag is false, adding is refused once
            // the table holds ten or more customers, inactive ones included. For example, with 10
            // rows the 11th add gets the unauthorized message.
            if (!GetLoginUser().SoftwareIsAuthorized && Context.Customer.Count() >= 10)
            {
                json.Data = new { Code = 1, Message = BaseController.MSG_Software_UnAuthorized };
                return json;
            }
            // The password is replaced by its MD5Utility hash only when CanLogin is set; otherwise
            // the posted value is stored unchanged.
            if (customer.CanLogin) { customer.Password = MD5Utility.MD5Encrypt(customer.Password); }
            // An existing customer, active or not, with the same full name or the same short name
            // rejects the add.
            Customer exitedCustomer = Context.Customer.FirstOrDefault(m => m.CustomerFullName == customer.CustomerFullName || m.CustomerShortName == customer.CustomerShortName);
            if (exitedCustomer != null) { json.Data = new { Code = 1, Message = "客户全称已存在" }; return json; }
            // A posted contact name becomes an active main contact. It is attached through the
            // Contact navigation collection, so it is inserted by the same SaveChanges as the
            // customer.
            if (!string.IsNullOrEmpty(contactName))
            {
                Contact contact = new Contact();
                contact.IsActive = true;
                contact.IsMain = true;
                contact.ContactName = contactName;
                if (!string.IsNullOrEmpty(customer.Phone))
                {
                    // A phone whose first character is 1 is stored as the contact's mobile number
                    // and anything else as a landline. Unlike the import path, the length is not
                    // checked here.
                    if (customer.Phone.Substring(0, 1) == "1") { contact.Mobile = customer.Phone; } else { contact.Phone = customer.Phone; }
                }
                customer.Contact.Add(contact);
            }
            try
            {
                Context.Customer.Add(customer);
                Context.SaveChanges();
                // After SaveChanges, customer.CustomerNo holds the key the database assigned, and
                // that key is returned to the client.
                json.Data = new { Code = 0, CustomerNo = customer.CustomerNo };
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return json;
        }

        /// <summary>
        /// 更新客户
        /// </summary>
        [HttpPost]
        [Permission(PermissionNo = "P0303", IsJson = true)]
        public JsonResult Update(Customer customer)
        {
            JsonResult json = new JsonResult();
            string message = string.Empty;
            // The stored row is loaded and only the fields assigned below are copied from the
            // post. Password, LoginId, Balance, CreatedDate and IsOrganization therefore keep
            // their stored values.
            Customer dbEntity = Context.Customer.FirstOrDefault(m => m.CustomerNo == customer.CustomerNo);
            // This is the same ten-customer check as in Add, so an install without the authorized
            // flag that is at or above that count cannot edit customers either.
            if (!GetLoginUser().SoftwareIsAuthorized && Context.Customer.Count() >= 10)
            {
                json.Data = new { Code = 1, Message = BaseController.MSG_Software_UnAuthorized };
                return json;
            }
            if (dbEntity == null) { json.Data = new { Code = 1, Message = BaseController.MSG_NoEntityFound }; return json; }
            // Excluding the customer's own number lets it keep its current names. Taking another
            // customer's full name or short name is still refused.
            Customer exitedCustomer = Context.Customer.FirstOrDefault(m =>  m.CustomerNo != customer.CustomerNo && (m.CustomerFullName == customer.CustomerFullName || m.CustomerShortName == customer.CustomerShortName));
            if (exitedCustomer != null) { json.Data = new { Code = 1, Message = "客户全称已存在" }; return json; }
            dbEntity.CustomerFullName = customer.CustomerFullName;
            dbEntity.CustomerShortName = customer.CustomerShortName;
            dbEntity.Address = customer.Address;
            dbEntity.Phone = customer.Phone;
            dbEntity.Description = customer.Description;
            dbEntity.SearchKey = customer.SearchKey;
            dbEntity.CanLogin = customer.CanLogin;
            dbEntity.UseBalanceFirst = customer.UseBalanceFirst;
            dbEntity.IsActive = customer.IsActive;
            dbEntity.CategoryId = customer.CategoryId;
            Context.SaveChanges();
            json.Data = new { Code = 0 };
            return json;
        }

        /// <summary>
        /// 删除客户
        /// </summary>
        [HttpPost]
        [Permission(PermissionNo = "P0304", IsJson = true)]
        public JsonResult Delete(int customerNo)
        {
            JsonResult json = new JsonResult();
            string message = string.Empty;
            Customer dbEntity = Context.Customer.FirstOrDefault(m => m.CustomerNo == customerNo);
            if (dbEntity == null) { json.Data = new { Code = 1, Message = BaseController.MSG_NoEntityFound }; } else
            {
                // Any nonzero balance, positive or negative, blocks deletion before anything is
                // removed.
                if (dbEntity.Balance != 0)
                {
                    json.Data = new { Code = 1, Message = "客户账户有余额，不允许删除！" };
                    return json;
                }
                //删除联系人
                for (int i = dbEntity.Contact.ToList().Count - 1; i >= 0; i--)
                {
                    // Walking from the last index down means no removal shifts a position still to
                    // be visited. Each pass takes a fresh ToList snapshot of the navigation
                    // collection.
                    Context.Contact.Remove(dbEntity.Contact.ToList()[i]);
                }
                //删除充值记录
                for (int i = dbEntity.CustomerDeposit.ToList().Count - 1; i >= 0; i--)
                {
                    Context.CustomerDeposit.Remove(dbEntity.CustomerDeposit.ToList()[i]);
                }
                //删除下单材料绑定
                for (int i = dbEntity.CustomerMaterial.ToList().Count - 1; i >= 0; i--)
                {
                    Context.CustomerMaterial.Remove(dbEntity.CustomerMaterial.ToList()[i]);
                }
                // Contacts, deposits and material bindings are marked for deletion before the
                // customer, so the single SaveChanges below deletes the dependents and the parent
                // together.
                Context.Customer.Remove(dbEntity);
                try
                {
                    // Any exception from SaveChanges is reported to the client as the customer
                    // already having orders, because order rows are not removed above.
                    Context.SaveChanges();
                }
                catch { json.Data = new { Code = 1, Message = "客户下已有订单记录，不允许删除！" }; return json; }
                // The customer number is still readable here because the deleted entity object
                // stays in memory.
                json.Data = new { Code = 0, CustomerNo = dbEntity.CustomerNo };
            }
            return json;
        }

        /// <summary>
        /// 获取客户信息by customerNo
        /// </summary>
        [Permission(PermissionNo = "P0301")]
        public JsonResult GetCustomer(int customerNo)
        {
            JsonResult json = new JsonResult();
            // AllowGet lets this JSON be sent in reply to a GET request, which MVC refuses by
            // default for a JsonResult.
            json.JsonRequestBehavior = JsonRequestBehavior.AllowGet;
            Customer dbEntity = Context.Customer.FirstOrDefault(m => m.CustomerNo == customerNo);
            if (dbEntity == null) { json.Data = new { Code = 1, Message = BaseController.MSG_NoEntityFound }; } else
            {
                // The anonymous projection sends only these fields, leaving out Password and the
                // navigation collections. CustomerCategory is read only when CategoryId has a
                // value; otherwise CategoryName is an empty string.
                var dbModel = new
                {
                    dbEntity.CustomerNo,
                    dbEntity.CustomerFullName,
                    dbEntity.CustomerShortName,
                    dbEntity.Description,
                    dbEntity.Address,
                    dbEntity.Phone,
                    dbEntity.SearchKey,
                    dbEntity.CanLogin,
                    dbEntity.LoginId,
                    dbEntity.UseBalanceFirst,
                    dbEntity.IsActive,
                    dbEntity.Balance,
                    dbEntity.CategoryId,
                    CategoryName = dbEntity.CategoryId.HasValue ? dbEntity.CustomerCategory.Name : ""
                };
                json.Data = new { Code = 0, DbModel = dbModel };
            }
            return json;
        }

        /// <summary>
        /// 重置密码
        /// </summary>
        [HttpPost]
        [Permission(PermissionNo = "P0309", IsJson = true)]
        public JsonResult ResetPassword(int CustomerNo, string Password)
        {
            JsonResult json = new JsonResult();
            Customer dbEntity = Context.Customer.FirstOrDefault(m => m.CustomerNo == CustomerNo);
            if (dbEntity == null) { json.Data = new { Code = 1, Message = BaseController.MSG_NoEntityFound }; } else
            {
                // The new password is hashed with the same MD5Utility call that Add uses. CanLogin
                // is neither checked nor changed, so a customer without login rights still gets
                // the new hash.
                string md5Str = MD5Utility.MD5Encrypt(Password);
                dbEntity.Password = md5Str;
                Context.SaveChanges();
                json.Data = new { Code = 0 };
            }
            return json;
        }

        /// <summary>
        /// 获取客户的联系人
        /// </summary>
        [Permission(PermissionNo = "P0305")]
        public JsonResult GetContactByCustomerNo(int CustomerNo)
        {
            JsonResult json = new JsonResult();
            json.JsonRequestBehavior = JsonRequestBehavior.AllowGet;
            // Only active contacts of this customer are returned, with no explicit ordering, and
            // only the projected fields leave the server.
            IQueryable<Contact> contacts = Context.Contact.Where(m => m.IsActive && m.CustomerNo == CustomerNo);
            var conatctResult = contacts.Select(m => new
            {
                m.ContactName,
                m.Phone,
                m.Mobile,
                m.Email,
                m.QQ,
                m.Other,
                m.IsMain
            }).ToList();
            json.Data = new { Code = 0, ContactList = conatctResult };
            return json;

        }

        /// <summary>
        /// 客户充值
        /// </summary>
        [Permission(PermissionNo = "P0310")]
        public ActionResult Deposit(int CustomerNo, string sb, string se, string sk, string page)
        {
            // Deposit history is always scoped to one CustomerNo. The date range and memo filters
            // come from GetDeposits, and all four values go into RouterDirectory.
            DepositList model = new DepositList();
            model.DdlCustomer = BindCustomerDdl();
            PagerConfig pagerConfig = GetPagerConfig(page);
            model.RouterDirectory.Add("CustomerNo", CustomerNo);
            model.RouterDirectory.Add("sb", sb);
            model.RouterDirectory.Add("se", se);
            model.RouterDirectory.Add("sk", sk);
            IQueryable<CustomerDeposit> list = GetDeposits(CustomerNo, sb, se, sk);

            pagerConfig.TotalRecord = list.Count();
            // The totals are summed only when rows exist. A database SUM over no rows gives null,
            // which LINQ to Entities cannot place into a non-nullable total, so an empty result
            // keeps the model's default totals.
            if (pagerConfig.TotalRecord > 0)
            {
                //计算实收和赠送金额的总和
                model.TotalRealAmount = list.Sum(m => m.RealAmount);
                model.TotalFreeAmount = list.Sum(m => m.FreeAmount);
            }

            // Newest deposits come first. The totals above cover every filtered row, not just the
            // rows on the current page.
            model.Deposits = list.OrderByDescending(m => m.CreateTime).ToPagedList(pagerConfig.CurrentPage, pagerConfig.PageSize);
            model.PagerConfig = pagerConfig;
            return View(model);
        }

        /// <summary>
        /// 获取充值记录
        /// </summary>
        public IQueryable<CustomerDeposit> GetDeposits(int customerNo, string sb, string se, string sk)
        {
            // The filters are composed without running the query; the caller decides when to
            // count, sum or page it.
            IQueryable<CustomerDeposit> list = Context.CustomerDeposit.Where(m => m.CustomerNo == customerNo);
            if (!string.IsNullOrEmpty(sb))
            {
                // DateTime.Parse reads sb with the server's current culture and throws
                // FormatException on text it cannot parse.
                DateTime startDate = DateTime.Parse(sb);
                list = list.Where(m => m.CreateTime >= startDate);
            }
            if (!string.IsNullOrEmpty(se))
            {
                DateTime endDate = DateTime.Parse(se);
                // The end bound covers the whole end day. A date D parsed at midnight becomes D
                // plus one day minus one millisecond, which is 23:59:59.999 on D, so records
                // created at any time on D pass the filter.
                endDate = endDate.AddDays(1);
                endDate = endDate.AddMilliseconds(-1);
                list = list.Where(m => m.CreateTime <= endDate);
            }

            if (!string.IsNullOrEmpty(sk))
            {
                // Memo filtering is a substring match, and a deposit with a null memo does not
                // match.
                list = list.Where(m => m.Memo.Contains(sk));
            }
            return list;
        }

        /// <summary>
        /// 充值
        /// </summary>
        [HttpPost]
        [Permission(PermissionNo = "P0310", IsJson = true)]
        public JsonResult AddDeposite(CustomerDeposit deposit)
        {
            JsonResult json = new JsonResult();
            string message = string.Empty;
            Customer dbEntity = Context.Customer.FirstOrDefault(m => m.CustomerNo == deposit.CustomerNo);
            if (dbEntity == null) { json.Data = new { Code = 1, Message = "当前客户在数据库中不存在" }; return json; }
            // Creator comes from the logged-in user and CreateTime from the server clock,
            // overwriting any posted values.
            deposit.Creator = GetLoginUser().UserName;
            deposit.CreateTime = DateTime.Now;
            Context.CustomerDeposit.Add(deposit);
            // Both the paid and the free amount raise the balance: RealAmount 100 and FreeAmount
            // 20 add 120. The new deposit row and the balance change are written by one
            // SaveChanges.
            dbEntity.Balance = dbEntity.Balance + deposit.RealAmount + deposit.FreeAmount;
            Context.SaveChanges();
            json.Data = new { Code = 0 };
            return json;
        }

        /// <summary>
        /// 导入客户资料Form
        /// </summary>
        [Permission(PermissionNo = "P0311")]
        public ActionResult Import()
        {
            // The limit is shown in megabytes rounded to two decimals, so a SizeLimitation of 1.5
            // displays as "1.5 MB".
            ViewBag.UploadSize = Math.Round(AttachmentConfigurate.SizeLimitation, 2).ToString() + " MB";
            return View();
        }

        /// <summary>
        /// 上传客户资料Excel
        /// </summary>
        [Permission(PermissionNo = "P0311")]
        public JsonResult FileUpload(HttpPostedFileBase fileToUpload)
        {
            JsonResult json = new JsonResult();
            AttachmentConfig config = AttachmentConfigurate;
            string fileName = string.Empty;
            // The extension is worked out before the null check, so the null case is handled
            // inline here. For example, "List.XLSX" gives "xlsx".
            string extension = fileToUpload == null ? "" : System.IO.Path.GetExtension(fileToUpload.FileName).Replace(".", "").ToLower();
            if (fileToUpload == null) { json.Data = new { Code = 1, Message = "请选择文件" }; return Json(json, JsonRequestBehavior.AllowGet); }
            string savePath = config.RootPath;
            // Uploads go into an Excels folder under the configured attachment root, which is
            // created on first use.
            savePath = System.IO.Path.Combine(savePath, "Excels");
            if (!Directory.Exists(savePath))
            {
                try
                {
                    Directory.CreateDirectory(savePath);
                }
                catch
                {
                    json.Data = new { Code = 1, Message = "文件目录创建失败" };
                    return Json(json, JsonRequestBehavior.AllowGet);
                }
            }
            fileName = Path.GetFileName(fileToUpload.FileName);
            // SizeLimitation is in megabytes: a value of 2 allows at most 2 × 1024 × 1024 =
            // 2,097,152 bytes.
            if (fileToUpload.ContentLength > 1024 * 1024 * config.SizeLimitation) { json.Data = new { Code = 1, Message = "文件大小超过限制" }; return Json(json, JsonRequestBehavior.AllowGet); }
            if (extension != "xlsx" && extension != "xls") { json.Data = new { Code = 1, Message = "EXCEL文件类型错误" }; return Json(json, JsonRequestBehavior.AllowGet); }
            // The file is stored under a GUID-based name that keeps only the original extension,
            // so two uploads with the same file name do not overwrite each other on disk.
            string fileRandom = "excel_" + Guid.NewGuid().ToString();
            savePath = Path.Combine(savePath, fileRandom + Path.GetExtension(fileToUpload.FileName));
            try
            {
                fileToUpload.SaveAs(savePath);
                // The saved copy is read back with 13 as the second argument, and
                // CheckCustomerData indexes cells 0 through 12 of every row it gets.
                List<List<object>> customerLists = NPOIHelper.ReadFromFile(savePath, 13);
                List<Customer> customers = new List<Customer>();
                // CheckCustomerData fills customers as a side effect and returns an empty string
                // only when the batch may be saved. Any message ends the request before a single
                // customer is added to the context.
                string msg = CheckCustomerData(customerLists, customers);
                if (!string.IsNullOrEmpty(msg))
                {
                    json.Data = new { Code = 1, Message = msg };
                    return Json(json, JsonRequestBehavior.AllowGet);
                }
                foreach (var customer in customers)
                {
                    // Each imported customer gets its own generated LoginId. An empty SearchKey is
                    // filled from PinYinConverter.GetFirst applied to the short name.
                    customer.LoginId = GetCustomerLoginId();
                    if (string.IsNullOrEmpty(customer.SearchKey)) { customer.SearchKey = PinYinConverter.GetFirst(customer.CustomerShortName); }
                    Context.Customer.Add(customer);
                }
                try
                {
                    // The whole batch, with its contacts, goes into one SaveChanges, which Entity
                    // Framework runs in one transaction, so a failure saves none of the batch.
                    Context.SaveChanges();
                }
                catch
                {
                    json.Data = new { Code = 1, Message = "客户资料保存失败" };
                    return Json(json, JsonRequestBehavior.AllowGet);
                }
                // CustomerCount is the number of customers saved in this import.
                json.Data = new { Code = 0, CustomerCount = customers.Count };
                return Json(json, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 供应商管理
        /// </summary>
        [Permission(PermissionNo = "P0312")]
        public ActionResult Factory(string Keywords)
        {
            // Only active suppliers are listed, all on one page with no paging, sorted by
            // SearchKey.
            IQueryable<Factory> list = Context.Factory.Where(m => m.IsActive);
            if (!string.IsNullOrEmpty(Keywords))
            {
                list = list.Where(m => m.FactoryName.Contains(Keywords) || m.SearchKey.Contains(Keywords) || m.Description.Contains(Keywords));
            }
            list = list.OrderBy(m => m.SearchKey);
            List<Factory> factories = list.ToList();
            foreach (Factory factory in factories)
            {
                if (!string.IsNullOrEmpty(factory.Contact))
                {
                    // For display, line breaks in Contact become <br /> and the text is
                    // HTML-decoded. These edits are made on tracked entities, but this action
                    // never calls SaveChanges, so the stored text stays as it was.
                    factory.Contact = Server.HtmlDecode(factory.Contact.Replace(Environment.NewLine, "<br />"));
                }
            }
            return View(factories);
        }

        /// <summary>
        /// 添加供应商
        /// </summary>
        [HttpPost]
        [Permission(PermissionNo = "P0312", IsJson = true)]
        public JsonResult AddFactory(Factory factory)
        {
            JsonResult json = new JsonResult();
            string message = string.Empty;
            // New suppliers are always created active. A name already used by any supplier, active
            // or not, is refused.
            factory.IsActive = true;
            Factory dbEntity = Context.Factory.FirstOrDefault(m => m.FactoryName == factory.FactoryName);
            if (dbEntity != null) { json.Data = new { Code = 1, Message = "材料供应商名称已存在" }; return json; }
            try
            {
                Context.Factory.Add(factory);
                Context.SaveChanges();
                json.Data = new { Code = 0, FactoryNo = factory.FactoryNo };
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return json;
        }

        /// <summary>
        /// 更新供应商
        /// </summary>
        [HttpPost]
        [Permission(PermissionNo = "P0312", IsJson = true)]
        public JsonResult UpdateFactory(Factory factory)
        {
            JsonResult json = new JsonResult();
            string message = string.Empty;
            Factory dbEntity = Context.Factory.FirstOrDefault(m => m.FactoryNo == factory.FactoryNo);
            if (dbEntity == null) { json.Data = new { Code = 1, Message = BaseController.MSG_NoEntityFound }; return json; }
            // The supplier's own number is excluded, so saving it with its current name passes.
            Factory exitedMaterial = Context.Factory.FirstOrDefault(m => m.FactoryNo != factory.FactoryNo 
            && m.FactoryName == factory.FactoryName);
            if (exitedMaterial != null) { json.Data = new { Code = 1, Message = "材料供应商名称已存在" }; return json; }
            // IsActive is not copied, so an update never reactivates or deactivates a supplier.
            dbEntity.Phone = factory.Phone;
            dbEntity.SearchKey = factory.SearchKey;
            dbEntity.Mobile = factory.Mobile;
            dbEntity.QQ = factory.QQ;
            dbEntity.Other = factory.Other;
            dbEntity.FactoryName = factory.FactoryName;         
            dbEntity.Description = factory.Description;
            dbEntity.Contact = factory.Contact;
            Context.SaveChanges();
            json.Data = new { Code = 0 };
            return json;
        }

        /// <summary>
        /// 删除供应商
        /// </summary>
        [HttpPost]
        [Permission(PermissionNo = "P0312", IsJson = true)]
        public JsonResult DeleteFactory(int FactoryNo)
        {
            JsonResult json = new JsonResult();
            string message = string.Empty;
            Factory dbEntity = Context.Factory.FirstOrDefault(m => m.FactoryNo == FactoryNo);
            if (dbEntity == null) { json.Data = new { Code = 1, Message = BaseController.MSG_NoEntityFound }; } else
            {
                // Material links are removed last to first, taking a fresh snapshot each pass, and
                // then the supplier itself. Any failure of the single SaveChanges is reported as
                // the supplier already having delivery records.
                for (int i = dbEntity.FactoryMaterial.ToList().Count - 1; i >= 0; i--)
                {
                    Context.FactoryMaterial.Remove(dbEntity.FactoryMaterial.ToList()[i]);
                }
                Context.Factory.Remove(dbEntity);
                try
                {
                    Context.SaveChanges();
                }
                catch { json.Data = new { Code = 1, Message = "供应商已有送货单记录，不允许删除！请使用作废功能" }; return json; }
                json.Data = new { Code = 0 };
            }
            return json;
        }

        /// <summary>
        /// 获取供应商信息by Id
        /// </summary>
        [Permission(PermissionNo = "P0312", IsJson = true)]
        public JsonResult GetFactory(int FactoryNo)
        {
            JsonResult json = new JsonResult();
            json.JsonRequestBehavior = JsonRequestBehavior.AllowGet;
            Factory dbEntity = Context.Factory.FirstOrDefault(m => m.FactoryNo == FactoryNo);
            if (dbEntity == null) { json.Data = new { Code = 1, Message = BaseController.MSG_NoEntityFound }; } else
            {
                // On success the JSON is a bare Factory with the listed fields and no Code
                // property, unlike the not-found reply, which carries Code and Message.
                json.Data = new Factory
                {
                    FactoryName = dbEntity.FactoryName,
                    SearchKey = dbEntity.SearchKey,
                    FactoryNo = dbEntity.FactoryNo,
                    Description = dbEntity.Description,
                    Contact = dbEntity.Contact,
                    Mobile = dbEntity.Mobile,
                    Phone = dbEntity.Phone,
                    QQ = dbEntity.QQ,
                    Other = dbEntity.Other
                };
            }
            return json;
        }

        /// <summary>
        /// 导出客户资料
        /// </summary>
        [Permission(PermissionNo = "P0301")]
        public ActionResult GetCustomerExcel(string Keywords,int? sCategory)
        {
            #region 获取列表数据

            // The keyword and category filters match Index, but the export includes only active
            // customers and sorts by SearchKey alone.
            IQueryable<Customer> list = Context.Customer.Where(m =>m.IsActive ==true).AsQueryable();
            if (!string.IsNullOrEmpty(Keywords))
            {
                Keywords = Keywords.Trim();
                list = list.Where(m => m.CustomerFullName.Contains(Keywords) || m.CustomerShortName.Contains(Keywords) || m.SearchKey.Contains(Keywords));
            }
            if (sCategory != null)
            {
                list = list.Where(m => m.CategoryId == sCategory.Value);
            }
            List<Customer> customers = list.OrderBy(m => m.SearchKey).ToList();
            #endregion 

            #region 生成excel

            string fileName = "客户资料";
            HSSFWorkbook workbook = new HSSFWorkbook();
            MemoryStream ms = new MemoryStream();
            ISheet sheet = workbook.CreateSheet(fileName);
            CompanySetting cpSetting = GetCompanySettings();
            int rowIndex = 0;
            // There are 21 headers: 9 customer columns plus 4 columns (name, mobile, landline,
            // email) for each of up to three contacts.
            string titleTable = "客户类型,客户简称,客户全称,搜索码,电话,地址,备注,账款,现金优先,第一联系人,手机,座机,邮箱,第二联系人,手机,座机,邮箱,第三联系人,手机,座机,邮箱";
            List<int> titleWidth = new List<int>();
            // Every column gets width 20, and the number of widths comes from splitting the header
            // string, which gives 21 here.
            for (int i = 0; i < titleTable.Split(new char[] { ',' }).Count(); i++) { titleWidth.Add(20); }
            // The header takes row 0; the post-increment passes 0 and leaves rowIndex at 1 for the
            // first data row.
            CreateExcelTableHeader(workbook, sheet, rowIndex++, titleTable, ',', titleWidth, true, 10);
            //内容的style
            ICellStyle cs = workbook.CreateCellStyle();
            cs.BorderTop = BorderStyle.Thin;
            cs.BorderRight = BorderStyle.Thin;
            cs.BorderBottom = BorderStyle.Thin;
            cs.BorderLeft = BorderStyle.Thin;
            // One style object is created and shared by all data cells instead of one per cell.
            cs.VerticalAlignment = VerticalAlignment.Distributed;
            //内容
            foreach (Customer customer in customers)
            {
                IRow row = sheet.CreateRow(rowIndex++);
                int cellIndex = 0;
                // The category name is read only when CategoryId has a value, so customers without
                // a category get an empty cell.
                row.CreateCell(cellIndex++).SetCellValue(customer.CategoryId.HasValue ? customer.CustomerCategory.Name : "");
                row.CreateCell(cellIndex++).SetCellValue(customer.CustomerShortName);
                row.CreateCell(cellIndex++).SetCellValue(customer.CustomerFullName);
                row.CreateCell(cellIndex++).SetCellValue(customer.SearchKey);
                row.CreateCell(cellIndex++).SetCellValue(customer.Phone);
                row.CreateCell(cellIndex++).SetCellValue(customer.Address);
                row.CreateCell(cellIndex++).SetCellValue(customer.Description);
                // The balance is written as the text NFormat.FormatWithZero returns, not as a
                // numeric cell.
                row.CreateCell(cellIndex++).SetCellValue(NFormat.FormatWithZero(customer.Balance));
                row.CreateCell(cellIndex++).SetCellValue(customer.UseBalanceFirst ? "是" : "");
                // At most three active contacts are written, main contact first. A customer with
                // one contact fills 9 + 4 = 13 cells, one with three fills all 21, and any
                // remaining columns are left without cells.
                List<Contact> contacts = customer.Contact.Where(m => m.IsActive).OrderByDescending(m => m.IsMain).Take(3).ToList();
                foreach (Contact contact in contacts)
                {
                    row.CreateCell(cellIndex++).SetCellValue(contact.ContactName);
                    row.CreateCell(cellIndex++).SetCellValue(contact.Mobile);
                    row.CreateCell(cellIndex++).SetCellValue(contact.Phone);
                    row.CreateCell(cellIndex++).SetCellValue(contact.Email);
                }

                SetEntireRowCellStyle(row, cs);
            }
            // The yyyyMMddHHmmss stamp gives each export a distinct name down to the second.
            string operationFileName = string.Format("{0}_{1}.xls", fileName, DateTime.Now.ToString(@"yyyyMMddHHmmss"));
            Response.Clear();
            Response.ContentType = "application/octet-stream";
            // The download name reaches the browser only through this header, because the File
            // call below passes no file name.
            Response.AppendHeader("Content-Disposition", "attachment;filename=" + operationFileName);
            workbook.Write(ms);
            // The stream is rewound after Write; without it File would start reading at the end
            // and send an empty body.
            ms.Seek(0, SeekOrigin.Begin);
            return File(ms, "application/octet-stream");

            #endregion
        }

        /// <summary>
        /// 导出供应商资料
        /// </summary>
        [Permission(PermissionNo = "P0312")]
        public ActionResult GetFactoryExcel(string Keywords)
        {
            #region 获取列表数据
            List<Factory> factories = null;
            // The filters and order match the Factory page, but Contact is exported as stored,
            // without the <br /> conversion that page applies.
            IQueryable<Factory> list = Context.Factory.Where(m => m.IsActive);
            if (!string.IsNullOrEmpty(Keywords))
            {
                list = list.Where(m => m.FactoryName.Contains(Keywords) || m.SearchKey.Contains(Keywords) || m.Description.Contains(Keywords));
            }
            list = list.OrderBy(m => m.SearchKey);

            factories = list.ToList();
            #endregion

            #region 生成excel

            string fileName = "供应商资料";
            HSSFWorkbook workbook = new HSSFWorkbook();
            MemoryStream ms = new MemoryStream();
            ISheet sheet = workbook.CreateSheet(fileName);
            CompanySetting cpSetting = GetCompanySettings();
            int rowIndex = 0;
            // Eight headers, one for each cell written per supplier below.
            string titleTable = "名称,简拼,联系人,电话,手提,QQ,其它,备注";
            List<int> titleWidth = new List<int>();
            for (int i = 0; i < titleTable.Split(new char[] { ',' }).Count(); i++) { titleWidth.Add(20); }
            CreateExcelTableHeader(workbook, sheet, rowIndex++, titleTable, ',', titleWidth, true, 10);
            //内容的style
            ICellStyle cs = workbook.CreateCellStyle();
            cs.BorderTop = BorderStyle.Thin;
            cs.BorderRight = BorderStyle.Thin;
            cs.BorderBottom = BorderStyle.Thin;
            cs.BorderLeft = BorderStyle.Thin;
            cs.VerticalAlignment = VerticalAlignment.Distributed;
            //内容
            foreach (Factory factory in factories)
            {
                IRow row = sheet.CreateRow(rowIndex++);
                int cellIndex = 0;
                row.CreateCell(cellIndex++).SetCellValue(factory.FactoryName);
                row.CreateCell(cellIndex++).SetCellValue(factory.SearchKey);
                row.CreateCell(cellIndex++).SetCellValue(factory.Contact);
                row.CreateCell(cellIndex++).SetCellValue(factory.Phone);
                row.CreateCell(cellIndex++).SetCellValue(factory.Mobile);
                row.CreateCell(cellIndex++).SetCellValue(factory.QQ);
                row.CreateCell(cellIndex++).SetCellValue(factory.Other);
                row.CreateCell(cellIndex++).SetCellValue(factory.Description);

                SetEntireRowCellStyle(row, cs);
            }
            string operationFileName = string.Format("{0}_{1}.xls", fileName, DateTime.Now.ToString(@"yyyyMMddHHmmss"));
            Response.Clear();
            Response.ContentType = "application/octet-stream";
            Response.AppendHeader("Content-Disposition", "attachment;filename=" + operationFileName);
            workbook.Write(ms);
            ms.Seek(0, SeekOrigin.Begin);
            return File(ms, "application/octet-stream");

            #endregion
        }

        /// <summary>
        /// 导入客户数据验证
        /// </summary>
        public string CheckCustomerData(List<List<object>> customerLists, List<Customer> customers)
        {
            string message = "";
            //存在的客户名称
            List<string> existCustomerNameStrings = Context.Customer.Select(m => m.CustomerFullName).ToList();
            //客户名称已存在
            List<string> reCustomerNameStrings = new List<string>();
            //重复客户
            List<string> damplicatedCustomerNameStrings = new List<string>();
            //客户类型不存在
            List<string> notExistsCustomerCategory = new List<string>();
            // A sheet with no rows at all fails before the header is inspected.
            if (customerLists.Count < 1)
            {
                message = "Excel表格不能为空";
                return message;
            }
            // The first row must match all thirteen titles exactly after trimming, in this order.
            // The full name comes first and is the column every later check keys on.
            if (Convert.ToString(customerLists[0][0]).Trim() != "客户全称" || Convert.ToString(customerLists[0][1]).Trim() != "客户简称"
         || Convert.ToString(customerLists[0][2]).Trim() != "搜索码" || Convert.ToString(customerLists[0][3]).Trim() != "电话"
          || Convert.ToString(customerLists[0][4]).Trim() != "地址" || Convert.ToString(customerLists[0][5]).Trim() != "备注"
          || Convert.ToString(customerLists[0][6]).Trim() != "客户类型"
          || Convert.ToString(customerLists[0][7]).Trim() != "第一联系人" || Convert.ToString(customerLists[0][8]).Trim() != "手机/座机"
          || Convert.ToString(customerLists[0][9]).Trim() != "第二联系人" || Convert.ToString(customerLists[0][10]).Trim() != "手机/座机"
          || Convert.ToString(customerLists[0][11]).Trim() != "第三联系人" || Convert.ToString(customerLists[0][12]).Trim() != "手机/座机")
            {
                message = "Excel格式不正确, Excel第1行需要输入的字段有19列，依次为客户全称，客户简称，搜索码，电话，地址，描述，客户类型，第一联系人，手机/座机，第二联系人，手机/座机，第三联系人，手机/座机";
                return message;
            }
            // Removing the header mutates the caller's list, so every remaining entry is a data
            // row.
            customerLists.RemoveAt(0);//移除表头行

            // Only active categories are loaded, so a row naming an inactive category is treated
            // as naming one that does not exist.
            List<CustomerCategory> categories = Context.CustomerCategory.Where(m => m.IsActive).ToList();

            foreach (List<object> i in customerLists)
            {
                Customer dbEntity = new Customer();
                // A row with an empty first cell is skipped without any message, so blank trailing
                // rows are ignored.
                if (i[0] != null && !string.IsNullOrEmpty(i[0].ToString()))
                {
                    // Existing full names are compared with C# string equality, untrimmed and
                    // case-sensitive. A match is listed and the row is skipped.
                    if (existCustomerNameStrings.FirstOrDefault(m => m == Convert.ToString(i[0])) != null) { reCustomerNameStrings.Add(i[0].ToString()); continue; }
                    string categoryName = Convert.ToString(i[6]).Trim();
                    if (!string.IsNullOrEmpty(categoryName))
                    {
                        CustomerCategory category = categories.FirstOrDefault(m => m.Name == categoryName);
                        // A row with an unknown category name is skipped and listed by its full
                        // name.
                        if (category == null) { notExistsCustomerCategory.Add(Convert.ToString(i[0])); continue; }
                        dbEntity.CategoryId = category.Id;
                    }
                    dbEntity.CustomerFullName = Convert.ToString(i[0]);
                    dbEntity.CustomerShortName = Convert.ToString(i[1]);
                    // An empty short name falls back to the full name.
                    dbEntity.CustomerShortName = string.IsNullOrEmpty(dbEntity.CustomerShortName) ? dbEntity.CustomerFullName : dbEntity.CustomerShortName;
                    dbEntity.SearchKey = Convert.ToString(i[2]);
                    dbEntity.Phone = Convert.ToString(i[3]);
                    dbEntity.Address = Convert.ToString(i[4]);
                    dbEntity.Description = Convert.ToString(i[5]);
                    dbEntity.CreatedDate = DateTime.Now;
                    dbEntity.IsActive = true;
                    dbEntity.IsOrganization = true;
                    //第一联系人
                    if (!string.IsNullOrEmpty(Convert.ToString(i[7])) && !string.IsNullOrEmpty(Convert.ToString(i[8])))
                    {
                        Contact contact = new Contact();
                        contact.IsActive = true;
                        contact.ContactName = Convert.ToString(i[7]);
                        // A contact is created only when both its name and its number are present.
                        // A number of exactly 11 characters starting with 1 is stored as a mobile
                        // number, anything else as a landline.
                        if (Convert.ToString(i[8]).StartsWith("1") && Convert.ToString(i[8]).Length == 11) { contact.Mobile = Convert.ToString(i[8]); } else { contact.Phone = Convert.ToString(i[8]); }
                        dbEntity.Contact.Add(contact);
                    }
                    //第二联系人
                    if (!string.IsNullOrEmpty(Convert.ToString(i[9])) && !string.IsNullOrEmpty(Convert.ToString(i[10])))
                    {
                        Contact contact = new Contact();
                        contact.IsActive = true;
                        contact.ContactName = Convert.ToString(i[9]);
                        if (Convert.ToString(i[10]).StartsWith("1") && Convert.ToString(i[10]).Length == 11) { contact.Mobile = Convert.ToString(i[10]); } else { contact.Phone = Convert.ToString(i[10]); }
                        dbEntity.Contact.Add(contact);
                    }
                    //第三联系人
                    if (!string.IsNullOrEmpty(Convert.ToString(i[11])) && !string.IsNullOrEmpty(Convert.ToString(i[12])))
                    {
                        Contact contact = new Contact();
                        contact.IsActive = true;
                        contact.ContactName = Convert.ToString(i[11]);
                        if (Convert.ToString(i[12]).StartsWith("1") && Convert.ToString(i[12]).Length == 11) { contact.Mobile = Convert.ToString(i[12]); } else { contact.Phone = Convert.ToString(i[12]); }
                        dbEntity.Contact.Add(contact);
                    }
                    // A full name repeated within the file is checked only against earlier
                    // accepted rows. The repeat is still added, and the message below then rejects
                    // the whole batch.
                    Customer exitedCustomer = customers.FirstOrDefault(m => m.CustomerFullName == dbEntity.CustomerFullName);
                    if (exitedCustomer != null) { damplicatedCustomerNameStrings.Add(dbEntity.CustomerFullName); }
                    // The first contact added, in column order, becomes the main contact.
                    if (dbEntity.Contact.Count() > 0) { dbEntity.Contact.First().IsMain = true; }
                    customers.Add(dbEntity);
                }
            }
            // Only the first problem in this order is reported, naming at most 10 entries. Rows
            // skipped for an unknown category are not in customers, so a file whose data rows all
            // fail that way reports no data instead of the category list. The 500-row limit is
            // checked last, so 501 valid rows get that message.
            if (reCustomerNameStrings.Count > 0) { message = @"客户全称已存在[" + string.Join(",", reCustomerNameStrings.Take(10)); }
            else if (damplicatedCustomerNameStrings.Count > 0) { message = @"客户全称重复:[" + string.Join(",", damplicatedCustomerNameStrings.Take(10)); }
            else if (customers.Count == 0) { message = @"Excel表格没有任何数据"; }
            else if (notExistsCustomerCategory.Count > 0) { message = @"客户类型不存在:[" + string.Join(",", notExistsCustomerCategory.Take(10)); }
            else if (customers.Count > 500) { message = @"导入的Excel表格数据行不能超过500"; }
            return message;
        }

        /// <summary>
        /// 检查重复客户姓名
        /// </summary>
        [Permission(PermissionNo = "P0301")]
        public ActionResult DuplicatedNameCheck()
        {
            List<DuplicatedCustomerModel> result = new List<DuplicatedCustomerModel>();
            //显示全称一样的，
            IQueryable<IGrouping<string, Customer>> list1 = Context.Customer.GroupBy(m => m.CustomerFullName);
            // Customers are grouped by full name, and every member of a group with more than one
            // customer is listed. OrderCount touches each customer's Order collection, loading it
            // per customer.
            foreach (var c in list1)
            {
                if (c.Count() > 1)
                {
                    foreach (Customer customer in c)
                    {
                        result.Add(new DuplicatedCustomerModel
                        {
                            CustomerNo = customer.CustomerNo,
                            CustomerFullName = customer.CustomerFullName,
                            CustomerShortName = customer.CustomerShortName,
                            SearchKey = customer.SearchKey,
                            Phone = customer.Phone,
                            Address = customer.Address,
                            Description = customer.Description,
                            CanLogin = customer.CanLogin,
                            LoginId = customer.LoginId,
                            Balance = customer.Balance,
                            OrderCount = customer.Order.Count,
                        });
                    }
                }
            }
            //显示简称一样的，
            IQueryable<IGrouping<string, Customer>> list2 = Context.Customer.GroupBy(m => m.CustomerShortName);
            // A second pass groups by short name and adds only customers the full-name pass did
            // not already list, so no customer appears twice.
            foreach (var c in list2)
            {
                if (c.Count() > 1)
                {
                    foreach (Customer customer in c)
                    {
                        if (result.FirstOrDefault(m => m.CustomerNo == customer.CustomerNo) == null)
                        {
                            result.Add(new DuplicatedCustomerModel
                            {
                                CustomerNo = customer.CustomerNo,
                                CustomerFullName = customer.CustomerFullName,
                                CustomerShortName = customer.CustomerShortName,
                                SearchKey = customer.SearchKey,
                                Phone = customer.Phone,
                                Address = customer.Address,
                                Description = customer.Description,
                                CanLogin = customer.CanLogin,
                                LoginId = customer.LoginId,
                                Balance = customer.Balance,
                                OrderCount = customer.Order.Count,
                            });
                        }
                    }
                }
            }
            return View(result);
        }

        /// <summary>
        /// 客户类型
        /// </summary>
        [Permission(PermissionNo = "P0301")]
        public ActionResult Category()
        {
            // The query is handed to the view unexecuted and runs when the view enumerates it.
            // Inactive categories are included.
            IQueryable<CustomerCategory> list = Context.CustomerCategory;
            return View(list);
        }

        /// <summary>
        /// 添加客户类型
        /// </summary>
        [HttpPost]
        [Permission(PermissionNo = "P0301", IsJson = true)]
        public JsonResult CategoryAdd(CustomerCategory category)
        {
            JsonResult json = new JsonResult();
            // Names must be unique across all categories, inactive ones included, and new
            // categories are always created active.
            if (Context.CustomerCategory.FirstOrDefault(m => m.Name == category.Name) != null)
            {
                json.Data = new { Code = 1, Message = "客户类型名称已存在" };
                return json;
            }
            try
            {
                category.IsActive = true;
                Context.CustomerCategory.Add(category);
                Context.SaveChanges();
                json.Data = new { Code = 0 };
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return json;
        }

        /// <summary>
        /// 更新类型
        /// </summary>
        [HttpPost]
        [Permission(PermissionNo = "P0301", IsJson = true)]
        public JsonResult CategoryUpdate(CustomerCategory category)
        {
            JsonResult json = new JsonResult();
            // The name clash is checked before existence, so an unknown Id posted with a clashing
            // name gets the clash message.
            CustomerCategory exitedCategory = Context.CustomerCategory.FirstOrDefault(m => m.Name == category.Name
                && m.Id != category.Id);
            if (exitedCategory != null)
            {
                json.Data = new { Code = 1, Message = "客户类型名称已存在" };
                return json;
            }
            CustomerCategory dbEntity = Context.CustomerCategory.FirstOrDefault(m => m.Id == category.Id);
            if (dbEntity == null)
            {
                json.Data = new { Code = 1, Message = "未找到客户类型" };
                return json;
            }
            try
            {
                // Only Name and Color change; IsActive keeps its stored value.
                dbEntity.Name = category.Name;
                dbEntity.Color = category.Color;
                Context.SaveChanges();
                json.Data = new { Code = 0 };
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return json;
        }

        /// <summary>
        /// 删除客户类型
        /// </summary>
        [HttpPost]
        [Permission(PermissionNo = "P0301", IsJson = true)]
        public JsonResult DeleteCategory(int Id)
        {
            JsonResult json = new JsonResult();
            CustomerCategory dbEntity = Context.CustomerCategory.FirstOrDefault(m => m.Id == Id);
            if (dbEntity == null) { json.Data = new { Code = 1, Message = BaseController.MSG_NoEntityFound }; return json; }
            // Any bound customer, active or inactive, blocks deletion of the category.
            if(dbEntity.Customer.Count() >0) { json.Data = new { Code = 1, Message = "客户类型已被客户绑定，不允许删除！" }; return json; }
            Context.CustomerCategory.Remove(dbEntity);
            Context.SaveChanges();
            json.Data = new { Code = 0 };
            return json;
        }
    }
}
