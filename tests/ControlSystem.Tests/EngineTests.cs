using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CommonClassLib;
using DBFactory;
using Hosts;
using Xunit;

namespace ControlSystem.Tests
{
    /// <summary>
    /// Tasks run end to end: the main window's menus turn the engine on, the management system's row is written into
    /// IO_CONTROL, and the test plays the devices through the PLC and AGV stand-ins.
    /// </summary>
    public class EngineTests : IDisposable
    {
        /// <summary>
        /// int.Parse throws while the instance is built if the port setting is not a number, which
        /// fails every test in the class before any of them runs.
        /// </summary>
        readonly PlcStandIn plc = new PlcStandIn(AppSettings.GetValue("OPCServerNode"), int.Parse(AppSettings.GetValue("OPCServerPort")));
        /// <summary>
        /// The default constructor connects to the control database. The second one reads the
        /// management database's connection and provider keys.
        /// </summary>
        readonly DBOperator dbo = new DBOperator();
        readonly DBOperator dboM = new DBOperator("ManConnString", "ManDBFactory");
        readonly ManageApiStandIn api = new ManageApiStandIn("http://localhost:58926/");
        readonly System.IO.StringWriter hostsOut = new System.IO.StringWriter();
        /// <summary>
        /// The original writer is kept so Dispose can restore it; otherwise later test classes
        /// would keep writing into this instance's buffer.
        /// </summary>
        readonly System.IO.TextWriter console = Console.Out;
        readonly FrmMain main;

        public EngineTests()
        {
            // Reset comes first, so the engine's first poll sees only the seed rows plus what the
            // test itself adds.
            TestDatabase.Reset();
            // The writer is wrapped with Synchronized because engine threads and the test thread
            // write at the same time, and a bare StringWriter is not thread-safe.
            Console.SetOut(TextWriter.Synchronized(hostsOut));
            plc.Start();
            api.Start();
            plc.Handle("PLC1 DB2 7 1");   // the stacker stands at column 1
            main = new FrmMain();
            main.Show();
            Menu("MITurnOn_Click");      // 打开命令开关, answering OK also to 开始获取任务
        }

        public void Dispose()
        {
            // TheMenusAndClosingTheWindowStopEveryLoop closes the window itself, and a disposed
            // form cannot run its handlers. In that case the two static switches are cleared
            // directly instead.
            if (main.IsDisposed)
            {
                CStaticClass.Order = CStaticClass.ObtainManageTask = false;
            }
            else
            {
                Menu("MITurnOff_Click");
                Menu("MIStopRetriveTask_Click");
            }
            // This waits at most 1500 ms and asserts nothing, so loops that are still alive only
            // make teardown wait longer.
            WaitFor(() => LoopsRunning() == 0, 1500);   // the engine stops its loops
            main.Dispose();
            FrmControlMonitor.FormInstance = null;   // the next window builds its own
            plc.Stop();
            api.Stop();
            // The console is restored last, after the loops have had their chance to stop writing.
            Console.SetOut(console);
        }

        /// <summary>
        /// Calls a private FrmMain click handler by name, with main as the sender. The
        /// MessageBoxAnswer scope answers the handler's message boxes. An unknown name makes
        /// GetMethod return null, and Invoke then throws NullReferenceException.
        /// </summary>
        void Menu(string handler)
        {
            using (new MessageBoxAnswer("OK"))
            {
                typeof(FrmMain).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(main, new object[] { main, EventArgs.Empty });
            }
        }

