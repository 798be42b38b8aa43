/*
 * Reads the first worksheet of a legacy .xls workbook into a list of rows, each holding exactly
 * columnCount cell values. Rows absent from the sheet are skipped, so a list index can differ from
 * the sheet row index.
 */
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;

namespace Com._welnoza.ClientWeb.Utilities
{
    public class NPOIHelper
    {
        /// <summary>
        /// 从Excel读取
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="columnCount">因为读的规则，前面空的，后面的列按读取的数目进位</param>
        /// <returns></returns>
        public static List<List<object>> ReadFromFile(string fileName, int columnCount)
        {
            var arrays = new List<List<object>>();

            HSSFWorkbook hssfworkbook;
            // The stream is closed before the sheet is read, so every read below works on the
            // workbook already loaded here.
            using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                hssfworkbook = new HSSFWorkbook(stream);
            }
            var sheet = hssfworkbook.GetSheetAt(0);
            var ni = sheet.LastRowNum + 1;//得到行数，索引是0-based
            for (var i = 0; i < ni; i++)
            {
                var items = new List<object>();
                if (sheet.GetRow(i) != null)
                {
                    for (int j = 0; j < columnCount; j++)
                    {
                        // Missing cells, including those past the row's end, become null so that
                        // column positions stay aligned.
                        if (sheet.GetRow(i).GetCell(j) == null)
                        {
                            items.Add(null);
                        }
                        else
                        {
                            // Numbers come back as double, text as string and booleans as bool.
                            // Formula, blank, error and other cell types become null.
                            switch (sheet.GetRow(i).GetCell(j).CellType)
                            {
                                case NPOI.SS.UserModel.CellType.Numeric:
                                    items.Add(sheet.GetRow(i).GetCell(j).NumericCellValue);
                                    break;
                                case NPOI.SS.UserModel.CellType.String:
                                    items.Add(sheet.GetRow(i).GetCell(j).StringCellValue);
                                    break;
                                case NPOI.SS.UserModel.CellType.Boolean:
                                    items.Add(sheet.GetRow(i).GetCell(j).BooleanCellValue);
                                    break;
                                default:
                                    items.Add(null);
                                    break;
                            }
                        }
                    }
                    arrays.Add(items);
                }
            }
            return arrays;
        }
    }
}
