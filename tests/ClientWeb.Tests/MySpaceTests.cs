using System;
using System.Linq;
using Com._welnoza.ClientWeb.Controllers;
using Com._welnoza.ClientWeb.Database;
using Xunit;
using static TestKit;

/// <summary>My space: the workbench, my orders, to-dos and my password, through the site's pages.</summary>
public class MySpaceTests
{
    /// <summary>
    /// An order of a new customer in the default flow (1: step 21 "Bestellung erstellt" then 22), now
    /// at the given step; the admin handled step 21 and is named at it.
    /// </summary>
    static string NewOrder(BaseController site, string name, int currentStep)
    {
        var db = site.Context;
        var admin = db.User.First(u => u.LoginId == Site.AdminLoginId);
        var customer = NewCustomer(db, name);
        string no = Unique("MS");
        var order = new Order { OrderNo = no, OrderName = name, CustomerNo = customer.CustomerNo, Contact = "王", TransactionDate = DateTime.Today, ExpectDeliveryDate = DateTime.Today.AddDays(3), Amount = 12, MarketAmount = 12, PaymentStatus = "1", IsActive = true, Approved = true, OrderStatusNo = 1, WorkFlowNo = 1, WorkFlowStepNo = currentStep, Creator = admin.UserName, CreatorId = admin.UserId, CreatedTime = DateTime.Now, TemplateNo = site.GetOrderTemplate().TemplateNo };
        order.OrderDetail.Add(new OrderDetail { OrderName = name + "-行", CategoryName = "招牌", Number = 2, Price = 6, Amount = 12, CreateTime = DateTime.Now });
        db.Order.Add(order);
        db.OrderFlow.Add(new OrderFlow { OrderNo = no, WorkFlowNo = 1, WorkFlowStepNo = 21, UserId = admin.UserId, UserName = admin.UserName, BeginDate = DateTime.Now, IsFinished = currentStep != 21 });
        if (currentStep != 21) db.OrderFlow.Add(new OrderFlow { OrderNo = no, WorkFlowNo = 1, WorkFlowStepNo = currentStep, BeginDate = DateTime.Now });
        db.OrderUser.Add(new OrderUser { OrderNo = no, WorkFlowStepNo = 21, UserId = admin.UserId, UserName = admin.UserName, IsMain = true });
        db.SaveChanges();
        return no;
    }

    [Fact]
    public void My_orders_list_those_waiting_for_me_and_those_I_took_part_in_with_their_detail()
    {
        var site = Controller<MySpaceController>();
        string tag = Unique();
        string mine1 = NewOrder(site, "待处理A" + tag, 21), mine2 = NewOrder(site, "待处理B" + tag, 21), passed = NewOrder(site, "已处理" + tag, 22);

        string waiting = Site.Page("/MySpace/UnProcessedOrder?sWorkFlow=1").Body;
        Assert.Contains(mine1, waiting);
        Assert.Contains(mine2, waiting);
        Assert.DoesNotContain(passed, waiting);
        Assert.Contains("招牌 待处理A" + tag + "-行", waiting);

        string involved = Site.Page("/MySpace/ProcessedOrder").Body;
        Assert.Contains(passed, involved);
        Assert.DoesNotContain(mine1, involved);

        var detail = Site.Page("/MySpace/GetDetail", "OrderNo=" + mine1);
        Assert.Equal(0, At(detail, "status"));
        Assert.Equal("待处理A" + tag, At(detail, "result", "CustomerShortName"));
        Assert.Equal("Bestellung erstellt", At(detail, "result", "steps", 0, "StepName"));
        Assert.Equal(1, At(Site.Page("/MySpace/GetDetail", "OrderNo=nothing" + tag), "status"));

        Assert.Contains(">Bestellung erstellt</td><td>", Site.Page("/MySpace/Index").Body);
    }

