/*
 * Serves customer contacts: a filtered, paged list page, JSON endpoints to add, update, delete and
 * fetch one contact, and an Excel download of the filtered list. Index and GetContactExcel build
 * the same query. It takes active contacts ordered by customer number, then narrows them by a
 * keyword on name or search key and by customer number. Add and Update may clear the main flag on
 * another active contact of the same customer. That change is tracked by the shared Context and
 * written by the same SaveChanges as the edited contact. JSON replies carry an
 * Enumer.ServiceStatusFlag status plus data or a message.
 */
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Utilities;
using Com._welnoza.ClientWeb.Common;
using MvcPager;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;


namespace Com._welnoza.ClientWeb.Controllers
{
    /// <summary>
    /// Every action below also declares a Permission number, and the POST endpoints set IsJson on
    /// it.
    /// </summary>
    [Authorization]
    public class ContactController : BaseController
    {
        //
        // GET: /Contact/
        [Permission(PermissionNo = "P0305")]
        public ActionResult Index(string Keywords, string sCustomerNo, string page)
        {
            var md = new ContactList();
            var lstCustomer = Context.Customer.ToList();
            PagerConfig pagerConfig = GetPagerConfig(page);

            // The filter values go into RouterDirectory as received, before the trimming below.
            md.RouterDirectory.Add(Constant.RouterL1, Keywords);
            md.RouterDirectory.Add(Constant.RouterL2, sCustomerNo);

			// The query is deferred, so the filters below compose onto it and run as one database
			// query at ToList.
			IQueryable<Contact> contacts = from a in Context.Contact
						  where a.IsActive == true
						  orderby a.CustomerNo
						  select a;

            if (!string.IsNullOrEmpty(Keywords))
            {
                Keywords = Keywords.Trim();
				contacts = from a in contacts
							  where (a.ContactName.Contains(Keywords) || a.SearchKey.Contains(Keywords))
							  select a;
            }

            if (!string.IsNullOrEmpty(sCustomerNo))
            {
                sCustomerNo = sCustomerNo.Trim();
                // int.Parse throws on non-digit input; a value such as " 12 " is trimmed first and
                // filters to CustomerNo 12.
                var intCustomer = int.Parse(sCustomerNo);
                contacts = from a in contacts
							  where a.CustomerNo == intCustomer
							  select a;
            }

            // All matching rows are loaded, so TotalRecord below is the full match count and
            // paging then slices this in-memory list.
            md.Contacts = contacts.ToList();

            md.sCustomerNo = sCustomerNo;

            md.Keywords = Keywords;
            md.Keywords = Keywords;

            md.DdlCustomer = BindCustomerDdl();
            
            pagerConfig.TotalRecord = md.Contacts.Count;
            md.Contacts = md.Contacts.ToPagedList(pagerConfig.CurrentPage, pagerConfig.PageSize);
            md.PagerConfig = pagerConfig;

            return View(md);
        }

        [HttpPost]
        [Permission(PermissionNo = "P0306", IsJson = true)]
        public JsonResult Add(Contact contact)
        {
            var result = new JsonResult();

            // A new contact is stored as active whatever the request sent.
            contact.IsActive = true;

            // When the customer has no active contact yet, the new one is made main, so a
            // customer's first contact is always main.
            if (Context.Contact.Where(w => w.CustomerNo == contact.CustomerNo && w.IsActive).FirstOrDefault() == null)
            {
                contact.IsMain = true;
            }

            try
            {
                if (contact.IsMain)
                {
                    // Only the first active main contact found is cleared, and the change is saved
                    // together with the insert.
                    var oldMainCont = Context.Contact.Where(w => w.CustomerNo == contact.CustomerNo && w.IsMain && w.IsActive).FirstOrDefault();
                    if (oldMainCont != null)
                    {
                        oldMainCont.IsMain = false;
                    }
                }

                Context.Contact.Add(contact);
                Context.SaveChanges();
                result.Data = new
                {
                    status = (int)Enumer.ServiceStatusFlag.Success,
                    data = contact
                };
             
            }
            catch (Exception ex)
            {

                throw ex;
            }
          
            return result;
        }

