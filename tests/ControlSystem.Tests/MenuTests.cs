/*
 * Clicks FrmMain's menu and tray commands and checks their effects: the exit prompt, the about
 * box, the double-fork wait setting, the lane filter for fetching tasks, both backups, record
 * clearing, the task history and the data clear. The constructor gives each test a reset database,
 * the admin user and a new FrmMain. Dispose clears IfRemind, disposes the window and nulls
 * FrmControlMonitor.FormInstance. Click walks a menu path by item text and clicks the last item,
 * with message boxes answered and collected. When and Save arm a 50 ms timer before the click, so
 * that a modal form opened by the click is filled in and closed from inside its own message loop.
 * DeviceLibraryTests calls the RFID and LED helpers directly.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CommonClassLib;
using DBFactory;
using Microsoft.Win32;
using Mono.Data.Sqlite;
using Xunit;

namespace ControlSystem.Tests
{
    /// <summary>
    /// FrmMain's menu commands that DialogTests leaves out, each clicked in its menu; message boxes and dialogs are answered by timers.
    /// </summary>
    public class MenuTests : IDisposable
    {
        /// <summary>
        /// Seeds and reads rows directly, outside the window; the lane test makes a second
        /// DBOperator for the manage database.
        /// </summary>
        private readonly DBOperator dbo = new DBOperator();
        private readonly FrmMain main;

        public MenuTests()
        {
            TestDatabase.Reset();
            // UserID is set to the user a login would leave before the window is built.
            CStaticClass.UserID = "admin";
            main = new FrmMain();
        }

        public void Dispose()
        {
            // IfRemind is shared static state that the exit test sets to true, so it is cleared
            // before main is disposed.
            CStaticClass.IfRemind = false;
            main.Dispose();
            FrmControlMonitor.FormInstance = null;
        }

        /// <summary>Clicks the menu item at this path of texts, answering message boxes with the button; returns their texts.</summary>
        private List<string> Click(string button, params string[] path)
        {
            ToolStripItemCollection items = main.menuStrip1.Items;
            ToolStripMenuItem item = null;
            // Each text picks one item at the current level and then moves down into its
            // drop-down. Single throws if a level has no item with that text or has two. With an
            // empty path, item stays null.
            foreach (string text in path)
            {
                item = items.OfType<ToolStripMenuItem>().Single(i => i.Text == text);
                items = item.DropDownItems;
            }
            using (MessageBoxAnswer mb = new MessageBoxAnswer(button))
            {
                // PerformClick runs the handler before it returns, so Texts is read after every
                // box that handler raised.
                item.PerformClick();
                return mb.Texts;
            }
        }

        /// <summary>Runs answer once, from a timer, when shown() says the dialog is up.</summary>
        internal static Timer When(Func<bool> shown, Action answer)
        {
            // Windows Forms timer ticks are only handled while a message loop runs, such as the
            // one inside a modal form or a message box.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += delegate
            {
                // Polling until shown() is true allows the timer to be armed before the click that
                // opens the dialog.
                if (!shown()) return;
                // The timer is stopped before answer() so that a message box or nested loop opened
                // by answer cannot run it a second time.
                timer.Stop();
                answer();
            };
            timer.Start();
            // The timer is returned so that callers dispose it in a using block, which stops it
            // even if the dialog never appeared.
            return timer;
        }

        /// <summary>Types the file name into FrmMain's save dialog (Mono's managed FileDialog) and presses its Save button.</summary>
        private Timer Save(string file)
        {
            SaveFileDialog dialog = DialogTests.Get<SaveFileDialog>(main, "saveFileDialog1");
            // The form, file-name box and Save button are fields declared on FileDialog, so that
            // type is passed for the lookup instead of SaveFileDialog.
            return When(() => DialogTests.Get<Form>(dialog, "form", typeof(FileDialog)).Visible, () =>
            {
                DialogTests.Get<ComboBox>(dialog, "fileNameComboBox", typeof(FileDialog)).Text = file;
                DialogTests.Get<Button>(dialog, "openSaveButton", typeof(FileDialog)).PerformClick();
            });
        }

        /// <summary>A time as the program writes it into the task tables: "u" without its 'Z'.</summary>
        private static string Time(DateTime t)
        {
            // The "u" format ends in 'Z' but does not convert the time to UTC. Dropping the last
            // character leaves yyyy-MM-dd HH:mm:ss in local time.
            string s = t.ToString("u");
            return s.Substring(0, s.Length - 1);
        }

        [Fact]
        public void ExitFromTheMenuOrTheTrayAsksAndClosesTheWindow()
        {
            main.Show();
            CStaticClass.IfRemind = true;   // as after the login
            // Cancel must leave the window open; the same prompt raised from the tray and answered
            // with OK must dispose it.
            Assert.Equal(new[] { "您确认要退出自动化物流监控调度系统吗？" }, Click("Cancel", "退出系统"));
            Assert.False(main.IsDisposed);
            using (MessageBoxAnswer mb = new MessageBoxAnswer("OK"))
            {
                main.contextMenuStrip1.Items.OfType<ToolStripMenuItem>().Single(i => i.Text == "退出系统").PerformClick();
                Assert.Equal(new[] { "您确认要退出自动化物流监控调度系统吗？" }, mb.Texts);
            }
            Assert.True(main.IsDisposed);
        }

        [Fact]
        public void AboutShowsTheProgramNameAndItsVersion()
        {
            FrmAboutBox f = FrmAboutBox.FormInstance;
            string[] shown = null;
            // The label texts are read once the OK button can take focus, which is while the menu
            // command has the about box up.
            using (When(() => DialogTests.Get<Button>(f, "btOK").CanSelect, () =>
            {
                shown = new[] { DialogTests.Get<Label>(f, "lbName").Text, DialogTests.Get<Label>(f, "lbVersion").Text };
                DialogTests.Get<Button>(f, "btOK").PerformClick();
            }))
            {
                Assert.Empty(Click("OK", "帮助", "关于"));   // 帮助 is a menu the window keeps hidden
            }
            Assert.Equal("自动化物流监控调度系统", shown[0]);
            // The version must be four dotted numbers after the label text.
            Assert.Matches(@"^版本：\d+\.\d+\.\d+\.\d+$", shown[1]);
            Assert.False(f.Visible);
        }

        [Fact]
        public void DoubleForkWaitTimeIsChangedAndSavedFromTheSystemMenu()
        {
            // The menu saves the setting back to the config, so the original is kept here and
            // restored in finally whatever the assertions do.
            string old = AppSettings.GetValue("DoubleForkWaitTime");
            string shown = null, refused = null;
            try
            {
                FrmWaitTime f = FrmWaitTime.FormInstance;
                using (When(() => f.Visible, () =>
                {
                    TextBox box = DialogTests.Get<TextBox>(f, "tbWaitTime");
                    shown = box.Text;
                    box.Text = "99999999999";   // more than an int holds: refused like 301
                    DialogTests.Get<Button>(f, "button1").PerformClick();
                    // This is the box text after the rejected save; the assertion expects the old
                    // value there again.
                    refused = box.Text;
                    box.Text = "45";
                    DialogTests.Get<Button>(f, "button1").PerformClick();
                }))
                {
                    // The boxes come in order: the range warning for the refused value, then the
                    // confirmation for 45.
                    Assert.Equal(new[] { "双叉任务等待时间输入范围:1～600之间的整数!", "保存成功！" }, Click("OK", "系统设置", "双叉任务等待时间"));
                }
                Assert.Equal(old, shown);
                Assert.Equal(old, refused);
                Assert.False(f.Visible);
                Assert.Equal("45", AppSettings.GetValue("DoubleForkWaitTime"));
                // Both the stored setting and its static copy must change.
                Assert.Equal("45", CStaticClass.DoubleForkWaitTime);
            }
            finally
            {
                AppSettings.SetValue("DoubleForkWaitTime", old);
                CStaticClass.DoubleForkWaitTime = old;
            }
        }

        [Fact]
        public void LaneFilterKeepsEachStillCheckedLaneWhenOneIsUnchecked()
        {
            // two lanes beside the plant's 18001 (rows 1-2): 18002 in row 3, 18003 in row 5
            dbo.ExecuteSql("INSERT INTO ST_CELL (FID, FWAREHOUSE, FCELLCODE, FLaneWay, FStack, F_Z, F_X, F_Y, FCELLSTATUS, FRUNSTATUS, FPALLETBARCODE, FDoubleFork) VALUES (9, '1', '03-02-01', 18002, 11001, 3, 2, 1, 0, 0, '-', '0'), (10, '1', '05-02-01', 18003, 11001, 5, 2, 1, 0, 0, '-', '0')");
            // The test builds the lane items under 开始获取任务 itself. They are named MC plus the lane
            // number, with MCAll for all lanes, and bound by name to main's ToolStripMenu_Click.
            ToolStripMenuItem start = main.menuStrip1.Items.OfType<ToolStripMenuItem>().Single(i => i.Text == "获取任务").DropDownItems.OfType<ToolStripMenuItem>().Single(i => i.Text == "开始获取任务");
            EventHandler lane = (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), main, "ToolStripMenu_Click");
            start.DropDownItems.Add(new ToolStripMenuItem("全部巷道", null, lane, "MCAll"));
            foreach (string n in new[] { "18001", "18002", "18003" })
                start.DropDownItems.Add(new ToolStripMenuItem("巷道:" + n, null, lane, "MC" + n));
            // Checking all lanes and then unchecking 18001 leaves 18002 and 18003 checked.
            Click("OK", "获取任务", "开始获取任务", "全部巷道");
            Click("OK", "获取任务", "开始获取任务", "巷道:18001");   // 18002 and 18003 stay checked
            // ManZWhere is read while fetching is running; it is a SQL fragment that gets appended
            // to a WHERE clause.
            string filter = CStaticClass.ManZWhere.ToString();
            Click("OK", "获取任务", "停止获取任务");
            DBOperator dboM = new DBOperator("ManConnString", "ManDBFactory");
            int id = 1;
            foreach (string[] t in new[] { new[] { "01-02-01", "12004" }, new[] { "12001", "03-02-01" }, new[] { "05-02-01", "12004" } })
                dboM.ExecuteSql("INSERT INTO IO_CONTROL (CONTROL_ID, START_DEVICE_CODE, END_DEVICE_CODE, CONTROL_STATUS) VALUES (@p0, @p1, @p2, 99)", id++, t[0], t[1]);
            // With "WHERE 1=0" in front, rows are selected only through the fragment's OR terms.
            // Command 2 ends at cell 03-02-01 and command 3 starts at 05-02-01, both in checked
            // lanes. Command 1 starts at 01-02-01, in the rows of the unchecked 18001.
            Assert.Equal(new[] { 2, 3 }, dboM.ExceSQL("SELECT CONTROL_ID FROM IO_CONTROL WHERE 1=0" + filter + " ORDER BY CONTROL_ID").Tables[0].Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r[0])));
        }

        [Fact]
        public void MonitorDatabaseBackupWritesTheChosenFile()
        {
            string file = Path.GetFullPath("DRAROVEL-backup.db");
            // The file is deleted first, so a file found afterwards was written by this backup.
            File.Delete(file);
            // A distinctive name written just before the backup shows that the copy holds current
            // data rather than the db/ seed.
            dbo.ExecuteSql("UPDATE T_Base_Device SET F_DeviceName=@p0 WHERE F_DeviceIndex=12001", "备份前的名字");
            using (Save(file))
            {
                Assert.Equal(new[] { "数据库备份成功!" }, Click("OK", "系统设置", "数据备份", "备份调度系统数据库"));
            }
            // The backup is opened with Sqlite directly, bypassing the program's own database
            // layer.
            using (SqliteConnection c = new SqliteConnection("Data Source=" + file))
            using (SqliteCommand q = new SqliteCommand("SELECT F_DeviceName FROM T_Base_Device WHERE F_DeviceIndex=12001", c))
            {
                c.Open();
                Assert.Equal("备份前的名字", q.ExecuteScalar());
            }
        }

        [Fact]
        public void BlackBoxBackupArchivesTheDarkCasketFolderWithTheRegisteredWinRAR()
        {
            object installed;
            // The key's default value is kept, so finally can restore the earlier registration or
            // remove the key if there was none.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(WinRAR.AppPathsKey))
                installed = key == null ? null : key.GetValue("");
            // The test expects exit code 0 from the install run.
            Assert.Equal(0, WinRAR.Main(new[] { "-install" }));   // as its installer does
            try
            {
                // Writes one log entry so that DarkCasket holds at least one file; First takes
                // whichever file the listing returns first.
                CCarryConvert.WriteDarkCasket("OPCClient", "写", "PLC1", "DB1 0 1");
                string log = Path.GetFileName(Directory.GetFiles("DarkCasket").First());
                string file = Path.GetFullPath("DarkCasket-backup.rar");
                File.Delete(file);
                using (Save(file))
                {
                    Assert.Equal(new[] { "黑匣子文件备份并压缩成功!" }, Click("OK", "系统设置", "数据备份", "备份黑匣子文件"));
                }
                // The archive is read with ZipFile, so a zip-format file is expected despite the
                // .rar name, with entries under a DarkCasket/ folder.
                using (ZipArchive zip = ZipFile.OpenRead(file))
                {
                    Assert.Contains("DarkCasket/" + log, zip.Entries.Select(e => e.FullName));
                }
            }
            finally
            {
                // DeleteSubKey with false does not throw when the key is missing.
                if (installed == null)
                    Registry.LocalMachine.DeleteSubKey(WinRAR.AppPathsKey, false);
                else
                    using (RegistryKey key = Registry.LocalMachine.CreateSubKey(WinRAR.AppPathsKey)) key.SetValue("", installed);
            }
        }

        [Fact]
        public void ClearRecordsDeletesTheBackupRowsOlderThanAMonth()
        {
            // old is one day past the one-month line and recent is one day inside it, and only
            // recent should remain in each table.
            string old = Time(DateTime.Now.AddMonths(-1).AddDays(-1)), recent = Time(DateTime.Now.AddDays(-1));
            int id = 1;
            foreach (string t in new[] { old, recent })
            {
                dbo.ExecuteSql("INSERT INTO t_bak_uploadmsg (time) VALUES (@p0)", t);
                // id keeps FID and F_MonitorIndex distinct between the two rows.
                dbo.ExecuteSql("INSERT INTO T_BAK_Manage_Task (FID, F_ManageTaskKindIndex, FBEGTIME) VALUES (@p0, 2, @p1)", id, t);
                dbo.ExecuteSql("INSERT INTO T_BAK_Monitor_Task (F_ManageTaskIndex, F_ManageTASKKINDINDEX, F_MonitorIndex, F_DeviceIndex, F_StartTime) VALUES (@p0, 2, @p0, 12001, @p1)", id, t);
                id++;
            }
            Assert.Equal(new[] { "清除完成!" }, Click("OK", "系统设置", "清除记录信息"));
            foreach (string sql in new[] { "SELECT time FROM t_bak_uploadmsg", "SELECT FBEGTIME FROM T_BAK_Manage_Task", "SELECT F_StartTime FROM T_BAK_Monitor_Task" })
            {
                // Each table must hold exactly the recent time, compared as the stored text.
                Assert.Equal(new[] { recent }, dbo.ExceSQL(sql).Tables[0].Rows.Cast<DataRow>().Select(r => r[0].ToString()));
            }
        }

        [Fact]
        public void TaskHistoryListsTheFinishedCommandsOfTheChosenDayOnly()
        {
            // Adds one command from two days back and two from today, all on device 12001 with
            // command index 6. The monitor indexes 1, 2 and 3 follow insertion order.
            string today = Time(DateTime.Now), before = Time(DateTime.Now.AddDays(-2));
            int mon = 1;
            foreach (string t in new[] { before, today, today })
                dbo.ExecuteSql("INSERT INTO T_BAK_Monitor_Task (F_ManageTaskIndex, F_ManageTASKKINDINDEX, F_MonitorIndex, F_DeviceIndex, F_DeviceCommandIndex, F_StartTime, F_EndTime) VALUES (1, 2, @p0, 12001, 6, @p1, @p1)", mon++, t);
            FrmTaskHistory f = FrmTaskHistory.FormInstance;
            List<string> shown = new List<string>();
            using (When(() => DialogTests.Get<Button>(f, "btQuery").CanSelect, () =>
            {
                DataGridView grid = DialogTests.Get<DataGridView>(f, "dgvHistory");
                // Each row is rendered as command index, device name, command and start time, and
                // rows are joined with ';'.
                Func<string> rows = () => string.Join(";", grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["设备指令索引"].Value + " " + r.Cells["设备名称"].Value + " " + r.Cells["设备命令"].Value + " " + r.Cells["开始时间"].Value));
                // The first snapshot is the grid as it stands when the form opens.
                shown.Add(rows());
                DialogTests.Get<DateTimePicker>(f, "dtpStart").Value = DialogTests.Get<DateTimePicker>(f, "dtpEnd").Value = DateTime.Today.AddDays(-2);
                DialogTests.Get<Button>(f, "btQuery").PerformClick();
                shown.Add(rows());
                // Yesterday holds no commands, so this query should empty the grid.
                DialogTests.Get<DateTimePicker>(f, "dtpStart").Value = DialogTests.Get<DateTimePicker>(f, "dtpEnd").Value = DateTime.Today.AddDays(-1);
                DialogTests.Get<Button>(f, "btQuery").PerformClick();
                shown.Add(rows());
                // Closing the form ends its loop and lets the menu click return; the timer has
                // already stopped.
                f.Close();
            }))
            {
                Assert.Empty(Click("OK", "数据查询", "查询任务历史记录"));
            }
            string name = dbo.GetSingle("SELECT F_DeviceName FROM T_Base_Device WHERE F_DeviceIndex=12001").ToString();
            // The opening view lists today's commands newest first, 3 then 2, and command 6 shows
            // as 输送. The two-days-back query gives only 1, and yesterday gives an empty grid.
            Assert.Equal(new[] { "3 " + name + " 输送 " + today + ";2 " + name + " 输送 " + today, "1 " + name + " 输送 " + before, "" }, shown);
        }

        [Fact]
        public void DataClearEmptiesTheTaskQueuesOnlyWhenConfirmed()
        {
            dbo.ExecuteSql("INSERT INTO T_Manage_Task (FID, F_ManageTaskKindIndex, FCONTROLTASKTYPE, FSTARTDEVICE, FENDDEVICE, FSTATUS, FIntoStepOK) VALUES (1, 2, 1, 12001, 12002, 0, '1')");
            foreach (int mon in new[] { 7, 8 })
                dbo.ExecuteSql("INSERT INTO T_Monitor_Task (F_ManageTaskIndex, F_ManageTASKKINDINDEX, F_MonitorIndex, F_DeviceIndex, F_DeviceCommandIndex, F_RouteID, F_Status, F_NumParam1, F_NumParam2, F_NumParam3, F_NumParam4, F_NumParam5, F_NumParam6) VALUES (1, 2, @p0, 12001, 6, 11, 0, 12001, 0, 0, 12002, 0, 0)", mon);
            // 数据清理 is under 初始化, a menu the window keeps hidden
            Assert.Equal(new[] { "您确认要清空调度任务信息和设备指令队列信息吗？" }, Click("Cancel", "初始化", "数据清理"));
            // After Cancel, nothing has been removed.
            Assert.Equal(2, Convert.ToInt32(dbo.GetSingle("SELECT COUNT(*) FROM T_Monitor_Task")));
            Assert.NotNull(dbo.GetSingle("SELECT FID FROM T_Manage_Task"));

            Assert.Equal(new[] { "您确认要清空调度任务信息和设备指令队列信息吗？" }, Click("OK", "初始化", "数据清理"));
            Assert.Null(dbo.GetSingle("SELECT FID FROM T_Manage_Task"));
            Assert.Equal(0, Convert.ToInt32(dbo.GetSingle("SELECT COUNT(*) FROM T_Monitor_Task")));
            // After OK the queues are empty, and both monitor tasks are found in
            // T_BAK_Monitor_Task, so the clear moves them there.
            Assert.Equal(2, Convert.ToInt32(dbo.GetSingle("SELECT COUNT(*) FROM T_BAK_Monitor_Task WHERE F_MonitorIndex IN (7, 8)")));
        }
    }

    /// <summary>
    /// CRfidHelper and LEDHelper, which nothing in the program calls: library calls, run on the reader and sign stand-ins.
    /// </summary>
    public class DeviceLibraryTests
    {
        [Fact]
        public void RfidReaderAtTheSetAddressCollectsEachTagOnce()
        {
            // tags is static, so it is emptied before the reader is opened.
            CRfidHelper.tags.Clear();
            Assert.True(CRfidHelper.OpenReader());
            Assert.Equal(AppSettings.GetValue("RfidReaderIP"), CRfidHelper.rdr.Address);
            CRfidHelper.rdr.ReadTags("E200 0001", "E2000002");
            CRfidHelper.rdr.ReadTags("E2000001");
            // The first tag, passed with a space, is expected without it, and the repeated tag is
            // expected only once.
            Assert.Equal(new[] { "E2000001", "E2000002" }, CRfidHelper.tags);
        }

        [Fact]
        public void LedSignShowsTheTaskTypeAndTheCell()
        {
            // LEDHelper is looked up by its full name in the assembly that holds CRfidHelper.
            // RefreshCount is then invoked as a static method with an IP, a task type and a cell.
            MethodInfo refresh = typeof(CRfidHelper).Assembly.GetType("RFIDReaderJaltario.Common.LEDHelper").GetMethod("RefreshCount");
            Assert.Equal("刷新成功(Refresh successfully)", refresh.Invoke(null, new object[] { "127.0.0.2", "入库", "01-02-01" }));
            // The text recorded for that IP holds two %disp segments, the first carrying the task
            // type and the second the cell.
            Assert.Equal("%disp0:0任务类型:入库%disp1:0储位号:01-02-01", LedDll.LastText("127.0.0.2"));
        }
    }
}
