/*
 * Base data layer that runs SQL through the report service rather than directly against Oracle.
 * Connect2Proxy converts an OracleCommand's text and parameters into the service call.
 * GetCommentsFromTXTIND builds on it to read and re-decode comment text. OracleDB and proxy are
 * public and not set by either constructor, so callers must assign them before querying.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;

namespace WPFExcelReport
{
    /// <summary>
    /// 数据层的基类，通过报表服务读取Intex数据
    /// </summary>
    public class BaseFunction
    {
        public OracleConnection OracleDB;
        public ObvezoReptServBLClient proxy;
        public OracleCommand orlReadCommand = new OracleCommand();
        public DataSet dsResult = new DataSet();
        public ExcelAgent exAgent;

        public BaseFunction()
        {
        }

        public BaseFunction(Dictionary<string, object> dicParamater)
        {
            // Only the parameterised constructor creates an Excel agent; the parameterless one
            // leaves exAgent null.
            exAgent = new ExcelAgent();
        }

        /// <summary>
        /// 把命令的SQL和参数交给报表服务，返回结果集
        /// </summary>
        public DataSet Connect2Proxy(OracleCommand orlCommand)
        {
            // Parameters are copied by name, so a repeated name keeps only the last value.
            Dictionary<string, object> dicParamater = new Dictionary<string, object>();
            foreach (OracleParameter orlParamater in orlCommand.Parameters)
            {
                dicParamater[orlParamater.ParameterName] = orlParamater.Value;
            }
            return proxy.GetDataSet(orlCommand.CommandText, dicParamater);
        }

        /// <summary>
        /// 把数据表连同列并入数据集
        /// </summary>
        public DataSet ImportDataTable(DataSet dsTarget, DataTable dtSource)
        {
            // With preserveChanges false and MissingSchemaAction.Add, incoming rows overwrite
            // matching ones, and any missing table or column is added to dsTarget.
            dsTarget.Merge(dtSource, false, MissingSchemaAction.Add);
            return dsTarget;
        }

        /// <summary>
        /// 读取TXTIND中一条记录的备注，按行号连起来
        /// </summary>
        public string GetCommentsFromTXTIND(string strTXTISIND, string strTXTIKEY)
        {
            string strComments = "";
            // OracleDB only supplies the command object; the query itself runs through the proxy.
            OracleCommand orlCommand = OracleDB.CreateCommand();
            orlCommand.CommandText = "SELECT TXTITEXT FROM TXTIND WHERE TXTIMANDANT = '00' " +
                " AND TXTISIND = :TXTISIND AND TXTIKEY = :TXTIKEY ORDER BY TXTIPOS";
            orlCommand.Parameters.Add("TXTISIND", OracleType.NVarChar).Value = strTXTISIND;
            orlCommand.Parameters.Add("TXTIKEY", OracleType.NVarChar).Value = strTXTIKEY;
            // Rows arrive ordered by TXTIPOS and are concatenated with no separator.
            foreach (DataRow dwTXTIND in Connect2Proxy(orlCommand).Tables[0].Rows)
            {
                strComments += dwTXTIND["TXTITEXT"].ToString();
            }
            // Latin-1 maps each character from 0 to 255 to a single byte, so this recovers the raw
            // bytes, which are then decoded as GB2312. For example, two returned characters form
            // one Chinese character.
            byte[] mbyBB = System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(strComments);
            return System.Text.Encoding.GetEncoding("gb2312").GetString(mbyBB);
        }
    }
}
