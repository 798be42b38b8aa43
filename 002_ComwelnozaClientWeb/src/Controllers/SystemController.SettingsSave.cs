/*
 * Saves the posted company settings form. It normalizes and clamps some of the posted values, then
 * writes each one into the CompanyConfiguration row whose SettingName matches. Up to three
 * uploaded images are stored under LOGO_PATH with generated names, and each image setting gets
 * either the new name or the posted one. A single SaveChanges then commits every row, the login
 * user's settings are refreshed, and the browser is redirected to the settings page.
 * GetLogoFileType accepts an upload only when its extension maps to an image MIME type.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Com._welnoza.ClientWeb.Common;
using System.Data.Entity;
using Com._welnoza.ClientWeb.Database;
using MvcPager;
using System.Web.Script.Serialization;
using System.Runtime.CompilerServices;
using Com._welnoza.ClientWeb.Utilities;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Helper;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class SystemController : BaseController
    {
        #region ************Settings

        /// <summary>
        /// Each row is found with First, which throws InvalidOperationException when no row has
        /// that SettingName. Every setting named below must already exist, or the request fails
        /// before anything is committed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Permission(PermissionNo = "P0702")]
        [HttpPost]
        public ActionResult Settings(CompanySetting c)
        {

            ViewBag.FontSizeDdl = GetFontSizeDdl();
            ViewBag.FontNameDdl = GetFontNameDdl(); 

            // A missing bottom text becomes an empty string so that Trim cannot throw and the
            // stored value is never null.
            if (c.PrintDeliveryBottomText == null) c.PrintDeliveryBottomText = "";
            c.PrintDeliveryBottomText = c.PrintDeliveryBottomText.Trim();

            // Each First call loads a row that Context tracks, and the assignment only changes it
            // in memory. Nothing reaches the database until the single SaveChanges near the end.
            Context.CompanyConfiguration.First(p => p.SettingName == "CompanyNameOnReport").SettingValue = c.CompanyNameOnReport;
            Context.CompanyConfiguration.First(p => p.SettingName == "CompanyPostCodeOnReport").SettingValue = string.IsNullOrEmpty(c.PostCodeOnReport) ? "" : c.PostCodeOnReport;
            Context.CompanyConfiguration.First(p => p.SettingName == "CompanyPhoneNumberOnReport").SettingValue = c.PhoneFaxOnReport;
            Context.CompanyConfiguration.First(p => p.SettingName == "CompanyAddressOnReport").SettingValue = string.IsNullOrEmpty(c.AddressOnReport) ? "" : c.AddressOnReport;
            // Any page size outside 1 to 200 falls back to 20. For example, 0 and 250 both become
            // 20, while 50 is kept.
            c.PageSize = c.PageSize <= 0 || c.PageSize > 200 ? 20 : c.PageSize;
            // The empty-row counts use a range of 1 to 100 with the same fallback, so 101 or -5
            // becomes 20.
            c.PrintDeliveryEmptyRowNumber = c.PrintDeliveryEmptyRowNumber <= 0 || c.PrintDeliveryEmptyRowNumber > 100 ? 20 : c.PrintDeliveryEmptyRowNumber;
            c.PrintOrderEmptyRowNumber = c.PrintOrderEmptyRowNumber <= 0 || c.PrintOrderEmptyRowNumber > 100 ? 20 : c.PrintOrderEmptyRowNumber;

            // These flags are stored as RequestResult.Yes or "0", which GetCompanySettings compares
            // as stored; the flags further down use bool.ToString() and store "True"/"False".
            Context.CompanyConfiguration.First(p => p.SettingName == "ReceiveNoticeByMail").SettingValue = c.ReceiveNoticeByMail ? RequestResult.Yes : "0";
            Context.CompanyConfiguration.First(p => p.SettingName == "PrintDeliveryEmptyRow").SettingValue = c.PrintDeliveryEmptyRow ? RequestResult.Yes : "0";
            // This stores the count after it was clamped above, so the saved value is always
            // between 1 and 100.
            Context.CompanyConfiguration.First(p => p.SettingName == "PrintDeliveryEmptyRowNumber").SettingValue = c.PrintDeliveryEmptyRowNumber.ToString();
            Context.CompanyConfiguration.First(p => p.SettingName == "PrintOrderEmptyRow").SettingValue = c.PrintOrderEmptyRow ? RequestResult.Yes : "0";
            Context.CompanyConfiguration.First(p => p.SettingName == "PrintOrderEmptyRowNumber").SettingValue = c.PrintOrderEmptyRowNumber.ToString();
            Context.CompanyConfiguration.First(p => p.SettingName == "PageSize").SettingValue = c.PageSize.ToString();

            Context.CompanyConfiguration.First(p => p.SettingName == "OrderEditDefaultModel").SettingValue = c.OrderEditDefaultModel.ToString();
            Context.CompanyConfiguration.First(p => p.SettingName == "PrintDeliveryMethod").SettingValue = c.PrintDeliveryMethod.ToString();
            Context.CompanyConfiguration.First(p => p.SettingName == "PrintOrderMethod").SettingValue = c.PrintOrderMethod.ToString();
            // Two booleans are joined with a comma in a fixed order, standard then simple. An
            // enabled standard order with a disabled simple order is stored as "True,False", and
            // readers must split it in that order.
            Context.CompanyConfiguration.First(p => p.SettingName == "EnableOrder").SettingValue = string.Format("{0},{1}", c.EnableStandarOrder.ToString(),c.EnableSimpleOrder.ToString());
            Context.CompanyConfiguration.First(p => p.SettingName == "EnableFactoryOrder").SettingValue = string.Format("{0},{1}", c.EnableStandarFactoryOrder.ToString(), c.EnableSimpleFactoryOrder.ToString());
            Context.CompanyConfiguration.First(p => p.SettingName == "DeductStock").SettingValue = c.DeductStock.ToString();
            Context.CompanyConfiguration.First(p => p.SettingName == "DeductStockLessThenZero").SettingValue = c.DeductStockLessThenZero.ToString();

            Context.CompanyConfiguration.First(p => p.SettingName == "PrintInstallEmptyRow").SettingValue = c.PrintInstallEmptyRow ? RequestResult.Yes : "0";
            // Unlike the delivery and order counts, the install row count is stored as posted,
            // without the 1 to 100 range.
            Context.CompanyConfiguration.First(p => p.SettingName == "PrintInstallEmptyRowNumber").SettingValue = c.PrintInstallEmptyRowNumber.ToString();

            Context.CompanyConfiguration.First(p => p.SettingName == "PrintInstallMethod").SettingValue = c.PrintInstallMethod.ToString();
            Context.CompanyConfiguration.First(p => p.SettingName == "PrintDeliveryOrderNo").SettingValue = c.PrintDeliveryOrderNo.ToString();
            Context.CompanyConfiguration.First(p => p.SettingName == "PrintDeliveryMaterial").SettingValue = c.PrintDeliveryMaterial.ToString();
            Context.CompanyConfiguration.First(p => p.SettingName == "PrintDeliveryUnit").SettingValue = c.PrintDeliveryUnit.ToString();
            Context.CompanyConfiguration.First(p => p.SettingName == "PrintDeliveryMemo").SettingValue = c.PrintDeliveryMemo.ToString();
            Context.CompanyConfiguration.First(p => p.SettingName == "PrintDeliveryOrderMemo").SettingValue = c.PrintDeliveryOrderMemo.ToString();
            Context.CompanyConfiguration.First(p => p.SettingName == "PrintDeliveryCategory").SettingValue = c.PrintDeliveryCategory.ToString();
            Context.CompanyConfiguration.First(p => p.SettingName == "PrintDeliveryShowPersonalPhone").SettingValue = c.PrintDeliveryShowPersonalPhone.ToString();
            Context.CompanyConfiguration.First(p => p.SettingName == "PrintDeliveryTransactionDate").SettingValue = c.PrintDeliveryTransactionDate.ToString();
            Context.CompanyConfiguration.First(p => p.SettingName == "PrintDeliveryDetail").SettingValue = c.PrintDeliveryDetail.ToString();

            Context.CompanyConfiguration.First(p => p.SettingName == "PrintInstallOrderNo").SettingValue = c.PrintInstallOrderNo.ToString();
            Context.CompanyConfiguration.First(p => p.SettingName == "PrintInstallMaterial").SettingValue = c.PrintInstallMaterial.ToString();
            Context.CompanyConfiguration.First(p => p.SettingName == "PrintInstallUnit").SettingValue = c.PrintInstallUnit.ToString();
            Context.CompanyConfiguration.First(p => p.SettingName == "PrintInstallMemo").SettingValue = c.PrintInstallMemo.ToString();
            Context.CompanyConfiguration.First(p => p.SettingName == "PrintInstallOrderMemo").SettingValue = c.PrintInstallOrderMemo.ToString();
            Context.CompanyConfiguration.First(p => p.SettingName == "PrintInstallCategory").SettingValue = c.PrintInstallCategory.ToString();

            Context.CompanyConfiguration.First(p => p.SettingName == "PrintOrderOrderNo").SettingValue = c.PrintOrderOrderNo.ToString();
            Context.CompanyConfiguration.First(p => p.SettingName == "PrintOrderMaterial").SettingValue = c.PrintOrderMaterial.ToString();
            Context.CompanyConfiguration.First(p => p.SettingName == "PrintOrderUnit").SettingValue = c.PrintOrderUnit.ToString();
            Context.CompanyConfiguration.First(p => p.SettingName == "PrintOrderMemo").SettingValue = c.PrintOrderMemo.ToString();
            Context.CompanyConfiguration.First(p => p.SettingName == "PrintOrderOrderMemo").SettingValue = c.PrintOrderOrderMemo.ToString();
            Context.CompanyConfiguration.First(p => p.SettingName == "PrintOrderCategory").SettingValue = c.PrintOrderCategory.ToString();

            Context.CompanyConfiguration.First(p => p.SettingName == "WidthUnit").SettingValue = c.WidthUnit.ToString();
            // Font size, margin and font name are stored as text through ToString. Their allowed
            // values come from the dropdown lists that GetFontSizeDdl and GetFontNameDdl build.
            Context.CompanyConfiguration.First(p => p.SettingName == "PrintCommonFontSize").SettingValue = c.PrintCommonFontSize.ToString();
            Context.CompanyConfiguration.First(p => p.SettingName == "PrintCommonMargin").SettingValue = c.PrintCommonMargin.ToString();
            Context.CompanyConfiguration.First(p => p.SettingName == "PrintCommonFontName").SettingValue = c.PrintCommonFontName.ToString();

            Context.CompanyConfiguration.First(p => p.SettingName == "ShowSimpleFactoryItem").SettingValue = c.ShowSimpleFactoryItem.ToString();
            Context.CompanyConfiguration.First(p => p.SettingName == "ShowCustomerCategory").SettingValue = c.ShowCustomerCategory.ToString();
            Context.CompanyConfiguration.First(p => p.SettingName == "ShowRightFactoryItem").SettingValue = c.ShowRightFactoryItem.ToString();
            // This is the trimmed text prepared at the top of the method, not the raw posted
            // value.
            Context.CompanyConfiguration.First(p => p.SettingName == "PrintDeliveryBottomText").SettingValue = c.PrintDeliveryBottomText;
            Context.CompanyConfiguration.First(p => p.SettingName == "EnableWorkFlow").SettingValue = c.EnableWorkFlow.ToString();
            Context.CompanyConfiguration.First(p => p.SettingName == "ShowOrderTotalAmount").SettingValue = c.ShowOrderTotalAmount.ToString();
            Context.CompanyConfiguration.First(p => p.SettingName == "ShowOrderDueDay").SettingValue = c.ShowOrderDueDay.ToString();
            Context.CompanyConfiguration.First(p => p.SettingName == "PerformanceCalculationType").SettingValue = c.PerformanceCalculationType.ToString();
            // The ratio is stored as a plain number, as GetCompanySettings and the performance
            // calculation parse it.
            Context.CompanyConfiguration.First(p => p.SettingName == "PerformanceCalculationRatio").SettingValue = c.PerformanceCalculationRatio.ToString();

            // FileName is read below without a null check, so the posted form must include a file
            // field with this name.
            HttpPostedFileBase file = Request.Files["ImgOnOrderFile"];
            string imgOnOrderfileNewType;
            // A null type means either no file was chosen or its extension is not an image type.
            var orderFileType = string.IsNullOrEmpty(file.FileName) ? null : GetLogoFileType(file.FileName);
            // if no image file upload set the default value
            if (orderFileType != null && file.ContentLength > 0)
            {
                // The stored name is a new GUID plus the original extension, for example
                // "<guid>.png". The uploaded name is discarded, so uploads never overwrite each
                // other.
                imgOnOrderfileNewType = string.Format("{0}.{1}", Guid.NewGuid().ToString(), orderFileType);
                var path = System.IO.Path.Combine(BaseController.LOGO_PATH, imgOnOrderfileNewType);
                // The file is written to disk immediately, before SaveChanges runs. A later
                // failure can leave the image on disk with no setting pointing at it.
                file.SaveAs(path);
            }
            else
            {
                // Without an accepted upload, the posted ImgOnOrderPrint value is kept. If that
                // value is empty, the setting is cleared to an empty string.
                imgOnOrderfileNewType = string.IsNullOrEmpty(c.ImgOnOrderPrint) ? "" : c.ImgOnOrderPrint;
            }
            Context.CompanyConfiguration.First(p => p.SettingName == "ImgOnOrderPrint").SettingValue = imgOnOrderfileNewType;

            HttpPostedFileBase file2 = Request.Files["ImgOnDeliveryFile"];
            string imgDeliveryfileNewType;
            // The delivery image follows the same rules as the order image above, using its own
            // form field and setting.
            var deliveryFileType = string.IsNullOrEmpty(file2.FileName) ? null : GetLogoFileType(file2.FileName);
            // if no image file upload set the default value
            if (deliveryFileType != null && file2.ContentLength > 0)
            {
                imgDeliveryfileNewType = string.Format("{0}.{1}", Guid.NewGuid().ToString(), deliveryFileType);
                var path = System.IO.Path.Combine(BaseController.LOGO_PATH, imgDeliveryfileNewType);
                file2.SaveAs(path);
            }
            else
            {
                imgDeliveryfileNewType = string.IsNullOrEmpty(c.ImgOnDeliveryPrint) ? "" : c.ImgOnDeliveryPrint;
            }
            Context.CompanyConfiguration.First(p => p.SettingName == "ImgOnDeliveryPrint").SettingValue = imgDeliveryfileNewType;

            HttpPostedFileBase file3 = Request.Files["ImgOnInstallFile"];
            string imgInstallfileNewType;
            // The install image follows the same rules again, with ImgOnInstallFile and
            // ImgOnInstallPrint.
            var installFileType = string.IsNullOrEmpty(file3.FileName) ? null : GetLogoFileType(file3.FileName);
            // if no image file upload set the default value
            if (installFileType != null && file3.ContentLength > 0)
            {
                imgInstallfileNewType = string.Format("{0}.{1}", Guid.NewGuid().ToString(), installFileType);
                var path = System.IO.Path.Combine(BaseController.LOGO_PATH, imgInstallfileNewType);
                file3.SaveAs(path);
            }
            else
            {
                imgInstallfileNewType = string.IsNullOrEmpty(c.ImgOnInstallPrint) ? "" : c.ImgOnInstallPrint;
            }
            Context.CompanyConfiguration.First(p => p.SettingName == "ImgOnInstallPrint").SettingValue = imgInstallfileNewType;
            
            // One call commits every setting changed above. If it throws, none of the rows change,
            // but any images already saved stay on disk.
            Context.SaveChanges();
            c = GetCompanySettings();
            // The login user's settings are updated only after the commit, so they are built from
            // the newly saved values.
            UpdateLoginUserSetting(GetLoginUser());
            // Redirecting to the GET page means a browser refresh does not post the form again.
            return Redirect("~/System/Settings");
        }

        /// <summary>
        /// The method returns the text after the last dot when that text is non-empty, contains no
        /// invalid file-name characters, and maps to an image/ MIME type. Otherwise it returns
        /// null. "photo.png" gives "png", "notes.txt" gives null, and "file." gives an empty
        /// extension and so null. A name with no dot makes the whole name the extension, which
        /// normally maps to no image type.
        /// </summary>
        private static string GetLogoFileType(string fileName)
        {
            var getFileTypeArray = fileName.Split('.');
            var type = getFileTypeArray[getFileTypeArray.Length - 1];
            // This check keeps characters that are invalid in file names out of the extension,
            // because the extension becomes part of the path combined with LOGO_PATH.
            if (type.Length == 0 || type.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0)
            {
                return null;
            }
            // GetMimeMapping looks only at the extension, so any fixed base name works. The
            // comparison ignores case, and the extension is returned with its original casing.
            return MimeMapping.GetMimeMapping("logo." + type).StartsWith("image/", StringComparison.OrdinalIgnoreCase) ? type : null;
        }


        #endregion
    }
}
