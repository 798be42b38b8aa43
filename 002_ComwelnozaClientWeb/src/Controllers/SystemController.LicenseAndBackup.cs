/*
 * Serves system-settings actions: a price-unit lookup, font dropdown data, software-license
 * display and registration, and database backup management. The license actions share three
 * Configuration rows (the stored machine code, the license key and the decryption key), reading
 * them through Context and writing back with SaveChanges. License fills in the machine code when
 * it is empty, SetLicense stores a key that passes validation, and UpdateMachineSn replaces the
 * machine code with the current hardware code. The backup actions work inside
 * DATABASE_BACKUP_PATH: BackupDatabase runs a SQL Server backup through DbBackupDatabase, BackupDB
 * lists the .bak files there, and DeleteBackupFile removes one only after IsInBackupFolder accepts
 * its resolved path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Database;
using System.Data.Common;
using System.Data.SqlClient;
using Com._welnoza.ClientWeb.Utilities;
using Com._welnoza.ClientWeb.Model;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class SystemController : BaseController
    {
        #region 取得單位對象
        /// <summary>
        /// 取得單位對象
        /// </summary>
        /// <param name="Id">單位Id</param>
        /// <returns>Json.Data:{State, Message/ObjRow}</returns>
        [Permission(PermissionNo = "P0708", IsJson = true)]
        public JsonResult GetPriceUnit(int Id)
        {
            var result = new JsonResult();
            // AllowGet lets this JSON action answer GET requests, which MVC otherwise refuses for
            // JsonResult.
            result.JsonRequestBehavior = JsonRequestBehavior.AllowGet;

            var pu = Context.PriceUnit.FirstOrDefault(r => r.Id == Id);
            if (pu == null)
            {
                result.Data = new { State = (int)Enumer.ServiceStatusFlag.Error, Message = MSG_NoEntityFound };
            }
            else
            {
                // Only Id, Name and PriceType are sent, so the client never receives the full
                // entity.
                result.Data = new { State = (int)Enumer.ServiceStatusFlag.Success, ObjRow = new { pu.Id, pu.Name, pu.PriceType } };
            }

            return result;
        }
        #endregion

        #region 取得文字字體大小下拉國清單
        /// <summary>
        /// 取得文字字體大小下拉國清單
        /// </summary>
        /// <returns>文字字體大小下拉國清單</returns>
        public List<Common.SimpleItemList> GetFontSizeDdl()
        {
            List<SimpleItemList> list = new List<SimpleItemList>();
            // Display text and submitted value are the same string, so the selected size is stored
            // exactly as shown.
            list.Add(new SimpleItemList() { ItemText = "6", ItemValue = "6" });
            list.Add(new SimpleItemList() { ItemText = "8", ItemValue = "8" });
            list.Add(new SimpleItemList() { ItemText = "9", ItemValue = "9" });
            list.Add(new SimpleItemList() { ItemText = "10", ItemValue = "10" });
            list.Add(new SimpleItemList() { ItemText = "11", ItemValue = "11" });
            list.Add(new SimpleItemList() { ItemText = "12", ItemValue = "12" });
            list.Add(new SimpleItemList() { ItemText = "14", ItemValue = "14" });

            return list;
        }
        #endregion

        #region 取得文字字型下拉國清單
        /// <summary>
        /// 取得文字字型下拉國清單
        /// </summary>
        /// <returns>文字字型下拉國清單</returns>
        public List<Common.SimpleItemList> GetFontNameDdl()
        {
            List<SimpleItemList> list = new List<SimpleItemList>();
            // As with the font sizes, the font name doubles as its value.
            list.Add(new SimpleItemList() { ItemText = "標楷體", ItemValue = "標楷體" });
            list.Add(new SimpleItemList() { ItemText = "Arial", ItemValue = "Arial" });
            list.Add(new SimpleItemList() { ItemText = "新細明體", ItemValue = "新細明體" });
            list.Add(new SimpleItemList() { ItemText = "Times New Roman", ItemValue = "Times New Roman" });
            return list;
        }
        #endregion

        #region 軟體授權

        /// <summary>
        /// 軟體授權
        /// </summary>
        /// <returns></returns>
        [Permission(PermissionNo = "P0703")]
        public ActionResult License()
        {
            SoftwareLicenseModel model = new SoftwareLicenseModel();
            model.ApplicationVersion = APPLICATION_VERSION;//應用程式版本

            model.DatabaseVersion = Context.Configuration.FirstOrDefault(r => r.SettingName == "DatabaseVersion").SettingValue;//數據庫版本

            // The entity itself is kept, not just its value, so the empty-value branch below can
            // update the same row and save it.
            Configuration machineSNConfiguration = Context.Configuration.FirstOrDefault(r => r.SettingName == "Machine_SN");//本機已授權的機器碼
            model.MachineSn = machineSNConfiguration.SettingValue;

            model.LicenseSn = Context.Configuration.FirstOrDefault(r => r.SettingName == "License_SN").SettingValue;//授權碼
            string decryptKey = Context.Configuration.FirstOrDefault(r => r.SettingName == "License_Decryption_Key").SettingValue;//授權碼解密金鑰

            LicenseHelper licenseHelper = new LicenseHelper();
            model.HarewareMachineSn = licenseHelper.getMNum();//本機硬體機器碼

            // On the first visit with an empty stored machine code, the current hardware code is
            // saved and used from then on.
            if (string.IsNullOrEmpty(model.MachineSn) == true)// 數據庫機器碼為空時,則插入當前硬件機器碼
            {
                machineSNConfiguration.SettingValue = model.HarewareMachineSn;
                Context.SaveChanges();
                model.MachineSn = model.HarewareMachineSn;
            }
            else if (model.MachineSn != model.HarewareMachineSn) //數據庫機器碼為與當前硬件機器碼不一致時
            {
                model.HardwareChanged = true;
            }

            // With no stored key, CheckLicense is skipped and IsAuthorized keeps its default of
            // false.
            if (string.IsNullOrEmpty(model.LicenseSn) == false)
            {
                // The key is checked against the stored machine code, not the hardware code, so a
                // hardware change does not affect this result until the stored code is replaced.
                model.IsAuthorized = licenseHelper.CheckLicense(model.MachineSn, model.LicenseSn, decryptKey);
            }

            if (model.IsAuthorized) // 正式授權時,則清空授權碼
            {
                // Once the license checks out, the key is blanked in the model so the view does
                // not show it.
                model.LicenseSn = string.Empty;
            }

            return View(model);
        }

        /// <summary>
        /// 設定授權碼
        /// </summary>
        /// <returns></returns>
        [Permission(PermissionNo = "P0703", IsJson = true)]
        public JsonResult SetLicense(string machineSn, string licenseKey)
        {
            JsonResult jsonResult = new JsonResult();
            LicenseHelper licenseHelper = new LicenseHelper();
            // 數據庫機器碼是否已授權
            string decryptKey = Context.Configuration.FirstOrDefault(r => r.SettingName == "License_Decryption_Key").SettingValue;
            string isAuthMachineSn = Context.Configuration.FirstOrDefault(r => r.SettingName == "Machine_SN").SettingValue;
            string isAuthLicenseSn = Context.Configuration.FirstOrDefault(r => r.SettingName == "License_SN").SettingValue;
            // If the stored machine code and key already pass the check, the call stops here and a
            // new key is never written over a working license.
            if (string.IsNullOrEmpty(isAuthMachineSn) == false && string.IsNullOrEmpty(isAuthLicenseSn) == false && licenseHelper.CheckLicense(isAuthMachineSn, isAuthLicenseSn, decryptKey))
            {
                jsonResult.Data = new { State = (int)Enumer.ServiceStatusFlag.Error, Message = "本機已授權！" };
                return jsonResult;
            }

            // Both inputs are trimmed for the check. A key that only matches after trimming
            // therefore passes.
            if (licenseHelper.CheckLicense(machineSn.Trim(), licenseKey.Trim(), decryptKey) == false) //授權碼校驗是否正確
            {
                jsonResult.Data = new { State = (int)Enumer.ServiceStatusFlag.Error, Message = "授權碼配對失敗！" };
                return jsonResult;
            }

            Configuration licenseSNConfiguration = Context.Configuration.FirstOrDefault(r => r.SettingName == "License_SN");//授權碼
            // Only License_SN is saved here, as received and without trimming. The machineSn
            // argument is not stored, so License later checks this key against whatever Machine_SN
            // already holds.
            licenseSNConfiguration.SettingValue = licenseKey;//授權碼
            Context.SaveChanges();

            jsonResult.Data = new { State = (int)Enumer.ServiceStatusFlag.Success };
            return jsonResult;
        }

        /// <summary>
        /// 更新硬體ID
        /// </summary>
        /// <returns></returns>
        [Permission(PermissionNo = "P0703", IsJson = true)]
        public JsonResult UpdateMachineSn()
        {
            JsonResult jsonResult = new JsonResult();
            LicenseHelper licenseHelper = new LicenseHelper();
            Configuration machineSNConfiguration = Context.Configuration.FirstOrDefault(r => r.SettingName == "Machine_SN");//本機已授權的機器碼
            // Overwrites the stored machine code with the current hardware code without any check.
            // License then validates the stored key against this new value.
            machineSNConfiguration.SettingValue = licenseHelper.getMNum();
            Context.SaveChanges();

            // The new code is returned so the page can show it without reloading.
            jsonResult.Data = new { State = (int)Enumer.ServiceStatusFlag.Success, MachineSn = machineSNConfiguration.SettingValue };
            return jsonResult;
        }

        #endregion

        #region 災難回復
        /// <summary>
        /// 資料庫備份
        /// </summary>
        /// <returns></returns>
        [Permission(PermissionNo = "P0709", IsJson = true)]
        public JsonResult BackupDatabase()
        {
            var result = new JsonResult();
            bool backupResult = DbBackupDatabase();
            // The boolean from DbBackupDatabase maps to Success or Error. No error text reaches
            // the client.
            result.Data = new { State = backupResult ? (int)Enumer.ServiceStatusFlag.Success : (int)Enumer.ServiceStatusFlag.Error };
            return result;
        }

        /// <summary>
        /// 刪除備份檔案
        /// </summary>
        /// <returns></returns>
        [Permission(PermissionNo = "P0709", IsJson = true)]
        public JsonResult DeleteBackupFile(string fileName)
        {
            var result = new JsonResult();
            bool deleteResult = false;
            // Path.Combine returns fileName unchanged when it is rooted, and it keeps segments
            // such as "..". The containment check that follows is therefore what keeps deletion
            // inside the backup folder.
            fileName = Path.Combine(DATABASE_BACKUP_PATH, fileName);
            if (IsInBackupFolder(DATABASE_BACKUP_PATH, fileName) && System.IO.File.Exists(fileName))
            {
                try
                {
                    var fi = new System.IO.FileInfo(fileName);
                    fi.Delete();
                    deleteResult = true;
                }
                catch { }
            }

            result.Data = new { State = deleteResult ? (int)Enumer.ServiceStatusFlag.Success : (int)Enumer.ServiceStatusFlag.Error };
            return result;
        }

        /// <summary>
        /// Both paths are resolved with GetFullPath, which collapses ".." segments, before the
        /// prefix comparison. An empty basePath stands for the current directory. Any exception
        /// while resolving a path yields false.
        /// </summary>
        private static bool IsInBackupFolder(string basePath, string path)
        {
            try
            {
                // A trailing separator is added to the root so that a sibling folder sharing its
                // prefix does not match. For example, with root "D:\Backups\", the path
                // "D:\Backups2\a.bak" fails and "D:\Backups\a.bak" passes.
                string root = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath)
                    .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                // The comparison ignores case, matching Windows file-system behaviour.
                return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 災難回復
        /// </summary>
        /// <returns></returns>
        [Permission(PermissionNo = "P0709", IsJson = true)]
        public ActionResult BackupDB(string message)
        {
            var model = new DatabaseBackupModel();
            model.BackupPath = DATABASE_BACKUP_PATH;
            model.Message = message;

            #region 備份檔列表
            if (Directory.Exists(DATABASE_BACKUP_PATH))
            {
                var dir = new System.IO.DirectoryInfo(DATABASE_BACKUP_PATH);
                foreach (var file in dir.GetFiles())
                {
                    // The extension is lowercased, so ".BAK" files are listed too. Every other
                    // file in the folder is ignored.
                    if (file.Extension.ToString().ToLower() == ".bak")
                    {
                        model.Files.Add(new DatabaseBackupFile
                        {
                            FileName = file.Name,
                            CreateTime = file.CreationTime.ToString("yyyy-MM-dd HH:mm:ss"),
                            FileSize = Math.Round((file.Length / 1024.000 / 1024.000), 2) + " M",
                        });
                    }
                }
                if (model.Files.Count > 0)
                {
                    // CreateTime is a "yyyy-MM-dd HH:mm:ss" string, so sorting the text in
                    // descending order also puts the newest backup first.
                    model.Files = model.Files.OrderByDescending(r => r.CreateTime).ToList();
                }
            }
            #endregion

            #region 數據庫檔案大小
            string sql = "exec sys_helpfile;";
            // Each row of the procedure's result is mapped onto DatabaseFile. No parameters are
            // passed.
            var files = Context.Database.SqlQuery<DatabaseFile>(sql, new DbParameter[] { }).ToList();
            foreach (var file in files)
            {
                // Size is rounded to two decimals and shown with an "MB" suffix.
                file.SizeWithUnit = string.Format("{0}MB", Math.Round(file.Size, 2));
                // Only files ending in .mdf count as data files. Every other file returned, such
                // as .ldf, is listed under LogSize.
                if (file.FileName.ToLower().EndsWith(".mdf"))
                {
                    model.DataSize.Add(string.Format("{0}（{1}）", file.Name.ToUpper(), file.SizeWithUnit));
                }
                else
                {
                    model.LogSize.Add(string.Format("{0}（{1}）", file.Name.ToUpper(), file.SizeWithUnit));
                }
            }
            #endregion

            return View(model);
        }

        /// <summary>
        /// 資料庫備份
        /// </summary>
        /// <returns></returns>
        public bool DbBackupDatabase()
        {
            // The name carries a timestamp to the second, so backups made in different seconds get
            // distinct files in the folder.
            string fileName = "backup_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + ".bak";

            // The statement switches to master before backing up the named database. The target
            // path goes in as a parameter, not spliced into the SQL. WITH INIT overwrites any
            // backup sets already in a file of the same name instead of appending to it.
            string sqlStr = "USE [master]; BACKUP DATABASE [db9pm2c] TO DISK=@backupPath WITH INIT;";
            try
            {
                ((System.Data.Entity.DbContext)Context).Configuration.EnsureTransactionsForFunctionsAndCommands = false;
                // The full path is DATABASE_BACKUP_PATH followed directly by the file name, with
                // no separator added between them.
                Context.Database.ExecuteSqlCommand(sqlStr, new SqlParameter("@backupPath", DATABASE_BACKUP_PATH + fileName));

                return true;
            }
            catch (Exception)
            {
                // Any failure, whether from SQL Server or the connection, is reported only as
                // false.
                return false;
            }
            finally
            {
                ((System.Data.Entity.DbContext)Context).Configuration.EnsureTransactionsForFunctionsAndCommands = true;
            }
        }
        #endregion
    }
}
