using System;
using System.Data;
using System.IO;
using DBFactory;
using Xunit;

namespace ControlSystem.Tests
{
    /// <summary>
    /// DBOperator through the SQL Server stand-in, on databases built from db/, with statements as src builds them.
    /// </summary>
    public class DataLayerTests
    {
        private readonly DBOperator dbo = new DBOperator();
        private readonly DBOperator dboM = new DBOperator("ManConnString", "ManDBFactory");

        public DataLayerTests()
        {
            TestDatabase.Reset();
        }

        [Fact]
        public void QueryReturnsRowsAndNonQueryChangesThem()
        {
            DataView dv = dbo.ExceSQL("SELECT F_DeviceKindIndex FROM T_Base_Device WHERE F_DeviceIndex=11001").Tables[0].DefaultView;
            Assert.Equal(1, Convert.ToInt32(dv[0]["F_DeviceKindIndex"]));
            Assert.Empty(dbo.ExceSQL("SELECT F_DeviceIndex FROM T_Base_Device WHERE F_DeviceIndex=-5").Tables[0].Rows);

            dbo.ExceSQL("update T_Base_Device set F_LockedState=7 where F_DeviceIndex=11001");
            Assert.Equal(7, Convert.ToInt32(dbo.GetSingle("SELECT F_LockedState FROM T_Base_Device WHERE F_DeviceIndex=11001")));
            Assert.Equal(0, dbo.ExecuteSql("update T_Base_Device set F_LockedState=0 where F_DeviceIndex=-5"));
            Assert.Null(dbo.GetSingle("SELECT F_DeviceIndex FROM T_Base_Device WHERE F_DeviceIndex=-5"));
            Assert.True(dbo.Exists("SELECT F_DeviceIndex FROM T_Base_Device WHERE F_DeviceIndex=11001"));
        }

        [Fact]
        public void RolledBackTransactionLeavesNoRows()
        {
            dboM.TransBegin();
            dboM.ExceSQL("INSERT INTO IO_CONTROL_APPLY (CONTROL_ID, WAREHOUSE_CODE, STOCK_BARCODE, DEVICE_CODE, APPLY_TASK_STATUS, CREATE_TIME) VALUES (77, '1', 'B1', '12001', 0, '2026-01-01 00:00:00')");
            Assert.Equal(1, Convert.ToInt32(dboM.GetSingle("SELECT COUNT(*) FROM IO_CONTROL_APPLY WHERE CONTROL_ID=77")));
            dboM.TransRollback();
            Assert.Equal(0, Convert.ToInt32(new DBOperator("ManConnString", "ManDBFactory").GetSingle("SELECT COUNT(*) FROM IO_CONTROL_APPLY WHERE CONTROL_ID=77")));
        }

        [Fact]
        public void BadStatementThrowsAndOpenFailsWithoutThrowing()
        {
            Assert.ThrowsAny<Exception>(() => dbo.ExceSQL("SELECT F_NoSuchColumn FROM T_Base_Device"));
            Assert.ThrowsAny<Exception>(() => dbo.ExecuteSql("update T_NoSuchTable set a=1"));
            Assert.False(new DBOperator("NoSuchConnString", "DBFactory").Open());
            Assert.Null(dbo.GetValue("NoSuchKey"));
        }

        [Fact]
        public void TopKeepsFirstRows()
        {
            int device = 11001;
            // CCommonFunction.cs:3313
            DataView dataView = dbo.ExceSQL("SELECT TOP 1 F_RouteIDSub, F_DeviceIndex, F_RouteID FROM T_Base_Route_Device where F_DeviceIndex=" + device.ToString()).Tables[0].DefaultView;
            Assert.Single(dataView);
            Assert.True(Convert.ToInt32(dbo.GetSingle("SELECT COUNT(*) FROM T_Base_Route_Device where F_DeviceIndex=11001")) > 1);
        }