        [HttpPost]
        [Permission(PermissionNo = "P0307", IsJson = true)]
        public JsonResult Update(Contact contact)
        {
            var result = new JsonResult();

            var msg = string.Empty;
            // The lookup is by ContactNo alone and does not check IsActive.
            var OriginalContact = Context.Contact.Where(w => w.ContactNo == contact.ContactNo).FirstOrDefault();
            if (OriginalContact == null)
            {
                msg = MSG_NoEntityFound;
            }
            else
            {

                // Only these fields are copied, so the stored CustomerNo and IsActive stay as they
                // were.
                OriginalContact.ContactName = contact.ContactName;
                OriginalContact.Phone = contact.Phone;
                OriginalContact.Mobile = contact.Mobile;
                OriginalContact.Email = contact.Email;
                OriginalContact.SearchKey = contact.SearchKey;
                OriginalContact.QQ = contact.QQ;
                OriginalContact.Other = contact.Other;
                OriginalContact.IsMain = contact.IsMain;

				if (contact.IsMain)
				{
					// The search uses the CustomerNo from the request and skips the edited row, so
					// re-saving a contact that is already main keeps its own flag.
					var oldMainCont = Context.Contact.Where(w => w.IsActive && w.CustomerNo == contact.CustomerNo && w.IsMain && w.ContactNo != OriginalContact.ContactNo).FirstOrDefault();
					if (oldMainCont != null)
					{
						oldMainCont.IsMain = false;
					}
				}

                try
                {
                    Context.SaveChanges();
                }
                catch
                {
                    // A failed save becomes an error reply with this message instead of an
                    // exception.
                    msg = MSG_OperationFailed;
                }
            }
           
            // An empty msg means success, and the reply echoes the submitted contact rather than
            // the stored row.
            if (string.IsNullOrEmpty(msg))
            {
                result.Data = new
                {
                    status = (int)Enumer.ServiceStatusFlag.Success,
                    data = contact
                };
            }
            else
            {
                result.Data = new
                {
                    status = (int)Enumer.ServiceStatusFlag.Error,
                    msg = msg
                };
            }
            return result;
        }

        [HttpPost]
        [Permission(PermissionNo = "P0308", IsJson = true)]
        public JsonResult Delete(int ContactNo)
        {
            var result = new JsonResult();
            var msg = string.Empty;
            var ContactDb = Context.Contact.Where(w => w.ContactNo == ContactNo).FirstOrDefault();
            if (ContactDb == null)
            {
                result.Data = new
                {
                    status = (int)Enumer.ServiceStatusFlag.Error,
                    msg = MSG_NoEntityFound
                };
            }
            else
            {
                // The row is removed from the table rather than having IsActive cleared.
                Context.Contact.Remove(ContactDb);
                Context.SaveChanges();
                // ContactNo is echoed so the caller can tell which row was removed.
                result.Data = new
                {
                    status = (int)Enumer.ServiceStatusFlag.Success,
                    ContactNo = ContactDb.ContactNo
                };
            }

            return result;
        }

        [Permission(PermissionNo = "P0305")]
        public JsonResult GetContact(int ContactNo)
        {
            var result = new JsonResult();
            // Without AllowGet, MVC refuses to return JSON to a GET request.
            result.JsonRequestBehavior = JsonRequestBehavior.AllowGet;

            var ContactDb = Context.Contact.Where(w => w.ContactNo == ContactNo).FirstOrDefault();
            if (ContactDb == null)
            {
                result.Data = new
                {
                    status = (int)Enumer.ServiceStatusFlag.Error,
                    msg = MSG_NoEntityFound
                };
            }
            else
            {
                // Field values are copied into a new object not loaded through Context, so the
                // reply holds these scalar values and no Customer navigation. Unlike the error
                // case, it has no status wrapper.
                var cInfo = new Com._welnoza.ClientWeb.Database.Contact();
                cInfo.ContactName = ContactDb.ContactName;
                cInfo.Phone = ContactDb.Phone;
                cInfo.Mobile = ContactDb.Mobile;
                cInfo.Email = ContactDb.Email;
                cInfo.SearchKey = ContactDb.SearchKey;
                cInfo.CustomerNo = ContactDb.CustomerNo;
                cInfo.ContactNo = ContactDb.ContactNo;
                cInfo.QQ = ContactDb.QQ;
                cInfo.Other = ContactDb.Other;
                cInfo.IsMain = ContactDb.IsMain;
                result.Data = cInfo;
            }
            return result;
        }


