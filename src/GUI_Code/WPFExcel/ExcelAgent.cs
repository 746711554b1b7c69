/*
 * Reads a template .xls workbook with NPOI, copies one of its sheets into a target workbook, fills
 * cells, hides rows, prints the sheet and writes the target back to disk. The target workbook is
 * loaded from the file when that file already exists, and is created empty otherwise. Any sheet
 * with the same name is replaced. The calls must run in order: Open first, because it loads
 * wbTemplate; then CreateNewSheet, because it sets wbTarget, sheet and strFileName; then
 * SetCellValue, HideRows, PrintOut or Save. All of these work on the sheet made by the latest
 * CreateNewSheet.
 */
using System;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace WPFExcelReport
{
    /// <summary>
    /// Excel代理：用NPOI读写.xls文件，做原来Excel做的事
    /// </summary>
    public class ExcelAgent
    {
        public string Company;
        public string strExcelFile;
        private string strFileName;
        private HSSFWorkbook wbTemplate;
        private HSSFWorkbook wbTarget;
        /// <summary>
        /// The copy made by the latest CreateNewSheet, and every write goes to it. It stays null
        /// until then, so writing earlier throws NullReferenceException.
        /// </summary>
        private ISheet sheet;

        /// <summary>
        /// 打开模板
        /// </summary>
        public void Open(string excelFile)
        {
            // HSSFWorkbook reads the whole stream in its constructor, so the file can be closed as
            // soon as the workbook is built.
            using (FileStream fs = File.OpenRead(excelFile))
            {
                wbTemplate = new HSSFWorkbook(fs);
            }
        }

        /// <summary>
        /// 打开（或新建）文件，把模板中的表复制为新表，同名的表被替换
        /// </summary>
        public void CreateNewSheet(string fileName, string templateSheet, string sheetName, string strArg1, string strArg2)
        {
            strFileName = fileName;
            // Loading an existing file keeps its other sheets, so orders written one after another
            // collect as separate sheets in one file.
            if (File.Exists(fileName))
            {
                using (FileStream fs = File.OpenRead(fileName))
                {
                    wbTarget = new HSSFWorkbook(fs);
                }
            }
            else
            {
                wbTarget = new HSSFWorkbook();
            }
            // Removing the old sheet first means writing the same sheetName again replaces the
            // earlier copy instead of adding a second one.
            if (wbTarget.GetSheetIndex(sheetName) >= 0)
            {
                wbTarget.RemoveSheetAt(wbTarget.GetSheetIndex(sheetName));
            }
            ((HSSFSheet)wbTemplate.GetSheet(templateSheet)).CopyTo(wbTarget, sheetName, true, true);
            sheet = wbTarget.GetSheet(sheetName);
        }

        /// <summary>
        /// 写入单元格，行列从1开始；数字写成数字，其他写成文字
        /// </summary>
        public void SetCellValue(int row, int col, object value)
        {
            // Row and column numbers start at 1 and are shifted to NPOI's 0-based indexes, so (8,
            // 6) is row index 7, cell index 5. Missing rows and cells are created.
            IRow wsRow = sheet.GetRow(row - 1) ?? sheet.CreateRow(row - 1);
            ICell cell = wsRow.GetCell(col - 1) ?? wsRow.CreateCell(col - 1);
            // TypeCode SByte through Decimal covers every integer type plus Single, Double and
            // Decimal, so 12.3m is stored as the number 12.3. Bool, char, DateTime and string go
            // in as text. Null and DBNull become an empty string.
            TypeCode code = Convert.GetTypeCode(value);
            if (code >= TypeCode.SByte && code <= TypeCode.Decimal)
            {
                cell.SetCellValue(Convert.ToDouble(value));
            }
            else
            {
                cell.SetCellValue(Convert.ToString(value));
            }
        }

        /// <summary>
        /// 隐藏firstRow到lastRow行
        /// </summary>
        public void HideRows(int firstRow, int firstCol, int lastRow, int lastCol)
        {
            // Rows are created when absent, so empty rows still get hidden. If firstRow is greater
            // than lastRow, nothing is hidden.
            for (int row = firstRow; row <= lastRow; row++)
            {
                IRow wsRow = sheet.GetRow(row - 1) ?? sheet.CreateRow(row - 1);
                wsRow.ZeroHeight = true;
            }
        }

        public void PrintOut(string sheetName, int copies, bool preview)
        {
            Printer.PrintOut(sheet, copies);
        }

        public void Save(string fileName)
        {
            // File.Create overwrites the file and writes the whole target workbook, including the
            // sheets kept from the existing file.
            using (FileStream fs = File.Create(strFileName))
            {
                wbTarget.Write(fs);
            }
        }

        public void Close()
        {
            // Unsaved changes are lost. Any later call other than Open and CreateNewSheet throws
            // until those two run again.
            wbTemplate = null;
            wbTarget = null;
            sheet = null;
        }
    }
}
