/*
 * Drives each dialog that FrmMain opens the way a user would. It takes the dialog's FormInstance,
 * shows it modelessly, sets its private controls found by reflection and clicks its buttons or
 * menu items. MessageBoxAnswer answers every box shown in between and records its text. Each test
 * starts from a reset database, with admin logged in and the device cache reloaded, and Dispose
 * closes every open form afterwards. The asserts read the rows, settings, files or grid cells the
 * dialog leaves behind.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CommonClassLib;
using DBFactory;
using Model;
using Xunit;

namespace ControlSystem.Tests
{
    /// <summary>
    /// The dialogs that FrmMain opens, each taken from its FormInstance as FrmMain does, shown without
    /// ShowDialog, filled in and clicked; the asserts read the rows (or settings, files) the dialog writes or shows.
    /// </summary>
    public class DialogTests : IDisposable
    {
        private readonly DBOperator dbo = new DBOperator();

        public DialogTests()
        {
            TestDatabase.Reset();
            // Several tests rely on admin being the logged-in user: FrmUsers refuses to delete it,
            // and FrmPassword changes its password.
            CStaticClass.UserID = "admin";
            CStaticClass.Order = false;
            // Reloads the device cache from the freshly reset tables, so cached device state from
            // an earlier test does not carry over.
            CGetInfo.AddDeviceInfo();
        }

        public void Dispose()
        {
            // The forms are copied to an array first, because disposing a form removes it from
            // OpenForms while it is being enumerated.
            foreach (Form f in Application.OpenForms.Cast<Form>().ToArray()) f.Dispose();
            FrmAutoCommand.FormInstance = null;   // it keeps its disposed form
        }

        /// <summary>
        /// Show, unlike ShowDialog, returns at once, so the test can keep working the form. The
        /// Load handlers run here and fill the grids and combo boxes the tests read.
        /// </summary>
        private static T Open<T>(T form) where T : Form
        {
            form.Show();
            return form;
        }

        /// <summary>A private field of the form or control; type names the class that declares it when that is a base class.</summary>
        internal static T Get<T>(object owner, string field, Type type = null)
        {
            // Only non-public instance fields are searched, and GetField does not return private
            // fields declared on a base class, so pass type for those. A wrong name makes GetField
            // return null, and the call then fails with a NullReferenceException.
            return (T)(type ?? owner.GetType()).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        private static void Click(object owner, string field)
        {
            object c = Get<object>(owner, field);
            // Designer fields clicked here are either Buttons or ToolStripItems such as menu
            // items; any other type fails the cast.
            if (c is Button) ((Button)c).PerformClick(); else ((ToolStripItem)c).PerformClick();
        }

        private object Single(string sql, params object[] args)
        {
            return dbo.GetSingle(sql, args);
        }

        [Fact]
        public void ConnectDBTestsAndSavesTheManageConnection()
        {
            string old = AppSettings.GetValue("ManConnString");
            // A copy of the manage database under a new file name gives the second connection
            // string a database that exists, while the first names a file that does not.
            File.Copy(TestDatabase.Manage, "Manage2.db", true);
            try
            {
                FrmConnectDB f = FrmConnectDB.FormInstance;
                // ConnectType chooses which setting the dialog edits; with "Manage" it shows
                // ManConnString, as the next assert checks.
                f.ConnectType = "Manage";
                Open(f);
                TextBox box = Get<TextBox>(f, "tbConnString");
                Assert.Equal(old, box.Text);
                using (MessageBoxAnswer mb = new MessageBoxAnswer())
                {
                    // The failing string is tested first and the working one second, so the
                    // recorded messages must appear in that order.
                    box.Text = "Data Source=NoSuch.db";
                    Click(f, "btTest");
                    box.Text = "Data Source=Manage2.db";
                    Click(f, "btTest");
                    Assert.Equal(new[] { "数据库连接失败，请检查连接串！", "数据库连接成功！" }, mb.Texts);
                    // Testing a connection leaves the setting alone; only btSave writes it.
                    Assert.Equal(old, AppSettings.GetValue("ManConnString"));
                    Click(f, "btSave");
                }
                Assert.Equal(DialogResult.OK, f.DialogResult);
                Assert.Equal("Data Source=Manage2.db", AppSettings.GetValue("ManConnString"));
                // A new operator opens with the saved string, so the change takes effect without a
                // restart.
                Assert.True(new DBOperator("ManConnString", "ManDBFactory").Open());
            }
            finally
            {
                // The app settings are shared by later tests, so the old string is restored even
                // when an assert fails.
                AppSettings.SetValue("ManConnString", old);
            }
        }

        [Fact]
        public void ModifyMonitorFinishesAWaitingCommand()
        {
            dbo.ExecuteSql("INSERT INTO T_Manage_Task (FID, F_ManageTaskKindIndex, FCONTROLTASKTYPE, FSTARTDEVICE, FENDDEVICE, FSTATUS, FIntoStepOK) VALUES (1, 2, 1, 12001, 12002, 0, '1')");
            // A task whose monitor command 7 waits (status 0) on device 12001; the dialog's grid
            // must list exactly this one command.
            dbo.ExecuteSql("INSERT INTO T_Monitor_Task (F_ManageTaskIndex, F_ManageTASKKINDINDEX, F_MonitorIndex, F_DeviceIndex, F_DeviceCommandIndex, F_RouteID, F_Status, F_NumParam1, F_NumParam2, F_NumParam3, F_NumParam4, F_NumParam5, F_NumParam6) VALUES (1, 2, 7, 12001, 6, 11, 0, 12001, 0, 0, 12002, 0, 0)");
            FrmModifyMonitor f = Open(FrmModifyMonitor.FormInstance);
            DataGridView grid = Get<DataGridView>(f, "dgvMonitor");
            Assert.Equal(1, grid.Rows.Count);
            // The menu item acts on the current row, so a cell of that row is selected before
            // clicking.
            grid.CurrentCell = grid.Rows[0].Cells["设备指令索引"];
            using (MessageBoxAnswer mb = new MessageBoxAnswer())
            {
                Click(f, "TSMmonitorOK");
                Assert.Equal(new[] { "您确认将设备指令7手工完成吗？" }, mb.Texts);
            }
            // Finishing by hand moves the command from T_Monitor_Task into T_BAK_Monitor_Task and
            // refreshes the grid until it is empty.
            Assert.Null(Single("SELECT F_MonitorIndex FROM T_Monitor_Task WHERE F_MonitorIndex=7"));
            Assert.NotNull(Single("SELECT F_MonitorIndex FROM T_BAK_Monitor_Task WHERE F_MonitorIndex=7"));
            Assert.Equal(0, grid.Rows.Count);
        }

        [Fact]
        public void ModifyManageFinishesOneTaskAndDeletesAnother()
        {
            // Finishing a task reports it to the manage API, so Hosts.ManageApiStandIn listens
            // locally and prints what it receives to Console, which is captured here.
            Hosts.ManageApiStandIn api = new Hosts.ManageApiStandIn("http://localhost:58926/");
            StringWriter hostsOut = new StringWriter();
            TextWriter console = Console.Out;
            // The writer is synchronized because the listener may write from another thread while
            // the test reads the captured text.
            Console.SetOut(TextWriter.Synchronized(hostsOut));
            api.Start();
            try
            {
                // The test body sits in its own method so that finally always stops the listener
                // and restores Console.Out, even when an assert fails.
                ModifyManage(hostsOut);
            }
            finally
            {
                api.Stop();
                Console.SetOut(console);
            }
        }

        private void ModifyManage(StringWriter hostsOut)
        {
            DBOperator dboM = new DBOperator("ManConnString", "ManDBFactory");
            foreach (int id in new[] { 1, 2 })
            {
                // Each id gets matching rows in both databases: an IO_CONTROL row on the manage
                // side, and on the control side a task with one waiting command. The rows are tied
                // by FID = CONTROL_ID and by the barcode P1 or P2.
                dboM.ExceSQL("INSERT INTO IO_CONTROL (CONTROL_ID, STOCK_BARCODE, CONTROL_TASK_TYPE, START_DEVICE_CODE, END_DEVICE_CODE, CONTROL_STATUS) VALUES (@p0, @p1, '1', '12001', '12002', 7)", id, "P" + id);
                dbo.ExecuteSql("INSERT INTO T_Manage_Task (FID, F_ManageTaskKindIndex, FPALLETBARCODE, FCONTROLTASKTYPE, FSTARTDEVICE, FENDDEVICE, FSTATUS, FIntoStepOK) VALUES (@p0, 1, @p1, 1, 12001, 12002, 1, '1')", id, "P" + id);
                dbo.ExecuteSql("INSERT INTO T_Monitor_Task (F_ManageTaskIndex, F_ManageTASKKINDINDEX, F_MonitorIndex, F_DeviceIndex, F_DeviceCommandIndex, F_RouteID, F_Status, F_NumParam1, F_NumParam4, F_TxtParam) VALUES (@p0, 1, @p0, 12001, 6, 11, 0, 12001, 12002, @p1)", id, "P" + id);
            }
            FrmModifyManage f = Open(FrmModifyManage.FormInstance);
            DataGridView grid = Get<DataGridView>(f, "dgvManager");
            ContextMenuStrip menu = Get<ContextMenuStrip>(f, "cmManager");
            // rightClick selects a cell in the row of the given task, then opens and closes the
            // context menu so its Opening handler records that task. It clicks the named item and
            // returns the message texts shown meanwhile.
            Func<int, string, List<string>> rightClick = (id, item) =>
            {
                grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().Single(r => Convert.ToInt32(r.Cells["调度任务索引"].Value) == id).Cells["表箱条码"];
                menu.Show(grid, new System.Drawing.Point(5, 5));   // its Opening handler names the task in TSManager
                menu.Close();
                using (MessageBoxAnswer mb = new MessageBoxAnswer())
                {
                    Click(f, item);
                    // The list is returned before using disposes mb; only the timer stops, so the
                    // texts stay readable.
                    return mb.Texts;
                }
            };
            Assert.Equal(2, grid.Rows.Count);

            Assert.Equal(new[] { "您确认表箱条码：“P1”，调度任务1已经被搬运到终点设备“12002”了吗？" }, rightClick(1, "TSMmanagerOK"));
            // Finishing sets the manage row's CONTROL_STATUS to TASKFINISH.
            Assert.Equal(Model.CGeneralFunction.TASKFINISH, Convert.ToInt32(dboM.GetSingle("SELECT CONTROL_STATUS FROM IO_CONTROL WHERE CONTROL_ID=1")));
            // The report reaches the listener asynchronously, so the captured output is polled
            // with a limit of 5000 before its text is asserted.
            EngineTests.WaitFor(() => hostsOut.ToString().Contains("CONTROL_ID=1"), 5000);
            Assert.Contains("管理系统收到任务完成 CONTROL_ID=1", hostsOut.ToString());
            // toolStripMenuItem1 is the cancel item; its prompt asks whether the pallet was
            // carried back to the start device 12001, and confirming it sets TASKDELETE.
            Assert.Equal(new[] { "您确认表箱条码：“P2”，调度任务2已经被取消操作，而且人工搬运托盘退回到起点设备“12001”了吗？" }, rightClick(2, "toolStripMenuItem1"));
            Assert.Equal(Model.CGeneralFunction.TASKDELETE, Convert.ToInt32(dboM.GetSingle("SELECT CONTROL_STATUS FROM IO_CONTROL WHERE CONTROL_ID=2")));

            // Both the finished task and the deleted task leave no task and no command rows, and
            // the grid is emptied.
            Assert.Null(Single("SELECT FID FROM T_Manage_Task"));
            Assert.Null(Single("SELECT F_MonitorIndex FROM T_Monitor_Task"));
            Assert.Equal(0, grid.Rows.Count);
        }

        [Fact]
        public void DeviceInfoEditSavesTheChosenDevicesState()
        {
            FrmDeviceInfoEdit f = Open(FrmDeviceInfoEdit.FormInstance);
            Click(f, "button2");   // 显示全部设备
            DataGridView grid = Get<DataGridView>(f, "dataGridView1");
            // The row is found by device index, so the test does not depend on the grid's sort
            // order.
            grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().Single(r => Convert.ToInt32(r.Cells["设备索引"].Value) == 12002).Cells[0];
            Click(f, "tsmEdit");
            Assert.Equal("12002", Get<TextBox>(f, "tbDeviceIndex").Text);
            // The choice is set through Text, the way a typed entry would be.
            Get<ComboBox>(f, "cbLockedState").Text = "-1:停用";
            Get<ComboBox>(f, "cbHaveGoods").Text = "有";
            Get<TextBox>(f, "tbDeviceName").Text = "停用的输送机";
            using (MessageBoxAnswer mb = new MessageBoxAnswer())
            {
                Click(f, "btSave");
                Assert.Equal(new[] { "您确认要修改设备状态吗？", "设备信息修改成功！" }, mb.Texts);
            }
            DataRow d = dbo.ExceSQL("SELECT * FROM T_Base_Device WHERE F_DeviceIndex=12002").Tables[0].Rows[0];
            // Saving the locked state -1 also sets F_ErrorCode to 98 and the cached RunState to 4.
            // The edited device then shows in the grid's first row with its new name.
            Assert.Equal(-1, Convert.ToInt32(d["F_LockedState"]));
            Assert.Equal(98, Convert.ToInt32(d["F_ErrorCode"]));
            Assert.Equal(1, Convert.ToInt32(d["F_HaveGoods"]));
            Assert.Equal("停用的输送机", d["F_DeviceName"]);
            Assert.Equal(4, CGetInfo.GetDeviceInfo(12002).RunState);
            Assert.Equal("停用的输送机", grid.Rows[0].Cells["设备名称"].Value);

            // the next device is locked by command 1205 and reserved by task 7; only its name is changed
            dbo.ExecuteSql("UPDATE T_Base_Device SET F_LockedState=1205, F_ManTaskReserve=7 WHERE F_DeviceIndex=12003");
            // The grid is reloaded so it reads the lock and reservation just written to 12003.
            Click(f, "button2");
            grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().Single(r => Convert.ToInt32(r.Cells["设备索引"].Value) == 12003).Cells[0];
            Click(f, "tsmEdit");
            // The edit form shows the stored lock value as it is.
            Assert.Equal("1205", Get<ComboBox>(f, "cbLockedState").Text);
            Get<TextBox>(f, "tbDeviceName").Text = "出库口";
            using (new MessageBoxAnswer()) Click(f, "btSave");
            d = dbo.ExceSQL("SELECT * FROM T_Base_Device WHERE F_DeviceIndex=12003").Tables[0].Rows[0];
            // Saving only a new name must leave the lock (1205), the error code (0) and the task
            // reservation (7) as they were.
            Assert.Equal(new[] { 1205, 0, 7 }, new[] { "F_LockedState", "F_ErrorCode", "F_ManTaskReserve" }.Select(c => Convert.ToInt32(d[c])));
        }

        [Fact]
        public void HandAssociateCommandQueuesTheLinkedConveyorAndRgvCommands()
        {
            // an RGV (kind 4) in front of conveyor 12002, which this plant has not
            dbo.ExecuteSql("INSERT INTO T_Base_Device (F_DeviceIndex, F_DeviceName, F_DeviceKindIndex) VALUES (14001, '1号RGV', 4)");
            // The gate row ties conveyor 12002 to RGV 14001, which is what lets the dialog pair a
            // conveyor command with an RGV command.
            dbo.ExecuteSql("INSERT INTO T_Base_RGV_Gate (F_RGVGateDeviceIndex, F_ChannelsIndex, F_Address, F_IFChannelLeft) VALUES (12002, 14001, 3, '1')");
            // Command names for kind 4 (RGV) and kind 2; the pairing for conveyor command 7 is RGV
            // command 3, whose name the combo must show.
            dbo.ExecuteSql("INSERT INTO T_Base_Device_Command (F_DeviceKindIndex, F_DeviceCommandIndex, F_DeviceCommandName, F_DeviceCommandKind) VALUES (4, 2, '左接货', 1), (4, 3, '左送货', 1), (2, 7, '接货', 1)");
            // Sub-route 91 of route 9 holds the RGV, and the RGV's queued command must carry it.
            dbo.ExecuteSql("INSERT INTO T_Base_Route_Device (F_RouteIDSub, F_RouteID, F_DeviceIndex, F_SerialNumber) VALUES (91, 9, 14001, 1)");
            FrmHandAssociateCommand f = Open(FrmHandAssociateCommand.FormInstance);
            // Conveyor 12002, which has the gate row, is preselected when the form opens.
            Assert.Equal(12002, Convert.ToInt32(Get<ComboBox>(f, "cbConveyorName").SelectedValue));
            Get<ComboBox>(f, "cbConveyorCommand").SelectedValue = 7;   // the conveyor takes the RGV's load
            Assert.Equal("左送货", Get<ComboBox>(f, "cbRGVCommand").Text);
            using (MessageBoxAnswer mb = new MessageBoxAnswer())
            {
                Click(f, "button7");
                Assert.Equal(new[] { "您确认要下达对接任务吗？" }, mb.Texts);
            }
            DataRow[] rows = dbo.ExceSQL("SELECT * FROM T_Monitor_Task ORDER BY F_MonitorIndex").Tables[0].Rows.Cast<DataRow>().ToArray();
            // The two commands come out in index order: the conveyor's command 7 with no associate
            // (DBNull read as 0), then the RGV's command 3. The RGV's F_Associate holds the
            // conveyor command's monitor index.
            Assert.Equal(new[] { "12002 7 0", "14001 3 " + rows[0]["F_MonitorIndex"] }, rows.Select(r => r["F_DeviceIndex"] + " " + r["F_DeviceCommandIndex"] + " " + (r["F_Associate"] is DBNull ? "0" : r["F_Associate"].ToString())));
            // Both commands carry manage-task kind 4, the same value the hand command dialog
            // writes.
            Assert.All(rows, r => Assert.Equal(4, Convert.ToInt32(r["F_ManageTASKKINDINDEX"])));
            // Each command takes the sub-route that holds its own device: the conveyor's from
            // T_Base_Route_Device, the RGV's 91.
            Assert.Equal(Convert.ToInt32(Single("SELECT F_RouteIDSub FROM T_Base_Route_Device WHERE F_DeviceIndex=12002")), Convert.ToInt32(rows[0]["F_RouteID"]));
            Assert.Equal(91, Convert.ToInt32(rows[1]["F_RouteID"]));
        }

        [Fact]
        public void HandCommandQueuesOneConveyorCommand()
        {
            FrmHandCommand f = Open(FrmHandCommand.FormInstance);
            Get<ComboBox>(f, "cbDeviceName").SelectedValue = 12001;
            Get<ComboBox>(f, "cbDeviceCommand").SelectedValue = 6;
            ComboBox target = Get<ComboBox>(f, "cbTarget");
            // With command 6 chosen the target combo is enabled, so a target can be set.
            Assert.True(target.Enabled);
            target.SelectedValue = 12002;
            using (MessageBoxAnswer mb = new MessageBoxAnswer())
            {
                Click(f, "button1");
                // Only the first box's text is checked; any box that follows is still answered.
                Assert.Equal("您确认要下达手工任务吗？", mb.Texts[0]);
            }
            DataRow r = dbo.ExceSQL("SELECT * FROM T_Monitor_Task WHERE F_DeviceIndex=12001").Tables[0].Rows[0];
            Assert.Equal(4, Convert.ToInt32(r["F_ManageTASKKINDINDEX"]));
            Assert.Equal(6, Convert.ToInt32(r["F_DeviceCommandIndex"]));
            Assert.Equal(0, Convert.ToInt32(r["F_Status"]));
            Assert.Equal(12001, Convert.ToInt32(r["F_NumParam1"]));
            Assert.Equal(12002, Convert.ToInt32(r["F_NumParam4"]));
            // The route written is the sub-route that holds the start device 12001.
            Assert.Equal(Convert.ToInt32(Single("SELECT F_RouteIDSub FROM T_Base_Route_Device WHERE F_DeviceIndex=12001")), Convert.ToInt32(r["F_RouteID"]));
            // The task index is drawn from T_Base_Manage_Task_Index_Hand_Task, whose stored value
            // must equal the new command's F_ManageTaskIndex.
            Assert.Equal(Convert.ToInt32(r["F_ManageTaskIndex"]), Convert.ToInt32(Single("SELECT F_ManageTaskIndex FROM T_Base_Manage_Task_Index_Hand_Task")));
        }

        [Fact]
        public void RouteEditDisablesAndEnablesARoute()
        {
            // The route with the lowest id is the one toggled; First picks its row in the grid.
            int route = Convert.ToInt32(Single("SELECT MIN(F_RouteID) FROM T_Base_Route"));
            FrmRouteEdit f = Open(FrmRouteEdit.FormInstance);
            DataGridView grid = Get<DataGridView>(f, "dgvRoute");
            DataGridViewRow row = grid.Rows.Cast<DataGridViewRow>().First(x => Convert.ToInt32(x.Cells["路径索引"].Value) == route);
            grid.CurrentCell = row.Cells[0];
            // Selecting a route fills the device grid below it, so a non-empty grid shows the
            // selection took effect.
            Assert.True(Get<DataGridView>(f, "dgvRouteDevice").Rows.Count > 0);
            Click(f, "btDisable");
            // Disabling clears both F_Status and F_AutoUpdate; enabling is checked only on
            // F_Status.
            Assert.Equal(0, Convert.ToInt32(Single("SELECT F_Status FROM T_Base_Route WHERE F_RouteID=@p0", route)));
            Assert.Equal(0, Convert.ToInt32(Single("SELECT F_AutoUpdate FROM T_Base_Route WHERE F_RouteID=@p0", route)));
            // The current row's status text changes without the route being selected again.
            Assert.Equal("禁用", grid.CurrentRow.Cells["路径状态"].Value);
            Click(f, "btEnable");
            Assert.Equal(1, Convert.ToInt32(Single("SELECT F_Status FROM T_Base_Route WHERE F_RouteID=@p0", route)));
            Assert.Equal("启用", grid.CurrentRow.Cells["路径状态"].Value);
        }

        [Fact]
        public void DeviceErrorLogShowsTheAlarmsOfADeviceAndDate()
        {
            string today = DateTime.Today.ToString("yyyy-MM-dd");
            // Three rows are written: today for 11001 (task 5), three days earlier for 11001 (task
            // 6), and today for 12001 (task 7).
            string before = DateTime.Today.AddDays(-3).ToString("yyyy-MM-dd");
            dbo.ExecuteSql("INSERT INTO T_Base_Device_Error_Log (F_ManageTaskNo, F_DeviceIndex, F_ErrorIndex, F_DateTime) VALUES (5, 11001, 30, @p0)", today + " 10:00:00");
            dbo.ExecuteSql("INSERT INTO T_Base_Device_Error_Log (F_ManageTaskNo, F_DeviceIndex, F_ErrorIndex, F_DateTime) VALUES (6, 11001, 31, @p0)", before + " 10:00:00");
            dbo.ExecuteSql("INSERT INTO T_Base_Device_Error_Log (F_ManageTaskNo, F_DeviceIndex, F_ErrorIndex, F_DateTime) VALUES (7, 12001, 31, @p0)", today + " 11:00:00");
            FrmDeviceErrorLog f = Open(FrmDeviceErrorLog.FormInstance);
            DataGridView grid = Get<DataGridView>(f, "dgvLog");
            // On opening, the grid shows the two rows of today (tasks 5 and 7) for all devices;
            // task 6 is outside the default date range.
            Assert.Equal(2, grid.Rows.Count);
            Get<ComboBox>(f, "cbDevice").SelectedValue = 11001;
            Click(f, "btQuery");
            // Filtering to device 11001 leaves only task 5.
            Assert.Equal(1, grid.Rows.Count);
            Assert.Equal(5, Convert.ToInt32(grid.Rows[0].Cells["调度任务索引"].Value));
            // The fault name is looked up in T_Base_Device_State by the device's kind (1 for
            // 11001, as DataLayerTests reads) and the error index 30.
            Assert.Equal(Single("SELECT F_DeviceErrorName FROM T_Base_Device_State WHERE F_DeviceKindIndex=1 AND F_DeviceErrorIndex=30"), grid.Rows[0].Cells["故障名称"].Value);
            Get<DateTimePicker>(f, "dtpStart").Value = DateTime.Today.AddDays(-3);
            Click(f, "btQuery");
            // Moving the start date back three days brings in task 6, giving two rows for 11001.
            Assert.Equal(2, grid.Rows.Count);
        }

        [Fact]
        public void BrowseDarkCasketShowsTheLogFilesCCarryConvertWrites()
        {
            // The test starts with no folder so that the list holds exactly the one file written
            // next.
            if (Directory.Exists("LoginDarkCasket")) Directory.Delete("LoginDarkCasket", true);
            // The entry goes into the LoginDarkCasket folder, and its fields are joined with "**"
            // in the file's text.
            CCarryConvert.WriteDarkCasket("Login", "UserID：admin的操作日志", "成功登录系统", "", "");
            FrmBrowseDarkCasket f = Open(FrmBrowseDarkCasket.FormInstance);
            ComboBox folders = Get<ComboBox>(f, "cbFolder");
            // Choosing the folder fills the file list, and choosing a file fills tbContent with
            // its text.
            folders.SelectedItem = "LoginDarkCasket";
            ListBox files = Get<ListBox>(f, "lbFiles");
            Assert.Single(files.Items);
            files.SelectedIndex = 0;
            Assert.Contains("UserID：admin的操作日志**成功登录系统", Get<TextBox>(f, "tbContent").Text);
        }

        [Fact]
        public void ReadCommLogReturnsTheRecordsOfTheDay()
        {
            CCarryConvert.WriteDarkCasket("OPCClient", "写", "PLC1", "DB1 0 1");
            // ReadCommLog takes the day as ToShortDateString text in the current culture and
            // returns that day's records with fields joined by "**".
            Assert.Contains("**OPCClient**写**PLC1**DB1 0 1", CCarryConvert.ReadCommLog(DateTime.Today.ToShortDateString()));
        }

        [Fact]
        public void DarkCasketSavesTheBlackBoxSettings()
        {
            // Both settings are saved so that finally can restore them for later tests.
            string size = AppSettings.GetValue("DarkCasketSize"), days = AppSettings.GetValue("DarkCasketDays");
            try
            {
                FrmDarkCasket f = Open(FrmDarkCasket.FormInstance);
                Assert.Equal(size, Get<TextBox>(f, "tbSize").Text);
                using (MessageBoxAnswer mb = new MessageBoxAnswer())
                {
                    // Size 0 is refused with a message and nothing is saved; the second click
                    // saves both values.
                    Get<TextBox>(f, "tbSize").Text = "0";
                    Click(f, "button1");
                    Get<TextBox>(f, "tbSize").Text = "2048";
                    Get<TextBox>(f, "tbDays").Text = "7";
                    Click(f, "button1");
                    Assert.Equal(new[] { "黑匣子文件大小必须是正整数（字节）！", "保存成功！" }, mb.Texts);
                }
                // Reading through AppSettingsReader as long checks that the values were written
                // where the configuration system sees them, and in a form that parses as numbers.
                Assert.Equal(2048L, (long)new System.Configuration.AppSettingsReader().GetValue("DarkCasketSize", typeof(long)));
                Assert.Equal(7L, (long)new System.Configuration.AppSettingsReader().GetValue("DarkCasketDays", typeof(long)));
            }
            finally
            {
                AppSettings.SetValue("DarkCasketSize", size);
                AppSettings.SetValue("DarkCasketDays", days);
            }
        }

        [Fact]
        public void UsersAddsChangesAndDeletesAUser()
        {
            FrmUsers f = Open(FrmUsers.FormInstance);
            using (MessageBoxAnswer mb = new MessageBoxAnswer())
            {
                Get<TextBox>(f, "tbUserID").Text = "op1";
                Get<TextBox>(f, "tbUserName").Text = "操作员";
                Get<TextBox>(f, "tbPassword").Text = "p1";
                // The passwords differ, so the first add is refused with a message; the same add
                // succeeds once they match.
                Get<TextBox>(f, "tbPassword2").Text = "p2";
                Click(f, "btAdd");
                Get<TextBox>(f, "tbPassword2").Text = "p1";
                Click(f, "btAdd");
                Assert.Equal("p1", Single("SELECT F_Password FROM T_Base_Users WHERE F_UserID='op1'"));
                // The grid now lists admin and op1.
                Assert.Equal(2, Get<DataGridView>(f, "dgvUsers").Rows.Count);

                Get<TextBox>(f, "tbUserName").Text = "班长";
                // On modify, blank password boxes keep the stored password, so only the name
                // changes.
                Get<TextBox>(f, "tbPassword").Text = "";
                Get<TextBox>(f, "tbPassword2").Text = "";
                Click(f, "btModify");
                Assert.Equal("班长", Single("SELECT F_UserName FROM T_Base_Users WHERE F_UserID='op1'"));
                Assert.Equal("p1", Single("SELECT F_Password FROM T_Base_Users WHERE F_UserID='op1'"));

                // Deletes the user still named in tbUserID (op1) after a confirmation.
                Click(f, "btDelete");
                Assert.Null(Single("SELECT F_UserID FROM T_Base_Users WHERE F_UserID='op1'"));
                // The logged-in admin cannot be deleted: the refusal comes with no confirmation
                // before it, as the recorded texts show.
                Get<TextBox>(f, "tbUserID").Text = "admin";
                Click(f, "btDelete");
                Assert.NotNull(Single("SELECT F_UserID FROM T_Base_Users WHERE F_UserID='admin'"));
                Assert.Equal(new[] { "两次输入的密码不一致！", "您确认要删除用户“op1”吗？", "不能删除当前登录的用户！" }, mb.Texts);
            }
        }

        [Fact]
        public void PasswordChangesTheLoggedInUsersPasswordAfterCheckingTheOldOne()
        {
            FrmPassword f = Open(FrmPassword.FormInstance);
            using (MessageBoxAnswer mb = new MessageBoxAnswer())
            {
                // A wrong old password changes nothing, so the stored password stays "admin".
                Get<TextBox>(f, "tbOldPassword").Text = "wrong";
                Get<TextBox>(f, "tbNewPassword").Text = "new1";
                Get<TextBox>(f, "tbNewPassword2").Text = "new1";
                Click(f, "button1");
                Assert.Equal("admin", Single("SELECT F_Password FROM T_Base_Users WHERE F_UserID='admin'"));
                Get<TextBox>(f, "tbOldPassword").Text = "admin";
                Click(f, "button1");
                Assert.Equal(new[] { "原密码错误！", "密码修改成功！" }, mb.Texts);
            }
            Assert.Equal("new1", Single("SELECT F_Password FROM T_Base_Users WHERE F_UserID='admin'"));
        }

        [Fact]
        public void SystemInitReloadsTheDeviceCaches()
        {
            // The name is changed only in the database and DeviceInit is cleared, so the asserts
            // show that the dialog reloaded the cache and set the flag again.
            dbo.ExecuteSql("UPDATE T_Base_Device SET F_DeviceName='改名的输送机' WHERE F_DeviceIndex=12001");
            CStaticClass.DeviceInit = false;
            FrmSystemInit f = Open(FrmSystemInit.FormInstance);
            using (MessageBoxAnswer mb = new MessageBoxAnswer())
            {
                Click(f, "button1");
                Assert.Equal(new[] { "您确认要重新装载设备信息吗？", "系统初始化完成！" }, mb.Texts);
            }
            Assert.True(CStaticClass.DeviceInit);
            Assert.Equal("改名的输送机", CGetInfo.GetDeviceInfo(12001).DeviceName);
        }

        [Fact]
        public void AutoCommandWritesTheTaskFromTheChosenCellAndWantsACellWhenALaneIsTheEnd()
        {
            FrmAutoCommand f = Open(FrmAutoCommand.FormInstance);
            ComboBox start = Get<ComboBox>(f, "cbstartposition");
            // The first cell with status 1, ordered by FID, gives the lane, cell code and barcode
            // that the rest of the test follows.
            DataRow cell = dbo.ExceSQL("SELECT FLaneWay, FCELLCODE, FPALLETBARCODE FROM ST_CELL WHERE FCELLSTATUS=1 ORDER BY FID").Tables[0].Rows[0];
            int lane = Convert.ToInt32(cell["FLaneWay"]);
            ComboBox type = Get<ComboBox>(f, "cbtasktype");
            // Selects the task type whose IO type has a route starting at the lane. FindIndex
            // gives -1, meaning no selection, if none has one.
            type.SelectedIndex = type.Items.Cast<DataRowView>().ToList().FindIndex(t =>
                dbo.ExceSQL("SELECT F_StartDevice FROM T_Base_Route WHERE F_StartDevice=@p0 AND F_RouteKind=@p1", lane, Convert.ToInt32(new CCommonFunction().GetIOType(t["FCODE"].ToString()))).Tables[0].Rows.Count > 0);
            // Choosing the lane as start puts a single UCellPanel for that lane into plCell.
            start.SelectedValue = lane;
            UCellPanel panel = Get<Panel>(f, "plCell").Controls.OfType<UCellPanel>().Single();
            Assert.Equal(lane.ToString(), panel.Laneway);
            DataGridView grid = Get<DataGridView>(panel, "dgvCell");
            // Finds the grid cell whose text is the cell code; Single fails if the code is missing
            // or appears twice.
            DataGridViewCell chosen = grid.Rows.Cast<DataGridViewRow>().SelectMany(r => r.Cells.Cast<DataGridViewCell>()).Single(c => (c.Value ?? "").ToString() == cell["FCELLCODE"].ToString());
            // The click handler is private, so it is invoked directly with the cell's column and
            // row index.
            typeof(UCellPanel).GetMethod("dgvCell_CellClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(panel, new object[] { grid, new DataGridViewCellEventArgs(chosen.ColumnIndex, chosen.RowIndex) });
            // Clicking the cell fills the start site and the pallet barcode.
            Assert.Equal(cell["FCELLCODE"].ToString(), Get<ComboBox>(f, "tbstartsite").Text);
            Assert.Equal(cell["FPALLETBARCODE"].ToString(), Get<TextBox>(f, "tbFPALLETBARCODE").Text);

            ComboBox end = Get<ComboBox>(f, "cbendposition");
            // The end is taken from a route that starts at the lane.
            end.SelectedValue = Convert.ToInt32(Single("SELECT F_EndDevice FROM T_Base_Route WHERE F_StartDevice=@p0", lane));
            Click(f, "button1");
            DataRow task = dbo.ExceSQL("SELECT * FROM T_Manage_Task").Tables[0].Rows[0];
            // The new task carries kind 2 and the chosen type, lane, cell, end device and barcode.
            Assert.Equal(2, Convert.ToInt32(task["F_ManageTaskKindIndex"]));
            Assert.Equal(type.SelectedValue.ToString(), task["FCONTROLTASKTYPE"].ToString());
            Assert.Equal(lane, Convert.ToInt32(task["FSTARTDEVICE"]));
            Assert.Equal(cell["FCELLCODE"].ToString(), task["FSTARTCELL"].ToString());
            Assert.Equal(end.SelectedValue.ToString(), task["FENDDEVICE"].ToString());
            Assert.Equal(cell["FPALLETBARCODE"].ToString(), task["FPALLETBARCODE"].ToString());
            // 追加特殊命令 (hidden): a barcode to compare, which the task's splitting reads
            Get<TextBox>(f, "txtparm").Text = "P1001";
            // button2 is hidden, so its handler is called by reflection; it stores txtparm against
            // the task just written.
            typeof(FrmAutoCommand).GetMethod("button2_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(f, new object[] { null, EventArgs.Empty });
            // The barcode is read back as string parameter 2 with code "003" of that task's FID.
            Assert.Equal("P1001", new CCommonFunction().GetStringParm(Convert.ToInt32(task["FID"]), 2, "003"));

            // an inbound task into the lane, with no cell chosen
            type.SelectedIndex = type.Items.Cast<DataRowView>().ToList().FindIndex(t =>
                dbo.ExceSQL("SELECT F_EndDevice FROM T_Base_Route WHERE F_EndDevice=@p0 AND F_RouteKind=@p1", lane, Convert.ToInt32(new CCommonFunction().GetIOType(t["FCODE"].ToString()))).Tables[0].Rows.Count > 0);
            end.SelectedValue = lane;
            using (MessageBoxAnswer mb = new MessageBoxAnswer())
            {
                Click(f, "button1");
                // A lane as the end with no shelf cell chosen is refused, and no second task is
                // written.
                Assert.Equal(new[] { "终点位置是巷道，所以必须指定货架位置！" }, mb.Texts);
            }
            Assert.Single(dbo.ExceSQL("SELECT FID FROM T_Manage_Task").Tables[0].Rows);
        }

        [Fact]
        public void AutoCommandTakesTheForkFromTheGateRowOfTheShuttleAtEitherEnd()
        {
            // rail shuttle 3801 as an AGV gate using the far fork, and a conveyor without a fork setting
            dbo.ExecuteSql("INSERT INTO T_Base_Device (F_DeviceIndex, F_DeviceName, F_DeviceKindIndex) VALUES (3801, '1巷道轨道摆渡车', 4)");
            // F_UseAwayFork "1" on the shuttle's gate row is the value both tasks must carry.
            dbo.ExecuteSql("INSERT INTO T_Base_AGV_Gate (F_AGVGateDeviceIndex, F_ChannelsIndex, F_Address, F_Sequence, F_Active, F_UseAwayFork) VALUES (3801, 1, 3801, 3, 1, '1')");
            dbo.ExecuteSql("INSERT INTO T_Base_Route (F_RouteID, F_StartDevice, F_EndDevice, F_RouteKind) VALUES (8, 3801, 12004, 2), (9, 12001, 3801, 1)");
            // The conveyor's F_DoubleFork is "0", so the fork value can only come from the
            // shuttle, whichever end of the route it is on.
            dbo.ExecuteSql("UPDATE T_Base_Device SET F_DoubleFork='0' WHERE F_DeviceIndex=12001");
            // The cache is reloaded so the form sees the new shuttle and the changed conveyor.
            CGetInfo.AddDeviceInfo();
            FrmAutoCommand f = Open(FrmAutoCommand.FormInstance);
            // Route 8 starts at the shuttle (type 2) and route 9 ends at it (type 1).
            foreach (int[] route in new[] { new[] { 2, 3801, 12004 }, new[] { 1, 12001, 3801 } })
            {
                Get<ComboBox>(f, "cbtasktype").SelectedValue = route[0].ToString();
                Get<ComboBox>(f, "cbstartposition").SelectedValue = route[1];
                Get<ComboBox>(f, "cbendposition").SelectedValue = route[2];
                Click(f, "button1");
                // Each task is found by its start and end devices and must take FUseAwayFork "1"
                // from the gate row.
                Assert.Equal("1", Single("SELECT FUseAwayFork FROM T_Manage_Task WHERE FSTARTDEVICE=@p0 AND FENDDEVICE=@p1", route[1], route[2]));
            }
        }
    }

    /// <summary>
    /// Answers the MessageBoxes shown while it lives (Mono's MessageBoxForm) with the given button and records their texts.
    /// </summary>
    internal sealed class MessageBoxAnswer : IDisposable
    {
        /// <summary>
        /// Texts holds the message of each box once, in the order the boxes first appeared.
        /// </summary>
        public readonly List<string> Texts = new List<string>();
        /// <summary>
        /// A box that is still up on a later tick is clicked again, but its text is not recorded a
        /// second time.
        /// </summary>
        private readonly HashSet<Form> seen = new HashSet<Form>();
        /// <summary>
        /// A Windows Forms Timer ticks on the UI thread, including inside the modal loop of
        /// MessageBox.Show. That is how a box is answered while the PerformClick that raised it is
        /// still waiting.
        /// </summary>
        private readonly Timer timer = new Timer { Interval = 50 };

        /// <summary>
        /// button is matched against the button captions; if no button has that caption, the box's
        /// first button is clicked.
        /// </summary>
        public MessageBoxAnswer(string button = "OK")
        {
            timer.Tick += delegate
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                {
                    if (f.GetType().Name != "MessageBoxForm" || !f.Visible) continue;
                    // msgbox_text is the private field of Mono's MessageBoxForm that holds the
                    // message.
                    if (seen.Add(f)) Texts.Add(DialogTests.Get<string>(f, "msgbox_text"));
                    Button b = f.Controls.OfType<Button>().FirstOrDefault(x => x.Text == button) ?? f.Controls.OfType<Button>().First();
                    b.PerformClick();   // again on the next tick if the box is still up
                }
            };
            timer.Start();
        }

        public void Dispose()
        {
            // Stops further ticks, so any box that is still open is no longer answered.
            timer.Dispose();
        }
    }
}
