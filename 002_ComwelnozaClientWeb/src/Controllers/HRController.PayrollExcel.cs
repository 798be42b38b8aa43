/*
 * Builds a one-month payroll spreadsheet in the legacy .xls format and sends it to the browser as
 * a file download. GetPayrollExcel loads the salary records through GetEmployeeSalaryInfo and
 * writes a header row with CreateExcelTableHeader. It then writes one row per employee: name, pay
 * amounts, allowance and deduction names, income tax, six insurance columns, performance and
 * adjustment. Each row gets a shared border style through SetEntireRowCellStyle. The finished
 * workbook is written to a memory stream, rewound and returned with an Excel content type and an
 * attachment header.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Com._welnoza.ClientWeb.Common;
using Com._welnoza.ClientWeb.Database;
using Com._welnoza.ClientWeb.Models;
using Com._welnoza.ClientWeb.Utilities;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class HRController : BaseController
    {
        [Permission(PermissionNo = "P0504")]
        public ActionResult GetPayrollExcel(string MonthSn)
        {
            // A null or empty month stops the export with a plain Exception, so no empty workbook
            // is ever produced.
            if (string.IsNullOrEmpty(MonthSn))
            {
                throw new Exception();
            }

            // ToList runs the query once, so the row loop below does not query again.
            var models = GetEmployeeSalaryInfo("1", MonthSn, null).ToList();

            // The same name is used for the worksheet and, further down, for the download file
            // name.
            var workSheetName = StringResource.UserList + MonthSn;
            
            var book = new HSSFWorkbook();
            var ms = new System.IO.MemoryStream();
            var sheet = book.CreateSheet(workSheetName);
            var setting = GetCompanySettings();
            var index = 0;

            // Every header entry gets a default width of 16, and the list has one width per
            // comma-separated entry.
            var header = StringResource.PayrollExportHeader;
            var width = new List<int>();
            for (int i = 0; i < header.Split(',').Count(); i++)
            {
                width.Add(16);
            }
            // The header must have at least 14 entries, or writing width[13] throws
            // ArgumentOutOfRangeException. Columns 0, 1, 2, 5, 12 and 13 are narrowed to 10 and
            // line up with the name, net pay, base salary, income tax, performance and adjustment
            // cells written below.
            width[0] = 10;   //自訂欄寬
            width[1] = 10;   //自訂欄寬
            width[2] = 10;   //自訂欄寬
            width[5] = 10;   //自訂欄寬
            width[12] = 10;   //自訂欄寬
            width[13] = 10;   //自訂欄寬
            // The header takes row 0, and the post-increment leaves index at 1 for the first data
            // row.
            CreateExcelTableHeader(book, sheet, index++, header, ',', width, true, 10);

            // A single style object is created once and reused on every data row, so the number of
            // styles in the workbook does not grow with the number of employees.
            var cellStyle = book.CreateCellStyle();
            cellStyle.BorderTop = BorderStyle.Thin;
            cellStyle.BorderRight = BorderStyle.Thin;
            cellStyle.BorderBottom = BorderStyle.Thin;
            cellStyle.BorderLeft = BorderStyle.Thin;
            cellStyle.VerticalAlignment = VerticalAlignment.Center;
            // The newline separates several names or amounts inside one cell instead of spreading
            // them over more columns.
            var wordWarp = '\n'.ToString();
            // Fill in the data
            foreach (var paymodel in models)
            {
                var row = sheet.CreateRow(index++);
                var cellIndex = 0;
                // Cells are written in strict left-to-right order through cellIndex, so the order
                // here must match the header entries.
                row.CreateCell(cellIndex++).SetCellValue(paymodel.EmployeeName);
                
                // The amounts are written as formatted strings, so Excel stores them as text
                // cells, not numbers.
                row.CreateCell(cellIndex++).SetCellValue(NFormat.FormatWithZero(paymodel.NetPay));
                row.CreateCell(cellIndex++).SetCellValue(NFormat.FormatWithZero(paymodel.BaseSalary));
                // An employee with no allowances gets an empty string, because joining an empty
                // list yields an empty string.
                row.CreateCell(cellIndex++).SetCellValue(string.Join(wordWarp, paymodel.Allowance.Select(m => m.AllowanceName).ToList()));
                row.CreateCell(cellIndex++).SetCellValue(string.Join(wordWarp, paymodel.Deducts.Select(m => m.DeductName).ToList()));
                row.CreateCell(cellIndex++).SetCellValue(NFormat.FormatWithEmpty(paymodel.IncomeTax));

                //Medical
                var item2 = paymodel.Insurances.FirstOrDefault(m => m.InsuranceType == (int)SalaryInsuranceType.医疗保险);
                // Only the first medical entry is used. When none exists an empty cell is still
                // created, so the later columns stay aligned. Example: P = 120 and C = 300 gives
                // the inside label, 120, a newline, the outside label and 300. If only C is above
                // zero, only the outside part appears. If only P is above zero, the text ends with
                // a newline. If both are zero, the cell is empty.
                if (item2 != null)
                {
                    var amountCell = string.Empty;
                    if (item2.InsuranceAmountP > decimal.Zero)
                    {
                        amountCell += StringResource.BusinessInside + NFormat.FormatWithZero(item2.InsuranceAmountP) + wordWarp;
                    }

                    if (item2.InsuranceAmountC > decimal.Zero)
                    {
                        amountCell += StringResource.BusinessOutside + NFormat.FormatWithZero(item2.InsuranceAmountC);
                    }

                    row.CreateCell(cellIndex++).SetCellValue(amountCell);
                }
                else
                {
                    row.CreateCell(cellIndex++).SetCellValue("");
                }


                //Old age pensions
                item2 = paymodel.Insurances.FirstOrDefault(m => m.InsuranceType == (int)SalaryInsuranceType.养老保险);
                // The pension column follows the same rule as the medical column: the personal
                // part comes first, the company part second, and each part appears only when it is
                // above zero.
                if (item2 != null)
                {
                    var amountCell = string.Empty;
                    if (item2.InsuranceAmountP > decimal.Zero)
                    {
                        amountCell += StringResource.BusinessInside + NFormat.FormatWithZero(item2.InsuranceAmountP) + wordWarp;
                    }

                    if (item2.InsuranceAmountC > decimal.Zero)
                    {
                        amountCell += StringResource.BusinessOutside + NFormat.FormatWithZero(item2.InsuranceAmountC);
                    }

                    row.CreateCell(cellIndex++).SetCellValue(amountCell);
                }
                else
                {
                    row.CreateCell(cellIndex++).SetCellValue("");
                }


                //Unemployment 
                item2 = paymodel.Insurances.FirstOrDefault(m => m.InsuranceType == (int)SalaryInsuranceType.失业保险);
                if (item2 != null)
                {
                    var amountCell = string.Empty;
                    if (item2.InsuranceAmountP > decimal.Zero)
                    {
                        amountCell += StringResource.BusinessInside + NFormat.FormatWithZero(item2.InsuranceAmountP) + wordWarp;
                    }

                    if (item2.InsuranceAmountC > decimal.Zero)
                    {
                        amountCell += StringResource.BusinessOutside + NFormat.FormatWithZero(item2.InsuranceAmountC);
                    }

                    row.CreateCell(cellIndex++).SetCellValue(amountCell);
                }
                else
                {
                    row.CreateCell(cellIndex++).SetCellValue("");
                }


                //Occupational injury
                item2 = paymodel.Insurances.FirstOrDefault(m => m.InsuranceType == (int)SalaryInsuranceType.工伤保险);
                if (item2 != null)
                {
                    var amountCell = string.Empty;
                    if (item2.InsuranceAmountP > decimal.Zero)
                    {
                        amountCell += StringResource.BusinessInside + NFormat.FormatWithZero(item2.InsuranceAmountP) + wordWarp;
                    }

                    if (item2.InsuranceAmountC > decimal.Zero)
                    {
                        amountCell += StringResource.BusinessOutside + NFormat.FormatWithZero(item2.InsuranceAmountC);
                    }

                    row.CreateCell(cellIndex++).SetCellValue(amountCell);
                }
                else
                {
                    row.CreateCell(cellIndex++).SetCellValue("");
                }


                //freight
                item2 = paymodel.Insurances.FirstOrDefault(m => m.InsuranceType == (int)SalaryInsuranceType.生育保险);
                if (item2 != null)
                {
                    var amountCell = string.Empty;
                    if (item2.InsuranceAmountP > decimal.Zero)
                    {
                        amountCell += StringResource.BusinessInside + NFormat.FormatWithZero(item2.InsuranceAmountP) + wordWarp;
                    }

                    if (item2.InsuranceAmountC > decimal.Zero)
                    {
                        amountCell += StringResource.BusinessOutside + NFormat.FormatWithZero(item2.InsuranceAmountC);
                    }

                    row.CreateCell(cellIndex++).SetCellValue(amountCell);
                }
                else
                {
                    row.CreateCell(cellIndex++).SetCellValue("");
                }


                //retirement
                item2 = paymodel.Insurances.FirstOrDefault(m => m.InsuranceType == (int)SalaryInsuranceType.公积金);
                // This is the sixth and last insurance column, so the performance amount that
                // follows lands in column 12.
                if (item2 != null)
                {
                    var amountCell = string.Empty;
                    if (item2.InsuranceAmountP > decimal.Zero)
                    {
                        amountCell += StringResource.BusinessInside + NFormat.FormatWithZero(item2.InsuranceAmountP) + wordWarp;
                    }

                    if (item2.InsuranceAmountC > decimal.Zero)
                    {
                        amountCell += StringResource.BusinessOutside + NFormat.FormatWithZero(item2.InsuranceAmountC);
                    }

                    row.CreateCell(cellIndex++).SetCellValue(amountCell);
                }
                else
                {
                    row.CreateCell(cellIndex++).SetCellValue("");
                }

                row.CreateCell(cellIndex++).SetCellValue(NFormat.FormatWithEmpty(paymodel.PerformanceAmount));                
                // Any nonzero adjustment, negative ones included, is shown as name, colon and
                // amount. For example, a name of Bonus with 200 gives "Bonus:" followed by the
                // formatted 200. A zero adjustment leaves an empty cell.
                if (paymodel.AdustAmount!=decimal.Zero)
                {
                    row.CreateCell(cellIndex++).SetCellValue(paymodel.AdjustName + ":" + NFormat.FormatWithEmpty(paymodel.AdustAmount));
                }
                else
                {
                    row.CreateCell(cellIndex++).SetCellValue("");
                }
                // The style is applied only after all fourteen cells exist, so every cell in the
                // row gets the borders.
                SetEntireRowCellStyle(row, cellStyle);
            }

            // The current time is part of the name, so two exports of the same month get different
            // file names.
            var fileName =
                string.Format(StringResource.PayrollExportDocFormat, workSheetName,
                    DateTime.Now.ToString(StringResource.PayrollExportDocTimeFormat));

            // Clearing the response drops any buffered output before the attachment header is
            // added.
            Response.Clear();
            Response.ContentType = "application/vnd.ms-excel";
            Response.AppendHeader("Content-Disposition", "attachment; filename=" + fileName);
            book.Write(ms);
            // Write leaves the stream position at its end. Without rewinding, the file result
            // would stream from that point and the download would be empty.
            ms.Seek(0, System.IO.SeekOrigin.Begin);
            // The memory stream is handed to the result, which reads it from the start while
            // writing the response.
            return File(ms, "application/vnd.ms-excel");
        }
    }
}