        [Fact]
        public void GetdateWritesTheCurrentTime()
        {
            dboM.ExceSQL("INSERT INTO IO_CONTROL (CONTROL_ID, CONTROL_STATUS) VALUES (@p0, 0)", 501);
            int NoerrInd = 990; int tmofid = 501;
            // CGetState.cs:353
            dboM.ExceSQL("update IO_Control set CONTROL_END_TIME =GETDATE(), CONTROL_STATUS=" + NoerrInd.ToString() + " where CONTROL_ID=" + tmofid);
            string end = dboM.GetSingle("SELECT CONTROL_END_TIME FROM IO_CONTROL WHERE CONTROL_ID=501").ToString();
            Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), end.Substring(0, 10));
        }

        [Fact]
        public void DatediffCountsDays()
        {
            dbo.ExceSQL("INSERT INTO T_Base_Device_Error_Log (F_ManageTaskNo,F_DeviceIndex, F_ErrorIndex, F_DateTime) VALUES (1, 11001, 148, @p0)", DateTime.Now.AddDays(-40).ToString("yyyy-MM-dd HH:mm:ss"));
            dbo.ExceSQL("INSERT INTO T_Base_Device_Error_Log (F_ManageTaskNo,F_DeviceIndex, F_ErrorIndex, F_DateTime) VALUES (2, 11001, 148, @p0)", DateTime.Now.AddDays(-3).ToString("yyyy-MM-dd HH:mm:ss"));
            string SaveDays = "30";
            // FrmMain.cs:195
            string Delsql = string.Format("Delete  from T_Base_Device_Error_Log where ABS(datediff(day,F_DateTime,getdate()))>{0}", SaveDays);
            dbo.ExceSQL(Delsql);
            Assert.Equal("2", dbo.GetSingle("SELECT F_ManageTaskNo FROM T_Base_Device_Error_Log").ToString());
            Assert.Equal(1, Convert.ToInt32(dbo.GetSingle("SELECT COUNT(*) FROM T_Base_Device_Error_Log")));
        }

        [Fact]
        public void BackupDatabaseWritesTheFile()
        {
            string rarname = Path.Combine(Path.GetTempPath(), "DRAROVEL-" + Guid.NewGuid().ToString("N") + ".bak");
            // FrmMain.cs:1106
            string bsql = string.Format("Backup database DRAROVEL to disk = '{0}'", rarname.Replace("'", "''"));
            dbo.ExceSQL(bsql);
            Assert.True(File.Exists(rarname));
            File.Delete(rarname);
        }

        [Fact]
        public void DboPrefixNamesTheTable()
        {
            dbo.ExceSQL("INSERT INTO T_Monitor_Task (F_MonitorIndex, F_ManageTaskIndex, F_ManageTASKKINDINDEX, F_DeviceIndex, F_Status) VALUES (5, 9, 1, 11001, 0)");
            int _ManageTaskIdx = 9;
            // CControl.cs:249
            DataView dvStatus = dbo.ExceSQL("SELECT MIN(F_MonitorIndex) AS mmi FROM dbo.T_Monitor_Task WHERE (F_ManageTaskIndex = " + _ManageTaskIdx.ToString() + ") AND (F_ManageTASKKINDINDEX = 1)").Tables[0].DefaultView;
            Assert.Equal(5, Convert.ToInt32(dvStatus[0]["mmi"]));
        }

        [Fact]
        public void PlusBesideALiteralJoinsStrings()
        {
            dbo.ExceSQL("INSERT INTO T_Monitor_Task (F_MonitorIndex, F_ManageTaskIndex, F_ManageTASKKINDINDEX, F_DeviceIndex, F_Status, F_AheadDetect, F_NumParam4) VALUES (6, 10, 1, 11001, 0, 'D12002.1', 3)");
            string[] strTemp = { "1", "2", "3" }; int nManidx = 10, nManKind = 1, StackIndex = 11001; string gate = "12002";
            // CControl.cs:2145 (F_LaneGateDeviceIndex read from a view row there)
            dbo.ExecuteSql("update T_Monitor_Task set F_AheadDetect=F_AheadDetect+';N" + gate + "', F_NumParam4=" + strTemp[0] + ",F_NumParam5=" + strTemp[1] + ",F_NumParam6=" + strTemp[2] + " where F_ManageTaskIndex=" + nManidx.ToString() + " and F_ManageTASKKINDINDEX=" + nManKind.ToString() + " and F_DeviceIndex=" + StackIndex.ToString());
            DataRow row = dbo.ExceSQL("SELECT F_AheadDetect, F_NumParam4 FROM T_Monitor_Task WHERE F_MonitorIndex=6").Tables[0].Rows[0];
            Assert.Equal("D12002.1;N12002", row["F_AheadDetect"].ToString());
            Assert.Equal(1, Convert.ToInt32(row["F_NumParam4"]));
        }

        [Fact]
        public void NumberGluedToAKeywordIsRead()
        {
            string FSTARTDEVICE = "12001";
            // CObtainTask.cs:684
            string cmdtext = "SELECT F_DeviceIndex,F_LockedState FROM T_Base_Device Where F_DeviceIndex=" + FSTARTDEVICE + "and F_LockedState=0";
            Assert.Single(dbo.ExceSQL(cmdtext).Tables[0].DefaultView);
        }
    }
}