    [Fact]
    public void To_dos_are_added_edited_completed_and_deleted_and_the_calendar_counts_them()
    {
        string tag = Unique();
        DateTime day = Day(2100, 30000);
        string date = day.ToString("yyyy-MM-dd");
        foreach (string title in new[] { "甲" + tag, "乙" + tag })
        {
            Assert.Equal(0, At(Site.Page("/MySpace/AddToDo", "Title=" + title + "&Memo=m&Status=1&ExecuteDate=" + date), "Code"));
        }
        var ids = Db().ToDo.Where(t => t.Title.EndsWith(tag)).OrderBy(t => t.Id).Select(t => t.Id).ToList();
        Assert.Equal(2, ids.Count);

        var month = Site.Page("/MySpace/GetMonthToDo?date=" + date);
        Assert.Equal(2, At(month, "Data", 0, "type"));
        Assert.Equal(2, At(month, "Data", 0, "number"));
        Assert.Equal(0, At(Site.Page("/MySpace/CompleteToDo", "Id=" + ids[0]), "Code"));
        var calendar = Site.Page("/MySpace/GetMonthToDo?date=" + date);
        Assert.Equal(1, At(calendar, "Data", 0, "type"));
        Assert.Equal(1, At(calendar, "Data", 0, "number"));
        Assert.Equal(0, At(calendar, "Data", 1, "type"));

        Assert.Equal(0, At(Site.Page("/MySpace/UpdateToDo", "Id=" + ids[1] + "&Title=丙" + tag + "&Memo=m2&Status=1&ExecuteDate=" + date), "Code"));
        Assert.Equal("丙" + tag, At(Site.Page("/MySpace/GetToDo?Id=" + ids[1]), "Title"));
        string list = Site.Page("/MySpace/ToDoList?sb=" + date + "&se=" + date + "&sk=" + tag).Body;
        Assert.Contains("<td>甲" + tag + "</td>", list);
        Assert.Contains("<td>丙" + tag + "</td>", list);
        string done = Site.Page("/MySpace/ToDoList?ss=2&sk=" + tag).Body;
        Assert.Contains("<td>甲" + tag + "</td>", done);
        Assert.DoesNotContain("<td>丙" + tag + "</td>", done);

        foreach (int id in ids)
        {
            Assert.Equal(0, At(Site.Page("/MySpace/DeleteToDo", "Id=" + id), "Code"));
        }
        Assert.Equal(1, At(Site.Page("/MySpace/DeleteToDo", "Id=" + ids[0]), "Code"));
        Assert.Equal(1, At(Site.Page("/MySpace/UpdateToDo", "Id=" + ids[0] + "&Title=x&Status=1&ExecuteDate=" + date), "Code"));
        Assert.NotNull(At(Site.Page("/MySpace/GetToDo?Id=" + ids[0]), "ErrorMsg"));
    }

    [Fact]
    public void My_password_changes_only_with_the_right_old_one_and_a_new_one_of_six_characters()
    {
        var db = Db();
        var admin = db.User.First(u => u.LoginId == Site.AdminLoginId);
        string saved = admin.Password;
        admin.Password = Com._welnoza.ClientWeb.Utilities.MD5Utility.MD5Encrypt("old-pass");
        db.SaveChanges();
        try
        {
            Assert.Contains("请先修改初始密码", Site.Page("/MySpace/ChangePassword?type=1").Body);
            Assert.Equal("原密碼錯誤!", At(Site.Page("/MySpace/UpdatePassword", "OldPassword=wrong&newPassword1=new-pass&newPassword2=new-pass"), "error"));
            Assert.Equal("新密碼不符合密碼規則!", At(Site.Page("/MySpace/UpdatePassword", "OldPassword=old-pass&newPassword1=12345&newPassword2=12345"), "error"));
            Assert.Equal(0, At(Site.Page("/MySpace/UpdatePassword", "OldPassword=old-pass&newPassword1=new-pass&newPassword2=new-pass"), "status"));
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