        /// <summary>
        /// Polls done every 50 ms until it is true or ms have passed, by wall clock. DoEvents pumps
        /// the window's message queue so UI-thread work can run while the test thread waits. It
        /// returns silently at the deadline, so callers repeat the condition in an Assert.
        /// Conditions that assign inside the lambda keep the last value read.
        /// </summary>
        internal static void WaitFor(Func<bool> done, int ms = 20000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Inserts a management row with CONTROL_STATUS 0, which the pick-up loop takes up.
        /// MANAGE_ID equals CONTROL_ID and the barcode is "P" plus the id, so id 1 gives P1. The
        /// tests pass "1" for conveyor-to-cell, "2" for cell-to-conveyor and "3" for the AGV route.
        /// </summary>
        void AddControlTask(int id, string taskType, string start, string end)
        {
            dboM.ExceSQL("INSERT INTO IO_CONTROL (CONTROL_ID, RELATIVE_CONTROL_ID, MANAGE_ID, STOCK_BARCODE, MANAGE_TASK_TYPE, CONTROL_TASK_TYPE, CONTROL_TASK_LEVEL, START_WAREHOUSE_CODE, START_DEVICE_CODE, END_WAREHOUSE_CODE, END_DEVICE_CODE, CONTROL_BEGIN_TIME, CONTROL_STATUS, BOX_QUANTITY, UNPACK_QUANTITY) VALUES (@p0, -1, @p0, @p1, '2', @p2, 0, '1', @p3, '1', @p4, '2026-01-01 08:00:00', 0, 0, 0)",
                id, "P" + id, taskType, start, end);
        }

        /// <summary>A device that the plant data lacks, on an S7 connection; the engine knows it from the next poll.</summary>
        void AddDevice(int index, int kind, string connection, int dbw1, int dbw2, decimal length, string correl = "0", int visual = 0)
        {
            // F_ControlName is set to the same "pb"+index name, which is the key the monitor
            // panel's device dictionary uses in ASensorShowsItsSignalOnTheMonitorPanel.
            dbo.ExceSQL("INSERT INTO T_Base_Device (F_DeviceIndex, F_DeviceName, F_DeviceKindIndex, F_CommType, F_S7Connection, F_DBW1Address, F_DBW2Address, F_DBWGetLength, F_IfCorrelDoubleFork, F_DeviceVisual, F_ControlName, F_Picture) VALUES (@p0, @p1, @p2, 'OPCClient', @p3, @p4, @p5, @p6, @p7, @p8, @p1, 'conveyor.gif')",
                index, "pb" + index, kind, connection, dbw1, dbw2, length, correl, visual);
            // Reloads the cached device information so the inserted row is known without
            // restarting the engine.
            Model.CGetInfo.AddDeviceInfo();
        }

        /// <summary>Waits until the device gets the task's next step, then reports it done and goes idle again.</summary>
        void RunStep(int device, int offset, string idleTail = "")
        {
            // device picks the command rows to wait for, and offset is where that device's
            // feedback bytes start in PLC1's DB2.
            object mon = null;
            // MIN takes the lowest-numbered running command (F_Status=1), so several running rows
            // on one device are reported in index order.
            WaitFor(() => (mon = dbo.GetSingle("SELECT MIN(F_MonitorIndex) FROM T_Monitor_Task WHERE F_DeviceIndex=@p0 AND F_Status=1", device)) != null);
            Assert.NotNull(mon);
            int m = Convert.ToInt32(mon);
            // Writes 0, then state 2, which finishes the command, then the command index as a high
            // byte and a low byte. For example, 901 is sent as 3 and 133, because 3*256+133=901.
            // idleTail follows unchanged, both here and in the reset below.
            plc.Handle("PLC1 DB2 " + offset + " 0 2 " + (m >> 8) + " " + (m & 255) + idleTail);
            // The row disappears once the engine has finished the command;
            // InboundTaskIsPickedUpSplitSentAndFinished finds the finished rows in
            // T_BAK_Monitor_Task.
            WaitFor(() => dbo.GetSingle("SELECT F_MonitorIndex FROM T_Monitor_Task WHERE F_MonitorIndex=@p0", m) == null);
            Assert.Null(dbo.GetSingle("SELECT F_MonitorIndex FROM T_Monitor_Task WHERE F_MonitorIndex=@p0", m));
            // The state and index bytes are zeroed so the next RunStep on the same device, as with
            // the two stacker steps in a row, is not met by the previous report still in place.
            plc.Handle("PLC1 DB2 " + offset + " 0 0 0 0" + idleTail);
        }

        [Fact]
        public void InboundTaskIsPickedUpSplitSentAndFinished()
        {
            AddControlTask(1, "1", "12001", "01-02-01");
            // The inbound task splits into three commands: conveyor 12001 at offset 12, then two
            // stacker commands on 11001 at offset 0. That matches the three backup rows asserted
            // below.
            RunStep(12001, 12);
            RunStep(11001, 0, " 0 0 0 1");
            RunStep(11001, 0, " 0 0 0 1");

            WaitFor(() => Convert.ToInt32(dboM.GetSingle("SELECT CONTROL_STATUS FROM IO_CONTROL WHERE CONTROL_ID=1")) == Model.CGeneralFunction.TASKFINISH);
            Assert.Equal(Model.CGeneralFunction.TASKFINISH, Convert.ToInt32(dboM.GetSingle("SELECT CONTROL_STATUS FROM IO_CONTROL WHERE CONTROL_ID=1")));
            // A finished inbound task leaves its cell at status 1; OutboundTaskEmptiesItsCell
            // expects 0 for the cell it empties.
            Assert.Equal(1, Convert.ToInt32(dbo.GetSingle("SELECT FCELLSTATUS FROM ST_CELL WHERE FCELLCODE='01-02-01'")));
            Assert.Equal(3, Convert.ToInt32(dbo.GetSingle("SELECT COUNT(*) FROM T_BAK_Monitor_Task WHERE F_ManageTaskIndex=1")));
            Assert.Null(dbo.GetSingle("SELECT FID FROM T_Manage_Task WHERE FID=1"));
            // The report to the management API can come after the status change, so its console
            // text gets its own wait of up to 5 s.
            WaitFor(() => hostsOut.ToString().Contains("CONTROL_ID=1"), 5000);
            Assert.Contains("管理系统收到任务完成 CONTROL_ID=1", hostsOut.ToString());
        }

        [Fact]
        public void OutboundTaskEmptiesItsCell()
        {
            AddControlTask(2, "2", "02-03-01", "12004");
            // The outbound order runs in reverse: both stacker commands first, then the conveyor
            // 12003 at offset 24, even though the end device is 12004.
            RunStep(11001, 0, " 0 0 0 1");
            RunStep(11001, 0, " 0 0 0 1");
            RunStep(12003, 24);

            WaitFor(() => Convert.ToInt32(dboM.GetSingle("SELECT CONTROL_STATUS FROM IO_CONTROL WHERE CONTROL_ID=2")) == Model.CGeneralFunction.TASKFINISH);
            Assert.Equal(Model.CGeneralFunction.TASKFINISH, Convert.ToInt32(dboM.GetSingle("SELECT CONTROL_STATUS FROM IO_CONTROL WHERE CONTROL_ID=2")));
            Assert.Equal(0, Convert.ToInt32(dbo.GetSingle("SELECT FCELLSTATUS FROM ST_CELL WHERE FCELLCODE='02-03-01'")));
        }

        [Fact]
        public void ARouteThrough12013Toward12015KeepsItsPreChecksApart()
        {
            // the inbound route runs 12001 -> 12013 (with an outgoing sensor) -> 12015 -> stacker
            dbo.ExceSQL("INSERT INTO T_Base_Device (F_DeviceIndex, F_DeviceName, F_DeviceKindIndex, F_BindingDeviceOut) VALUES (12013, '12013', 2, '12013.1')");
            // Route 11's serials 2 and 3 become 12013 and 12015, the later serials become 11001,
            // and serial 5 is added as 18001. The lane gate moves from 12002 to 12015.
            dbo.ExceSQL("INSERT INTO T_Base_Device (F_DeviceIndex, F_DeviceName, F_DeviceKindIndex) VALUES (12015, '12015', 2)");
            dbo.ExceSQL("UPDATE T_Base_Route_Device SET F_DeviceIndex=CASE F_SerialNumber WHEN 2 THEN 12013 WHEN 3 THEN 12015 ELSE 11001 END WHERE F_RouteIDSub=11 AND F_SerialNumber>1");
            dbo.ExceSQL("INSERT INTO T_Base_Route_Device (F_RouteIDSub, F_RouteID, F_DeviceIndex, F_SerialNumber) VALUES (11, 1, 18001, 5)");
            dbo.ExceSQL("UPDATE T_Base_Lane_Gate SET F_LaneGateDeviceIndex=12015 WHERE F_LaneGateDeviceIndex=12002");
            // The route and device edits only reach the engine after this reload, so it must come
            // before the task is added.
            Model.CGetInfo.AddDeviceInfo();
            AddControlTask(9, "1", "12001", "01-02-01");

            object detect = null;
            WaitFor(() => (detect = dbo.GetSingle("SELECT F_AheadDetect FROM T_Monitor_Task WHERE F_ManageTaskIndex=9 AND F_DeviceIndex=12001")) != null);
            // F_AheadDetect holds ';'-separated entries and Contains compares whole entries, so
            // "D12013.1" has to appear exactly, taken from the F_BindingDeviceOut set above.
            Assert.Contains("D12013.1", detect.ToString().Split(';'));
            Assert.Contains("I12008", detect.ToString().Split(';'));
        }

        [Fact]
        public void TheCraneDropChecksTheBoundAndTheCorrelatedDeviceOfTheNextConveyor()
        {
            // Gives conveyor 12003 a bound device and makes it the lane gate's correlated device
            // with a high detect. The crane's drop command (F_DeviceCommandIndex=5) is expected to
            // carry both.
            dbo.ExceSQL("UPDATE T_Base_Device SET F_BindingDevice='12003.1' WHERE F_DeviceIndex=12003");
            dbo.ExceSQL("UPDATE T_Base_Lane_Gate SET F_CorrelDeviceIndex=12003, F_HighDetect='12003.2' WHERE F_LaneGateDeviceIndex=12003");
            Model.CGetInfo.AddDeviceInfo();
            AddControlTask(11, "2", "02-03-01", "12004");

            object detect = null;
            WaitFor(() => (detect = dbo.GetSingle("SELECT F_AheadDetect FROM T_Monitor_Task WHERE F_ManageTaskIndex=11 AND F_DeviceIndex=11001 AND F_DeviceCommandIndex=5")) != null);
            Assert.Contains("D12003.1", detect.ToString().Split(';'));
            // The high detect from the lane gate is expected with a minus after the D, unlike the
            // bound device's entry.
            Assert.Contains("D-12003.2", detect.ToString().Split(';'));
        }

        [Fact]
        public void AnInboundTaskWithoutARouteToAnAbnormalStationAsksToBeRerouted()
        {
            // The destination row marks 12006 as an abnormal station for task kind 1, and the
            // static switch enables automatic rerouting.
            dbo.ExceSQL("INSERT INTO T_Base_Destination (F_TASKKIND, F_DESTINATION, F_AbendStation) VALUES (1, 12006, 1)");
            CStaticClass.DeviceErrorAutoModifyRoutePath = "1";
            try
            {
                AddControlTask(12, "1", "12001", "12006");   // no route from 12001 to 12006
                // With no route from 12001 to 12006, the engine writes a reroute request into
                // IO_CONTROL_APPLY and sets the control row to TASKALTERROUTEAPPLY.
                WaitFor(() => dboM.GetSingle("SELECT DEVICE_CODE FROM IO_CONTROL_APPLY WHERE CONTROL_ID=12") != null);
                Assert.Equal("12006", dboM.GetSingle("SELECT DEVICE_CODE FROM IO_CONTROL_APPLY WHERE CONTROL_ID=12"));
                Assert.Equal(Model.CGeneralFunction.TASKALTERROUTEAPPLY, Convert.ToInt32(dboM.GetSingle("SELECT CONTROL_STATUS FROM IO_CONTROL WHERE CONTROL_ID=12")));
            }
            finally
            {
                // The switch is static and outlives the test, so it is put back even when an
                // assertion fails.
                CStaticClass.DeviceErrorAutoModifyRoutePath = "0";
            }
        }

        [Fact]
        public void AnInventoryPlanBesideAHandTaskGetsOneTaskPerStep()
        {
            // A kind-4 hand task already sits in T_Manage_Task when the inventory plan for cell
            // 01-02-01 in aisle 18001 arrives as MANAGE_TASK_TYPE '3'.
            dbo.ExceSQL("INSERT INTO T_Manage_Task (FID, F_ManageTaskKindIndex, FIntoStepOK, FSTARTDEVICE, FENDDEVICE) VALUES (20001, 4, '1', 12002, 12001)");
            dboM.ExceSQL("INSERT INTO PurchaseOrders_Inv (CellNo, Aisle) VALUES ('01-02-01', '18001')");
            dboM.ExceSQL("INSERT INTO IO_CONTROL (CONTROL_ID, RELATIVE_CONTROL_ID, MANAGE_ID, STOCK_BARCODE, MANAGE_TASK_TYPE, CONTROL_TASK_TYPE, CONTROL_TASK_LEVEL, START_WAREHOUSE_CODE, START_DEVICE_CODE, END_WAREHOUSE_CODE, END_DEVICE_CODE, CONTROL_BEGIN_TIME, CONTROL_STATUS, BOX_QUANTITY, UNPACK_QUANTITY) VALUES (13, -1, 13, '11001', '3', '1', 0, '1', '18001', '1', '18001', '2026-01-01 08:00:00', 0, 0, 0)");

            WaitFor(() => Convert.ToInt32(dboM.GetSingle("SELECT CONTROL_STATUS FROM IO_CONTROL WHERE CONTROL_ID=13")) == Model.CGeneralFunction.TASKRUN);
            Assert.Equal(Model.CGeneralFunction.TASKRUN, Convert.ToInt32(dboM.GetSingle("SELECT CONTROL_STATUS FROM IO_CONTROL WHERE CONTROL_ID=13")));
            // The plan must become two distinct manage tasks with one command each for FMANAGEID
            // 13, while the control row reports TASKRUN.
            Assert.Equal(2, Convert.ToInt32(dbo.GetSingle("SELECT COUNT(DISTINCT FID) FROM T_Manage_Task WHERE FMANAGEID=13")));
            Assert.Equal(2, Convert.ToInt32(dbo.GetSingle("SELECT COUNT(*) FROM T_Monitor_Task WHERE F_ManageTaskIndex IN (SELECT FID FROM T_Manage_Task WHERE FMANAGEID=13)")));
        }

        [Fact]
        public void APausedOutboundTaskKeepsItsCellWhenItsLastStepFinishes()
        {
            AddControlTask(10, "2", "02-03-01", "12004");
            RunStep(11001, 0, " 0 0 0 1");
            RunStep(11001, 0, " 0 0 0 1");
            // The pause is set after the stacker steps and before the conveyor's last step.
            // Finishing that step therefore keeps IO_CONTROL at TASKSTOPOUTPUT and the cell at 1,
            // where OutboundTaskEmptiesItsCell ends at 0.
            dbo.ExceSQL("UPDATE T_Manage_Task SET FExceptionNO=@p0 WHERE FID=10", Model.CGeneralFunction.TASKSTOPOUTPUT);   // 人工暂停出库
            RunStep(12003, 24);

            Assert.Equal(Model.CGeneralFunction.TASKSTOPOUTPUT, Convert.ToInt32(dboM.GetSingle("SELECT CONTROL_STATUS FROM IO_CONTROL WHERE CONTROL_ID=10")));
            Assert.Equal(1, Convert.ToInt32(dbo.GetSingle("SELECT FCELLSTATUS FROM ST_CELL WHERE FCELLCODE='02-03-01'")));
        }

        [Theory]
        [InlineData(0, "P1001")]     // the label padded with NUL, as the scanner sends it
        [InlineData(100, "P1002")]   // on a connection whose feedback block starts at DB2 address 100
        public void AScannedPalletReleasesItsWaitingTask(int block, string label)
        {
            // Stopping retrieval ends the pick-up and splitting loops, so only the scanner's
            // feedback can change task 9's FSTATUS.
            Menu("MIStopRetriveTask_Click");   // the released task stays as it is
            // Device 65533 reads 16 bytes from block on PLC2. The scanner's bytes, from block+4
            // for 10 bytes, lie within that range in both cases: 0 to 13 or 100 to 113.
            AddDevice(65533, 28, "PLC2", -1, block, 16);
            AddDevice(13001, 7, "PLC2", -1, block + 4, 10);   // scanner: flag 2 at +0, the label from +4
            // FSTATUS -1 is the waiting state; the test expects the scan to set it to 0.
            dbo.ExceSQL("INSERT INTO T_Manage_Task (FID, F_ManageTaskKindIndex, FPALLETBARCODE, FCONTROLTASKTYPE, FSTARTDEVICE, FENDDEVICE, FSTATUS) VALUES (9, 1, @p0, 1, 12001, 18001, -1)", label);
            // Sends flag 2 and three zeros at block+4, then each label character's code and a
            // trailing 0. "P1001" becomes 80 49 48 48 49 0, so the label starts at block+8.
            plc.Handle("PLC2 DB2 " + (block + 4) + " 2 0 0 0 " + string.Join(" ", label.Select(c => (int)c)) + " 0");
            WaitFor(() => Convert.ToInt32(dbo.GetSingle("SELECT FSTATUS FROM T_Manage_Task WHERE FID=9")) == 0, 5000);
            Assert.Equal(0, Convert.ToInt32(dbo.GetSingle("SELECT FSTATUS FROM T_Manage_Task WHERE FID=9")));
        }

        [Fact]
        public void PairedConveyorsFinishingAtTheSamePollBothFinish()
        {
            // Raising 65534's read length to 66 lets the poll reach bytes 54 to 65, which hold
            // both new conveyors, 6 bytes each at 54 and 60.
            dbo.ExceSQL("UPDATE T_Base_Device SET F_DBWGetLength=66 WHERE F_DeviceIndex=65534");
            // Both devices are correlated ("1") and share DB1 address 70, so a single poll holds
            // both finish reports.
            AddDevice(12101, 2, "PLC1", 70, 54, 6, "1");   // the pair shares its DB1 address
            AddDevice(12102, 2, "PLC1", 70, 60, 6, "1");
            dbo.ExceSQL("INSERT INTO T_Manage_Task (FID, F_ManageTaskKindIndex, FCONTROLTASKTYPE, FSTARTDEVICE, FENDDEVICE) VALUES (9, 4, 1, 12101, 12102)");
            dbo.ExceSQL("INSERT INTO T_Monitor_Task (F_ManageTaskIndex, F_ManageTASKKINDINDEX, F_MonitorIndex, F_DeviceIndex, F_DeviceCommandIndex, F_Status) VALUES (9, 4, 901, 12101, 6, 1), (9, 4, 902, 12102, 6, 1)");
            // From byte 54: 0 2 3 133 0 0 finishes 901 (3*256+133) on 12101, then from byte 60: 0
            // 2 3 134 finishes 902 on 12102.
            plc.Handle("PLC1 DB2 54 0 2 3 133 0 0 0 2 3 134");   // 901 and 902 done
            WaitFor(() => dbo.GetSingle("SELECT F_MonitorIndex FROM T_Monitor_Task WHERE F_ManageTaskIndex=9") == null);
            Assert.Null(dbo.GetSingle("SELECT F_MonitorIndex FROM T_Monitor_Task WHERE F_ManageTaskIndex=9"));
            Assert.Equal(2, Convert.ToInt32(dbo.GetSingle("SELECT COUNT(*) FROM T_BAK_Monitor_Task WHERE F_ManageTaskIndex=9")));
        }

        [Fact]
        public void AgvStepGoesToTheAgvServerAndFinishesOnItsAnswer()
        {
            AgvStandIn agv = new AgvStandIn(new System.Net.IPEndPoint(System.Net.IPAddress.Parse("127.0.0.1"), 6000));
            agv.Start();
            try
            {
                AddControlTask(3, "3", "12005", "12006");
                // Both the command rows and TASKFINISH must be reached, within 40 s because the
                // AGV exchange runs over sockets.
                WaitFor(() => dbo.GetSingle("SELECT F_MonitorIndex FROM T_Monitor_Task WHERE F_ManageTaskIndex=3") == null
                    && Convert.ToInt32(dboM.GetSingle("SELECT CONTROL_STATUS FROM IO_CONTROL WHERE CONTROL_ID=3")) == Model.CGeneralFunction.TASKFINISH, 40000);
                Assert.Equal(Model.CGeneralFunction.TASKFINISH, Convert.ToInt32(dboM.GetSingle("SELECT CONTROL_STATUS FROM IO_CONTROL WHERE CONTROL_ID=3")));
                Assert.Null(dbo.GetSingle("SELECT F_MonitorIndex FROM T_Monitor_Task WHERE F_ManageTaskIndex=3"));
            }
            finally
            {
                agv.Stop();
            }
        }

        [Fact]
        public void AgvStepFinishesWhenTheListenerPortWasBusyAtTheFirstConnect()
        {
            // With commands off, only the pick-up loop stays alive. The listener's static state
            // can then be reset without its thread using it.
            Menu("MITurnOff_Click");
            WaitFor(() => LoopsRunning() == 1);   // only the pick-up runs on
            FieldInfo local = typeof(CListenAGVState).GetField("Localsocket", BindingFlags.Static | BindingFlags.NonPublic);
            // The existing socket is closed before the field is cleared, so it does not keep
            // holding its port.
            if (local.GetValue(null) != null) ((System.Net.Sockets.Socket)local.GetValue(null)).Close();
            local.SetValue(null, null);   // unbound and unconnected, as at the program's start
            typeof(CListenAGVState).GetField("ConnectedServer", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
            // Taking port 6001 first makes the engine's first bind fail when the commands are
            // switched on again.
            System.Net.Sockets.TcpListener busy = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 6001);   // device 1001's F_LocalPort
            busy.Start();
            Menu("MITurnOn_Click");
            // A non-null Localsocket shows the engine has made its first attempt; the port is
            // released only afterwards, so the bind must be retried.
            WaitFor(() => local.GetValue(null) != null);
            Thread.Sleep(300);   // the first bind has met the busy port
            busy.Stop();
            // Runs the whole AGV scenario in this instance, which passes only if the listener
            // recovered from the failed bind.
            AgvStepGoesToTheAgvServerAndFinishesOnItsAnswer();
        }

        [Fact]
        public void StartingTheAgvListenerAgainWhileItRunsKeepsIt()
        {
            WaitFor(() => LoopsRunning() == 6);
            // A second start while the thread runs must neither add nor lose a loop, so the count
            // stays at 6.
            CListenAGVState.StartListen();   // while its thread is alive
            Assert.Equal(6, LoopsRunning());
        }

        [Fact]
        public void StackerYPositionAbove255IsRead()
        {
            // Bytes 8 to 11 are 0 0 1 44, and 1*256+44=300. A value above 255 is only read
            // correctly if both bytes are combined.
            plc.Handle("PLC1 DB2 8 0 0 1 44");   // Y = 300
            // The ?. guards against the state still being null before the first poll; index 4
            // holds the Y position.
            WaitFor(() => CParsePLCData.GetDeviceState(11001)?[4] == 300, 5000);
            Assert.Equal(300, CParsePLCData.GetDeviceState(11001)[4]);
        }
    
        [Fact]
        public void DeviceErrorShowsInTheStatusLineAndTheAlarmLogAndTheTaskWaits()
        {
            AddControlTask(4, "1", "12001", "01-02-01");
            object mon = null;
            WaitFor(() => (mon = dbo.GetSingle("SELECT F_MonitorIndex FROM T_Monitor_Task WHERE F_DeviceIndex=12001 AND F_Status=1")) != null);
            int m = Convert.ToInt32(mon);

            // the conveyor reports a fault on its running step: the alarm log has it and the step waits
            plc.Handle("PLC1 DB2 12 0 31 " + (m >> 8) + " " + (m & 255));   // 电机过载
            WaitFor(() => dbo.GetSingle("SELECT F_ErrorIndex FROM T_Base_Device_Error_Log WHERE F_DeviceIndex=12001 AND F_ManageTaskNo=4") != null
                && Convert.ToInt32(dbo.GetSingle("SELECT F_Status FROM T_Monitor_Task WHERE F_MonitorIndex=@p0", m)) == 31);
            Assert.Equal(31, Convert.ToInt32(dbo.GetSingle("SELECT F_ErrorIndex FROM T_Base_Device_Error_Log WHERE F_DeviceIndex=12001 AND F_ManageTaskNo=4")));
            Assert.Equal(31, Convert.ToInt32(dbo.GetSingle("SELECT F_Status FROM T_Monitor_Task WHERE F_MonitorIndex=@p0", m)));

            // the conveyor finishes, but the crane has a fault: the status line says so and its step is not sent
            plc.Handle("PLC1 DB2 1 42");   // 取货无货
            WaitFor(() => Convert.ToInt32(dbo.GetSingle("SELECT F_ErrorCode FROM T_Base_Device WHERE F_DeviceIndex=11001")) == 42);
            plc.Handle("PLC1 DB2 12 0 2 " + (m >> 8) + " " + (m & 255));
            WaitFor(() => FrmControlMonitor.FormInstance.GetObjectText("tsStatus").Contains("设备索引11001有故障：取货无货"));
            Assert.Contains("设备索引11001有故障：取货无货", FrmControlMonitor.FormInstance.GetObjectText("tsStatus"));
            Assert.Null(dbo.GetSingle("SELECT F_MonitorIndex FROM T_Monitor_Task WHERE F_MonitorIndex=@p0", m));
            // Both stacker commands stay at F_Status 0: the conveyor step finished, but nothing
            // was sent to the faulty crane.
            Assert.Equal(2, Convert.ToInt32(dbo.GetSingle("SELECT COUNT(*) FROM T_Monitor_Task WHERE F_ManageTaskIndex=4 AND F_DeviceIndex=11001 AND F_Status=0")));
        }

        [Fact]
        public void RouteChangeReplyMovesTheTaskToItsPlaceAndLeavesOtherTasksCommands()
        {
            AddControlTask(5, "1", "12001", "01-02-01");
            WaitFor(() => dbo.GetSingle("SELECT F_MonitorIndex FROM T_Monitor_Task WHERE F_ManageTaskIndex=5 AND F_Status=1") != null);
            // a hand command runs on conveyor 12002 while the task, standing there, waits for a new route
            dbo.ExecuteSql("INSERT INTO T_Monitor_Task (F_ManageTaskIndex, F_ManageTASKKINDINDEX, F_MonitorIndex, F_DeviceIndex, F_DeviceCommandIndex, F_RouteID, F_Status, F_NumParam1, F_NumParam4) VALUES (1, 4, 900, 12002, 6, 11, 1, 12002, 12002)");
            dbo.ExecuteSql("UPDATE T_Monitor_Task SET F_Status=3 WHERE F_ManageTaskIndex=5");
            dbo.ExecuteSql("UPDATE T_Manage_Task SET FCurrentLocation=12002 WHERE FID=5");
            // TASKALTERROUTEREPLY, together with the new end cell, makes the engine re-split task
            // 5 from its current location 12002.
            dboM.ExecuteSql("UPDATE IO_CONTROL SET CONTROL_STATUS=@p0, END_DEVICE_CODE='01-02-02' WHERE CONTROL_ID=5", Model.CGeneralFunction.TASKALTERROUTEREPLY);

            WaitFor(() => Convert.ToInt32(dboM.GetSingle("SELECT CONTROL_STATUS FROM IO_CONTROL WHERE CONTROL_ID=5")) == Model.CGeneralFunction.TASKRUN);
            Assert.Equal(Model.CGeneralFunction.TASKRUN, Convert.ToInt32(dboM.GetSingle("SELECT CONTROL_STATUS FROM IO_CONTROL WHERE CONTROL_ID=5")));
            Assert.Equal("01-02-02", dbo.GetSingle("SELECT FENDCELL FROM T_Manage_Task WHERE FID=5").ToString());
            Assert.NotNull(dbo.GetSingle("SELECT F_MonitorIndex FROM T_Monitor_Task WHERE F_MonitorIndex=900"));
        }

        [Fact]
        public void TheMonitorPanelAndTheTaskListFollowTheTask()
        {
            AddControlTask(7, "1", "12001", "01-02-01");
            // DialogTests.Get reads a private field of the task list window by name.
            DataGridView manager = DialogTests.Get<DataGridView>(FrmTaskList.FormInstance, "dgvManager");
            DataGridView monitor = DialogTests.Get<DataGridView>(FrmTaskList.FormInstance, "dgvMonitor");
            WaitFor(() => manager.Rows.Count > 0 && monitor.Rows.Count == 3);
            // The grid's column is looked up by its header name, so renaming that column breaks
            // this line.
            Assert.Equal("7", manager.Rows[0].Cells["调度任务索引"].Value.ToString());
            Assert.Equal(3, monitor.Rows.Count);

            Control conveyor = FrmControlMonitor.FormInstance.Controls.Find("pb12001", true)[0];
            // One pixel of the Errconveyor resource serves as the reference. Comparing pixels
            // works even when the control holds a different Bitmap object from the same resource.
            Color err = ((Bitmap)new System.Resources.ResourceManager("ControlSystem.Properties.Resources", typeof(FrmMain).Assembly).GetObject("Errconveyor")).GetPixel(5, 5);
            // The index bytes are 0, so this fault arrives with no command attached.
            plc.Handle("PLC1 DB2 12 0 31 0 0");   // 12001: 电机过载
            WaitFor(() => ((Bitmap)conveyor.BackgroundImage).GetPixel(5, 5) == err);
            Assert.Equal(err, ((Bitmap)conveyor.BackgroundImage).GetPixel(5, 5));
        }

        [Fact]
        public void ASensorShowsItsSignalOnTheMonitorPanel()
        {
            // A read length of 55 covers bytes 0 to 54, so the sensor's byte is polled.
            dbo.ExceSQL("UPDATE T_Base_Device SET F_DBWGetLength=55 WHERE F_DeviceIndex=65534");
            // A length of 0.125 bytes is a single bit, and the last argument sets F_DeviceVisual
            // to 1.
            AddDevice(13101, 18, "PLC1", -1, 54, 0.125m, "0", 1);   // bit 1 of byte 54
            Panel sensor = new Panel { Visible = false };   // its picture, as the panel would have made it at start
            // Replacing the panel's dictionary entry lets the test watch the control that the
            // engine updates.
            DialogTests.Get<System.Collections.Generic.Dictionary<string, Control>>(FrmControlMonitor.FormInstance, "devices")["pb13101"] = sensor;
            // Byte value 2 sets bit 1 only, since 2 is 1 shifted left once.
            plc.Handle("PLC1 DB2 54 2");
            new CGetState().GetAllLESwitch();
            WaitFor(() => sensor.Visible, 2000);
            Assert.True(sensor.Visible);
            Assert.NotNull(sensor.BackgroundImage);
        }

        [Fact]
        public void StoppingRetrievalLeavesNewTasksWhileTheCommandSwitchStaysOn()
        {
            WaitFor(() => LoopsRunning() == 6);
            Menu("MIStopRetriveTask_Click");
            // Four loops remain: commands, PLC parsing, stacker parsing and the AGV listener are
            // expected to keep running.
            WaitFor(() => LoopsRunning() == 4);   // pick-up and splitting end, the rest runs on
            Assert.Equal(4, LoopsRunning());
            AddControlTask(8, "1", "12001", "01-02-01");
            // A fixed pause, since the test checks that nothing happens; a WaitFor would have no
            // condition to end on.
            Thread.Sleep(1500);
            Assert.Equal(0, Convert.ToInt32(dboM.GetSingle("SELECT CONTROL_STATUS FROM IO_CONTROL WHERE CONTROL_ID=8")));
            Assert.Null(dbo.GetSingle("SELECT FID FROM T_Manage_Task WHERE FID=8"));
            Assert.True(CStaticClass.Order);

            Menu("MIStartRetriveTask_Click");
            WaitFor(() => dbo.GetSingle("SELECT FID FROM T_Manage_Task WHERE FID=8") != null);
            Assert.NotNull(dbo.GetSingle("SELECT FID FROM T_Manage_Task WHERE FID=8"));
        }

        /// <summary>
        /// Counts which of the six engine classes still hold their static thread field, so the
        /// result ranges from 0 to 6. A renamed field makes GetField return null, and GetValue then
        /// throws.
        /// </summary>
        static int LoopsRunning()
        {
            int n = 0;
            foreach (Type t in new[] { typeof(CObtainTask), typeof(CDisassembleTask), typeof(CParsePLCData), typeof(CParseStack), typeof(CListenAGVState), typeof(CStaticClass) })
            {
                FieldInfo f = t.GetField(t == typeof(CParseStack) ? "mystackthread" : "mythread", BindingFlags.Static | BindingFlags.NonPublic);
                if (f.GetValue(null) != null) n++;
            }
            return n;
        }

        [Fact]
        public void TheMenusAndClosingTheWindowStopEveryLoop()
        {
            WaitFor(() => LoopsRunning() == 6);
            Assert.Equal(6, LoopsRunning());
            Menu("MITurnOff_Click");
            Menu("MIStopRetriveTask_Click");
            WaitFor(() => LoopsRunning() == 0);
            Assert.Equal(0, LoopsRunning());
            AddControlTask(6, "1", "12001", "01-02-01");
            Thread.Sleep(1500);
            Assert.Equal(0, Convert.ToInt32(dboM.GetSingle("SELECT CONTROL_STATUS FROM IO_CONTROL WHERE CONTROL_ID=6")));

            Menu("MITurnOn_Click");
            WaitFor(() => LoopsRunning() == 6);
            // With IfRemind set, closing raises a question that MessageBoxAnswer answers with OK.
            CStaticClass.IfRemind = true;   // as after the login
            try
            {
                using (new MessageBoxAnswer("OK")) main.Close();
                // Checked without waiting, so closing the window has to stop every loop before
                // Close returns.
                Assert.Equal(0, LoopsRunning());
            }
            finally
            {
                // IfRemind is static, so it is cleared for the tests that follow.
                CStaticClass.IfRemind = false;
            }
        }
    }

