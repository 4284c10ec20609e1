/*
 * Drives the login dialog, the main window's docked panels, its start-up cleanup of DarkCasket log
 * files, its error panel and its tray icon, each test on freshly rebuilt databases. A timer from
 * MenuTests.When answers a dialog that blocks in ShowDialog, and MessageBoxAnswer answers message
 * boxes and collects their texts for the tests to compare. Several tests build a FrmMain and, when
 * done, set the static FrmControlMonitor.FormInstance back to null.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using Xunit;

namespace ControlSystem.Tests
{
    /// <summary>
    /// Login, the main window with its panels and its tray icon, on databases made from db/, under Xvfb.
    /// </summary>
    public class MainWindowTests
    {
        public MainWindowTests()
        {
            // xUnit creates the class once per test, so every test starts from the db/ scripts
            // rather than from rows an earlier test left behind.
            TestDatabase.Reset();
        }

        [Fact]
        public void LoginButtonRefusesAnUnknownUserAndAWrongPasswordAndLetsTheSeededUserIn()
        {
            // Cleared first, so the final assertion on UserID can only pass if this login set it.
            CStaticClass.UserID = null;
            FrmLogin login = FrmLogin.FormInstance;
            TextBox user = DialogTests.Get<TextBox>(login, "tbUserID"), password = DialogTests.Get<TextBox>(login, "tbPassword");
            Button button = DialogTests.Get<Button>(login, "btLogin");
            // Holds the dialog result read right after each refused click; None means the dialog
            // stayed open.
            DialogResult[] refused = new DialogResult[2];
            // The callback waits until the login button can take focus, which means the modal
            // dialog is up. It then tries the three credentials in order, and only the last click
            // should close the dialog.
            using (MessageBoxAnswer mb = new MessageBoxAnswer())
            using (MenuTests.When(() => button.CanSelect, () =>
            {
                user.Text = "nobody";
                password.Text = "admin";
                button.PerformClick();
                refused[0] = login.DialogResult;
                user.Text = "admin";
                password.Text = "wrong";
                button.PerformClick();
                refused[1] = login.DialogResult;
                password.Text = "admin";
                button.PerformClick();
            }))
            {
                // ShowDialog runs its own message loop, which is what lets the timer's ticks reach
                // the dialog.
                Assert.Equal(DialogResult.OK, login.ShowDialog());   // as Program.Main asks it
                // There are exactly two boxes, for the unknown user and then the wrong password;
                // the successful login raises none.
                Assert.Equal(new[] { "用户名不存在！", "密码错误！" }, mb.Texts);
            }
            // A form closed from ShowDialog is not disposed by Windows Forms, so it is disposed
            // here.
            login.Dispose();
            Assert.Equal(new[] { DialogResult.None, DialogResult.None }, refused);
            Assert.Equal("admin", CStaticClass.UserID);
        }

        [Fact]
        public void MainWindowDocksItsFourPanels()
        {
            using (FrmMain main = new FrmMain())
            {
                // Contents holds every docked form. Each panel type must appear exactly once,
                // because Single throws if one is missing or doubled.
                DockContent[] panels = main.dockPanel1.Contents.Cast<DockContent>().ToArray();
                Assert.Equal(DockState.Document, panels.OfType<FrmControlMonitor>().Single().DockState);
                Assert.Equal(DockState.DockBottomAutoHide, panels.OfType<FrmTaskList>().Single().DockState);
                Assert.Equal(DockState.DockBottomAutoHide, panels.OfType<FrmErrorMessage>().Single().DockState);
                Assert.Equal(DockState.DockBottomAutoHide, panels.OfType<FrmHelp>().Single().DockState);

                // one picture per visible device, where its row places it
                DataView dv = CStaticClass.dbo.ExceSQL("SELECT F_ControlName, F_Left, F_Top FROM T_Base_Device WHERE F_DeviceVisual=1").Tables[0].DefaultView;
                // Find with true also searches nested controls, and Single fails if a device's
                // control name matches no control or several.
                for (int i = 0; i < dv.Count; i++)
                {
                    Control pb = FrmControlMonitor.FormInstance.Controls.Find(dv[i]["F_ControlName"].ToString(), true).Single();
                    Assert.Equal(new Point(Convert.ToInt32(dv[i]["F_Left"]), Convert.ToInt32(dv[i]["F_Top"])), pb.Location);
                    Assert.NotNull(pb.BackgroundImage);
                }
            }
        }

        [Fact]
        public void MainWindowDeletesTheBlackBoxFilesOlderThanDarkCasketDays()
        {
            // The retention period comes from the DarkCasketDays setting rather than a fixed
            // number, so the test follows whatever the config holds.
            int days = Convert.ToInt32(CommonClassLib.AppSettings.GetValue("DarkCasketDays"));
            Directory.CreateDirectory("DarkCasket");
            // The four files are 0, days-1, days+1 and 150 days old. For example, with days = 30
            // they are 0, 29, 31 and 150 days old, and only the first two should survive.
            string[] files = new[] { 0, days - 1, days + 1, 150 }.Select(d =>
            {
                DateTime date = DateTime.Today.AddDays(-d);
                // Slashes in the culture's short date are turned into dashes so that the name is a
                // valid file name.
                string file = Path.Combine("DarkCasket", date.ToShortDateString().Replace('/', '-') + "01.log");
                File.WriteAllText(file, "");
                File.SetLastWriteTime(file, date);   // written on the day it is named for
                return file;
            }).ToArray();
            // Building and disposing the window, without ever showing it, is enough to trigger the
            // cleanup.
            new FrmMain().Dispose();
            Assert.Equal(new[] { true, true, false, false }, files.Select(File.Exists));
        }

        [Fact]
        public void ErrorMessagePanelShowsTheFaultedDeviceAndTheAlarmLog()
        {
            using (FrmMain main = new FrmMain())
            {
                // Device 12001 is given error code 31, and its expected text is then looked up
                // under device kind 2. The log row's error 42 is looked up under kind 1.
                CStaticClass.dbo.ExecuteSql("UPDATE T_Base_Device SET F_ErrorCode=31 WHERE F_DeviceIndex=12001");
                CStaticClass.dbo.ExecuteSql("INSERT INTO T_Base_Device_Error_Log (F_ManageTaskNo, F_DeviceIndex, F_ErrorIndex, F_DateTime) VALUES (5, 11001, 42, '2026-12-01 10:00:00')");
                main.Show();
                FrmErrorMessage panel = main.dockPanel1.Contents.OfType<FrmErrorMessage>().Single();
                main.dockPanel1.ActiveAutoHideContent = panel;   // its tab clicked
                DialogTests.Get<Button>(panel, "btRefresh").PerformClick();
                string fault = CStaticClass.dbo.GetSingle("SELECT F_DeviceErrorName FROM T_Base_Device_State WHERE F_DeviceKindIndex=2 AND F_DeviceErrorIndex=31").ToString();
                string alarm = CStaticClass.dbo.GetSingle("SELECT F_DeviceErrorName FROM T_Base_Device_State WHERE F_DeviceKindIndex=1 AND F_DeviceErrorIndex=42").ToString();
                // Each grid must hold exactly one row, and its cells are read by column name.
                Assert.Equal(new[] { "12001 " + fault }, DialogTests.Get<DataGridView>(panel, "dgvDeviceError").Rows.Cast<DataGridViewRow>().Select(r => r.Cells["设备索引"].Value + " " + r.Cells["故障信息"].Value));
                Assert.Equal(new[] { "11001 " + alarm + " 5" }, DialogTests.Get<DataGridView>(panel, "dgvErrorLog").Rows.Cast<DataGridViewRow>().Select(r => r.Cells["设备索引"].Value + " " + r.Cells["故障信息"].Value + " " + r.Cells["调度任务索引"].Value));
            }
            FrmControlMonitor.FormInstance = null;
        }

        [Fact]
        public void TrayMenuHidesTheWindowAndTheMenuOrADoubleClickShowsItAgain()
        {
            using (FrmMain main = new FrmMain())
            {
                main.Show();
                // Items are found by their text, and Single fails if the tray menu lacks the item
                // or holds it twice.
                Func<string, ToolStripItem> tray = text => main.contextMenuStrip1.Items.OfType<ToolStripMenuItem>().Single(i => i.Text == text);
                tray("最小化窗口").PerformClick();
                Assert.False(main.Visible);
                tray("显示主界面").PerformClick();
                Assert.True(main.Visible);

                tray("最小化窗口").PerformClick();
                Assert.False(main.Visible);
                // NotifyIcon has no public way to raise a double-click, so its non-public
                // OnMouseDoubleClick is invoked by reflection with a two-click left-button event.
                typeof(NotifyIcon).GetMethod("OnMouseDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(main.notifyIcon1, new object[] { new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0) });
                Assert.True(main.Visible);
            }
            FrmControlMonitor.FormInstance = null;
        }
    }
}
