/*
 * Reads the first sheet of an Excel upload (.xls or .xlsx) into a DataTable whose columns are named
 * by the header row.
 */
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Data;
using System.IO;

namespace BookingWeb.Helper
{
    public static class ExcelHelper
    {
        public static DataTable ExcelToDatatable(Stream stream, string extension, out string errorMsg)
        {
            errorMsg = string.Empty;
            var table = new DataTable();
            try
            {
                IWorkbook workbook = extension == ".xls" ? (IWorkbook)new HSSFWorkbook(stream) : new XSSFWorkbook(stream);
                var sheet = workbook.GetSheetAt(0);
                var header = sheet.GetRow(sheet.FirstRowNum);
                if (header == null)
                {
                    return table;
                }
                var formatter = new DataFormatter();
                for (int c = 0; c < header.LastCellNum; c++)
                {
                    table.Columns.Add(formatter.FormatCellValue(header.GetCell(c)).Trim());
                }
                for (int r = sheet.FirstRowNum + 1; r <= sheet.LastRowNum; r++)
                {
                    var row = sheet.GetRow(r);
                    if (row == null)
                    {
                        continue;
                    }
                    var dataRow = table.NewRow();
                    for (int c = 0; c < table.Columns.Count; c++)
                    {
                        dataRow[c] = formatter.FormatCellValue(row.GetCell(c));
                    }
                    table.Rows.Add(dataRow);
                }
            }
            catch (Exception ex)
            {
                errorMsg = ex.Message;
            }
            return table;
        }
    }
}
