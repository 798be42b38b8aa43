/*
 * HTTP tests of the customer portal against the running site, each with a customer of its own.
 * Send posts a form or a raw body with a cookie container, and the container carries the portal
 * session between calls. Customer creates a customer through CustomerTests.NewCustomer with the
 * password "secret" and signs in through SignIn. Tests then create, read, edit and attach files to
 * orders, and check that other customers are kept out. Some tests also change rows directly in the
 * database to set up the case they check.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using Com._welnoza.ClientWeb.Database;
using Xunit;
using static TestKit;

/// <summary>The customer portal, over HTTP against the started site.</summary>
public class PortalTests
{
    /// <summary>A form POST to the started site with the customer's cookies; status, location and body.</summary>
    internal static string Send(string path, string form, CookieContainer cookies, string contentType = "application/x-www-form-urlencoded", byte[] body = null)
    {
        var request = (HttpWebRequest)WebRequest.Create(Site.Url + path);
        request.Method = "POST";
        request.CookieContainer = cookies;
        // Redirects are not followed, so a redirect's own answer comes back to the caller.
        request.AllowAutoRedirect = false;
        request.ContentType = contentType;
        // When body is given, form is ignored; Upload passes a null form with a prepared multipart
        // body.
        body = body ?? Encoding.UTF8.GetBytes(form);
        using (Stream stream = request.GetRequestStream()) stream.Write(body, 0, body.Length);
        try
        {
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
                return reader.ReadToEnd();
        }
        catch (WebException e) when (e.Response != null)
        {
            using (var reader = new StreamReader(e.Response.GetResponseStream()))
                return (int)((HttpWebResponse)e.Response).StatusCode + "\n" + reader.ReadToEnd();
        }
    }

    internal static Dictionary<string, object> SignIn(string loginId, string password, CookieContainer cookies)
    {
        // Login and password are URL-encoded. The answer's Code is 0 on success and 1 on refusal.
        return Parse(Send("/Portal/Account", "LoginId=" + HttpUtility.UrlEncode(loginId) + "&Password=" + HttpUtility.UrlEncode(password), cookies));
    }

    /// <summary>A new portal customer of its own, signed in; the cookies carry the session.</summary>
    static CookieContainer Customer(out Customer customer)
    {
        customer = CustomerTests.NewCustomer(Unique("门户"), Unique("p"), "secret");
        var cookies = new CookieContainer();
        Assert.Equal(0, SignIn(customer.LoginId, "secret", cookies)["Code"]);
        return cookies;
    }

    [Fact]
    public void A_customer_signs_in_with_the_portal_password_and_out_again()
    {
        Customer customer;
        var cookies = Customer(out customer);
        // Site.Get answers start with the status code, and redirects also give the location, as
        // the 302 checks show.
        Assert.Contains(customer.CustomerFullName, Site.Get("/Portal/Account", cookies));
        Assert.StartsWith("200", Site.Get("/Portal/Index", cookies));

        Assert.StartsWith("302 /Portal/Account", Site.Get("/Portal/LogOut", cookies));
        // After logout the index sends the customer to sign in, with the return address attached.
        Assert.StartsWith("302 /Portal/Account?returnUrl=", Site.Get("/Portal/Index", cookies));
        Assert.Contains("name=\"Password\"", Site.Get("/Portal/Account", cookies));
    }

    [Fact]
    public void A_wrong_password_an_unknown_login_and_a_customer_without_portal_access_are_refused()
    {
        Customer customer;
        Customer(out customer);
        var cookies = new CookieContainer();
        Assert.Equal(1, SignIn(customer.LoginId, "wrong", cookies)["Code"]);
        Assert.Equal(1, SignIn(Unique("none"), "secret", cookies)["Code"]);
        using (var db = Db())
        {
            // Portal access is switched off in the database; the right password is then refused as
            // well.
            db.Customer.Find(customer.CustomerNo).CanLogin = false;
            db.SaveChanges();
        }
        Assert.Equal(1, SignIn(customer.LoginId, "secret", cookies)["Code"]);
        Assert.StartsWith("302 /Portal/Account?returnUrl=", Site.Get("/Portal/Index", cookies));
    }

    static string Order(string json) { return HttpUtility.UrlEncode(json); }

    /// <summary>A simple order as the new-order page sends it (the order template in effect, two lines).</summary>
    static string SimpleAdd(CookieContainer cookies, string memo)
    {
        // The template number is taken from the create page's "TemplateNo: n" text, and is empty
        // if the page has none.
        string template = System.Text.RegularExpressions.Regex.Match(Site.Get("/Portal/CreateOrder", cookies), "TemplateNo: (\\d+)").Groups[1].Value;
        // Two lines: a poster with detail text, category, count 2 and unit 3, and a business card
        // with only a name and count 100. Counts and units are sent as strings, as the page does.
        string answer = Send("/Portal/SimpleAdd", "BasicInfo=" + Order("{\"Contact\":\"张三\",\"DeliveryType\":\"客户自提\",\"DeliveryAddress\":\"上海\",\"IsInvoiced\":false,\"Memo\":\"" + memo + "\",\"TemplateNo\":" + template + ",\"WidthUnit\":\"米\"}")
            + "&orderDetails=" + Order("[{\"Id\":0,\"OrderName\":\"海报\",\"DetailText\":\"A3\",\"Category\":\"印刷\",\"Number\":\"2\",\"PriceUnitId\":\"3\",\"Memo\":\"m\"},{\"Id\":0,\"OrderName\":\"名片\",\"Number\":\"100\"}]"), cookies);
        Assert.Equal("{\"Code\":0}", answer);
        // The memo is unique, so Single finds exactly the order just made.
        using (var db = Db()) return db.Order.Single(m => m.Memo == memo).OrderNo;
    }

    [Fact]
    public void The_customer_sees_his_own_orders_and_their_detail_only()
    {
        Customer customer, other;
        var cookies = Customer(out customer);
        string memo = Unique("单"), first = SimpleAdd(cookies, memo + "a"), second = SimpleAdd(cookies, memo + "b");

        string page = Site.Get("/Portal/Index?sk=" + memo, cookies);
        Assert.Contains(first, page);
        Assert.Contains(second, page);

        var detail = D(Parse(Send("/Portal/GetDetail", "OrderNo=" + first, cookies))["Data"]);
        // The order name joins the line names with "-".
        Assert.Equal("海报-名片", detail["OrderName"]);
        var lines = ((object[])detail["OrderDetails"]).Cast<Dictionary<string, object>>();
        // Unit 3 is shown by its name. The second line has no detail text and no unit, which
        // leaves two spaces.
        Assert.Equal(new[] { "海报 A3 件", "名片  " }, lines.OrderBy(m => m["Id"]).Select(m => m["OrderName"] + " " + m["DetailText"] + " " + m["UnitName"]));
        Assert.Contains("\"Content\":\"海报-名片\"", Site.Get("/Portal/GetOrderDetail?OrderNo=" + first, cookies));

        var otherCookies = Customer(out other);
        Assert.DoesNotContain(first, Site.Get("/Portal/Index", otherCookies));
        Assert.Equal(1, Parse(Send("/Portal/GetDetail", "OrderNo=" + first, otherCookies))["Code"]);
        // Another customer gets Code 1 for the detail and is redirected away from the edit page.
        Assert.StartsWith("302 /Portal/Index", Site.Get("/Portal/SimpleEdit?OrderNo=" + first, otherCookies));
    }

    [Fact]
    public void The_customer_creates_and_edits_standard_and_simple_orders_with_price_units()
    {
        Customer customer;
        var cookies = Customer(out customer);
        string form = Site.Get("/Portal/CreateOrder", cookies);
        // Unit 3 is listed in the new-order form under its name.
        Assert.Contains("<option value=\"3\">件</option>", form);
        Assert.Contains("\"ItemText\":\"件\"", Site.Get("/Portal/GetJsonPriceUnit", cookies));

        string name = Unique("标准");
        Assert.Equal("{\"Code\":0}", Send("/Portal/CreateNewOrder", "BasicInfo=" + Order("{\"OrderName\":\"" + name + "\",\"Contact\":\"李四\",\"Memo\":\"m\"}"), cookies));
        string standard;
        using (var db = Db()) standard = db.Order.Single(m => m.OrderName == name && m.CustomerNo == customer.CustomerNo).OrderNo;
        Assert.Contains("value=\"" + name + "\"", Site.Get("/Portal/EditOrder?OrderNo=" + standard, cookies));
        Assert.Equal("{\"Code\":0}", Send("/Portal/UpdateOrder", "BasicInfo=" + Order("{\"OrderNo\":\"" + standard + "\",\"OrderName\":\"" + name + "2\",\"Memo\":\"m2\"}"), cookies));
        Assert.Contains("value=\"" + name + "2\"", Site.Get("/Portal/EditOrder?OrderNo=" + standard, cookies));

        string simple = SimpleAdd(cookies, Unique("简易"));
        // UpdateOrder refuses a simple order with Code 1.
        Assert.Equal(1, Parse(Send("/Portal/UpdateOrder", "BasicInfo=" + Order("{\"OrderNo\":\"" + simple + "\",\"OrderName\":\"x\"}"), cookies))["Code"]);
        Assert.Contains("\"OrderName\":\"名片\"", Site.Get("/Portal/SimpleEdit?OrderNo=" + simple, cookies));
        int poster;
        using (var db = Db()) poster = db.OrderDetail.Single(m => m.OrderNo == simple && m.OrderName == "海报").Id;
        // The poster keeps its Id and becomes 5 in unit 1; the sticker is new; the business card
        // is not sent and disappears. The order name becomes the remaining lines joined with "-".
        Assert.Equal("{\"Code\":0}", Send("/Portal/SimpleUpdate", "BasicInfo=" + Order("{\"OrderNo\":\"" + simple + "\",\"Memo\":\"m3\",\"DeliveryType\":\"送货上门\"}")
            + "&orderDetails=" + Order("[{\"Id\":" + poster + ",\"OrderName\":\"海报\",\"Number\":\"5\",\"PriceUnitId\":\"1\"},{\"Id\":0,\"OrderName\":\"贴纸\",\"Number\":\"9\"}]"), cookies));
        using (var db = Db())
        {
            var order = db.Order.Include("OrderDetail").Single(m => m.OrderNo == simple);
            Assert.Equal("海报-贴纸 送货上门", order.OrderName + " " + order.DeliveryType);
            // A line without a unit prints as an empty string after the count.
            Assert.Equal(new[] { "海报 5 1", "贴纸 9 " }, order.OrderDetail.OrderBy(m => m.Id).Select(m => m.OrderName + " " + (int)m.Number + " " + m.PriceUnitId));
        }
    }

    [Fact]
    public void An_order_in_a_work_flow_is_no_longer_changed()
    {
        Customer customer;
        var cookies = Customer(out customer);
        string simple = SimpleAdd(cookies, Unique("工单"));
        using (var db = Db())
        {
            // Putting the order into any work flow in the database is enough for the portal to
            // refuse edits.
            db.Order.Find(simple).WorkFlowNo = db.WorkFlow.First().WorkFlowNo;
            db.SaveChanges();
        }
        Assert.Equal("此單於工作流內不允許修改了", Parse(Send("/Portal/SimpleUpdate", "BasicInfo=" + Order("{\"OrderNo\":\"" + simple + "\"}") + "&orderDetails=[]", cookies))["Data"]);
    }

    static string Upload(string orderNo, string fileName, string content, CookieContainer cookies)
    {
        string boundary = Guid.NewGuid().ToString("N");
        // The multipart body is built by hand: an OrderNo field, then the file part, then the
        // closing boundary with its trailing "--".
        string body = "--" + boundary + "\r\nContent-Disposition: form-data; name=\"OrderNo\"\r\n\r\n" + orderNo + "\r\n--" + boundary
            + "\r\nContent-Disposition: form-data; name=\"fileToUpload\"; filename=\"" + fileName + "\"\r\nContent-Type: text/plain\r\n\r\n" + content + "\r\n--" + boundary + "--\r\n";
        return Send("/Portal/FileUpload", null, cookies, "multipart/form-data; boundary=" + boundary, Encoding.UTF8.GetBytes(body));
    }

    [Fact]
    public void Attachments_are_uploaded_listed_downloaded_and_deleted_on_an_unconfirmed_order()
    {
        Customer customer;
        var cookies = Customer(out customer);
        string name = Unique("附件");
        Send("/Portal/CreateNewOrder", "BasicInfo=" + Order("{\"OrderName\":\"" + name + "\"}"), cookies);
        string orderNo;
        using (var db = Db()) orderNo = db.Order.Single(m => m.OrderName == name).OrderNo;

        Assert.Contains("\"Data\":\"a.txt\"", Upload(orderNo, "a.txt", "first file", cookies));
        Assert.Contains("\"Data\":\"b.txt\"", Upload(orderNo, "b.txt", "second file", cookies));
        // An .exe file is refused with a message.
        Assert.Contains("此類型的檔案不允許上傳。", Upload(orderNo, "c.exe", "MZ", cookies));

        // The first line of the answer is the status; the JSON after the first newline lists the
        // files.
        var files = ((object[])Parse(Site.Get("/Portal/GetOrderAttachments?OrderNo=" + orderNo, cookies).Split(new[] { '\n' }, 2)[1])["Data"]).Cast<Dictionary<string, object>>().ToList();
        Assert.Equal(new[] { "a.txt", "b.txt" }, files.Select(m => (string)m["ItemText"]).OrderBy(m => m));
        string a = (string)files.Single(m => (string)m["ItemText"] == "a.txt")["ItemValue"];
        // The download answer ends with the file's text.
        Assert.EndsWith("\nfirst file", Site.Get("/Portal/DownLoadAttachment?FileNo=" + a, cookies));

        Assert.Equal(0, Parse(Send("/Portal/DeleteAttachment", "OrderNo=" + orderNo + "&FileNo=" + a, cookies))["Code"]);
        Assert.DoesNotContain("a.txt", Site.Get("/Portal/GetOrderAttachments?OrderNo=" + orderNo, cookies));
    }

    [Fact]
    public void The_customer_changes_his_portal_password_after_giving_the_current_one()
    {
        Customer customer;
        var cookies = Customer(out customer);
        Assert.Contains("name=\"newPassword1\"", Site.Get("/Portal/ChangePassword", cookies));
        Assert.Contains(customer.CustomerShortName, Site.Get("/Portal/Contact", cookies));
        // A wrong current password is refused with a message in Data.
        Assert.Equal("請確認目前的使用密碼是否正確.", Parse(Send("/Portal/UpdatePassword", "OldPassword=wrong&newPassword1=changed&newPassword2=changed", cookies))["Data"]);
        Assert.Equal(0, Parse(Send("/Portal/UpdatePassword", "OldPassword=secret&newPassword1=changed&newPassword2=changed", cookies))["Code"]);
        // After the change, the old password fails and the new one works, each tried with fresh
        // cookies.
        Assert.Equal(1, SignIn(customer.LoginId, "secret", new CookieContainer())["Code"]);
        Assert.Equal(0, SignIn(customer.LoginId, "changed", new CookieContainer())["Code"]);
    }
}