    /// <summary>
    /// The engine's helpers for splitting a task along a fixed route (T_Base_Route_Detail) and for choosing an inbound
    /// cell, run on their own without the engine's loops.
    /// </summary>
    public class RouteSplitTests
    {
        readonly DBOperator dbo = new DBOperator();
        readonly CCommonFunction ccf = new CCommonFunction();

        public RouteSplitTests()
        {
            TestDatabase.Reset();
            // The device cache is loaded once here because these tests call the helpers without
            // the engine's loops.
            Model.CGetInfo.AddDeviceInfo();
        }

        /// <summary>Creates the commands of route 9's details for manage task 50 and returns them as "device-command".</summary>
        string Split()
        {
            // Details are split in F_RouteDetailIndex order, each for manage task 50. Every
            // CreateMonitorTask call must return true.
            foreach (DataRowView d in dbo.ExceSQL("SELECT * FROM T_Base_Route_Detail WHERE F_RouteKindIndex=9 ORDER BY F_RouteDetailIndex").Tables[0].DefaultView)
            {
                Assert.True(ccf.CreateMonitorTask(d, 50, 1));
            }
            DataView dv = dbo.ExceSQL("SELECT F_DeviceIndex, F_DeviceCommandIndex FROM T_Monitor_Task WHERE F_ManageTaskIndex=50 ORDER BY F_MonitorIndex").Tables[0].DefaultView;
            // The commands come back in F_MonitorIndex order as device-command pairs, for example
            // "12003-4 12001-6 12002-6".
            return string.Join(" ", dv.Cast<DataRowView>().Select(r => r[0] + "-" + r[1]));
        }

