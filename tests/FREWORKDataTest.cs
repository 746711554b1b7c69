/*
 * Checks FREWORKData against the rows IntexTest seeds in MariaDB: the list of open rework orders,
 * the components of one selected order, and the set that BuildData combines. xUnit builds a new
 * instance for each test, so each test starts from the same freshly seeded rows.
 */
using System.Data;
using Xunit;

public class FREWORKDataTest : IntexTest
{
    [Fact]
    public void RefreshListsOpenReworkOrdersDecoded()
    {
        DataTable dtABPOS = m_Data.LoadABPOS().Tables["ABPOS"];

        // Four ABPOS rows are seeded, but only 001 and 002 are expected here. Row 003 carries the
        // done flag 'J', and the NA order is not a rework order.
        Assert.Equal(2, dtABPOS.Rows.Count);
        DataRow dwYards = dtABPOS.Select("ABPAUFPOS = '001'")[0];
        Assert.Equal("AM-123-1", dwYards["ORDERNO"]);
        // The supplier and staff names are stored encoded with ERP(), so these checks prove they
        // come back as readable text.
        Assert.Equal("华联纺织", dwYards["LSNAME1"]);
        Assert.Equal("张三", dwYards["HRNNAME"]);
        Assert.Equal("色差，重新染色", dwYards["REASON"]);
        // The yard row stores 9144 and is expected as 100m. The metre row stores 5000 and is
        // expected as 50m.
        Assert.Equal(100m, dwYards["QTY"]);
        DataRow dwMeters = dtABPOS.Select("ABPAUFPOS = '002'")[0];
        Assert.Equal("蓝花", dwMeters["ABPBESCHICH"]);
        Assert.Equal(50m, dwMeters["QTY"]);
        // With no TXTIND text the reason is expected to be an empty string, not DBNull.
        Assert.Equal("", dwMeters["REASON"]);
    }

    [Fact]
    public void SelectedOrderShowsItsComponents()
    {
        DataTable dtWBBST = m_Data.GetWBBST(Select("001")).Tables["WBBST"];

        // S003 belongs to position 003, so only S001 and S002 appear.
        Assert.Equal(2, dtWBBST.Rows.Count);
        DataRow dwYards = dtWBBST.Select("WBBSTKNR = 'S001'")[0];
        Assert.Equal(100m, dwYards["QTY"]);
        Assert.Equal("破洞", dwYards["WBBBEM"]);
        // The stored quantity 12345 is expected as 12.3m.
        Assert.Equal(12.3m, dtWBBST.Select("WBBSTKNR = 'S002'")[0]["QTY"]);
    }

    [Fact]
    public void BuildDataGivesColourReasonAndComponents()
    {
        DataSet dsSource = m_Data.BuildData(Select("001"));
        DataRow dwABPOS = dsSource.Tables["ABPOS"].Rows[0];
        // The colour comes from the SDDAT row, without the leading "X" stored there.
        Assert.Equal("大红", dwABPOS["COLORDES"]);
        Assert.Equal("色差，重新染色", dwABPOS["REASON"]);
        Assert.Equal(2, dsSource.Tables["WBBST"].Rows.Count);

        dsSource = m_Data.BuildData(Select("002"));
        // Position 002 has no SDDAT description and no seeded WBBST rows, so the colour is empty
        // and the component table has no rows.
        Assert.Equal("", dsSource.Tables["ABPOS"].Rows[0]["COLORDES"].ToString());
        Assert.Empty(dsSource.Tables["WBBST"].Rows);
    }
}
