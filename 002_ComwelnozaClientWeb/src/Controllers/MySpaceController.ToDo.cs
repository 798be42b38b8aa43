/*
 * Serves the signed-in user's to-do items: a list page with optional date, keyword and status
 * filters, a 42-day calendar feed as JSON, and JSON actions to add, edit, delete and complete
 * items. Every read and write is limited to rows whose UserId matches the current login user. An
 * id that belongs to another user is therefore treated the same as a missing id. In this code,
 * Status 2 counts as completed and Status 0 or 1 as not completed.
 */
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Utilities;
using Com._welnoza.ClientWeb.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class MySpaceController : BaseController
    {
        // GET: MySpace
        public ActionResult ToDo()
        {
            return View();
        }

        /// <summary>
        /// Puts the to-do status dropdown into ViewData under the WaiverStatus key and renders the
        /// list that GetToDoList builds from the same four parameters.
        /// </summary>
        public ActionResult ToDoList(string sb, string se, string sk, int? ss)
        {
            ViewData[DdlConstant.WaiverStatus] = BindToDoStatusDdl();
            return View(GetToDoList(sb, se, sk, ss));
        }

        #region 待办事项

        /// <summary>
        /// Each filter is added only when its parameter is given, and all given filters must hold
        /// together. sb and se go through DateTime.Parse, so text it cannot read throws instead of
        /// being skipped.
        /// </summary>
        public List<ToDo> GetToDoList(string sb, string se, string sk, int? ss)
        {
            var userId = GetLoginUser().UserId;
            var query = Context.ToDo.Where(a => a.UserId == userId);

            if (!String.IsNullOrEmpty(sb))
            {
                var startDate = DateTime.Parse(sb);
                query = query.Where(a => a.ExecuteDate >= startDate);
            }

            if (!String.IsNullOrEmpty(se))
            {
                var endDate = DateTime.Parse(se);
                // Moves the end to the last millisecond of that day, so the whole end day is
                // included. For example, midnight becomes 23:59:59.999 on the same day.
                endDate = endDate.AddDays(1).AddMilliseconds(-1);
                query = query.Where(a => a.ExecuteDate <= endDate);
            }

            if (!String.IsNullOrEmpty(sk))
            {
                query = query.Where(a => a.Title.Contains(sk) || a.Memo.Contains(sk));
            }

            // A null, zero or negative ss leaves out the status filter, so every status is shown.
            if (ss.HasValue && ss.Value > 0)
            {
                query = query.Where(a => a.Status == ss.Value);
            }

            // Returns the newest items first and at most 200 rows.
            return query.OrderByDescending(a => a.ExecuteDate).Take(200).ToList();
        }

        public JsonResult GetMonthToDo(string date)
        {
            var jsonResult = new JsonResult() { JsonRequestBehavior = JsonRequestBehavior.AllowGet };

            var userId = GetLoginUser().UserId;
            var startDate = DateTime.Parse(date);
            // The window covers 42 days, six weeks counted from the given start date. It ends at
            // the last moment of start plus 41, so that day's items with a time part are inside.
            var endDate = startDate.AddDays(42).AddMilliseconds(-1);

            // Items are grouped in memory by the date part of ExecuteDate, so items with a time part
            // match the midnight days built in the loop below.
            var group = Context.ToDo.Where(a => a.ExecuteDate >= startDate && a.ExecuteDate <= endDate && a.UserId == userId).ToList().GroupBy(a => a.ExecuteDate.Date).Select(a => new { day = a.Key, Items = a.ToList(), completed = a.Count(b => b.Status == 2), unCompleted = a.Count(b => b.Status == 1 || b.Status == 0) }).OrderBy(a => a.day).ToList();

            var list = new List<ToDoCalendar>();
            for (int i = 0; i < 42; i++)
            {
                DateTime d = startDate.AddDays(i);
                // A day is matched only when d equals a grouped key exactly. The keys are
                // midnights, so this works when the parsed start date has no time part.
                var g = group.FirstOrDefault(b => b.day == d);

                // Completed items take priority. A day with one completed and three pending items
                // gets type 1 and number 1. A day with only pending items gets type 2 and their
                // count. A day with no items gets type 0 and number 0.
                var type = g == null ? 0 : g.completed > 0 ? 1 : g.unCompleted > 0 ? 2 : 0;
                int count = type == 2 ? g.unCompleted : type == 1 ? g.completed : 0;

                ToDoCalendar tdc = new ToDoCalendar
                {
                    date = d.ToString("yyyy/MM/dd"),
                    type = type,
                    number = count,
                    items = g == null ? "" : string.Join(Environment.NewLine, g.Items.Select(a => a.Title).ToList())
                };
                list.Add(tdc);
            }

            // Code 0 means success. The list always holds 42 entries, one per day.
            jsonResult.Data = new ResultMsg<int, List<ToDoCalendar>>(0, list);
            return jsonResult;
        }

        /// <summary>
        /// CreateTime and UserId are set on the server, so any values posted for them are
        /// overwritten.
        /// </summary>
        [HttpPost]
        public JsonResult AddToDo(ToDo toDo)
        {
            JsonResult jsonResult = new JsonResult();

            toDo.CreateTime = DateTime.Now;
            toDo.UserId = GetLoginUser().UserId;
            Context.ToDo.Add(toDo);
            Context.SaveChanges();
            jsonResult.Data = new ResultMsg<int>(0);

            return jsonResult;
        }

        [HttpPost]
        public JsonResult UpdateToDo(ToDo toDo)
        {
            var userId = GetLoginUser().UserId;
            var jsonResult = new JsonResult();
            // Matching on both Id and UserId stops a user from editing another user's item. Such a
            // request gets code 1 with the not-found message.
            var e = Context.ToDo.FirstOrDefault(a => a.Id == toDo.Id && a.UserId == userId);
            if (e == null)
            {
                jsonResult.Data = new ResultMsg<int, string>(1, MSG_NoEntityFound);
            }
            else
            {
                // Only these four fields are copied from the posted item. CreateTime and UserId
                // keep their stored values.
                e.Title = toDo.Title;
                e.Memo = toDo.Memo;
                e.ExecuteDate = toDo.ExecuteDate;
                e.Status = toDo.Status;
                Context.SaveChanges();
                jsonResult.Data = new ResultMsg<int>(0);
            }

            return jsonResult;
        }

        [HttpPost]
        public JsonResult DeleteToDo(int Id)
        {
            var userId = GetLoginUser().UserId;
            var jsonResult = new JsonResult();

            var e = Context.ToDo.FirstOrDefault(a => a.Id == Id && a.UserId == userId);
            if (e == null)
            {
                jsonResult.Data = new ResultMsg<int, string>(1, MSG_NoEntityFound);
            }
            else
            {
                // The item is removed only after it is found under the current user. Otherwise the
                // action answers code 1.
                Context.ToDo.Remove(e);
                Context.SaveChanges();
                jsonResult.Data = new ResultMsg<int>(0);
            }

            return jsonResult;
        }

        [HttpPost]
        public JsonResult CompleteToDo(int Id)
        {
            var userId = GetLoginUser().UserId;
            var jsonResult = new JsonResult();
            var toDo = Context.ToDo.FirstOrDefault(a => a.Id == Id && a.UserId == userId);
            if (toDo == null)
            {
                jsonResult.Data = new ResultMsg<int, string>(1, MSG_NoEntityFound);
            }
            else
            {
                // Sets Status to 2, the value GetMonthToDo counts as completed.
                toDo.Status = 2;
                Context.SaveChanges();
                jsonResult.Data = new ResultMsg<int>(0);
            }

            return jsonResult;
        }
        #endregion

    }
}
