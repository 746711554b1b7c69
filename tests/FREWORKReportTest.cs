/*
 * Fills report sheets through FREWORKReport, then reopens the saved .xls at strFileName with NPOI
 * to check cell values and hidden rows. Each sheet is named by its order key, such as AM000123001.
 * The tests cover four report layouts, the overflow of components onto a second page, the colour
 * fallback, and direct printing.
 */
using System;
using System.Data;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using WPFExcelReport;
using Xunit;

public class FREWORKReportTest : IntexTest
{
    /// <summary>
    /// 像GenerateReport那样连接FREWORKData和FREWORKReport，写出一张表
    /// </summary>
    private void WriteSheet(string strABPAUFPOS, string PrintType, Action<FREWORKReport> report)
    {
        // The WBBST key comes from the first component row. If the order has no components,
        // Rows[0] throws, so the order must have at least one WBBST row.
        DataSet dsSource = m_Data.BuildData(Select(strABPAUFPOS));
        DataRow dwWBBST = dsSource.Tables["WBBST"].Rows[0];
        dicParamater["WBBAUFKRS"] = dwWBBST["WBBAUFKRS"].ToString();
        dicParamater["WBBAUFLFD"] = dwWBBST["WBBAUFLFD"].ToString();
        dicParamater["WBBAUFPOS"] = dwWBBST["WBBAUFPOS"].ToString();

        // A second FREWORKData is built from the parameters and given the fixture's connections.
        // Only its exAgent is handed on, and the report writes through it.
        FREWORKData m_DataX = new FREWORKData(dicParamater);
        m_DataX.OracleDB = m_Data.OracleDB;
        m_DataX.proxy = m_Data.proxy;
        FREWORKReport m_rpt = new FREWORKReport(dicParamater);
        m_rpt.dsSource = dsSource;
        m_rpt.PrintType = PrintType;
        m_rpt.exAgent = m_DataX.exAgent;
        report(m_rpt);
    }

    /// <summary>
    /// The sheet is returned after the stream closes, which works because the workbook is held
    /// fully in memory.
    /// </summary>
    private static ISheet ReadSheet(string sheetName)
    {
        using (FileStream fs = File.OpenRead(strFileName))
        {
            return new HSSFWorkbook(fs).GetSheet(sheetName);
        }
    }

    /// <summary>
    /// Numeric cells come back as double and every other cell as a string, so expected numbers are
    /// written as 100.0. A missing row or cell throws NullReferenceException.
    /// </summary>
    private static object Cell(ISheet sheet, int row, int col)
    {
        ICell cell = sheet.GetRow(row - 1).GetCell(col - 1);
        return cell.CellType == CellType.Numeric ? (object)cell.NumericCellValue : cell.StringCellValue;
    }

    /// <summary>
    /// A row that does not exist counts as not hidden.
    /// </summary>
    private static bool Hidden(ISheet sheet, int row)
    {
        return sheet.GetRow(row - 1) != null && sheet.GetRow(row - 1).ZeroHeight;
    }

    /// <summary>
    /// The columns hold the title, the column of the supplier name, the column of the material, and
    /// the column of WBBWBMLFDNR, where 0 means that check is skipped. The quality-control layouts
    /// move the name from 11 to 7 and the material from 16 to 12, and add column 8.
    /// </summary>
    [Theory]
    [InlineData("返修单", 11, 16, 0)]
    [InlineData("修布单", 11, 16, 0)]
    [InlineData("返修单(质检)", 7, 12, 8)]
    [InlineData("修布单(质检)", 7, 12, 8)]
    public void SheetHoldsOrderAndComponents(string strTitle, int colLSNAME1, int colMaterial, int colWBBWBMLFDNR)
    {
        WriteSheet("001", "JustExcel", m_rpt =>
        {
            if (strTitle == "返修单") m_rpt.GetFREWORKReport("EXCEL");
            if (strTitle == "修布单") m_rpt.GetFBURLINGReport("EXCEL");
            if (strTitle == "返修单(质检)") m_rpt.GetGREWORKReport("EXCEL");
            if (strTitle == "修布单(质检)") m_rpt.GetGBURLINGReport("EXCEL");
        });

        // The sheet name joins AM, 000123 and 001.
        ISheet sheet = ReadSheet("AM000123001");
        Assert.Equal(strTitle, Cell(sheet, 1, 1));
        Assert.Equal("华联纺织", Cell(sheet, 8, colLSNAME1));
        // The supplier name is expected in row 86 as well as in row 8.
        Assert.Equal("华联纺织", Cell(sheet, 86, colLSNAME1));
        Assert.Equal("ART1-RED-001", Cell(sheet, 8, 1));
        Assert.Equal("色差，重新染色", Cell(sheet, 9, 4));
        Assert.Equal("MAT-A", Cell(sheet, 8, colMaterial));
        Assert.Equal("S001", Cell(sheet, 11, 1));
        // 100.0 is a numeric cell because SetCellValue stores the decimal quantity as a number.
        Assert.Equal(100.0, Cell(sheet, 11, 6));
        Assert.Equal("S002", Cell(sheet, 12, 1));
        Assert.Equal(12.3, Cell(sheet, 12, 6));
        // "7" is text because WBBST stores it as the string '7'.
        if (colWBBWBMLFDNR > 0) Assert.Equal("7", Cell(sheet, 11, colWBBWBMLFDNR));
        // With two components, row 26 stays visible, and row 27 through at least row 200 are
        // hidden.
        Assert.False(Hidden(sheet, 26));
        Assert.True(Hidden(sheet, 27));
        Assert.True(Hidden(sheet, 200));
    }

