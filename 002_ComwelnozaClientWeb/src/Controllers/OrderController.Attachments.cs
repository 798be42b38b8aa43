/*
 * Keeps the people and files attached to orders. AddOrderCooperator marks users as cooperators on
 * one workflow step for each order in a comma-separated list, then saves once. The attachment
 * actions do four jobs. Upload saves a file under a folder per order with a GUID name and records
 * it. Listing returns the records not flagged as deleted. Deletion removes a record and logs it
 * before removing the file. Download streams a file back by its number. The JSON actions report
 * their outcome in a Flag field, 0 on success and 1 on failure, while the download throws when the
 * record is missing.
 */
using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class OrderController : BaseController
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AddOrderCooperator(string orderNo, int? workFlowStepNo, List<SimpleItemList> cooperators, bool ctInvolved)
        {
            // Nothing is done, not even a save, when there are no cooperators or no step number.
            if (cooperators == null || cooperators.Count == 0 || workFlowStepNo.HasValue == false)
                return;
            // orderNo may hold several order numbers joined by commas. Empty pieces, such as those
            // left by a trailing comma, are skipped below.
            var orderList = orderNo.Split(',').ToList();
            foreach (var o in orderList)
            {
                if (!string.IsNullOrEmpty(o))
                {
                    // The existing user rows for this order and step are loaded once, so each
                    // cooperator is matched in memory rather than by a query per user.
                    var orderUser = Context.OrderUser
                        .Where(ou => ou.OrderNo == o && ou.WorkFlowStepNo == workFlowStepNo.Value)
                        .ToList();

                    OrderUser tmp = null;
                    foreach (var user in cooperators)
                    {
                        // ItemValue must parse as an int user id. Otherwise int.Parse throws, and
                        // since the save comes last, nothing from this call is stored.
                        tmp = orderUser.FirstOrDefault(ou => ou.UserId == int.Parse(user.ItemValue));
                        // A user not yet on the step is added as a non-main cooperator. A user
                        // already present keeps its row and only gains the cooperator flag.
                        if (tmp == null)
                        {
                            Context.OrderUser.Add(new OrderUser
                            {
                                OrderNo = o,
                                WorkFlowStepNo = workFlowStepNo.Value,
                                UserId = int.Parse(user.ItemValue),
                                IsMain = false,
                                IsCooperator = true,
                                CtInvolved = ctInvolved,
                                UserName = user.ItemText
                            });
                        }
                        else
                        {
                            tmp.IsCooperator = true;
                        }
                    }
                }
            }
            // One save commits every addition and flag change across all orders in the list.
            Context.SaveChanges();
        }

        #region attachment
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [Permission(PermissionNo = "P0111")]
        public JsonResult FileUpload(HttpPostedFileBase fileToUpload, string OrderNo)
        {
            var result = new JsonResult();

            var attachmentConfig = this.AttachmentConfigurate;

            var fileName = string.Empty;

            // The extension is taken without its dot and in lower case, so "Photo.JPG" gives
            // "jpg". It is checked against the blocked list and used to pick the type icon.
            var fileExtenstion = fileToUpload == null ? string.Empty : Path.GetExtension(fileToUpload.FileName).Replace(".", "").ToLower();

            if (fileToUpload == null)
            {
                result.Data = new { Flag = 1, ErrorInfo = "无效的文件" };
            }
            else if (!Context.Order.Any(o => o.OrderNo == OrderNo))
            {
                result.Data = new { Flag = 1, ErrorInfo = MSG_NoEntityFound };
            }
            else
            {
                var newGuid = Guid.NewGuid().ToString();

                // Files go into one folder per order under RootPath. The stored name is a new GUID
                // plus the original extension, so two uploads with the same name do not collide on
                // disk.
                var serverFilePath = string.Format(@"{0}\{1}", attachmentConfig.RootPath, OrderNo);
                var serverSaveFilePath = string.Format(@"{0}\{1}\{2}{3}", attachmentConfig.RootPath, OrderNo, newGuid, Path.GetExtension(fileToUpload.FileName));
                var webFilePath = string.Format(@"{0}/{1}/{2}{3}", attachmentConfig.RootUrl, OrderNo, newGuid, Path.GetExtension(fileToUpload.FileName));

                // The thumbnail path is the GUID with "-small" and ".jpg". It is recorded only
                // when CreateThumbnail returns true.
                var thumbnailServerPath = string.Format(@"{0}\{1}\{2}-small{3}", attachmentConfig.RootPath, OrderNo, newGuid, ".jpg");
                var thumbnailWebPath = string.Format(@"{0}/{1}/{2}-small{3}", attachmentConfig.RootUrl, OrderNo, newGuid, ".jpg");

                //the folder is not exists
                if (!System.IO.Directory.Exists(serverFilePath))
                {
                    // A failure here sets Flag 1, but the checks below still run and each of them
                    // sets result.Data again.
                    try
                    {
                        System.IO.Directory.CreateDirectory(serverFilePath);
                    }
                    catch
                    {
                        result.Data = new { Flag = 1 };
                    }
                }
                fileName = Path.GetFileName(fileToUpload.FileName);


                //文件大小检查
                if (fileToUpload.ContentLength > (1024 * 1024) * attachmentConfig.SizeLimitation)
                {
                    result.Data = new { Flag = 1, ErrorInfo = "文件超过大小限制" };
                }
                else if (new[] { "php", "aspx", "shtml", "asp", "asa", "cer", "ashx", "asmx", "ascx", "axd", "svc", "rem", "soap", "cshtml", "vbhtml", "config", "shtm", "stm", "jsp", "cgi", "pl", "py", "exe", "dll", "bat", "cmd", "htaccess" }.Contains(fileExtenstion))
                {
                    // Extensions on the list above are refused. Any other extension, or none at
                    // all, passes.
                    result.Data = new { Flag = 1, ErrorInfo = "文件类型不支持上传" };
                }
                else
                {
                    try
                    {
                        // The file is written to disk before the record is built. The record keeps
                        // the disk path, which deletion and download use, and the web URL.
                        fileToUpload.SaveAs(serverSaveFilePath);
                        var attch = new OrderAttachment();
                        attch.OrderNo = OrderNo;
                        attch.FileName = fileName;
                        attch.FilePath = serverSaveFilePath;
                        attch.FileUrl = webFilePath;
                        attch.Createtime = DateTime.Now;
                        attch.Creator = GetLoginUser().UserName;
                        attch.UploadByCustomer = false;
                        // Size is stored in megabytes rounded to two places. For example, 1572864
                        // bytes gives 1.5.
                        attch.FileSize = (decimal)Math.Round(fileToUpload.ContentLength / 1024d / 1024d, 2);

                        // Only images get a 200 by 200 thumbnail. If that step returns false, the
                        // attachment is still saved without thumbnail fields.
                        if (ImageHelper.IsImage(serverSaveFilePath))
                        {
                            //uploaded file is image 
                            //make small graph
                            var size = 200;

                            if (ImageHelper.CreateThumbnail(serverSaveFilePath, size, size))
                            {
                                attch.ThumbnailPath = thumbnailServerPath;
                                attch.ThumbnailUrl = thumbnailWebPath;
                            }
                        }

                        // The icon is "attachment", then the extension, then ".png", when such a
                        // file exists under Content/images/attachments. For example, "pdf" looks
                        // for attachmentpdf.png, and other types fall back to attachmentoth.png.
                        if (System.IO.File.Exists(Path.Combine(Server.MapPath("~/Content/images/attachments/"), "attachment" + fileExtenstion + ".png")))
                        {
                            attch.FileTypeImage = "attachment" + fileExtenstion + ".png";
                        }
                        else
                        {
                            attch.FileTypeImage = "attachmentoth.png";
                        }
                        Context.OrderAttachment.Add(attch);
                        Context.SaveChanges();

                        // The record number goes back to the client only after the save has
                        // succeeded.
                        result.Data = new { Flag = 0, FileName = fileName, FileNo = attch.AttachmentNo };
                    }
                    catch (Exception error)
                    {
                        throw error;
                    }
                }
            }
            return Json(result, "text/html");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [Permission(PermissionNo = "P0000")]
        public JsonResult GetOrderAttachments(string OrderNo)
        {
            var result = new JsonResult();
            // GET is allowed so the list can be fetched with a plain request.
            result.JsonRequestBehavior = JsonRequestBehavior.AllowGet;

            var order = Context.Order.FirstOrDefault(o => o.OrderNo == OrderNo);
            if (order == null)
            {
                result.Data = new { Flag = 1 };
            }
            else
            {
                // Rows flagged IsDeleted are left out. Each remaining row carries its name, its
                // number as text, the icon, the creator, and the size to two places, or an empty
                // string when no size was stored.
                var attachments = Context.OrderAttachment.Where(f => f.OrderNo == OrderNo && f.IsDeleted == false).Select(f => new SimpleItemList
                {
                    ItemText = f.FileName,
                    ItemValue = f.AttachmentNo.ToString(),
                    Addition1 = f.FileTypeImage,
                    Addition2 = f.Creator,
                    Addition3 = (f.FileSize.HasValue == true ? Math.Round(f.FileSize.Value, 2).ToString() : "")
                }).ToList();

                result.Data = new { Flag = 0, Attachments = attachments };
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [Permission(PermissionNo = "P0112")]
        [HttpPost]
        public JsonResult DeleteAttachment(string OrderNo, int FileNo)
        {
            var result = new JsonResult();

            var order = Context.Order.FirstOrDefault(o => o.OrderNo == OrderNo);
            if (order == null)
            {
                result.Data = new { Flag = 1, Message = MSG_NoEntityFound };
            }
            else
            {
                // The attachment must belong to the given order, so a file number from another
                // order is reported as not found.
                var attachment = Context.OrderAttachment.FirstOrDefault(af => af.OrderNo == OrderNo && af.AttachmentNo == FileNo);
                if (attachment == null)
                {
                    result.Data = new { Flag = 1, Message = MSG_NoEntityFound };
                }
                else
                {
                    // The record is removed outright, and a public log entry naming the file is
                    // saved with it in the same SaveChanges.
                    Context.OrderAttachment.Remove(attachment);

                    var attachmentDeleteLog = new OrderLog();
                    attachmentDeleteLog.OrderNo = OrderNo;
                    attachmentDeleteLog.IsPublic = true;
                    attachmentDeleteLog.UserName = GetLoginUser().UserName;
                    attachmentDeleteLog.Operation = string.Format("删除附件: {0}", attachment.FileName);
                    attachmentDeleteLog.LogDate = DateTime.Now;
                    Context.OrderLog.Add(attachmentDeleteLog);

                    try
                    {
                        Context.SaveChanges();
                        result.Data = new { Flag = 0, FileNo = attachment.AttachmentNo };
                    }
                    catch
                    {
                        // If the save fails, the method returns Flag 1 at once and the file on
                        // disk is left in place.
                        result.Data = new { Flag = 1 };
                        return result;
                    }

                    try
                    {
                        // The file is deleted only after the save succeeds. If deletion fails, the
                        // path is passed to AddErrorMessage and the response still reports
                        // success.
                        System.IO.File.Delete(attachment.FilePath);
                    }
                    catch
                    {
                        AddErrorMessage(string.Format("附件 {0} 删除失败", attachment.FilePath));
                    }
                }
            }
            return result;
        }

        //下载附件
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [Permission(PermissionNo = "P0000")]
        public ActionResult DownLoadAttachment(int FileNo)
        {
            // The lookup uses the attachment number alone, with no order number involved.
            var attachment = Context.OrderAttachment.FirstOrDefault(a => a.AttachmentNo == FileNo);
            if (attachment == null)
            {
                throw new NoEntityFound();
            }

            Response.Clear();
            Response.ContentType = "text/plain; charset=utf-8";
            // The download carries the original uploaded file name, while the bytes come from the
            // GUID-named file on disk.
            Response.AppendHeader("Content-Disposition", "attachment; filename=" + attachment.FileName);
            return File(attachment.FilePath, "application/octet-stream");
        }
        #endregion
    }
}
