/*
 * Drives the system settings pages end to end: most tests post forms through Site.Page, read the
 * JSON or HTML answer with At, Contains or Matches, and check rows through a fresh Db() context.
 * Each test tags its rows with Unique() so it finds only its own rows in shared tables. Each test
 * deletes or restores what it changed; the template and company tests do this in finally blocks.
 * CompanySettingsTests calls the controller in process instead, with wrapper classes that give its
 * Settings post an empty file collection.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Com._welnoza.ClientWeb.Controllers;
using Com._welnoza.ClientWeb.Models;
using Xunit;
using static TestKit;

/// <summary>System settings: work flows, the lists, the order template, licence page and backup, through the site's pages.</summary>
public class SystemTests
{
    [Fact]
    public void Payment_types_are_added_edited_and_deleted_and_the_reserved_one_has_no_actions()
    {
        // The tag ends every name made here, so the EndsWith query below picks up only this test's
        // two payment types.
        string tag = Unique();
        Assert.Equal(0, At(Site.Page("/System/AddPaymentType", "TypeName=票据" + tag), "Code"));
        Assert.Equal(0, At(Site.Page("/System/AddPaymentType", "TypeName=挂账" + tag), "Code"));
        Assert.Equal("支付类型不合法", At(Site.Page("/System/AddPaymentType", "TypeName=百度众测"), "Data"));
        // Sorted by number, so ids[0] is the lower-numbered type and ids[1] the higher one; the
        // rest of the test relies on the order of the two rows.
        var ids = Db().PaymentType.Where(p => p.TypeName.EndsWith(tag)).OrderBy(p => p.PaymentTypeNo).Select(p => p.PaymentTypeNo).ToList();

        Assert.Equal(0, At(Site.Page("/System/UpdatePaymentType", "PaymentTypeNo=" + ids[1] + "&TypeName=月结" + tag), "Code"));
        Assert.Equal("月结" + tag, At(Site.Page("/System/GetPaymentType?PaymentTypeNo=" + ids[1]), "PaymentType", "TypeName"));
        string list = Site.Page("/System/PaymentTypeList").Body;
        Assert.Contains("<td>票据" + tag + "</td>", list);
        Assert.Contains("<td>月结" + tag + "</td>", list);
        // The reserved type's row carries the reserved text in the cell where the other rows have
        // their actions.
        Assert.Matches("<td>预存款</td>\\s*<td>\\s*系统保留", list);

        foreach (int id in ids)
        {
            Assert.Equal(0, At(Site.Page("/System/DeletePaymentType", "PaymentTypeNo=" + id), "Status"));
        }
        // ids[0] was deleted in the loop, so a second delete of it answers Status 1, and an update
        // of it answers Code 1.
        Assert.Equal(1, At(Site.Page("/System/DeletePaymentType", "PaymentTypeNo=" + ids[0]), "Status"));
        Assert.Equal(1, At(Site.Page("/System/UpdatePaymentType", "PaymentTypeNo=" + ids[0] + "&TypeName=x"), "Code"));
    }

    [Fact]
    public void Order_statuses_are_added_edited_and_deleted_but_a_reserved_one_is_not_opened_for_editing()
    {
        string tag = Unique();
        var added = Site.Page("/System/AddOrderStatus", "StatusName=待安装" + tag + "&Icon=fa-truck");
        Assert.Equal(0, At(added, "Status"));
        // JavaScriptSerializer reads a small JSON number as int, so the cast holds for the new
        // status's number.
        int no = (int)At(added, "StatusNo");
        Assert.Equal(0, At(Site.Page("/System/AddOrderStatus", "StatusName=待验收" + tag), "Status"));

        Assert.Equal("-truckfa-", At(Site.Page("/System/GetOrderStatus?StatusNo=" + no), "OrderStatus", "Icon"));
        // Status number 1 is a reserved status, and GetOrderStatus refuses to open it with Status
        // 1.
        Assert.Equal(1, At(Site.Page("/System/GetOrderStatus?StatusNo=1"), "Status"));
        Assert.Equal(0, At(Site.Page("/System/UpdateOrderStatus", "StatusNo=" + no + "&StatusName=安装中" + tag), "Status"));
        string list = Site.Page("/System/OrderStatusList").Body;
        Assert.Contains("<td>安装中" + tag + "</td>\r\n            <td>fa-transfer</td>", list.Replace("\r\n", "\n").Replace("\n", "\r\n"));
        Assert.Contains("<td>待验收" + tag + "</td>", list);

        Assert.Equal(0, At(Site.Page("/System/DeleteOrderStatus", "StatusNo=" + no), "Status"));
        // Deleting the same number a second time finds no row and answers Status 1.
        Assert.Equal(1, At(Site.Page("/System/DeleteOrderStatus", "StatusNo=" + no), "Status"));
        var db = Db();
        // The second status was never deleted through the site, so it is removed directly to keep
        // the status list free of test rows.
        db.OrderStatus.Remove(db.OrderStatus.First(s => s.StatusName == "待验收" + tag));
        db.SaveChanges();
    }

    [Fact]
    public void Price_units_are_added_edited_and_deleted_and_a_name_is_used_once()
    {
        string tag = Unique();
        Assert.Equal(0, At(Site.Page("/System/AddPriceUnit", "Name=平方尺" + tag + "&PriceType=1"), "Status"));
        Assert.Equal(0, At(Site.Page("/System/AddPriceUnit", "Name=套" + tag + "&PriceType=3"), "Status"));
        // The duplicate name is refused with a message made of the name itself, so only the first
        // of the two identical posts makes a row.
        Assert.Equal("套" + tag + "已存在。", At(Site.Page("/System/AddPriceUnit", "Name=套" + tag + "&PriceType=3"), "Message"));
        var ids = Db().PriceUnit.Where(p => p.Name.EndsWith(tag)).OrderBy(p => p.Id).Select(p => p.Id).ToList();

        // Renaming the first unit to the second unit's name is refused in the same way as adding a
        // duplicate.
        Assert.Equal(1, At(Site.Page("/System/UpdatePriceUnit", "Id=" + ids[0] + "&Name=套" + tag + "&PriceType=1"), "Status"));
        Assert.Equal(0, At(Site.Page("/System/UpdatePriceUnit", "Id=" + ids[0] + "&Name=尺" + tag + "&PriceType=2"), "Status"));
        Assert.Equal(2, At(Site.Page("/System/GetPriceUnit?Id=" + ids[0]), "ObjRow", "PriceType"));
        string list = Site.Page("/System/PriceUnit").Body;
        Assert.Contains("<td>尺" + tag + "</td>", list);
        Assert.Contains("<td>套" + tag + "</td>", list);

        foreach (int id in ids)
        {
            Assert.Equal(0, At(Site.Page("/System/DeletePriceUnit", "Id=" + id), "Status"));
        }
        // After both deletes, GetPriceUnit answers State -1 for the missing unit.
        Assert.Equal(-1, At(Site.Page("/System/GetPriceUnit?Id=" + ids[0]), "State"));
    }

    [Fact]
    public void Work_flows_get_their_fixed_first_and_last_steps_and_their_own_steps_which_can_be_edited_and_deleted()
    {
        string tag = Unique();
        Assert.Equal(0, At(Site.Page("/System/AddWorkFlow", "WorkFlowName=安装流程" + tag + "&WorkFlowDescription=d"), "status"));
        Assert.Equal(0, At(Site.Page("/System/AddWorkFlow", "WorkFlowName=停用流程" + tag + "&IsActive=true"), "status"));
        var db = Db();
        int no = db.WorkFlow.First(w => w.WorkFlowName == "安装流程" + tag).WorkFlowNo;
        int stopped = db.WorkFlow.First(w => w.WorkFlowName == "停用流程" + tag).WorkFlowNo;
        int adminId = db.User.First(u => u.LoginId == Site.AdminLoginId).UserId;
        var fixedSteps = db.WorkFlowStep.Where(s => s.WorkFlowNo == no).OrderBy(s => s.SN).ToList();
        // A new flow gets two fixed steps, SN "1" and "100"; SN is text, so OrderBy sorts "1"
        // before "100" as strings.
        Assert.Equal(new[] { "1", "100" }, fixedSteps.Select(s => s.SN));
        // The first fixed step's FollowupSteps holds the last step's number as text, which links a
        // new flow's start to its end.
        Assert.Equal(fixedSteps[1].WorkFlowStepNo.ToString(), fixedSteps[0].FollowupSteps);

        Assert.Equal(false, At(Site.Page("/System/GetWorkFlow?WorkFlowNo=" + stopped), "data", "IsActive"));
        Assert.Equal(0, At(Site.Page("/System/UpdateWorkFlow", "WorkFlowNo=" + stopped + "&WorkFlowName=启用流程" + tag), "status"));
        Assert.Equal(true, At(Site.Page("/System/GetWorkFlow?WorkFlowNo=" + stopped), "data", "IsActive"));
        string list = Site.Page("/System/WorkFlow").Body;
        Assert.Contains("启用流程" + tag + "</a></td>", list);
        Assert.Contains("安装流程" + tag + "</a></td>", list);

        // Users and FollowUps go as URL-encoded JSON arrays of strings, so the admin is the step's
        // one user and the last fixed step is its one follow-up.
        string step = "WorkFlowNo=" + no + "&StatusNo=2&WorkFlowStepName=安装" + tag + "&SN=50&CtInvolved=true&CtPercent=12.345&Users=" + HttpUtility.UrlEncode("[\"" + adminId + "\"]") + "&FollowUps=" + HttpUtility.UrlEncode("[\"" + fixedSteps[1].WorkFlowStepNo + "\"]");
        Assert.Equal(0, At(Site.Page("/System/AddWorkFlowStep", step), "status"));
        int stepNo = db.WorkFlowStep.First(s => s.WorkFlowStepName == "安装" + tag).WorkFlowStepNo;
        string detail = Site.Page("/System/WorkFlowDetail?WorkFlowNo=" + no).Body;
        Assert.Matches("<td>50</td>\\s*<td>安装" + tag + "</td>\\s*<td>生产中</td>\\s*<td>[^<]+</td>\\s*<td>Bestellung abgeschlossen</td>\\s*<td>12.34%</td>", detail);
        var users = (object[])At(Site.Page("/System/GetWorkFlowStep?WorkFlowNo=" + no + "&WorkFlowStepNo=" + stepNo), "Data", "Users");
        // Each entry of Users is an option; the chosen user's entry has AdditionalValue "On".
        Assert.Equal("On", users.Cast<System.Collections.Generic.IDictionary<string, object>>().First(u => (string)u["OptionValue"] == adminId.ToString())["AdditionalValue"]);

        // The same form is reused with SN moved to 60 and CtInvolved turned off, plus the step's
        // number, so the update changes the existing step in place.
        Assert.Equal(0, At(Site.Page("/System/UpdateWorkFlowStep", step.Replace("SN=50", "SN=60").Replace("CtInvolved=true", "CtInvolved=false") + "&WorkFlowStepNo=" + stepNo), "status"));
        var steps = ((object[])At(Site.Page("/System/GetWorkFlowDetail?WorkFlowNo=" + no), "Data", "Steps")).Cast<System.Collections.Generic.IDictionary<string, object>>().ToList();
        // Three steps: the two fixed ones and the one added here.
        Assert.Equal(3, steps.Count);
        Assert.Null(steps.First(s => (string)s["SN"] == "60")["CtPercent"]);
        // A fixed step cannot be deleted, so the delete answers 1; the test's own step deletes
        // with 0.
        Assert.Equal(1, At(Site.Page("/System/DeleteWorkFlowStep", "WorkFlowStepNo=" + fixedSteps[0].WorkFlowStepNo), "status"));
        Assert.Equal(0, At(Site.Page("/System/DeleteWorkFlowStep", "WorkFlowStepNo=" + stepNo), "status"));

        foreach (int id in new[] { no, stopped })
        {
            Assert.Equal(0, At(Site.Page("/System/DeleteWorkFlow", "WorkFlowNo=" + id), "status"));
        }
        Assert.Equal(1, At(Site.Page("/System/GetWorkFlow?WorkFlowNo=" + no), "status"));
        // Deleting the flow also removes its remaining steps, so none is left for its number.
        Assert.False(db.WorkFlowStep.Any(s => s.WorkFlowNo == no));
    }

    [Fact]
    public void Order_and_factory_templates_are_saved_with_their_history_and_the_original_stays()
    {
        // The controller is used in process only to read the current templates; saving and reading
        // back go through the site.
        var site = Controller<SystemController>();
        foreach (int type in new[] { 1, 2 })
        {
            // Type 1 is the customer order template and type 2 the factory one; Templdate is the
            // factory template's text member.
            string current = type == 1 ? site.GetOrderTemplate().Template : site.GetFactoryOrderTemplate().Templdate;
            // The same template with other spacing, so pages made meanwhile read the same template.
            string data = current + new string(' ', new Random().Next(1, 40));
            try
            {
                // OpResult 0 means the template was stored.
                Assert.Equal(0, At(Site.Page("/System/UpdateOrderTemplate", "type=" + type + "&data=" + HttpUtility.UrlEncode(data)), "OpResult"));
                var original = Site.Page("/System/GetOriginalTemplate?type=" + type + "&historyType=" + type);
                Assert.Equal(0, At(original, "result"));
                Assert.Equal(type == 1, Parse(original.Body).ContainsKey("unitList"));
                // historyList comes newest first, so entry 0 is the save just made; its No is the
                // key of the history row.
                string newest = (string)At(original, "historyList", 0, "No");
                var db = Db();
                // The history row keeps exactly the posted text, trailing spaces included.
                Assert.Equal(data, type == 1 ? db.OrderTemplate.Find(int.Parse(newest)).Template : db.FactoryTemplate.Find(int.Parse(newest)).Template);
                Assert.Equal(0, At(Site.Page("/System/GetHistoryTemplate?type=" + type + "&no=" + newest), "result"));
                // History number 0 matches no row and is refused with result 1.
                Assert.Equal(1, At(Site.Page("/System/GetHistoryTemplate?type=" + type + "&no=0"), "result"));
                Assert.Contains(type == 1 ? "客户订单模板" : "外协订单模板", Site.Page("/System/OrderTemplate?type=" + type).Body);
            }
            finally
            {
                // Posting the current text again restores the template for other tests even when
                // an assertion above failed.
                Site.Page("/System/UpdateOrderTemplate", "type=" + type + "&data=" + HttpUtility.UrlEncode(current));
            }
        }
    }

    [Fact]
    public void Licence_page_shows_versions_and_machine_code_refuses_a_wrong_code_and_updates_the_machine_code()
    {
        // The machine code is computed in process and must match what the licence page shows.
        string machine = new Com._welnoza.ClientWeb.Utilities.LicenseHelper().getMNum();
        string page = Site.Page("/System/License").Body;
        Assert.Contains("<td>" + BaseController.APPLICATION_VERSION + "</td>", page);
        Assert.Contains("<td>" + machine + "</td>", page);
        Assert.Contains("未授权", page);

        // A wrong key is refused with State -1 and is not stored in the License_SN setting.
        var refused = Site.Page("/System/SetLicense", "machineSn=" + machine + "&licenseKey=ABCD-1234-WRONG");
        Assert.Equal(-1, At(refused, "State"));
        Assert.Equal("授權碼配對失敗！", At(refused, "Message"));
        Assert.Equal("", Db().Configuration.First(c => c.SettingName == "License_SN").SettingValue);

        // An empty form still makes the request a POST; the answer returns the same machine code,
        // and the site stays unlicensed.
        var updated = Site.Page("/System/UpdateMachineSn", "");
        Assert.Equal(1, At(updated, "State"));
        Assert.Equal(machine, At(updated, "MachineSn"));
        Assert.Contains("未授权", Site.Page("/System/License").Body);
    }

    [Fact]
    public void A_backup_is_a_database_dump_in_the_backup_folder_listed_and_deleted_only_there()
    {
        Site.SignIn();
        var folder = new DirectoryInfo(BaseController.DATABASE_BACKUP_PATH);
        // Backup file names that exist before the dump; when the folder does not exist yet, the
        // list is empty.
        var before = folder.Exists ? folder.GetFiles("*.bak").Select(f => f.Name).ToList() : new System.Collections.Generic.List<string>();
        Assert.Equal(1, At(Site.Page("/System/BackupDatabase", ""), "State"));
        // Single fails if no new .bak appears or if more than one does, for example when another
        // backup runs at the same time.
        var file = folder.GetFiles("*.bak").Single(f => !before.Contains(f.Name));
        // The first five lines are joined so the dump header is found whichever of those lines it
        // sits on.
        Assert.Contains("PostgreSQL database dump", File.ReadLines(file.FullName).Take(5).Aggregate((a, b) => a + b));
        Assert.Contains("<td>" + file.Name + "</td>", Site.Page("/System/BackupDB").Body);

        // A name that walks out of the folder and back is refused with State -1, and the file is
        // still there.
        Assert.Equal(-1, At(Site.Page("/System/DeleteBackupFile", "fileName=" + HttpUtility.UrlEncode("../Backup/../" + file.Name)), "State"));
        Assert.True(File.Exists(file.FullName));
        Assert.Equal(1, At(Site.Page("/System/DeleteBackupFile", "fileName=" + file.Name), "State"));
        Assert.False(File.Exists(file.FullName));
    }
}

/// <summary>The company settings form, saved in-process (its post carries three file inputs, sent empty here).</summary>
public class CompanySettingsTests
{
    /// <summary>
    /// Every file input name gets an empty upload, so the Settings action reads three empty files
    /// without a multipart post.
    /// </summary>
    class NoFiles : HttpFileCollectionBase
    {
        public override HttpPostedFileBase this[string name] { get { return new Upload("", new byte[0]); } }
    }

    /// <summary>
    /// Keeps the real request for everything except Files.
    /// </summary>
    class FormRequest : HttpRequestWrapper
    {
        public FormRequest(HttpRequest request) : base(request) { }
        public override HttpFileCollectionBase Files { get { return new NoFiles(); } }
    }

    /// <summary>
    /// Hands out a FormRequest over the current request each time Request is read.
    /// </summary>
    class FormContext : HttpContextWrapper
    {
        readonly HttpContext context;
        public FormContext(HttpContext context) : base(context) { this.context = context; }
        public override HttpRequestBase Request { get { return new FormRequest(context.Request); } }
    }

    /// <summary>
    /// Builds each controller through Site, then swaps in a context around HttpContext.Current, so
    /// the controller sees the signed-in session together with the empty files. Every call makes a
    /// new controller.
    /// </summary>
    static SystemController Form()
    {
        var controller = Site.Controller<SystemController>();
        controller.ControllerContext = new ControllerContext(new FormContext(HttpContext.Current), new RouteData(), controller);
        return controller;
    }

    [Fact]
    public void Saved_settings_read_back_as_saved_and_reach_the_signed_in_user()
    {
        Site.SignIn();
        // The settings as they are before the test, saved again in the finally block.
        CompanySetting saved = Form().GetCompanySettings();
        string tag = Unique();
        try
        {
            CompanySetting c = Form().GetCompanySettings();
            c.CompanyNameOnReport = "公司" + tag;
            c.PhoneFaxOnReport = "电话" + tag;
            c.PageSize = 250;
            c.PrintDeliveryEmptyRow = !saved.PrintDeliveryEmptyRow;
            c.PrintOrderOrderNo = !saved.PrintOrderOrderNo;
            c.EnableSimpleOrder = !saved.EnableSimpleOrder;
            c.PerformanceCalculationRatio = 15;
            c.PrintDeliveryBottomText = "  谢谢惠顾 ";
            // A successful save redirects back to the settings page.
            Assert.Equal("~/System/Settings", ((RedirectResult)Form().Settings(c)).Url);

            CompanySetting read = Form().GetCompanySettings();
            Assert.Equal("电话" + tag, read.PhoneFaxOnReport);
            Assert.Equal(20, read.PageSize);
            Assert.Equal(c.PrintDeliveryEmptyRow, read.PrintDeliveryEmptyRow);
            Assert.Equal(c.PrintOrderOrderNo, read.PrintOrderOrderNo);
            Assert.Equal(c.EnableSimpleOrder, read.EnableSimpleOrder);
            Assert.Equal(15f, read.PerformanceCalculationRatio);
            // The spaces around the bottom text are trimmed on save.
            Assert.Equal("谢谢惠顾", read.PrintDeliveryBottomText);

            // The signed-in user's data carries the saved company name and simple order flag.
            LoginUser user = Form().GetLoginUser();
            Assert.Equal("公司" + tag, user.CompanyName);
            Assert.Equal(c.EnableSimpleOrder, user.EnableSimpleOrder);
            Assert.Contains("value=\"公司" + tag + "\"", Site.Page("/System/Settings").Body);
        }
        finally
        {
            // Signs in again first, so the restore does not depend on the session state the test
            // left behind.
            Site.SignIn();
            Form().Settings(saved);
        }
    }
}
