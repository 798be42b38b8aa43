using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using Com._welnoza.ClientWeb.Controllers;
using Com._welnoza.ClientWeb.Database;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

/// <summary>Names, requests, answers and files every test uses (`using static TestKit;`).</summary>
public static class TestKit
{
    /// <summary>A name no other row has: the prefix and eight hex digits.</summary>
    public static string Unique(string prefix = "") { return prefix + Guid.NewGuid().ToString("N").Substring(0, 8); }

    /// <summary>A new db context, after signing in a new request (which also restores the tests' own configuration).</summary>
    public static db9pm2cEntities Db() { Site.SignIn(); return new db9pm2cEntities(); }

    /// <summary>A day of its own, far ahead (in the given year's next days), so only the test's own rows fall in it.</summary>
    public static DateTime Day(int year, int days) { return new DateTime(year, 1, 1).AddDays(new Random().Next(days)); }

    public static T Controller<T>() where T : Controller, new() { Site.SignIn(); return Site.Controller<T>(); }

    /// <summary>The signed-in admin's controller on a licensed site (the unlicensed limits count rows the other tests make too).</summary>
    public static T Licensed<T>() where T : BaseController, new()
    {
        var controller = Controller<T>();
        controller.GetLoginUser().SoftwareIsAuthorized = true;
        return controller;
    }

    /// <summary>An application/x-www-form-urlencoded body of name, value pairs.</summary>
    public static string Form(params object[] pairs)
    {
        var parts = new List<string>();
        for (int i = 0; i < pairs.Length; i += 2) parts.Add(pairs[i] + "=" + Uri.EscapeDataString(Convert.ToString(pairs[i + 1], System.Globalization.CultureInfo.InvariantCulture)));
        return string.Join("&", parts);
    }

    /// <summary>A page through the whole site (a POST with a form); fails on anything but 200.</summary>
    public static string Page(string path, string form = null)
    {
        var r = Site.Page(path, form);
        Assert.True(r.Status == 200, path + " => " + r.Status + " " + Error(r.Body));
        return r.Body;
    }

    /// <summary>A JSON action's answer through the whole site.</summary>
    public static Dictionary<string, object> Json(string path, string form = null) { return Parse(Page(path, form)); }

    /// <summary>A JSON action posted through the whole site with the form of name, value pairs.</summary>
    public static Dictionary<string, object> Post(string path, params object[] pairs) { return Json(path, Form(pairs)); }

    /// <summary>A JSON object as the browser reads it (lists are object[]).</summary>
    public static Dictionary<string, object> Parse(string json) { return (Dictionary<string, object>)new JavaScriptSerializer().DeserializeObject(json); }

    /// <summary>An in-process JSON action's data as the browser would read it.</summary>
    public static Dictionary<string, object> Data(ActionResult result) { return Parse(ToJson(((JsonResult)result).Data)); }

    public static string ToJson(object o) { return new JavaScriptSerializer().Serialize(o); }

    public static Dictionary<string, object> D(object o) { return (Dictionary<string, object>)o; }

    public static List<object> L(object o) { return ((object[])o).ToList(); }

    /// <summary>A value of a JSON answer by its path of member names and list positions.</summary>
    public static object At(object o, params object[] path)
    {
        foreach (object step in path) o = step is int ? ((object[])o)[(int)step] : ((IDictionary<string, object>)o)[(string)step];
        return o;
    }

    public static object At(PageResult page, params object[] path)
    {
        object o;
        try { o = new JavaScriptSerializer().DeserializeObject(page.Body); }
        catch (ArgumentException) { throw new ArgumentException(page.Status + " " + page.Body); }
        return At(o, path);
    }

    /// <summary>The text of HTML from the first <paramref name="from"/> on: tags as spaces, white space as one space.</summary>
    public static string Text(string html, string from = "")
    {
        html = html.Substring(Math.Max(0, html.IndexOf(from)));
        return System.Text.RegularExpressions.Regex.Replace(System.Text.RegularExpressions.Regex.Replace(html, "<[^>]+>", " "), "\\s+", " ");
    }

    /// <summary>The first sheet of an Excel file action's answer (a stream or a file).</summary>
    public static ISheet Sheet(ActionResult result)
    {
        Stream stream = result is FileStreamResult s ? s.FileStream : File.OpenRead(((FilePathResult)result).FileName);
        return WorkbookFactory.Create(stream).GetSheetAt(0);
    }

    /// <summary>Every cell's text, row by row.</summary>
    public static IEnumerable<string> Cells(ISheet sheet)
    {
        for (int r = 0; r <= sheet.LastRowNum; r++)
        {
            var row = sheet.GetRow(r);
            if (row == null) continue;
            foreach (var c in row.Cells) yield return c.ToString();
        }
    }

    /// <summary>Checks that each formula of a sheet's 合计 row sums the column it stands in; their count.</summary>
    public static int OwnColumnTotals(ISheet sheet)
    {
        var row = Enumerable.Range(0, sheet.LastRowNum + 1).Select(sheet.GetRow).First(r => r != null && r.GetCell(0) != null && r.GetCell(0).ToString().StartsWith("合计"));
        var formulas = row.Cells.Where(c => c.CellType == CellType.Formula).ToList();
        foreach (var c in formulas)
        {
            string column = NPOI.SS.Util.CellReference.ConvertNumToColString(c.ColumnIndex);
            Assert.Matches(@"^SUM\(" + column + @"\d+:" + column + @"\d+\)$", c.CellFormula.ToUpper());
        }
        return formulas.Count;
    }

