/*
 * Exercises DBOperator against the databases that TestDatabase.Reset restores before each test.
 * One test reads and writes through the default connection. Another rolls back an insert on the
 * manage connection and checks from a second operator. The third covers the error paths: bad
 * statements throw, while a bad connection name and a missing setting only give false or null.
 */
using System;
using System.Data;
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
        /// <summary>
        /// Bound to the ManConnString setting and ManDBFactory, which is the manage database that
        /// holds IO_CONTROL_APPLY.
        /// </summary>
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
            // ExecuteSql returns the number of rows affected, so a WHERE that matches nothing
            // gives 0 with no exception.
            Assert.Equal(0, dbo.ExecuteSql("update T_Base_Device set F_LockedState=0 where F_DeviceIndex=-5"));
            // For an empty result GetSingle gives null rather than DBNull.Value, so callers can
            // test it with == null.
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
            // The count is taken with a new operator, not dboM, so the zero is read outside the
            // rolled-back transaction.
            Assert.Equal(0, Convert.ToInt32(new DBOperator("ManConnString", "ManDBFactory").GetSingle("SELECT COUNT(*) FROM IO_CONTROL_APPLY WHERE CONTROL_ID=77")));
        }

        [Fact]
        public void BadStatementThrowsAndOpenFailsWithoutThrowing()
        {
            Assert.ThrowsAny<Exception>(() => dbo.ExceSQL("SELECT F_NoSuchColumn FROM T_Base_Device"));
            Assert.ThrowsAny<Exception>(() => dbo.ExecuteSql("update T_NoSuchTable set a=1"));
            // Open reports an unknown connection-setting name by returning false, and GetValue
            // returns null for an absent key.
            Assert.False(new DBOperator("NoSuchConnString", "DBFactory").Open());
            Assert.Null(dbo.GetValue("NoSuchKey"));
        }
    }
}
