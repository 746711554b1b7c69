/*
 * Reads rework order data from Oracle through the base class's Connect2Proxy and returns it as
 * DataSets. LoadABPOS lists all matching order positions, GetABPOS and GetWBBST read one position
 * and its WBBST rows by the three-part key held in a WBBST-shaped row, and GetCOLORDES fills a
 * description for one ABPOS row. BuildData merges GetABPOS and GetWBBST into the report data set.
 * Text columns are re-decoded from ISO-8859-1 bytes as GB2312, and quantities of rows flagged 'F'
 * are divided by 0.9144. Every query method catches its own exceptions, logs them and returns what
 * it has gathered, so callers receive a possibly empty DataSet rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Data;
using System.Data.OracleClient;

using ReflectionStudio.Core.Events;
namespace WPFExcelReport
{
    /// <summary>
    /// 描述该表格的数据模型，在此模型中可以进行函数的调用、
    /// 并且返回修改数据
    /// </summary>
    public class FREWORKData : BaseFunction
    {
        #region Methods
        /// <summary>
        /// Scratch fields shared by every conversion loop; after a call they hold only the last
        /// converted value.
        /// </summary>
        byte[] mbyBB;
        string strBuff;
        /// <summary>
        /// Leaves OracleDB and proxy unset; the caller must assign them, as FREWORK.SetUp does.
        /// </summary>
        public FREWORKData() : base()
        {

        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="DicGlobalPara"></param>
        public FREWORKData(Dictionary<string, object> DicGlobalPara)
            : base(DicGlobalPara)
        {

        }

        /// <summary>
        /// 通过返修单得到WBBST
        /// </summary>
        /// <param name="dwWBBST"></param>
        /// <returns></returns>
        public DataSet GetWBBST(DataRow dwWBBST)
        {
            string TableName = "WBBST";
            DataSet dsTarget = new DataSet();
            DataSet dsResult = new DataSet();
            try
            {
                #region 读取数据

                orlReadCommand = OracleDB.CreateCommand();
                // QTY trace: WBBISTKLG 91440 gives 91.44; with WBBWAKZ 'F' it becomes 91.44/0.9144
                // = 100.0, otherwise ROUND gives 91.4. WBBMANDANT is fixed to '00' here.
                orlReadCommand.CommandText = "SELECT A.WBBSTKNR,ROUND(DECODE(A.WBBWAKZ,'F',A.WBBISTKLG/1000/0.9144,A.WBBISTKLG/1000),1) AS QTY, " +
                    " A.WBBDPART, A.WBBBEM,A.WBBAUFKRS,A.WBBAUFLFD,A.WBBAUFPOS,WBBWBMLFDNR " +
                    "FROM WBBST A " +
                    " WHERE A.WBBMANDANT='00' AND A.WBBAUFKRS = :WBBAUFKRS AND A.WBBAUFLFD =:WBBAUFLFD AND A.WBBAUFPOS = :WBBAUFPOS";
                // All three key values are bound as strings via ToString, so a DBNull key becomes
                // an empty string and matches nothing.
                orlReadCommand.Parameters.Add("WBBAUFKRS", OracleType.NVarChar).Value = dwWBBST["WBBAUFKRS"].ToString();
                orlReadCommand.Parameters.Add("WBBAUFLFD", OracleType.NVarChar).Value = dwWBBST["WBBAUFLFD"].ToString();
                orlReadCommand.Parameters.Add("WBBAUFPOS", OracleType.NVarChar).Value = dwWBBST["WBBAUFPOS"].ToString();
                dsResult = Connect2Proxy(orlReadCommand);
                if (dsResult.Tables.Count > 0)
                {
                    dsResult.Tables[0].TableName = TableName;

                    #region 转换comment数据
                    string strCol = "";

                    foreach (DataRow dwDest in dsResult.Tables[TableName].Rows)
                    {
                        strCol = "WBBBEM";
                        // Each character is turned into one byte by ISO-8859-1 and the bytes are
                        // decoded as GB2312, so text whose GB2312 bytes arrived as Latin-1
                        // characters comes back readable.
                        mbyBB = System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(dwDest[strCol].ToString());
                        strBuff = System.Text.Encoding.GetEncoding("gb2312").GetString(mbyBB);
                        dwDest[strCol] = strBuff;
                    }
                    #endregion

                }

                // If Connect2Proxy returned no table, dsTarget stays empty and has no WBBST table.
                dsTarget.Merge(dsResult);
                #endregion

                return dsTarget;
            }
            catch (Exception Ex)
            {
                Tracer.Error(Ex.StackTrace,Ex);
                return dsTarget;
            }
        }

        /// <summary>
        /// 通过返修单得到明细
        /// </summary>
        /// <param name="dwWBBST"></param>
        /// <returns></returns>
        public DataSet GetABPOS(DataRow dwWBBST)
        {
            string TableName = "ABPOS";
            DataSet dsTarget = new DataSet();
            DataSet dsResult = new DataSet();
            DataSet dsTargetX = new DataSet();
            try
            {
                #region 读取数据

                orlReadCommand = OracleDB.CreateCommand();
                // Same joins and filters as LoadABPOS plus the position key; COLORDES starts empty
                // for GetCOLORDES to fill, and ABPZUGET is always divided by 100 and 0.9144, e.g.
                // 9144 to 100.0.
                orlReadCommand.CommandText = "SELECT D.LSNAME1,B.ABPAUFKRS||'-'||TO_NUMBER(B.ABPAUFLFD)||'-'||TO_NUMBER(B.ABPAUFPOS) AS ORDERNO, " +
                    " A.ABKKDAUFTNR,A.ABKKDZEICH,C.HRNNAME,B.ABPAUFKRS,B.ABPAUFLFD,B.ABPAUFPOS,B.ABPBESCHICH,'' AS COLORDES, " +
                    " B.ABPWAKZ,  TRIM(B.ABPART)||'-'||TRIM(B.ABPFARBE)||'-'||B.ABPVAR AS ARTICLE,B.ABPSOLLMENGE1/100 AS QTY,'' AS REASON " +
                    "   ,ROUND(B.ABPZUGET/100/0.9144,1) AS ABPZUGET, B.ABPZUGSTK " +
                    " FROM ABKOPF A,ABPOS B,HRSTAMM C,LIEFDAT D " +
                    " WHERE A.ABKMANDANT = B.ABPMANDANT AND A.ABKAUFKRS = B.ABPAUFKRS " +
                    " AND A.ABKAUFLFD = B.ABPAUFLFD AND A.ABKMANDANT = C.HRMANDANT " +
                    " AND A.ABKARTSB = C.HRBENID AND B.ABPMANDANT = D.LSMANDANT " +
                    " AND B.ABPLIEFNR = D.LSLIEFNR AND A.ABKAUFART = 'AM' AND B.ABPERLKZ <>'J' " +
                    " AND B.ABPAUFKRS = :ABPAUFKRS AND B.ABPAUFLFD = :ABPAUFLFD AND B.ABPAUFPOS = :ABPAUFPOS ";
                // The ABPOS key is bound from the WBBST-named columns of the passed row, so one
                // key row serves both this method and GetWBBST.
                orlReadCommand.Parameters.Add("ABPAUFKRS", OracleType.NVarChar).Value = dwWBBST["WBBAUFKRS"].ToString();
                orlReadCommand.Parameters.Add("ABPAUFLFD", OracleType.NVarChar).Value = dwWBBST["WBBAUFLFD"].ToString();
                orlReadCommand.Parameters.Add("ABPAUFPOS", OracleType.NVarChar).Value = dwWBBST["WBBAUFPOS"].ToString();
                dsResult = Connect2Proxy(orlReadCommand);
                if (dsResult.Tables.Count > 0)
                {
                    dsResult.Tables[0].TableName = TableName;

                    #region 转换comment数据
                    string strCol = "";

                    foreach (DataRow dwDest in dsResult.Tables[TableName].Rows)
                    {
                        strCol = "LSNAME1";
                        // Values are trimmed before re-decoding here, unlike the WBBBEM conversion
                        // in GetWBBST.
                        mbyBB = System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(dwDest[strCol].ToString().Trim());
                        strBuff = System.Text.Encoding.GetEncoding("gb2312").GetString(mbyBB);
                        dwDest[strCol] = strBuff;
                        strCol = "ABPBESCHICH";
                        mbyBB = System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(dwDest[strCol].ToString().Trim());
                        strBuff = System.Text.Encoding.GetEncoding("gb2312").GetString(mbyBB);
                        dwDest[strCol] = strBuff;
                        strCol = "HRNNAME";
                        mbyBB = System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(dwDest[strCol].ToString().Trim());
                        strBuff = System.Text.Encoding.GetEncoding("gb2312").GetString(mbyBB);
                        dwDest[strCol] = strBuff;
                        // Key for the text lookup is the three key parts joined without
                        // separators, e.g. "R1", "000123", "002" give "R1000123002".
                        strBuff = dwDest["ABPAUFKRS"].ToString() + dwDest["ABPAUFLFD"].ToString() + dwDest["ABPAUFPOS"].ToString();
                        dwDest["REASON"] = GetCommentsFromTXTIND("ABP", strBuff);

                        // QTY trace: ABPSOLLMENGE1 9144 is 91.44 after the query's /100; for
                        // ABPWAKZ 'F' it becomes 91.44/0.9144 = 100.0, rounded to one decimal.
                        if (dwDest["ABPWAKZ"].ToString() == "F")
                        {
                            double qty = Convert.ToDouble(dwDest["QTY"].ToString()) / 0.9144;
                            dwDest["QTY"] = Math.Round(qty, 1);
                        }
                    }
                    #endregion

                }

                // For each returned table the rows are imported into dsTargetX, then GetCOLORDES
                // runs on every ABPOS row there; it only changes that row's COLORDES value and the
                // separate COLORDES table, so the row loop is not disturbed.
                foreach (DataTable dt in dsResult.Tables)
                {
                    dsTargetX = ImportDataTable(dsTargetX, dt);
                    DataTable dtABPOS = dsTargetX.Tables[TableName];
                    foreach (DataRow dr in dtABPOS.Rows)
                    {
                        //colorDes
                        dsTargetX = GetCOLORDES(dsTargetX, dr);
                    }
                }
                // The result carries both the ABPOS rows and the COLORDES table left by the last
                // lookup.
                dsTarget.Merge(dsTargetX);

                #endregion

                return dsTarget;
            }
            catch (Exception Ex)
            {
                Tracer.Error(Ex.StackTrace,Ex);
                return dsTarget;
            }

        }

        /// <summary>
        /// 求出所有返修单
        /// </summary>
        /// <returns></returns>
        public DataSet LoadABPOS()
        {
            DataSet dsTarget = new DataSet();
            DataSet dsResult = new DataSet();
            try
            {
                #region 读取数据

                orlReadCommand = OracleDB.CreateCommand();
                // Unlike GetABPOS there is no key filter, so every position of an 'AM' order whose
                // ABPERLKZ is not 'J' is listed. ORDERNO trace: "R1", "000123", "002" give
                // "R1-123-2", since TO_NUMBER drops leading zeros.
                orlReadCommand.CommandText = "SELECT D.LSNAME1,B.ABPAUFKRS||'-'||TO_NUMBER(B.ABPAUFLFD)||'-'||TO_NUMBER(B.ABPAUFPOS) AS ORDERNO, " +
                    " A.ABKKDAUFTNR,A.ABKKDZEICH,C.HRNNAME,B.ABPAUFKRS,B.ABPAUFLFD,B.ABPAUFPOS,B.ABPBESCHICH, B.ABPWAKZ,A.ABKAEDAT, " +
                    " TRIM(B.ABPART)||'-'||TRIM(B.ABPFARBE)||'-'||B.ABPVAR AS ARTICLE,B.ABPSOLLMENGE1/100 AS QTY,'' AS REASON " +
                    "   ,ROUND(B.ABPZUGET/100/0.9144,1) AS ABPZUGET, B.ABPZUGSTK " +
                    " FROM ABKOPF A,ABPOS B,HRSTAMM C,LIEFDAT D " +
                    " WHERE A.ABKMANDANT = B.ABPMANDANT AND A.ABKAUFKRS = B.ABPAUFKRS " +
                    " AND A.ABKAUFLFD = B.ABPAUFLFD AND A.ABKMANDANT = C.HRMANDANT " +
                    " AND A.ABKARTSB = C.HRBENID AND B.ABPMANDANT = D.LSMANDANT " +
                    " AND B.ABPLIEFNR = D.LSLIEFNR AND A.ABKAUFART = 'AM' AND B.ABPERLKZ <>'J' ";
                dsResult = Connect2Proxy(orlReadCommand);
                if (dsResult.Tables.Count > 0)
                {
                    dsResult.Tables[0].TableName = "ABPOS";

                    #region 转换comment数据
                    string strCol = "";
                    foreach (DataRow dwDest in dsResult.Tables["ABPOS"].Rows)
                    {
                        strCol = "LSNAME1";
                        mbyBB = System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(dwDest[strCol].ToString().Trim());
                        strBuff = System.Text.Encoding.GetEncoding("gb2312").GetString(mbyBB);
                        dwDest[strCol] = strBuff;
                        strCol = "ABPBESCHICH";
                        mbyBB = System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(dwDest[strCol].ToString().Trim());
                        strBuff = System.Text.Encoding.GetEncoding("gb2312").GetString(mbyBB);
                        dwDest[strCol] = strBuff;
                        strCol = "HRNNAME";
                        mbyBB = System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(dwDest[strCol].ToString().Trim());
                        strBuff = System.Text.Encoding.GetEncoding("gb2312").GetString(mbyBB);
                        dwDest[strCol] = strBuff;
                        // Same comment lookup and 'F' quantity conversion as in GetABPOS, so list
                        // and report show matching REASON and QTY values.
                        strBuff = dwDest["ABPAUFKRS"].ToString() + dwDest["ABPAUFLFD"].ToString() + dwDest["ABPAUFPOS"].ToString();
                        dwDest["REASON"] = GetCommentsFromTXTIND("ABP", strBuff);

                        if (dwDest["ABPWAKZ"].ToString() == "F")
                        {
                            double qty = Convert.ToDouble(dwDest["QTY"].ToString()) / 0.9144;
                            dwDest["QTY"] = Math.Round(qty, 1);
                        }
                    }
                    #endregion
                }
                // Merged into a fresh set so a failed query still returns an empty, non-null
                // DataSet.
                dsTarget.Merge(dsResult);

                #endregion

                return dsTarget;
            }
            catch (Exception Ex)
            {
                Tracer.Error(Ex.StackTrace,Ex);
                return dsTarget;
            }
        }

        /// <summary>
        /// 按花型编号取花形描述
        /// </summary>
        /// <param name="dsTarget"></param>
        /// <returns></returns>
        public DataSet GetCOLORDES(DataSet dsTarget, DataRow dwABPOS)
        {
            string TableName = "COLORDES";
            try
            {
                #region 读取数据
                orlReadCommand = OracleDB.CreateCommand();
                // Matches SDDAT rows whose SDKEY starts with '00' and whose next ten characters,
                // trimmed, equal ABPBESCHICH, with SDSA fixed; the description is SDDATEN from its
                // second character, up to 30 characters.
                orlReadCommand.CommandText = "SELECT DISTINCT SUBSTR(SDDATEN,2,30) AS COLORDES FROM SDDAT " +
                    " WHERE SUBSTR(SDKEY,1,2)='00' AND trim(SUBSTR(SDKEY,3,10))=:ABPBESCHICH " +
                    " AND SDSA = '9998' ";
                // Trimmed to match the trimmed SDKEY slice; padded values would otherwise never be
                // equal.
                orlReadCommand.Parameters.Add("ABPBESCHICH", OracleType.NVarChar).Value = dwABPOS["ABPBESCHICH"].ToString().Trim();

                dsResult = Connect2Proxy(orlReadCommand);
                if (dsResult.Tables.Count > 0)
                {
                    dsResult.Tables[0].TableName = TableName;
                    #region 转换comment数据
                    string strCol = "";
                    foreach (DataRow dwDest in dsResult.Tables["COLORDES"].Rows)
                    {
                        strCol = "COLORDES";
                        mbyBB = System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(dwDest[strCol].ToString().Trim());
                        strBuff = System.Text.Encoding.GetEncoding("gb2312").GetString(mbyBB);
                        dwDest[strCol] = strBuff;
                        // With several matching descriptions each overwrites the previous one, so
                        // the row ends with the last; with none, COLORDES keeps the empty string
                        // from the query.
                        dwABPOS["COLORDES"] = dwDest["COLORDES"];
                    }
                    #endregion
                }

                foreach (DataTable dt in dsResult.Tables)
                {
                    // Clears the COLORDES table left by an earlier row's lookup, so dsTarget holds
                    // only this lookup's rows.
                    if (dsTarget.Tables.Contains(TableName)) { dsTarget.Tables[TableName].Clear(); }
                    dsTarget = ImportDataTable(dsTarget, dt);
                }
                // Accepts all pending changes in dsTarget; when called from GetABPOS this includes
                // the COLORDES value just written, since the row belongs to that set.
                dsTarget.AcceptChanges();

                #endregion

                return dsTarget;
            }
            catch (Exception Ex)
            {
                Tracer.Error(Ex.StackTrace,Ex);
                return dsTarget;
            }
        }

        /// <summary>
        /// 创建模板报表数据集
        /// </summary>
        /// <returns></returns>
        public DataSet BuildData(DataRow dwWBBST)
        {
            DataSet dsTarget = new DataSet();
            DataSet dsTargetX = new DataSet();

            try
            {
                //*ABPOS
                dsTargetX = GetABPOS(dwWBBST);
                // ABPOS is merged first, then WBBST; both reads use the same key row, so the
                // report set holds one position and its WBBST rows.
                dsTarget.Merge(dsTargetX);

                //*WBBST
                dsTargetX = GetWBBST(dwWBBST);
                dsTarget.Merge(dsTargetX);

            }
            catch (Exception Ex)
            {
                Tracer.Error(Ex.StackTrace,Ex);
            }

            // On an exception the set holds whatever was merged before it, possibly nothing.
            return dsTarget;

        }

        #endregion
    }
}
