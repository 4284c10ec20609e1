using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using Xunit;

namespace ControlSystem.Tests
{
    /// <summary>
    /// Login, the main window and the monitor's status item, on databases made from db/, under Xvfb.
    /// </summary>
    public class MainWindowTests
    {
        public MainWindowTests()
        {
            TestDatabase.Reset();
        }

        [Fact]
        public void LoginAcceptsTheSeededUserAndRefusesAWrongPassword()
        {
            CStaticClass.UserID = null;
            Assert.Equal("密码错误！", FrmLogin.CheckUser("admin", "wrong"));
            Assert.Equal("用户名不存在！", FrmLogin.CheckUser("nobody", "admin"));
            Assert.Null(CStaticClass.UserID);

            Assert.Equal("", FrmLogin.CheckUser("admin", "admin"));
            Assert.Equal("admin", CStaticClass.UserID);
        }

        [Fact]
        public void MainWindowDocksItsFourPanels()
        {
            using (FrmMain main = new FrmMain())
            {
                DockContent[] panels = main.dockPanel1.Contents.Cast<DockContent>().ToArray();
                Assert.Equal(DockState.Document, panels.OfType<FrmControlMonitor>().Single().DockState);
                Assert.Equal(DockState.DockBottomAutoHide, panels.OfType<FrmTaskList>().Single().DockState);
                Assert.Equal(DockState.DockBottomAutoHide, panels.OfType<FrmErrorMessage>().Single().DockState);
                Assert.Equal(DockState.DockBottomAutoHide, panels.OfType<FrmHelp>().Single().DockState);

                // one picture per visible device, where its row places it
                DataView dv = CStaticClass.dbo.ExceSQL("SELECT F_ControlName, F_Left, F_Top FROM T_Base_Device WHERE F_DeviceVisual=1").Tables[0].DefaultView;
                for (int i = 0; i < dv.Count; i++)
                {
                    Control pb = FrmControlMonitor.FormInstance.Controls.Find(dv[i]["F_ControlName"].ToString(), true).Single();
                    Assert.Equal(new Point(Convert.ToInt32(dv[i]["F_Left"]), Convert.ToInt32(dv[i]["F_Top"])), pb.Location);
                    Assert.NotNull(pb.BackgroundImage);
                }
            }
        }

        [Fact]
        public void StatusMessagesFromAWorkerThreadShowFlashAndClear()
        {
            using (FrmControlMonitor monitor = new FrmControlMonitor())
            {
                monitor.Show();
                ToolStripItem status = monitor.Controls.OfType<StatusStrip>().Single().Items["tsStatus"];
                string seen = null;
                Thread worker = new Thread(() =>
                {
                    FrmControlMonitor.FormInstance.FlashPanit("tsStatus", "获取设备状态时：测试一", true);
                    if (FrmControlMonitor.FormInstance.GetObjectText("tsStatus").IndexOf("获取设备状态时：测试二") < 0)
                        FrmControlMonitor.FormInstance.FlashPanit("tsStatus", "获取设备状态时：测试二", true);
                    seen = FrmControlMonitor.FormInstance.GetObjectText("tsStatus");
                });
                worker.Start();
                worker.Join();
                Assert.Contains("测试一", seen);
                Assert.Contains("测试二", seen);

                bool red = false, plain = false;
                DateTime end = DateTime.Now.AddMilliseconds(1500);
                while (DateTime.Now < end)
                {
                    Application.DoEvents();
                    red |= status.ForeColor == Color.Red;
                    plain |= status.ForeColor != Color.Red;
                    Thread.Sleep(20);
                }
                Assert.Equal(seen, status.Text);
                Assert.True(red && plain, "the status text flashes");

                worker = new Thread(() => FrmControlMonitor.FormInstance.FlashPanit("tsStatus", "", false));
                worker.Start();
                worker.Join();
                WindowTests.Pump(300);
                Assert.Equal("", monitor.GetObjectText("tsStatus"));
                Assert.Equal("", status.Text);
            }
        }
    }
}
