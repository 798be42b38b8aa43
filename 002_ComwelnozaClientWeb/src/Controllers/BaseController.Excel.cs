/*
 * Builds styled Excel header rows and applies one cell style across a row, using NPOI.
 * CreateExcelTableHeader splits delimited header text into one bordered, centred cell per column
 * and sets the column widths. The SetEntireRowCellStyle overloads restyle a row. One styles only
 * the cells that already exist. The other creates any missing cells up to a given column count,
 * and SetExcelRowStyle simply forwards to it.
 */
using System.Collections.Generic;
using NPOI.SS.UserModel;

namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class BaseController
    {
        /// <summary>
        /// 创建Excel表头：按分隔符拆分表头文字，每列一个带细边框的单元格，并设置列宽
        /// </summary>
        /// <param name="workbook">工作簿</param>
        /// <param name="sheet">工作表</param>
        /// <param name="rowIndex">表头所在行</param>
        /// <param name="headerText">表头文字，以分隔符连接</param>
        /// <param name="separator">分隔符</param>
        /// <param name="columnWidths">列宽（字符数），与表头列一一对应</param>
        /// <param name="isBold">表头是否粗体</param>
        /// <param name="fontSize">字号</param>
        protected void CreateExcelTableHeader(IWorkbook workbook, ISheet sheet, int rowIndex, string headerText, char separator, List<int> columnWidths, bool isBold, short fontSize)
        {
            // One font and one style are created per call and shared by every header cell, so each
            // header row adds a single style to the workbook.
            var font = workbook.CreateFont();
            font.FontHeightInPoints = fontSize;
            if (isBold)
            {
                font.Boldweight = (short)FontBoldWeight.Bold;
            }
            var style = workbook.CreateCellStyle();
            style.SetFont(font);
            style.BorderTop = style.BorderRight = style.BorderBottom = style.BorderLeft = BorderStyle.Thin;
            style.Alignment = HorizontalAlignment.Center;
            style.VerticalAlignment = VerticalAlignment.Center;
            var row = sheet.CreateRow(rowIndex);
            // Each piece becomes one column; "Name|Qty|Price" split on '|' gives cells 0 to 2, and
            // empty pieces still get a cell.
            var headers = headerText.Split(separator);
            for (int i = 0; i < headers.Length; i++)
            {
                var cell = row.CreateCell(i);
                cell.SetCellValue(headers[i]);
                cell.CellStyle = style;
                // A null list, or one shorter than the headers, leaves the extra columns at their
                // default width.
                if (columnWidths != null && i < columnWidths.Count)
                {
                    // NPOI measures width in 1/256 of a character, so a width of 12 becomes 3072.
                    sheet.SetColumnWidth(i, columnWidths[i] * 256);
                }
            }
        }

        /// <summary>
        /// 为整行已有的单元格设置样式
        /// </summary>
        protected void SetEntireRowCellStyle(IRow row, ICellStyle style)
        {
            // Only cells that already exist are touched, so gaps in the row stay unstyled.
            foreach (var cell in row.Cells)
            {
                cell.CellStyle = style;
            }
        }

        /// <summary>
        /// 为整行前 columnCount 个单元格设置样式，缺少的单元格先创建（合并单元格的边框需要每个单元格都有样式）
        /// </summary>
        protected void SetEntireRowCellStyle(IRow row, ICellStyle style, int columnCount)
        {
            for (int i = 0; i < columnCount; i++)
            {
                // GetCell gives null for a cell that was never created, so one is created first
                // and every column from 0 to columnCount-1 ends up styled.
                var cell = row.GetCell(i) ?? row.CreateCell(i);
                cell.CellStyle = style;
            }
        }

        /// <summary>
        /// 为整行前 columnCount 个单元格设置样式，缺少的单元格先创建
        /// </summary>
        protected void SetExcelRowStyle(IRow row, int columnCount, ICellStyle style)
        {
            SetEntireRowCellStyle(row, style, columnCount);
        }
    }
}
