/*
 * Handles saving and deleting suppliers as JSON actions behind the same permission attribute. Each
 * response carries result 0 for success or 1 for failure, with a message constant on failure and
 * the supplier Id on a successful save. All reads and writes go through the shared Context, and a
 * change persists only when SaveChanges is called.
 */
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class WarehouseController : BaseController
    {
        /// <summary>
        /// An Id of 0 means insert, and any other Id updates the stored supplier with that Id.
        /// </summary>
        [Permission(PermissionNo = "P0806")]
        public JsonResult SaveSupplier(Supplier supplier)
        {
            JsonResult jr = new JsonResult();

            // Add
            if (supplier.Id == 0)
            {
                //检验名字是否重复
                if (Context.Supplier.FirstOrDefault(c => c.Name == supplier.Name) != null)
                {
                    jr.Data = new { result = 1, message = MSG_NameAlreadyExist };
                    return jr;
                }

                // These values are set on the server, so any values posted for them are
                // overwritten.
                supplier.IsActive = true;
                supplier.IsSystemReserved = false;
                supplier.CreateTime = DateTime.Now;
                supplier.Creator = GetLoginUser().UserName;
                Context.Supplier.Add(supplier);
                Context.SaveChanges();
                // The Id is read after SaveChanges so that the response carries the newly stored
                // supplier's key.
                jr.Data = new { result = 0, message = supplier.Id };
                return jr;
            }

            // Update
            else
            {
                //检验名字是否重复
                if (Context.Supplier.FirstOrDefault(c => c.Name == supplier.Name && c.Id != supplier.Id) != null)
                {
                    jr.Data = new { result = 1, message = MSG_NameAlreadyExist };
                    return jr;
                }

                Supplier s = Context.Supplier.FirstOrDefault(c => c.Id == supplier.Id);
                if (s == null)
                {
                    jr.Data = new { result = 1, message = MSG_NoEntityFound };
                    return jr;
                }

                // Only these fields are copied. IsActive, IsSystemReserved, CreateTime and Creator
                // keep their stored values.
                s.Name = supplier.Name;
                s.Contact = supplier.Contact;
                s.Phone = supplier.Phone;
                s.Mobile = supplier.Mobile;
                s.Email = supplier.Email;
                s.Memo = supplier.Memo;
                s.Bank = supplier.Bank;
                s.BankAccount = supplier.BankAccount;
                s.BankAccountName = supplier.BankAccountName;
                Context.SaveChanges();
                jr.Data = new { result = 0, message = s.Id };

                return jr;
            }
        }


        [Permission(PermissionNo = "P0806")]
        public JsonResult DeleteSupplier(int Id)
        {
            JsonResult jr = new JsonResult();
            Supplier supplier = Context.Supplier.FirstOrDefault(c => c.Id == Id);
            // An unknown Id returns result 1. A successful delete returns result 0 with no
            // message.
            if (supplier == null)
            {
                jr.Data = new { result = 1, message = MSG_NoEntityFound };
            }
            else
            {
                Context.Supplier.Remove(supplier);
                Context.SaveChanges();
                jr.Data = new { result = 0 };
            }
            return jr;
        }
    }
}
