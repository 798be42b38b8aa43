/*
 * These tests exercise the personal-space pages through the hosted site against the real database.
 * They cover the pending and processed order lists with the order detail JSON, the to-do life
 * cycle with its month calendar counts, and the rules for changing a password. Each test marks its
 * rows with a unique tag so its assertions can pick them out from existing data. The order test
 * removes its extra user in finally, and the password test restores the saved hash in finally.
 */
using System;
using System.Linq;
using Com._welnoza.ClientWeb.Controllers;
using Com._welnoza.ClientWeb.Database;
using Xunit;
using static TestKit;

/// <summary>My space: the workbench, my orders, to-dos and my password, through the site's pages.</summary>
public class MySpaceTests
{
    [Fact]
    public void My_orders_list_those_waiting_for_me_and_those_I_took_part_in_with_their_detail()
    {
        string tag = Unique();
        int admin, other, flow;
        int[] steps;
        using (var db = Db())
        {
            admin = db.User.First(u => u.LoginId == Site.AdminLoginId).UserId;
            other = NewUser(db, "工" + tag);
            steps = NewFlow(db, tag, "", out flow);
        }
        try
        {
            // The admin's pending count is taken before the new orders exist. It counts active,
            // uncompleted orders where the admin handles the order's current step, and it is
            // compared later with the workbench figure as count + 2.
            int count = (int)Controller<MySpaceController>().Context.Order.Count(o => o.IsActive && o.CompletionDate == null && o.OrderUser.Any(u => u.UserId == admin && u.WorkFlowStepNo == o.WorkFlowStepNo));
            // The last argument to NewOrder is the handler. handedOn starts with none, while mine
            // and moved start with the admin on the new flow's first step.
            string handedOn = NewOrder("SimpleAdd", "待处理A" + tag, flow, steps[0], 0), mine = NewOrder("Add", "待处理B" + tag, flow, steps[0], admin), moved = NewOrder("Add", "已处理" + tag, flow, steps[0], admin);
            // saved on the entry page's defaults (the default flow's 下单 step, no handler): nobody's to handle yet
            string begun = NewOrder("SimpleAdd", "下单" + tag, 1, 20, 0);
            var unprocessed = Site.Page("/MySpace/UnProcessedOrder");
            Assert.Equal(200, unprocessed.Status);
            Assert.DoesNotContain(handedOn, unprocessed.Body);
            Assert.DoesNotContain(begun, unprocessed.Body);
            // handedOn is passed to the admin without a step change, which makes it the admin's.
            // moved goes to the next step with the other user as handler, which takes it out of
            // the admin's list.
            Assert.Equal(0, Post("/Order/OrderFlowToNext", "OrderNo", handedOn, "UserId", admin, "NextType", "", "cooperators", "[]")["result"]);
            Assert.Equal(0, Post("/Order/OrderFlowToNext", "OrderNo", moved, "WorkFlowStepNo", steps[1], "UserId", other, "NextType", "CompleteStatus", "cooperators", "[]")["result"]);

            // Filtering by the new flow narrows the list to this test's orders.
            string waiting = Site.Page("/MySpace/UnProcessedOrder?sWorkFlow=" + flow).Body;
            Assert.Contains(handedOn, waiting);
            Assert.Contains(mine, waiting);
            Assert.DoesNotContain(moved, waiting);
            Assert.Contains("招牌 待处理A" + tag + "-行", waiting);

            string involved = Site.Page("/MySpace/ProcessedOrder").Body;
            Assert.Contains(moved, involved);
            Assert.DoesNotContain(mine, involved);
            // The workbench shows count + 2 because handedOn and mine were added to the admin's
            // pending orders, while moved left them.
            Assert.Contains("<th>待处理订单</th><td>" + (count + 2) + "</td>", Site.Page("/MySpace/Index").Body);

            var detail = Site.Page("/MySpace/GetDetail", "OrderNo=" + mine);
            Assert.Equal(0, At(detail, "status"));
            Assert.Equal("待处理B" + tag, At(detail, "result", "CustomerShortName"));
            Assert.Equal("接单" + tag, At(detail, "result", "steps", 1, "StepName"));
            // An unknown order number gives status 1.
            Assert.Equal(1, At(Site.Page("/MySpace/GetDetail", "OrderNo=nothing" + tag), "status"));

            // the handler of each step counts in the staff performance of its flow
            string performance = Text(Page("/Chart/UserPerformance?TBeginDate=" + DateTime.Today.ToString("yyyy-MM-dd") + "&TEndDate=" + DateTime.Today.ToString("yyyy-MM-dd")), "流程" + tag);
            // The admin handled all three orders created on the new flow's first step, so the
            // admin is counted 3. The other user handled only moved at the next step.
            Assert.Contains("接单" + tag + " 员工 订单数 占比 金额 占比 利润 占比 管理员 3 ", performance);
            Assert.Contains("制作" + tag + " 员工 订单数 占比 金额 占比 利润 占比 工" + tag + " 1 ", performance);
        }
        finally { RemoveUsers(other); }
    }

