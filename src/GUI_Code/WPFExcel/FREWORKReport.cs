/*
 * Builds rework-order Excel sheets from the inherited DataSet. Each public Get…Report method opens
 * the template, creates a sheet named from the order keys, and fills it from two tables: ABPOS for
 * the header fields and WBBST for the component and quantity grid. It then prints, saves, closes
 * and launches Excel, each step depending on PrintType. The dictionary constructor must be used,
 * because it sets the order keys, company and template path that every Get method reads. The F
 * layout holds four grid columns and 40 entries per page; the G layout holds three columns and 30
 * entries per page, plus a position number; both assume 26-row page blocks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using ReflectionStudio.Core.Events;

namespace WPFExcelReport
{
    //材料回修单
    class FREWORKReport : BaseReport
    {
        #region Variabls
        /// <summary>
        /// Order key parts; KRS and LFD name the output workbook, and all three name the sheet.
        /// </summary>
        private string WBBAUFKRS;
        private string WBBAUFLFD;
        private string WBBAUFPOS;
        private string WBBALIEFSCH;
        private string WBBTAX;
        private string DocType;
        private string strCompany;

        /// <summary>
        /// Template workbook path, opened by every Get…Report method.
        /// </summary>
        private string strExcelFile;
        private string VKAUFNum = "";
        private string CellName = "";
        private string CellValue = "";
        private string orderComments = "备注：";
        public string Customer = "";
        public string Address = "";
        private string DateCurrent = "";
        /// <summary>
        /// Chooses the action around saving: "DirectPrint" prints before the save, "OpenExcel"
        /// launches Excel after the close, and any other value only saves.
        /// </summary>
        public string PrintType = "JustExcel";
        /// <summary>
        /// 版纹VV06数组
        /// </summary>
        public System.Collections.ArrayList listVV06;
        /// <summary>
        /// 枚丝颜色
        /// </summary>
        public System.Collections.ArrayList ListColor; 
        public System.Collections.ArrayList listBatchNo;
        #endregion

        #region PROPERTY

        #endregion

        public FREWORKReport()
        {
        }

        /// <summary>
        /// The Dictionary indexer throws KeyNotFoundException if any of the six keys is missing,
        /// and a null value throws on ToString.
        /// </summary>
        public FREWORKReport(System.Collections.Generic.Dictionary<string, object> dicParamater)
            : base(dicParamater)
        {
            this.WBBAUFKRS = dicParamater["WBBAUFKRS"].ToString().Trim();
            this.WBBAUFLFD = dicParamater["WBBAUFLFD"].ToString().Trim();
            this.WBBAUFPOS = dicParamater["WBBAUFPOS"].ToString().Trim();
            this.DocType = dicParamater["DocType"].ToString().Trim();
            this.strCompany = dicParamater["Company"].ToString().Trim();
            this.strExcelFile = dicParamater["ExcelFile"].ToString().Trim();
            // Month and day are not zero-padded, so month 3, day 5 gives 3月5日.
            this.DateCurrent = DateTime.Now.Year.ToString() + "年" + DateTime.Now.Month.ToString() + "月" + DateTime.Now.Day.ToString() + "日";
        }

        /// <summary>
        /// Lays the WBBST rows into a grid of four blocks, each seven columns wide, with ten
        /// entries per column block, so 40 entries fit on each 26-row page.
        /// </summary>
        private void FillInWBBST(DataTable dtSource)
        {
            try
            {
                string strWBBSTKNR = "";//组件号
                string strQTY = "";//数量
                string strMaterial = "";
                int i = 0;
                // j is the row just before the first data row; k is the first data row of the
                // current page; rowPage is the page height.
                int j = 10;
                int Col = 1;
                int Page = 0;
                int row1 = 0;
                int rowPage = 26;
                int k = 11;
                i = j;
                bool FirstMaterial = true;
                decimal tmpDQUANTITY = 0;
                foreach (DataRow dwWBBST in dtSource.Rows)
                {
                    strMaterial = dwWBBST["WBBDPART"].ToString().Trim();
                    strWBBSTKNR = dwWBBST["WBBSTKNR"].ToString().Trim();
                    strQTY = dwWBBST["QTY"].ToString();
                    // Convert.ToDecimal parses with the current culture; an empty or DBNull QTY
                    // throws FormatException, which ends the loop and also skips HideNullRows.
                    tmpDQUANTITY = Math.Round(Convert.ToDecimal(strQTY), 1);
                    i = i + 1;
                    // A column block holds rows k to k+9; reaching k+10 moves to the next block,
                    // seven columns to the right.
                    if (i - k == 10)
                    {
                        i = k;
                        Col = Col + 7;
                        row1 = row1 + 1;
                        // After the fourth block the grid moves to the next page. For example,
                        // entry 41 lands at i = 1*26+10+1 = 37, column 1.
                        if (row1 == 4)
                        {
                            row1 = 0;
                            Page = Page + 1;
                            i = Page * rowPage + j + 1;
                            k = i;
                            Col = 1;
                            // Each new page gets a material heading three rows above its first
                            // entry, in column 16, taken from the row that opens that page.
                            exAgent.SetCellValue(i - 3, Col + 15, strMaterial);
                        }
                    }
                    // The first page's heading comes from the first row, written at row 8, column
                    // 16.
                    if (row1 == 0 && FirstMaterial)
                    {
                        exAgent.SetCellValue(i - 3, Col + 15, strMaterial);
                        FirstMaterial = false;
                    }
                    exAgent.SetCellValue(i, Col, strWBBSTKNR);
                    // The quantity, rounded to one decimal, goes five columns right of the
                    // component number.
                    exAgent.SetCellValue(i, Col + 5, tmpDQUANTITY);
                }
                // Page is the index of the last page used, so the rows after it get hidden.
                HideNullRows(Page);
            }
            catch (Exception ex)
            {
                // Errors are only logged, so the caller still saves whatever was written.
                Tracer.Error(ex.StackTrace, ex);
            }
        }

        /// <summary>
        /// 雕刻货样卡门幅
        /// </summary>
        /// <param name="dtSource"></param>
        private void FillInABPOS(DataTable dtSource)
        {
            try
            {
                // Each row overwrites the same cells, so with several ABPOS rows the last one's
                // values remain; an empty table leaves the header cells untouched.
                foreach (DataRow dwABPOS in dtSource.Rows)
                {
                    //填入客户面料代码
                    CellValue = dwABPOS["LSNAME1"].ToString().Trim();
                    // Rows 8, 34, 60 and 86 are 26 apart, so each value repeats on all four page
                    // blocks.
                    exAgent.SetCellValue(8, 11, CellValue);
                    exAgent.SetCellValue(34, 11, CellValue);
                    exAgent.SetCellValue(60, 11, CellValue);
                    exAgent.SetCellValue(86, 11, CellValue);
                    //填入成品代码
                    CellValue = dwABPOS["ARTICLE"].ToString().Trim();
                    exAgent.SetCellValue(8, 1, CellValue);
                    exAgent.SetCellValue(34, 1, CellValue);
                    exAgent.SetCellValue(60, 1, CellValue);
                    exAgent.SetCellValue(86, 1, CellValue);
                    //填入客户布样号
                    CellValue = dwABPOS["ABKKDAUFTNR"].ToString().Trim();
                    exAgent.SetCellValue(8, 20, CellValue);
                    exAgent.SetCellValue(34, 20, CellValue);
                    exAgent.SetCellValue(60, 20, CellValue);
                    exAgent.SetCellValue(86, 20, CellValue);
                    //填入客户合约号
                    CellValue = dwABPOS["ABKKDZEICH"].ToString().Trim();
                    exAgent.SetCellValue(8, 25, CellValue);
                    exAgent.SetCellValue(34, 25, CellValue);
                    exAgent.SetCellValue(60, 25, CellValue);
                    exAgent.SetCellValue(86, 25, CellValue);
                    //填入预算单号
                    CellValue = dwABPOS["ORDERNO"].ToString().Trim();
                    // Order number and print date sit at rows 4 and 5 of each page block.
                    exAgent.SetCellValue(4, 23, CellValue);
                    exAgent.SetCellValue(30, 23, CellValue);
                    exAgent.SetCellValue(56, 23, CellValue);
                    exAgent.SetCellValue(82, 23, CellValue);

                    // ToShortDateString follows the current culture's date format.
                    CellValue = DateTime.Today.ToShortDateString();
                    exAgent.SetCellValue(5, 23, CellValue);
                    exAgent.SetCellValue(31, 23, CellValue);
                    exAgent.SetCellValue(57, 23, CellValue);
                    exAgent.SetCellValue(83, 23, CellValue);

                    //填入颜色
                    CellValue = dwABPOS["COLORDES"].ToString().Trim();
                    // An empty COLORDES falls back to ABPBESCHICH.
                    if (CellValue == "")
                    {
                        CellValue = dwABPOS["ABPBESCHICH"].ToString().Trim();
                    }
                    exAgent.SetCellValue(8, 6, CellValue);
                    exAgent.SetCellValue(34, 6, CellValue);
                    exAgent.SetCellValue(60, 6, CellValue);
                    exAgent.SetCellValue(86, 6, CellValue);

                    // Each run of seven spaces is removed; shorter runs stay.
                    CellValue = dwABPOS["REASON"].ToString().Trim().Replace("       ", "");
                    exAgent.SetCellValue(9, 4, CellValue);
                    exAgent.SetCellValue(35, 4, CellValue);
                    exAgent.SetCellValue(61, 4, CellValue);
                    exAgent.SetCellValue(87, 4, CellValue);
                }
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }

        }
        //雕刻无缝套卡门幅
        private void FillInGABPOS(DataTable dtSource)
        {
            try
            {
                // Same repetition over the four page blocks as FillInABPOS, but with the
                // G-template columns 7, 17 and 22 and no color field.
                foreach (DataRow dwABPOS in dtSource.Rows)
                {
                    //填入客户面料代码
                    CellValue = dwABPOS["LSNAME1"].ToString().Trim();
                    exAgent.SetCellValue(8, 7, CellValue);
                    exAgent.SetCellValue(34, 7, CellValue);
                    exAgent.SetCellValue(60, 7, CellValue);
                    exAgent.SetCellValue(86, 7, CellValue);
                    //填入成品代码
                    CellValue = dwABPOS["ARTICLE"].ToString().Trim();
                    exAgent.SetCellValue(8, 1, CellValue);
                    exAgent.SetCellValue(34, 1, CellValue);
                    exAgent.SetCellValue(60, 1, CellValue);
                    exAgent.SetCellValue(86, 1, CellValue);
                    //填入客户布样号
                    CellValue = dwABPOS["ABKKDAUFTNR"].ToString().Trim();
                    exAgent.SetCellValue(8, 17, CellValue);
                    exAgent.SetCellValue(34, 17, CellValue);
                    exAgent.SetCellValue(60, 17, CellValue);
                    exAgent.SetCellValue(86, 17, CellValue);
                    //填入客户合约号
                    CellValue = dwABPOS["ABKKDZEICH"].ToString().Trim();
                    exAgent.SetCellValue(8, 22, CellValue);
                    exAgent.SetCellValue(34, 22, CellValue);
                    exAgent.SetCellValue(60, 22, CellValue);
                    exAgent.SetCellValue(86, 22, CellValue);
                    //填入预算单号
                    CellValue = dwABPOS["ORDERNO"].ToString().Trim();
                    exAgent.SetCellValue(4, 22, CellValue);
                    exAgent.SetCellValue(30, 22, CellValue);
                    exAgent.SetCellValue(56, 22, CellValue);
                    exAgent.SetCellValue(82, 22, CellValue);

                    CellValue = DateTime.Today.ToShortDateString();
                    exAgent.SetCellValue(5, 22, CellValue);
                    exAgent.SetCellValue(31, 22, CellValue);
                    exAgent.SetCellValue(57, 22, CellValue);
                    exAgent.SetCellValue(83, 22, CellValue);

                    // Reason text is cleaned and placed the same way as in FillInABPOS.
                    CellValue = dwABPOS["REASON"].ToString().Trim().Replace("       ", "");
                    exAgent.SetCellValue(9, 4, CellValue);
                    exAgent.SetCellValue(35, 4, CellValue);
                    exAgent.SetCellValue(61, 4, CellValue);
                    exAgent.SetCellValue(87, 4, CellValue);
                }
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }

        }

        //雕刻无缝套卡材料
        private void FillInGWBBST(DataTable dtSource)
        {
            // G layout: three blocks, each nine columns wide, ten entries per column block, so 30
            // entries fit on each 26-row page.
            try
            {
                string strWBBSTKNR = "";//组件号
                string strQTY = "";//数量
                string strMaterial = "";
                string strWBBWBMLFDNR="";//位置号
                int i = 0;
                int j = 10;
                int Col = 1;
                int Page = 0;
                int row1 = 0;
                int rowPage = 26;
                int k = 11;
                i = j;
                bool FirstMaterial = true;
                decimal tmpDQUANTITY = 0;
                foreach (DataRow dwWBBST in dtSource.Rows)
                {
                    strMaterial = dwWBBST["WBBDPART"].ToString().Trim();
                    strWBBSTKNR = dwWBBST["WBBSTKNR"].ToString().Trim();
                    strWBBWBMLFDNR = dwWBBST["WBBWBMLFDNR"].ToString().Trim();
                    strQTY = dwWBBST["QTY"].ToString();
                    // Same culture-dependent parse as FillInWBBST; a bad QTY ends the fill early.
                    tmpDQUANTITY = Math.Round(Convert.ToDecimal(strQTY), 1);
                    i = i + 1;
                    if (i - k == 10)
                    {
                        i = k;
                        // Blocks start at columns 1, 10 and 19.
                        Col = Col + 9;
                        row1 = row1 + 1;
                        // Entry 31 reaches the end of the third block and moves to page 1: i = 37,
                        // column 1, with its heading at row 34, column 12.
                        if (row1 == 3)
                        {
                            row1 = 0;
                            Page = Page + 1;
                            i = Page * rowPage + j + 1;
                            k = i;
                            Col = 1;
                            exAgent.SetCellValue(i - 3, Col + 11, strMaterial);
                        }
                    }
                    if (row1 == 0 && FirstMaterial)
                    {
                        // The first page's heading goes at row 8, column 12.
                        exAgent.SetCellValue(i - 3, Col + 11, strMaterial);
                        FirstMaterial = false;
                    }
                    exAgent.SetCellValue(i, Col, strWBBSTKNR);
                    exAgent.SetCellValue(i, Col + 5, tmpDQUANTITY);
                    // The quantity goes at Col+5 and the position number at Col+7, within the
                    // nine-column block.
                    exAgent.SetCellValue(i, Col + 7, strWBBWBMLFDNR);
                }
                HideNullRows(Page);
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }
        /// <summary>
        /// Targets the first row after the last used 26-row block: pages 0 gives row 27, pages 1
        /// gives row 53.
        /// </summary>
        private void HideNullRows(int pages)
        {
            try
            {
                exAgent.HideRows((pages + 1) * 26 + 1, 1, 200, 999);
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }

        /// <summary>
        /// Fills the F layout, then runs the shared print, save, close and open sequence.
        /// </summary>
        public void GetFREWORKReport(string fileType)
        {
            #region variables
            string excelFilename;
            string strFileName = "";
            string sheetName = "";
            string strRelativePath = "FREWORK";
            #endregion

            // Only "EXCEL" opens the template and fills it.
            switch (fileType)
            {
                case "EXCEL":
                    excelFilename = strExcelFile;
                    exAgent.Open(excelFilename);
                    exAgent.Company = strCompany;
                    exAgent.strExcelFile = strExcelFile;
                    // The workbook name omits WBBAUFPOS, while the sheet name includes it.
                    strFileName = "C:\\intex.w\\Report\\回修单\\" + WBBAUFKRS + WBBAUFLFD+ ".xls";
                    sheetName = WBBAUFKRS + WBBAUFLFD + WBBAUFPOS;
                    exAgent.CreateNewSheet(strFileName, strRelativePath, sheetName, "", "");
                    // The header fills first; the grid follows, and it hides unused page rows
                    // itself.
                    FillInABPOS(dsSource.Tables["ABPOS"]);//保修书表身
                    FillInWBBST(dsSource.Tables["WBBST"]);//组件材料
                    break;
            }

            // This block runs for any fileType, not only "EXCEL".
            if (exAgent != null)
            {
                // Printing happens before Save and Close.
                if (PrintType == "DirectPrint")
                {
                    exAgent.PrintOut("Shee1", 1, false);
                }
                exAgent.Save("");
                exAgent.Close();
                // Excel is launched only after Close, with the workbook path built above.
                if (PrintType == "OpenExcel")
                {
                    Process.Start("EXCEL.EXE", strFileName);
                }
            }
        }

        /// <summary>
        /// 针织卷材回修单
        /// </summary>
        /// <param name="fileType"></param>
        public void GetFBURLINGReport(string fileType)
        {
            #region variables
            string excelFilename;
            string strFileName = "";
            string sheetName = "";
            string strRelativePath = "FBURLING";
            #endregion

            // Same flow as GetFREWORKReport, with F fillers, but uses template section "FBURLING".
            switch (fileType)
            {
                case "EXCEL":
                    excelFilename = strExcelFile;
                    exAgent.Open(excelFilename);
                    exAgent.Company = strCompany;
                    exAgent.strExcelFile = strExcelFile;
                    strFileName = "C:\\intex.w\\Report\\回修单\\" + WBBAUFKRS + WBBAUFLFD+ ".xls";
                    sheetName = WBBAUFKRS + WBBAUFLFD + WBBAUFPOS;
                    exAgent.CreateNewSheet(strFileName, strRelativePath, sheetName, "", "");
                    FillInABPOS(dsSource.Tables["ABPOS"]);//保修书表身
                    FillInWBBST(dsSource.Tables["WBBST"]);//组件材料
                    break;
            }

            if (exAgent != null)
            {
                if (PrintType == "DirectPrint")
                {
                    exAgent.PrintOut("Shee1", 1, false);
                }
                exAgent.Save("");
                exAgent.Close();
                if (PrintType == "OpenExcel")
                {
                    Process.Start("EXCEL.EXE", strFileName);
                }
            }
        }

        //雕刻无缝套卡
        public void GetGREWORKReport(string fileType)
        {
            #region variables
            string excelFilename;
            string strFileName = "";
            string sheetName = "";
            string strRelativePath = "GREWORK";
            #endregion

            // Same flow as GetFREWORKReport, but uses the G fillers and template section
            // "GREWORK".
            switch (fileType)
            {
                case "EXCEL":
                    excelFilename = strExcelFile;
                    exAgent.Open(excelFilename);
                    exAgent.Company = strCompany;
                    exAgent.strExcelFile = strExcelFile;
                    strFileName = "C:\\intex.w\\Report\\回修单\\" + WBBAUFKRS + WBBAUFLFD+ ".xls";
                    sheetName = WBBAUFKRS + WBBAUFLFD + WBBAUFPOS;
                    exAgent.CreateNewSheet(strFileName, strRelativePath, sheetName, "", "");
                    FillInGABPOS(dsSource.Tables["ABPOS"]);//保修书表身
                    FillInGWBBST(dsSource.Tables["WBBST"]);//组件材料
                    break;
            }

            if (exAgent != null)
            {
                if (PrintType == "DirectPrint")
                {
                    exAgent.PrintOut("Shee1", 1, false);
                }
                exAgent.Save("");
                exAgent.Close();
                if (PrintType == "OpenExcel")
                {
                    Process.Start("EXCEL.EXE", strFileName);
                }
            }
        }
        //雕刻卷材
        public void GetGBURLINGReport(string fileType)
        {
            #region variables
            string excelFilename;
            string strFileName = "";
            string sheetName = "";
            string strRelativePath = "GBURLING";
            #endregion

            // Same flow as GetGREWORKReport, but uses template section "GBURLING".
            switch (fileType)
            {
                case "EXCEL":
                    excelFilename = strExcelFile;
                    exAgent.Open(excelFilename);
                    exAgent.Company = strCompany;
                    exAgent.strExcelFile = strExcelFile;
                    strFileName = "C:\\intex.w\\Report\\回修单\\" + WBBAUFKRS + WBBAUFLFD+ ".xls";
                    sheetName = WBBAUFKRS + WBBAUFLFD + WBBAUFPOS;
                    exAgent.CreateNewSheet(strFileName, strRelativePath, sheetName, "", "");
                    FillInGABPOS(dsSource.Tables["ABPOS"]);//保修书表身
                    FillInGWBBST(dsSource.Tables["WBBST"]);//组件材料
                    break;
            }

            if (exAgent != null)
            {
                if (PrintType == "DirectPrint")
                {
                    exAgent.PrintOut("Shee1", 1, false);
                }
                exAgent.Save("");
                exAgent.Close();
                if (PrintType == "OpenExcel")
                {
                    Process.Start("EXCEL.EXE", strFileName);
                }
            }
        }
    }

}