        [Permission(PermissionNo = "P0305")]
        public ActionResult GetContactExcel(int? sCustomerNo, string Keywords)
        {
            List<Database.Contact> Total = null;

			IQueryable<Database.Contact> query = from a in Context.Contact
					 where a.IsActive == true
					 orderby a.CustomerNo
					 select a;
            if (!string.IsNullOrEmpty(Keywords))
            {
                Keywords = Keywords.Trim();
				query = from a in query
						 where (a.ContactName.Contains(Keywords) || a.SearchKey.Contains(Keywords))
						 select a;
            }

            // Customer number arrives as int? here, so an empty value binds to null and skips this
            // filter.
            if (sCustomerNo.HasValue)
            {
				query = from a in query
						 where (a.CustomerNo == sCustomerNo)
						 select a;
            }

            Total = query.ToList();


            //excel表名
            string sheetName = "联系人资料";
            HSSFWorkbook book = new HSSFWorkbook();
            MemoryStream ms = new MemoryStream();
            ISheet sheet = book.CreateSheet(sheetName);

            var companyInfo = GetCompanySettings();

            // i is the next sheet row index: the header takes row 0 and data rows start at 1.
            var i = 0;
            var headerRow = "客户名称,联系人(标),固定电话（座机),手机号,email,QQ,主要联系人,其他信息";
            var sizeList = new List<int>();
            // Each header column gets a width value of 20, which gives eight entries for the eight
            // captions.
            for (var j = 0; j < headerRow.Split(',').Count(); j++)
            {
                sizeList.Add(20);
            }
            CreateExcelTableHeader(book, sheet, i++, headerRow, ',', sizeList, true, 10);

            // One style is shared by all data cells, giving thin borders on every side.
            var rowCellStyle = book.CreateCellStyle();
            rowCellStyle.BorderTop = BorderStyle.Thin;
            rowCellStyle.BorderRight = BorderStyle.Thin;
            rowCellStyle.BorderBottom = BorderStyle.Thin;
            rowCellStyle.BorderLeft = BorderStyle.Thin;
            rowCellStyle.VerticalAlignment = VerticalAlignment.Distributed;

            foreach (var item in Total)
            {
                IRow rowData = sheet.CreateRow(i++);
                var k = 0;
                // The cell order must match the header captions; the customer name comes through
                // the Customer navigation of each contact.
                rowData.CreateCell(k++).SetCellValue(item.Customer.CustomerFullName);
                rowData.CreateCell(k++).SetCellValue(item.ContactName);
                rowData.CreateCell(k++).SetCellValue(item.Phone);
                rowData.CreateCell(k++).SetCellValue(item.Mobile);
                rowData.CreateCell(k++).SetCellValue(item.Email);
                rowData.CreateCell(k++).SetCellValue(item.QQ);
                // Main contacts get the marker text and other contacts get an empty cell.
                rowData.CreateCell(k++).SetCellValue(item.IsMain ? "是" : "");
                rowData.CreateCell(k++).SetCellValue(item.Other);

                SetEntireRowCellStyle(rowData, rowCellStyle);
            }

            // The timestamp down to seconds keeps repeated downloads from sharing a file name.
            string fileName = string.Format("SalePlusSmart-{0}-{1}.xls", sheetName, DateTime.Now.ToString("yyyyMMddHHmmss"));
            Response.Clear();
            Response.ContentType = "application/ms-excel";
            Response.AppendHeader("Content-Disposition", "attachment;filename=" + fileName);
            book.Write(ms);
            // The stream is rewound after writing so File reads from the start; without this the
            // download would be empty.
            ms.Seek(0, SeekOrigin.Begin);
            return File(ms, "application/ms-excel");
        }

    }
}
