/*
 * Builds a CompanySetting object from the company configuration table by loading every
 * configuration row once and picking each value out by its setting name. Each value becomes a
 * flag, an integer, a float or a string, as its property needs, and a few are derived further,
 * such as the margin list turned into CSS pixel values. A missing name or an unparsable number
 * makes the call throw instead of falling back to a default, so every setting read here must exist
 * in the table.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Helper;
using System.Web.Configuration;
using System.Runtime.CompilerServices;
namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class BaseController : Controller
    {
        /// <summary>
        /// Marked NoInlining so the JIT keeps this as a separate call. Each call builds a new
        /// object and re-reads the table; nothing is cached between calls.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CompanySetting GetCompanySettings()
        {


            // One query loads all rows, and every First below searches this in-memory list, so the
            // lookups make no further database trips. First returns the earliest match when a name
            // is duplicated and throws InvalidOperationException when it is absent.
            List<CompanyConfiguration> ccf = Context.CompanyConfiguration.ToList();

            CompanySetting cs = new CompanySetting();
            cs.CompanyNameOnReport = ccf.First(m => m.SettingName == "CompanyNameOnReport").SettingValue;
            cs.PhoneFaxOnReport = ccf.First(m => m.SettingName == "CompanyPhoneNumberOnReport").SettingValue;
            cs.AddressOnReport = ccf.First(m => m.SettingName == "CompanyAddressOnReport").SettingValue;
            cs.PostCodeOnReport = ccf.First(m => m.SettingName == "CompanyPostCodeOnReport").SettingValue;
            cs.LogoOnReport = ccf.First(m => m.SettingName == "CompanyLogoOnReport").SettingValue;
            // The raw value is compared with RequestResult.Yes without lowercasing, so case must
            // match exactly here and for the other empty-row flags at 32, 34 and 51. Most later
            // flags lowercase the value first.
            cs.ReceiveNoticeByMail = ccf.First(m => m.SettingName == "ReceiveNoticeByMail").SettingValue == RequestResult.Yes ? true : false;

            cs.PrintDeliveryEmptyRow = ccf.First(m => m.SettingName == "PrintDeliveryEmptyRow").SettingValue == RequestResult.Yes ? true : false;
            // Int32.Parse throws FormatException for non-numeric text and OverflowException for
            // values outside the Int32 range. The same applies to every integer setting below.
            cs.PrintDeliveryEmptyRowNumber = Int32.Parse(ccf.First(m => m.SettingName == "PrintDeliveryEmptyRowNumber").SettingValue);
            cs.PrintOrderEmptyRow = ccf.First(m => m.SettingName == "PrintOrderEmptyRow").SettingValue == RequestResult.Yes ? true : false;
            cs.PrintOrderEmptyRowNumber = Int32.Parse(ccf.First(m => m.SettingName == "PrintOrderEmptyRowNumber").SettingValue);
            cs.PageSize = Int32.Parse(ccf.First(m => m.SettingName == "PageSize").SettingValue);
            // EnableOrder holds two comma-separated flags: the standard flag first, the simple
            // flag second. Each part is lowercased but not trimmed, so a part with surrounding
            // spaces does not match. A value with no comma gives a one-element list, and eo[1]
            // then throws ArgumentOutOfRangeException. Parts after the second are ignored.
            List<bool> eo = ccf.First(m => m.SettingName == "EnableOrder").SettingValue.Split(',').Select(s => s.ToLower() == RequestResult.Yes).ToList();
            cs.EnableStandarOrder = eo[0];
            cs.EnableSimpleOrder = eo[1];
            // Same two-part layout as EnableOrder, applied to the factory order flags.
            List<bool> efo = ccf.First(m => m.SettingName == "EnableFactoryOrder").SettingValue.Split(',').Select(s => s.ToLower() == RequestResult.Yes).ToList();
            cs.EnableStandarFactoryOrder = efo[0];
            cs.EnableSimpleFactoryOrder = efo[1];
            cs.OrderEditDefaultModel = Int32.Parse(ccf.First(m => m.SettingName == "OrderEditDefaultModel").SettingValue);
            cs.PrintDeliveryMethod = Int32.Parse(ccf.First(m => m.SettingName == "PrintDeliveryMethod").SettingValue);
            cs.PrintOrderMethod = Int32.Parse(ccf.First(m => m.SettingName == "PrintOrderMethod").SettingValue);
            cs.ImgOnDeliveryPrint = ccf.First(m => m.SettingName == "ImgOnDeliveryPrint").SettingValue;
            cs.ImgOnOrderPrint = ccf.First(m => m.SettingName == "ImgOnOrderPrint").SettingValue;
            // Lowercasing first means any casing matches, as long as the lowercased text equals
            // RequestResult.Yes.
            cs.DeductStock = ccf.First(m => m.SettingName == "DeductStock").SettingValue.ToLower() == RequestResult.Yes;
            cs.DeductStockLessThenZero = ccf.First(m => m.SettingName == "DeductStockLessThenZero").SettingValue.ToLower() == RequestResult.Yes;

            cs.PrintInstallEmptyRow = ccf.First(m => m.SettingName == "PrintInstallEmptyRow").SettingValue == RequestResult.Yes ? true : false;
            cs.PrintInstallEmptyRowNumber = Int32.Parse(ccf.First(m => m.SettingName == "PrintInstallEmptyRowNumber").SettingValue);
            cs.PrintInstallMethod = Int32.Parse(ccf.First(m => m.SettingName == "PrintInstallMethod").SettingValue);
            cs.ImgOnInstallPrint = ccf.First(m => m.SettingName == "ImgOnInstallPrint").SettingValue;

            // Per-column flags for the delivery printout. The order and install groups below
            // follow the same pattern.
            cs.PrintDeliveryOrderNo = ccf.First(m => m.SettingName == "PrintDeliveryOrderNo").SettingValue.ToLower() == RequestResult.Yes;
            cs.PrintDeliveryMaterial = ccf.First(m => m.SettingName == "PrintDeliveryMaterial").SettingValue.ToLower() == RequestResult.Yes;
            cs.PrintDeliveryUnit = ccf.First(m => m.SettingName == "PrintDeliveryUnit").SettingValue.ToLower() == RequestResult.Yes;
            cs.PrintDeliveryMemo = ccf.First(m => m.SettingName == "PrintDeliveryMemo").SettingValue.ToLower() == RequestResult.Yes;
            cs.PrintDeliveryOrderMemo = ccf.First(m => m.SettingName == "PrintDeliveryOrderMemo").SettingValue.ToLower() == RequestResult.Yes;
            cs.PrintDeliveryCategory = ccf.First(m => m.SettingName == "PrintDeliveryCategory").SettingValue.ToLower() == RequestResult.Yes;
            cs.PrintDeliveryShowPersonalPhone = ccf.First(m => m.SettingName == "PrintDeliveryShowPersonalPhone").SettingValue.ToLower() == RequestResult.Yes;
            cs.PrintDeliveryTransactionDate = ccf.First(m => m.SettingName == "PrintDeliveryTransactionDate").SettingValue.ToLower() == RequestResult.Yes;
            cs.PrintDeliveryDetail = ccf.First(m => m.SettingName == "PrintDeliveryDetail").SettingValue.ToLower() == RequestResult.Yes;

            cs.PrintOrderOrderNo = ccf.First(m => m.SettingName == "PrintOrderOrderNo").SettingValue.ToLower() == RequestResult.Yes;
            cs.PrintOrderMaterial = ccf.First(m => m.SettingName == "PrintOrderMaterial").SettingValue.ToLower() == RequestResult.Yes;
            cs.PrintOrderUnit = ccf.First(m => m.SettingName == "PrintOrderUnit").SettingValue.ToLower() == RequestResult.Yes;
            cs.PrintOrderMemo = ccf.First(m => m.SettingName == "PrintOrderMemo").SettingValue.ToLower() == RequestResult.Yes;
            cs.PrintOrderOrderMemo = ccf.First(m => m.SettingName == "PrintOrderOrderMemo").SettingValue.ToLower() == RequestResult.Yes;
            cs.PrintOrderCategory = ccf.First(m => m.SettingName == "PrintOrderCategory").SettingValue.ToLower() == RequestResult.Yes;

            cs.PrintInstallOrderNo = ccf.First(m => m.SettingName == "PrintInstallOrderNo").SettingValue.ToLower() == RequestResult.Yes;
            cs.PrintInstallMaterial = ccf.First(m => m.SettingName == "PrintInstallMaterial").SettingValue.ToLower() == RequestResult.Yes;
            cs.PrintInstallUnit = ccf.First(m => m.SettingName == "PrintInstallUnit").SettingValue.ToLower() == RequestResult.Yes;
            cs.PrintInstallMemo = ccf.First(m => m.SettingName == "PrintInstallMemo").SettingValue.ToLower() == RequestResult.Yes;
            cs.PrintInstallOrderMemo = ccf.First(m => m.SettingName == "PrintInstallOrderMemo").SettingValue.ToLower() == RequestResult.Yes;
            cs.PrintInstallCategory = ccf.First(m => m.SettingName == "PrintInstallCategory").SettingValue.ToLower() == RequestResult.Yes;

            cs.WidthUnit = ccf.First(m => m.SettingName == "WidthUnit").SettingValue;
            cs.ShowCustomerCategory = ccf.First(m => m.SettingName == "ShowCustomerCategory").SettingValue.ToLower() == RequestResult.Yes;

            cs.PrintDeliveryBottomText = ccf.First(m => m.SettingName == "PrintDeliveryBottomText").SettingValue;

            // Must come after the assignment at 83, because the list is derived from the bottom
            // text stored there.
            cs.PrintDeliveryBottomTextList = GeneratePrientDeliveryBottomTextList(cs.PrintDeliveryBottomText);

            cs.PrintCommonFontSize = ccf.First(m => m.SettingName == "PrintCommonFontSize").SettingValue;
            cs.PrintCommonMargin = ccf.First(m => m.SettingName == "PrintCommonMargin").SettingValue;
            cs.PrintCommonFontName = ccf.First(m => m.SettingName == "PrintCommonFontName").SettingValue;
            // The margin parts are parsed as integers and suffixed with px. For example,
            // "10,5,10,5" gives "10px,5px,10px,5px". Int32.Parse tolerates surrounding whitespace,
            // so "10, 5" gives "10px,5px". An empty part, such as one from a trailing comma,
            // throws FormatException. The number of parts is not checked.
            cs.PrintCommonMarginCss = string.Join(",", cs.PrintCommonMargin.Split(',').Select(s => Int32.Parse(s)).Select(b => b + "px").ToList());

            cs.ShowSimpleFactoryItem = ccf.First(m => m.SettingName == "ShowSimpleFactoryItem").SettingValue.ToLower() == RequestResult.Yes;
            cs.ShowRightFactoryItem = ccf.First(m => m.SettingName == "ShowRightFactoryItem").SettingValue.ToLower() == RequestResult.Yes;
            cs.EnableWorkFlow = ccf.First(m => m.SettingName == "EnableWorkFlow").SettingValue.ToLower() == RequestResult.Yes;
            cs.ShowOrderTotalAmount = ccf.First(m => m.SettingName == "ShowOrderTotalAmount").SettingValue.ToLower() == RequestResult.Yes;
            cs.ShowOrderDueDay = ccf.First(m => m.SettingName == "ShowOrderDueDay").SettingValue.ToLower() == RequestResult.Yes;
            //#PerformanceCalculation
            cs.PerformanceCalculationType = Int32.Parse(ccf.First(m => m.SettingName == "PerformanceCalculationType").SettingValue);
            // float.Parse uses the current culture, so the expected decimal separator depends on
            // the server's culture settings. For example, "0.5" parses as 0.5 only where the
            // separator is a period.
            cs.PerformanceCalculationRatio = float.Parse(ccf.First(m => m.SettingName == "PerformanceCalculationRatio").SettingValue);

            // The object is returned only after every lookup above has succeeded; any exception
            // raised along the way propagates to the caller.
            return cs;
        }
    }
}
