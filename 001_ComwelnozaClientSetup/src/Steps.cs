/*
 * Carries out installer steps on the local machine. Step1 creates an IIS website through the ADSI
 * metabase provider. Step2 to Step5 create and fill the database by running SQL script files
 * through osql.exe and calling a stored procedure. The upgrade methods copy new web files and
 * apply version scripts. Each step takes a BackgroundWorker and reports most outcomes as text
 * through ReportProgress rather than throwing. Step1 stores its worker in a field that
 * CreateNewWebSite and SetFileRole use, so it must run before them. VersionList, in ascending
 * order, decides which Version*.sql scripts run and in what sequence.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Xml;
using System.Data;
using System.Data.SqlClient;
using System.DirectoryServices;
using System.Web.Script.Serialization;
using System.Collections.Generic;
using System.Collections;

namespace Com._welnoza.ClientSetup
{
    public class Steps
    {
        public string iis = "localhost";
        /// <summary>
        /// Passed to NewWebSiteInfo and also used as the application's friendly name and as the
        /// application pool name.
        /// </summary>
        public string siteName = "welnoza";

        /// <summary>
        /// Set by Step1 and read by CreateNewWebSite and SetFileRole; it stays null until Step1
        /// runs.
        /// </summary>
        private BackgroundWorker bgWorker;

        /// <summary>
        /// 版本列表
        /// </summary>
        public List<string> VersionList = new List<string> { "4.9.0", "4.9.1", "4.9.2", "4.9.3", "4.9.4", "4.9.5", "4.9.6", "4.9.7", "4.9.8", "4.9.9", "5.0.0", "5.0.1", "5.0.2", "5.0.3", "5.0.4", "5.0.5", "5.0.6" };

        /// <summary>
        /// Builds the site description from the inputs plus siteName and hands it to
        /// CreateNewWebSite after storing the worker that method reports through.
        /// </summary>
        public void Step1(BackgroundWorker worker, string ip, string port, string targetDir, string hostHeader, string virtualFilePath)
        {
            this.bgWorker = worker;
            NewWebSiteInfo siteInfo = new NewWebSiteInfo(ip, port, hostHeader, siteName, targetDir);
            CreateNewWebSite(siteInfo, virtualFilePath);
        }
        /// <summary>
        /// Scans every child of the AppPools node and returns true if any has exactly this name,
        /// compared case-sensitively; the scan does not stop early after a match.
        /// </summary>
        private bool IsAppPoolName(string AppPoolName)
        {
            bool ret = false;
            DirectoryEntry appPoolPool = new
            System.DirectoryServices.DirectoryEntry(String.Format("IIS://{0}/W3SVC/AppPools", iis));
            foreach (DirectoryEntry item in appPoolPool.Children)
            {
                if (item.Name.Equals(AppPoolName))
                {
                    ret = true;
                }
            }
            return ret;
        }
        public DirectoryEntry GetDirectoryEntry(string entPath)
        {

            DirectoryEntry ret = new DirectoryEntry(entPath);
            return ret;
        }
        /// <summary>
        /// Picks the next site ID as one more than the largest numeric name among existing
        /// IIsWebServer entries, e.g. sites 1, 2 and 5 give "6"; with no numeric sites it returns
        /// "1".
        /// </summary>
        public string GetNewWebSiteID()
        {
            ArrayList reWebSiteNo = new ArrayList();
            string webSiteNo;
            string path = String.Format("IIS://{0}/w3svc", iis);
            DirectoryEntry obEntry = GetDirectoryEntry(path);
            foreach (DirectoryEntry d in obEntry.Children)
            {
                if (d.SchemaClassName == "IIsWebServer")
                {
                    webSiteNo = d.Name.ToString();
                    // Names that are not integers are skipped, so they never affect the chosen ID.
                    try
                    {
                        reWebSiteNo.Add(int.Parse(webSiteNo));
                    }
                    catch
                    {

                    }
                }
            }
            int newID;
            if (reWebSiteNo.Count > 0)
            {
                // The list holds only boxed ints, so Sort orders them numerically and the last
                // element is the maximum.
                reWebSiteNo.Sort();
                newID = Convert.ToInt32(reWebSiteNo[reWebSiteNo.Count - 1]) + 1;
            }
            else
            {
                newID = 1;
            }
            return newID.ToString();
        }
        /// <summary>
        /// Builds the site in a fixed order: folder permissions, duplicate-binding check, site
        /// node, root virtual directory, a writable "file" subdirectory, an app pool on IIS above
        /// 6, then aspnet_regiis. Any exception not caught by an inner block ends the method with
        /// one failure message.
        /// </summary>
        public void CreateNewWebSite(NewWebSiteInfo siteInfo, string fileVirtualPath)
        {
            try
            {
                string localhost = String.Format("IIS://{0}/W3SVC", iis);

                SetFileRole(siteInfo.WebPath);
                // Stops before creating anything if another site already has exactly the same
                // binding string.
                if (!EnsureNewSiteEnavaible(siteInfo.BindString, localhost))
                {
                    this.bgWorker.ReportProgress(1, "错误：网站已存在 " + siteInfo.BindString);
                    return;
                }
                DirectoryEntry tDir = new DirectoryEntry(localhost);
                string newSiteID = GetNewWebSiteID();
                DirectoryEntry newSite = tDir.Children.Add(newSiteID, "IIsWebServer");
                // A commit failure here is only reported; execution continues with the property
                // settings below.
                try
                {
                    newSite.CommitChanges();
                    this.bgWorker.ReportProgress(1, "创建站点成功");
                }
                catch (Exception err)
                {
                    this.bgWorker.ReportProgress(1, "错误：创建站点失败（" + err.Message + "）");
                }
                newSite.Properties["ServerBindings"].Value = siteInfo.BindString;
                newSite.Properties["ServerComment"].Value = siteInfo.CommentOfWebSite;
                newSite.Properties["ServerAutoStart"].Value = true;
                newSite.CommitChanges();

                // The "root" virtual directory is the site's home; it is committed before its Path
                // and access flags are set and committed again.
                DirectoryEntry homeRoot = newSite.Children.Add("root", "IIsWebVirtualDir");
                homeRoot.CommitChanges();

                string physicalPath = siteInfo.WebPath.Trim();
                homeRoot.Properties["Path"].Value = physicalPath;
                // Makes the root an IIS application before the application settings below, such as
                // AppFriendlyName and AppPoolId, are written.
                homeRoot.Invoke("AppCreate", new object[] { true });
                //读取权限
                homeRoot.Properties["AccessRead"][0] = true;
                //写入权限
                homeRoot.Properties["AccessWrite"][0] = false;
                //运行脚本权限
                homeRoot.Properties["AccessScript"][0] = true;
                //执行权限
                homeRoot.Properties["AccessExecute"][0] = false;
                //应用程序名称
                homeRoot.Properties["AppFriendlyName"][0] = siteName;
                //验证方式：匿名访问 =1
                homeRoot.Properties["AuthFlags"][0] = 1;
                homeRoot.CommitChanges();

                // A "file" virtual directory under the root maps to fileVirtualPath and, unlike
                // the root, allows writes but not scripts.
                DirectoryEntry fileRoot = homeRoot.Children.Add("file", "IIsWebVirtualDir");
                fileRoot.CommitChanges();
                fileRoot.Properties["Path"].Value = fileVirtualPath;
                //读取权限
                fileRoot.Properties["AccessRead"][0] = true;
                //写入权限
                fileRoot.Properties["AccessWrite"][0] = true;
                //运行脚本权限
                fileRoot.Properties["AccessScript"][0] = false;
                //执行权限
                fileRoot.Properties["AccessExecute"][0] = false;
                //验证方式：匿名访问 =1
                fileRoot.Properties["AuthFlags"][0] = 1;
                fileRoot.CommitChanges();

                // Only the report is inside this try, so failures while setting the permissions
                // above go to the outer catch instead.
                try
                {
                    this.bgWorker.ReportProgress(1, "设置网站权限成功");
                }
                catch (Exception err)
                {
                    this.bgWorker.ReportProgress(1, "错误：设置网站权限失败（" + err.Message + "）");
                }

                //IIS 6 以上的版本可以使用独立的应用程序池
                DirectoryEntry iisVersion = new DirectoryEntry("IIS://" + iis + "/W3SVC/INFO");
                // Reads the installed IIS major version; the app pool block runs only above 6,
                // e.g. IIS 7.5 reports 7.
                int iisMajorVersion = int.Parse(iisVersion.Properties["MajorIISVersionNumber"].Value.ToString());
                if (iisMajorVersion > 6)
                {
                    string appPoolName = siteName;
                    try
                    {
                        // The pool is created through ADSI only if absent, then configured through
                        // Microsoft.Web.Administration, which looks it up by the same name.
                        if (!IsAppPoolName(appPoolName))
                        {
                            DirectoryEntry appPool = new
                            DirectoryEntry("IIS://" + iis + "/W3SVC/AppPools");
                            DirectoryEntry appPoolNew = appPool.Children.Add(appPoolName, "IIsApplicationPool");
                            appPoolNew.CommitChanges();
                        }
                        //配置.NET Framework 版本的应用程序池
                        Microsoft.Web.Administration.ServerManager serverMag = new Microsoft.Web.Administration.ServerManager();
                        Microsoft.Web.Administration.ApplicationPool apppool = serverMag.ApplicationPools[appPoolName];
                        // Puts the pool on the .NET 4 runtime in Integrated pipeline mode, then
                        // assigns it to the root application.
                        apppool.ManagedRuntimeVersion = "v4.0";
                        apppool.ManagedPipelineMode = Microsoft.Web.Administration.ManagedPipelineMode.Integrated;
                        serverMag.CommitChanges();
                        homeRoot.Properties["AppPoolId"].Value = appPoolName;
                        homeRoot.CommitChanges();

                        this.bgWorker.ReportProgress(1, "创建应用程序池成功");
                    }
                    catch (Exception err)
                    {
                        this.bgWorker.ReportProgress(1, "错误：创建应用程序池失败（" + err.Message + "）");
                    }
                }

                //注册ASP.NET
                ProcessStartInfo startinfo = new
                System.Diagnostics.ProcessStartInfo(Environment.GetEnvironmentVariable("windir") +
                "\\Microsoft.NET\\Framework\\v4.0.30319\\aspnet_regiis.exe");
                string tmpId = homeRoot.Path.ToUpper();
                int aa = tmpId.IndexOf("W3SVC");
                tmpId.Remove(0, aa);
                // The -i switch runs aspnet_regiis from the Framework v4.0.30319 folder under the
                // windir environment variable.
                startinfo.Arguments = "-i";
                Process findprocess = new Process();
                findprocess.StartInfo = startinfo;
                try
                {
                    findprocess.Start();
                    // Success is reported once the process exits, whatever its exit code.
                    findprocess.WaitForExit();
                    this.bgWorker.ReportProgress(1, "注册ASP.NET成功");
                }
                catch (Exception err)
                {
                    this.bgWorker.ReportProgress(1, "错误：注册ASP.NET失败（" + err.Message + "）");
                }

            }
            catch (Exception err)
            {
                this.bgWorker.ReportProgress(1, "错误：创建站点失败（" + err.Message + "）");
            }
        }
        /// <summary>
        /// Returns false if any IIsWebServer child has a ServerBindings value whose string form
        /// equals bindStr exactly. Sites without bindings are ignored, and with no sites the result
        /// is true.
        /// </summary>
        public bool EnsureNewSiteEnavaible(string bindStr, string entPath)
        {
            DirectoryEntry tDir = new DirectoryEntry(entPath);
            foreach (DirectoryEntry d in tDir.Children)
            {
                if (d.SchemaClassName == "IIsWebServer")
                {
                    if (d.Properties["ServerBindings"].Value != null)
                    {
                        if (d.Properties["ServerBindings"].Value.ToString() == bindStr)
                            return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Grants the built-in Users group Modify rights, inherited by subfolders and files, on
        /// both the target folder and its parent.
        /// </summary>
        public void SetFileRole(string targeDir)
        {
            string strPath = targeDir;
            FileSystemAccessRule rule = new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null),
                FileSystemRights.Modify,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.None,
                AccessControlType.Allow);
            try
            {
                // The parent is the text before the last backslash, e.g. C:\www\site gives C:\www;
                // a path with no backslash makes Substring throw, which lands in the catch below.
                string parentPath = strPath.Substring(0, strPath.LastIndexOf('\\'));
                DirectorySecurity pSecurity = Directory.GetAccessControl(parentPath);
                pSecurity.AddAccessRule(rule);
                Directory.SetAccessControl(parentPath, pSecurity); //设置文件夹目录权限
                DirectorySecurity dSecurity = Directory.GetAccessControl(strPath);
                dSecurity.AddAccessRule(rule);
                Directory.SetAccessControl(strPath, dSecurity);//设置文件目录权限
                this.bgWorker.ReportProgress(1, "设置文件夹权限成功");
            }
            catch (Exception err)
            {
                this.bgWorker.ReportProgress(1, "错误：设置文件夹权限失败（" + err.Message + "）");
            }
        }

        /// <summary>
        /// Creates the database and then its tables by running two scripts through osql.exe, which
        /// is started by file name only.
        /// </summary>
        public void Step2(BackgroundWorker worker, string wwwDir, string dataDir, string dataSource, string dataAccount, string dataPassword, SqlConnectType connectType, string adminSqlAccount, string adminSqlPwd)
        {
            string batString = "";
            using (StreamReader sr = new StreamReader(Path.Combine(wwwDir, @"Database\SqlScripts\CreateDatabase.sql")))
            {
                batString = sr.ReadToEnd();
            }

            // Fills the {{SQL_PATH}} and {{SQL_PWD}} placeholders and writes the result to a
            // separate CreateDatabase_.sql, leaving the template file unchanged.
            batString = batString.Replace("{{SQL_PATH}}", dataDir);
            batString = batString.Replace("{{SQL_PWD}}", dataPassword);

            string batPath = Path.Combine(wwwDir, @"Database\SqlScripts\CreateDatabase_.sql");
            // With append set to false, an earlier generated copy is overwritten.
            StreamWriter sw = new StreamWriter(batPath, false);
            sw.Write(batString);
            sw.Close();

            Process p = new Process();
            p.StartInfo.FileName = "osql.exe";
            // Both forms connect to master; Windows mode uses -E, and SQL mode logs in with the
            // admin account rather than the data account.
            if (connectType == SqlConnectType.Windows)
                p.StartInfo.Arguments = string.Format("-E -d master -S {0} -i \"{1}\"", QuoteArgument(dataSource), batPath);
            else
                p.StartInfo.Arguments = string.Format("-U {0} -P {1} -d master -S {2} -i \"{3}\"", QuoteArgument(adminSqlAccount), QuoteArgument(adminSqlPwd), QuoteArgument(dataSource), batPath);
            p.StartInfo.UseShellExecute = false;
            p.Start();

            try
            {
                worker.ReportProgress(1, "开始创建数据库...");
                p.WaitForExit();
                // A non-zero osql exit code stops Step2 before the table script runs.
                if (p.ExitCode != 0)
                {
                    worker.ReportProgress(1, "错误：创建数据库失败（" + p.ExitCode + "）");
                    return;
                }
                worker.ReportProgress(1, "创建数据库成功");
            }
            catch (Exception err)
            {
                worker.ReportProgress(1, "错误：创建数据库失败（" + err.Message + "）");
            }

            // Reached after success or after an exception above. The same Process object is reused
            // for the second script, which connects to db9pm2c and, in SQL mode, logs in with the
            // data account.
            string batPath2 = Path.Combine(wwwDir, @"Database\SqlScripts\InitialStructure.sql");
            p.StartInfo.FileName = "osql.exe";
            if (connectType == SqlConnectType.Windows)
                p.StartInfo.Arguments = string.Format("-E -d db9pm2c -S {0} -i \"{1}\"", QuoteArgument(dataSource), batPath2);
            else
                p.StartInfo.Arguments = string.Format("-U {0} -P {1} -d db9pm2c -S {2} -i \"{3}\"", QuoteArgument(dataAccount), QuoteArgument(dataPassword), QuoteArgument(dataSource), batPath2);
            p.StartInfo.UseShellExecute = false;
            p.Start();

            try
            {
                worker.ReportProgress(1, "开始创建表结构...");
                p.WaitForExit();
                // Success is reported whenever osql exits, whatever its exit code.
                p.Close();
                worker.ReportProgress(1, "创建表结构成功");
            }
            catch (Exception err)
            {
                worker.ReportProgress(1, "错误：创建表结构失败（" + err.Message + "）");
            }
        }

        /// <summary>
        /// Runs InitialSettingData.sql against db9pm2c, always with SQL login and the data account,
        /// whatever mode Step2 used. Success is reported once osql exits.
        /// </summary>
        public void Step3(BackgroundWorker worker, string wwwDir, string dataSource, string dataAccount, string dataPassword)
        {
            string batPath = Path.Combine(wwwDir, @"Database\SqlScripts\InitialSettingData.sql");
            Process p = new Process();
            p.StartInfo.FileName = "osql.exe";
            p.StartInfo.Arguments = string.Format("-U {0} -P {1} -d db9pm2c -S {2} -i \"{3}\"", QuoteArgument(dataAccount), QuoteArgument(dataPassword), QuoteArgument(dataSource), batPath);
            p.StartInfo.UseShellExecute = false;
            p.Start();

            try
            {
                worker.ReportProgress(1, "开始初始化基础数据...");
                p.WaitForExit();
                worker.ReportProgress(1, "初始化基础数据成功");
            }
            catch (Exception err)
            {
                worker.ReportProgress(1, "错误：初始化基础失败（" + err.Message + "）");
            }
        }

        /// <summary>
        /// Calls the DataInitial stored procedure in db9pm2c with the company, user and mobile
        /// values, each sent as NVarChar(250).
        /// </summary>
        public void Step4(BackgroundWorker worker, string wwwDir, string dataSource, string loginId, string dataPassword, string companyName, string userName, string mobile)
        {
            using (SqlConnection con = new SqlConnection())
            {
                con.ConnectionString = string.Format("data source={0};initial catalog=db9pm2c;persist security info=True;user id={1};password={2};MultipleActiveResultSets=True;App=EntityFramework&quot;", dataSource, loginId, dataPassword);
                try
                {
                    worker.ReportProgress(1, "开始初始化客户数据");
                    con.Open();
                    // The collection initializer adds @CompanyName, and the other two parameters
                    // are added after it. CommandType StoredProcedure makes "DataInitial" run as a
                    // procedure name rather than as SQL text.
                    SqlCommand cmd = new SqlCommand("DataInitial", con) { Parameters = { { "@CompanyName", SqlDbType.NVarChar, 250 } } };
                    cmd.Parameters["@CompanyName"].Value = companyName;
                    cmd.Parameters.Add("@UserName", SqlDbType.NVarChar, 250);
                    cmd.Parameters["@UserName"].Value = userName;
                    cmd.Parameters.Add("@Mobile", SqlDbType.NVarChar, 250);
                    cmd.Parameters["@Mobile"].Value = mobile;
                    cmd.Connection = con;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.ExecuteNonQuery();
                    worker.ReportProgress(1, "初始化客户数据成功");
                }
                catch (Exception err)
                {
                    worker.ReportProgress(1, "错误：初始化客户数据失败（" + err.Message + "）");
                }
                finally
                {
                    // Close runs in finally and the using block disposes afterwards; closing an
                    // already closed connection does nothing.
                    con.Close();
                }
            }
        }

        /// <summary>
        /// Runs every Version*.sql script found under wwwDir in VersionList order, e.g.
        /// Version4.9.0.sql before Version5.0.6.sql; a version with no file is skipped without a
        /// message.
        /// </summary>
        public void Step5(BackgroundWorker worker, string wwwDir, string dataSource, string dataAccount, string dataPassword)
        {
            foreach (var item in VersionList)
            {
                string batPath = Path.Combine(wwwDir, @"Database\SqlScripts\Version" + item + ".sql");
                if (File.Exists(batPath))
                {
                    Process p = new Process();
                    p.StartInfo.FileName = "osql.exe";
                    p.StartInfo.Arguments = string.Format("-U {0} -P {1} -d db9pm2c -S {2} -i \"{3}\"", QuoteArgument(dataAccount), QuoteArgument(dataPassword), QuoteArgument(dataSource), batPath);
                    p.StartInfo.UseShellExecute = false;
                    p.Start();

                    try
                    {
                        worker.ReportProgress(1, string.Format("开始执行脚本文件[{0}]", item));
                        p.WaitForExit();
                        worker.ReportProgress(1, string.Format("执行脚本文件[{0}]成功", item));
                    }
                    catch (Exception)
                    {
                        worker.ReportProgress(1, string.Format("执行脚本文件[{0}]失败", item));
                    }
                }
            }
        }

        /// <summary>
        /// Checks that wwwDir holds Web.config and the package has a Views folder, then copies the
        /// package over the site and records latestWebVersion as ApplicationVersion in Web.config.
        /// </summary>
        public void StepUpgradeWeb(BackgroundWorker worker, string wwwDir, string upgradeWwwPackageDir, string latestWebVersion)
        {
            if (!File.Exists(Path.Combine(wwwDir, "Web.config")))
            {
                worker.ReportProgress(1, string.Format("错误：WWW目录不存在"));
                return;
            }
            if (!Directory.Exists(Path.Combine(upgradeWwwPackageDir, "Views")))
            {
                worker.ReportProgress(1, string.Format("错误：升级包目录不存在"));
                return;
            }
            try
            {
                CopyDirectInfo(worker, upgradeWwwPackageDir, wwwDir);
                SaveWebConfigItem(Path.Combine(wwwDir, "Web.config"),"ApplicationVersion", latestWebVersion);
            }
            catch (Exception err)
            {
                worker.ReportProgress(1, string.Format("执行www文件覆盖失败[{0}]", err.Message));
            }
        }

        /// <summary>
        /// Recursively copies files and subfolders, overwriting existing files. A file named
        /// web.config, in any letter case, is skipped at every level, so the installed
        /// configuration is kept.
        /// </summary>
        public static void CopyDirectInfo(BackgroundWorker worker, string sourceDir, string toDir)
        {
            if (!Directory.Exists(sourceDir))
                throw new ApplicationException("Source directory does not exist");
            if (!Directory.Exists(toDir))
                Directory.CreateDirectory(toDir);
            worker.ReportProgress(1, string.Format("复制目录：{0}", toDir));
            System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(sourceDir);
            foreach (FileInfo srcFile in dir.GetFiles())//复制文件
            {
                if (srcFile.Name.ToString().ToLower() != "web.config")
                {
                    string newFile = srcFile.Name;
                    // Paths are joined with a forward slash, which Windows file APIs accept
                    // alongside backslashes.
                    File.Copy(srcFile.FullName, toDir + "/" + newFile, true);
                }
            }
            foreach (DirectoryInfo subDir in dir.GetDirectories())//递归复制文件夹
            {
                string newDir = toDir + "/" + subDir.Name;
                CopyDirectInfo(worker, subDir.FullName, newDir);
            }
        }

        /// <summary>
        /// Applies only the scripts for versions listed after currentDbVersion, e.g. 5.0.3 runs
        /// 5.0.4, 5.0.5 and 5.0.6 if their files exist; if currentDbVersion is not in VersionList,
        /// nothing runs.
        /// </summary>
        public void StepUpgradeDatabase(BackgroundWorker worker, string scriptDir, string dataSource, string dataAccount, string dataPassword, string currentDbVersion)
        {
            bool isOk = false;
            foreach (var item in VersionList)
            {
                if(isOk || item == currentDbVersion)
                {
                    // The matching entry only sets the flag and is skipped, so the current
                    // version's own script is not run again.
                    if (currentDbVersion == item)
                    {
                        isOk = true;
                        continue;
                    }
                    string batPath = Path.Combine(scriptDir, @"Database\SqlScripts\Version" + item + ".sql");
                    if (File.Exists(batPath))
                    {
                        Process p = new Process();
                        p.StartInfo.FileName = "osql.exe";
                        p.StartInfo.Arguments = string.Format("-U {0} -P {1} -d db9pm2c -S {2} -i \"{3}\"", QuoteArgument(dataAccount), QuoteArgument(dataPassword), QuoteArgument(dataSource), batPath);
                        p.StartInfo.UseShellExecute = false;
                        p.Start();

                        try
                        {
                            worker.ReportProgress(1, string.Format("开始执行脚本文件[{0}]", item));
                            p.WaitForExit();
                            worker.ReportProgress(1, string.Format("执行脚本文件[{0}]成功", item));
                        }
                        catch (Exception)
                        {
                            worker.ReportProgress(1, string.Format("执行脚本文件[{0}]失败", item));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 为命令行参数加引号并转义
        /// </summary>
        private static string QuoteArgument(string value)
        {
            // null becomes an empty quoted argument.
            if (value == null)
                return "\"\"";
            // Quotes the value under the Windows command-line rule, where backslashes are held
            // back and doubled only before a quote, e.g. ab"c becomes "ab\"c" and C:\dir\ becomes
            // "C:\dir\\".
            StringBuilder sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char ch in value)
            {
                if (ch == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (ch == '"')
                {
                    // Before a quote, each pending backslash is doubled and one more backslash
                    // escapes the quote itself.
                    sb.Append('\\', backslashes * 2 + 1);
                    sb.Append('"');
                }
                else
                {
                    // Before any other character, pending backslashes are literal and are emitted
                    // unchanged.
                    sb.Append('\\', backslashes);
                    sb.Append(ch);
                }
                backslashes = 0;
            }
            // Trailing backslashes are doubled so they do not escape the closing quote.
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }

        /// <summary>
        /// In each top-level appSettings element, sets the value attribute of the first entry whose
        /// key equals itemName and saves the file straight away; if no key matches, the file is
        /// left untouched.
        /// </summary>
        private static void SaveWebConfigItem(string filename, string itemName, string itemValue)
        {
            XmlDocument xDoc = new XmlDocument();
            xDoc.Load(filename);

            XmlNodeList childNode = xDoc.DocumentElement.ChildNodes;
            for (int i = 0; i < childNode.Count; i++)
            {
                if (!(childNode[i] is XmlElement))
                    continue;
                XmlElement currentElement = childNode[i] as XmlElement;
                // The element name is matched case-insensitively, and only direct children of the
                // root element are searched.
                if (currentElement.Name.ToLower() == "appsettings")
                {
                    XmlNodeList appChildNode = currentElement.ChildNodes;
                    if (appChildNode.Count > 0)
                    {
                        foreach (XmlNode node in appChildNode)
                        {
                            XmlElement e = node as XmlElement;
                            if (e == null)
                                continue;
                            if (e.Attributes["key"].Value == itemName)
                            {
                                e.Attributes["value"].Value = itemValue;
                                xDoc.Save(filename);
                                break;
                            }
                        }
                    }
                }
            }
        }
    }
}
