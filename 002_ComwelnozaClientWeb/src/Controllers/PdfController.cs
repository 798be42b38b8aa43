/*
 * Turns order, quotation, installation and factory order pages into downloadable PDF files. Each
 * Print action builds a unique output path under FILE_GENERATION_PATH and a URL to a print page
 * that carries the list it was given plus the signed-in user's guid. It passes both to
 * PdfHelper.WKHtmlToPdfDyn and streams the written file back as an attachment. FactoryOrderHtml is
 * one such print page: it accepts a request with no session when the guid matches a stored user,
 * so the renderer can reach it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Com._welnoza.ClientWeb.Utilities;
using System.IO;

namespace Com._welnoza.ClientWeb.Controllers
{
    /// <summary>
    /// pdf生成
    /// </summary>
    public class PdfController : BaseController
    {
        /// <summary>
        /// 打印待发货订单单据
        /// </summary>
        /// <param name="OrderNos"></param>
        /// <returns></returns>
        public FileResult PrintDeliveryPdf(string OrderNos)
        {
            // The date stamp is the only varying part of the name. The file path below adds a
            // per-call prefix so that calls on the same day do not share one file.
            string code = string.Format("{0}.pdf", DateTime.Now.ToString("yyyyMMdd"));
            // The download name is a fixed prefix, an underscore and the stamp, such as 待发货生成单_
            // followed by eight digits and .pdf. It is used only in the Content-Disposition
            // header.
            string fileName = string.Format("待发货生成单_{0}", code);
            
            // Guid format N gives 32 hex digits with no hyphens, so code becomes the generation
            // folder joined with those digits, an underscore and the date-stamped name.
            code = System.IO.Path.Combine(FILE_GENERATION_PATH, Guid.NewGuid().ToString("N") + "_" + code);

            // The page is rendered from its own address rather than the current request, so
            // the user's guid is what ties the rendered page to the signed-in user. OrderNos is
            // URL-encoded so separators in the list survive as one query value.
            string pdfUrl = string.Format("{0}/Order/PrintDelivery?OrderNos={1}&guid={2}", HOST_URL, HttpUtility.UrlEncode(OrderNos), GetLoginUser().GUID); 
            // code already ends in .pdf, so appending .pdf again makes the stored file end in
            // .pdf.pdf. This does not matter to the user, who sees the header name instead.
            string pdfFilePath = string.Format("{0}{1}", code, ".pdf");
            string picFilePath = string.Format("{0}{1}", code, ".jpg");
            pdfFilePath = System.IO.Path.Combine(FILE_GENERATION_PATH, pdfFilePath);
            picFilePath = System.IO.Path.Combine(FILE_GENERATION_PATH, picFilePath);

            List<KeyValuePair<string, string>> customSwitchKeyValues = new List<KeyValuePair<string, string>>();

            for (int i = 0; i < Request.Cookies.Count; i++)
            {
            }

            // DeleteTemplateFiles runs before the helper writes this call's file.
            DeleteTemplateFiles();

            PdfHelper pdfHelp = new PdfHelper();
            // The helper is given the page URL and the output path, with false and an empty switch
            // list passed as they stand. File below reads pdfFilePath, so the helper must have
            // finished writing it by the time this call returns.
            pdfHelp.WKHtmlToPdfDyn(pdfUrl, pdfFilePath, false, customSwitchKeyValues);
            // Clearing discards anything already buffered for this response, so the body holds
            // only the file sent below.
            Response.Clear();

            // The content type and attachment header are set on the raw response before File is
            // returned, because File is given only the path and MIME type and not fileName.
            Response.ContentType = "application/pdf"; //文档类型

            //确定下载的文件名称
            Response.AppendHeader("Content-Disposition", "attachment;filename=" + fileName);

            //返回给浏览器
            return File(pdfFilePath, "application/pdf");
        }

        /// <summary>
        /// 打印报价单
        /// </summary>
        /// <param name="Ids"></param>
        /// <returns></returns>
        public FileResult PrintQuotationPdf(string Ids)
        {
            // The steps match PrintDeliveryPdf. Only the name prefix, the target page and the
            // query key differ.
            string code = string.Format("{0}.pdf", DateTime.Now.ToString("yyyyMMdd"));
            string fileName = string.Format("报价生成单_{0}", code);

            code = System.IO.Path.Combine(FILE_GENERATION_PATH, Guid.NewGuid().ToString("N") + "_" + code);

            // Ids is URL-encoded as one value, so commas or other separators reach PrintQuotation
            // intact.
            string pdfUrl = string.Format("{0}/Order/PrintQuotation?Ids={1}&guid={2}", HOST_URL, HttpUtility.UrlEncode(Ids), GetLoginUser().GUID);
            string pdfFilePath = string.Format("{0}{1}", code, ".pdf");
            string picFilePath = string.Format("{0}{1}", code, ".jpg");
            pdfFilePath = System.IO.Path.Combine(FILE_GENERATION_PATH, pdfFilePath);
            picFilePath = System.IO.Path.Combine(FILE_GENERATION_PATH, picFilePath);

            List<KeyValuePair<string, string>> customSwitchKeyValues = new List<KeyValuePair<string, string>>();

            for (int i = 0; i < Request.Cookies.Count; i++)
            {
            }

            DeleteTemplateFiles();

            PdfHelper pdfHelp = new PdfHelper();
            pdfHelp.WKHtmlToPdfDyn(pdfUrl, pdfFilePath, false, customSwitchKeyValues);
            Response.Clear();

            Response.ContentType = "application/pdf"; //文档类型

            //确定下载的文件名称
            Response.AppendHeader("Content-Disposition", "attachment;filename=" + fileName);

            //返回给浏览器
            return File(pdfFilePath, "application/pdf");
        }

        /// <summary>
        /// 打印已下单 订单详情
        /// </summary>
        /// <param name="OrderNos"></param>
        /// <returns></returns>
        public ActionResult PrintOrderPdf(string OrderNos)
        {
            // The return type is declared as ActionResult, but the result is the same file
            // download as the other Print actions.
            string code = string.Format("{0}.pdf", DateTime.Now.ToString("yyyyMMdd"));
            string fileName = string.Format("订单生成单_{0}", code);

            code = System.IO.Path.Combine(FILE_GENERATION_PATH, Guid.NewGuid().ToString("N") + "_" + code);

            string pdfUrl = string.Format("{0}/Order/PrintOrder?OrderNos={1}&guid={2}", HOST_URL, HttpUtility.UrlEncode(OrderNos), GetLoginUser().GUID);
            string pdfFilePath = string.Format("{0}{1}", code, ".pdf");
            string picFilePath = string.Format("{0}{1}", code, ".jpg");
            pdfFilePath = System.IO.Path.Combine(FILE_GENERATION_PATH, pdfFilePath);
            picFilePath = System.IO.Path.Combine(FILE_GENERATION_PATH, picFilePath);

            List<KeyValuePair<string, string>> customSwitchKeyValues = new List<KeyValuePair<string, string>>();

            for (int i = 0; i < Request.Cookies.Count; i++)
            {
            }

            DeleteTemplateFiles();

            PdfHelper pdfHelp = new PdfHelper();
            pdfHelp.WKHtmlToPdfDyn(pdfUrl, pdfFilePath, false, customSwitchKeyValues);
            Response.Clear();

            Response.ContentType = "application/pdf"; //文档类型

            //确定下载的文件名称
            Response.AppendHeader("Content-Disposition", "attachment;filename=" + fileName);

            //返回给浏览器
            return File(pdfFilePath, "application/pdf");
            
        }

        /// <summary>
        /// Renders the installation sheet for the listed orders. It also forwards an install memo
        /// and a delivery address, which the page can print alongside the orders.
        /// </summary>
        public FileResult PrintInstallationPdf(string OrderNos, string installMemo, string deliveryAddress)
        {
            string code = string.Format("{0}.pdf", DateTime.Now.ToString("yyyyMMdd"));
            string fileName = string.Format("安装生成单_{0}", code);

            code = System.IO.Path.Combine(FILE_GENERATION_PATH, Guid.NewGuid().ToString("N") + "_" + code);

            // Each free-text value is encoded on its own, so an ampersand or equals sign in the
            // memo or address cannot end its parameter early or add a new one.
            string pdfUrl = string.Format("{0}/Order/PrintInstallation?OrderNos={1}&guid={2}&installMemo={3}&deliveryAddress={4}", 
                HOST_URL, HttpUtility.UrlEncode(OrderNos), GetLoginUser().GUID, HttpUtility.UrlEncode(installMemo), HttpUtility.UrlEncode(deliveryAddress));
            string pdfFilePath = string.Format("{0}{1}", code, ".pdf");
            string picFilePath = string.Format("{0}{1}", code, ".jpg");
            pdfFilePath = System.IO.Path.Combine(FILE_GENERATION_PATH, pdfFilePath);
            picFilePath = System.IO.Path.Combine(FILE_GENERATION_PATH, picFilePath);

            List<KeyValuePair<string, string>> customSwitchKeyValues = new List<KeyValuePair<string, string>>();

            for (int i = 0; i < Request.Cookies.Count; i++)
            {
            }

            DeleteTemplateFiles();

            PdfHelper pdfHelp = new PdfHelper();
            pdfHelp.WKHtmlToPdfDyn(pdfUrl, pdfFilePath, false, customSwitchKeyValues);
            Response.Clear();

            Response.ContentType = "application/pdf"; //文档类型

            //确定下载的文件名称
            Response.AppendHeader("Content-Disposition", "attachment;filename=" + fileName);

            //返回给浏览器
            return File(pdfFilePath, "application/pdf");
        }


        /// <summary>
        /// 打印工厂订单
        /// </summary>
        /// <param name="FactoryOrderNos"></param>
        /// <returns></returns>
        public FileResult PrintFactoryOrderPdf(string FactoryOrderNos)
        {
            // This is the same flow again, except that the target page is FactoryOrderHtml in this
            // controller rather than a page in the Order controller.
            string code = string.Format("{0}.pdf", DateTime.Now.ToString("yyyyMMdd"));
            string fileName = string.Format("工厂订单生成单_{0}", code);

            code = System.IO.Path.Combine(FILE_GENERATION_PATH, Guid.NewGuid().ToString("N") + "_" + code);

            // FactoryOrderNos is encoded like the other number lists, and the same guid
            // binding applies.
            string pdfUrl = string.Format("{0}/Pdf/FactoryOrderHtml?FactoryOrderNos={1}&guid={2}", HOST_URL, HttpUtility.UrlEncode(FactoryOrderNos), GetLoginUser().GUID);
            string pdfFilePath = string.Format("{0}{1}", code, ".pdf");
            string picFilePath = string.Format("{0}{1}", code, ".jpg");
            pdfFilePath = System.IO.Path.Combine(FILE_GENERATION_PATH, pdfFilePath);
            picFilePath = System.IO.Path.Combine(FILE_GENERATION_PATH, picFilePath);

            List<KeyValuePair<string, string>> customSwitchKeyValues = new List<KeyValuePair<string, string>>();

            for (int i = 0; i < Request.Cookies.Count; i++)
            {
            }

            DeleteTemplateFiles();

            PdfHelper pdfHelp = new PdfHelper();
            pdfHelp.WKHtmlToPdfDyn(pdfUrl, pdfFilePath, false, customSwitchKeyValues);
            Response.Clear();

            Response.ContentType = "application/pdf"; //文档类型

            //确定下载的文件名称
            Response.AppendHeader("Content-Disposition", "attachment;filename=" + fileName);

            //返回给浏览器
            return File(pdfFilePath, "application/pdf");
        }

        /// <summary>
        /// The factory order page PrintFactoryOrderPdf renders: the lines of the listed factory
        /// orders. wkhtmltopdf fetches it without the session, so the user's guid identifies it.
        /// </summary>
        [AllowAnonymous]
        public ActionResult FactoryOrderHtml(string FactoryOrderNos, string guid)
        {
            // A signed-in session is enough to pass this check. Without one, the guid must be
            // non-empty and equal to the GUID of at least one stored user, or the request ends
            // with 403 before any data is read.
            if (GetLoginUser() == null && (string.IsNullOrEmpty(guid) || !Context.User.Any(u => u.GUID == guid)))
            {
                return new HttpStatusCodeResult(403);
            }
            // The list is split on commas only, so a space after a comma becomes part of the next
            // number and that number will not match. A null list throws here.
            var nos = FactoryOrderNos.Split(',');
            // Company settings reach the view through ViewBag, next to the detail rows passed as
            // the model.
            ViewBag.Settings = GetCompanySettings();
            // Rows are kept when their FactoryOrderNo appears in the list, so a number listed
            // twice still yields its rows once. Numbers with no rows add nothing. The rows are
            // sorted by order number, so lines of one factory order appear together.
            return View(Context.FactoryOrderDetail.Where(d => nos.Contains(d.FactoryOrderNo)).OrderBy(d => d.FactoryOrderNo).ToList());
        }
    }
}
