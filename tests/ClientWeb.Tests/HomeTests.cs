/*
 * Requests go through the hosted site, and each test checks status lines and HTML fragments. The
 * tests cover the redirects to the workbench, the pages reachable from the menu, the three error
 * headings, and the password help page that opens without login.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The start page, the error page and the password help page.</summary>
public class HomeTests
{
    [Fact]
    public void The_start_page_is_the_workbench_and_asks_a_visitor_to_log_in()
    {
        // The asserted strings show that Get returns the status code followed by the redirect
        // target, so StartsWith checks both at once.
        Assert.StartsWith("302 /MySpace/Index", Site.Get("/"));
        // Without sign-in, the workbench sends the visitor to login with its own path url-encoded
        // as returnUrl, where %2f stands for each slash.
        Assert.StartsWith("302 /Account/Login?returnUrl=%2fMySpace%2fIndex", Site.Get("/MySpace/Index"));
        Assert.StartsWith("302 /Account/Login", Site.Get("/Customer/Index"));   // any page, for a visitor
        var start = Site.Page("/");
        Assert.Equal("/MySpace/Index", start.Location);
        // The address named by the root's redirect is requested next, so the workbench is checked
        // where the redirect actually points.
        string workbench = Site.Page(start.Location).Body;
        Assert.Contains("<h2>我的工作台</h2>", workbench);
        Assert.Contains("<th>待处理订单</th>", workbench);
    }

    [Fact]
    public void Every_finance_hr_and_chart_page_is_reached_by_clicking_from_the_menu()
    {
        string menu = Site.Page("/MySpace/Index").Body;
        // Only area pages whose exact anchor is on the workbench are followed. From each one, the
        // anchors with a path and no query are gathered, so a page counts as reachable only if a
        // linked area page links to it.
        var reached = new[] { "/Finance/InAndOut", "/HR/Employee", "/Chart/Order" }.Where(area => menu.Contains("<a href=\"" + area + "\">"))
            .SelectMany(area => Regex.Matches(TestKit.Page(area), "<a href=\"(/[^\"?]+)\">").Cast<Match>().Select(m => m.Groups[1].Value)).ToList();
        foreach (var page in "/Finance/AccountTitle /Finance/Report /Finance/Performance /HR/Department /HR/Payroll /HR/SalarySetting /Chart/Customer /Chart/Performance /Chart/CustomerPerformance /Chart/UserPerformance /Chart/UserDetailPerformance /Chart/UserOrderPerformance /Chart/ChartOrderCost /Chart/ChartOrderAging".Split(' '))
        {
            Assert.Contains(page, reached);
            // Appearing among the links is not enough; each listed page is also requested on its
            // own.
            TestKit.Page(page);
        }
    }

    [Fact]
    public void The_error_page_names_a_missing_permission_a_missing_page_or_any_other_fault()
    {
        Assert.Contains("<h2>您没有该操作权限，请联系管理员开通</h2>", Site.Page("/Home/Error/401").Body);
        Assert.Contains("<h2>您要找的页面走丢了</h2>", Site.Page("/Home/Error/404").Body);
        Assert.Contains("<h2>程序出错了</h2>", Site.Page("/Home/Error").Body);
    }

    [Fact]
    public void The_password_help_page_opens_without_login()
    {
        // Get is the visitor path (see the first test), so a 200 here shows the page needs no
        // login.
        string page = Site.Get("/Account/ForgotPassword");
        Assert.StartsWith("200", page);
        Assert.Contains("<input name=\"loginId\" />", page);
    }
}