    [Fact]
    public void To_dos_are_added_edited_completed_and_deleted_and_the_calendar_counts_them()
    {
        string tag = Unique();
        DateTime day = Day(2100, 30000);
        // Both to-dos fall on this one day, so the calendar's first entry covers them together.
        string date = day.ToString("yyyy-MM-dd");
        foreach (string title in new[] { "甲" + tag, "乙" + tag })
        {
            Assert.Equal(0, At(Site.Page("/MySpace/AddToDo", "Title=" + title + "&Memo=m&Status=1&ExecuteDate=" + date), "Code"));
        }
        // The ids are ordered by creation, so ids[0] is the first title and ids[1] the second.
        var ids = Db().ToDo.Where(t => t.Title.EndsWith(tag)).OrderBy(t => t.Id).Select(t => t.Id).ToList();
        Assert.Equal(2, ids.Count);

        var month = Site.Page("/MySpace/GetMonthToDo?date=" + date);
        // Before completion, the day's first entry has type 2 and number 2. After one to-do is
        // completed, that entry has type 1 and number 1, and a second entry of type 0 appears.
        Assert.Equal(2, At(month, "Data", 0, "type"));
        Assert.Equal(2, At(month, "Data", 0, "number"));
        Assert.Equal(0, At(Site.Page("/MySpace/CompleteToDo", "Id=" + ids[0]), "Code"));
        var calendar = Site.Page("/MySpace/GetMonthToDo?date=" + date);
        Assert.Equal(1, At(calendar, "Data", 0, "type"));
        Assert.Equal(1, At(calendar, "Data", 0, "number"));
        Assert.Equal(0, At(calendar, "Data", 1, "type"));

        // The update renames the second to-do, and the new name is checked through GetToDo.
        Assert.Equal(0, At(Site.Page("/MySpace/UpdateToDo", "Id=" + ids[1] + "&Title=丙" + tag + "&Memo=m2&Status=1&ExecuteDate=" + date), "Code"));
        Assert.Equal("丙" + tag, At(Site.Page("/MySpace/GetToDo?Id=" + ids[1]), "Title"));
        string list = Site.Page("/MySpace/ToDoList?sb=" + date + "&se=" + date + "&sk=" + tag).Body;
        Assert.Contains("<td>甲" + tag + "</td>", list);
        Assert.Contains("<td>丙" + tag + "</td>", list);
        // ss=2 lists the completed first to-do and not the renamed second one.
        string done = Site.Page("/MySpace/ToDoList?ss=2&sk=" + tag).Body;
        Assert.Contains("<td>甲" + tag + "</td>", done);
        Assert.DoesNotContain("<td>丙" + tag + "</td>", done);

        foreach (int id in ids)
        {
            Assert.Equal(0, At(Site.Page("/MySpace/DeleteToDo", "Id=" + id), "Code"));
        }
        // Once deleted, a to-do fails to delete or update again (Code 1), and GetToDo returns an
        // error message.
        Assert.Equal(1, At(Site.Page("/MySpace/DeleteToDo", "Id=" + ids[0]), "Code"));
        Assert.Equal(1, At(Site.Page("/MySpace/UpdateToDo", "Id=" + ids[0] + "&Title=x&Status=1&ExecuteDate=" + date), "Code"));
        Assert.NotNull(At(Site.Page("/MySpace/GetToDo?Id=" + ids[0]), "ErrorMsg"));
    }

    [Fact]
    public void My_password_changes_only_with_the_right_old_one_and_a_new_one_of_six_characters()
    {
        // One context is kept for the whole test so that the saved hash can be written back in
        // finally.
        var db = Db();
        var admin = db.User.First(u => u.LoginId == Site.AdminLoginId);
        string saved = admin.Password;
        // The admin's hash is set from a known password, so the tests know the old one.
        admin.Password = Com._welnoza.ClientWeb.Utilities.MD5Utility.MD5Encrypt("old-pass");
        db.SaveChanges();
        try
        {
            Assert.Contains("请先修改初始密码", Site.Page("/MySpace/ChangePassword?type=1").Body);
            Assert.Equal("原密碼錯誤!", At(Site.Page("/MySpace/UpdatePassword", "OldPassword=wrong&newPassword1=new-pass&newPassword2=new-pass"), "error"));
            // A five-character new password is refused.
            Assert.Equal("新密碼不符合密碼規則!", At(Site.Page("/MySpace/UpdatePassword", "OldPassword=old-pass&newPassword1=12345&newPassword2=12345"), "error"));
            Assert.Equal(0, At(Site.Page("/MySpace/UpdatePassword", "OldPassword=old-pass&newPassword1=new-pass&newPassword2=new-pass"), "status"));
            // Reload discards the cached values, so the hash read next is the one the site wrote.
            db.Entry(admin).Reload();
            Assert.Equal(Com._welnoza.ClientWeb.Utilities.MD5Utility.MD5Encrypt("new-pass"), admin.Password);
        }
        finally
        {
            admin.Password = saved;
            db.SaveChanges();
        }
    }
}