        [Fact]
        public void EachRouteDetailGetsItsCommandsWhenTheyShareABlockingDevice()
        {
            dbo.ExecuteSql("INSERT INTO T_Base_Route_Detail (F_DetailIndex, F_RouteKindIndex, F_RouteDetailIndex, F_DeviceIndex, F_Orders, F_EndNode, F_BlockDevice) VALUES (1, 9, 1, 12001, '6', '0', '12003-4'), (2, 9, 2, 12002, '6', '1', '12003-4')");
            // Both details name the blocking command 12003-4, yet it must appear only once, before
            // the two conveyor commands.
            Assert.Equal("12003-4 12001-6 12002-6", Split());
        }

        [Fact]
        public void ARouteDetailTakesNoCommandLinkedToAnotherTasksCommand()
        {
            // a hand-over pair whose first command's index equals the detail's index
            dbo.ExecuteSql("INSERT INTO T_Monitor_Task (F_ManageTaskIndex, F_ManageTASKKINDINDEX, F_MonitorIndex, F_DeviceIndex, F_DeviceCommandIndex, F_Status, F_Associate) VALUES (60, 4, 1, 12003, 3, 0, 2), (60, 4, 2, 12004, 4, 0, NULL)");
            dbo.ExecuteSql("INSERT INTO T_Base_Route_Detail (F_DetailIndex, F_RouteKindIndex, F_RouteDetailIndex, F_DeviceIndex, F_Orders, F_EndNode) VALUES (1, 9, 1, 12001, '6', '1')");
            Assert.Equal("12001-6", Split());
        }

