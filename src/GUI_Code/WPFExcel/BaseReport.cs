/*
 * Holds a report's data set and Excel agent as public fields; both constructors leave them unset
 * and ignore their parameters.
 */
using System.Collections.Generic;
using System.Data;

namespace WPFExcelReport
{
    /// <summary>
    /// 报表的基类：数据源和Excel代理
    /// </summary>
    public class BaseReport
    {
        public DataSet dsSource;
        public ExcelAgent exAgent;

        public BaseReport()
        {
        }

        public BaseReport(Dictionary<string, object> dicParamater)
        {
        }
    }
}