    [Fact]
    public void ComponentsBeyondFortyGoToTheSecondPage()
    {
        // The seeded components are replaced by 45 rows, S1 to S45, each metre row holding 1000.
        Execute("DELETE FROM WBBST");
        for (int i = 1; i <= 45; i++)
        {
            Execute("INSERT INTO WBBST VALUES ('00', 'AM', '000123', '001', @p0, 'M', 1000, 'MAT-A', '', '')", "S" + i);
        }

        WriteSheet("001", "JustExcel", m_rpt => m_rpt.GetFREWORKReport("EXCEL"));

        ISheet sheet = ReadSheet("AM000123001");
        // S11 at row 11, column 8, and S40 at row 20, column 22, fit ten rows (11 to 20) per
        // column block on the first page. S41 then starts the second page at row 37.
        Assert.Equal("S11", Cell(sheet, 11, 8));
        Assert.Equal("S40", Cell(sheet, 20, 22));
        Assert.Equal("S41", Cell(sheet, 37, 1));
        Assert.Equal("MAT-A", Cell(sheet, 34, 16));
        // Because the second page is in use, hiding starts at row 53 instead of row 27.
        Assert.False(Hidden(sheet, 52));
        Assert.True(Hidden(sheet, 53));
    }

    [Fact]
    public void ColourIsTheDescriptionOrElseThePattern()
    {
        // Position 002 needs a component row, or WriteSheet's Rows[0] would throw.
        Execute("INSERT INTO WBBST VALUES ('00', 'AM', '000123', '002', 'S004', 'M', 1000, 'MAT-A', '', '')");

        WriteSheet("001", "JustExcel", m_rpt => m_rpt.GetFREWORKReport("EXCEL"));
        // Both sheets end up in one file, because CreateNewSheet reopens the existing file.
        WriteSheet("002", "JustExcel", m_rpt => m_rpt.GetFREWORKReport("EXCEL"));

        Assert.Equal("大红", Cell(ReadSheet("AM000123001"), 8, 6));
        Assert.Equal("大红", Cell(ReadSheet("AM000123001"), 86, 6));
        // Position 002 has no SDDAT description, so its pattern text "蓝花" is expected as the
        // colour.
        Assert.Equal("蓝花", Cell(ReadSheet("AM000123002"), 8, 6));
    }

    [Fact]
    public void DirectPrintSendsTheSheetToThePrinterAndSaves()
    {
        // The Printer stub writes to Console.Out. The original writer is restored in finally, so a
        // failing test does not leave later output going into this StringWriter.
        StringWriter swPrinter = new StringWriter();
        TextWriter twConsole = Console.Out;
        Console.SetOut(swPrinter);
        try
        {
            WriteSheet("001", "DirectPrint", m_rpt => m_rpt.GetFREWORKReport("EXCEL"));
        }
        finally
        {
            Console.SetOut(twConsole);
        }

        Assert.Contains("Printer: AM000123001, 1 copies", swPrinter.ToString());
        // Direct printing still saves the file.
        Assert.Equal("S001", Cell(ReadSheet("AM000123001"), 11, 1));
    }
}