        [Fact]
        public void AnInboundCellIsFoundInABusyLaneWhenAnIdleLaneIsFull()
        {
            dbo.ExecuteSql("INSERT INTO T_Base_Route (F_RouteID, F_StartDevice, F_EndDevice, F_RouteKind, F_Status, F_AutoUpdate) VALUES (4, 12001, 18002, 1, 1, 1)");
            dbo.ExecuteSql("INSERT INTO ST_CELL (FID, FWAREHOUSE, FCELLCODE, FLaneWay, FStack, F_Z, F_X, F_Y, FCELLSTATUS, FRUNSTATUS, FPALLETBARCODE, FDoubleFork) VALUES (9, '1', '01-04-02', 18001, 11001, 1, 4, 2, 0, 0, '-', '0')");
            // Two inbound tasks target lane 18001, one at status 1 and one at 0, beside an empty
            // cell 01-04-02 in that lane and a route to lane 18002.
            dbo.ExecuteSql("INSERT INTO T_Manage_Task (FID, F_ManageTaskKindIndex, FCONTROLTASKTYPE, FSTARTDEVICE, FENDDEVICE, FSTATUS, FIntoStepOK) VALUES (1, 1, 1, 12001, 18001, 1, '1'), (2, 1, 1, 12001, 18001, 0, '1')");
            Assert.Equal("01-04-02", ccf.GetAvailableCellCode(12001));
            // Choosing the cell also reserves it, setting its FRUNSTATUS to 1.
            Assert.Equal(1, Convert.ToInt32(dbo.GetSingle("SELECT FRUNSTATUS FROM ST_CELL WHERE FCELLCODE='01-04-02'")));
        }
    }
}
