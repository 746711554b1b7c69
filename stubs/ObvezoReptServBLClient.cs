// 替身：公司报表服务的客户端。原服务在Intex的Oracle上执行SQL；
// 这里在MariaDB上执行同一条SQL（会话为sql_mode=ORACLE，:NAME参数改为@NAME）
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace WPFExcelReport
{
    public class ObvezoReptServBLClient
    {
        private string strConnection;

        public ObvezoReptServBLClient(string strConnection)
        {
            this.strConnection = strConnection;
        }

        public DataSet GetDataSet(string strSQL, Dictionary<string, object> dicParamater)
        {
            DataSet dsResult = new DataSet();
            using (MySqlConnection conn = new MySqlConnection(strConnection))
            {
                conn.Open();
                new MySqlCommand("SET SESSION sql_mode = 'ORACLE'", conn).ExecuteNonQuery();
                MySqlCommand cmd = new MySqlCommand(Regex.Replace(strSQL, @":(\w+)", "@$1"), conn);
                foreach (KeyValuePair<string, object> kv in dicParamater)
                {
                    cmd.Parameters.AddWithValue("@" + kv.Key, kv.Value);
                }
                new MySqlDataAdapter(cmd).Fill(dsResult);
            }
            return dsResult;
        }
    }
}
