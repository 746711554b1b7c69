// 替身：ReflectionStudio.Core 的可筛选表格，这里就是普通的DataGrid
using System.Windows.Controls;

namespace Labs.Filtering
{
    public class FilteringDataGrid : DataGrid
    {
    }
}
