/*
 * Checks that the staff login page shows "SN Check Fail!" and that the signed-in user's session
 * carries Home as the first permission, P0101, no software authorization and a positive page size.
 */
using Com._welnoza.ClientWeb.Controllers;
using Com._welnoza.ClientWeb.Models;
using Xunit;

public class AccountTests
{
    [Fact]
    public void The_staff_login_stays_behind_the_view_file_check()
    {
        Assert.Contains("SN Check Fail!", Site.Get("/Account/Login"));
    }

    [Fact]
    public void Signing_in_puts_the_user_with_his_permissions_and_company_settings_in_the_session()
    {
        var user = TestKit.Controller<HomeController>().GetLoginUser();
        Assert.Equal("Home", user.PermissionList[0]);
        Assert.Contains("P0101", user.PermissionList);
        Assert.False(user.SoftwareIsAuthorized);
        Assert.True(user.PageSize > 0);
    }
}
