/*
 * Drives a WPF document for rework orders. SetUp takes the Oracle connection, parameter set and
 * service proxy from a shared dictionary and hands them to a FREWORKData instance. The update
 * button first builds empty ABPOS and WBBST tables in setUI from zero-row queries, then fills
 * setUI with the order positions returned by LoadABPOS. Selecting a grid row loads that position's
 * WBBST rows and keeps a key row in dwWBBST. Each report path feeds dwWBBST through BuildData,
 * writes the order key into the shared dictionary and passes the built data to a FREWORKReport,
 * and the paths differ only in the report method they call.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Data;
using System.Data.OracleClient;
using Microsoft.Win32;

using ReflectionStudio.Components.UserControls;
using ReflectionStudio.Core.Helpers;
using ReflectionStudio.Core.Events;

namespace WPFExcelReport
{
    /// <summary>
    /// FREWORK.xaml 的交互逻辑 继承DocumentBase类
    /// </summary>
    public partial class FREWORK : DocumentBase
    {
        #region Varibles

        /// <summary>
        /// Starting value only: SetUp and InitDataBinding each replace it with a command created
        /// from OracleDB.
        /// </summary>
        public OracleCommand orlReadCommand = new OracleCommand();
        //建立窗体的全局连接
        public OracleConnection OracleDB;
        /// <summary>
        /// Taken from dicParamater["proxy"] in SetUp and handed to both FREWORKData instances.
        /// </summary>
        public ObvezoReptServBLClient proxy;

        //全局参数
        private Dictionary<string, object> dicParamater;

        //定义这张报表的数据集
        public DataSet dsResult = new DataSet();

        //定义模型
        FREWORKData m_Data;
        /// <summary>
        /// Built anew for each report request, after the order key has been written into
        /// dicParamater; only its exAgent is used, and it is passed on to the report.
        /// </summary>
        FREWORKData m_DataX;


        //定义其他类
        public DataRow dwABPOS;
        /// <summary>
        /// Key row set by ReloadWBBST from the selected ABPOS row, carrying WBBAUFKRS, WBBAUFLFD
        /// and WBBAUFPOS; it is the input of every BuildData call and stays null until a grid row
        /// is selected.
        /// </summary>
        public DataRow dwWBBST;
        //由上一个界面传递进来的参数
        public DataSet dsParamaters;

        //自定义打印类
        FREWORKReport m_rpt = null;
        //界面初始化参数
        public DataSet setUI = new DataSet();

        #endregion

        #region 构造以及初始

        public FREWORK()
        {
            InitializeComponent();

            //设置Document的Text
            Name = "返修单";
        }

        /// <summary>
        /// 由父类的OnFilesSelectionChanged事件进行调用，进行参数等的初始化操作
        /// </summary>
        /// <param name="dicParamater"></param>
        public override void SetUp(Dictionary<string, object> dicParamater)
        {
            // Runs after the constructor, so the dictionary must already hold "OracleDB",
            // "dsParamaters" and "proxy"; a missing key throws KeyNotFoundException here.
            base.SetUp(dicParamater);
            InitializeComponent();
            this.dicParamater = dicParamater;

            //初始化连接
            OracleDB = (OracleConnection)dicParamater["OracleDB"];
            dsParamaters = (DataSet)dicParamater["dsParamaters"];
            proxy = (ObvezoReptServBLClient)dicParamater["proxy"];
            orlReadCommand = OracleDB.CreateCommand();
            orlReadCommand.Parameters.Add("OrdNum", OracleType.NVarChar).Value = "";

            //数据层
            m_Data = new FREWORKData();
            // The parameterless FREWORKData constructor takes no dictionary, so connection and
            // proxy must be set here before LoadABPOS, GetWBBST or BuildData can run.
            m_Data.OracleDB = OracleDB;
            m_Data.proxy = proxy;
        }


        /// <summary>
        /// 绑定界面数据源
        /// </summary>
        private void InitDataBinding()
        {
            // Creates the tables only when absent, so repeated update clicks reuse the same setUI
            // tables.
            if (!setUI.Tables.Contains("ABPOS")) setUI.Tables.Add("ABPOS");
            if (!setUI.Tables.Contains("WBBST")) setUI.Tables.Add("WBBST");

            #region 读取ABPOS数据
            orlReadCommand = OracleDB.CreateCommand();
            // RowNum<1 matches no row, so this returns only the column layout; importing it gives
            // setUI an empty ABPOS table the grid can bind to before real rows arrive.
            orlReadCommand.CommandText = "SELECT D.LSNAME1,B.ABPAUFKRS||'-'||TO_NUMBER(B.ABPAUFLFD)||'-'||TO_NUMBER(B.ABPAUFPOS) AS ORDERNO, " +
                " A.ABKKDAUFTNR,A.ABKKDZEICH,C.HRNNAME,B.ABPAUFKRS,B.ABPAUFLFD,B.ABPAUFPOS,B.ABPBESCHICH, B.ABPWAKZ, " +
                " TRIM(B.ABPART)||'-'||TRIM(B.ABPFARBE)||'-'||B.ABPVAR AS ARTICLE,B.ABPSOLLMENGE1/100 AS QTY,'' AS REASON " +
                " FROM ABKOPF A,ABPOS B,HRSTAMM C,LIEFDAT D " +
                " WHERE A.ABKMANDANT = B.ABPMANDANT AND A.ABKAUFKRS = B.ABPAUFKRS " +
                " AND A.ABKAUFLFD = B.ABPAUFLFD AND A.ABKMANDANT = C.HRMANDANT " +
                " AND A.ABKARTSB = C.HRBENID AND B.ABPMANDANT = D.LSMANDANT " +
                " AND B.ABPLIEFNR = D.LSLIEFNR AND A.ABKAUFART = 'AM'" +
                "AND RowNum<1 ";
            dsResult = m_Data.Connect2Proxy(orlReadCommand);
            if (dsResult.Tables.Count > 0)
            {
                // Renamed so ImportDataTable files it under ABPOS, the name the selection handler
                // skips when clearing.
                dsResult.Tables[0].TableName = "ABPOS";
                foreach (DataTable dt in dsResult.Tables)
                {
                    setUI = m_Data.ImportDataTable(setUI, dt);
                }
            }
            #endregion

            #region 读取WBBST数据
            //读取WBBST数据
            orlReadCommand.CommandText = "SELECT A.WBBSTKNR,ROUND(DECODE(A.WBBWAKZ,'F',A.WBBISTKLG/1000/0.9144,A.WBBISTKLG/1000),1) AS QTY, " +
                " A.WBBDPART, A.WBBBEM,A.WBBAUFKRS,A.WBBAUFLFD,A.WBBAUFPOS " +
                " FROM WBBST A WHERE RowNum<1 ";
            // Reuses the same command with new text; this statement has no parameters and also
            // returns no rows, giving the WBBST layout.
            dsResult = m_Data.Connect2Proxy(orlReadCommand);
            if (dsResult.Tables.Count > 0)
            {
                dsResult.Tables[0].TableName = "WBBST";
                foreach (DataTable dt in dsResult.Tables)
                {
                    setUI = m_Data.ImportDataTable(setUI, dt);
                }
            }
            #endregion

            //数据绑定
            setUI.AcceptChanges();
            ABPOSDataGrid.DataContext = setUI;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 数据集改变，绑定数据源
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing runs before the AddedItems check, so a deselection still empties the WBBST
            // detail rows.
            foreach (DataTable dt in setUI.Tables)
            {
                if (dt.TableName != "ABPOS") { dt.Clear(); }
            }
            setUI.AcceptChanges();

            DataRowView aSelectedItem;
            try
            {
                if (e.AddedItems.Count == 0) return;
                // If the selected item is not a DataRowView, the cast yields null and the next
                // line throws; the catch below logs it.
                aSelectedItem = e.AddedItems[0] as DataRowView;
                dwABPOS = aSelectedItem.Row;
                // ORDERNO is built by the query as ABPAUFKRS-ABPAUFLFD-ABPAUFPOS with the last two
                // converted to numbers.
                txtORDER.Text = dwABPOS["ORDERNO"].ToString();

                //绑定返修单明细
                ReloadWBBST(dwABPOS);
            }
            catch (Exception Err)
            {
                Tracer.Error(Err.StackTrace,Err);
            }
        }

        /// <summary>
        /// 加载返修单子表
        /// </summary>
        /// <param name="dwABPOS"></param>
        private void ReloadWBBST(DataRow dwABPOS)
        {
            // Clone copies WBBST's columns but no rows, so the key row is added to a separate
            // table and setUI gains no row.
            dwWBBST = setUI.Tables["WBBST"].Clone().Rows.Add();
            dwWBBST["WBBAUFKRS"] = dwABPOS["ABPAUFKRS"];
            dwWBBST["WBBAUFLFD"] = dwABPOS["ABPAUFLFD"];
            dwWBBST["WBBAUFPOS"] = dwABPOS["ABPAUFPOS"];

            DataSet dsSource = m_Data.GetWBBST(dwWBBST);
            // Merge adds to the existing table, so clearing first keeps rows of the previously
            // selected position from staying in the list.
            setUI.Tables["WBBST"].Clear();
            setUI.Merge(dsSource);

            listWBBST.DataContext = setUI;

        }

        #endregion

        #region 打印=========================================
        private void btnQuery_Click(object sender, EventArgs e)
        {
            string PrintType = "JustExcel";
            GenerateReport(PrintType);
        }

        /// <summary>
        /// Shared report path used by the query button ("JustExcel") and the print button
        /// ("DirectPrint").
        /// </summary>
        private void GenerateReport(string PrintType)
        {
            try
            {
                // This local is the first WBBST row of the built data; the field this.dwWBBST is
                // the selection key used as input.
                DataRow dwWBBST;
                DataSet dsSource = new DataSet();
                // With no selection this.dwWBBST is null; GetABPOS and GetWBBST log their own
                // errors and return sets without a WBBST table, so the next line throws and the
                // catch below logs it.
                dsSource = m_Data.BuildData(this.dwWBBST);
                // A position with no WBBST rows produces no report.
                if (dsSource.Tables["WBBST"].Rows.Count > 0)
                {
                    dwWBBST = dsSource.Tables["WBBST"].Rows[0];
                    // Writes into the dictionary received in SetUp; FREWORKData and FREWORKReport
                    // built next read the key from it.
                    dicParamater["WBBAUFKRS"] = dwWBBST["WBBAUFKRS"].ToString();
                    dicParamater["WBBAUFLFD"] = dwWBBST["WBBAUFLFD"].ToString();
                    dicParamater["WBBAUFPOS"] = dwWBBST["WBBAUFPOS"].ToString();

                    m_DataX = new FREWORKData(dicParamater);
                    m_DataX.OracleDB = OracleDB;
                    m_DataX.proxy = proxy;
                    m_rpt = new FREWORKReport(dicParamater);
                    m_rpt.dsSource = dsSource;
                    m_rpt.PrintType = PrintType;
                    m_rpt.exAgent = m_DataX.exAgent;
                    // Report output is chosen by PrintType; the "EXCEL" argument is the same in
                    // every path.
                    m_rpt.GetFREWORKReport("EXCEL");
                }
            }
            catch (Exception Err)
            {
                Tracer.Error(Err.StackTrace,Err);
            }
        }

        /// <summary>
        /// Order matters: InitDataBinding creates the tables and grid binding, then setUI.Clear
        /// empties all rows while keeping the schema before the full list is merged in.
        /// </summary>
        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Wraps the whole read in a LongOperation for the duration of the queries.
                using (LongOperation op = new LongOperation(this, "读取符合条件的记录"))
                {
                    DataSet ds = new DataSet();

                    InitDataBinding();
                    ds = m_Data.LoadABPOS();

                    //记录传过来的参数
                    setUI.Clear();
                    setUI.Merge(ds);
                    // Rebinds the document itself to setUI, in addition to the grid binding set in
                    // InitDataBinding.
                    DataContext = setUI;
                }
            }
            catch (Exception Err)
            {
                Tracer.Error(Err.StackTrace,Err);
            }
        }

        /// <summary>
        /// Same path as the query button, only with PrintType "DirectPrint".
        /// </summary>
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            string PrintType = "DirectPrint";
            GenerateReport(PrintType);
        }

        /// <summary>
        /// Same steps as GenerateReport, but the report is produced by GetFBURLINGReport.
        /// </summary>
        private void btnPrintPreview_Click(object sender, RoutedEventArgs e)
        {
            string PrintType = "JustExcel";
            try
            {
                DataRow dwWBBST;
                DataSet dsSource = new DataSet();
                dsSource = m_Data.BuildData(this.dwWBBST);
                if (dsSource.Tables["WBBST"].Rows.Count > 0)
                {
                    dwWBBST = dsSource.Tables["WBBST"].Rows[0];
                    dicParamater["WBBAUFKRS"] = dwWBBST["WBBAUFKRS"].ToString();
                    dicParamater["WBBAUFLFD"] = dwWBBST["WBBAUFLFD"].ToString();
                    dicParamater["WBBAUFPOS"] = dwWBBST["WBBAUFPOS"].ToString();

                    m_DataX = new FREWORKData(dicParamater);
                    m_DataX.OracleDB = OracleDB;
                    m_DataX.proxy = proxy;
                    m_rpt = new FREWORKReport(dicParamater);
                    m_rpt.dsSource = dsSource;
                    m_rpt.PrintType = PrintType;
                    m_rpt.exAgent = m_DataX.exAgent;
                    m_rpt.GetFBURLINGReport("EXCEL");
                }
            }
            catch (Exception Err)
            {
                Tracer.Error(Err.StackTrace,Err);
            }
        }

        private void btnQueryG_Click(object sender, RoutedEventArgs e)
        {
            string PrintType = "JustExcel";
            GGenerateReport(PrintType);
        }

        /// <summary>
        /// Same steps as GenerateReport, but the report is produced by GetGBURLINGReport.
        /// </summary>
        private void btnPrintPreviewG_Click(object sender, RoutedEventArgs e)
        {
            string PrintType = "JustExcel";
            try
            {
                DataRow dwWBBST;
                DataSet dsSource = new DataSet();
                dsSource = m_Data.BuildData(this.dwWBBST);
                if (dsSource.Tables["WBBST"].Rows.Count > 0)
                {
                    dwWBBST = dsSource.Tables["WBBST"].Rows[0];
                    dicParamater["WBBAUFKRS"] = dwWBBST["WBBAUFKRS"].ToString();
                    dicParamater["WBBAUFLFD"] = dwWBBST["WBBAUFLFD"].ToString();
                    dicParamater["WBBAUFPOS"] = dwWBBST["WBBAUFPOS"].ToString();

                    m_DataX = new FREWORKData(dicParamater);
                    m_DataX.OracleDB = OracleDB;
                    m_DataX.proxy = proxy;
                    m_rpt = new FREWORKReport(dicParamater);
                    m_rpt.dsSource = dsSource;
                    m_rpt.PrintType = PrintType;
                    m_rpt.exAgent = m_DataX.exAgent;
                    m_rpt.GetGBURLINGReport("EXCEL");
                }
            }
            catch (Exception Err)
            {
                Tracer.Error(Err.StackTrace, Err);
            }
        }

        /// <summary>
        /// 质检
        /// </summary>
        /// <param name="PrintType"></param>
        private void GGenerateReport(string PrintType)
        {
            try
            {
                DataRow dwWBBST;
                DataSet dsSource = new DataSet();
                dsSource = m_Data.BuildData(this.dwWBBST);
                if (dsSource.Tables["WBBST"].Rows.Count > 0)
                {
                    dwWBBST = dsSource.Tables["WBBST"].Rows[0];
                    dicParamater["WBBAUFKRS"] = dwWBBST["WBBAUFKRS"].ToString();
                    dicParamater["WBBAUFLFD"] = dwWBBST["WBBAUFLFD"].ToString();
                    dicParamater["WBBAUFPOS"] = dwWBBST["WBBAUFPOS"].ToString();

                    m_DataX = new FREWORKData(dicParamater);
                    m_DataX.OracleDB = OracleDB;
                    m_DataX.proxy = proxy;
                    m_rpt = new FREWORKReport(dicParamater);
                    m_rpt.dsSource = dsSource;
                    m_rpt.PrintType = PrintType;
                    m_rpt.exAgent = m_DataX.exAgent;
                    // The only difference from GenerateReport is this call, GetGREWORKReport.
                    m_rpt.GetGREWORKReport("EXCEL");
                }
            }
            catch (Exception Err)
            {
                Tracer.Error(Err.StackTrace, Err);
            }
        }

        #endregion
    }

}
