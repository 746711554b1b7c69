/*
 * Shared setup for the report tests. It builds the parameter dictionary and points a FREWORKData
 * at MariaDB through ObvezoReptServBLClient. It then deletes the output .xls, empties seven tables
 * and seeds them with one rework order. xUnit runs this constructor before every test, and the
 * assembly attribute turns off parallel runs because all tests share one database and one fixed
 * file path.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.OracleClient;
using System.IO;
using System.Text;
using MySqlConnector;
using WPFExcelReport;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// 测试的共同准备：按父程序的方式建立参数，在本机MariaDB中放一张返修单
/// </summary>
public class IntexTest
{
    protected Dictionary<string, object> dicParamater = new Dictionary<string, object>();
    /// <summary>
    /// Built without arguments. The constructor then sets its OracleDB and proxy.
    /// </summary>
    protected FREWORKData m_Data = new FREWORKData();
    /// <summary>
    /// FREWORKReportTest's ReadSheet reads this path. The constructor deletes the file so each test
    /// starts without it.
    /// </summary>
    protected const string strFileName = "C:\\intex.w\\Report\\回修单\\AM000123.xls";

    public IntexTest()
    {
        // The OracleConnection is only created here, not opened.
        dicParamater["OracleDB"] = new OracleConnection(ConfigurationManager.AppSettings["OracleDB"]);
        dicParamater["proxy"] = new ObvezoReptServBLClient(ConfigurationManager.AppSettings["IntexDB"]);
        dicParamater["dsParamaters"] = new DataSet();
        dicParamater["Company"] = ConfigurationManager.AppSettings["Company"];
        // The template path is resolved against the test's base directory.
        dicParamater["ExcelFile"] = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["ExcelFile"]);
        dicParamater["DocType"] = ConfigurationManager.AppSettings["DocType"];
        m_Data.OracleDB = (OracleConnection)dicParamater["OracleDB"];
        m_Data.proxy = (ObvezoReptServBLClient)dicParamater["proxy"];
        // File.Delete does nothing when the file is absent, but throws DirectoryNotFoundException
        // if the folder does not exist.
        File.Delete(strFileName);

        foreach (string strTable in new[] { "ABKOPF", "ABPOS", "HRSTAMM", "LIEFDAT", "SDDAT", "WBBST", "TXTIND" })
        {
            Execute("DELETE FROM " + strTable);
        }
        // Text columns are seeded through ERP() the way the ERP stores them, so the code under
        // test must decode them.
        Execute("INSERT INTO HRSTAMM VALUES ('00', 'HR01', @p0)", ERP("张三"));
        Execute("INSERT INTO LIEFDAT VALUES ('00', 'L001', @p0)", ERP("华联纺织"));
        Execute("INSERT INTO ABKOPF VALUES ('00', 'AM', '000123', 'KD-77', 'HT-88', 'HR01', 'AM', 20261201)");
        Execute("INSERT INTO ABKOPF VALUES ('00', 'NA', '000200', 'KD-78', 'HT-89', 'HR01', 'NA', 20261201)");
        //001：码，有花型描述；002：米，无花型描述；003：已完成；NA：不是返修单
        Execute("INSERT INTO ABPOS VALUES ('00', 'AM', '000123', '001', 'P100', 'F', 'ART1 ', 'RED', '001', 9144, 0, 0, 'L001', 'N')");
        Execute("INSERT INTO ABPOS VALUES ('00', 'AM', '000123', '002', @p0, 'M', 'ART2', 'BLUE', '001', 5000, 0, 0, 'L001', 'N')", ERP("蓝花"));
        // The 'J' flag marks this position as done, and it is expected to be left out of the list.
        Execute("INSERT INTO ABPOS VALUES ('00', 'AM', '000123', '003', 'P100', 'M', 'ART3', 'RED', '001', 5000, 0, 0, 'L001', 'J')");
        Execute("INSERT INTO ABPOS VALUES ('00', 'NA', '000200', '001', 'P100', 'M', 'ART4', 'RED', '001', 5000, 0, 0, 'L001', 'N')");
        // The key pairs '00' with the pattern 'P100' used by positions 001 and 003. The text
        // carries an "X" prefix that the expected colour omits.
        Execute("INSERT INTO SDDAT VALUES ('9998', '00P100', @p0)", "X" + ERP("大红"));
        Execute("INSERT INTO TXTIND VALUES ('00', 'ABP', 'AM000123001', 2, @p0)", ERP("重新染色"));
        Execute("INSERT INTO TXTIND VALUES ('00', 'ABP', 'AM000123001', 1, @p0)", ERP("色差，"));
        // 91440 on a yard row and 12345 on a metre row are expected as 100 and 12.3.
        Execute("INSERT INTO WBBST VALUES ('00', 'AM', '000123', '001', 'S001', 'F', 91440, 'MAT-A', @p0, '7')", ERP("破洞"));
        Execute("INSERT INTO WBBST VALUES ('00', 'AM', '000123', '001', 'S002', 'M', 12345, 'MAT-A', '', '8')");
        // S003 belongs to the done position 003, so no selected order should show it.
        Execute("INSERT INTO WBBST VALUES ('00', 'AM', '000123', '003', 'S003', 'M', 1000, 'MAT-B', '', '9')");
    }

    /// <summary>
    /// 在本机MariaDB上执行SQL，参数为@p0、@p1……
    /// </summary>
    protected static void Execute(string strSQL, params object[] values)
    {
        // A new connection is opened for each statement, and each statement stands on its own.
        using (MySqlConnection conn = new MySqlConnection(ConfigurationManager.AppSettings["IntexDB"]))
        {
            conn.Open();
            MySqlCommand cmd = new MySqlCommand(strSQL, conn);
            for (int i = 0; i < values.Length; i++)
            {
                // Values bind by position to @p0, @p1 and so on in the SQL.
                cmd.Parameters.AddWithValue("@p" + i, values[i]);
            }
            cmd.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// 按ERP的存法：GB2312字节当作ISO-8859-1字符
    /// </summary>
    protected static string ERP(string strText)
    {
        // Each GB2312 byte becomes one ISO-8859-1 character, so a two-byte Chinese character
        // becomes two characters. Because ISO-8859-1 maps all 256 byte values, the bytes can be
        // recovered unchanged.
        return Encoding.GetEncoding("ISO-8859-1").GetString(Encoding.GetEncoding("gb2312").GetBytes(strText));
    }

    /// <summary>
    /// 像MainDataGrid_SelectionChanged和ReloadWBBST那样，由选中的返修单得到WBBST键
    /// </summary>
    protected DataRow Select(string strABPAUFPOS)
    {
        // Each call queries ABPOS again through LoadABPOS. It returns null when the position is
        // not in the list, for example "003".
        foreach (DataRow dwABPOS in m_Data.LoadABPOS().Tables["ABPOS"].Rows)
        {
            if (dwABPOS["ABPAUFPOS"].ToString() != strABPAUFPOS) continue;
            DataTable dtWBBST = new DataTable("WBBST");
            dtWBBST.Columns.Add("WBBAUFKRS");
            dtWBBST.Columns.Add("WBBAUFLFD");
            dtWBBST.Columns.Add("WBBAUFPOS");
            return dtWBBST.Rows.Add(dwABPOS["ABPAUFKRS"], dwABPOS["ABPAUFLFD"], dwABPOS["ABPAUFPOS"]);
        }
        return null;
    }
}
