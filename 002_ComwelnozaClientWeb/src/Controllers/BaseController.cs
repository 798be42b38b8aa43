/*
 * Prepares per-user session state and shared settings for the web controllers. SetLoginSession
 * copies identity fields from a User, checks the license against three Configuration rows and
 * builds the permission list. It then hands off to UpdateLoginUserSetting, which copies company
 * settings onto the LoginUser and stores it in Session. The static fields must be assigned before
 * these run, because the session keys and file paths come from them. DeleteTemplateFiles
 * separately prunes old generated reports.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.IO;
using System.Linq;
using Com._welnoza.ClientWeb.Database;
using System.Configuration;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Utilities;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class BaseController : Controller
    {
        /// <summary>
        /// Static, so every controller instance and request shares one value; LOGIN_USER and
        /// PORTAL_LOGIN_USER serve as Session keys.
        /// </summary>
        public static string AUTO_NUMBER;
        public static string APPLICATION_VERSION;
        public static string LOGIN_USER;
        public static string PORTAL_LOGIN_USER;
        public static string TEMPLATE_PATH;
        public static string FILE_GENERATION_PATH;
        public static string LOGO_PATH;
        public static string HOST_URL;
        public static float ATTACHMENT_SIZE;
        public static string ATTACHMENT_ROOT;
        public static string ATTACHMENT_URL;
        public static string DATABASE_BACKUP_PATH;

        public static string MSG_NoEntityFound;
        public static string MSG_SystemReserved;
        public static string MSG_Order_Amount_Error;
        public static string MSG_Software_UnAuthorized;
        public static string CheckSnUrl;

        public Bll.BaseBll baseBll = new Bll.BaseBll();

        private db9pm2cEntities _context = null;

        private string _CompanyName = null;

        public void UpdateLoginUserSetting(LoginUser loginUser)
        {
            CompanySetting companySetting = GetCompanySettings();
            loginUser.EnableStandarOrder = companySetting.EnableStandarOrder;
            loginUser.EnableSimpleOrder = companySetting.EnableSimpleOrder;
            loginUser.EnableStandarFactoryOrder = companySetting.EnableStandarFactoryOrder;
            loginUser.EnableSimpleFactoryOrder = companySetting.EnableSimpleFactoryOrder;
            loginUser.PrintDeliveryMethod = companySetting.PrintDeliveryMethod;
            loginUser.PrintOrderMethod = companySetting.PrintOrderMethod;
            loginUser.PrintInstallMethod = companySetting.PrintInstallMethod;
            loginUser.WidthUnit = companySetting.WidthUnit;
            loginUser.ShowOrderTotalAmount = companySetting.ShowOrderTotalAmount;
            loginUser.CompanyName = companySetting.CompanyNameOnReport;
            loginUser.PageSize = companySetting.PageSize;

            // Clears any portal login entry so the session carries only the regular login user
            // stored next.
            Session[PORTAL_LOGIN_USER] = null;
            Session[LOGIN_USER] = loginUser;
        }

        protected void SetLoginSession(string Password, User user, bool mustChangePassword)
        {
            LoginUser loginUser = new LoginUser();

            loginUser.UserId = user.UserId;
            loginUser.UserName = user.Employee.EmployeeName;
            loginUser.Permissions = user.Permissions;
            loginUser.GUID = user.GUID;

            LicenseHelper licenseHelper = new LicenseHelper();

            // Each of the three setting rows must exist: FirstOrDefault returns null for a missing
            // name and reading SettingValue then throws.
            String licenseTimes = Context.Configuration.FirstOrDefault(e => e.SettingName == ConstHelper.ESetting.License_Times.ToString()).SettingValue;
            String machineCode = Context.Configuration.FirstOrDefault(e => e.SettingName == ConstHelper.ESetting.Machine_Code.ToString()).SettingValue;
            String licenseCode = Context.Configuration.FirstOrDefault(e => e.SettingName == ConstHelper.ESetting.License_Code.ToString()).SettingValue;

            loginUser.SoftwareIsAuthorized = licenseHelper.CheckLicense(machineCode, licenseCode, licenseTimes);

            if (!String.IsNullOrEmpty(user.Permissions))
            {
                // Splitting on commas keeps entries as written, so "A,B" yields A and B, and "A,
                // B" yields A and " B".
                loginUser.PermissionList = user.Permissions.Split(',').ToList();
            }
            // Home always goes to the front, so "A,B" becomes Home, A, B, and empty permissions
            // still give Home.
            loginUser.PermissionList.Insert(0, "Home");
            UpdateLoginUserSetting(loginUser);
        }

        public string GetCompanySetting(string settingName)
        {
            // First throws InvalidOperationException when no company setting has this name, rather
            // than returning null.
            return Context.CompanyConfiguration.First(e => e.SettingName == settingName).SettingValue;
        }

        public void DeleteTemplateFiles()
        {
            if (Directory.Exists(FILE_GENERATION_PATH))
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(FILE_GENERATION_PATH);
                try
                {
                    // The cutoff is two days before now. A file created three days ago is deleted,
                    // while one created yesterday is kept.
                    DateTime prev = DateTime.Now.AddDays(-2);
                    foreach (FileInfo fileInfo in directoryInfo.GetFiles())
                    {
                        // Lower-casing the extension lets .PDF and .Xls match too; other file
                        // types are never touched.
                        if (fileInfo.Extension.ToString().ToLower() == ".xls"
                            || fileInfo.Extension.ToString().ToLower() == ".pdf")
                        {
                            if (fileInfo.CreationTime < prev)
                            {
                                // Any exception ends the loop and is swallowed by the empty catch,
                                // so files after the failing one stay until the next call.
                                fileInfo.Delete();
                            }
                        }
                    }
                }
                catch
                {
                }
            }
        }
    }
}
