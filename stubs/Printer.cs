// 替身：打印机。这里没有打印机，只写一行说明收到的表名和份数
using System;
using NPOI.SS.UserModel;

namespace WPFExcelReport
{
    public class Printer
    {
        public static void PrintOut(ISheet sheet, int copies)
        {
            Console.WriteLine("Printer: " + sheet.SheetName + ", " + copies + " copies");
        }
    }
}