    /// <summary>The rows of an Excel answer's first sheet, as the texts of their cells.</summary>
    public static List<string[]> Rows(ActionResult result)
    {
        var sheet = Sheet(result);
        var rows = new List<string[]>();
        for (int i = 0; i <= sheet.LastRowNum; i++)
        {
            var row = sheet.GetRow(i);
            rows.Add(row == null ? new string[0] : row.Cells.Select(c => c.ToString()).ToArray());
        }
        return rows;
    }

    /// <summary>An .xls file of one sheet with the rows as text cells (null: no cell).</summary>
    public static byte[] Book(string sheetName, params object[][] rows)
    {
        var book = new HSSFWorkbook();
        var sheet = book.CreateSheet(sheetName);
        for (int i = 0; i < rows.Length; i++)
        {
            var row = sheet.CreateRow(i);
            for (int j = 0; j < rows[i].Length; j++) if (rows[i][j] != null) row.CreateCell(j).SetCellValue(rows[i][j].ToString());
        }
        var data = new MemoryStream();
        book.Write(data);
        return data.ToArray();
    }

    /// <summary>An uploaded file as an action receives it.</summary>
    public class Upload : HttpPostedFileBase
    {
        readonly MemoryStream content; readonly string name;
        public Upload(string name, byte[] bytes) { this.name = name; content = new MemoryStream(bytes); }
        public override string FileName { get { return name; } }
        public override int ContentLength { get { return (int)content.Length; } }
        public override Stream InputStream { get { return content; } }
        public override void SaveAs(string filename) { File.WriteAllBytes(filename, content.ToArray()); }
    }

    /// <summary>A customer row of its own (full and short name the same).</summary>
    public static Customer NewCustomer(db9pm2cEntities db, string name)
    {
        var c = new Customer { CustomerFullName = name, CustomerShortName = name, IsActive = true, CreatedDate = DateTime.Now };
        db.Customer.Add(c);
        db.SaveChanges();
        return c;
    }

    /// <summary>Saves an order through the entry form's action (Add or SimpleAdd) of a licensed site; fails unless it is stored.</summary>
    public static void SaveOrder(string action, string basic, string lines)
    {
        var site = Licensed<OrderController>();
        var answer = Data(action == "Add" ? site.Add(basic, lines, "[]") : site.SimpleAdd(basic, lines, "[]"));
        Assert.True(0 == (int)(answer.ContainsKey("status") ? answer["status"] : answer["val"]), ToJson(answer));
    }

    /// <summary>An order of a new customer saved by the entry form's action (Add or SimpleAdd) at the step of the flow, handed to the user (0: nobody).</summary>
    public static string NewOrder(string action, string name, int flow, int step, int userId, object lines = null)
    {
        var site = Controller<OrderController>();
        var customer = NewCustomer(site.Context, name);
        SaveOrder(action, ToJson(new { CustomerNo = customer.CustomerNo, Contact = "王", TransactionDate = DateTime.Today.ToString("yyyy-MM-dd"), ExpectDeliveryDate = DateTime.Today.AddDays(3).ToString("yyyy-MM-dd"), RealAmount = 12, MarketAmount = 12, TemplateNo = site.GetOrderTemplate().TemplateNo, WorkFlowNo = flow, WorkFlowStepNo = step, WorkFlowUserId = userId }),
            ToJson(lines ?? new[] { new { OrderName = name + "-行", Category = "招牌", Number = 2, Price = 6, Amount = 12 } }));
        using (var db = new db9pm2cEntities())
            return db.Order.First(o => o.CustomerNo == customer.CustomerNo).OrderNo;
    }

    /// <summary>A user of its own, without an employee.</summary>
    public static int NewUser(db9pm2cEntities db, string name)
    {
        var user = new User { LoginId = Unique("u"), UserName = name, IsActive = true };
        db.User.Add(user);
        db.SaveChanges();
        return user.UserId;
    }

    /// <summary>Removes NewUser's users: the employee list needs each user's employee.</summary>
    public static void RemoveUsers(params int[] ids)
    {
        using (var db = Db())
        {
            db.User.RemoveRange(db.User.Where(u => ids.Contains(u.UserId)));
            db.SaveChanges();
        }
    }

    /// <summary>An active work flow of its own (its number), 接单 (begin), 制作, 完成 (end), each step offering the users of the list: the step numbers in that order.</summary>
    public static int[] NewFlow(db9pm2cEntities db, string tag, string userIds, out int flowNo)
    {
        var flow = new WorkFlow { WorkFlowName = "流程" + tag, IsActive = true };
        db.WorkFlow.Add(flow);
        db.SaveChanges();
        var steps = new[] { "接单", "制作", "完成" }.Select((name, i) => new WorkFlowStep { WorkFlowNo = flow.WorkFlowNo, WorkFlowStepName = name + tag, SN = i.ToString(), StatusNo = 1, IsBeginPoint = i == 0, IsEndPoint = i == 2, CtInvolved = true, UserIds = userIds }).ToList();
        db.WorkFlowStep.AddRange(steps);
        db.SaveChanges();
        flowNo = flow.WorkFlowNo;
        return steps.Select(step => step.WorkFlowStepNo).ToArray();
    }

    /// <summary>The exception message and stack of an error page.</summary>
    static string Error(string body)
    {
        body = body ?? "";
        int start = Math.Max(0, body.IndexOf("class=\"exceptionMessage\""));
        string text = System.Net.WebUtility.HtmlDecode(System.Text.RegularExpressions.Regex.Replace(body.Substring(start), "<[^>]+>", ""));
        return text.Length > 2500 ? text.Substring(0, 2500) : text;
    }
}
