using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.OracleClient;
using System.IO;
using System.Windows;

namespace WPFExcelReport
{
    /// <summary>
    /// 父程序：建立返修单文档，传入参数后显示
    /// </summary>
    public class Program
    {
        /// <summary>
        /// WPF needs a single-threaded apartment on the UI thread.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            // Collects connection, service client, empty parameter set and settings from the
            // application configuration for the document's SetUp.
            Dictionary<string, object> dicParamater = new Dictionary<string, object>();
            dicParamater["OracleDB"] = new OracleConnection(ConfigurationManager.AppSettings["OracleDB"]);
            dicParamater["proxy"] = new ObvezoReptServBLClient(ConfigurationManager.AppSettings["IntexDB"]);
            dicParamater["dsParamaters"] = new DataSet();
            dicParamater["Company"] = ConfigurationManager.AppSettings["Company"];
            // A relative ExcelFile setting is resolved against the program's base directory.
            dicParamater["ExcelFile"] = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["ExcelFile"]);
            dicParamater["DocType"] = ConfigurationManager.AppSettings["DocType"];

            FREWORK document = new FREWORK();
            document.SetUp(dicParamater);
            // Run blocks until the window closes, and the window title comes from the document's
            // Name.
            new Application().Run(new Window { Title = document.Name, Content = document });
        }
    }
}
