/*
 * Returns one to-do item as JSON to the logged-in user, sending either its fields or an error
 * result code with a not-found message.
 */
using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Model;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Utilities;
using MvcPager;
using System.Data.Entity;
using System.Dynamic;
using System.Linq;
using System.Web.Mvc;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class MySpaceController : BaseController
    {
        /// <summary>
        /// 獲得單一代辦事項詳細內容
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public JsonResult GetToDo(int Id)
        {
            JsonResult model = new JsonResult();
            // JsonResult refuses GET requests by default, so this allows the item to be fetched
            // with GET.
            model.JsonRequestBehavior = JsonRequestBehavior.AllowGet;
            var userId = GetLoginUser().UserId;

            // Matching on UserId as well as Id means another user's item gets the same not-found
            // reply as an absent one.
            var data = Context.ToDo.FirstOrDefault(m => m.Id == Id && m.UserId == userId);
            if (data == null)
            {
                model.Data = new
                {
                    ResultCode = (int)ResultCode.DataError,
                    ErrorMsg = MSG_NoEntityFound
                };
            }
            else
            {
                // Status is sent as its numeric value, and the display date uses 24-hour time.
                model.Data = new
                {
                    Id = data.Id,
                    Title = data.Title,
                    ExecuteDate = data.ExecuteDate,
                    CreateTime = data.CreateTime,
                    Status = (int)data.Status,
                    Memo = data.Memo,
                    ExecuteDateDisplay = data.ExecuteDate.ToString("yyyy年MM月dd日 HH:mm")
                };
            }

            return model;
        }
    }
}
