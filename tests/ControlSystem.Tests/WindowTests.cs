using System;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using DBFactory;
using WeifenLuo.WinFormsUI.Docking;
using Xunit;

namespace ControlSystem.Tests
{
    /// <summary>
    /// The window's art and docking, under Xvfb.
    /// </summary>
    public class WindowTests
    {
        private static readonly Assembly Program = typeof(DBOperator).Assembly;

        [Fact]
        public void IconsAndEveryVisibleDevicesPicturesLoad()
        {
            Assert.IsType<Icon>(new ResourceManager("ControlSystem.FrmMain", Program).GetObject("notifyIcon1.Icon"));
            Assert.IsType<Icon>(new ResourceManager("ControlSystem.FrmMain", Program).GetObject("$this.Icon"));
            Assert.IsType<Icon>(new ResourceManager("ControlSystem.FrmTaskList", Program).GetObject("$this.Icon"));

            TestDatabase.Reset();
            ResourceManager rm = new ResourceManager("ControlSystem.Properties.Resources", Program);
            DataView dv = new DBOperator().ExceSQL("SELECT F_Picture FROM T_Base_Device WHERE F_DeviceVisual=1").Tables[0].DefaultView;
            Assert.True(dv.Count > 0);
            for (int i = 0; i < dv.Count; i++)
            {
                string name = dv[i]["F_Picture"].ToString().Split('.')[0];
                foreach (string state in new[] { "", "Err", "Goods" })
                    Assert.True(rm.GetObject(state + name) is Image, state + name);
            }
        }

        [Fact]
        public void AutoHiddenPanelOpensFromItsTab()
        {
            using (Form form = new Form { IsMdiContainer = true, ClientSize = new Size(800, 600) })
            {
                DockPanel dp = new DockPanel { Dock = DockStyle.Fill, DocumentStyle = DocumentStyle.DockingWindow, AllowEndUserDocking = false };
                dp.Theme = new DockPanelStandIn.StandInTheme(new DockPanelSkin());
                form.Controls.Add(dp);
                DockContent main = new DockContent { Text = "监控界面" };
                main.Show(dp);
                main.DockTo(dp, DockStyle.Fill);
                DockContent tasks = new DockContent { Text = "任务列表" };
                tasks.Show(dp);
                tasks.DockTo(dp, DockStyle.Bottom);
                tasks.DockState = DockState.DockBottomAutoHide;
                form.Show();
                Pump(300);

                Control strip = FindStrip(dp);
                Assert.Null(dp.ActiveAutoHideContent);
                // click on the first tab of the bottom strip
                Cursor.Position = strip.PointToScreen(new Point(10, strip.Height - 5));
                typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(strip, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 10, strip.Height - 5, 0) });
                Pump(500);

                Assert.Same(tasks, dp.ActiveAutoHideContent);
                Assert.True(tasks.Visible && tasks.Width > 0 && tasks.Height > 0);
            }
        }

        private static Control FindStrip(DockPanel dp)
        {
            foreach (Control c in dp.Controls)
                if (c is AutoHideStripBase) return c;
            return null;
        }

        internal static void Pump(int ms)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }
    }
}
